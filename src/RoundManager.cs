/*
 * Runs one card match between the local player, always players[0], and an opponent in players[1],
 * which is either a local AI or a remote player found by matchmaking or a friend game id.
 * RealStart waits for data loading, then either starts an AI match at once or begins joining
 * online with a timed fallback to the AI. FirstTurnImpl then fills the decks, flips the coin, runs
 * the first-blood choice and the first attack, and hands off to the regular turn loop of
 * StartTurn, Draw, play, then AutoEnd and ProceedAutoEnd. Player actions have a public entry that
 * submits a transaction when online and otherwise calls the matching Do or end method directly.
 * The Do methods that receive a TaskCompletionSource complete it with ComputeGameHash and reopen
 * ReadyForNextMessage, so each networked step reports its resulting state. Update drives the turn
 * timer and ends the match from the players' HP.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using DG.Tweening;
using Newtonsoft.Json;
using Opencoding.CommandHandlerSystem;
using Root.Core.NodeSystem;
using Root.DesignPatterns;
using Stormancer;
using Stormancer.Plugins;
using Stormancer.Plugins.Chat;
using Stormancer.Plugins.Chat.Models;
using Stormancer.Plugins.GameSession;
using Stormancer.Plugins.GameSessions.Dto;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class RoundManager : MonoBehaviour
{
    /// <summary>
    /// The int values are multiplied into ComputeGameHash, so reordering these members changes
    /// every hash both clients compare.
    /// </summary>
    public enum e_GamePhase : int
    {
        FIRST_BLOOD = 0,
        FIRST_DRAW,
        START_TURN,
        DRAW,
        PLAYCARD,
        ATTACK,
        END_TURN,
        NONE
    };

    /// <summary>
    /// Set in Awake; when several instances exist, the last one to wake wins.
    /// </summary>
    public static RoundManager Instance;

    public List<GameObject> listPrefabCard;
    /// <summary>
    /// CheckAllCardEffects walks this list in order, so card effects resolve in the list's order.
    /// </summary>
    public List<CardTempScript> listCardByArrival;

    /// <summary>
    /// Index 0 is always the local player and index 1 the opponent; the networked code relies on
    /// each client seeing itself at index 0.
    /// </summary>
    public PlayerTemp[] players = new PlayerTemp[2];
    public bool hasPlayedCard;
    public e_GamePhase currentPhase;
    /// <summary>
    /// Fixed once in FirstTurnImpl; ComputeGameHash orders the players by it rather than by local
    /// index.
    /// </summary>
    private int firstPlayer;
    /// <summary>
    /// Holds 0 or 1; DoFinishTurn flips it, and so does AutoEnd during first blood.
    /// </summary>
    public int currentPlayer;
    public BoardManager boardManager;

    [Header("Timer")]
    public Image imgTimer;
    /// <summary>
    /// Update advances the timer only while this is true and the tutorial is done.
    /// </summary>
    public bool isTimerOn;

    [Header("Feedback Phases")]
    public TextMeshProUGUI textPhase;

    [Header("Seed")]
    public TextMeshProUGUI textSeed;

    [Header("SkipTurn")]
    public Button buttonSkipTurn;
    public DG.Tweening.DOTweenAnimation TweenClockSkipTurn;
    private DG.Tweening.Tween TweenTurnButton;

    public Button buttonRage;
    private DG.Tweening.Tween TweenRageButton;

    //FINAL
    public GameObject[] FinalUI;
    public GameObject WinIAUI;

    //LOST FIP
    public TextMeshProUGUI TextFIPVictory;

    //ENEMY DATA
    Dto.PlayerDto enemyProfile;

    [Header("Coin")]
    public GameObject Coin;
    /// <summary>
    /// Hand index chosen by each player index in first blood; -1 means no choice yet, and
    /// FirstTurnImpl waits until neither entry is -1.
    /// </summary>
    public int[] firstBloodChoices = new int[2] { -1, -1 };
    public RefreshFeedBack FirstBloodPopup;
    public Image ImgBackgroundFirstBlood;
    public Button BtRedraw;
    public TextMeshProUGUI TextForFirstBlood;
    public RefreshFeedBack YourTurnPopup;

    public GameObject LoadingPage;

    /// <summary>
    /// Seconds spent searching online before the Invoke in RealStart falls back to an AI match;
    /// FirstTurn cancels that Invoke once a match really starts.
    /// </summary>
    public float TimeToWaitBeforeIA = 20;
    /// <summary>
    /// Stays -1 until UpdateSeed runs; it is sent as the matchId in win and loss tracking.
    /// </summary>
    int idGame = -1;


    public AudioClip ClipCoinRotation;
    public AudioClip ClipFirstBlood;
    public AudioClip ClipWhoop;
    public AudioClip ClipPinata;
    public AudioClip ClipTrigger;
    public AudioClip ClipRageActivation;
    public AudioClip ClipTimerUp;
    public AudioClip ClipTimer5;
    public AudioClip ClipFlip;
    public AudioClip ClipYourTurn;
    public AudioClip ClipWin;
    public AudioClip ClipLoose;
    public AudioClip ClipDuringMyTurn;
    public AudioClip ClipDuringYourTurn;


    /// <summary>
    /// Display names drawn at random for the AI opponent when there is no enemy profile;
    /// Random.Range with ints excludes its upper bound, so any entry can be picked.
    /// </summary>
    private string[] iaNames = new string[] {"Maurice",
    "Wax",
    "Konstantin",
    "Smerik",
    "Alexey",
    "Sigmar",
    "Sascha",
    "Milo",
    "Liv",
    "DeathWish",
    "WarHawk",
    "Kladenstien",
    "RuthlessSlayer",
    "NoTolerance",
    "SavageHorseman",
    "InfernalHeir",
    "DexterzProtege",
    "GunnerBomb",
    "Audacity",
    "TheSilentBang",
    "BeoWulf",
    "CapnBloodBear",
    "JackSparrow",
    "DarkLord",
    "LoneWalker",
    "LastSamurai",
    "PetalPrincess",
    "FallenAngel",
    "Hraefn",
    "ImTooPrettyToDie",
    "CatWoman",
    "SniperFemme",
    "Zeldarian",
    "CursedWings",
    "IceQueen",
    "Princess",
    "SongbirdFatale",
    "LadyPhantom",
    "Missy123",
    "Cutie",
    "WarriorPriestess",
    "Hottie",
    "NinjasInPyjamas",
    "AHungryPolarBear",
    "Something",
    "Mistake",
    "Distraction",
    "NoName",
    "SomeTacos",
    "XboxShutDown",
    "Error404",
    "12Nuns",
    "RollingBarrelz",
    "CerealKillah",
    "FreakingOblin",
    "BrainAxe",
    "AlQaholic",
    "SeekNDestroy",
    "Ninetees",
    "PlzJustDie",
    "HoofHearted",
    "BegForMercy",
    "EndlessFacepalms",
    "GridlockAndKey",
    "DistaterMaster",
    "LordBusiness",
    "ElNino",
    "KungFuMonk",
    "SinisterChill",
    "Sweetie",
    "GhostlyPrecense",
    "GirlBear",
    "KoalaGirl",
    "HorsePrincess",
    "Beauty",
    "MissSelfie",
    "SelfieQueen",
    "CuteTroll",
    "MissMeme",
    "MadamKabam",
    "sinned",
    "wapdepie"};

    /// <summary>
    /// Set once by Update when either side's HP reaches 0; Update returns at its first line
    /// afterwards.
    /// </summary>
    public bool GameIsFinished;
    /// <summary>
    /// Starts from VsAI but also becomes true when TurnToIAChallenge gives up on the online search,
    /// whereas VsAI keeps its value; the network branches test this flag.
    /// </summary>
    public bool isAnIA;

    /// <summary>
    /// Indexed by player: StartTurn shows the current player's entry and hides the other.
    /// </summary>
    public GameObject[] GosTurnInfos;

    /// <summary>
    /// Source card of the latest CheckAllCardEffects call, null when the trigger had no source.
    /// </summary>
    public CardTempScript cardThatTriggered;

    private void Awake()
    {
        isAnIA = PlayerDataManager.Instance.VsAI;
        // Time.timeScale is global and survives scene loads, and the tutorial waits treat 0 as
        // paused, so the match starts unpaused or every WaitForSeconds here would stall.
        Time.timeScale = 1;
        //On crée l'instance du Singleton
        Instance = this;
        RandomProvider.Reset();
        // Seeds the random provider locally with a value from 0 to 99.
        RandomProvider.InitSeed(Random.Range(0, 100));

    }

    // Use this for initialization
    void Start()
    {
        // Unsubscribed in OnDestroy, so the static event keeps no reference to a destroyed
        // manager.
        ClientProvider.OnDisconnected += OnDisconnected;

        // Registers this instance's [CommandHandler] methods; OnDestroy unregisters them.
        CommandHandlers.RegisterCommandHandlers(this);
        StartCoroutine(RealStart());
    }

    /// <summary>
    /// Any status other than Connected is treated as the opponent leaving and deals 20 damage to
    /// players[1], which Update then checks against 0 HP.
    /// </summary>
    void OnConnectedPlayersChanged(SessionPlayer session)
    {
        Debug.Log("Adversaire Disconnected");
        //Le joueur adverse s'est déconnecté
        if (session.Status != PlayerStatus.Connected)
        {
            // The session event may be raised off Unity's main thread, and Unity objects may only
            // be touched on it, so the damage is posted there.
            MainThread.Post(() =>
            {
                players[1].TakeDamage(20, null);
            });
        }
    }

    /// <summary>
    /// Losing the server connection closes the client, clears services and returns to the main menu
    /// under a disconnection loading screen.
    /// </summary>
    void OnDisconnected(string value)
    {
        ClientProvider.CloseClient();
        PlayerDataManager.Instance.CleanServices();
        LoadingPanelManager.Instance.ShowLoading("UI/LOADING_DISCONNECTION", false, false, false);
        SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// The message text is the integer mood. SendFace does not set the local face when online, so
    /// the local avatar changes only when a message carrying this client's id arrives here; text
    /// that is not numeric makes int.Parse throw.
    /// </summary>
    void ReceiveEmote(ChatMessageDto chatMessage)
    {
        if (chatMessage.UserInfo.ClientId == ClientProvider.ClientId)
        {
            players[0].AvatarBehaviour.Mood = (AvatarBehaviour.Face_Mood)int.Parse(chatMessage.Message);
        }
        else
        {
            players[1].AvatarBehaviour.Mood = (AvatarBehaviour.Face_Mood)int.Parse(chatMessage.Message);
        }
    }

    /// <summary>
    /// Online the face goes out through chat and comes back via ReceiveEmote; offline it is applied
    /// at once.
    /// </summary>
    public void SendFace(int value)
    {
        if (Online.Instance.GameSessionHandler != null)
        {
            Online.Instance.GameSessionHandler.Chat.Send(value.ToString());
        }
        else
        {
            players[0].AvatarBehaviour.Mood = (AvatarBehaviour.Face_Mood)value;
        }
    }

    public IEnumerator RealStart()
    {
        // Waits 3 s, then polls every frame until the data is populated and loadingData_Step
        // reaches 5.
        yield return new WaitForSeconds(3);

        while (!DataManager.Instance.isPopulateFinished)
        {
            yield return 0;
        }
        while (DataManager.Instance.loadingData_Step < 5)
        {
            yield return 0;
        }

        if (!Online.IsOnline || isAnIA)
        {
            TurnToIAChallenge();
        }
        else
        {
            // The fallback timer keeps running during the join attempts below, so a failed or slow
            // join still ends in an AI match after TimeToWaitBeforeIA seconds.
            Invoke("TurnToIAChallenge", TimeToWaitBeforeIA);

            // A non-empty friend game id joins that game; otherwise matchmaking starts with the
            // current deck. Failures are only logged.
            if (PlayerDataManager.Instance.IDFriendGame != string.Empty)
            {
                Task joinGame = Online.Instance.JoinGame(PlayerDataManager.Instance.IDFriendGame);
                yield return joinGame.AsCouroutine();
                if (joinGame.IsFaulted)
                {
                    Debug.LogError(joinGame.Exception);
                }
            }
            else
            {
                Task join = Online.Instance.StartMatchmaking(PlayerDataManager.Instance.CurrentIdDeck);
                yield return join.AsCouroutine();
                if (join.IsFaulted)
                {
                    Debug.LogError(join.Exception);
                }
            }
        }
    }

    /// <summary>
    /// Reached directly or through the Invoke in RealStart. It cancels any pending matchmaking and
    /// forces isAnIA, so every later network branch is skipped.
    /// </summary>
    private void TurnToIAChallenge()
    {
        Debug.Log("TurnToIA");
        if (Online.IsOnline && !isAnIA)
        {
            Online.Instance.CancelMatchmaking();
        }
        isAnIA = true;
        StartCoroutine(FirstTurn());
    }

    /// <summary>
    /// Not an iterator itself: the lines before the return run as soon as it is called, not on the
    /// coroutine's first step. Closing ReadyForNextMessage holds further network messages until
    /// FirstTurnImpl reopens it after completing tcs.
    /// </summary>
    public IEnumerator FirstTurn(Dto.PlayerDto _enemyProfile = null, TaskCompletionSource<int> tcs = null)
    {
        CancelInvoke("TurnToIAChallenge");
        Debug.Log("FirstTurn");
        enemyProfile = _enemyProfile;
        if (!isAnIA && Online.IsOnline)
        {
            Online.Instance.GameSessionHandler.ReadyForNextMessage = false;
        }
        return FirstTurnImpl(tcs);

    }

    private IEnumerator FirstTurnImpl(TaskCompletionSource<int> tcs)
    {
        if (Online.IsOnline && Online.Instance.GameSessionHandler != null)
        {

            Online.Instance.GameSessionHandler.GameSession.OnConnectedPlayersChanged += OnConnectedPlayersChanged;
            Online.Instance.GameSessionHandler.Chat.OnChatMessage += ReceiveEmote;
        }


        // DoFirstBlood accepts choices only in this phase, and a timeout in this phase picks a
        // card instead of ending a turn.
        currentPhase = e_GamePhase.FIRST_BLOOD;
        yield return new WaitForSeconds(0.1f);

        // The tutorial always lets the local player start; otherwise the seeded random provider
        // picks.
        if (!PlayerDataManager.Instance.IsTutoDone)
        {
            currentPlayer = 0;
        }
        else
        {
            currentPlayer = RandomProvider.Range(0, 2);
        }

        // Each client sees itself as index 0, so only the client whose id compares greater flips
        // the draw. If both clients draw the same value, both agree on who starts: with a draw of
        // 0, the smaller id keeps 0 and goes first, and the greater id flips to 1, marking its
        // opponent as first.
        if (!isAnIA && Online.IsOnline && Online.Instance.GameSessionHandler.LocalPlayerId.CompareTo(enemyProfile.Id) > 0)
        {
            currentPlayer = 1 - currentPlayer;
        }

        firstPlayer = currentPlayer;
        int secondPlayer = 1 - currentPlayer;

        // Without player data both sides use a null deck and the opponent gets a random AI name.
        if (PlayerDataManager.Instance.PlayerData == null)
        {
            players[1].SetPlayer(iaNames[Random.Range(0,iaNames.Length)], -1);
            players[firstPlayer].deck.Init(null);
            players[secondPlayer].deck.Init(null);
        }
        else
        {
            players[0].SetPlayer(PlayerDataManager.Instance.PlayerData.Name, 0);
            if (enemyProfile != null)
            {
                players[1].SetPlayer(enemyProfile.Name, 0);
                // Each side still gets its own deck, and only the order of the two Init calls
                // follows who starts: with firstPlayer = 1, players[1] gets the enemy deck first,
                // then players[0] the local deck.
                Dto.Deck firstPlayerDeck = (firstPlayer != 0) ? enemyProfile.Deck : PlayerDataManager.Instance.PlayerData.Decks[PlayerDataManager.Instance.CurrentIdDeck];
                Dto.Deck secondPlayerDeck = (firstPlayer == 0) ? enemyProfile.Deck : PlayerDataManager.Instance.PlayerData.Decks[PlayerDataManager.Instance.CurrentIdDeck];
                players[firstPlayer].deck.Init(firstPlayerDeck);
                players[secondPlayer].deck.Init(secondPlayerDeck);
            }
            else //IA
            {
                players[1].SetPlayer(iaNames[Random.Range(0,iaNames.Length)], -1);
                if (firstPlayer == 0)
                {
                    players[firstPlayer].deck.Init(PlayerDataManager.Instance.PlayerData.Decks[PlayerDataManager.Instance.CurrentIdDeck]);
                    players[secondPlayer].deck.Init(null);
                }
                else
                {
                    players[firstPlayer].deck.Init(null);
                    players[secondPlayer].deck.Init(PlayerDataManager.Instance.PlayerData.Decks[PlayerDataManager.Instance.CurrentIdDeck]);
                }
            }
        }

        // A VsAI match overrides the name chosen above: "???" during the tutorial, "TrollBot"
        // after.
        if (PlayerDataManager.Instance.VsAI)
            players[1].SetPlayer(PlayerDataManager.Instance.IsTutoDone ? "TrollBot" : "???", -1);

        textPhase.text = firstPlayer != 0 ? "Opponent begins" : "You begin !";

        LoadingPanelManager.Instance.StopLoading(false);
        yield return new WaitForSeconds(2);

        //TUTO INTRO
        if (!PlayerDataManager.Instance.IsTutoDone)
        {
            PlayerDataManager.Instance.TrackMilestone("tutorialStep_001_INTRO");
            TutorialManager.instance.ShowShopKeeperMessage("TUTO/INTRO_1", TutorialManager.e_ShopKeeperState.NORMAL, true);
            // Polls every frame while Time.timeScale is 0, so the next message waits until time
            // resumes; yield return 0 is not slowed by the time scale.
            while (Time.timeScale == 0)
                yield return 0;
            TutorialManager.instance.ShowShopKeeperMessage("TUTO/INTRO_2", TutorialManager.e_ShopKeeperState.NORMAL, true);
            while (Time.timeScale == 0)
                yield return 0;
            TutorialManager.instance.ShowShopKeeperMessage("TUTO/INTRO_3", TutorialManager.e_ShopKeeperState.NORMAL, true);
            while (Time.timeScale == 0)
                yield return 0;
            TutorialManager.instance.ShowShopKeeperMessage("TUTO/INTRO_4", TutorialManager.e_ShopKeeperState.HAPPY, true);
        }

        //START
        if (!isAnIA && Online.IsOnline)
        {
            // Online only, so tcs must be non-null there. It reports the hash of the state after
            // setup, then lets the next network message through.
            tcs.SetResult(ComputeGameHash());
            Online.Instance.GameSessionHandler.ReadyForNextMessage = true;
        }

        yield return new WaitForSeconds(1);
        ImgBackgroundFirstBlood.gameObject.SetActive(true);

        //COIN ROTATION
        Coin.SetActive(true);
        // Turns (20 + firstPlayer) half-turns over 5 s: firstPlayer 0 gives 3600 degrees, ten full
        // spins ending on the starting face, while firstPlayer 1 gives 3780 and ends on the other
        // face.
        Coin.transform.DOLocalRotate(new Vector3(0, (20 + firstPlayer) * 180), 5, RotateMode.FastBeyond360).SetEase(Ease.OutCirc);
        SoundManager.Instance.AudioFx.PlayOneShot(ClipCoinRotation);
        yield return new WaitForSeconds(5);

        //StartBonus
        players[secondPlayer].PlaySoundRP();
        // The player who goes second gets 25 RP.
        players[secondPlayer].AddRP(25);
        yield return new WaitForSeconds(2);

        Coin.SetActive(false);
        textPhase.text = "Choose a card";
        // The redraw button is shown only when the local player goes second.
        BtRedraw.gameObject.SetActive(secondPlayer == 0);
        FirstBlood();
        yield return players[1].DelayedDraw(3);

        //TUTO FIRST BLOOD
        if (!PlayerDataManager.Instance.IsTutoDone)
        {
            PlayerDataManager.Instance.TrackMilestone("tutorialStep_002_FIRST_BLOOD");
            TutorialManager.instance.ShowShopKeeperMessage("TUTO/FIRST_BLOOD_1", TutorialManager.e_ShopKeeperState.NORMAL, true);
            while (Time.timeScale == 0)
                yield return 0;
            TutorialManager.instance.ShowShopKeeperMessage("TUTO/FIRST_BLOOD_2", TutorialManager.e_ShopKeeperState.NORMAL, true);
        }

        // Restarts the timer for the first-blood choice; Update forces hand index 0 if it runs
        // out.
        imgTimer.fillAmount = 0;
        isTimerOn = true;
        textPhase.text = "FirstBlood";

        //PLAYER 1
        while (players[0].firstBloodChoice == -1)
        {
            yield return 0;
        }

        ImgBackgroundFirstBlood.gameObject.SetActive(false);
        // The chosen card always goes to board slot 1, the slot flipped and played below.
        ChooseFirstBlood(players[0].firstBloodChoice, 1);

        //PLAYER 2
        if (isAnIA || !Online.IsOnline)
        {
            yield return new WaitForSeconds(1);
            players[1].firstBloodChoice = 1;
            DoFirstBlood(players[1].firstBloodChoice, 1);
        }

        while (firstBloodChoices[0] == -1 || firstBloodChoices[1] == -1)
        {
            yield return 0;
        }
        imgTimer.fillAmount = 0;
        isTimerOn = false;

        // Stops the looping last-seconds timer clip started in Update.
        if (SoundManager.Instance.AudioFx.isPlaying)
            SoundManager.Instance.AudioFx.Stop();

        yield return new WaitForSeconds(1);

        //Flip and shake cards
        SoundManager.Instance.AudioFx.PlayOneShot(ClipFlip);
        // Both slot-1 cards turn face up over 0.66 s while a two-loop yoyo moves them 5 units
        // toward the camera and back in the same time.
        players[firstPlayer].board.boardPlacements[1].card.transform.DOLocalRotate(Vector3.zero, 0.66f);
        players[firstPlayer].board.boardPlacements[1].card.transform.DOLocalMove(Vector3.forward * -5, 0.33f).SetLoops(2, LoopType.Yoyo);
        players[secondPlayer].board.boardPlacements[1].card.transform.DOLocalRotate(Vector3.zero, 0.66f);
        players[secondPlayer].board.boardPlacements[1].card.transform.DOLocalMove(Vector3.forward * -5, 0.33f).SetLoops(2, LoopType.Yoyo);

        yield return new WaitForSeconds(0.66f);
        players[firstPlayer].board.boardPlacements[1].card.cardView.shadowsR[0].gameObject.SetActive(false);
        players[firstPlayer].board.boardPlacements[1].card.cardView.shadowsR[1].gameObject.SetActive(false);
        players[secondPlayer].board.boardPlacements[1].card.cardView.shadowsR[0].gameObject.SetActive(false);
        players[secondPlayer].board.boardPlacements[1].card.cardView.shadowsR[1].gameObject.SetActive(false);
        yield return new WaitForSeconds(0.5f);

        //VFX
        players[firstPlayer].board.boardPlacements[1].card.OnPlayed();
        if (players[secondPlayer].board.boardPlacements[1].card != null)
            players[secondPlayer].board.boardPlacements[1].card.OnPlayed();
        yield return new WaitForSeconds(2);

        // Resolves combat for the two revealed cards before regular turns begin.
        yield return Attack();
        yield return new WaitForSeconds(1);

        //PHASE SPE FIRST DRAW
        GosTurnInfos[currentPlayer].transform.parent.gameObject.SetActive(true);
        // Update runs the timer on a 10 s length instead of TurnDuration while this phase is set.
        currentPhase = e_GamePhase.FIRST_DRAW;
        players[0].hand.handView.UpdateView();
        StartTurn();

        //TUTO FIRST TURN
        if (!PlayerDataManager.Instance.IsTutoDone)
        {
            PlayerDataManager.Instance.TrackMilestone("tutorialStep_003_FIRST_TURN");
            TutorialManager.instance.ShowShopKeeperMessage("TUTO/FIRST_TURN_1", TutorialManager.e_ShopKeeperState.HAPPY, true);
            while (Time.timeScale == 0)
                yield return 0;
            TutorialManager.instance.ShowShopKeeperMessage("TUTO/FIRST_TURN_2", TutorialManager.e_ShopKeeperState.NORMAL, true);
            while (Time.timeScale == 0)
                yield return 0;
            TutorialManager.instance.ShowShopKeeperMessage("TUTO/FIRST_TURN_3", TutorialManager.e_ShopKeeperState.NORMAL, true);
            while (Time.timeScale == 0)
                yield return 0;
            TutorialManager.instance.ShowShopKeeperMessage("TUTO/FIRST_TURN_4", TutorialManager.e_ShopKeeperState.NORMAL, true);
        }

        yield return new WaitForSeconds(1);
        Draw();
        yield return new WaitForSeconds(1);

        //RESOLVE PHASE
        imgTimer.fillAmount = 0;
        isTimerOn = true;
        // Only the local player may skip, and only when starting.
        buttonSkipTurn.interactable = (firstPlayer == 0);
        if (buttonSkipTurn.interactable)
            TweenClockSkipTurn.DOPlay();
        // Rage is offered only when the local player starts with RP exactly at the maximum; when
        // not, any running pulse is stopped and the scale reset.
        buttonRage.interactable = firstPlayer == 0 && (players[firstPlayer].RP == DataManager.Instance.GlobalDataSets[0].Player_MaxRage);
        if (buttonRage.IsInteractable() && currentPlayer == 0)
        {
            TweenRageButton = buttonRage.transform.DOShakeScale(1, 0.2f, 10, 90, true).SetLoops(-1, LoopType.Restart);
        }
        else
        {
            TweenRageButton.Kill();
            TweenRageButton.Rewind(true);
            buttonRage.transform.localScale = Vector3.one;
        }

        textPhase.text = (firstPlayer != 0) ? "Awaiting opponent" : "Awaiting you !";
        // PLAYCARD is where AutoEnd accepts an end request again.
        currentPhase = e_GamePhase.PLAYCARD;

    }

    /* FIRST BLOOD */
    void FirstBlood()
    {
        SoundManager.Instance.AudioFx.PlayOneShot(ClipFirstBlood);
        FirstBloodPopup.gameObject.SetActive(true);
        players[0].FirstBlood();
        TextForFirstBlood.gameObject.SetActive(true);
    }
    /// <summary>
    /// Tutorial hints shown when the local player's board is full.
    /// </summary>
    IEnumerator SlotFull() // pop up explications slots full
    {
        if (!PlayerDataManager.Instance.IsTutoDone)
        {
            TutorialManager.instance.ShowShopKeeperMessage("TUTO/SLOT_FULL_1", TutorialManager.e_ShopKeeperState.HAPPY, true);
            while (Time.timeScale == 0)
                yield return 0;
            TutorialManager.instance.ShowShopKeeperMessage("TUTO/SLOT_FULL_2", TutorialManager.e_ShopKeeperState.HAPPY, true);
        }
    }

    [CommandHandler]
    void StartTurn()
    {
        GosTurnInfos[currentPlayer].SetActive(true);
        GosTurnInfos[1 - currentPlayer].SetActive(false);

        // When all three local slots already hold a card, the skip button starts shaking and the
        // full-slot hint runs.
        if (currentPlayer == 0 && players[0].board.boardPlacements[0].card != null && players[0].board.boardPlacements[1].card != null && players[0].board.boardPlacements[2].card != null)
        {
            TweenTurnButton = buttonSkipTurn.transform.DOShakeScale(1, 0.2f, 10, 90, true).SetLoops(-1, LoopType.Restart);
            StartCoroutine(SlotFull());
        }
        if (currentPlayer == 0)
        {
            YourTurnPopup.OnEnable();
            SoundManager.Instance.AudioFx.PlayOneShot(ClipYourTurn);
        }

        // Both players' destroyed and discarded lists are reset each turn, before the
        // start-of-turn triggers fire.
        foreach (PlayerTemp player in players)
        {
            player.ResetDestroyedAndDiscaded();
        }

        textPhase.text = "Start Turn";
        Debug.Log("Step 1 - StartTurn");
        currentPhase = e_GamePhase.START_TURN;
        CheckAllCardEffects(e_TriggerType.TRIG_ON_START_TURN);
    }
    /*UPDATE*/
    void Update()
    {
        if (GameIsFinished)
            return;

        // The win is tested first and the loss also needs players[1].HP > 0, so when both reach 0
        // in the same frame the local player wins.
        if (players[1].HP <= 0)
        {
            GameIsFinished = true;
            PlayerDataManager.Instance.SendCustomTracking("matchWon", new Dictionary<string, object>() { { "matchId", idGame.ToString() } });
            // A tutorial win hands off to EndTuto and returns early, because EndTuto does its own
            // shutdown.
            if (PlayerDataManager.Instance.VsAI)
            {
                WinIAUI.SetActive(true);

                if (!PlayerDataManager.Instance.IsTutoDone)
                {
                    StartCoroutine(EndTuto());
                    PlayerPrefs.SetInt("TutoDone", 1);
                    return;
                }
            }
            else
            {
                //On active le bon texte.
                FinalUI[0].SetActive(true);
                // Shows the current FIP; ActuFIP adds 1 to it after 1.5 s.
                TextFIPVictory.text = PlayerDataManager.Instance.PlayerData.Fip.ToString();
                Invoke("ActuFIP", 1.5f);
            }

            // On coupe tout ce qui se passe
            foreach (PlayerTemp player in players)
            {
                // Stops pending coroutines on every player part so no draw or animation keeps
                // changing the board after the result.
                player.StopAllCoroutines();
                player.hand.StopAllCoroutines();
                player.board.StopAllCoroutines();
                player.deck.StopAllCoroutines();
            }
            StopAllCoroutines();

            //On coupe la musique tout en gardant l'update.
            SoundManager.Instance.AudioMusic.Stop();
            //On fait un petit son.
            SoundManager.Instance.AudioFx.PlayOneShot(ClipWin);

            // EndGame receives the winner's id: the local id on a win here, the enemy's id on a
            // loss below. A VsAI match reports neither EndGame nor EndAI.
            if (Online.IsOnline && !isAnIA)
            {
                StartCoroutine(PlayerDataManager.Instance.EndGame(Online.Instance.GameSessionHandler.LocalPlayerId));
            }
            else
            {
                if (!PlayerDataManager.Instance.VsAI)
                    StartCoroutine(PlayerDataManager.Instance.EndAI());
            }
            return;
        }
        else if (players[0].HP <= 0 && players[ 1 ].HP > 0 )
        {

            GameIsFinished = true;

            FinalUI[1].SetActive(true);

            PlayerDataManager.Instance.SendCustomTracking("matchLost", new Dictionary<string, object>() { { "matchId", idGame.ToString() } });

            // On coupe tout ce qui se passe
            foreach (PlayerTemp player in players)
            {
                player.StopAllCoroutines();
                player.hand.StopAllCoroutines();
                player.board.StopAllCoroutines();
                player.deck.StopAllCoroutines();
            }
            StopAllCoroutines();

            //On coupe la musique tout en gardant l'update.
            SoundManager.Instance.AudioMusic.Stop();
            //On fait un petit son.
            SoundManager.Instance.AudioFx.PlayOneShot(ClipLoose);

            if (Online.IsOnline && !isAnIA)
            {
                StartCoroutine(PlayerDataManager.Instance.EndGame(enemyProfile.Id));
            }
            return;
        }

        // Remaining seconds are (1 - fillAmount) × TurnDuration; with TurnDuration 30 and fill 0.9
        // that is 3 s, so the last-seconds clip loops.
        if ((1 - imgTimer.fillAmount) * DataManager.Instance.GlobalDataSets[0].TurnDuration < 5.0f)
        {
            SoundManager.Instance.AudioFx.clip = ClipTimer5;
            if (!SoundManager.Instance.AudioFx.isPlaying)
                SoundManager.Instance.AudioFx.Play();
        }
        if (isTimerOn && PlayerDataManager.Instance.IsTutoDone)
        {
            // Each frame adds deltaTime / duration, so the fill reaches 1 after duration seconds;
            // the tutorial never advances it.
            imgTimer.fillAmount += 1f / (currentPhase!=e_GamePhase.FIRST_DRAW?Root.DesignPatterns.SingletonPattern<DataManager>.Instance.GlobalDataSets[0].TurnDuration:10) * Time.deltaTime;

            // Image.fillAmount is clamped to 0–1, so an overshoot lands exactly on 1 and this
            // equality holds.
            if (imgTimer.fillAmount == 1)
            {
                SoundManager.Instance.AudioFx.PlayOneShot(ClipTimerUp);
                // Online, only the player whose turn it is ends the turn on timeout, and the other
                // client follows through the transaction, so the end is never sent twice; there it
                // stops its timer, so the clip plays once. In first blood each side makes its own
                // choice.
                if (!Online.IsOnline || currentPlayer == 0 || isAnIA || currentPhase == e_GamePhase.FIRST_BLOOD)
                {
                    // A first-blood timeout plays hand index 0 for the local player and hides the
                    // prompts; FirstTurnImpl's wait loop picks the choice up.
                    if (currentPhase == e_GamePhase.FIRST_BLOOD)
                    {
                        players[0].firstBloodChoice = 0;
                        imgTimer.fillAmount = 0;
                        TextForFirstBlood.gameObject.SetActive(false);
                        FirstBloodPopup.gameObject.SetActive(false);

                    }
                    else
                    {
                        FinishTurn();
                    }
                }
                else
                {
                    isTimerOn = false;
                }
            }
        }
    }

    /// <summary>
    /// Pauses time and disables this component so Update stops. Coroutines keep running on a
    /// disabled MonoBehaviour, so this sequence continues.
    /// </summary>
    IEnumerator EndTuto()
    {
        Time.timeScale = 0;
        this.enabled = false;

        foreach (PlayerTemp player in players)
        {
            player.StopAllCoroutines();
            player.hand.StopAllCoroutines();
            player.board.StopAllCoroutines();
            player.deck.StopAllCoroutines();
        }

        //On coupe la musique tout en gardant l'update.
        SoundManager.Instance.AudioMusic.Stop();
        //On fait un petit son.
        SoundManager.Instance.AudioFx.PlayOneShot(ClipWin);

        //Message fin du tuto
        PlayerDataManager.Instance.TrackMilestone("tutorialStep_005_OUTRO");
        TutorialManager.instance.ShowShopKeeperMessage("TUTO/MENU_1", TutorialManager.e_ShopKeeperState.HAPPY, true);
        // The waits depend on each message setting timeScale to 0 until dismissed; NAME_1 passes
        // false, so time is resumed by hand for the name input.
        while (Time.timeScale == 0)
            yield return 0;
        TutorialManager.instance.ShowShopKeeperMessage("TUTO/NAME_1", TutorialManager.e_ShopKeeperState.NORMAL, false);
        Time.timeScale = 1;

        TutorialManager.instance.GoInputPseudo.SetActive(true);

        // Waits until the name input object is hidden, then saves the typed name.
        while (TutorialManager.instance.GoInputPseudo.activeSelf)
        {
            yield return 0;
        }

        PlayerDataManager.Instance.TrackMilestone("tutorialStep_006_SETNAME");

        TutorialManager.instance.ShowShopKeeperMessage("TUTO/NAME_2", TutorialManager.e_ShopKeeperState.HAPPY, true);
        while (Time.timeScale == 0)
            yield return 0;
        TutorialManager.instance.ShowShopKeeperMessage("TUTO/BOOSTER_1", TutorialManager.e_ShopKeeperState.NORMAL, true);
        while (Time.timeScale == 0)
            yield return 0;
        TutorialManager.instance.ShowShopKeeperMessage("TUTO/BOOSTER_2", TutorialManager.e_ShopKeeperState.HAPPY, true);
        TutorialManager.instance.GoBooster.SetActive(true);
        while (Time.timeScale == 0)
            yield return 0;
        TutorialManager.instance.ShowShopKeeperMessage("TUTO/BOOSTER_3", TutorialManager.e_ShopKeeperState.HAPPY, true);
        while (Time.timeScale == 0)
            yield return 0;
        TutorialManager.instance.ShowShopKeeperMessage("TUTO/BOOSTER_4", TutorialManager.e_ShopKeeperState.NORMAL, true);
        while (Time.timeScale == 0)
            yield return 0;
        TutorialManager.instance.ShowShopKeeperMessage("TUTO/BOOSTER_5", TutorialManager.e_ShopKeeperState.HAPPY, true);


        yield return StartCoroutine(PlayerDataManager.Instance.SetName(TutorialManager.instance.TxtPseudo.text));
        yield return PlayerDataManager.Instance.AddBooster(0, 1);

        PlayerDataManager.Instance.IsTutoDone = true;

        if (Online.IsOnline && !isAnIA)
        {
            StartCoroutine(PlayerDataManager.Instance.EndGame(Online.Instance.GameSessionHandler.LocalPlayerId));
        }
        else
        {
            if (!PlayerDataManager.Instance.VsAI)
                StartCoroutine(PlayerDataManager.Instance.EndAI());
        }
        //Combat ended
        PlayerDataManager.Instance.TrackMilestone("tutorialStep_007_END");
        // Also stops this coroutine itself, after the last milestone has been sent.
        StopAllCoroutines();
    }

    /// <summary>
    /// Reads the shown value, adds 1 and stores it in both the label and the player data; the check
    /// skips a destroyed label.
    /// </summary>
    void ActuFIP()
    {
        if (TextFIPVictory)
        {
            int value = int.Parse(TextFIPVictory.text) + 1;
            TextFIPVictory.text = string.Empty + value;
            PlayerDataManager.Instance.FIP = value;
        }
    }

    /* Draw Phase */
    [CommandHandler]
    void Draw()
    {
        textPhase.text = "Draw";
        Debug.Log("Step 2 - Draw a card");
        currentPhase = e_GamePhase.DRAW;
        players[currentPlayer].Draw(1);
        players[currentPlayer].nbCardPlayable = DataManager.Instance.GlobalDataSets[0].Player_NbCard_PlayableInATurn;
        if (isAnIA || !Online.IsOnline)
        {
            if (currentPlayer == 1)
                StartCoroutine(IATurn());
        }
    }
    /// <summary>
    /// The AI rages when RP is at least the maximum, with a raw choice from 0 to 5. It plays a
    /// random hand card into a random empty slot only if one exists, then ends its turn.
    /// </summary>
    public IEnumerator IATurn()
    {
        List<int> boardEmpty = new List<int>();
        for (int i = 0; i < 3; i++)
        {
            if (players[1].board.boardPlacements[i].card == null)
            {
                boardEmpty.Add(i);
            }
        }
        if (players[1].RP >= DataManager.Instance.GlobalDataSets[0].Player_MaxRage)
        {
            DoRage(Random.Range(0, 6));
            yield return new WaitForSeconds(2);
        }
        if (boardEmpty.Count > 0)
        {
            PlayCard(Random.Range(0, players[1].hand.cards.Count), boardEmpty[Random.Range(0, boardEmpty.Count)]);
            yield return new WaitForSeconds(2);
        }

        FinishTurn();
    }

    [CommandHandler]
    void DrawSpecific(int _id)
    {
        Debug.Log("Draw a specific card");
        currentPhase = e_GamePhase.DRAW;
        players[currentPlayer].DrawSpecific(_id);
    }

    public void Mulligan()
    {
        if (!isAnIA && Online.IsOnline)
        {
            Online.Instance.TransactionBroker.SubmitTransaction(Online.Instance.GameSessionHandler.LocalPlayerId,"Mulligan", "");
        }
        else
        {
            DoMulligan();
        }
    }

    /// <summary>
    /// Only the second player can mulligan, so 1 - currentPlayer is the player redrawing, and three
    /// discards at index 0 remove its first three hand cards. When that player is local
    /// (currentPlayer 1), the first-blood prompt is shown again and the button hidden; when it is
    /// the remote player, seen here as players[1], three cards are drawn for it.
    /// </summary>
    public void DoMulligan(TaskCompletionSource<int> tcs = null)
    {
        players[1 - currentPlayer].hand.DiscardAt(0);
        players[1 - currentPlayer].hand.DiscardAt(0);
        players[1 - currentPlayer].hand.DiscardAt(0);
        players[1 - currentPlayer].deck.Init(null);
        if (currentPlayer != 0)
        {
            BtRedraw.gameObject.SetActive(false);
            FirstBlood();

        }
        else
        {
            players[1 - currentPlayer].Draw(3);
        }
        if (!isAnIA && Online.IsOnline)
        {
            tcs.SetResult(ComputeGameHash());
            Online.Instance.GameSessionHandler.ReadyForNextMessage = true;
        }
    }

    /// <summary>
    /// Online the payload is "hand,board,playerId", so the receiver can set the player index from
    /// the id.
    /// </summary>
    public void ChooseFirstBlood(int _handIndex, int _boardIndex)
    {
        if (!isAnIA && Online.IsOnline)
        {
            string id = Online.Instance.GameSessionHandler.LocalPlayerId;
            Online.Instance.TransactionBroker.SubmitTransaction(id, "ChooseFirstBlood", string.Join(",", _handIndex, _boardIndex, id));
        }
        else
            DoFirstBlood(_handIndex, _boardIndex);
    }

    /// <summary>
    /// Returns true only when a card was played. Online every path completes tcs, so it must be
    /// non-null there; a hand index of -1 is recorded as a cancel.
    /// </summary>
    public bool DoFirstBlood(int _handIndex, int _boardIndex, string _playerID = "", TaskCompletionSource<int> tcs = null)
    {
        if (currentPhase == e_GamePhase.FIRST_BLOOD)
        {
            FirstBloodPopup.gameObject.SetActive(false);
            TextForFirstBlood.gameObject.SetActive(false);

            int index;
            if (_playerID != string.Empty)
            {
                index = _playerID == Online.Instance.GameSessionHandler.LocalPlayerId ? 0 : 1;
            }
            else
                index = (players[0].firstBloodChoice != -1 && (firstBloodChoices[0] == -1 || firstBloodChoices[1] != -1)) ? 0 : 1;
            firstBloodChoices[index] = _handIndex;
            if (firstBloodChoices[index] == -1)
            {
                //Cancel
                if (!isAnIA && Online.IsOnline)
                {
                    tcs.SetResult(ComputeGameHash());
                    Online.Instance.GameSessionHandler.ReadyForNextMessage = true;
                }
                return false;
            }
            players[index].PlayFirstBlood(_handIndex);



            if (!isAnIA && Online.IsOnline)
            {
                tcs.SetResult(ComputeGameHash());
                Online.Instance.GameSessionHandler.ReadyForNextMessage = true;
            }

            return true;
        }

        else
        {
            if (!isAnIA && Online.IsOnline)
            {
                tcs.SetResult(ComputeGameHash());
                Online.Instance.GameSessionHandler.ReadyForNextMessage = true;
            }
            return false;
        }
    }

    [CommandHandler]
    public void PlayCard(int _handIndex, int _boardIndex)
    {
        if (!isAnIA && Online.IsOnline)
        {
            // The payload is "hand,board"; the player id travels as the transaction's sender.
            Online.Instance.TransactionBroker.SubmitTransaction(Online.Instance.GameSessionHandler.LocalPlayerId, "PlayCard", _handIndex + "," + _boardIndex);

            //Continue asynchronously
        }
        else
        {
            DoPlayCard(_handIndex, _boardIndex);
        }
    }

    /// <summary>
    /// Rage selection is cancelled even when the play fails. The count check short-circuits, so
    /// PlayCard is not called once the allowance from Draw reaches 0.
    /// </summary>
    public bool DoPlayCard(int _handIndex, int _boardIndex)
    {
        buttonRage.interactable = false;
        CommandEffect.instance.StopRage();

        if (players[currentPlayer].nbCardPlayable > 0 && players[currentPlayer].PlayCard(_handIndex, _boardIndex))
        {
            if (players[currentPlayer].nbCardPlayable == 0)
                textPhase.text = ((currentPlayer != 0) ? "Awaiting opponent's end" : "Finish your turn !");
            return true;
        }
        return false;
    }
    public void HasPlayedCard()
    {
        Debug.Log("Step 3 - PlayCard");
        currentPhase = e_GamePhase.PLAYCARD;
    }

    [CommandHandler]
    public IEnumerator Attack()
    {
        textPhase.text = "Attack";
        Debug.Log("Step 4 - Attack");
        currentPhase = e_GamePhase.ATTACK;

        yield return boardManager.AttackAnimStep();
    }

    [CommandHandler]
    public void FinishTurn()
    {
        buttonSkipTurn.interactable = false;
        TweenClockSkipTurn.DOPause();
        if (TweenTurnButton != null && TweenTurnButton.IsPlaying())
        {
            TweenTurnButton.Kill();
            TweenTurnButton.Rewind(true);
        }
        imgTimer.fillAmount = 0;
        isTimerOn = false;

        if (!isAnIA && Online.IsOnline)
        {
            Online.Instance.TransactionBroker.SubmitTransaction(Online.Instance.GameSessionHandler.LocalPlayerId, "FinishTurn", "");

            //Continue asynchronously
        }
        else
            AutoEnd();
    }

    [CommandHandler]
    public void DoFinishTurn()
    {
        isTimerOn = false;
        players[currentPlayer].cardPlaced = null;
        players[currentPlayer].nbCardPlayable = 0;
        CheckAllCardEffects(e_TriggerType.TRIG_ON_END_TURN);

        textPhase.text = "Turn finish";
        Debug.Log("Step 5 - FinishTurn");
        currentPhase = e_GamePhase.END_TURN;
        currentPlayer = (currentPlayer == 0) ? 1 : 0;
    }


    /// <summary>
    /// The UI index is mapped through possibleChoices first; online the mapped value is sent as
    /// text.
    /// </summary>
    public void Rage(int rageChoice)
    {
        if (!isAnIA && Online.IsOnline)
        {
            Online.Instance.TransactionBroker.SubmitTransaction(Online.Instance.GameSessionHandler.LocalPlayerId, "Rage", CommandEffect.instance.possibleChoices[rageChoice].ToString());

            //Continue asynchronously
        }
        else
        {
            DoRage(CommandEffect.instance.possibleChoices[rageChoice]);
        }
    }
    /// <summary>
    /// Spends all of the current player's RP and resets the rage button before applying the effect.
    /// </summary>
    public void DoRage(int rageChoice, TaskCompletionSource<int> tcs =null)
    {
        SoundManager.Instance.AudioFx.PlayOneShot(ClipRageActivation);

        players[currentPlayer].RP = 0;
        buttonRage.interactable = false;
        TweenRageButton.Kill();
        TweenRageButton.Rewind(true);
        buttonRage.transform.localScale = Vector3.one;

        //Effect
        CommandEffect.instance.DoRage(rageChoice);

        if (!isAnIA && Online.IsOnline)
        {
            tcs.SetResult(ComputeGameHash());
            Online.Instance.GameSessionHandler.ReadyForNextMessage = true;
        }
    }

    [CommandHandler]
    public void AutoEnd(TaskCompletionSource<int> tcs = null)
    {
        if (currentPhase == e_GamePhase.FIRST_BLOOD)
        {
            isTimerOn = false;
            players[currentPlayer].cardPlaced = null;
            players[currentPlayer].nbCardPlayable = 0;
            currentPlayer = (currentPlayer == 0) ? 1 : 0;

        }
        else
        {
            imgTimer.fillAmount = 0;
            if (currentPhase == e_GamePhase.DRAW || currentPhase == e_GamePhase.PLAYCARD)
            {
                if (!isAnIA && Online.IsOnline)
                {
                    // Holds network messages until ProceedAutoEnd completes tcs, so no action
                    // lands in the middle of the turn change.
                    Online.Instance.GameSessionHandler.ReadyForNextMessage = false;
                }
                StartCoroutine(ProceedAutoEnd(tcs));
            }
        }
    }
    IEnumerator ProceedAutoEnd(TaskCompletionSource<int> tcs)
    {
        if (SoundManager.Instance.AudioFx.isPlaying)
            SoundManager.Instance.AudioFx.Stop();

        buttonSkipTurn.interactable = false;
        CommandEffect.instance.StopRage();
        buttonRage.interactable = false;
        TweenClockSkipTurn.DOPause();
        TweenRageButton.Kill();
        TweenRageButton.Rewind(true);
        buttonRage.transform.localScale = Vector3.one;
        imgTimer.fillAmount = 0;
        Instance.isTimerOn = false;


        // Order: attack, switch player, start the next turn, draw, then reopen the controls for
        // the new current player.
        yield return Attack();
        yield return new WaitForSeconds(2);

        DoFinishTurn();
        StartTurn();
        yield return new WaitForSeconds(1);
        Draw();
        yield return new WaitForSeconds(1);
        isTimerOn = true;
        buttonSkipTurn.interactable = (currentPlayer == 0);
        if (buttonSkipTurn.interactable)
            TweenClockSkipTurn.DOPlay();
        buttonRage.interactable = currentPlayer == 0 && (players[currentPlayer].RP == DataManager.Instance.GlobalDataSets[0].Player_MaxRage);
        if (buttonRage.IsInteractable() && currentPlayer == 0)
        {
            TweenRageButton = buttonRage.transform.DOScale(1.1f, 0.25f).SetLoops(-1, LoopType.Yoyo);
        }
        else
        {
            TweenRageButton.Kill();
            TweenRageButton.Rewind(true);
            buttonRage.transform.localScale = Vector3.one;
        }

        textPhase.text = ((currentPlayer != 0) ? "Awaiting opponent's action" : "Play a card !");
        currentPhase = e_GamePhase.PLAYCARD;

        if (!isAnIA && Online.IsOnline)
        {
            tcs.SetResult(ComputeGameHash());
            Online.Instance.GameSessionHandler.ReadyForNextMessage = true;
        }
    }

    /// <summary>
    /// Records the source, then asks every card in arrival order to react to the trigger.
    /// </summary>
    public void CheckAllCardEffects(e_TriggerType _trigger, CardTempScript _source = null)
    {
        cardThatTriggered = _source;
        for (int i = 0; i < listCardByArrival.Count; ++i)
        {
            listCardByArrival[i].CheckCardEffect(_trigger, _source);
        }
    }


    /// <summary>
    /// Players are ordered by who started, not by local index, so both clients, which each see
    /// themselves as 0, get the same value. With the starter to play in PLAYCARD it is 105337 +
    /// 4×105229 + h(first)×105071 + h(second); int arithmetic wraps the same on both sides.
    /// </summary>
    public int ComputeGameHash()
    {
        int playerCode = currentPlayer == firstPlayer ? 1 : 0;

        return playerCode * 105337 + // Nombre Magique 2
            (int)currentPhase * 105229 + // Nombre Magique 1
            players[firstPlayer].ComputeHash() * 105071 + // Nombre Magique 7
            players[1 - firstPlayer].ComputeHash();
    }

    /// <summary>
    /// Stores the value as the match id used in tracking and shows it as "Game#" followed by the
    /// number.
    /// </summary>
    public void UpdateSeed(int _seed)
    {
        idGame = _seed;
        if (textSeed != null)
        {
            textSeed.text = "Game#" + _seed;
        }
    }

    /// <summary>
    /// Counts battles and sets showRate every second one: 0 becomes 1 with no change, then 1
    /// becomes 2, which resets to 0 and sets the flag. The count is saved under "nbBattle".
    /// </summary>
    public void ChangeScene(string _sceneName = "MainMenu")
    {
        PlayerDataManager.Instance.nbBattle++;
        if (PlayerDataManager.Instance.nbBattle >= 2)
        {
            PlayerDataManager.Instance.nbBattle = 0;
            PlayerDataManager.Instance.showRate = true;
        }
        ES2.Save(PlayerDataManager.Instance.nbBattle, "nbBattle");
        LoadingPanelManager.Instance.ShowLoading("UI/LOADING_WAITING", true, true, false);
        SceneManager.LoadScene(_sceneName);
    }

    /// <summary>
    /// Undoes the subscriptions from Start and FirstTurnImpl and the command registration.
    /// </summary>
    private void OnDestroy()
    {
        ClientProvider.OnDisconnected -= OnDisconnected;

        if (Online.IsOnline && Online.Instance.GameSessionHandler != null)
        {

            Online.Instance.GameSessionHandler.GameSession.OnConnectedPlayersChanged -= OnConnectedPlayersChanged;
            Online.Instance.GameSessionHandler.Chat.OnChatMessage -= ReceiveEmote;
        }

        CommandHandlers.UnregisterCommandHandlers(this);
    }
}
