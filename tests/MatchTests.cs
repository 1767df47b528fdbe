// Issue 4: matches against the computer in "BattleScene" (the tutorial on a first start, a match from the
// menu's ButtonVsAI, the round's console commands), played through the example's input lines, and the
// rules those jobs rest on (burned draws, fatigue, the turn timer, rage, the computer's turn, first blood).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using SpilGames.Unity;
using Xunit;
using Phase = RoundManager.e_GamePhase;

public class MatchTests : IDisposable
{
    const string Ok = "Canvas/Tutorial/Message/ButtonOk";
    static RoundManager Round => RoundManager.Instance;
    static PlayerTemp Me => Round.players[0];
    static PlayerTemp Bot => Round.players[1];

    /// <summary>Leaves the shared state as a fresh boot has it: Spil's recorded events and the clock's scale.</summary>
    public void Dispose()
    {
        Spil.Instance.Events.Clear();
        Time.timeScale = 1;
    }

    static void Run(string line) => Assert.Equal("", Commands.Run(line));

    static bool Shown(string path) => Commands.Find(path) != null;

    /// <summary>The player's turn, ready for a card (the skip button is on).</summary>
    static bool MyTurn() => Round.currentPlayer == 0 && Round.currentPhase == Phase.PLAYCARD && Round.buttonSkipTurn.interactable;

    static bool BotTurn() => Round.currentPlayer == 1 && Round.currentPhase == Phase.PLAYCARD;

    /// <summary>A player who has done the tutorial presses ButtonVsAI in the menu (in the test-deck mode if asked); runs until the three first-blood cards are dealt.</summary>
    static void MenuMatch(bool testDeck = false)
    {
        Game.Boot(Scenes.FreshSave());
        PlayerPrefs.SetInt("TutoDone", 1);
        SceneManager.LoadScene("MainMenu");
        Scenes.RunUntil(() => PlayerDataManager.Instance.isInit, 20);
        PlayerDataManager.Instance.isTesting = testDeck;
        Run("press Canvas/ButtonVsAI");
        Scenes.RunUntil(() => Round != null && Shown("Canvas/TextFirstBlood") && Me.hand.cards.Count == 3, 30);
    }

    static void MenuMatchToMyTurn()
    {
        MenuMatch();
        Run("click Player0/Hand/HandCard(Clone)");
        Scenes.RunUntil(MyTurn, 60);
    }

    static int played; // cards Play has put on the board

