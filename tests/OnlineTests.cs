// Issue 6: the online match. Matchmaking pairs the player with the server stand-in's computer opponent,
// both sides' moves come back through the transaction broker as updates the game applies in order, each
// answered with the game's hash; emotes over the session's chat; the results; the fallback to the game's
// own computer; a friend's game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dto;
using MsgPack.Serialization;
using Stormancer.Plugins.TransactionBroker;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Plays online matches from start to finish against the server reached through Game.Server. Its
/// switches (MatchmakingFindsOpponent, ComputerDesyncs, ComputerThinkTime, Refused) set how it
/// answers, and tests that change a switch restore it in a finally block. Menu boots a fresh save
/// and waits for player data, PlayOnline presses play and makes the first-blood choice, and
/// PlayTurn ends one turn. The checks read RoundManager, the local player data, and the profile and
/// update list that the server keeps for this user. Logged captures the game's Debug output, so the
/// commands the game logged as received can be compared with the updates the server recorded.
/// </summary>
public class OnlineTests
{
    static PlayerDataManager Pdm => PlayerDataManager.Instance;
    static RoundManager Round => RoundManager.Instance;
    static string UserId => Pdm.PlayerData.PlayerId;
    /// <summary>
    /// Fetched anew on each access, so a FIP read after the match sees what the game posted.
    /// </summary>
    static PlayerProfile ServerProfile => Game.Server.GetProfile(UserId);
    static List<UpdateDto> Updates => Game.Server.GameUpdates(UserId);

    /// <summary>The game's log lines and error lines while the action runs.</summary>
    static void Logged(Action action, out StringWriter log, out StringWriter errors)
    {
        log = new StringWriter();
        errors = new StringWriter();
        // Both writers are swapped in before the action runs and always restored in finally; on a
        // failure the captured text goes to the console before the exception is rethrown.
        Debug.logWriter = log;
        Debug.errorWriter = errors;
        try { action(); }
        catch { Console.Write("LOGGED\n" + log + errors); throw; }
        finally
        {
            Debug.logWriter = Console.Out;
            Debug.errorWriter = Console.Error;
        }
    }

    /// <summary>A new player who has done the tutorial, logged in on the main menu.</summary>
    static void Menu()
    {
        Game.Boot(Scenes.FreshSave());
        PlayerPrefs.SetInt("TutoDone", 1);
        SceneManager.LoadScene("MainMenu");
        Scenes.RunUntil(() => Pdm.isInit, 20);
    }

    static void Press(string path) => Assert.Equal("", Commands.Run("press " + path));

    /// <summary>The first-blood choice is on screen; the player taps the first card of the hand.</summary>
    static void ChooseFirstBlood()
    {
        // The choice is ready once the first-blood text is active and three cards are dealt, with
        // a limit of 40.
        Scenes.RunUntil(() => Round != null && Round.TextForFirstBlood.gameObject.activeSelf && Round.players[0].hand.cards.Count == 3, 40);
        Assert.Equal("", Commands.Run("click Player0/Hand/HandCard(Clone)"));
        Scenes.RunUntil(() => Round.currentPhase == RoundManager.e_GamePhase.PLAYCARD, 30);
    }

    /// <summary>The menu's play button (an online match), then the first blood, up to the first turn.</summary>
    static void PlayOnline()
    {
        Menu();
        Press("Canvas/ButtonPlay");
        ChooseFirstBlood();
    }

    /// <summary>
    /// The first of the three board placements with no card; First throws if all three are filled.
    /// </summary>
    static int EmptySlot(int player) => Enumerable.Range(0, 3).First(i => Round.players[player].board.boardPlacements[i].card == null);

    /// <summary>Whoever's turn it is ends it (the player's ends by itself once its one card is played); returns once the other side's turn is on.</summary>
    static void PlayTurn()
    {
        int side = Round.currentPlayer;
        // Only player 0 is moved by a command; the other side ends its turn by itself.
        if (side == 0) Assert.Equal("", Commands.Run("PlayCard 0 " + EmptySlot(0)));
        // Returns once the other side holds the turn in the PLAYCARD phase.
        Scenes.RunUntil(() => Round.currentPlayer != side && Round.currentPhase == RoundManager.e_GamePhase.PLAYCARD, 40);
    }

