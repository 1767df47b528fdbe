// Issue 5: card effects. Each effect kind through a card played in a match against the computer (the
// console's DrawSpecific and PlayCard, as the program joins them), the trigger cards on their events,
// the console's effect commands; then TargetManager: selectors, ownership (RANDOM too), conditions with
// their operators, multipliers.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Phase = RoundManager.e_GamePhase;

public class EffectTests
{
    static RoundManager Round => RoundManager.Instance;
    static PlayerTemp Me => Round.players[0];
    static PlayerTemp Bot => Round.players[1];
    static TargetManager Targets => TargetManager.Instance;

    static void Run(string line) => Assert.Equal("", Commands.Run(line));

    static CardTempScript[] Board(PlayerTemp p) => p.board.boardPlacements.Select(s => s.card).Where(c => c != null).ToArray();

    static int[] Ids(System.Collections.Generic.IEnumerable<CardTempScript> cards) => cards.Select(c => c.id).OrderBy(i => i).ToArray();

    static int EmptySlot(PlayerTemp p) => System.Array.FindIndex(p.board.boardPlacements, s => s.card == null);

    /// <summary>
    /// A match from the menu's ButtonVsAI, run to the player's turn; both boards and both hands are then
    /// emptied through the console (Do_EffectDestroy, Do_EffectDiscard).
    /// </summary>
    static void MyTurn()
    {
        Game.Boot(Scenes.FreshSave());
        PlayerPrefs.SetInt("TutoDone", 1);
        SceneManager.LoadScene("MainMenu");
        Scenes.RunUntil(() => PlayerDataManager.Instance.isInit, 20);
        Run("press Canvas/ButtonVsAI");
        Scenes.RunUntil(() => Round != null && Round.currentPhase == Phase.FIRST_BLOOD && Me.hand.cards.Count == 3, 30);
        Run("click Player0/Hand/HandCard(Clone)");
        Scenes.RunUntil(() => Round.currentPlayer == 0 && Round.currentPhase == Phase.PLAYCARD && Round.buttonSkipTurn.interactable, 60);
        for (int i = 0; i < 3 && Board(Me).Length + Board(Bot).Length > 0; i++)
            Run("Do_EffectDestroy MEME_ALL 0 BOTH 1"); // a pinata may fill its slot again
        Run("Do_EffectDiscard 1 HAND BOTH");
        EngineLoop.Run(1.1f); // the destroyed cards' rage lands
        Assert.Empty(Board(Me).Concat(Board(Bot)));
        Assert.Empty(Me.hand.cards.Concat(Bot.hand.cards));
    }

    /// <summary>Draws the card (DrawSpecific) and plays it on the slot (PlayCard); runs until it is put and its
    /// ON_WHOOP effects ran. The turn then ends (its attack begins, and hits two seconds later), unless kept:
    /// the console's Draw then gives a card and a new play, so the put does not end the turn.</summary>
    static CardTempScript Play(int id, int slot, bool keepTurn = false)
    {
        Run("DrawSpecific " + id);
        var card = Me.hand.cards.Last();
        Assert.Equal(id, card.id);
        EngineLoop.Run(0.6f); // the draw animation
        Run("PlayCard " + (Me.hand.cards.Count - 1) + " " + slot);
        if (keepTurn)
        {
            Run("Draw");
            Scenes.RunUntil(() => Round.listCardByArrival.Contains(card), 3);
        }
        else
            Scenes.RunUntil(() => Round.currentPhase == Phase.ATTACK, 3);
        Assert.Equal(slot, card.boardID);
        return card;
    }

    static void Spawn(int id, string owner) => Run("Do_EffectSpawn " + id + " " + owner + " BOARD_RANDOM_EMPTY_SLOT");

    static string Shown(string path) => Commands.Find(path).GetComponent<TMPro.TMP_Text>().text;

    // ---- Each effect kind through a card played in a match ----

    [Fact]
    public void DealCardHitsEveryEnemyMemeThatMeetsItsCondition()
    {
        MyTurn();
        Spawn(18, "OPPONENT"); // Rubber Duck 0/1
        Spawn(3, "OPPONENT");  // Tiny Knight 1/4
        var duck = Board(Bot).Single(c => c.id == 18);
        var knight = Board(Bot).Single(c => c.id == 3);
        int botHp = Bot.HP;
        Play(39, 0); // Paper Plane: 2 to every enemy meme with HP <= 2
        Assert.Equal(-1, duck.hp);
        Assert.Equal(4, knight.hp);
        Assert.Equal(botHp, Bot.HP);
        EngineLoop.Run(1.1f);
        Assert.True(duck == null); // dead a second after the hit
        Assert.Equal(new[] { 3 }, Ids(Board(Bot)));
    }

