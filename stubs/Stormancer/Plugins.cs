// Stand-in for the Stormancer client plugins the game and Online use: authentication, chat, friends,
// game session, transaction broker, leaderboard and matchmaking. Each service is built on a Scene
// (ClientProvider.GetService) and talks to the server stand-in through Scene.Rpc / Scene.AddRoute.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Stormancer.Plugins.Authentication;
using Stormancer.Plugins.Chat.Models;
using Stormancer.Plugins.GameSessions.Dto;

namespace Stormancer.Plugins.Authentication
{
    public enum GameConnectionState
    {
        Disconnected = 0,
        Authenticating = 1,
        Authenticated = 2,
    }
}

namespace Stormancer.Plugins
{
    /// <summary>Logs the client in with the device's id, kept in the save folder (one player per save folder).</summary>
    public class AuthenticationService
    {
        private readonly Scene scene;
        private GameConnectionState state = GameConnectionState.Disconnected;

        public AuthenticationService(Scene scene)
        {
            this.scene = scene;
        }

        public GameConnectionState ConnectionState
        {
            get { return scene.Connected ? state : GameConnectionState.Disconnected; }
        }

        /// <summary>The player's id given by the server at login.</summary>
        public string UserId { get; private set; }

        public Task Login()
        {
            state = GameConnectionState.Authenticating;
            return scene.Rpc<string>("authentication.login", DeviceId()).ContinueWith(t =>
            {
                if (!t.IsCompletedSuccessfully)
                {
                    state = GameConnectionState.Disconnected;
                }
                UserId = t.GetAwaiter().GetResult();
                state = GameConnectionState.Authenticated;
            }, TaskContinuationOptions.ExecuteSynchronously);
        }

        private static string DeviceId()
        {
            string folder = UnityEngine.Application.persistentDataPath;
            if (string.IsNullOrEmpty(folder))
            {
                return Guid.NewGuid().ToString("N");
            }
            string file = Path.Combine(folder, "device_id.txt");
            if (!File.Exists(file))
            {
                Directory.CreateDirectory(folder);
                File.WriteAllText(file, Guid.NewGuid().ToString("N"));
            }
            return File.ReadAllText(file).Trim();
        }
    }

    public class GameSessionService
    {
        private readonly Scene scene;

        public GameSessionService(Scene scene)
        {
            this.scene = scene;
            scene.AddRoute("gamesession.playerChanged", arg =>
            {
                var handler = OnConnectedPlayersChanged;
                if (handler != null) handler((SessionPlayer)arg);
            });
        }

        public event Action<SessionPlayer> OnConnectedPlayersChanged;

        /// <summary>True once LeaveSession was called.</summary>
        public bool Left { get; private set; }

        /// <summary>Tells the server this player is in the session and ready (the game starts when all are).</summary>
        public Task Connect()
        {
            return scene.Rpc("gamesession.connect");
        }

        public Task<TResult> SendGameResult<TParam, TResult>(TParam gameResult)
        {
            return scene.Rpc<TResult>("gamesession.postresults", gameResult);
        }

        public Task LeaveSession()
        {
            Left = true;
            return scene.Rpc("gamesession.leave");
        }
    }

    /// <summary>Orders both sides' commands: each submitted command comes back to every side as an update.</summary>
    public class TransactionBrokerService
    {
        private readonly Scene scene;

        public TransactionBrokerService(Scene scene)
        {
            this.scene = scene;
            // The answer to an update is the game's hash after applying it (compared between the sides).
            scene.AddRoute("transaction.update", arg =>
            {
                var handler = OnUpdateGame;
                if (handler == null)
                {
                    return Task.FromResult<object>(0);
                }
                return handler((TransactionBroker.UpdateDto)arg).ContinueWith(t => (object)t.GetAwaiter().GetResult(),
                    TaskContinuationOptions.ExecuteSynchronously);
            });
            scene.AddRoute("transaction.desynch", arg =>
            {
                var handler = OnDesynch;
                if (handler != null) handler((string)arg);
            });
        }