    static List<string> Applied(StringWriter log) =>
        log.ToString().Split('\n').Where(l => l.StartsWith("Received a command: ")).Select(l => l.Substring(20).Trim()).ToList();

    [Fact]
    public void MatchmakingPairsWithTheServersComputerAndTheTurnsGoThroughTheBroker()
    {
        int starter = -1;
        Logged(() =>
        {
            PlayOnline();
            starter = Round.currentPlayer;
            PlayTurn();
            PlayTurn();
        }, out StringWriter log, out StringWriter errors);

        // The start: the seed and both players, as the server packed them.
        var start = MessagePackSerializer.Create<GameStartArgument>().UnpackSingleObject(Convert.FromBase64String(Updates[0].Arguments));
        PlayerDto computer = start.Players.Single(p => p.Id != UserId);
        Assert.Contains(start.Players, p => p.Id == UserId);
        // The seed text is "Game#" followed by the unpacked seed.
        Assert.Equal("Game#" + start.Seed, Round.textSeed.text);
        Assert.Equal(computer.Name, Round.players[1].textName.text);
        Assert.Equal(computer.Deck.Avatar, Round.players[1].AvatarBehaviour.IdAvatar);
        Assert.False(Round.isAnIA);

        // Both first-blood cards, then two turn ends (the player's with a card played), applied in the broker's order.
        Assert.DoesNotContain(-1, Round.firstBloodChoices);
        Assert.Equal(starter, Round.currentPlayer);
        // Every command the game logged as received matches the server's updates, in the same
        // order.
        Assert.Equal(Updates.Select(u => u.Command), Applied(log));
        // The server's start update comes first, then the player's first-blood choice and then the
        // computer's.
        Assert.Equal(new[] { "server", UserId, computer.Id }, Updates.Take(3).Select(u => u.UserId));
        // The player's turn gives two updates (PlayCard, then FinishTurn) and the computer's gives
        // one, so the expected sequence depends on the starter.
        var turns = starter == 0
            ? new[] { (UserId, "PlayCard"), (UserId, "FinishTurn"), (computer.Id, "FinishTurn") }
            : new[] { (computer.Id, "FinishTurn"), (UserId, "PlayCard"), (UserId, "FinishTurn") };
        Assert.Equal(turns, Updates.Skip(3).Select(u => (u.UserId, u.Command)));
        Assert.DoesNotContain("desync", errors.ToString());
    }

    [Fact]
    public void WithNoOpponentTheMatchGoesOnAgainstTheComputerAndTheWinIsRegistered()
    {
        Game.Server.MatchmakingFindsOpponent = false;
        try
        {
            Menu();
            long spam = ServerProfile.Spam;
            Press("Canvas/ButtonPlay");
            // After 22 s the match is still waiting online; within 2 more seconds it becomes a
            // game against the local computer, with no session handler.
            EngineLoop.Run(3 + 19);
            Assert.False(Round.isAnIA);
            Scenes.RunUntil(() => Round.isAnIA, 2);
            Assert.Null(Online.Instance.GameSessionHandler);
            ChooseFirstBlood();
            Assert.DoesNotContain(-1, Round.firstBloodChoices);

            Round.players[1].TakeDamage(20);
            // A win against the computer adds WinAgainstAIReward to the server profile's Spam.
            Scenes.RunUntil(() => ServerProfile.Spam == spam + GameServer.WinAgainstAIReward, 10);
            Assert.True(Round.FinalUI[0].activeSelf);
            // No online updates were recorded for this match.
            Assert.Null(Game.Server.GameUpdates(UserId));
        }
        finally { Game.Server.MatchmakingFindsOpponent = true; }
    }

    [Fact]
    public void AnEmoteGoesThroughTheSessionsChatToThePlayersOwnAvatar()
    {
        Menu();
        Press("Canvas/ButtonPlay");
        Scenes.RunUntil(() => Round != null && Round.TextForFirstBlood.gameObject.activeSelf, 40);

        Press("Canvas/ButtonEmotes");
        EngineLoop.Run(0.5f);
        Press("Canvas/Emotes/Emote3");
        // Emote3 turns the player's own avatar ANGRY within 1 s, while the opponent's avatar stays
        // NORMAL.
        Scenes.RunUntil(() => Round.players[0].AvatarBehaviour.Mood == AvatarBehaviour.Face_Mood.ANGRY, 1);
        Assert.Equal(AvatarBehaviour.Face_Mood.NORMAL, Round.players[1].AvatarBehaviour.Mood);
        Press("Canvas/ButtonEmotes");
        EngineLoop.Run(0.5f);
        // A second press of the emote button closes the menu within 0.5 s.
        Assert.Null(Commands.Find("Canvas/Emotes/Emote3"));
    }