    [Fact]
    public void HealCardHealsItsPlayerOncePerMemeOnItsBoard()
    {
        MyTurn();
        Spawn(1, "OWNER");
        Spawn(1, "OWNER");
        int hp = Me.HP - 5;
        Run("Do_EffectDeal PLAYER 0 OWNER VALUE 5");
        Assert.Equal(hp, Me.HP);
        Play(49, EmptySlot(Me)); // Cheer Squad: heal 1, times the memes on its board (itself too)
        Assert.Equal(hp + 3, Me.HP);
        Assert.Equal((hp + 3).ToString(), Shown("Canvas/Player0/HP"));
    }

    [Fact]
    public void DrawCardDrawsTheDecksTopCard()
    {
        MyTurn();
        int deck = Me.deck.cards.Count;
        var top = Me.deck.cards[0];
        Play(12, 0); // Cold Coffee: draw 1
        Assert.Equal(deck - 1, Me.deck.cards.Count);
        Assert.Same(top, Me.hand.cards.Single().card);
    }

    [Fact]
    public void DestroyCardDestroysARandomEnemyMeme()
    {
        MyTurn();
        Spawn(3, "OPPONENT");
        var knight = Board(Bot).Single();
        Play(21, 0); // Black Hole: destroy a random enemy meme
        EngineLoop.Frame();
        Assert.True(knight == null);
        Assert.Empty(Board(Bot));
        Assert.Contains(3, Bot.NbMemeDestroyed);
    }

    [Fact]
    public void PutCardPutsAMemeFromTheGameDataInItsOwnersHandAndBothGivesEachPlayerHisOwnCopy()
    {
        MyTurn();
        var copycat = Play(16, 0); // Copycat: put card 1 into your hand
        var toad = Me.hand.cards.Single();
        Assert.Equal((1, 0, -1), (toad.id, toad.ownerID, toad.boardID));
        Assert.Same(Me.hand.transform, toad.transform.parent);
        Assert.Equal("Sleepy Toad", toad.cardView.m_textName.text);

        // To BOTH, the card goes to the owner and a copy of the live card (Instantiate) to the other.
        var both = ScriptableObject.CreateInstance<Data_Effect_Put>();
        both.Put_Target = e_TargetSelector.MEME_ANY;
        both.Put_Target_Specific = 2;
        both.Put_Quantity = 1;
        both.Put_From = e_WhereFrom.GAME_DB;
        both.Put_To = e_WhereTo.HAND;
        both.Owner_To = e_Ownership.BOTH;
        EffectPut.ExecuteCommand(both, copycat);
        var mine = Me.hand.cards.Last();
        var theirs = Bot.hand.cards.Single();
        Assert.NotSame(mine, theirs);
        Assert.Equal((2, 0, 2, 1), (mine.id, mine.ownerID, theirs.id, theirs.ownerID));
        Assert.Same(theirs.gameObject, theirs.cardView.gameObject);
        Assert.Same(theirs, theirs.cardView.m_textName.GetComponentInParent<CardTempScript>());
        Assert.Equal("Angry Pixel", theirs.cardView.m_textName.text);
        Assert.Same(mine.cardView, mine.GetComponent<CardView>());
    }

    [Fact]
    public void TransformCardTurnsTheOppositeMemeIntoItsCardAndDropsItsEffects()
    {
        MyTurn();
        Spawn(15, "OPPONENT"); // Watchful Owl, a trigger card
        var owl = Board(Bot).Single();
        Assert.Single(owl.GetComponents<A_Effect>());
        Play(17, owl.boardID); // Magic Hat: the opposite meme becomes card 18
        Assert.Equal((18, 0, 1), (owl.id, owl.dmg, owl.hp));
        Assert.Equal("Rubber Duck", owl.cardView.m_textName.text);
        EngineLoop.Frame();
        Assert.Empty(owl.GetComponents<A_Effect>());
    }

