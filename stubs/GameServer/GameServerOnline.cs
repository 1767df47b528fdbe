// Stand-in for the game's server, its online part (not rebuilt: a plain in-process stand-in): matchmaking
// that pairs a request with a computer opponent of its own, game sessions, the transaction broker (both
// sides' commands ordered and sent back as updates, each answered with the game's hash, the hashes
// compared between the sides), the session's chat relay, game results and invitations' games.
// The computer opponent sends only what lets a match go on: its first-blood choice and its turn ends.
// It does not run the game: it answers each update with the player's own hash, so only the ComputerDesyncs
// switch makes the hashes differ.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dto;
using MsgPack.Serialization;
using Stormancer;
using Stormancer.Plugins;
using Stormancer.Plugins.Chat.Models;
using Stormancer.Plugins.Friends.Dto;
using Stormancer.Plugins.GameSessions.Dto;
using Stormancer.Plugins.TransactionBroker;

public partial class GameServer
{
    private class Game
    {
        public string Id;
        /// <summary>Every player of the game (real players and the computer opponent), by user id.</summary>
        public List<string> Players = new List<string>();
        /// <summary>The real players in the session, by user id: their client.</summary>
        public Dictionary<string, long> Connected = new Dictionary<string, long>();
        /// <summary>The deck slot each real player plays with.</summary>
        public Dictionary<string, int> DeckIndex = new Dictionary<string, int>();
        /// <summary>The computer opponent (null when the game is between real players).</summary>
        public PlayerDto Computer;
        public int ComputerFip;
        public bool Started, Over, ComputerTurn;
        public int Seed, Turns;
        /// <summary>The broker's ordered updates and, per update, each side's hash.</summary>
        public List<UpdateDto> Updates = new List<UpdateDto>();
        public List<Dictionary<string, int>> Hashes = new List<Dictionary<string, int>>();
        public Dictionary<string, EndGameResult> Results;
    }

    /// <summary>
    /// Setting: matchmaking pairs a request with a computer opponent. False: no opponent is ever found,
    /// the request waits until canceled (the game then plays against its own computer).
    /// </summary>
    public bool MatchmakingFindsOpponent = true;

    /// <summary>
    /// Setting: the seconds the computer opponent waits before it ends its turn. Longer than the
    /// first-blood reveal (about 12 s), which a remote client also sits through before it can end its
    /// first turn: an end sent sooner would reach the game outside its play phase.
    /// </summary>
    public float ComputerThinkTime = 15;

    /// <summary>Setting: how the server waits (real time by default; the example hands it the simulated clock).</summary>
    public Func<float, Task> Wait = seconds => Task.Delay(TimeSpan.FromSeconds(seconds));

    /// <summary>Test-only switch: the computer opponent answers updates with a hash one off the player's, as a side out of step would.</summary>
    public bool ComputerDesyncs;

    public const int FipPerGame = 1;

    private static readonly string[] computerNames = { "Gizmo", "Noodle", "Pickles", "Biscuit", "Waffles", "Nugget" };
    private readonly Dictionary<long, TaskCompletionSource<object>> pendingFinds = new Dictionary<long, TaskCompletionSource<object>>();

    /// <summary>The broker's ordered updates of the player's last game (for tests).</summary>
    public List<UpdateDto> GameUpdates(string userId)
    {
        lock (sync) return games.Values.LastOrDefault(g => g.Players.Contains(userId))?.Updates.ToList();
    }

    /// <summary>The computer opponent of the player's current game leaves it, as a dropped client would (for tests).</summary>
    public void DropComputerOpponent(string userId)
    {
        lock (sync)
        {
            Game game = games.Values.LastOrDefault(g => g.Computer != null && g.Connected.ContainsKey(userId));
            if (game == null) return;
            game.Over = true;
            Tell(game, "gamesession.playerChanged", new SessionPlayer { PlayerId = game.Computer.Id, Status = PlayerStatus.Disconnected });
        }
    }

