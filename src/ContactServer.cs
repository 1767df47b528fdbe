/*
 * Drives login and session setup. Start hooks disconnection and schedules Login after 3 seconds.
 * Login either runs FirstConnection, shows an already authenticated session, or disconnects and
 * retries in 5 seconds. FirstConnection waits for the bundle manager, preloads three card-back
 * sprites, connects, then fetches the profile, friends, game invitation and clock services one by
 * one, stopping at the first failure. It then stores the results in PlayerDataManager, resets
 * daily rewards, fetches game data and pads the decks. A disconnection at any point clears
 * services and returns to the main menu.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Stormancer;
using Stormancer.Plugins;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Root.DesignPatterns;
using Opencoding.CommandHandlers;

public class ContactServer : MonoBehaviour
{
    private Stormancer.Specific.Profiles.ProfileService profileService;
    private Dto.PlayerProfile playerProfile;

    public TMPro.TextMeshProUGUI textFIP;
    public Button[] MainInterfaceButtons;
    public FriendsManager FriendsManager;

    void Start()
    {
        ClientProvider.OnDisconnected += OnDisconnected;
        // Invoke finds the method by name, so the string must stay equal to Login.
        Invoke("Login", 3f);
    }

    void OnDestroy()
    {
        // Unhooks the handler so a destroyed component is no longer called on disconnection.
        ClientProvider.OnDisconnected -= OnDisconnected;
    }

    /// <summary>
    /// Tears down the connection, friends and player services before showing the loading panel and
    /// reloading the main menu.
    /// </summary>
    void OnDisconnected(string value)
    {
        Online.Instance.Disconnect();
        if (FriendsManager)
        {
            FriendsManager.CloseService();
        }
        PlayerDataManager.Instance.CleanServices();
        LoadingPanelManager.Instance.ShowLoading("UI/LOADING_DISCONNECTION");
        SceneManager.LoadScene("MainMenu");
    }

    public void Login()
    {
        // Starts a fresh connection when there is no authentication service or it reports
        // Disconnected.
        if (Online.Instance && Online.Instance.AuthenticationService == null || Online.Instance.AuthenticationService.ConnectionState == Stormancer.Plugins.Authentication.GameConnectionState.Disconnected)
        {
            LoadingPanelManager.Instance.StartLoading("UI/LOADING_CONNECTION");
            StartCoroutine(FirstConnection());
        }
        else if(Online.Instance.AuthenticationService.ConnectionState == Stormancer.Plugins.Authentication.GameConnectionState.Authenticated)
        {
            FriendsManager.Init();
            textFIP.text = PlayerDataManager.Instance.FIP.ToString();
            LoadingPanelManager.Instance.StopLoading(true);
        }
        else
        {
            Online.Instance.Disconnect();
            // Any other state tears down and retries every 5 seconds until Disconnected or
            // Authenticated is reached.
            Invoke("Login", 5f);
        }
    }

    public void Disconnect()
    {
        ClientProvider.CloseClient();
    }

    IEnumerator FirstConnection()
    {
        Debug.Log("Loading asset bundles...");
        // Polls once per frame until the bundle manager finishes initialising.
        while (!SingletonPattern<TFCG_BundleManager>.Instance.IsInitializedComplete)
        {
            yield return 0;
        }

        // The callbacks ignore the sprites; the three loads run one after another, each awaited
        // before the next.
        yield return StartCoroutine(SingletonPattern<TFCG_BundleManager>.Instance.LoadAsset<Sprite>("cards_textures", (1) + "_back",
            delegate(Sprite sprite)
            {
            }
        ));
        yield return StartCoroutine(SingletonPattern<TFCG_BundleManager>.Instance.LoadAsset<Sprite>("cards_textures", (2) + "_back", 
            delegate (Sprite sprite)
            {
            }
        ));
        yield return StartCoroutine(SingletonPattern<TFCG_BundleManager>.Instance.LoadAsset<Sprite>("cards_textures", (3) + "_back", 
            delegate (Sprite sprite)
            {
            }
        ));

        Debug.Log("Check Data loaded done");
        Task connection = Online.Instance.Connect();
        yield return connection.AsCouroutine();
        // A failed connect waits 2 seconds, disconnects and calls Login again, which starts a new
        // coroutine; this one ends.
        if (connection.IsFaulted)
        {
            Debug.LogError(connection.Exception);
            yield return new WaitForSeconds(2f);
            Online.Instance.Disconnect();
            Login();
            yield break;
        }
        Debug.Log("Connected");

        Task<Stormancer.Specific.Profiles.ProfileService> profileServiceTask = ClientProvider.GetService<Stormancer.Specific.Profiles.ProfileService>("services");
        yield return profileServiceTask.AsCouroutine();
        // From here on a failure only logs and ends the coroutine without a retry, so nothing
        // below it runs.
        if (profileServiceTask.IsFaulted)
        {
            Debug.LogError(profileServiceTask.Exception);
            yield break;
        }
        profileService = profileServiceTask.Result;

        Task<Dto.PlayerProfile> profileTask = profileService.Get(true, true);
        yield return profileTask.AsCouroutine();
        if (profileTask.IsFaulted)
        {
            Debug.LogError(profileTask.Exception);
            yield break;
        }
        playerProfile = profileTask.Result;

        // A missing country is set from the system language code. The profile is then fetched
        // again so playerProfile holds the new value.
        if(playerProfile.Country ==null)
        {
            Task taskCountry = profileService.SetCountry(I2.Loc.LocalizationManager.GetLanguageCode(Application.systemLanguage.ToString()));
            yield return taskCountry.AsCouroutine();
            if (taskCountry.IsFaulted)
            {
                Debug.LogError(taskCountry.Exception);
                yield break;
            }
            profileTask = profileService.Get(false, false);
            yield return profileTask.AsCouroutine();
            if (profileTask.IsFaulted)
            {
                Debug.LogError(profileTask.Exception);
                yield break;
            }
            playerProfile = profileTask.Result;
        }

        Task<Stormancer.Plugins.Friends.FriendsService> taskFriend = ClientProvider.GetService<Stormancer.Plugins.Friends.FriendsService>("services");
        yield return taskFriend.AsCouroutine();
        if (taskFriend.IsFaulted)
        {
            Debug.LogError(taskFriend.Exception);
            yield return new WaitForSeconds(2f);
            yield break;
        }
        // A null service ends setup after 2 seconds without logging, the same as a fault.
        if (taskFriend.Result == null)
        {
            yield return new WaitForSeconds(2f);
            yield break;
        }
        PlayerDataManager.Instance.friendsService = taskFriend.Result;

        Task<Stormancer.Specific.GameInvitation.GameInvitationService> taskGameInvitation = ClientProvider.GetService<Stormancer.Specific.GameInvitation.GameInvitationService>("services");
        yield return taskGameInvitation.AsCouroutine();
        if (taskGameInvitation.IsFaulted)
        {
            Debug.LogError(taskGameInvitation.Exception);
            yield return new WaitForSeconds(2f);
            yield break;
        }
        if (taskGameInvitation.Result == null)
        {
            Debug.Log("TaskGameInvitation.Result == null");
            yield return new WaitForSeconds(2f);
            yield break;
        }
        PlayerDataManager.Instance.gameInvitationService = taskGameInvitation.Result;
        
        // Runs after the friends and invitation services are stored in PlayerDataManager.
        FriendsManager.Init();
        var clockTask = ClientProvider.GetService<Stormancer.ServerClock>("services");
        yield return clockTask.AsCouroutine();

        if (clockTask.IsFaulted)
        {
            Debug.LogError(clockTask.Exception);
            yield break;
        }

        var clock = clockTask.Result;
        Task syncTask = clock.SyncServerTime();
        // A failed sync doesn't end setup: the clock is still stored, and only the reward reset
        // below is skipped.
        yield return syncTask.AsCouroutine();

        Debug.Log("server time is " + clock.ServerTime);

        // Daily reward reset needs a full 24 hours. Last reward 10:00 and now 09:59 the next day
        // gives 0.999 days, so no reset. The date and the count of 3 are saved with ES2. A failed
        // sync leaves the reset for a later login.
        if (!syncTask.IsFaulted && (clock.ServerTime - PlayerDataManager.Instance.lastRewardDate).TotalDays >= 1)
        {
            PlayerDataManager.Instance.lastRewardDate = clock.ServerTime;
            ES2.Save(PlayerDataManager.Instance.lastRewardDate, "lastRewardDate");

            PlayerDataManager.Instance.nbRewardAvailable = 3;
            ES2.Save(PlayerDataManager.Instance.nbRewardAvailable, "nbRewardAvailable");
        }

        PlayerDataManager.Instance.ServerClock = clock;


        PlayerDataManager.Instance.PlayerData = playerProfile;
        PlayerDataManager.Instance.profileService = profileService;

        yield return PlayerDataManager.Instance.GetFIP();

        textFIP.text = PlayerDataManager.Instance.FIP.ToString();

        Debug.Log("Before Fetch");
        yield return StartCoroutine(SingletonPattern<DataManager>.Instance.FetchTfcqData());
        Debug.Log(PlayerDataManager.Instance.PlayerData.TrollWheelAvailable);
        Debug.Log("After Fetch");

        // Marked initialised before the decks are padded and before the tutorial check.
        PlayerDataManager.Instance.isInit = true;

        // Pads the profile to at least four decks: up to three unnamed ones, then a fourth named
        // "---".
        while (PlayerDataManager.Instance.PlayerData.Decks.Count < 3)
        {
            PlayerDataManager.Instance.PlayerData.Decks.Add(new Dto.Deck());
        }
		
		if (PlayerDataManager.Instance.PlayerData.Decks.Count < 4)
        {
            PlayerDataManager.Instance.PlayerData.Decks.Add(new Dto.Deck());
            PlayerDataManager.Instance.PlayerData.Decks[3].Name = "---";
        }
        // Deck slots 2 and 3 always end up named; slots 0 and 1 keep whatever name they had.
        if (PlayerDataManager.Instance.PlayerData.Decks[2].Name == null)
        {
            PlayerDataManager.Instance.PlayerData.Decks[2].Name = "---";
        }
        if (PlayerDataManager.Instance.PlayerData.Decks[3].Name == null)
        {
            PlayerDataManager.Instance.PlayerData.Decks[3].Name = "---";
        }

        // An unfinished tutorial goes straight into a battle against the AI.
        if (!PlayerDataManager.Instance.IsTutoDone)
        {
            PlayerDataManager.Instance.VsAI = true;
            LoadingPanelManager.Instance.ShowLoading("UI/LOADING_WAITING_OPPONENT", true, true);
            SceneManager.LoadScene("BattleScene");
        }
        else
        {
            LoadingPanelManager.Instance.StopLoading();
        }
    }

    public void LoadScene(string _sceneName)
    {
        // Every scene loaded through here starts with IDFriendGame empty.
        PlayerDataManager.Instance.IDFriendGame = string.Empty;
        LoadingPanelManager.Instance.ShowLoading("UI/LOADING_WAITING_OPPONENT", true, true);
        SceneManager.LoadScene(_sceneName);
    }

    public void SetVsAI(bool _value)
    {
        PlayerDataManager.Instance.VsAI = _value;
    }
}