    [Fact]
    public void SwapCardSwapsTheBoardsSlotBySlot()
    {
        MyTurn();
        Spawn(3, "OPPONENT");
        var knight = Board(Bot).Single();
        int k = knight.boardID, m = (k + 1) % 3;
        var mirror = Play(22, m); // Mirror Mirror: swap the boards
        Assert.Same(knight, Me.board.boardPlacements[k].card);
        Assert.Same(mirror, Bot.board.boardPlacements[m].card);
        Assert.Equal((0, 1), (knight.ownerID, mirror.ownerID));
        Assert.Same(Me.board.boardPlacements[k].transform, knight.transform.parent);
        Assert.Same(Bot.board.boardPlacements[m].transform, mirror.transform.parent);
    }

    [Fact]
    public void SpawnPinataPutsItsMemeInItsSlotWhenDestroyed()
    {
        MyTurn();
        var popper = Play(46, 1); // Party Popper, pinata: spawn card 1 in its own slot
        Run("Do_EffectDestroy MEME_SPECIFIC 46 OWNER 1");
        Assert.True(popper == null);
        var toad = Me.board.boardPlacements[1].card;
        Assert.Equal((1, 0, 1), (toad.id, toad.ownerID, toad.boardID));
        Assert.Same(Me.board.boardPlacements[1].transform, toad.transform.parent);
        Assert.Contains(toad, Round.listCardByArrival);
    }

    [Fact]
    public void DiscardCardDiscardsARandomOpponentCard()
    {
        MyTurn();
        Run("Do_EffectDraw 2 OPPONENT");
        EngineLoop.Run(1.1f);
        var bots = Bot.hand.cards.ToArray();
        int discarded = Bot.NbMemeDiscarded.Count;
        Assert.Equal(2, bots.Length);
        Play(20, 0); // Thief Cat: discard a random opponent card
        Assert.Single(Bot.hand.cards);
        Assert.Equal(discarded + 1, Bot.NbMemeDiscarded.Count);
        EngineLoop.Frame();
        Assert.Single(bots, c => c == null);
    }

    [Fact]
    public void GiveRagePinataGivesItsRageWhenDestroyedBeforeTheKillsRage()
    {
        MyTurn();
        Play(114, 0); // Snow Globe, pinata: gain 10 rage
        Me.RP = 0;
        Run("Do_EffectDestroy MEME_SPECIFIC 114 OWNER 1");
        Assert.Equal(10, Me.RP);
        EngineLoop.Run(1.1f); // the flying rage points of the kill
        Assert.Equal(20, Me.RP);
    }

    [Fact]
    public void RefreshCardRaisesItsOtherMemesStats()
    {
        MyTurn();
        Spawn(1, "OWNER");
        Spawn(1, "OWNER");
        var train = Play(14, EmptySlot(Me)); // Hype Train: your other memes +1/+1
        Assert.All(Board(Me).Where(c => c != train), c => Assert.Equal((3, 4), (c.dmg, c.hp)));
        Assert.Equal((2, 2), (train.dmg, train.hp));
        var toad = Board(Me).First(c => c != train);
        Assert.Equal(("3", "4"), (toad.cardView.m_textDamage.text, toad.cardView.m_textLife.text));
    }

    // ---- Triggers and console commands ----

    [Fact]
    public void TriggerCardsFireOnTheirOwnersEvents()
    {
        MyTurn();
        int hp = Me.HP - 5;
        Run("Do_EffectDeal PLAYER 0 OWNER VALUE 5");
        Play(32, 0, keepTurn: true); // Nurse Bot: when you play a meme, heal your player 1
        Assert.Equal(hp, Me.HP);
        Play(31, 1, keepTurn: true); // Rage Drum: when one of your memes is destroyed, gain 15 rage
        var bee = Play(33, 2, keepTurn: true); // Angry Bee: when this takes damage, 1 to the opponent
        Assert.Equal(hp + 2, Me.HP);

        int botHp = Bot.HP;
        Me.RP = 0;
        Run("Do_EffectDeal MEME_SPECIFIC 33 OWNER VALUE 1");
        Assert.Equal(botHp - 1, Bot.HP);
        Scenes.RunUntil(() => bee == null, 2); // dead a second after the hit: the drum
        Assert.Equal(15, Me.RP);

        Run("Do_EffectDestroy MEME_ALL 0 OWNER 1");
        Run("Do_EffectDiscard 1 HAND OWNER");
        Play(15, 0, keepTurn: true); // Watchful Owl: at the start of your turn, 1 to the opponent
        Play(51, 1, keepTurn: true); // Alarm Clock: at the end of your turn, draw 1
        int hand = Me.hand.cards.Count;
        botHp = Bot.HP;
        Run("DoFinishTurn"); // the player's end: the clock draws
        Assert.Equal(hand + 1, Me.hand.cards.Count);
        Run("StartTurn"); // the computer's start: the owl waits
        Run("DoFinishTurn");
        Assert.Equal(hand + 1, Me.hand.cards.Count);
        Assert.Equal(botHp, Bot.HP);
        Run("StartTurn"); // the player's start
        Assert.Equal(botHp - 1, Bot.HP);
    }

