/*
 * Tests the main menu's login path. Each test boots a fresh save through Start, loads MainMenu and
 * runs frames until PlayerDataManager sets isInit, then checks the player data, services and
 * on-screen texts found through Commands. Several tests change the server's copy of the profile or
 * its settings, then force a new login with the "disconnect" command. Tests that change shared
 * static settings (refused queries, the server endpoint) restore them in finally blocks.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LoginTests
{
    /// <summary>
    /// TutoDone is set after the boot but before MainMenu loads, so the menu's login reads it; with
    /// false the menu starts the tutorial match instead (see ANewPlayerGoesToTheTutorialMatch).
    /// </summary>
    static void Start(bool tutoDone)
    {
        Game.Boot(Scenes.FreshSave());
        if (tutoDone) PlayerPrefs.SetInt("TutoDone", 1);
        SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// Yields null when the object or its TMP_Text is absent, so a missing label fails the
    /// assertion instead of throwing.
    /// </summary>
    static string ShownText(string path) => Commands.Find(path)?.GetComponent<TMPro.TMP_Text>()?.text;

    [Fact]
    public void LoginLoadsTheProfileAndShowsTheMenu()
    {
        Start(tutoDone: true);
        var pdm = PlayerDataManager.Instance;
        Scenes.RunUntil(() => pdm.isInit, 10);
        // One more second of frames after init lets the texts and the loading panel reach their
        // final state before they are read.
        EngineLoop.Run(1);

        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal("Starter Deck", pdm.PlayerData.Decks[0].Name);
        // The starter deck holds 20 cards, counting normal and gold copies of every entry.
        Assert.Equal(20, pdm.PlayerData.Decks[0].Cards.Values.Sum(c => c.Count + c.GoldCount));
        Assert.Equal(4, pdm.PlayerData.Decks.Count);
        Assert.Equal("---", pdm.PlayerData.Decks[3].Name);
        Assert.NotNull(pdm.profileService);
        Assert.NotNull(pdm.friendsService);
        Assert.NotNull(pdm.gameInvitationService);
        Assert.NotEmpty(DataManager.Instance.Memes);
        Assert.Equal(pdm.FIP.ToString(), ShownText("Canvas/TextFIP"));
        Assert.Equal(pdm.PlayerData.Spam.ToString(), ShownText("Canvas/Spam"));
        Assert.False(LoadingPanelManager.Instance.TLoading.gameObject.activeSelf);
        Assert.False(LoadingPanelManager.Instance.CanvasGroup.blocksRaycasts);
        Assert.Equal(0, LoadingPanelManager.Instance.CanvasGroup.alpha);
        Assert.Equal("en", Game.Server.GetProfile(pdm.PlayerData.Id).Country);
        Assert.Equal("en", pdm.PlayerData.Country);
    }

    [Fact]
    public void LoginWhileAuthenticatedKeepsTheServices()
    {
        Start(tutoDone: true);
        var pdm = PlayerDataManager.Instance;
        Scenes.RunUntil(() => pdm.isInit, 10);
        var profile = pdm.PlayerData;
        pdm.FIP = 1234;
        // Login runs while already logged in; Assert.Same proves the profile object is kept, and
        // the hand-set FIP of 1234 is what the label then shows.
        Commands.Find("Canvas/ContactServer").GetComponent<ContactServer>().Login();
        EngineLoop.Run(1);
        Assert.Same(profile, pdm.PlayerData);
        Assert.Equal("1234", ShownText("Canvas/TextFIP"));
    }

    [Fact]
    public void AProfileWithTwoDecksIsPaddedToFourAtLogin()
    {
        Start(tutoDone: true);
        var pdm = PlayerDataManager.Instance;
        Scenes.RunUntil(() => pdm.isInit, 10);
        var onServer = Game.Server.GetProfile(pdm.PlayerData.Id);
        // With four decks on the server this is RemoveRange(2, 2), leaving two; the login must pad
        // back to four.
        onServer.Decks.RemoveRange(2, onServer.Decks.Count - 2);
        onServer.Decks[1].Name = null;
        // Cleared first so the wait below waits for the login that follows the disconnect, not the
        // earlier one.
        pdm.isInit = false;
        Commands.Run("disconnect");
        Scenes.RunUntil(() => pdm.isInit, 10);

        Assert.Equal(new[] { "Starter Deck", null, "---", "---" }, pdm.PlayerData.Decks.Select(d => d.Name));
    }

    [Theory]
    [InlineData(1, "Starter Deck")]
    [InlineData(0, null)]
    public void AProfileWithOneOrNoDeckIsPaddedToFourAtLogin(int kept, string first)
    {
        Start(tutoDone: true);
        var pdm = PlayerDataManager.Instance;
        Scenes.RunUntil(() => pdm.isInit, 10);
        var onServer = Game.Server.GetProfile(pdm.PlayerData.Id);
        // kept = 0 empties the list; per the expected names, a padded slot 0 or 1 gets a null name
        // and slots 2 and 3 get "---".
        onServer.Decks.RemoveRange(kept, onServer.Decks.Count - kept);
        pdm.isInit = false;
        Commands.Run("disconnect");
        Scenes.RunUntil(() => pdm.isInit, 10);
        EngineLoop.Run(1);

        Assert.Equal(new[] { first, null, "---", "---" }, pdm.PlayerData.Decks.Select(d => d.Name));
        Assert.False(LoadingPanelManager.Instance.CanvasGroup.blocksRaycasts);
    }

    [Fact]
    public void ARefusedLeaderboardQueryLeavesTheFipAndLoginGoesOn()
    {
        try
        {
            Start(tutoDone: true);
            // Added after Start but before init, so login meets the refusal and must still finish,
            // with the FIP label left at "0".
            Game.Server.Refused.Add("leaderboard.query");
            Scenes.RunUntil(() => PlayerDataManager.Instance.isInit, 10);
            Assert.Equal("0", ShownText("Canvas/TextFIP"));
        }
        finally { Game.Server.Refused.Clear(); }
    }

    [Fact]
    public void ANewPlayerGoesToTheTutorialMatch()
    {
        Start(tutoDone: false);
        Scenes.RunUntil(() => SceneManager.GetActiveScene().name == "BattleScene", 10);
        Assert.True(PlayerDataManager.Instance.VsAI);
    }

    [Fact]
    public void ALostConnectionTearsDownAndReloadsTheMenu()
    {
        Start(tutoDone: true);
        Scenes.RunUntil(() => PlayerDataManager.Instance.isInit, 10);
        Commands.Run("disconnect");
        // Allows only one second for the disconnect to tear down the profile service.
        Scenes.RunUntil(() => PlayerDataManager.Instance.profileService == null, 1);
        Assert.Equal("UI/LOADING_DISCONNECTION", LoadingPanelManager.Instance.LocMessage.Term);
        Assert.Null(Online.Instance.GameSessionHandler);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AFailedConnectionIsRetriedAfterTwoSeconds()
    {
        // ServerEndpoint is static, so the saved value is put back in finally for the tests that
        // follow.
        string endpoint = ClientProvider.ServerEndpoint;
        try
        {
            Start(tutoDone: true);
            ClientProvider.ServerEndpoint = "nowhere";
            // Four seconds against a bad endpoint leave isInit false; the test then passes only if
            // a later attempt, made after the endpoint is restored, logs in within 4 s.
            EngineLoop.Run(4);
            Assert.False(PlayerDataManager.Instance.isInit);
            ClientProvider.ServerEndpoint = endpoint;
            Scenes.RunUntil(() => PlayerDataManager.Instance.isInit, 4);
        }
        finally { ClientProvider.ServerEndpoint = endpoint; }
    }

    [Fact]
    public void TheDailyRewardResetsOnlyAfterAFullDay()
    {
        Start(tutoDone: true);
        // 23 hours since the last reward is less than a day, so the count stays 0; at 25 hours it
        // becomes 3 and is also saved back to storage.
        var last = DateTime.UtcNow.AddHours(-23);
        ES2.Save(last, "lastRewardDate");
        ES2.Save(0, "nbRewardAvailable");
        // MainMenu is loaded again after the saves so that the login being awaited reads these
        // values.
        SceneManager.LoadScene("MainMenu");
        Scenes.RunUntil(() => PlayerDataManager.Instance.isInit, 10);
        Assert.Equal(0, PlayerDataManager.Instance.nbRewardAvailable);

        Start(tutoDone: true);
        ES2.Save(DateTime.UtcNow.AddHours(-25), "lastRewardDate");
        ES2.Save(0, "nbRewardAvailable");
        SceneManager.LoadScene("MainMenu");
        Scenes.RunUntil(() => PlayerDataManager.Instance.isInit, 10);
        Assert.Equal(3, PlayerDataManager.Instance.nbRewardAvailable);
        Assert.Equal(3, ES2.Load<int>("nbRewardAvailable"));
    }
}