    /// <summary>The game's routes: matchmaking on "services", the others on the game's scene (its id).</summary>
    private bool HandleOnline(long clientId, string user, string sceneId, string route, object[] args, out object answer)
    {
        answer = null;
        switch (route)
        {
            case "matchmaking.find":
                if (!MatchmakingFindsOpponent)
                {
                    var find = new TaskCompletionSource<object>();
                    pendingFinds[clientId] = find;
                    answer = find.Task;
                    return true;
                }
                answer = NewGame(user, (int)args[0], ComputerOpponent(null)).Id;
                return true;
            case "matchmaking.cancel":
                if (pendingFinds.Remove(clientId, out TaskCompletionSource<object> pending)) pending.TrySetCanceled();
                return true;
        }
        if (!games.TryGetValue(sceneId, out Game game) || !game.Players.Contains(user))
        {
            return false;
        }
        switch (route)
        {
            case "gamesession.connect":
                game.Connected[user] = clientId;
                if (!game.Started && game.Players.All(p => game.Connected.ContainsKey(p) || p == game.Computer?.Id))
                {
                    game.Started = true;
                    Broadcast(game, new UpdateDto { UserId = "server", Command = "start", Arguments = StartArgument(game) });
                }
                return true;
            case "transaction.submit":
                Broadcast(game, new UpdateDto { UserId = (string)args[0], Command = (string)args[1], Arguments = (string)args[2] });
                return true;
            case "chat.send":
                Tell(game, "chat.message", new ChatMessageDto { Message = (string)args[0], UserInfo = new ChatUserInfo { ClientId = clientId, UserId = user } });
                return true;
            case "gamesession.postresults":
                answer = PostResults(game, (string)args[0]);
                return true;
            case "gamesession.leave":
                Leave(game, user);
                return true;
        }
        return false;
    }

    /// <summary>A game for the player (with the deck of that slot) and an opponent: a computer one, or the real player opponentId.</summary>
    private Game NewGame(string user, int deckIndex, PlayerDto computer, string opponentId = null)
    {
        var game = new Game { Id = "game-" + (++lastGameId), Computer = computer, Seed = random.Next(1000000) };
        game.Players.Add(user);
        game.Players.Add(computer != null ? computer.Id : opponentId);
        game.DeckIndex[user] = deckIndex;
        game.ComputerFip = computer == null ? 0 : computerFriends.Find(f => f.UserId == computer.Id)?.Fip ?? StarterFip;
        games[game.Id] = game;
        return game;
    }

    /// <summary>A computer opponent: the computer friend of that id, or (null) one of the server's own; it plays the starter deck's cards, as a new player does.</summary>
    private PlayerDto ComputerOpponent(string friendId)
    {
        var deck = new Deck { Name = "Computer Deck", Avatar = random.Next(1, 11), CardBack = 1 };
        foreach (int id in starterCards)
        {
            deck.Cards[id] = new CardQuantity { Count = 2 };
        }
        string name = friendId == null ? computerNames[random.Next(computerNames.Length)] : computerFriends.Find(f => f.UserId == friendId).Name;
        return new PlayerDto { Id = friendId ?? "computer-" + (lastGameId + 1), Name = name, Deck = deck };
    }

    /// <summary>"start": the seed and both players, packed with MessagePack and written in Base64.</summary>
    private string StartArgument(Game game)
    {
        var start = new GameStartArgument { Seed = game.Seed, Players = new List<PlayerDto>() };
        foreach (string id in game.Players)
        {
            if (game.Computer != null && id == game.Computer.Id)
            {
                start.Players.Add(game.Computer);
                continue;
            }
            PlayerProfile p = Profile(id);
            int slot = game.DeckIndex.GetValueOrDefault(id);
            start.Players.Add(new PlayerDto { Id = id, Name = p.Name, Deck = p.Decks[slot < p.Decks.Count ? slot : 0] });
        }
        // Who starts, as every client works it out: the seed's first draw, seen from the side whose id sorts first.
        if (game.Computer != null)
        {
            string player = game.Players.First(p => p != game.Computer.Id);
            int draw = new Random(game.Seed).Next(0, 2);
            game.ComputerTurn = (player.CompareTo(game.Computer.Id) > 0 ? 1 - draw : draw) == 1;
        }
        return Convert.ToBase64String(MessagePackSerializer.Create<GameStartArgument>().PackSingleObject(start));
    }

    /// <summary>Appends the update to the game's order and sends it to every real player; their answers are the hashes (a side that could not apply it is out of step).</summary>
    private void Broadcast(Game game, UpdateDto update)
    {
        int index = game.Updates.Count;
        game.Updates.Add(update);
        game.Hashes.Add(new Dictionary<string, int>());
        foreach (KeyValuePair<string, long> player in game.Connected.ToList())
        {
            if (!clients.TryGetValue(player.Value, out ClientLink link)) continue;
            link.Send("transaction.update", update).ContinueWith(t =>
            {
                lock (sync)
                {
                    if (t.IsCompletedSuccessfully) Answered(game, index, player.Key, Convert.ToInt32(t.Result));
                    else Tell(game, "transaction.desynch", "Update " + index + " (" + update.Command + "): " + player.Key
                        + " could not apply it: " + t.Exception?.GetBaseException().Message);
                }
            }, TaskContinuationOptions.ExecuteSynchronously);
        }
    }