    [Fact]
    public void ConsoleEffectCommandsRunWithNoSourceCardForTheCurrentPlayer()
    {
        MyTurn();
        Spawn(2, "OWNER");
        Spawn(3, "OPPONENT");
        Spawn(1, "OPPONENT");
        Run("Do_EffectTransform MEME_ALL 0 OPPONENT MEME_SPECIFIC 18 HAND OWNER");
        Assert.Equal(new[] { 18, 18 }, Ids(Board(Bot)));
        Assert.Equal(new[] { 2 }, Ids(Board(Me)));

        Run("Do_EffectPut 1 MEME_ANY 5 OWNER GAME_DB HAND");
        Run("Do_EffectPut 1 MEME_ALL 0 OWNER BOARD HAND"); // the board's card back to the hand
        Assert.Empty(Board(Me));
        Assert.Equal(new[] { 2, 5 }, Ids(Me.hand.cards));
        Assert.All(Me.hand.cards, c => Assert.Equal((0, -1), (c.ownerID, c.boardID)));

        Bot.RP = 0;
        Run("Do_EffectGiveRage VALUE 30 OPPONENT");
        Assert.Equal(30, Bot.RP);

        int deck = Me.deck.cards.Count;
        Run("HandFull"); // draws up to the hand's limit, a card a second
        EngineLoop.Run(2.1f);
        Assert.Equal(5, Me.hand.cards.Count);
        Assert.Equal(deck - 3, Me.deck.cards.Count);
    }

    // ---- Effects given to a card's data (as DataManager builds them), then spawned, played or run ----

    static T Effect<T>(e_EffectType type, int card) where T : Data_Effect
    {
        var data = ScriptableObject.CreateInstance<T>();
        data.Type = type;
        DataManager.Instance.Memes[card].Effects.Add(data);
        return data;
    }

    [Fact]
    public void SpecificMemeTriggersFireForThatMemeOnly()
    {
        MyTurn();
        var heal = Effect<Data_Effect_Heal>(e_EffectType.HEAL, 5);
        var deal = Effect<Data_Effect_Deal>(e_EffectType.DEAL, 5);
        var spawn = Effect<Data_Effect_Spawn>(e_EffectType.SPAWN, 5);
        foreach (var d in new Data_Effect[] { heal, deal, spawn })
            (d.Trigger_Type, d.Trigger_MemeType, d.Trigger_TargetId) = (e_TriggerType.TRIG_ON_MEME_SPAWNED, e_TriggerTarget.MEME_SPECIFIC, 3);
        (heal.Heal_Target, heal.Heal_Quantity, deal.Deal_Target, deal.Deal_Quantity) = (e_TargetSelector.PLAYER, 1, e_TargetSelector.PLAYER, 1);
        (deal.TargetOwnership, spawn.TargetOwnership, spawn.Spawn_Target_Specific) = (e_Ownership.OPPONENT, e_Ownership.OPPONENT, 18);
        int hp = Me.HP - 5, botHp = Bot.HP;
        Run("Do_EffectDeal PLAYER 0 OWNER VALUE 5");
        var duck = Play(5, 0, keepTurn: true); // Lucky Duck: when a Tiny Knight comes, heal 1, 1 to the opponent, a Rubber Duck for him
        Spawn(1, "OWNER");
        Assert.Equal((hp, botHp), (Me.HP, Bot.HP));
        Spawn(3, "OWNER");
        Assert.Equal((hp + 1, botHp - 1), (Me.HP, Bot.HP));
        Assert.Equal(new[] { 18 }, Ids(Board(Bot)));

        // The same test in the other effects
        var knight = Board(Me).Single(c => c.id == 3);
        void Check<TFx, TData>() where TFx : A_Effect where TData : Data_Effect
        {
            var d = ScriptableObject.CreateInstance<TData>();
            (d.Trigger_Type, d.Trigger_MemeType, d.Trigger_TargetId) = (e_TriggerType.TRIG_ON_MEME_SPAWNED, e_TriggerTarget.MEME_SPECIFIC, 3);
            var fx = duck.gameObject.AddComponent<TFx>();
            fx.Init(duck, d);
            Assert.True(fx.CheckTrigger(e_TriggerType.TRIG_ON_MEME_SPAWNED, knight), typeof(TFx).Name);
            Assert.False(fx.CheckTrigger(e_TriggerType.TRIG_ON_MEME_SPAWNED, duck), typeof(TFx).Name);
        }
        Check<EffectDestroy, Data_Effect_Destroy>();
        Check<EffectDiscard, Data_Effect_Discard>();
        Check<EffectDraw, Data_Effect_Draw>();
        Check<EffectGiveRage, Data_Effect_GiveRage>();
        Check<EffectPut, Data_Effect_Put>();
        Check<EffectSwap, Data_Effect_Swap>();
        Check<EffectTransform, Data_Effect_Transform>();
    }