    [Fact]
    public void AWonMatchPostsTheResultStepsTheFipUpAndLeavesTheSession()
    {
        PlayOnline();
        int fip = ServerProfile.Fip.Value;
        Round.players[1].TakeDamage(20);
        // The handler is cleared once the session has been left after the result.
        Scenes.RunUntil(() => Online.Instance.GameSessionHandler == null, 10);
        Assert.True(Round.FinalUI[0].activeSelf);
        // Both the server profile and the local player data gain FipPerGame.
        Assert.Equal(fip + GameServer.FipPerGame, ServerProfile.Fip);
        Assert.Equal(fip + GameServer.FipPerGame, Pdm.PlayerData.Fip);
        // The victory text shows fip + 1.
        Scenes.RunUntil(() => Round.TextFIPVictory.text == (fip + 1).ToString(), 2);

        Press("Canvas/Victory/ButtonMenu");
        Scenes.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && Commands.Find("Canvas/TextFIP") != null, 5);
        EngineLoop.Run(4);
        // After 4 s back on the menu, its FIP text shows the new value.
        Assert.Equal((fip + 1).ToString(), Commands.Find("Canvas/TextFIP").GetComponent<TMPro.TMP_Text>().text);
    }

    [Fact]
    public void ALostMatchPostsTheOpponentAsTheWinner()
    {
        PlayOnline();
        int fip = ServerProfile.Fip.Value;
        Round.players[0].TakeDamage(20);
        Scenes.RunUntil(() => Online.Instance.GameSessionHandler == null, 10);
        // FinalUI[1] is shown for a loss, and the winner's screen FinalUI[0] is not.
        Assert.True(Round.FinalUI[1].activeSelf);
        Assert.False(Round.FinalUI[0].activeSelf);
        // A loss takes FipPerGame off on the server and locally.
        Assert.Equal(fip - GameServer.FipPerGame, ServerProfile.Fip);
        Assert.Equal(fip - GameServer.FipPerGame, Pdm.PlayerData.Fip);
    }

    [Fact]
    public void AFriendsGameIsJoinedFromTheFriendsRow()
    {
        Menu();
        EngineLoop.Run(1);
        // After 1 s the friends list has a row named "Doge", whose invite button starts the game.
        Assert.Equal("Doge", Commands.Find("Canvas/Friends/Content/Row(Clone)/Name").GetComponent<TMPro.TMP_Text>().text);
        Press("Canvas/Friends/Content/Row(Clone)/ButtonInvite");
        Scenes.RunUntil(() => SceneManager.GetActiveScene().name == "BattleScene", 5);
        // A friend game's id starts with "game-", and it is not a computer match.
        Assert.StartsWith("game-", Pdm.IDFriendGame);
        Assert.False(Pdm.VsAI);

        ChooseFirstBlood();
        Assert.Equal("Doge", Round.players[1].textName.text);
        Assert.False(Round.isAnIA);
        // The opponent's moves come from the user id "bot-doge".
        Assert.Contains("bot-doge", Updates.Select(u => u.UserId));
    }

    [Fact]
    public void TheBrokerReportsADesyncWhenTheHashesDifferOrASideCannotApplyAnUpdate()
    {
        Logged(() =>
        {
            // The desync switch is on only while the game is reaching the first-blood screen.
            Game.Server.ComputerDesyncs = true;
            try
            {
                Menu();
                Press("Canvas/ButtonPlay");
                Scenes.RunUntil(() => Round != null && Round.TextForFirstBlood.gameObject.activeSelf, 40);
            }
            finally { Game.Server.ComputerDesyncs = false; }
        }, out _, out StringWriter errors);
        // The start update's hash check fails and is logged as an error.
        Assert.Contains("A desync happenned: Update 0 (start): the sides' hashes differ", errors.ToString());

        Logged(() =>
        {
            ChooseFirstBlood();
            // Its output is not checked, because this move has to fail to apply.
            Commands.Run("PlayCard 9 0");
            EngineLoop.Run(0.5f);
        }, out _, out errors);
        Assert.Contains("(PlayCard): " + UserId + " could not apply it: Could not play the card!", errors.ToString());
        // In the second capture exactly one error line mentions desync: the PlayCard that could
        // not be applied.
        Assert.Single(errors.ToString().Split('\n'), l => l.Contains("desync"));
    }

    [Fact]
    public void ADroppedOpponentTakes20DamageAndThePlayerWins()
    {
        PlayOnline();
        int hp = Round.players[1].HP;
        // Within 1 s of the drop the game is finished and the opponent has lost 20 HP.
        Game.Server.DropComputerOpponent(UserId);
        Scenes.RunUntil(() => Round.GameIsFinished, 1);
        Assert.Equal(hp - 20, Round.players[1].HP);
        Assert.True(Round.FinalUI[0].activeSelf);
        Scenes.RunUntil(() => Online.Instance.GameSessionHandler == null, 10);
        // A fresh save starts at StarterFip, so a win leaves StarterFip + FipPerGame.
        Assert.Equal(GameServer.StarterFip + GameServer.FipPerGame, ServerProfile.Fip);
    }

    [Fact]
    public void AMoveSentWhileATurnEndsWaitsForItAndIsAppliedInTheNextTurn()
    {
        PlayOnline();
        // If the player starts, their turn is played first, so the computer holds the turn.
        if (Round.currentPlayer == 0) PlayTurn();
        // The computer ends its turn: the game holds the updates until the turn's end is through.
        Scenes.RunUntil(() => !Online.Instance.GameSessionHandler.ReadyForNextMessage, 20);
        int slot = EmptySlot(0);
        // The command is accepted, but one second later the turn and the slot are unchanged: the
        // move is held.
        Assert.Equal("", Commands.Run("PlayCard 0 " + slot));
        EngineLoop.Run(1);
        Assert.Equal(1, Round.currentPlayer);
        Assert.Null(Round.players[0].board.boardPlacements[slot].card);

        Scenes.RunUntil(() => Online.Instance.GameSessionHandler.ReadyForNextMessage, 20);
        // Once the game is ready again, the held card lands, it is the player's turn, and their
        // one playable card is used.
        Scenes.RunUntil(() => Round.players[0].board.boardPlacements[slot].card != null, 1);
        Assert.Equal(0, Round.currentPlayer);
        Assert.Equal(0, Round.players[0].nbCardPlayable);
    }

    [Fact]
    public void WhenTheOpponentStartsTheTimerChoosesTheFirstBloodAndItsLongTurnRingsOnce()
    {
        try
        {
            // Restarts the game up to 20 times until the opponent starts; tries == 0 runs the
            // first pass without reading Round, which may not exist yet.
            for (int tries = 0; tries == 0 || Round.currentPlayer == 0 && tries < 20; tries++)
            {
                Menu();
                Game.Server.ComputerThinkTime = 50; // longer than the first-blood reveal and a 30 s turn
                Press("Canvas/ButtonPlay");
                Scenes.RunUntil(() => Round != null && Round.TextForFirstBlood.gameObject.activeSelf, 40);
            }
            Assert.Equal(1, Round.currentPlayer);
            Scenes.RunUntil(() => Round.currentPhase == RoundManager.e_GamePhase.PLAYCARD, 60); // no click: at 30 s card 0
            // With no click, the player's first-blood choice is card 0.
            Assert.Equal(0, Round.firstBloodChoices[0]);

            var sound = SoundManager.Instance.AudioFx;
            Scenes.RunUntil(() => Round.imgTimer.fillAmount == 1, 40); // the opponent's turn runs out here
            // Playing null replaces the last played clip, so a timer ring repeated on the next
            // frame would show up.
            sound.PlayOneShot(null);
            EngineLoop.Frame();
            Assert.NotEqual(Round.ClipTimerUp, sound.lastPlayed); // not rung again each frame
            Scenes.RunUntil(() => Round.currentPlayer == 0 && Round.currentPhase == RoundManager.e_GamePhase.PLAYCARD, 30);
            // On the player's turn the timer runs again and is below full.
            Assert.True(Round.isTimerOn && Round.imgTimer.fillAmount < 1);
        }
        finally { Game.Server.ComputerThinkTime = 15; }
    }
}