    /// <summary>
    /// Plays as the player until done: dismisses the shop keeper, clicks a first-blood card, plays the
    /// first hand card on a free slot (press it, hover the slot, release) or ends the turn with the skip button.
    /// </summary>
    static void Play(Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds && !done(); t += EngineLoop.FrameStep)
        {
            int free = Array.FindIndex(Me.board.boardPlacements, s => s.card == null);
            if (Time.timeScale == 0 && Shown(Ok)) Run("press " + Ok);
            else if (Shown("Canvas/TextFirstBlood") && Me.firstBloodChoice == -1 && Round.isTimerOn) Run("click Player0/Hand/HandCard(Clone)#1");
            else if (MyTurn() && free >= 0 && Me.hand.cards.Count > 0 && Me.nbCardPlayable > 0)
            {
                int hand = Me.hand.cards.Count;
                Run("down Player0/Hand/HandCard(Clone)");
                Run("enter Player0/Board/Slot" + free);
                Run("up");
                Run("exit Player0/Board/Slot" + free);
                if (Me.hand.cards.Count < hand) played++;
            }
            else if (MyTurn()) Run("press Canvas/ButtonSkipTurn");
            else EngineLoop.Frame();
        }
        Assert.True(done(), "not reached in " + seconds + " s");
    }

    [Fact]
    public void TutorialMatchOnFirstStartToTheWinNameEntryAndBackToTheMenu()
    {
        Scenes.Load("MainMenu");
        Scenes.RunUntil(() => Round != null && Shown(Ok), 30);
        Assert.Equal("Welcome to the arena!", Commands.Find("Canvas/Tutorial/Message/Text").GetComponent<TMPro.TMP_Text>().text);
        Assert.Equal(0f, Time.timeScale);
        EngineLoop.Run(5);
        Assert.Equal(0f, Time.timeScale); // paused until dismissed
        Assert.Equal(Phase.FIRST_BLOOD, Round.currentPhase);

        // The player always starts; the computer, second, gets its 25 rage points; first blood by clicking a dealt card.
        Play(() => Shown("Canvas/TextFirstBlood") && Round.isTimerOn && !Shown(Ok), 60);
        Assert.Equal(0, Round.currentPlayer);
        Assert.Equal((0, 25), (Me.RP, Bot.RP));
        var chosen = Me.hand.cards[1];
        Run("click Player0/Hand/HandCard(Clone)#1");
        Assert.Equal(1, Me.firstBloodChoice);
        Scenes.RunUntil(() => Bot.board.boardPlacements[1].card != null, 5);
        Assert.Same(chosen, Me.board.boardPlacements[1].card);

        // Turns with a card played each (press, hover a free slot, release), the computer's turns between.
        played = 0;
        Play(() => played >= 2 && BotTurn(), 300);
        Assert.Contains("milestone tutorialStep_003_FIRST_TURN", Spil.Instance.Events);

        // The last blow, then EndTuto: messages, the name typed and validated, the booster, and back.
        Run("Do_EffectDeal PLAYER 0 OPPONENT VALUE " + Bot.HP);
        Scenes.RunUntil(() => Shown("Canvas/WinIA"), 5);
        Assert.Equal(1, PlayerPrefs.GetInt("TutoDone"));
        Play(() => Shown("Canvas/Tutorial/InputPseudo"), 30);
        Run("type Canvas/Tutorial/InputPseudo/TxtPseudo Bob");
        Run("press Canvas/Tutorial/InputPseudo/ButtonValidate");
        Play(() => PlayerDataManager.Instance.IsTutoDone, 30);
        if (Time.timeScale == 0) Run("press " + Ok);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("Bob", Game.Server.GetProfile(PlayerDataManager.Instance.PlayerData.PlayerId).Name);
        Assert.Equal(2, Game.Server.GetProfile(PlayerDataManager.Instance.PlayerData.PlayerId).Boosters[0]);
        Run("press Canvas/WinIA/ButtonMenu");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(1, PlayerDataManager.Instance.nbBattle);
        Scenes.RunUntil(() => Shown("Canvas/ButtonVsAI"), 20);
    }

    [Fact]
    public void MenuMatchAgainstTheComputerToALossAndBackToTheMenu()
    {
        MenuMatch();
        Assert.Equal("TrollBot", Bot.textName.text);
        Assert.Equal(20, Me.deck.cards.Count + 3); // the player's deck 0, three cards dealt
        if (Shown("Canvas/FirstBloodBackground/ButtonRedraw"))
        {
            // The second player may redraw: the three cards go and three new ones come.
            var first = Me.hand.cards.ToArray();
            Run("press Canvas/FirstBloodBackground/ButtonRedraw");
            Scenes.RunUntil(() => Me.hand.cards.Count == 3 && !first.Contains(Me.hand.cards[0]), 5);
            Assert.False(Shown("Canvas/FirstBloodBackground/ButtonRedraw"));
        }
        var chosen = Me.hand.cards[2];
        Run("click Player0/Hand/HandCard(Clone)#2");
        Scenes.RunUntil(() => Bot.board.boardPlacements[1].card != null, 5); // the computer's is its card 1
        Assert.Same(chosen, Me.board.boardPlacements[1].card);

        // The player, brought down to 3 HP by the console, only ends turns: the computer's memes finish it.
        Run("Do_EffectDeal PLAYER 0 OWNER VALUE 17");
        Assert.Equal(3, Me.HP);
        for (int turn = 0; !Shown("Canvas/Defeat") && turn < 40; turn++)
        {
            Scenes.RunUntil(() => MyTurn() || Shown("Canvas/Defeat"), 80);
            if (MyTurn()) Run("press Canvas/ButtonSkipTurn");
        }
        Assert.True(Shown("Canvas/Defeat"));
        Assert.True(Me.HP <= 0 && Bot.HP > 0);
        Assert.True(Round.GameIsFinished);
        Assert.Contains(Spil.Instance.Events, e => e.StartsWith("custom matchLost"));
        Run("press Canvas/Defeat/ButtonMenu");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ConsoleCommandsDriveARoundToAWin()
    {
        MenuMatchToMyTurn();
        while (Me.hand.cards.Count > 3) Me.hand.DiscardAt(0); // room for two more
        int hand = Me.hand.cards.Count;
        Run("Draw");
        Assert.Equal(hand + 1, Me.hand.cards.Count);
        Assert.Equal(Phase.DRAW, Round.currentPhase);
        Run("DrawSpecific 125");
        Assert.Equal(125, Me.hand.cards.Last().id);

        // PlayCard into a lane the computer leaves open (its memes cleared), then Attack.
        Run("Do_EffectDestroy MEME_ALL 0 OPPONENT 1");
        EngineLoop.Run(1);
        int slot = Enumerable.Range(0, 3).First(i => !Me.board.boardPlacements[i].card && !Bot.board.boardPlacements[i].card);
        Me.nbCardPlayable = 2; // two cards this turn (as the rage bonus gives), so the put does not end the turn
        Run("PlayCard " + (Me.hand.cards.Count - 1) + " " + slot);
        Assert.Equal(125, Me.board.boardPlacements[slot].card.id);
        Assert.Equal(1, Me.nbCardPlayable);
        EngineLoop.Run(1);
        Assert.True(Round.currentPlayer == 0 && Round.currentPhase == Phase.PLAYCARD);
        int expected = Bot.HP - Enumerable.Range(0, 3)
            .Where(i => Me.board.boardPlacements[i].card && !Me.board.boardPlacements[i].card.HasSummoningSickness && !Bot.board.boardPlacements[i].card)
            .Sum(i => Me.board.boardPlacements[i].card.dmg);
        Run("Attack"); // a coroutine: lane by lane
        Assert.Equal(Phase.ATTACK, Round.currentPhase);
        EngineLoop.Run(9);
        Assert.True(Bot.HP <= expected && expected <= 17, Bot.HP + " > " + expected);

        // The turn passes by hand: DoFinishTurn, StartTurn and Draw (which starts the computer's turn).
        Run("DoFinishTurn");
        Assert.Equal((Phase.END_TURN, 1), (Round.currentPhase, Round.currentPlayer));
        Run("StartTurn");
        Assert.Equal(Phase.START_TURN, Round.currentPhase);
        Assert.True(Shown("Canvas/TurnInfos/OpponentTurn"));
        Run("Draw");
        Scenes.RunUntil(MyTurn, 30);

        Run("AutoEnd"); // the turn resolves: attack, switch, the computer's turn, and back
        Assert.False(Round.buttonSkipTurn.interactable);
        Scenes.RunUntil(() => Round.currentPlayer == 1, 20);
        Scenes.RunUntil(MyTurn, 40);
        Run("FinishTurn"); // as the skip button
        Assert.False(Round.isTimerOn || Round.buttonSkipTurn.interactable);
        Scenes.RunUntil(() => Round.currentPhase == Phase.ATTACK, 1);

        Run("Do_EffectDeal PLAYER 0 OPPONENT VALUE 30");
        Assert.True(Shown("Canvas/WinIA"));
        Assert.Contains(Spil.Instance.Events, e => e.StartsWith("custom matchWon"));
        Run("press Canvas/WinIA/ButtonMenu");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void DrawOnAFullHandBurnsTheCardAndAnEmptyDeckCostsFatigue()
    {
        MenuMatchToMyTurn();
        while (Me.hand.cards.Count < 5) Run("DrawSpecific 1");
        int rp = Me.RP, deck = Me.deck.cards.Count;
        Run("Draw");
        EngineLoop.Run(1);
        Assert.Equal(5, Me.hand.cards.Count);
        Assert.Equal(deck - 1, Me.deck.cards.Count);
        Assert.Equal(Math.Min(100, rp + 10), Me.RP); // Player_RageGain_OnMemeKill

        Me.deck.cards.Clear();
        Me.deck.DeckViewRefresh();
        Assert.False(Shown("Player0/Deck/DeckCard0"));
        int hp = Me.HP;
        Run("Draw");
        Assert.True(Shown("CardDeath(Clone)")); // the empty deck's card, then the damage
        EngineLoop.Run(2.1f);
        Assert.Equal(hp - 1, Me.HP); // Player_Fatigue_Damage
        Assert.False(Shown("CardDeath(Clone)"));
    }

    [Fact]
    public void TimerEndsFirstBloodAndTurnsAndWarnsFiveSecondsBefore()
    {
        MenuMatch();
        var choice = Me.hand.cards[0];
        Scenes.RunUntil(() => Me.board.boardPlacements[1].card != null, 40); // no click: at 30 s card 0 is chosen
        Assert.Same(choice, Me.board.boardPlacements[1].card);
        Assert.False(Shown("Canvas/TextFirstBlood"));

        Scenes.RunUntil(MyTurn, 60);
        var sound = SoundManager.Instance.AudioFx;
        EngineLoop.Run(24); // 30 s turn: 6 s left
        Assert.Equal(0, Round.currentPlayer);
        Assert.False(sound.isPlaying && sound.clip == Round.ClipTimer5);
        EngineLoop.Run(2); // under 5 s left
        Assert.True(sound.isPlaying && sound.clip == Round.ClipTimer5);
        Assert.Equal(0, Round.currentPlayer);
        EngineLoop.Run(4.5f);
        Assert.Equal(Round.ClipTimerUp, sound.lastPlayed);
        Scenes.RunUntil(() => Round.currentPlayer == 1, 15); // the timed-out turn ended
    }

    [Fact]
    public void RageButtonAtMaxRageOffersThreeBonusesAndEachBonusDoesItsPart()
    {
        MenuMatch();
        Run("click Player0/Hand/HandCard(Clone)");
        Scenes.RunUntil(() => MyTurn() || BotTurn(), 60);
        if (MyTurn()) Run("press Canvas/ButtonSkipTurn");
        Scenes.RunUntil(BotTurn, 30);
        Me.AddRP(100 - Me.RP); // (the meter never goes past 100: over 124 there is no button sprite)
        Scenes.RunUntil(MyTurn, 60);
        Assert.True(Round.buttonRage.interactable);
        Run("press Canvas/ButtonRage");
        var effects = CommandEffect.instance;
        Assert.True(Shown("Canvas/RagePanel"));
        Assert.Equal(3, effects.possibleChoices.Distinct().Count());
        Assert.DoesNotContain(effects.rageUITexts, t => t.text == "");
        int chosen = effects.possibleChoices[1];
        Run("press Canvas/RagePanel/Choice1");
        Assert.Equal(0, Me.RP);
        Assert.False(Shown("Canvas/RagePanel"));
        Assert.Equal(effects.SpsRageChoices[chosen], effects.ImgRagePopup.sprite);

        // Each bonus, on the player's turn.
        Scenes.RunUntil(MyTurn, 60);
        int botHp = Bot.HP;
        effects.DoRage(0);
        Assert.Equal(botHp - 3, Bot.HP);
        Me.HP = 10;
        effects.DoRage(1);
        Assert.Equal(15, Me.HP);
        int playable = Me.nbCardPlayable;
        effects.DoRage(2);
        Assert.Equal(playable + 1, Me.nbCardPlayable);
        effects.DoRage(3);
        EngineLoop.Run(5);
        Assert.Equal(5, Me.hand.cards.Count);
        Run("Do_EffectSpawn 125 BOTH BOARD_RANDOM_EMPTY_SLOT"); // a meme on each side
        var mine = Me.board.boardPlacements.Select(s => s.card).ToArray();
        var theirs = Bot.board.boardPlacements.Select(s => s.card).ToArray();
        effects.DoRage(4);
        Assert.Equal(theirs, Me.board.boardPlacements.Select(s => s.card));
        Assert.Equal(mine, Bot.board.boardPlacements.Select(s => s.card));
        Assert.All(Me.board.boardPlacements.Where(s => s.card), s => Assert.Equal(0, s.card.ownerID));
        var all = mine.Concat(theirs).Where(c => c).ToArray();
        Assert.Contains(mine, c => c && c.id == 125);
        Assert.Contains(theirs, c => c && c.id == 125);
        effects.DoRage(5);
        EngineLoop.Frame();
        Assert.All(all, c => Assert.True(c == null)); // (a pinata may leave a new meme in its slot)
    }

    [Fact]
    public void ComputerTurnUsesItsFullRageAndPlaysACard()
    {
        MenuMatchToMyTurn();
        Bot.AddRP(100 - Bot.RP);
        var popup = CommandEffect.instance.TextRagePopup;
        Assert.Equal("", popup.text);
        Run("press Canvas/ButtonSkipTurn");
        bool played = false;
        Scenes.RunUntil(() => { played |= Bot.cardPlaced != null; return MyTurn(); }, 60);
        Assert.True(played);
        Assert.True(Bot.RP < 100); // spent (a destroyed meme gives some back)
        Assert.Contains(popup.text, new[] { "DEAL", "HEAL", "ONEMORE", "DRAWMAX", "SWAP", "DESTROY" }
            .Select(t => I2.Loc.LocalizationManager.GetTermTranslation("UI_GAME/RAGE_" + t)));
    }

    [Fact]
    public void OnlyThePlayersOwnSlotsTakeTheDraggedCardAndItTiltsAndEasesBackGradually()
    {
        MenuMatchToMyTurn();
        int free = Array.FindIndex(Bot.board.boardPlacements, s => s.card == null), hand = Me.hand.cards.Count;
        Run("down Player0/Hand/HandCard(Clone)");
        Run("enter Player1/Board/Slot" + free);
        Run("exit Player1/Board/Slot" + free);
        Assert.False(Bot.board.boardPlacements[free].EffectGlow.activeSelf);
        Run("up"); // released off the player's slots: nothing is played
        Assert.Equal(hand, Me.hand.cards.Count);

        Run("down Player0/Hand/HandCard(Clone)");
        var card = CardSelector.Instance.selectedHandCard.transform;
        EngineLoop.Run(0.3f);
        Run("enter Player0/DragZone"); // the pointer moves: the card leans
        float tilt = Math.Abs(card.rotation.y);
        EngineLoop.Frame(); // the pointer rests: the card eases back from its own lean
        Assert.InRange(Math.Abs(card.rotation.y), tilt / 2, tilt * 0.999f);
    }

    [Fact]
    public void RageUnder100ShowsNoBackdrop()
    {
        MenuMatchToMyTurn();
        CommandEffect.instance.ActivateRage(); // what the rage button calls
        Assert.False(CommandEffect.instance.isOnRage);
        Assert.False(Shown("Canvas/RageBackground") || Shown("Canvas/RagePanel"));
    }

    [Fact]
    public void BoardMemesTriggerOnceAreHealedAndTakeOnlyTheirNewCardsEffectsWhenTransformed()
    {
        MenuMatchToMyTurn();
        for (int i = 0; i < 3; i++) Run("Do_EffectDestroy MEME_ALL 0 BOTH 1"); // a pinata may fill its slot again
        EngineLoop.Frame();
        CardTempScript Mine(int id) => Me.board.boardPlacements.Select(s => s.card).Single(c => c && c.id == id);
        int hp = Bot.HP;
        Run("Do_EffectSpawn 15 OWNER BOARD_RANDOM_EMPTY_SLOT"); // Watchful Owl: at the start of your turn, 1 to the opponent
        Run("StartTurn");
        Assert.Equal(hp - 1, Bot.HP);
        Run("Do_EffectTransform MEME_SPECIFIC 15 OWNER MEME_SELF 0 HAND OWNER"); // into itself: new effects
        EngineLoop.Frame();
        Run("StartTurn");
        Assert.Equal(hp - 2, Bot.HP);
        Run("Do_EffectDestroy MEME_SPECIFIC 15 OWNER 1");
        EngineLoop.Frame();
        Run("StartTurn"); // a destroyed meme fires no more
        Assert.Equal(hp - 2, Bot.HP);

        Run("Do_EffectSpawn 1 OWNER BOARD_RANDOM_EMPTY_SLOT"); // Sleepy Toad 2/3
        var toad = Mine(1);
        Run("Do_EffectDeal MEME_SPECIFIC 1 OWNER VALUE 2");
        Run("Do_EffectHeal MEME_SPECIFIC 1 OWNER VALUE 1");
        Assert.Equal((2, "2"), (toad.hp, toad.cardView.m_textLife.text));
        Run("Do_EffectHeal MEME_SPECIFIC 1 OWNER VALUE 5");
        Assert.Equal(3, toad.hp); // up to its card's HP
        Run("Do_EffectTransform MEME_SPECIFIC 1 OWNER MEME_SPECIFIC 15 HAND OWNER");
        Assert.Same(toad, Mine(15));
        Run("StartTurn");
        Assert.Equal(hp - 3, Bot.HP);
    }

    [Fact]
    public void TheComputersDeckTakesItsMaximumFromTheTestLibraryAndAHandCardGoesBackToTheDeck()
    {
        MenuMatch(testDeck: true); // the computer's deck: 20 of the 20 test-deck cards
        Assert.Equal(20, Bot.deck.cards.Count + Bot.hand.cards.Count);
        var card = Me.hand.cards[0];
        int deck = Me.deck.cards.Count;
        Me.hand.ReplaceInDeck(0);
        EngineLoop.Frame();
        Assert.True(card == null);
        Assert.Equal(deck + 1, Me.deck.cards.Count);
    }
}