    [Fact]
    public void DestroyTakesDistinctMemesOnTheSideItTargets()
    {
        TargetBoards();
        Run("Do_EffectDestroy MEME_RANDOM 0 OPPONENT 3"); // three random picks, three memes
        Assert.Empty(Board(Bot));

        Spawn(3, "OPPONENT");
        var destroy = Effect<Data_Effect_Destroy>(e_EffectType.DESTROY_MEME, 5);
        (destroy.Trigger_MemeType, destroy.TargetOwnership, destroy.Destroy_Target, destroy.Destroy_Quantity) = (e_TriggerTarget.MEME_SELF, e_Ownership.OPPONENT, e_TargetSelector.MEME_ALL, 1);
        Play(5, EmptySlot(Me)); // Lucky Duck: destroy the opponent's memes (its trigger's side is its owner's)
        EngineLoop.Frame();
        Assert.Empty(Board(Bot));
        Assert.Equal(new[] { 1, 2, 5 }, Ids(Board(Me)));
        Assert.Equal(e_Ownership.OPPONENT, destroy.TargetOwnership);
    }

    [Fact]
    public void PutFromAHandOfOnlyItsSourceMovesNothingAndToBothCopiesThePickedCard()
    {
        MyTurn();
        var put = ScriptableObject.CreateInstance<Data_Effect_Put>();
        (put.Put_Target, put.Put_Target_Specific, put.Put_Quantity, put.Put_From, put.Put_To) = (e_TargetSelector.MEME_RANDOM, 1, 1, e_WhereFrom.HAND, e_WhereTo.HAND);
        Run("DrawSpecific 5");
        var duck = Me.hand.cards.Single();
        EffectPut.ExecuteCommand(put, duck);
        Assert.Same(duck, Me.hand.cards.Single());

        put.Owner_To = e_Ownership.BOTH; // the hand's card back to its owner, a copy of it to the other
        EffectPut.ExecuteCommand(put);
        Assert.Equal((5, 5), (Me.hand.cards.Single().id, Bot.hand.cards.Single().id));
        Assert.Equal("Lucky Duck", Bot.hand.cards.Single().cardView.m_textName.text);
    }

    [Fact]
    public void OngoingRefreshGivesItsChangeToEveryTarget()
    {
        MyTurn();
        var refresh = Effect<Data_Effect_Refresh>(e_EffectType.REFRESH, 5);
        (refresh.Trigger_Type, refresh.Trigger_MemeType, refresh.Trigger_TargetId) = (e_TriggerType.TRIG_ON_REFRESH, e_TriggerTarget.MEME_SPECIFIC, 3);
        (refresh.Refresh_Target, refresh.Refresh_Quantity_Type, refresh.Refresh_Quantity_Attack) = (e_TargetSelector.MEME_ALL, e_Quantifier.STATS_ADD, 1);
        Play(5, 0, keepTurn: true); // Lucky Duck: your memes +1 attack while you have a Tiny Knight
        Spawn(1, "OWNER");
        Assert.All(Board(Me), c => Assert.Equal(c.card.ATK, c.dmg));
        Spawn(3, "OWNER");
        Assert.All(Board(Me), c => Assert.Equal(c.card.ATK + 1, c.dmg));
        Run("Do_EffectDestroy MEME_SPECIFIC 3 OWNER 1");
        Assert.All(Board(Me), c => Assert.Equal(c.card.ATK, c.dmg));
    }

