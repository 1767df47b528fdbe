using System.Threading.Tasks;
using UnityEngine;
using Stormancer;
using Stormancer.Plugins;
using Stormancer.Plugins.Authentication;
using Stormancer.Plugins.Chat;
using Stormancer.Specific.GameSession;

/// <summary>
/// The connection to the game's server: logs in, finds or joins a game and keeps the game session's
/// handler. One instance, kept across scene loads.
/// </summary>
public class Online : MonoBehaviour
{
    private GameSessionHandler gameSessionHandler;
    private MatchmakingService matchmaking;

    public static Online Instance { get; private set; }

    /// <summary>True while the player is logged in to the server.</summary>
    public static bool IsOnline
    {
        get
        {
            return Instance != null && Instance.AuthenticationService != null
                && Instance.AuthenticationService.ConnectionState == GameConnectionState.Authenticated;
        }
    }

    /// <summary>Null before the first connection and after Disconnect.</summary>
    public AuthenticationService AuthenticationService { get; private set; }

    /// <summary>The current game session's handler, or null when not in a session (or it was left).</summary>
    public GameSessionHandler GameSessionHandler
    {
        get { return gameSessionHandler != null && !gameSessionHandler.GameSession.Left ? gameSessionHandler : null; }
    }

    public TransactionBrokerService TransactionBroker
    {
        get { return GameSessionHandler != null ? GameSessionHandler.TransactionBroker : null; }
    }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>Connects and logs in; faulted when the server cannot be reached or refuses the login.</summary>
    public async Task Connect()
    {
        AuthenticationService = await ClientProvider.GetService<AuthenticationService>("authenticator");
        await AuthenticationService.Login();
    }

    public void Disconnect()
    {
        gameSessionHandler = null;
        matchmaking = null;
        AuthenticationService = null;
        ClientProvider.CloseClient();
    }

    /// <summary>Asks for an opponent with the deck of that slot, then joins the game found.</summary>
    public async Task StartMatchmaking(int deckIndex)
    {
        gameSessionHandler = null;
        matchmaking = await ClientProvider.GetService<MatchmakingService>("services");
        string gameId = await matchmaking.FindMatch(deckIndex);
        await JoinGame(gameId);
    }

    public void CancelMatchmaking()
    {
        if (matchmaking != null)
        {
            matchmaking.Cancel();
            matchmaking = null;
        }
    }

    /// <summary>Joins the game's scene, builds the session handler, then tells the server it is ready.</summary>
    public async Task JoinGame(string gameId)
    {
        GameSessionService session = await ClientProvider.GetService<GameSessionService>(gameId);
        ChatService chat = await ClientProvider.GetService<ChatService>(gameId);
        TransactionBrokerService broker = await ClientProvider.GetService<TransactionBrokerService>(gameId);
        gameSessionHandler = new GameSessionHandler(session, chat, broker, new UnityLogger(), AuthenticationService.UserId);
        await session.Connect();
    }
}