        public event Action<string> OnDesynch;
        public event Func<TransactionBroker.UpdateDto, Task<int>> OnUpdateGame;

        public Task SubmitTransaction(string userId, string command, string arguments)
        {
            return scene.Rpc("transaction.submit", userId, command, arguments);
        }
    }

    /// <summary>Finds an opponent; FindMatch ends with the game id to join (canceled by Cancel).</summary>
    public class MatchmakingService
    {
        private readonly Scene scene;

        public MatchmakingService(Scene scene)
        {
            this.scene = scene;
        }

        public Task<string> FindMatch(int deckIndex)
        {
            return scene.Rpc<string>("matchmaking.find", deckIndex);
        }

        public Task Cancel()
        {
            return scene.Rpc("matchmaking.cancel");
        }
    }

    public class LeaderboardService
    {
        private readonly Scene scene;

        public LeaderboardService(Scene scene)
        {
            this.scene = scene;
        }

        public Task<LeaderboardResult> Query(LeaderboardQuery query)
        {
            return scene.Rpc<LeaderboardResult>("leaderboard.query", query);
        }
    }

    /// <summary>Count entries of the leaderboard Name, starting at the entry of StartId (or the top).</summary>
    public class LeaderboardQuery
    {
        public string Name { get; set; }
        public string StartId { get; set; }
        public int Count { get; set; }
    }

    public class LeaderboardResult
    {
        public List<LeaderboardRanking> Results { get; set; } = new List<LeaderboardRanking>();
    }

    public class LeaderboardRanking
    {
        public ScoreRecord Document { get; set; }
    }

    public class ScoreRecord
    {
        public string Id { get; set; }
        public int Score { get; set; }
    }
}

namespace Stormancer.Plugins.TransactionBroker
{
    public class UpdateDto
    {
        public string UserId { get; set; }
        public string Command { get; set; }
        public string Arguments { get; set; }
    }
}

namespace Stormancer.Plugins.GameSession
{
    // Only imported by the game: an empty namespace does not reach other assemblies, so it holds a type.
    internal static class NamespaceMarker
    {
    }
}

namespace Stormancer.Plugins.GameSessions.Dto
{
    public enum PlayerStatus
    {
        NotConnected = 0,
        Connected = 1,
        Disconnected = 2,
    }

    public class SessionPlayer
    {
        public string PlayerId { get; set; }
        public PlayerStatus Status { get; set; }
    }
}

namespace Stormancer.Plugins.Chat
{
    /// <summary>The game session's chat: every message goes to every player of the session (sender too).</summary>
    public class ChatService
    {
        private readonly Scene scene;

        public ChatService(Scene scene)
        {
            this.scene = scene;
            scene.AddRoute("chat.message", arg =>
            {
                var handler = OnChatMessage;
                if (handler != null) handler((ChatMessageDto)arg);
            });
        }

        public event Action<ChatMessageDto> OnChatMessage;

        public Task Send(string message)
        {
            return scene.Rpc("chat.send", message);
        }
    }
}

namespace Stormancer.Plugins.Chat.Models
{
    public class ChatMessageDto
    {
        public string Message { get; set; }
        public ChatUserInfo UserInfo { get; set; }
    }

    public class ChatUserInfo
    {
        public long ClientId { get; set; }
        public string UserId { get; set; }
    }
}

namespace Stormancer.Plugins.Friends
{
    public class FriendsService
    {
        private readonly Scene scene;

        public FriendsService(Scene scene)
        {
            this.scene = scene;
        }

        public Task<List<Dto.Friend>> GetFriends()
        {
            return scene.Rpc<List<Dto.Friend>>("friends.list");
        }
    }
}

namespace Stormancer.Plugins.Friends.Dto
{
    public enum FriendStatus
    {
        Unknown = 0,
        Online = 1,
        Away = 2,
        Disconnected = 3,
    }

    public class Friend
    {
        public string UserId { get; set; }
        public string Name { get; set; }
        public string Country { get; set; }
        public int Fip { get; set; }
        public FriendStatus Status { get; set; }
    }
}
