// Issue 7 (deck menu, deck building, collection browser, home deck picker) and issue 8's crafting,
// played through the example's main menu as the player would.
using System.Collections.Generic;
using System.Linq;
using Dto;
using SpilGames.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class DeckTests
{
    /// <summary>
    /// Slash-separated paths under the scene's Canvas, passed to Commands.Find and Commands.Run.
    /// Each grid path ends in a slash so that "Card" plus an index can be appended.
    /// </summary>
    const string Menu = "Canvas/DeckMenu/";
    const string Builder = Menu + "MenuBuilder/Grid/";
    const string Strip = Menu + "MenuDeck/DeckStrip/";
    const string Browser = Menu + "MenuCollection/Grid/Cards/";
    const string Second = Menu + "MenuCollection/SecondGrid/Cards/";
    const string Preview = Menu + "Preview/";
    const string Picker = "Canvas/Home/DeckSelector/";

    /// <summary>A player who has done the tutorial logs in (a new player unless the save folder was used).</summary>
    static PlayerDataManager LogIn(string save = null)
    {
        // A fresh save is made unless one is passed in, so calling LogIn twice with the same save
        // folder logs the same profile in again.
        Game.Boot(save ?? Scenes.FreshSave());
        // The pref is set before the scene loads, so the main menu reads the tutorial as done from
        // its first frame.
        PlayerPrefs.SetInt("TutoDone", 1);
        SceneManager.LoadScene("MainMenu");
        // Waits up to 10 for the home's decks button to exist, which is the sign that login has
        // finished and the home is showing.
        Scenes.RunUntil(() => Commands.Find("Canvas/Home/ButtonDecks") != null, 10);
        return PlayerDataManager.Instance;
    }

    static void Do(params string[] lines)
    {
        // Commands.Run returns an empty string on success and a message otherwise, such as "not
        // interactable: <path>". Asserting "" makes a refused step fail the test with that
        // message.
        foreach (var line in lines) Assert.Equal("", Commands.Run(line));
    }

    /// <summary>
    /// Shown only checks that Find returns an object. Interactable and Alpha throw when the object
    /// or its component is missing.
    /// </summary>
    static bool Shown(string path) => Commands.Find(path) != null;
    /// <summary>
    /// Gives null when the object or its TMP_Text is missing. The Names helper below relies on that
    /// to drop empty slots, so a grid page holding 4 cards yields 4 names.
    /// </summary>
    static string Text(string path) => Commands.Find(path)?.GetComponent<TMP_Text>()?.text;
    static bool Interactable(string path) => Commands.Find(path).GetComponent<Selectable>().interactable;
    static float Alpha(string path) => Commands.Find(path).GetComponent<CanvasGroup>().alpha;
    static DeckMenuDataManager Data => Commands.Find("Canvas/DeckMenu").GetComponent<DeckMenuDataManager>();

    /// <summary>The names the shown slots of a grid hold, in slot order.</summary>
    static List<string> Names(string grid, int slots = 9) =>
        Enumerable.Range(0, slots).Select(i => Text(grid + "Card" + i + "/Name")).Where(n => n != null).ToList();

    /// <summary>
    /// Goes from home to deck file number index. The final wait lets the menu transitions finish
    /// before the next step reads the UI.
    /// </summary>
    static void OpenDeck(int index) => Do("press Canvas/Home/ButtonDecks", "press " + Menu + "Files/Deck" + index, "wait 1");

    static void OpenCollection() => Do("press Canvas/Home/ButtonDecks", "press " + Menu + "Files/Collection", "wait 1");

    /// <summary>Changes the player's profile on the server, then the game reads it again.</summary>
    static void OnServer(System.Action<PlayerProfile> change)
    {
        // The change is made on the server's copy of the profile. The refresh coroutine then gets
        // one frame to read it back, and the tests rely on that single frame being enough.
        var pdm = PlayerDataManager.Instance;
        change(Game.Server.GetProfile(pdm.PlayerData.Id));
        pdm.StartCoroutine(pdm.RefreshPlayerData());
        EngineLoop.Frame();
    }

    /// <summary>
    /// Checks where the deck menu's panels and file buttons are shown as a deck file and the
    /// collection are opened and closed. The opened file's y position is checked to two decimals
    /// against -5.89 while open and 100 after going back.
    /// </summary>
    [Fact]
    public void TheDeckMenuOpensAFileExpandsItsCollectionAndGoesBack()
    {
        LogIn();
        OpenDeck(1);
        Assert.True(Shown(Menu + "MenuDeck"));
        Assert.True(Shown(Menu + "MenuBuilder"));
        Assert.False(Shown(Menu + "MenuSelection"));
        Assert.False(Shown(Menu + "Files/Deck0"));
        Assert.False(Interactable(Menu + "Files/Deck1"));
        Assert.Equal(-5.89, Commands.Find(Menu + "Files/Deck1").transform.localPosition.y, 2);

        Do("press " + Menu + "MenuDeck/ButtonExpand", "wait 1");
        Assert.False(Shown(Menu + "MenuBuilder"));
        Assert.True(Shown(Menu + "MenuCollapsed"));
        Do("press " + Menu + "MenuDeck/ButtonExpand", "wait 1");
        Assert.True(Shown(Menu + "MenuBuilder"));

        // A long sort paper darkens the collection until every paper is short again.
        Do("press " + Menu + "MenuBuilder/PaperFilter", "press " + Menu + "MenuBuilder/PaperOrder", "press " + Menu + "MenuBuilder/PaperFilter");
        // After filter, order, filter the background is still shown, and one more press on the
        // order paper removes it, so the order paper was the one left long.
        Assert.True(Shown(Menu + "BlackBackground"));
        Do("press " + Menu + "MenuBuilder/PaperOrder");
        Assert.False(Shown(Menu + "BlackBackground"));

        // Back asks for confirmation first; only the confirm press leaves the deck.
        Do("press " + Menu + "MenuDeck/ButtonBack", "press " + Menu + "Confirm/ButtonConfirm", "wait 1");
        Assert.True(Shown(Menu + "MenuSelection"));
        Assert.False(Shown(Menu + "MenuDeck"));
        Assert.All(new[] { "Deck0", "Deck1", "Deck2", "Deck3", "Collection" }, f => Assert.True(Shown(Menu + "Files/" + f)));
        Assert.Equal(100, Commands.Find(Menu + "Files/Deck1").transform.localPosition.y, 2);

        Do("press " + Menu + "Files/Collection", "wait 1");
        Assert.True(Shown(Menu + "MenuCollection"));
        Assert.False(Shown(Menu + "Files/Deck0"));
        Do("press " + Menu + "MenuCollection/ButtonQuit", "wait 1");
        Assert.True(Shown(Menu + "MenuSelection"));
        Assert.False(Shown(Menu + "MenuCollection"));
        Assert.True(Shown(Menu + "Files/Deck0"));
    }

    /// <summary>
    /// Builds deck slot 1 from empty to twenty cards, saves it, and logs in again with the same
    /// save to find it on the server and in the player data.
    /// </summary>
    [Fact]
    public void ADeckBuiltToTwentyAndSavedIsThereAfterANewLogin()
    {
        string save = Scenes.FreshSave();
        var pdm = LogIn(save);
        OpenDeck(1);
        // The count is shown with two digits, so an empty deck reads 00.
        Assert.Equal("Deck 00/20", Text(Menu + "MenuDeck/TextDeckCount"));
        // Nine cards twice each from the card's preview, the tenth by a long press (held half a second) dragged onto the strip.
        for (int i = 0; i < 9; i++)
            Do("press " + Builder + "Card" + i, "press " + Preview + "ButtonAddToDeck", "press " + Preview + "ButtonAddToDeck", "press " + Preview + "ButtonClose");
        // Nine cards added twice each give 18. Card0 of the builder's second page, dragged twice
        // with a half-second hold, makes 20.
        Do("press " + Menu + "MenuBuilder/ButtonNext", "wait 0.5", "drag " + Builder + "Card0 0 -450 0.5", "drag " + Builder + "Card0 0 -450 0.5");
        Assert.Equal("Deck 20/20", Text(Menu + "MenuDeck/TextDeckCount"));
        Assert.Equal(20, Names(Strip, 20).Count);

        // Pressing a strip card takes one copy out, so the count drops to 19 and Validate turns
        // off below twenty.
        Do("press " + Strip + "Card0");
        Assert.Equal("Deck 19/20", Text(Menu + "MenuDeck/TextDeckCount"));
        Assert.False(Interactable(Menu + "MenuDeck/ButtonValidate"));
        // One copy of a first-page card dragged back in returns the deck to twenty.
        Do("press " + Menu + "MenuBuilder/ButtonPrev", "wait 0.5", "drag " + Builder + "Card7 0 -450 0.5");
        Assert.True(Interactable(Menu + "MenuDeck/ButtonValidate"));
        Do("press " + Menu + "MenuDeck/ButtonValidate", "press " + Menu + "Confirm/ButtonConfirm", "wait 1");

        Assert.True(Shown(Menu + "MenuSelection"));
        var saved = Game.Server.GetProfile(pdm.PlayerData.Id).Decks[1];
        Assert.Equal(20, saved.GetCount());
        // The deck was never renamed, so it is saved under the default name "---". All ten cards
        // hold two copies each.
        Assert.Equal("---", saved.Name);
        Assert.All(saved.Cards.Values, q => Assert.Equal(2, q.Count));

        pdm = LogIn(save);
        Assert.Equal(20, pdm.PlayerData.Decks[1].GetCount());
        // Keys are sorted on both sides, so only the set of card ids is compared, not the order of
        // the dictionary.
        Assert.Equal(saved.Cards.Keys.OrderBy(k => k), pdm.PlayerData.Decks[1].Cards.Keys.OrderBy(k => k));
        // With a second deck saved, the home picker can now move past the starter deck.
        Assert.True(Interactable(Picker + "ButtonNextDeck"));
    }

    /// <summary>
    /// Pages through the whole collection in the browser, checks owned and unowned cards, then
    /// filters and reorders it.
    /// </summary>
    [Fact]
    public void TheCollectionBrowserPagesFiltersAndOrdersEveryCard()
    {
        var pdm = LogIn();
        // The browser's default order is by name, so this list gives the expected names of every
        // page.
        var all = DataManager.Instance.Memes.Values.OrderBy(m => m.Name).ToList();
        Assert.Equal(40, all.Count);

        // The home shows the starter deck's cards three at a time.
        Assert.Equal(new[] { "Sleepy Toad", "Sleepy Toad", "Angry Pixel" }, Names(Picker + "DeckCards/Cards/", 3));
        Do("press " + Picker + "DeckCards/ButtonNext");
        Assert.Equal(new[] { "Angry Pixel", "Tiny Knight", "Tiny Knight" }, Names(Picker + "DeckCards/Cards/", 3));

        OpenCollection();
        Assert.Equal(all.Take(9).Select(m => m.Name), Names(Browser));
        for (int i = 0; i < 9; i++)
        {
            bool owned = pdm.PlayerData.Collection[all[i].Id].Count > 0;
            // Cards that are not owned are dimmed to 0.25. The second grid is fully hidden (0)
            // unless a copy is owned.
            Assert.Equal(owned ? 1f : 0.25f, Alpha(Browser + "Card" + i));
            // The second-copy grid shows a card only where two copies are owned.
            Assert.Equal(owned ? 1f : 0f, Alpha(Second + "Card" + i));
        }
        // The third card by name has a count label of "2" on the first page.
        Assert.Equal("2", Text(Browser + "Card2/Count"));

        // Five pages of 9, 9, 9, 9 and 4 cards; back from the last one is page four.
        for (int page = 1; page < 5; page++) Do("press " + Menu + "MenuCollection/ButtonNext", "wait 0.5");
        // Forty cards at nine per page give pages of 9, 9, 9, 9 and 4. Four Next presses reach the
        // fifth page, which starts at index 36; its dot is Point4, and no Point5 exists.
        Assert.Equal(all.Skip(36).Select(m => m.Name), Names(Browser));
        Assert.False(Interactable(Menu + "MenuCollection/ButtonNext"));
        Assert.True(Shown(Menu + "MenuCollection/Points/Point4"));
        Assert.False(Shown(Menu + "MenuCollection/Points/Point5"));
        Do("press " + Menu + "MenuCollection/ButtonPrev", "wait 0.5");
        Assert.Equal(all.Skip(27).Take(9).Select(m => m.Name), Names(Browser));

        // Whoop cards by descending id: fifteen, from the first page again.
        Do("press " + Menu + "MenuCollection/PaperFilter/Whoop", "press " + Menu + "MenuCollection/PaperOrder/IdDown");
        // Fifteen Whoop cards by descending id give a full first page of nine and a second page of
        // six.
        Assert.Equal(new[] { "Hot Sauce", "Golden Poop", "Grumpy Cloud", "Cheer Squad", "Paper Plane", "Spitball", "Mirror Mirror", "Black Hole", "Thief Cat" }, Names(Browser));
        Do("press " + Menu + "MenuCollection/ButtonNext", "wait 0.5");
        Assert.Equal(new[] { "Magic Hat", "Copycat", "Hype Train", "Band-Aid Bunny", "Cold Coffee", "Rocket Snail" }, Names(Browser));
        Assert.False(Shown(Menu + "MenuCollection/PaperFilter/Whoop"));
    }

    /// <summary>
    /// Registers a second deck into slot 1 and logs in again so it is loaded. Then the home picker
    /// is checked moving between the two decks, with the deck name, the button states, the cards
    /// shown and CurrentIdDeck.
    /// </summary>
    [Fact]
    public void TheHomeDeckPickerChoosesTheMatchDeck()
    {
        string save = Scenes.FreshSave();
        var pdm = LogIn(save);
        var deck = new Deck { Name = "Second", Avatar = 3 };
        foreach (int id in new[] { 5, 10, 12, 13, 15 }) deck.Cards[id] = new CardQuantity { Count = 2 };
        pdm.StartCoroutine(pdm.RegisterDeck(deck, 1, "UI/LOADING_REGISTERING"));
        // Logging in again with the same save reloads the profile, so the picker sees the deck
        // registered just before.
        pdm = LogIn(save);

        Assert.Equal("Starter Deck", Text(Picker + "TextDeckName"));
        Assert.False(Interactable(Picker + "ButtonPrevDeck"));
        Do("press " + Picker + "ButtonNextDeck");
        Assert.Equal(1, pdm.CurrentIdDeck);
        Assert.Equal("Second", Text(Picker + "TextDeckName"));
        // Next is off on slot 1 because this profile has no other deck past it.
        Assert.False(Interactable(Picker + "ButtonNextDeck"));
        Assert.Equal(new[] { "Lucky Duck", "Lucky Duck", "Piggy Bank" }, Names(Picker + "DeckCards/Cards/", 3));

        Do("press " + Picker + "ButtonPrevDeck");
        Assert.Equal(0, pdm.CurrentIdDeck);
        Assert.Equal("Starter Deck", Text(Picker + "TextDeckName"));
        Assert.Equal(new[] { "Sleepy Toad", "Sleepy Toad", "Angry Pixel" }, Names(Picker + "DeckCards/Cards/", 3));
    }

    /// <summary>
    /// Crafts Alarm Clock (card 51) twice from the collection preview. It checks the cost, the
    /// server and local collections, the analytics event, the Spam counter and the craft button.
    /// </summary>
    [Fact]
    public void ACardIsCraftedFromTheCollectionForItsRarityCost()
    {
        // Spil's event list is cleared before and after the test, so the Contains check below sees
        // only this test's events.
        Spil.Instance.Events.Clear();
        try
        {
            var pdm = LogIn();
            OpenCollection();
            Assert.Equal("Alarm Clock", Text(Browser + "Card0/Name"));
            Do("press " + Browser + "Card0");
            Assert.Equal("50", Text(Preview + "ButtonCraft/TextCraftCost"));
            Assert.True(Interactable(Preview + "ButtonCraft"));

            Do("press " + Preview + "ButtonCraft", "wait 1");
            var server = Game.Server.GetProfile(pdm.PlayerData.Id);
            // One copy costs 50 Spam, taken from the server profile. The counter below then reads
            // 150.
            Assert.Equal(GameServer.StarterSpam - 50, server.Spam);
            Assert.Equal(1, server.Collection[51].Count);
            Assert.Equal(1, pdm.PlayerData.Collection[51].Count);
            Assert.True(pdm.canCraft);
            // The event names the card as card_051 with one copy of one crafted.
            Assert.Contains("wallet itemCrafted | Deck builder |  | card_051:1/1", Spil.Instance.Events);
            Assert.Equal(1f, Alpha(Browser + "Card0"));
            Assert.Equal("150", Text("Canvas/Spam"));
            // With one copy owned the card can still be crafted. The second craft brings it to two
            // copies, and the button turns off.
            Assert.True(Interactable(Preview + "ButtonCraft"));

            Do("press " + Preview + "ButtonCraft", "wait 1");
            Assert.Equal(2, pdm.PlayerData.Collection[51].Count);
            Assert.False(Interactable(Preview + "ButtonCraft"));
        }
        finally { Spil.Instance.Events.Clear(); }
    }

    /// <summary>
    /// Checks the twenty-card and two-copy limits. A full starter deck rejects drags and the add
    /// button, even for a newly crafted card, and an empty deck accepts only the two copies owned.
    /// </summary>
    [Fact]
    public void ADeckHoldsTwentyCardsAndTwoCopiesOfACard()
    {
        LogIn();
        OpenDeck(0);
        Assert.Equal("Deck 20/20", Text(Menu + "MenuDeck/TextDeckCount"));
        Assert.True(Interactable(Menu + "MenuDeck/ButtonValidate"));
        // Every copy is in the deck: the collection's cards are dark and can't be dragged in.
        Assert.True(Commands.Find(Builder + "Card0").GetComponent<CardUI>().IsDark);
        // All copies are already in the deck, so the dark card is not added by a held drag and the
        // count stays at 20.
        Do("drag " + Builder + "Card0 0 -450 0.5");
        Assert.Equal(20, Data.Deck.GetCount());

        Do("press " + Strip + "Card0");
        Assert.Equal("Deck 19/20", Text(Menu + "MenuDeck/TextDeckCount"));
        Assert.False(Interactable(Menu + "MenuDeck/ButtonValidate"));
        // Refresh brings the deck back to its saved twenty after the unsaved removal.
        Do("press " + Menu + "MenuDeck/ButtonRefresh");
        Assert.Equal("Deck 20/20", Text(Menu + "MenuDeck/TextDeckCount"));

        // Full: nothing more can be added, even a card just crafted.
        Do("press " + Menu + "MenuDeck/ButtonBack", "press " + Menu + "Confirm/ButtonConfirm", "wait 1");
        // The server gets one Alarm Clock copy, but the starter deck is full, so the preview's add
        // button refuses with Run's message instead of an empty string.
        OnServer(p => p.Collection[51].Count = 1);
        Do("press " + Menu + "Files/Deck0", "wait 1", "press " + Builder + "Card0");
        Assert.Equal("Alarm Clock", Text(Preview + "Card/Name"));
        Assert.Equal("not interactable: " + Preview + "ButtonAddToDeck", Commands.Run("press " + Preview + "ButtonAddToDeck"));
        Do("press " + Preview + "ButtonClose", "drag " + Builder + "Card0 0 -450 0.5");
        Assert.Equal(20, Data.Deck.GetCount());

        // An empty deck takes the two copies owned, not a third.
        Do("press " + Menu + "MenuDeck/ButtonBack", "press " + Menu + "Confirm/ButtonConfirm", "wait 1", "press " + Menu + "Files/Deck1", "wait 1");
        // Three held drags of a card with two owned copies put only two copies in the strip. The
        // card then turns dark, and its preview's add button is off.
        string card = Text(Builder + "Card1/Name");
        for (int i = 0; i < 3; i++) Do("drag " + Builder + "Card1 0 -450 0.5");
        Assert.Equal(new[] { card, card }, Names(Strip, 20));
        Assert.True(Commands.Find(Builder + "Card1").GetComponent<CardUI>().IsDark);
        Do("press " + Builder + "Card1");
        Assert.False(Interactable(Preview + "ButtonAddToDeck"));
    }

    /// <summary>
    /// Checks that Confirm carries out the last action asked for. A delete that was asked and
    /// cancelled, followed by Back, only drops the unsaved edit. A confirmed delete empties the
    /// deck's cards but keeps its name, while Erase on a file also resets the name to "---".
    /// </summary>
    [Fact]
    public void TheConfirmButtonDoesTheLastAskedActionAndDeleteEmptiesTheDeck()
    {
        var pdm = LogIn();
        var mine = new Deck { Name = "Mine" };
        mine.Cards[1] = new CardQuantity { Count = 2 };
        pdm.StartCoroutine(pdm.RegisterDeck(mine, 2, "UI/LOADING_REGISTERING"));
        // The server profile is read once and asserted on later. This relies on GetProfile
        // returning the live object that later saves change.
        var server = Game.Server.GetProfile(pdm.PlayerData.Id);

        // Delete asked then cancelled, Back confirmed: the unsaved removal is dropped, nothing deleted.
        OpenDeck(0);
        // The removal from the strip is never saved, so after Back and Confirm both the menu and
        // the server still hold twenty cards.
        Do("press " + Strip + "Card0", "press " + Menu + "MenuDeck/ButtonDelete", "press " + Menu + "Confirm/ButtonCancel");
        Do("press " + Menu + "MenuDeck/ButtonBack", "press " + Menu + "Confirm/ButtonConfirm", "wait 1");
        Assert.Equal(20, Data.Deck.GetCount());
        Assert.Equal(20, server.Decks[0].GetCount());

        Do("press " + Menu + "Files/Deck0", "wait 1", "press " + Menu + "MenuDeck/ButtonDelete", "press " + Menu + "Confirm/ButtonConfirm", "wait 1");
        Assert.Empty(server.Decks[0].Cards);
        Assert.Equal("Starter Deck", server.Decks[0].Name);
        Assert.Empty(pdm.PlayerData.Decks[0].Cards);
        Assert.Equal("Mine", Text(Menu + "Files/Deck2/Name"));

        Do("press " + Menu + "Files/Deck2/ButtonErase");
        Assert.Empty(server.Decks[2].Cards);
        Assert.Equal("---", server.Decks[2].Name);
        Assert.Equal("---", Text(Menu + "Files/Deck2/Name"));
    }

    /// <summary>
    /// Gives the player one gold copy of card 1 (Sleepy Toad) and checks how gold copies move
    /// between the collection and the deck.
    /// </summary>
    [Fact]
    public void GoldCopiesGoInFirstAndComeBackAsGold()
    {
        LogIn();
        OnServer(p => p.Collection[1].GoldCount = 1);
        OpenDeck(1);
        Assert.Equal("Sleepy Toad", Text(Builder + "Card7/Name"));
        Assert.True(Shown(Builder + "Card7/Gold"));

        // The first add takes the gold copy, leaving the collection with no gold. The second add
        // is a plain copy, so the deck holds two with one gold, and strip slot 0 shows it.
        Do("press " + Builder + "Card7", "press " + Preview + "ButtonAddToDeck");
        Assert.Equal(1, Data.Deck.Cards[1].GoldCount);
        Assert.Equal(0, Data.Collection[1].GoldCount);
        Assert.False(Shown(Builder + "Card7/Gold"));
        Do("press " + Preview + "ButtonAddToDeck");
        Assert.Equal(2, Data.Deck.Cards[1].Count);
        Assert.Equal(1, Data.Deck.Cards[1].GoldCount);
        Assert.True(Shown(Strip + "Card0/Gold"));
        Assert.False(Shown(Strip + "Card1/Gold"));

        // Removing the plain copy keeps the gold one in the deck; removing that gives the gold copy back.
        Do("press " + Preview + "ButtonClose", "press " + Strip + "Card1");
        // Removing strip slot 1, the plain copy, keeps the gold one in the deck. Removing slot 0
        // then empties card 1 from the deck and returns the gold copy to the collection.
        Assert.Equal(1, Data.Deck.Cards[1].GoldCount);
        Assert.Equal(0, Data.Collection[1].GoldCount);
        Do("press " + Strip + "Card0");
        Assert.False(Data.Deck.Cards.ContainsKey(1));
        Assert.Equal(1, Data.Collection[1].GoldCount);
        Assert.True(Shown(Builder + "Card7/Gold"));
    }

    /// <summary>
    /// With ten owned cards the builder shows pages of 9 and 1. Filters and orders restart from
    /// page one, and the All Cards toggle lists all forty, with unowned cards dimmed and not
    /// draggable.
    /// </summary>
    [Fact]
    public void TheDeckBuilderPagesFiltersOrdersAndListsAllCards()
    {
        LogIn();
        OpenDeck(1);
        // Ten cards owned: nine, then one; back from the second page is the first.
        Assert.Equal(9, Names(Builder).Count);
        Do("press " + Menu + "MenuBuilder/ButtonNext", "wait 0.5");
        Assert.Equal(new[] { "Watchful Owl" }, Names(Builder));
        Assert.False(Interactable(Menu + "MenuBuilder/ButtonNext"));
        Do("press " + Menu + "MenuBuilder/ButtonPrev", "wait 0.5");
        Assert.Equal("Angry Pixel", Text(Builder + "Card0/Name"));
        Do("press " + Menu + "MenuBuilder/ButtonNext", "wait 0.5");

        // A filter chosen on the second page shows its first page.
        Do("press " + Menu + "MenuBuilder/PaperFilter/Whoop");
        // A filter chosen on page two still shows its first page, here the three Whoop cards.
        // LifeDown then reorders the same three.
        Assert.Equal(new[] { "Band-Aid Bunny", "Cold Coffee", "Rocket Snail" }, Names(Builder));
        Do("press " + Menu + "MenuBuilder/PaperOrder/LifeDown");
        Assert.Equal(new[] { "Band-Aid Bunny", "Rocket Snail", "Cold Coffee" }, Names(Builder));
        Do("press " + Menu + "MenuBuilder/PaperFilter/AllTypes", "press " + Menu + "MenuBuilder/PaperOrder/NameUp");

        // All cards: the forty, the missing ones dimmed and refused.
        Do("press " + Menu + "MenuBuilder/ToggleAllCards");
        // Alarm Clock is not owned, so it is dimmed to 0.25, and a held drag leaves the deck
        // empty.
        Assert.Equal("Alarm Clock", Text(Builder + "Card0/Name"));
        Assert.Equal(0.25f, Alpha(Builder + "Card0"));
        Do("drag " + Builder + "Card0 0 -450 0.5");
        Assert.Empty(Data.Deck.Cards);
        for (int page = 1; page < 5; page++) Do("press " + Menu + "MenuBuilder/ButtonNext", "wait 0.5");
        // Forty cards make five pages, so four Next presses reach the last page of four, where
        // Next is off.
        Assert.Equal(4, Names(Builder).Count);
        Assert.False(Interactable(Menu + "MenuBuilder/ButtonNext"));
    }

    /// <summary>
    /// Checks each reason crafting is refused. These are two copies already owned, a promo card,
    /// Spam below the cost, a server refusal and a failed server call. No itemCrafted event may be
    /// logged.
    /// </summary>
    [Fact]
    public void CraftingIsRefusedForPromoCardsShortSpamAndTwoCopies()
    {
        Spil.Instance.Events.Clear();
        try
        {
            var pdm = LogIn();
            OpenCollection();
            Do("press " + Browser + "Card2");
            Assert.Equal("Angry Pixel", Text(Preview + "Card/Name"));
            Assert.False(Interactable(Preview + "ButtonCraft"));

            // The promo flag is set on the shared card data and cleared straight after, so the
            // later steps see Alarm Clock as a normal card.
            DataManager.Instance.Memes[51].isPromoCard = true;
            Do("press " + Preview + "ButtonClose", "press " + Browser + "Card0");
            Assert.False(Interactable(Preview + "ButtonCraft"));
            DataManager.Instance.Memes[51].isPromoCard = false;

            // Angry Bee costs 20: refused at 19 Spam, allowed at 20.
            OnServer(p => p.Spam = 19);
            // Angry Bee costs 20, so 19 Spam turns the button off and 20 turns it on. The preview
            // is reopened each time so that it reads the new Spam.
            Do("press " + Preview + "ButtonClose", "press " + Browser + "Card1");
            Assert.Equal("20", Text(Preview + "ButtonCraft/TextCraftCost"));
            Assert.False(Interactable(Preview + "ButtonCraft"));
            OnServer(p => p.Spam = 20);
            Do("press " + Preview + "ButtonClose", "press " + Browser + "Card1");
            Assert.True(Interactable(Preview + "ButtonCraft"));

            // The server refuses what the button would have refused: a message, nothing changes, crafting comes back.
            OnServer(p => p.Spam = 10);
            // CraftCard is called directly with 10 Spam. canCraft is cleared first as the button
            // would, and it must come back on after the message's delay, which 2.1 covers.
            pdm.canCraft = false;
            pdm.StartCoroutine(pdm.CraftCard(33));
            Assert.Equal("UI/LOADING_PERMISSION", LoadingPanelManager.Instance.LocMessage.Term);
            Assert.False(pdm.canCraft);
            EngineLoop.Run(2.1f);
            Assert.True(pdm.canCraft);
            // The refused craft changes nothing: card 33 stays at zero copies and Spam stays at
            // 10.
            Assert.Equal(0, Game.Server.GetProfile(pdm.PlayerData.Id).Collection[33].Count);
            Assert.Equal(10, pdm.PlayerData.Spam);

            // A failed call: the error message, and crafting comes back too.
            Game.Server.Refused.Add("profile.craft");
            // With "profile.craft" on the server's Refused list the call fails, which shows the
            // error message. The finally removes the entry again so other tests can craft.
            try
            {
                pdm.canCraft = false;
                pdm.StartCoroutine(pdm.CraftCard(33));
                Assert.Equal("UI/LOADING_BAD", LoadingPanelManager.Instance.LocMessage.Term);
                EngineLoop.Run(2.1f);
                Assert.True(pdm.canCraft);
            }
            finally { Game.Server.Refused.Remove("profile.craft"); }
            Assert.DoesNotContain(Spil.Instance.Events, e => e.Contains("itemCrafted"));
        }
        finally { Spil.Instance.Events.Clear(); }
    }

    /// <summary>
    /// Card 2 already has two copies, so crafting it again adds a gold copy. The count stays 2,
    /// GoldCount becomes 1, and the usual 50 Spam is paid.
    /// </summary>
    [Fact]
    public void WithExactlyTwoCopiesTheCraftIsAGoldOne()
    {
        Spil.Instance.Events.Clear();
        try
        {
            var pdm = LogIn();
            pdm.StartCoroutine(pdm.CraftCard(2));
            EngineLoop.Frame();
            var server = Game.Server.GetProfile(pdm.PlayerData.Id);
            Assert.Equal(2, server.Collection[2].Count);
            Assert.Equal(1, server.Collection[2].GoldCount);
            Assert.Equal(GameServer.StarterSpam - 50, server.Spam);
            Assert.Equal(1, pdm.PlayerData.Collection[2].GoldCount);
        }
        finally { Spil.Instance.Events.Clear(); }
    }

    [Fact]
    public void AMenuFadesOutBeforeItHidesAndOnlyAHeldCardIsDraggedIn()
    {
        LogIn();
        // At 0.2 into the transition the selection menu is still shown but partly faded. After
        // another second it is hidden.
        Do("press Canvas/Home/ButtonDecks", "press " + Menu + "Files/Deck1", "wait 0.2");
        Assert.True(Shown(Menu + "MenuSelection"));
        Assert.InRange(Alpha(Menu + "MenuSelection"), 0.1f, 0.9f);
        Do("wait 1");
        Assert.False(Shown(Menu + "MenuSelection"));

        // A swipe scrolls the collection; a card held half a second is dragged into the deck.
        Do("drag " + Builder + "Card0 0 -450");
        // A drag with no hold time scrolls the collection instead of adding the card. With a
        // half-second hold the same drag adds one copy.
        Assert.Empty(Data.Deck.Cards);
        Do("drag " + Builder + "Card0 0 -450 0.5");
        Assert.Equal(1, Data.Deck.GetCount());
    }

    [Fact]
    public void TheCollectionShowsAFewFilteredCardsAndACardMissingFromTheProfile()
    {
        LogIn();
        // A card the profile does not list yet (one newer than the profile) shows as not owned.
        OnServer(p => p.Collection.Remove(51));
        // With card 51 missing from the profile, Alarm Clock still appears first but dimmed.
        // Crafting it creates the collection entry with one copy.
        OpenCollection();
        Assert.Equal(new[] { "Alarm Clock", "Angry Bee" }, Names(Browser).Take(2));
        Assert.Equal(0.25f, Alpha(Browser + "Card0"));
        Do("press " + Browser + "Card0");
        Assert.Equal("Alarm Clock", Text(Preview + "Card/Name"));
        Assert.Equal("50", Text(Preview + "ButtonCraft/TextCraftCost"));
        Do("press " + Preview + "ButtonCraft", "wait 1");
        Assert.Equal(1, PlayerDataManager.Instance.PlayerData.Collection[51].Count);

        // Six Pinata cards: one page, one dot.
        Do("press " + Preview + "ButtonClose", "press " + Menu + "MenuCollection/PaperFilter/Pinata");
        // Six Pinata cards fit on one page, so only the first dot is shown and Next is off.
        Assert.Equal(6, Names(Browser).Count);
        Assert.True(Shown(Menu + "MenuCollection/Points/Point0"));
        Assert.False(Shown(Menu + "MenuCollection/Points/Point1"));
        Assert.False(Interactable(Menu + "MenuCollection/ButtonNext"));
    }

    [Fact]
    public void TheHomePickerPagesTheDeckToItsLastCardsEachTimeItShows()
    {
        LogIn();
        // Twenty cards at three per page give seven pages, the last holding two, so six Next
        // presses reach it and turn Next off.
        for (int i = 0; i < 6; i++) Do("press " + Picker + "DeckCards/ButtonNext");
        Assert.Equal(2, Names(Picker + "DeckCards/Cards/", 3).Count);
        Assert.False(Interactable(Picker + "DeckCards/ButtonNext"));

        // Shown again after the deck menu: the same twenty cards from the first page.
        Do("press Canvas/Home/ButtonDecks", "press " + Menu + "MenuSelection/ButtonClose");
        // Showing the home again after the deck menu puts the picker back on its first page, so
        // the same six presses are needed.
        for (int i = 0; i < 6; i++) Do("press " + Picker + "DeckCards/ButtonNext");
        Assert.Equal(2, Names(Picker + "DeckCards/Cards/", 3).Count);
        Assert.False(Interactable(Picker + "DeckCards/ButtonNext"));
    }
}