    /// <summary>Once every side answered an update: compares the hashes (a difference is a desync), then the computer moves.</summary>
    private void Answered(Game game, int index, string user, int hash)
    {
        Dictionary<string, int> hashes = game.Hashes[index];
        hashes[user] = hash;
        if (!game.Connected.Keys.All(hashes.ContainsKey)) return;
        if (game.Computer != null)
        {
            hashes[game.Computer.Id] = ComputerDesyncs ? hash + 1 : hash;
        }
        UpdateDto update = game.Updates[index];
        if (hashes.Values.Distinct().Count() > 1)
        {
            Tell(game, "transaction.desynch", "Update " + index + " (" + update.Command + "): the sides' hashes differ: "
                + string.Join(", ", hashes.Select(h => h.Key + "=" + h.Value)));
        }
        if (game.Computer == null || game.Over) return;
        string computer = game.Computer.Id;
        if (update.Command == "ChooseFirstBlood" && update.UserId != computer)
        {
            // Its first-blood card: hand card 1 into slot 1, as the game's own computer plays it.
            Broadcast(game, new UpdateDto { UserId = computer, Command = "ChooseFirstBlood", Arguments = "1,1," + computer });
        }
        else if (update.Command == "ChooseFirstBlood" || update.Command == "FinishTurn")
        {
            if (update.Command == "FinishTurn")
            {
                game.Turns++;
                game.ComputerTurn = !game.ComputerTurn;
            }
            if (game.ComputerTurn) EndComputerTurnLater(game, game.Turns);
        }
    }

    private void EndComputerTurnLater(Game game, int turn)
    {
        Wait(ComputerThinkTime).ContinueWith(_ =>
        {
            lock (sync)
            {
                // The turn is still its own and the game goes on.
                if (!game.Over && game.Connected.Count > 0 && game.Turns == turn)
                {
                    Broadcast(game, new UpdateDto { UserId = game.Computer.Id, Command = "FinishTurn", Arguments = "" });
                }
            }
        }, TaskContinuationOptions.ExecuteSynchronously);
    }

    /// <summary>The winner gains FipPerGame, the loser loses it (the game shows the win as one FIP more); the first result posted counts.</summary>
    private Dictionary<string, EndGameResult> PostResults(Game game, string winnerId)
    {
        if (!game.Players.Contains(winnerId)) return null;
        if (game.Results != null) return game.Results;
        game.Over = true;
        game.Results = new Dictionary<string, EndGameResult>();
        foreach (string id in game.Players)
        {
            int old = id == game.Computer?.Id ? game.ComputerFip : Profile(id).Fip ?? 0;
            int fip = Math.Max(0, old + (id == winnerId ? FipPerGame : -FipPerGame));
            if (id != game.Computer?.Id) Profile(id).Fip = fip;
            Friend friend = computerFriends.Find(f => f.UserId == id);
            if (friend != null) friend.Fip = fip;
            game.Results[id] = new EndGameResult { OldFip = old, NewFip = fip };
        }
        List<ScoreRecord> board = Leaderboard();
        foreach (KeyValuePair<string, EndGameResult> result in game.Results)
        {
            result.Value.Rank = board.FindIndex(r => r.Id == result.Key) + 1;
        }
        return game.Results;
    }

    /// <summary>The player leaves the session: the others are told; a game nobody is left in is over.</summary>
    private void Leave(Game game, string user)
    {
        if (!game.Connected.Remove(user)) return;
        Tell(game, "gamesession.playerChanged", new SessionPlayer { PlayerId = user, Status = PlayerStatus.Disconnected });
        if (game.Connected.Count == 0) game.Over = true;
    }

    /// <summary>A client gone: its pending matchmaking ends and it leaves its sessions.</summary>
    private void DropClient(long clientId)
    {
        if (pendingFinds.Remove(clientId, out TaskCompletionSource<object> pending)) pending.TrySetCanceled();
        foreach (Game game in games.Values.ToList())
        {
            foreach (string user in game.Connected.Where(c => c.Value == clientId).Select(c => c.Key).ToList())
            {
                Leave(game, user);
            }
        }
    }

    /// <summary>Sends a message to every real player in the game's session.</summary>
    private void Tell(Game game, string route, object message)
    {
        foreach (long clientId in game.Connected.Values.ToList())
        {
            if (clients.TryGetValue(clientId, out ClientLink link)) link.Send(route, message);
        }
    }
}