    [Fact]
    public void RandomTargetIsDrawnAmongTheCardsMeetingTheCondition()
    {
        var pixel = TargetBoards();
        var knight = ScriptableObject.CreateInstance<Data_Effect>();
        (knight.Condition_Type, knight.Condition_Operator, knight.Condition_Arg) = (e_Condition.MEME_HP, e_ConditionOperator.EQUALS, 4);
        for (int i = 0; i < 10; i++)
            Assert.Equal(new[] { 3 }, Ids(Get<CardTempScript>(e_TargetSelector.MEME_RANDOM, e_Ownership.OPPONENT, knight, pixel)));
    }

    [Fact]
    public void DestroyedMemeDealTriggerReactsToItsOwnersSide()
    {
        MyTurn();
        var deal = Effect<Data_Effect_Deal>(e_EffectType.DEAL, 3);
        (deal.Trigger_Type, deal.Trigger_MemeType, deal.Trigger_TargetOwnership) = (e_TriggerType.TRIG_ON_MEME_DESTROYED, e_TriggerTarget.MEME_ANY, e_Ownership.OWNER);
        (deal.Deal_Target, deal.TargetOwnership, deal.Deal_Quantity) = (e_TargetSelector.PLAYER, e_Ownership.OPPONENT, 1);
        Play(3, 0, keepTurn: true); // Tiny Knight: when one of its owner's memes is destroyed, 1 to the other player
        Run("Do_EffectSwap BOARDS"); // now the computer's
        Spawn(1, "OPPONENT");
        Spawn(1, "OWNER");
        int hp = Me.HP;
        Run("Do_EffectDestroy MEME_SPECIFIC 1 OWNER 1");
        Assert.Equal(hp, Me.HP);
        Run("Do_EffectDestroy MEME_SPECIFIC 1 OPPONENT 1");
        Assert.Equal(hp - 1, Me.HP);
    }

    [Fact]
    public void ConsoleSpawnInTheOppositeSlotRunsWithNoSourceCard()
    {
        MyTurn();
        Run("Do_EffectSpawn 1 OWNER OPPOSITE_SLOT 2"); // the current player's slot 2 faces the computer's
        Assert.Equal(1, Bot.board.boardPlacements[2].card.id);
    }

    // ---- TargetManager ----

    /// <summary>Boards: the player's Sleepy Toad (1, 2/3) and Angry Pixel (2, 3/2); the computer's Sleepy Toad,
    /// Rubber Duck (18, 0/1) and Tiny Knight (3, 1/4). Returns the player's Angry Pixel, the source.</summary>
    static CardTempScript TargetBoards()
    {
        MyTurn();
        Spawn(1, "OWNER");
        Spawn(2, "OWNER");
        Spawn(1, "OPPONENT");
        Spawn(18, "OPPONENT");
        Spawn(3, "OPPONENT");
        return Board(Me).Single(c => c.id == 2);
    }

    static T[] Get<T>(e_TargetSelector selector, e_Ownership owner, Data_Effect effect, CardTempScript source, int id = 0) =>
        Targets.GetTargets<T>(selector, owner, effect, source, id).ToArray();

