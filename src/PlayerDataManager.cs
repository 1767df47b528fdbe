/*
 * Keeps the player's profile, local progress flags and online services in one MonoBehaviour that
 * survives scene loads. Its server calls are coroutines: most show a loading panel, wait for a
 * task from profileService or the game session, and on a fault show an error message, log it and
 * pause for two seconds. On success most of them update PlayerData locally and then replace it
 * with the server copy through RefreshPlayerData. Currency and booster changes are also kept in
 * tracking lists, which are built from PlayerData on first use and sent to Spil with each change.
 * Start loads saved local values and subscribes to Spil events, and OnDestroy removes those
 * subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dto;
using Stormancer.Plugins;
using System.Threading.Tasks;
using Stormancer;
using Stormancer.Specific.Profiles;
using Stormancer.Specific.GameInvitation;
using SpilGames.Unity;
using SpilGames.Unity.Utils;
using System;

using SpilGames.Unity.Helpers;

public class PlayerDataManager : MonoBehaviour 
{

    /// <summary>
    /// Values are used as indexes into trackingCurrencies, so their order must match the order
    /// InitTracking adds entries: Spam_current first, Spin second.
    /// </summary>
    public enum e_TrackingCurrencies
    {
        Spam_current = 0,
        Spin = 1,
    }

    /// <summary>
    /// Used as an index into trackingItems, where InitTracking adds a single entry for
    /// Boosters_bought.
    /// </summary>
    public enum e_TrackingItems
    {
        Boosters_bought = 0,
    }

    /// <summary>
    /// Set by the first Awake only, so Instance stays null until some Awake has run.
    /// </summary>
    private static PlayerDataManager instance;

    public static PlayerDataManager Instance
    {
        get{ return instance; }
    }

    /// <summary>
    /// RefreshPlayerData replaces this whole object, so a reference kept to an older profile stops
    /// seeing later changes.
    /// </summary>
    public PlayerProfile PlayerData { get; set; }

    public int CurrentIdDeck;
    /// <summary>
    /// Written by GetFIP from the score of the first leaderboard result.
    /// </summary>
    public int FIP;
    public bool VsAI;

    public int nbRewardAvailable  = 3;
    public DateTime lastRewardDate = new DateTime();
    public bool isRateOK;
    public bool showRate;
    public int nbBattle;
    public bool IsTutoDone;
    public bool IsTutoHandFullDone;
    public bool IsTutoIntroDone;
    public bool IsTutoOutOfCardDone;
    public bool IsTutoRageDone;
    public bool IsTutoRageMeterDone;
    public bool IsTutoSlotFullDone;
    public bool IsTutoWinDone;
    public bool IsTutoDrawPinataDone;
    public bool IsTutoDrawTriggerDone;
    public bool IsTutoDrawWhoopDone;
    public bool IsTutoDamageDone;
    /// <summary>
    /// Start fills this from saved data or with avatars 1 and 3, and BuyStartPack appends avatar
    /// 10.
    /// </summary>
    public List<int> ListAvatarUnlocked;
    public bool isTesting;
    public bool isInOrder;

    public bool onlyProblems;
    /// <summary>
    /// Cleared by CleanServices when it drops the service references.
    /// </summary>
    public bool isInit;

    public int NbSpinPlus;

    public delegate void OnComplete();
    public OnComplete OnCompleteCallback;

    /// <summary>
    /// Wallet ids passed to Spil.PlayerData.Wallet.Add by SetSpin and by the in-app path of
    /// AddSpam.
    /// </summary>
    private static int SPIN_ID = 208;
    private static int SPAM_ID = 205;

    /// <summary>
    /// BuyStartPack raises this by one per call up to 4 and saves it after each raise.
    /// </summary>
    public int NbSlotsAvailable  = 2;
    public string IDFriendGame = string.Empty;

    public ServerClock ServerClock;
    public ProfileService profileService;
    public Stormancer.Plugins.Friends.FriendsService friendsService;
    public GameInvitationService gameInvitationService;
    public Dictionary<string, Stormancer.Plugins.Friends.Dto.Friend> Friends;

    /// <summary>
    /// Set to true at each exit of CraftCard once the craft request has finished, whether it
    /// succeeded, faulted or was refused.
    /// </summary>
    public bool canCraft;
    /// <summary>
    /// Guards InitTracking so the lists get their entries only once; the first tracking call must
    /// come after PlayerData is loaded, because InitTracking reads balances from it.
    /// </summary>
    public bool isTrackingInit;

    /// Tracking
    private List<TrackingCurrency> trackingCurrencies = new List<TrackingCurrency>();
    /// <summary>
    /// Both lists are sent whole with every wallet event, and their entries are reached by the enum
    /// values above.
    /// </summary>
    private List<TrackingItem> trackingItems = new List<TrackingItem>();

   /// <summary>
   /// A second instance destroys its whole GameObject, along with any other components on it, so
   /// only the first stays alive.
   /// </summary>
   private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// A duplicate destroyed in Awake also runs this; removing a handler that was never added
    /// leaves a C# event unchanged.
    /// </summary>
    private void OnDestroy ()
    {
    // Event listeners
        Spil.Instance.OnSpilGameDataAvailable -= OnSpilGameDataAvailable;
        Spil.Instance.OnSpilGameDataError -= OnSpilGameDataError;

        Spil.Instance.OnPlayerDataUpdated -= OnPlayerDataUpdated;
        Spil.Instance.OnPlayerDataAvailable -= OnPlayerDataAvailable;
        Spil.Instance.OnPlayerDataError -= OnPlayerDataError;
    }

    // Use this for initialization
    void Start () 
    {
        /// Tracking
        Spil.Instance.OnSpilGameDataAvailable += OnSpilGameDataAvailable;
        Spil.Instance.OnSpilGameDataError += OnSpilGameDataError;

        Spil.Instance.OnPlayerDataUpdated += OnPlayerDataUpdated;
        Spil.Instance.OnPlayerDataAvailable += OnPlayerDataAvailable;
        Spil.Instance.OnPlayerDataError += OnPlayerDataError;

        NbSpinPlus = PlayerPrefs.GetInt("NbSpinPlus", 0);
        // The flag is stored as an int, and any nonzero value counts as done.
        IsTutoDone = PlayerPrefs.GetInt("TutoDone", 0) != 0;
 
        if(ES2.Exists("ListAvatarUnlocked"))
        {
            ListAvatarUnlocked = ES2.LoadList<int>("ListAvatarUnlocked");
        }
        else
        {
            ListAvatarUnlocked = new List<int>(){1,3};
        }

        // Each value is loaded only if its key exists, so a first launch keeps the field
        // initializers, such as 3 rewards and 2 slots.
        if(ES2.Exists("isRateOK"))
            isRateOK = ES2.Load<bool>("isRateOK");
        if(ES2.Exists("nbBattle"))
            nbBattle = ES2.Load<int>("nbBattle");
        if(ES2.Exists("nbRewardAvailable"))
            nbRewardAvailable = ES2.Load<int>("nbRewardAvailable");
        if(ES2.Exists("lastRewardDate"))
            lastRewardDate = ES2.Load<DateTime>("lastRewardDate");
        if(ES2.Exists("NbSlotsAvailable"))
            NbSlotsAvailable = ES2.Load<int>("NbSlotsAvailable");
    }

    #region api

    /// <summary>
    /// Sets PlayerData.Name only after the server accepts the name, and it does not reload the
    /// profile afterwards.
    /// </summary>
    public IEnumerator SetName(string _name)
    {
        using (LoadingPanelManager.Instance.ShowLoading("UI/LOADING_SET_NAME"))
        {
            Task profileTask = profileService.SetName(_name);
            // The task's fault state is read only after this yield resumes, that is, once the task
            // has ended.
            yield return profileTask.AsCouroutine();
            if (profileTask.IsFaulted)
            {
                LoadingPanelManager.Instance.SetMessage("UI/LOADING_BAD", true);
                Debug.LogError(profileTask.Exception);
                // The wait keeps the error message visible, and the yield break then leaves the
                // using block, which disposes the loading panel.
                yield return new WaitForSeconds(2f);
                yield break;
            }
        }

        PlayerData.Name = _name;
    }

    /// <summary>
    /// finalValue is stored as the new total, not computed here; callers pass the expected result,
    /// as BuyStartPack does with PlayerData.Spam + 50. An in-app purchase credits the Spil wallet
    /// instead of calling the server and waits a fixed half second.
    /// </summary>
    public IEnumerator AddSpam(long _spam, long finalValue, bool _isInApp = false)
    {
        using (LoadingPanelManager.Instance.ShowLoading("UI/LOADING_SET_SPAM"))
        {
            if (_isInApp)
            {
                Spil.PlayerData.Wallet.Add(SPAM_ID, (int)_spam, "InApp purchase", "Shop Panel");
                yield return new WaitForSeconds(0.5f);
            }
            else
            {
                Task profileTask = profileService.AddSpam(_spam);
                yield return profileTask.AsCouroutine();
                if (profileTask.IsFaulted)
                {
                    LoadingPanelManager.Instance.SetMessage("UI/LOADING_BAD", true);
                    Debug.LogError(profileTask.Exception);
                    yield return new WaitForSeconds(2f);
                    yield break;
                }
            }
        }
        
        // The local total is set first, then SpamManager is reinitialised and the change is
        // tracked; RefreshPlayerData then replaces the profile with the server copy.
        PlayerData.Spam = finalValue;
        SpamManager.Instance.Init();

        // The long amount is cast to int for tracking, and values outside the int range wrap.
        UpdateTrackingWalletCurrencies("Button SetSpam", "Main Menu", (int)_spam, e_TrackingCurrencies.Spam_current);

        yield return RefreshPlayerData();
    }

    /// <summary>
    /// The server receives an absolute count: 2 available plus value 1 sends 3. The reward path
    /// waits a fixed 0.5 s, then on that task too.
    /// </summary>
    public IEnumerator SetSpin(int value = 1, bool _isReward = false)
    {
        using (LoadingPanelManager.Instance.ShowLoading("UI/LOADING_SET_SPIN"))
        {
            Task profileTask = profileService.SetSpins(PlayerData.TrollWheelAvailable + value);
            if(_isReward)
            {
                Spil.PlayerData.Wallet.Add(SPIN_ID, value, "Reward Video", "Wheel Panel");                
                yield return new WaitForSeconds(0.5f);
            }
            yield return profileTask.AsCouroutine();
            if (profileTask.IsFaulted)
            {
                LoadingPanelManager.Instance.SetMessage("UI/LOADING_BAD", true);
                Debug.LogError(profileTask.Exception);
                yield return new WaitForSeconds(2f);
                yield break;
            }
               
        }

        // The local count rises only after the server accepted the new total. It is then tracked
        // and refreshed.
        PlayerData.TrollWheelAvailable += value;
        UpdateTrackingWalletCurrencies("Button SetSpin", "MainMenu" , value, e_TrackingCurrencies.Spin);

        yield return RefreshPlayerData();
    }

    /// <summary>
    /// Returns at once, with no panel and no change, when profileService is null, as it is after
    /// CleanServices.
    /// </summary>
    public IEnumerator AddBooster(int _boosterKind, int _quantity)
    {
        if (profileService == null)
        {
            yield break;
        }

        using (LoadingPanelManager.Instance.ShowLoading("UI/LOADING_SET_BOOSTER"))
        {
            Task profileTask = profileService.AddBoosters(_boosterKind, _quantity);
            yield return profileTask.AsCouroutine();
            if (profileTask.IsFaulted)
            {
                LoadingPanelManager.Instance.SetMessage("UI/LOADING_BAD", true);
                Debug.LogError(profileTask.Exception);
                yield return new WaitForSeconds(2f);
                yield break;
            }
        }

        // A kind missing from the dictionary is added with the bought quantity, e.g. kind 1 absent
        // with quantity 1 gives Boosters[1] = 1, while an existing kind is incremented.
        if (PlayerData.Boosters.ContainsKey(_boosterKind))
        {
            PlayerData.Boosters[_boosterKind] += _quantity;
        }
        else
        {
            PlayerData.Boosters.Add(_boosterKind, _quantity);
        }

        // Tracked as a Boosters_bought delta whatever the kind.
        UpdateTrackingWalletItem("Button Buy", "Shop Menu", _quantity, e_TrackingItems.Boosters_bought);

        yield return RefreshPlayerData();
    }

    /// <summary>
    /// Local unlocks of avatar 10 and one more slot happen on every call. Server grants run only
    /// when _isUserBuying is set and a profile service exists, one after another, each waiting for
    /// the previous coroutine to finish.
    /// </summary>
    public IEnumerator BuyStartPack(bool _isUserBuying)
    {
        Debug.Log("Unlock Avatar 10");
        if(ListAvatarUnlocked != null)
        {
            if(!ListAvatarUnlocked.Contains(10))
            {
                ListAvatarUnlocked.Add(10);
                ES2.Save<int>(ListAvatarUnlocked,"ListAvatarUnlocked");
            }
        }

        Debug.Log("Unlock 2 Slots");
        // E.g. 3 slots becomes 4 and is saved, while at 4 nothing changes.
        if(NbSlotsAvailable < 4)
        {
            NbSlotsAvailable ++;
            ES2.Save<int>(NbSlotsAvailable,"NbSlotsAvailable");
        }
        Debug.Log("Unlock other");
        if (_isUserBuying)
        {
            if (profileService == null)
            {
                yield break;
            }
            
            yield return StartCoroutine(AddBooster(0, 1));
            yield return StartCoroutine(AddBooster(1, 1));
            // The expected total is read from PlayerData.Spam when this line runs, after both
            // booster coroutines have finished.
            yield return StartCoroutine(AddSpam(50, PlayerData.Spam + 50));
            // Passing true for _toBrown makes CraftCard send the gold flag for card 94.
            yield return StartCoroutine(CraftCard(94, null, true));
        }
    }

    /// <summary>
    /// Shows no loading panel, and on a fault it only logs, leaving PlayerData as it was. Callers
    /// yield on it as a nested iterator, so it runs inside their coroutine.
    /// </summary>
    public IEnumerator RefreshPlayerData()
    {
        Task<PlayerProfile> profileTask = profileService.Get();
        yield return profileTask.AsCouroutine();
        if (profileTask.IsFaulted)
        {
            Debug.LogError(profileTask.Exception);
            yield break;
        }
        PlayerData = profileTask.Result;
    }

    /// <summary>
    /// A false result counts as a refused craft and shows the permission message. _OnComplete runs
    /// only after a successful craft and the refresh that follows it.
    /// </summary>
    public IEnumerator CraftCard(int _id, OnComplete _OnComplete = null, bool _toBrown = false)
    {
        using (LoadingPanelManager.Instance.ShowLoading("UI/LOADING_CRAFT"))
        {
            // Gold is requested when exactly 2 copies are owned and fewer than 2 of them are gold.
            // _toBrown forces the gold request. A card missing from the collection is not owned.
            bool isGold = PlayerData.Collection.ContainsKey(_id) && PlayerData.Collection[_id].Count == 2 && PlayerData.Collection[_id].GoldCount < 2;
            // E.g. Count 2 and GoldCount 1 send true, while Count 3 sends false unless _toBrown is
            // set.
            Task<bool> craftCardTask = profileService.Craft(_id, _toBrown ? true : isGold);
            yield return craftCardTask.AsCouroutine();
            if (craftCardTask.IsFaulted)
            {
                LoadingPanelManager.Instance.SetMessage("UI/LOADING_BAD", true);
                Debug.LogError(craftCardTask.Exception);
                yield return new WaitForSeconds(2f);
                canCraft = true;
                yield break;
            }
            if (!craftCardTask.Result)
            {
                LoadingPanelManager.Instance.SetMessage("UI/LOADING_PERMISSION", true);
                yield return new WaitForSeconds(2f);
                canCraft = true;
                yield break;
            }
            
            yield return RefreshPlayerData();

            // The id is padded to three digits, e.g. 94 gives card_094.
            EventCraftItem("card_" + _id.ToString("000"));

            if (_OnComplete != null)
            {
                _OnComplete();
            }

            canCraft = true;
        }
    }

    /// <summary>
    /// Sends the winner id through the current game session and treats a null result dictionary as
    /// refused. The session is left only after a successful send and refresh, so on any failure the
    /// player stays in it.
    /// </summary>
    public IEnumerator EndGame(string _winnerId)
    {
        using (LoadingPanelManager.Instance.ShowLoading("UI/LOADING_END"))
        {
            Task<Dictionary<string, EndGameResult>> task = Online.Instance.GameSessionHandler.GameSession.SendGameResult<string, Dictionary<string, EndGameResult>>(_winnerId);
            yield return task.AsCouroutine();
            if (task.IsFaulted)
            {
                LoadingPanelManager.Instance.SetMessage("UI/LOADING_BAD", true);
                Debug.LogError(task.Exception);
                yield return new WaitForSeconds(2f);
                yield break;
            }
            if(task.Result == null)
            {
                LoadingPanelManager.Instance.SetMessage("UI/LOADING_PERMISSION", true);
                yield return new WaitForSeconds(2f);
                yield break;
            }

            yield return RefreshPlayerData();

            Online.Instance.GameSessionHandler.GameSession.LeaveSession();
        }
    }

    /// <summary>
    /// Registers a win against the AI with the server, then reloads the profile.
    /// </summary>
    public IEnumerator EndAI()
    {
        using (LoadingPanelManager.Instance.ShowLoading("UI/LOADING_END"))
        {
            Task<long> task = profileService.RegisterWinAgainstAI();
            yield return task.AsCouroutine();
            if (task.IsFaulted)
            {
                LoadingPanelManager.Instance.SetMessage("UI/LOADING_BAD", true);
                Debug.LogError(task.Exception);
                yield return new WaitForSeconds(2f);
                yield break;
            }

            yield return RefreshPlayerData();
        }
    }

    /// <summary>
    /// Gets the leaderboard service from ClientProvider, then queries the board named FIP for one
    /// entry starting at this player's id. It reads Instance.PlayerData, so the singleton must be
    /// set and the profile loaded.
    /// </summary>
    public IEnumerator GetFIP()
    {
        Task<LeaderboardService> task = ClientProvider.GetService<LeaderboardService>("services");

        yield return task.AsCouroutine();
        if(task.IsFaulted)
        {
            Debug.LogError(task.Exception);
            yield return new WaitForSeconds(2f);
            yield break;
        }

        // A null service ends the coroutine after a 2 s wait and logs nothing.
        if(task.Result == null)
        {
            yield return new WaitForSeconds(2f);
            yield break;
        }

        var lb = task.Result;

        var query = new LeaderboardQuery();
        query.Count = 1;
        query.Name = "FIP";
        query.StartId = Instance.PlayerData.PlayerId;

        Task<LeaderboardResult> getFIP = lb.Query(query);
        yield return getFIP.AsCouroutine();
        if (getFIP.IsFaulted)
        {
            Debug.LogError(getFIP.Exception);
            yield break;
        }

        // A board without this player's entry leaves FIP as it was.
        if (getFIP.Result.Results.Count > 0)
            FIP = getFIP.Result.Results[0].Document.Score;
    }


    #endregion api

    #region Spin #region Deck #region Rank #region Tracking

    /// <summary>
    /// Saves the deck in its slot on the server. The callers redraw from PlayerData.Decks right after
    /// starting this, so the deck is put there at once.
    /// </summary>
    public IEnumerator RegisterDeck(Deck _deck, int _deckIndex, string _loadingMessage)
    {
        PlayerData.Decks[_deckIndex] = _deck;
        using (LoadingPanelManager.Instance.ShowLoading(_loadingMessage))
        {
            Task deckTask = profileService.SaveDeck(_deckIndex, _deck);
            yield return deckTask.AsCouroutine();
            // When the save fails, the deck already placed in PlayerData stays there, so the
            // client shows a deck the server did not store.
            if (deckTask.IsFaulted)
            {
                LoadingPanelManager.Instance.SetMessage("UI/LOADING_BAD", true);
                Debug.LogError(deckTask.Exception);
                yield return new WaitForSeconds(2f);
            }
        }
    }

    /// <summary>
    /// After this call, AddBooster and the server part of BuyStartPack check for a missing profile
    /// service.
    /// </summary>
    public void CleanServices()

    {
        profileService = null;
        gameInvitationService = null;
        friendsService = null;
        isInit = false;
    }

    // ---REMINDER--- int = type (monnaie = -1/1/2)

    public void UpdateTrackingWalletCurrencies(string _reason, string _location, int _delta, e_TrackingCurrencies _currencyType)
    {
        // The first call builds the lists from PlayerData as it is at that moment, so that is the
        // base balance for all later deltas.
        if (!isTrackingInit)
            InitTracking();

        // E.g. a balance of 100 with a delta of 50 leaves 150, with 50 recorded as the delta.
        trackingCurrencies[(int)_currencyType].currentBalance = trackingCurrencies[(int)_currencyType].currentBalance + _delta;
        trackingCurrencies[(int)_currencyType].delta = _delta;

        #region Log

        Debug.Log("\n" + "-----------------");
        foreach(TrackingItem item in trackingItems)
        {
            Debug.Log("Name : " + trackingCurrencies[(int)_currencyType].name);
            Debug.Log("Current Balance : " + trackingCurrencies[(int)_currencyType].currentBalance);
            Debug.Log("Delta : " + trackingCurrencies[(int)_currencyType].delta);
            Debug.Log("Type : " + trackingCurrencies[(int)_currencyType].type + "\n");
        }
        Debug.Log("-----------------" + "\n");

        #endregion Log

        // Both full lists are sent, so each event carries every tracked balance, not only the one
        // that changed.
        Spil.Instance.TrackWalletInventoryEvent(_reason, _location, trackingCurrencies, trackingItems);
    }

    public void SendCustomTracking(string _eventName, Dictionary<string, object> _dico)
    {
        Spil.Instance.SendCustomEvent(_eventName, _dico);
    }

    /// <summary>
    /// Reports one crafted card as a single item entry with no currency list, then asks Spil to
    /// update its player data.
    /// </summary>
    public void EventCraftItem(string _id)
    {
        TrackingItem itemData = new TrackingItem();
        itemData.name = _id;
        itemData.delta = 1;
        itemData.amount = 1;
        itemData.type = -1;

        List<TrackingItem> listItemData = new List<TrackingItem>() { itemData };

        Spil.Instance.TrackWalletInventoryEvent("itemCrafted", "Deck builder", null, listItemData);
        Spil.Instance.UpdatePlayerData();
    }

    /// <summary>
    /// delta stays 1 whatever _amount is, and amount carries the count.
    /// </summary>
    public void EventCollectedItem(string _id, int _amount)
    {
        TrackingItem itemData = new TrackingItem();
        itemData.name = _id;
        itemData.delta = 1;
        itemData.amount = _amount;
        itemData.type = -1;

        List<TrackingItem> listItemData = new List<TrackingItem>() { itemData };

        Spil.Instance.TrackWalletInventoryEvent("itemCollected", "Booster opening", null, listItemData);
        Spil.Instance.UpdatePlayerData();
    }

    public void UpdateTrackingWalletItem(string _reason, string _location, int _delta, e_TrackingItems _itemType)
    {
        if (!isTrackingInit)
            InitTracking();

        // Same pattern as the currencies, e.g. an amount of 5 with a delta of 1 gives 6.
        trackingItems[(int)_itemType].amount = trackingItems[(int)_itemType].amount + _delta;
        trackingItems[(int)_itemType].delta = _delta;

        #region Log

        Debug.Log("\n" + "-----------------");
        foreach (TrackingItem item in trackingItems)
        {
            Debug.Log("Name : " + trackingItems[(int)_itemType].name);
            Debug.Log("Amount : " + trackingItems[(int)_itemType].amount);
            Debug.Log("Delta : " + trackingItems[(int)_itemType].delta);
            Debug.Log("Type : " + trackingItems[(int)_itemType].type);
        }
        Debug.Log("-----------------" + "\n");

        #endregion Log

        Spil.Instance.TrackWalletInventoryEvent(_reason, _location, trackingCurrencies, trackingItems);
    }

    public void EquipTracking(string _title, string _value)
    {
        Spil.Instance.TrackEquipEvent(_title, _value);
    }

    /// <summary>
    /// Returns the tracked spin balance, which starts at PlayerData.TrollWheelAvailable and then
    /// moves by each tracked Spin delta.
    /// </summary>
    public int GetSpinSpil()
    {
        if (!isTrackingInit)
            InitTracking();

        return trackingCurrencies[(int)e_TrackingCurrencies.Spin].currentBalance;
    }

    /// <summary>
    /// Needs PlayerData, since it reads Spam, TrollWheelAvailable and Boosters. Entries are added
    /// in enum order so the enum values index them, and a second run would append duplicates, which
    /// isTrackingInit prevents.
    /// </summary>
    private void InitTracking()
    {
        TrackingCurrency currencyMonnaie = new TrackingCurrency();
        currencyMonnaie.name = e_TrackingCurrencies.Spam_current.ToString();
        // Spam is a long narrowed to int here.
        currencyMonnaie.currentBalance = (int)PlayerData.Spam;
        currencyMonnaie.delta = 0;
        currencyMonnaie.type = 1;
        trackingCurrencies.Add(currencyMonnaie);

        TrackingCurrency currencySpin = new TrackingCurrency();
        currencySpin.name = "Spins";
        currencySpin.currentBalance = PlayerData.TrollWheelAvailable;
        currencySpin.delta = 0;
        currencySpin.type = 2;
        trackingCurrencies.Add(currencySpin);

       

        int nbBoosters = 0;
        // Sums the counts of every booster kind, e.g. {0:2, 1:3} gives 5, and an empty dictionary
        // gives 0.
        foreach (KeyValuePair<int, int> value in PlayerData.Boosters)
        {
            nbBoosters += value.Value;
        }

        TrackingItem itemBoosters = new TrackingItem();
        itemBoosters.name = e_TrackingItems.Boosters_bought.ToString();
        itemBoosters.amount = nbBoosters;
        itemBoosters.delta = 0;
        itemBoosters.type = -1;
        trackingItems.Add(itemBoosters);

        isTrackingInit = true;
    }

    public void TrackMilestone(string _name)
    {
       Spil.Instance.TrackMilestoneAchievedEvent(_name);
    }


    #endregion Tracking  #endregion Rank #endregion Deck #endregion Spin

    #region Tracking Events
    /// <summary>
    /// These Spil handlers only log, and the game-data-available handler does nothing.
    /// </summary>
    private void OnPlayerDataError(SpilErrorMessage errorMessage)
    {
        Debug.Log("-------> SPIL : " + errorMessage.message);
    }

    private void OnPlayerDataAvailable()
    {
        Debug.Log("-------> OnPlayerDataAvailable");
    }

    private void OnPlayerDataUpdated(string reason, PlayerDataUpdatedData updatedData)
    {
        Debug.Log("-------> OnPlayerDataUpdated " + reason);
    }

    private void OnSpilGameDataError(SpilErrorMessage errorMessage)
    {
        Debug.Log("-------> SPIL : " + errorMessage.message);
    }

    private void OnSpilGameDataAvailable()
    {
    }
    #endregion Tracking Events
}
