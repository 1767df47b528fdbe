// Issue 8, jobs 2-4: opening a booster from the main menu's booster panel, the profile calls of
// PlayerDataManager (with their failure paths and the Spil wallet tracking) and the main menu's marker.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dto;
using I2.Loc;
using SpilGames.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class EconomyTests
{
    static PlayerDataManager Pdm => PlayerDataManager.Instance;
    /// <summary>
    /// Evaluated afresh on each access, looked up by the id in the game's current PlayerData, so
    /// tests can change the server's copy directly and compare it with the game's copy.
    /// </summary>
    static PlayerProfile ServerProfile => Game.Server.GetProfile(Pdm.PlayerData.PlayerId);
    /// <summary>
    /// Every test clears this list at its end, and Login clears it at its start, so each assertion
    /// only sees the events of the calls the test makes.
    /// </summary>
    static List<string> SpilEvents => Spil.Instance.Events;

    /// <summary>A new player who has done the tutorial, logged in on the main menu.</summary>
    static void Login()
    {
        Game.Boot(Scenes.FreshSave());
        // Set before the scene loads, so the main menu opens with the tutorial marked as done.
        PlayerPrefs.SetInt("TutoDone", 1);
        SceneManager.LoadScene("MainMenu");
        Scenes.RunUntil(() => Pdm.isInit, 20);
        // Clears whatever the login itself logged, which is why the booster test can expect the
        // wallet event of its opening at index 0.
        SpilEvents.Clear();
    }

    /// <summary>Runs a PlayerDataManager call to its end; `seen` reports whether LOADING_BAD was shown meanwhile.</summary>
    static void Do(IEnumerator call, out bool seen)
    {
        // `bad` is sticky: once the LOADING_BAD text has been seen in any frame, it stays true
        // even if the panel's message changes before the call ends.
        bool done = false, bad = false;
        // The expected text is fetched through localization, so the comparison matches the game's
        // current language rather than the term's key.
        string badText = LocalizationManager.GetTermTranslation("UI/LOADING_BAD");
        // The call runs on the manager's own MonoBehaviour; Wrap marks it done only after the
        // whole nested coroutine has finished.
        Pdm.StartCoroutine(Wrap(call, () => done = true));
        // Polls each frame with a limit of 10, checking the loading panel's message before it
        // tests `done`, so the final frame is still inspected.
        Scenes.RunUntil(() => { bad |= LoadingPanelManager.Instance.Message.text == badText; return done; }, 10);
        seen = bad;
    }

    static void Do(IEnumerator call) => Do(call, out _);

    static IEnumerator Wrap(IEnumerator call, Action end)
    {
        // Yielding the enumerator makes Unity run it as a nested coroutine and wait for it to end,
        // so `end` runs only after the call has finished.
        yield return call;
        end();
    }

    /// <summary>The server profile changed as a test sets it up, then read again by the game.</summary>
    static void SetUp(Action<PlayerProfile> change)
    {
        // Edits the server-side profile object itself.
        change(ServerProfile);
        Do(Pdm.RefreshPlayerData());
    }

    /// <summary>The player opens a booster: boosters panel (opened afresh), ticket dragged up, the booster dragged until it opens.</summary>
    static ButtonOpenBooster OpenBooster(int kind, Action eachFrame = null)
    {
        // When a previous opening in the same test left the panel up, it is closed first, so
        // pressing ButtonBoosters always opens it afresh.
        if (Commands.Find("Canvas/BoosterPanel") != null) Assert.Equal("", Commands.Run("press Canvas/BoosterPanel/ButtonBack"));
        Assert.Equal("", Commands.Run("press Canvas/ButtonBoosters"));
        var open = UnityEngine.Object.FindObjectOfType<ButtonOpenBooster>();
        Assert.Equal("", Commands.Run("drag Canvas/BoosterPanel/Slots/Booster" + kind + "/Ticket 0 0"));
        // Gives the ticket drag a moment to take effect before the booster itself is dragged.
        Commands.Run("wait 1");
        for (int i = 0; i < 3; i++) Assert.Equal("", Commands.Run("drag Canvas/BoosterPanel/OpenBooster 30 100"));
        // `eachFrame` runs before each check, which lets the lucky-booster test reseed Random on
        // every frame. The wait ends once GoEnd is active.
        Scenes.RunUntil(() => { eachFrame?.Invoke(); return open.GoEnd.activeSelf; }, 30);
        return open;
    }

    /// <summary>
    /// Counts normal and GoldCount copies together. For example, {94: Count 2, GoldCount 1} gives
    /// 3.
    /// </summary>
    static int Copies(PlayerProfile p) => p.Collection.Values.Sum(q => q.Count + q.GoldCount);

    /// <summary>
    /// Only the children that carry a CardUI or a ScrapTransformerView count; any other child of
    /// the button is ignored.
    /// </summary>
    static IEnumerable<Transform> Shown(ButtonOpenBooster open) =>
        open.transform.Cast<Transform>().Where(t => t.GetComponent<CardUI>() || t.GetComponent<ScrapTransformerView>());

    [Fact]
    public void BoosterOpensToItsEndAddingItsCards()
    {
        Login();
        // A fresh save starts with one booster of kind 0.
        Assert.Equal(1, Pdm.PlayerData.Boosters[0]);
        int copies = Copies(ServerProfile);

        var open = OpenBooster(0);

        var shown = Shown(open).ToList();
        Assert.Equal(GameServer.CardsPerBooster, shown.Count);
        int sold = shown.Count(t => t.GetComponent<ScrapTransformerView>());
        // Scraps add no copy. With 5 shown and 1 scrap, for instance, the server's count rises by
        // 4.
        Assert.Equal(copies + shown.Count - sold, Copies(ServerProfile));
        Assert.Equal(0, ServerProfile.Boosters[0]);
        Assert.Equal(0, Pdm.PlayerData.Boosters[0]);
        Assert.Equal(Copies(ServerProfile), Copies(Pdm.PlayerData));
        // Each wallet field reads change/new total. Boosters_bought:-1/0 is the single booster
        // being used up, and Spam_current:0/200 means no spam change.
        Assert.Equal("wallet Booster open | Booster Panel | Spam_current:0/200,Spins:0/1 | Boosters_bought:-1/0", SpilEvents[0]);
        // One itemCollected event per card that was kept, and none for scraps.
        Assert.Equal(shown.Count - sold, SpilEvents.Count(e => e.StartsWith("wallet itemCollected | Booster opening")));

        Assert.Equal("", Commands.Run("press Canvas/BoosterPanel/ButtonEnd"));
        Commands.Run("wait 3");
        Assert.Empty(Shown(open));
        Assert.False(open.GoEnd.activeSelf);
        Assert.NotNull(Commands.Find("Canvas/BoosterPanel/Slots/Booster0/Ticket"));
        // The slot's Ticket object remains, but its ImgTicket is gone now that no booster of kind
        // 0 is left.
        Assert.Null(Commands.Find("Canvas/BoosterPanel/Slots/Booster0/Ticket/ImgTicket"));
        SpilEvents.Clear();
    }

    [Fact]
    public void ProfileCallsChangeTheProfileOnTheServerAndInPlayerData()
    {
        Login();
        SetUp(p => { p.Spam = 1000; p.Collection[94] = new CardQuantity { Count = 2 }; });
        // The fresh save has one spin.
        Assert.Equal(1, Pdm.GetSpinSpil());

        Do(Pdm.SetName("Tester"));
        Assert.Equal("Tester", ServerProfile.Name);
        Assert.Equal("Tester", Pdm.PlayerData.Name);

        Do(Pdm.AddSpam(30, 1030));
        Assert.Equal(1030, ServerProfile.Spam);
        Assert.Equal(1030, Pdm.PlayerData.Spam);
        Assert.Equal("1030", Commands.Find("Canvas/Spam").GetComponent<TMPro.TMP_Text>().text);

        // SetSpin adds to the count: 1 + 2 gives 3, the same total that GetSpinSpil reports.
        Do(Pdm.SetSpin(2));
        Assert.Equal(3, ServerProfile.TrollWheelAvailable);
        Assert.Equal(3, Pdm.PlayerData.TrollWheelAvailable);
        Assert.Equal(3, Pdm.GetSpinSpil());

        // Sets kind 1 to 2. The matching event reads Boosters_bought:2/3 because kind 0 still
        // holds 1.
        Do(Pdm.AddBooster(1, 2));
        Assert.Equal(2, ServerProfile.Boosters[1]);
        Assert.Equal(2, Pdm.PlayerData.Boosters[1]);

        // The start pack unlocks avatar 10 and stores it with ES2, sets three slots, adds one
        // booster of each kind and one gold card 94, and leaves Spam at 1030 + 50 - 400 = 680.
        Do(Pdm.BuyStartPack(true));
        Assert.Contains(10, Pdm.ListAvatarUnlocked);
        Assert.Contains(10, ES2.LoadList<int>("ListAvatarUnlocked"));
        Assert.Equal(3, ES2.Load<int>("NbSlotsAvailable"));
        Assert.Equal(2, Pdm.PlayerData.Boosters[0]);
        Assert.Equal(3, Pdm.PlayerData.Boosters[1]);
        Assert.Equal(1, Pdm.PlayerData.Collection[94].GoldCount);
        Assert.Equal(1030 + 50 - 400, Pdm.PlayerData.Spam);

        Do(Pdm.EndAI());
        // The server starts from the 680 left by the start pack and adds the AI win reward to it.
        Assert.Equal(680 + GameServer.WinAgainstAIReward, ServerProfile.Spam);
        Assert.Equal(ServerProfile.Spam, Pdm.PlayerData.Spam);

        Do(Pdm.GetFIP());
        Assert.Equal(GameServer.StarterFip, Pdm.FIP);

        // The exact and complete list, in order: SetName, GetFIP and the failure-free refresh log
        // no wallet event here.
        Assert.Equal(new[]
        {
            "wallet Button SetSpam | Main Menu | Spam_current:30/1030,Spins:0/1 | Boosters_bought:0/1",
            "wallet Button SetSpin | MainMenu | Spam_current:30/1030,Spins:2/3 | Boosters_bought:0/1",
            "wallet Button Buy | Shop Menu | Spam_current:30/1030,Spins:2/3 | Boosters_bought:2/3",
            "wallet Button Buy | Shop Menu | Spam_current:30/1030,Spins:2/3 | Boosters_bought:1/4",
            "wallet Button Buy | Shop Menu | Spam_current:30/1030,Spins:2/3 | Boosters_bought:1/5",
            "wallet Button SetSpam | Main Menu | Spam_current:50/1080,Spins:2/3 | Boosters_bought:1/5",
            "wallet itemCrafted | Deck builder |  | card_094:1/1",
            "updatePlayerData",
        }, SpilEvents);
        SpilEvents.Clear();
    }

    [Fact]
    public void MarkerShowsOnceInitialisedWhenASpinOrABoosterIsAvailable()
    {
        // Logs in by hand rather than through Login, so the marker can be checked before the
        // manager has finished initialising.
        Game.Boot(Scenes.FreshSave());
        PlayerPrefs.SetInt("TutoDone", 1);
        SceneManager.LoadScene("MainMenu");
        var marker = UnityEngine.Object.FindObjectOfType<MainMenuAccessBehaviour>().GoNewWheel;
        Commands.Run("wait 1");
        Assert.False(marker.activeSelf);
        // The fresh save holds a spin and a booster, so the marker comes on once init completes.
        Scenes.RunUntil(() => marker.activeSelf, 20);
        Assert.True(Pdm.isInit);

        SetUp(p => { p.TrollWheelAvailable = 0; p.Boosters[0] = 0; });
        // Opening and closing the booster panel is the step the test relies on to re-evaluate the
        // marker after each SetUp.
        Commands.Run("press Canvas/ButtonBoosters");
        Commands.Run("press Canvas/BoosterPanel/ButtonBack");
        Assert.False(marker.activeSelf);

        // A booster of any kind, here kind 2, is enough on its own to show the marker.
        SetUp(p => p.Boosters[2] = 1);
        Commands.Run("press Canvas/ButtonBoosters");
        Commands.Run("press Canvas/BoosterPanel/ButtonBack");
        Assert.True(marker.activeSelf);

        SetUp(p => { p.Boosters[2] = 0; p.TrollWheelAvailable = 1; });
        Commands.Run("press Canvas/ButtonBoosters");
        Commands.Run("press Canvas/BoosterPanel/ButtonBack");
        Assert.True(marker.activeSelf);
        SpilEvents.Clear();
    }

    [Fact]
    public void CopiesBeyondTwoTurnBrownThenBeyondTwoBrownSellForSpam()
    {
        Login();
        var costs = DataManager.Instance.Meme_Rarities.ToDictionary(r => r.Type, r => r.CraftCost);
        SetUp(p =>
        {
            // With two normal and two gold copies of every meme, every drawn card is shown as a
            // scrap.
            foreach (int id in DataManager.Instance.Memes.Keys) p.Collection[id] = new CardQuantity { Count = 2, GoldCount = 2 };
            // Spam starts at 0, so the final spam equals the sum of the scrap prices.
            p.Spam = 0;
        });

        var open = OpenBooster(0);
        var scraps = Shown(open).Select(t => t.GetComponent<ScrapTransformerView>()).ToList();
        Assert.Equal(GameServer.CardsPerBooster, scraps.Count(s => s != null));
        // A scrap is worth a quarter of its rarity's craft cost, using integer division, so a cost
        // of 10 gives 2.
        int[] prices = scraps.Select(s => costs[s.Card.Meme.Rarity] / 4).ToArray();
        Assert.Equal(prices.Select(p => p.ToString()), scraps.Select(s => s.TxtNbScraps.text));
        Assert.Equal(prices.Sum(), ServerProfile.Spam);
        Assert.Equal(prices.Sum(), Pdm.PlayerData.Spam);
        // Each "Spam win" event reads price/running total. Prices 2 and 5, for example, give
        // "Spam_current:2/2" and then "Spam_current:5/7".
        Assert.Equal(prices.Select((p, i) => "Spam_current:" + p + "/" + prices.Take(i + 1).Sum()),
            SpilEvents.Where(e => e.StartsWith("wallet Spam win")).Select(e => e.Split(" | ")[2].Split(',')[0]));
        Commands.Run("press Canvas/BoosterPanel/ButtonEnd");
        Commands.Run("wait 3");

        SetUp(p =>
        {
            // Every card is left with one GoldCount, so a new copy raises it to 2 and shows as
            // poop; a second copy of the same card in one booster comes as a scrap instead.
            foreach (var q in p.Collection.Values) q.GoldCount = 1;
            p.Boosters[1] = 1;
        });
        long spam = Pdm.PlayerData.Spam;
        OpenBooster(1);
        // Reads the ButtonOpenBooster from the first opening, so this relies on the panel keeping
        // that object across openings.
        var shown = Shown(open).ToList();
        var cards = shown.Select(t => t.GetComponent<CardUI>()).Where(c => c != null).ToList();
        Assert.NotEmpty(cards);
        Assert.All(cards, c => Assert.True(c.IsPoop && c.PoopObjs[0].activeSelf));
        Assert.All(cards, c => Assert.Equal(2, ServerProfile.Collection[c.Meme.Id].GoldCount));
        // Spam rises exactly when at least one shown item was a scrap.
        Assert.Equal(shown.Count - cards.Count > 0, ServerProfile.Spam > spam);
        SpilEvents.Clear();
    }

    [Fact]
    public void LuckyBoosterUnlocksAnAvatarSavedWithEs2()
    {
        Login();
        // A seed whose first two draws are below 3, set again each frame while the booster opens, so the
        // 3 % draw succeeds even if another script draws first in that frame.
        int seed = Enumerable.Range(0, 1000000).First(s =>
        {
            UnityEngine.Random.InitState(s);
            return UnityEngine.Random.Range(0, 100) < 3 && UnityEngine.Random.Range(0, 100) < 3;
        });
        // The finally block reseeds Random even if an assertion fails, so later tests do not
        // inherit the fixed seed.
        try
        {
            var open = OpenBooster(0, () => UnityEngine.Random.InitState(seed));
            // A fresh save has avatars 1 and 3, so exactly one new avatar must appear.
            int avatar = Pdm.ListAvatarUnlocked.Except(new[] { 1, 3 }).Single();
            Assert.InRange(avatar, 2, 9);
            Assert.Equal(new[] { 1, 3, avatar }, ES2.LoadList<int>("ListAvatarUnlocked"));
            Assert.True(open.ImgAvatarUnlocked.transform.parent.gameObject.activeSelf);
            // Avatar ids start at 1, so avatar n uses sprite n - 1.
            Assert.Same(open.SpsAvatars[avatar - 1], open.ImgAvatarUnlocked.sprite);
            Commands.Run("press Canvas/BoosterPanel/ButtonEnd");
            Commands.Run("wait 2");
            Assert.False(open.ImgAvatarUnlocked.transform.parent.gameObject.activeSelf);
        }
        finally
        {
            // Restores an unpredictable seed.
            UnityEngine.Random.InitState(Environment.TickCount);
            SpilEvents.Clear();
        }
    }

    [Fact]
    public void FailedProfileCallsShowLoadingBadAndLeavePlayerDataAsItWas()
    {
        Login();
        var calls = new (string route, Func<IEnumerator> call)[]
        {
            ("profile.setname", () => Pdm.SetName("Refused")),
            ("profile.addspam", () => Pdm.AddSpam(30, Pdm.PlayerData.Spam + 30)),
            ("profile.setspins", () => Pdm.SetSpin(1)),
            ("profile.addboosters", () => Pdm.AddBooster(1, 1)),
            ("profile.winai", () => Pdm.EndAI()),
        };
        try
        {
            foreach (var (route, call) in calls)
            {
                var before = Pdm.PlayerData;
                string state = Describe(before);
                // Makes the server refuse only this route. The route is cleared straight after the
                // call, so the next call in the loop goes through normally.
                Game.Server.Refused.Add(route);
                Do(call(), out bool seen);
                Game.Server.Refused.Clear();
                Assert.True(seen, route);
                // A refused call must not replace the PlayerData object, and Describe shows its
                // fields did not change either.
                Assert.Same(before, Pdm.PlayerData);
                Assert.Equal(state, Describe(Pdm.PlayerData));
                Assert.Equal(state, Describe(ServerProfile));
            }
            // Failed calls log no Spil event at all.
            Assert.Empty(SpilEvents);

            // RefreshPlayerData only logs its failure and keeps the profile it had.
            var kept = Pdm.PlayerData;
            // Raises the server's spam by 5; a refused profile.get must leave the game's copy 5
            // behind.
            ServerProfile.Spam += 5;
            Game.Server.Refused.Add("profile.get");
            Do(Pdm.RefreshPlayerData());
            Assert.Same(kept, Pdm.PlayerData);
            Assert.Equal(ServerProfile.Spam - 5, Pdm.PlayerData.Spam);
        }
        finally
        {
            Game.Server.Refused.Clear();
            SpilEvents.Clear();
        }
    }

    /// <summary>
    /// Name, spam, spins and each booster kind:count, for example "Tester 680 3 0:2,1:3".
    /// </summary>
    static string Describe(PlayerProfile p) =>
        p.Name + " " + p.Spam + " " + p.TrollWheelAvailable + " " + string.Join(",", p.Boosters.Select(b => b.Key + ":" + b.Value));

    [Fact]
    public void InAppSpamAndRewardSpinsRecordTheirGainInTheSpilWallet()
    {
        Login();
        long spam = Pdm.PlayerData.Spam;

        // With the in-app flag, AddSpam only logs walletAdd; neither the server's spam nor
        // PlayerData's spam changes.
        Do(Pdm.AddSpam(100, spam + 100, true));
        Assert.Contains("walletAdd 205 100 InApp purchase | Shop Panel", SpilEvents);
        Assert.Equal(spam, ServerProfile.Spam);
        Assert.Equal(spam, Pdm.PlayerData.Spam);

        // With the reward flag, SetSpin both logs walletAdd and adds the spins: 1 + 2 = 3.
        Do(Pdm.SetSpin(2, true));
        Assert.Contains("walletAdd 208 2 Reward Video | Wheel Panel", SpilEvents);
        Assert.Equal(3, ServerProfile.TrollWheelAvailable);
        Assert.Equal(3, Pdm.PlayerData.TrollWheelAvailable);
        SpilEvents.Clear();
    }

    [Fact]
    public void AFailedBoosterOpeningEndsAndBringsThePanelBack()
    {
        Login();
        Game.Server.Refused.Add("profile.openbooster");
        try
        {
            var open = OpenBooster(0);
            // The refused opening shows no card or scrap, yet still reaches GoEnd.
            Assert.Empty(Shown(open));
            Assert.Equal("", Commands.Run("press Canvas/BoosterPanel/ButtonEnd"));
            Commands.Run("wait 3");
            Assert.False(open.GoEnd.activeSelf);
            Assert.NotNull(Commands.Find("Canvas/BoosterPanel/ButtonBack"));
            Assert.NotNull(Commands.Find("Canvas/BoosterPanel/Slots/Booster0/Ticket"));
        }
        finally { Game.Server.Refused.Clear(); }
        // Checked after the refusal has been cleared: the booster of kind 0 was not consumed on
        // the server.
        Assert.Equal(1, ServerProfile.Boosters[0]);
    }

    [Fact]
    public void ARefusedRewardSpinShowsLoadingBadAndLeavesTheSpins()
    {
        Login();
        var before = Pdm.PlayerData;
        Game.Server.Refused.Add("profile.setspins");
        try
        {
            Do(Pdm.SetSpin(1, true), out bool seen);
            Assert.True(seen);
            Assert.Same(before, Pdm.PlayerData);
            // The fresh save's single spin remains.
            Assert.Equal(1, Pdm.PlayerData.TrollWheelAvailable);
            Assert.Equal(1, Pdm.GetSpinSpil());
        }
        finally
        {
            Game.Server.Refused.Clear();
            SpilEvents.Clear();
        }
    }
}