    [Fact]
    public void SelectorsAndOwnershipPickTheirTargets()
    {
        var pixel = TargetBoards();
        var toad = Board(Me).Single(c => c.id == 1);
        var none = ScriptableObject.CreateInstance<Data_Effect>();
        Run("DrawSpecific 5");

        Assert.Equal(new[] { Me }, Get<PlayerTemp>(e_TargetSelector.PLAYER, e_Ownership.OWNER, none, pixel));
        Assert.Equal(new[] { Me, Bot }, Get<PlayerTemp>(e_TargetSelector.PLAYER, e_Ownership.BOTH, none, pixel));
        Assert.Equal(new[] { Bot }, Get<PlayerTemp>(e_TargetSelector.PLAYER, e_Ownership.OWNER, none, Board(Bot)[0]));
        Assert.Equal(Board(Bot), Get<CardTempScript>(e_TargetSelector.MEME_ALL, e_Ownership.OPPONENT, none, pixel));
        Assert.Equal(Board(Me).Concat(Board(Bot)), Get<CardTempScript>(e_TargetSelector.MEME_ALL, e_Ownership.BOTH, none, pixel));
        Assert.Equal(new[] { toad }, Get<CardTempScript>(e_TargetSelector.MEME_ALL_OTHER, e_Ownership.OWNER, none, pixel));
        Assert.Equal(new[] { 1, 1 }, Ids(Get<CardTempScript>(e_TargetSelector.MEME_SPECIFIC, e_Ownership.BOTH, none, pixel, 1)));
        Assert.Equal(new[] { pixel }, Get<CardTempScript>(e_TargetSelector.MEME_SELF, e_Ownership.OWNER, none, pixel));
        Assert.Equal(new[] { pixel.GetOpposite() }, Get<CardTempScript>(e_TargetSelector.MEME_OPPOSITE, e_Ownership.OWNER, none, pixel));
        Assert.Equal(new IDamageable[] { Bot }.Concat(Board(Bot)), Get<IDamageable>(e_TargetSelector.CHARACTERS, e_Ownership.OPPONENT, none, pixel));
        Assert.Equal(new[] { 5 }, Ids(Get<CardTempScript>(e_TargetSelector.HAND, e_Ownership.OWNER, none, pixel)));
        for (int i = 0; i < 10; i++)
        {
            Assert.Contains(Get<CardTempScript>(e_TargetSelector.MEME_RANDOM, e_Ownership.OPPONENT, none, pixel).Single(), Board(Bot));
            Assert.Equal(new[] { toad }, Get<CardTempScript>(e_TargetSelector.MEME_OTHER_RANDOM, e_Ownership.OWNER, none, pixel));
            // RANDOM: one whole side, the source's or the other
            var side = Get<CardTempScript>(e_TargetSelector.MEME_ALL, e_Ownership.RANDOM, none, pixel);
            Assert.True(side.SequenceEqual(Board(Me)) || side.SequenceEqual(Board(Bot)));
        }

        // RANDOM never picks a side without targets while the other has some.
        var knight = ScriptableObject.CreateInstance<Data_Effect>();
        knight.Condition_Type = e_Condition.MEME_HP;
        knight.Condition_Operator = e_ConditionOperator.EQUALS;
        knight.Condition_Arg = 4;
        for (int i = 0; i < 10; i++)
            Assert.Equal(new[] { 3 }, Ids(Get<CardTempScript>(e_TargetSelector.MEME_ALL, e_Ownership.RANDOM, knight, pixel)));
        Assert.Empty(Get<CardTempScript>(e_TargetSelector.MEME_SPECIFIC, e_Ownership.RANDOM, none, pixel, 125));
    }

    [Fact]
    public void ConditionsFilterCardTargetsWithEachOperator()
    {
        foreach (var (a, op, b, result) in new (int, e_ConditionOperator, int, bool)[]
        {
            (2, e_ConditionOperator.EQUALS, 2, true), (2, e_ConditionOperator.EQUALS, 3, false),
            (2, e_ConditionOperator.DIFFERENT, 3, true), (2, e_ConditionOperator.DIFFERENT, 2, false),
            (3, e_ConditionOperator.GREATER, 2, true), (2, e_ConditionOperator.GREATER, 2, false),
            (2, e_ConditionOperator.GREATER_OR_EQUALS, 2, true), (1, e_ConditionOperator.GREATER_OR_EQUALS, 2, false),
            (1, e_ConditionOperator.LESSER, 2, true), (2, e_ConditionOperator.LESSER, 2, false),
            (2, e_ConditionOperator.LESSER_OR_EQUALS, 2, true), (3, e_ConditionOperator.LESSER_OR_EQUALS, 2, false),
        })
            Assert.Equal(result, TargetManager.CheckCondOperator(a, op, b));

        var pixel = TargetBoards();
        CardTempScript[] Where(e_Condition type, e_ConditionOperator op, int arg, e_Ownership owner = e_Ownership.OWNER)
        {
            var effect = ScriptableObject.CreateInstance<Data_Effect_Deal>();
            effect.Condition_Type = type;
            effect.Condition_Operator = op;
            effect.Condition_Arg = arg;
            effect.Condition_Ownership = owner;
            return Get<CardTempScript>(e_TargetSelector.MEME_ALL, e_Ownership.OPPONENT, effect, pixel);
        }
        Assert.Equal(new[] { 1 }, Ids(Where(e_Condition.MEME_ATK, e_ConditionOperator.GREATER, 1)));
        Assert.Equal(new[] { 3, 18 }, Ids(Where(e_Condition.MEME_ATK, e_ConditionOperator.LESSER_OR_EQUALS, 1)));
        Assert.Equal(new[] { 1, 3 }, Ids(Where(e_Condition.MEME_HP, e_ConditionOperator.GREATER_OR_EQUALS, 3)));
        Assert.Equal(new[] { 1, 18 }, Ids(Where(e_Condition.MEME_HP, e_ConditionOperator.DIFFERENT, 4)));
        Assert.Equal(new[] { 18 }, Ids(Where(e_Condition.MEME_HP, e_ConditionOperator.LESSER, 3)));
        Assert.Equal(new[] { 1, 3, 18 }, Ids(Where(e_Condition.MEME_TYPE, e_ConditionOperator.EQUALS, (int)e_MemeType.NORMAL)));
        // Presence and board count look at the chosen side, not at the target: all or nothing.
        Assert.Equal(3, Where(e_Condition.MEME_PRESENCE, e_ConditionOperator.EQUALS, 2).Length);
        Assert.Empty(Where(e_Condition.MEME_PRESENCE, e_ConditionOperator.EQUALS, 3));
        Assert.Equal(3, Where(e_Condition.MEME_PRESENCE, e_ConditionOperator.EQUALS, 3, e_Ownership.OPPONENT).Length);
        Assert.Equal(3, Where(e_Condition.NB_MEMES_ON_BOARD, e_ConditionOperator.EQUALS, 2).Length);
        Assert.Empty(Where(e_Condition.NB_MEMES_ON_BOARD, e_ConditionOperator.GREATER, 2));
        Assert.Equal(3, Where(e_Condition.NB_MEMES_ON_BOARD, e_ConditionOperator.GREATER, 2, e_Ownership.BOTH).Length);
        pixel.killedById = 39;
        Assert.Equal(3, Where(e_Condition.MEME_DESTROYED_BY, e_ConditionOperator.EQUALS, 39).Length);
        Assert.Empty(Where(e_Condition.MEME_DESTROYED_BY, e_ConditionOperator.EQUALS, 21));
    }

    [Fact]
    public void MultipliersCountTheChosenSidesMemes()
    {
        var pixel = TargetBoards();
        int Times(e_Multiplier type, e_Ownership owner, int specific = -1)
        {
            var effect = ScriptableObject.CreateInstance<Data_Effect_Draw>();
            effect.Multiplier_Type = type;
            effect.Multiplier_OwnershipTarget = owner;
            effect.Multiplier_SelectorTarget = specific < 0 ? e_MultiplierSelector.ALL : e_MultiplierSelector.MEME_SPECIFIC;
            effect.Multiplier_TargetId = specific;
            return Targets.GetNbMultiply(effect, pixel);
        }
        Assert.Equal(1, Times(e_Multiplier.NONE, e_Ownership.BOTH));
        Assert.Equal(2, Times(e_Multiplier.GET_NB_MEMES_ON_BOARD, e_Ownership.OWNER));
        Assert.Equal(3, Times(e_Multiplier.GET_NB_MEMES_ON_BOARD, e_Ownership.OPPONENT));
        Assert.Equal(2, Times(e_Multiplier.GET_NB_MEMES_ON_BOARD, e_Ownership.BOTH, 1));
        for (int i = 0; i < 10; i++)
            Assert.Contains(Times(e_Multiplier.GET_NB_MEMES_ON_BOARD, e_Ownership.RANDOM), new[] { 2, 3 });

        Run("DrawSpecific 1");
        Run("DrawSpecific 2");
        Assert.Equal(2, Times(e_Multiplier.GET_NB_MEMES_IN_HAND, e_Ownership.OWNER));
        Assert.Equal(1, Times(e_Multiplier.GET_NB_MEMES_IN_HAND, e_Ownership.OWNER, 2));
        int mine = Times(e_Multiplier.GET_NB_MEMES_DISCARDED, e_Ownership.OWNER), theirs = Times(e_Multiplier.GET_NB_MEMES_DISCARDED, e_Ownership.OPPONENT);
        Run("Do_EffectDiscard 1 HAND OWNER");
        Assert.Equal((mine + 2, theirs), (Times(e_Multiplier.GET_NB_MEMES_DISCARDED, e_Ownership.OWNER), Times(e_Multiplier.GET_NB_MEMES_DISCARDED, e_Ownership.OPPONENT)));
        mine = Times(e_Multiplier.GET_NB_MEMES_DESTROYED, e_Ownership.OWNER);
        theirs = Times(e_Multiplier.GET_NB_MEMES_DESTROYED, e_Ownership.OPPONENT, 18);
        Run("Do_EffectDestroy MEME_SPECIFIC 18 OPPONENT 1");
        Assert.Equal(mine, Times(e_Multiplier.GET_NB_MEMES_DESTROYED, e_Ownership.OWNER));
        Assert.True(Times(e_Multiplier.GET_NB_MEMES_DESTROYED, e_Ownership.OPPONENT, 18) > theirs);
    }
}
