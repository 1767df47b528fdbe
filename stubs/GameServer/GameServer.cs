// Stand-in for the game's server (not rebuilt: a plain in-process stand-in). It registers itself under an
// endpoint (Stormancer.ServerStandIns) that the Stormancer client stand-in reaches through
// ClientProvider.ServerEndpoint. It keeps a profile per player (the player's id is the device id kept in
// the save folder), in memory, and in a file once KeepProfilesIn names one, and answers the game's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using Dto;
using Stormancer;
using Stormancer.Plugins;
using Stormancer.Plugins.Friends.Dto;

public partial class GameServer : IServerStandIn
{
    /// <summary>The card data files by the identifier the game's hash check uses.</summary>
    public static readonly Dictionary<string, string> DataFiles = new Dictionary<string, string>
    {
        { "cardList", "Cards.json" },
        { "extensions", "CardExtensions.json" },
        { "rarities", "CardRarities.json" },
        { "types", "CardTypes.json" },
        { "config", "RulesSet.json" },
    };

    private class Card
    {
        public int Id;
        public int Rarity;
    }

    public const int StarterSpam = 200;
    public const int StarterFip = 1000;
    public const int WinAgainstAIReward = 10;
    public const int CardsPerBooster = 4;

    private readonly object sync = new object();
    private readonly Dictionary<long, ClientLink> clients = new Dictionary<long, ClientLink>();
    private readonly Dictionary<long, string> users = new Dictionary<long, string>();
    private readonly Dictionary<string, PlayerProfile> profiles = new Dictionary<string, PlayerProfile>();
    private readonly Dictionary<string, Game> games = new Dictionary<string, Game>();
    private readonly List<Card> cards = new List<Card>();
    private readonly List<int> starterCards = new List<int>();
    private readonly Dictionary<int, int[]> craftCosts = new Dictionary<int, int[]>();
    private readonly Random random = new Random();
    private int lastGameId;
    private HttpListener listener;

    /// <summary>The computer-made friends every player has.</summary>
    private readonly List<Friend> computerFriends = new List<Friend>
    {
        new Friend { UserId = "bot-doge", Name = "Doge", Country = "us", Fip = 1250, Status = FriendStatus.Online },
        new Friend { UserId = "bot-pepe", Name = "Pepe", Country = "fr", Fip = 1100, Status = FriendStatus.Away },
        new Friend { UserId = "bot-grumpy", Name = "Grumpy", Country = "de", Fip = 900, Status = FriendStatus.Disconnected },
    };

    /// <summary>Where the data files are served (ServeFilesOverHttp) and said to be (ValidateHash's Url): the game's data URL setting.</summary>
    public string HttpBaseUrl => Root.Settings.DataLoader.BaseUrl;

    /// <summary>The server's clock (tests may move it).</summary>
    public Func<DateTime> Clock = () => DateTime.UtcNow;

    /// <summary>Test-only switch: a call to a route named here fails, as a refused call would (e.g. "profile.addspam").</summary>
    public readonly HashSet<string> Refused = new HashSet<string>();

    /// <summary>Where the card data files are read, at each hash check and download (tests may point it at a copy).</summary>
    public string DataFolder { get; set; }

    private GameServer(string dataFolder)
    {
        DataFolder = dataFolder;
        LoadCardData();
    }

    /// <summary>Starts a server reading the card data in dataFolder (default: Data/ beside the program).</summary>
    public static GameServer Start(string endpoint = "127.0.0.1:8080", string dataFolder = null)
    {
        var server = new GameServer(dataFolder ?? Path.Combine(AppContext.BaseDirectory, "Data"));
        ServerStandIns.Register(endpoint, server);
        return server;
    }

    /// <summary>
    /// Serves the data files over HTTP at HttpBaseUrl (GET {HttpBaseUrl}{file name}); the
    /// game downloads them from the Url of a failed hash check. Does nothing when already serving.
    /// </summary>
    public void ServeFilesOverHttp()
    {
        if (listener != null) return;
        var http = listener = new HttpListener();
        http.Prefixes.Add(HttpBaseUrl);
        http.Start();
        Task.Run(async () =>
        {
            while (http.IsListening)
            {
                HttpListenerContext context;
                try { context = await http.GetContextAsync(); }
                catch (Exception) { return; }
                string name = Path.GetFileName(context.Request.Url.AbsolutePath);
                string file = Path.Combine(DataFolder, name);
                bool known = DataFiles.ContainsValue(name) && File.Exists(file);
                context.Response.StatusCode = known ? 200 : 404;
                if (known)
                {
                    byte[] body = File.ReadAllBytes(file);
                    context.Response.ContentType = "application/json";
                    await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
                }
                context.Response.Close();
            }
        });
    }

    /// <summary>The stored profile of a player (null if none); for tests and the example.</summary>
    public PlayerProfile GetProfile(string userId)
    {
        lock (sync) return profiles.TryGetValue(userId, out PlayerProfile profile) ? profile : null;
    }

    public void OnConnected(ClientLink client)
    {
        lock (sync) clients[client.ClientId] = client;
    }

    public void OnDisconnected(long clientId)
    {
        lock (sync)
        {
            DropClient(clientId);
            clients.Remove(clientId);
            users.Remove(clientId);
        }
    }

    /// <summary>Setting: keeps the profiles in this file from now on (read now if it exists), so they outlive the program.</summary>
    public void KeepProfilesIn(string file)
    {
        lock (sync)
        {
            profilesFile = file;
            if (File.Exists(file))
            {
                foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, PlayerProfile>>(File.ReadAllText(file))) profiles[pair.Key] = pair.Value;
            }
        }
    }

    private string profilesFile;

    public Task<object> Rpc(long clientId, string sceneId, string route, object[] args)
    {
        try
        {
            lock (sync)
            {
                if (Refused.Contains(route)) throw new InvalidOperationException("Refused: " + route);
                object result = Handle(clientId, sceneId, route, args);
                if (profilesFile != null) File.WriteAllText(profilesFile, JsonSerializer.Serialize(profiles));
                return result as Task<object> ?? Task.FromResult(Wire.Copy(result));
            }
        }
        catch (Exception e)
        {
            return Task.FromException<object>(e);
        }
    }

    private object Handle(long clientId, string sceneId, string route, object[] args)
    {
        if (route == "authentication.login")
        {
            string userId = (string)args[0];
            users[clientId] = userId;
            return userId;
        }
        if (route == "clock.time")
        {
            return Clock();
        }
        if (!users.TryGetValue(clientId, out string user))
        {
            throw new InvalidOperationException("Not authenticated");
        }
        if (route == "profile.get")
        {
            return GetOrCreate(user, (bool)args[0], (bool)args[1]);
        }

        PlayerProfile p;
        switch (route)
        {
            case "profile.setcountry": Profile(user).Country = (string)args[0]; return null;
            case "profile.setname": Profile(user).Name = (string)args[0]; return null;
            case "profile.addspam": Profile(user).Spam += (long)args[0]; return null;
            case "profile.setspins": Profile(user).TrollWheelAvailable = (int)args[0]; return null;
            case "profile.addboosters":
                p = Profile(user);
                p.Boosters[(int)args[0]] = p.Boosters.GetValueOrDefault((int)args[0]) + (int)args[1];
                return null;
            case "profile.craft": return Craft(Profile(user), (int)args[0], (bool)args[1]);
            case "profile.openbooster": return OpenBooster(Profile(user), (int)args[0]);
            case "profile.winai":
                p = Profile(user);
                p.Spam += WinAgainstAIReward;
                return p.Spam;
            case "profile.validatehash": return ValidateHash((string)args[0], (string)args[1]);
            case "profile.savedeck":
                p = Profile(user);
                int index = (int)args[0];
                while (p.Decks.Count <= index) p.Decks.Add(new Deck { Name = "---" });
                p.Decks[index] = (Deck)args[1];
                return null;
            case "friends.list": return computerFriends;
            case "leaderboard.query": return QueryLeaderboard((LeaderboardQuery)args[0]);
            case "invitation.invite": return Invite(user, (string)args[0]);
        }
        if (HandleOnline(clientId, user, sceneId, route, args, out object answer)) return answer;
        throw new NotSupportedException("The server stand-in does not answer " + route);
    }

    private PlayerProfile Profile(string user)
    {
        if (!profiles.TryGetValue(user, out PlayerProfile profile))
        {
            throw new InvalidOperationException("No profile for " + user);
        }
        return profile;
    }

    private PlayerProfile GetOrCreate(string user, bool createIfMissing, bool withRank)
    {
        if (!profiles.ContainsKey(user) && createIfMissing)
        {
            profiles[user] = NewProfile(user);
        }
        PlayerProfile profile = Profile(user);
        if (withRank)
        {
            profile.Rank = Leaderboard().FindIndex(r => r.Id == user) + 1;
        }
        return profile;
    }

    /// <summary>
    /// A new player: every card in the collection (none owned: the collection browser and crafting read an entry
    /// for each card), 2 copies of each starter card there and in deck 0, four deck slots (the game shows and
    /// saves four, and takes the server's list as it is after each refresh), Spam, a booster, a spin.
    /// </summary>
    private PlayerProfile NewProfile(string user)
    {
        var profile = new PlayerProfile
        {
            Id = user,
            PlayerId = user,
            GamerTag = user,
            Name = "Player",
            Spam = StarterSpam,
            Decks = new List<Deck>(),
            UnlockedDeckSlots = 2,
            TrollWheelAvailable = 1,
            LastTrollWheelDate = Clock(),
            Fip = StarterFip,
        };
        var starter = new Deck { Name = "Starter Deck", Avatar = 1, CardBack = 1 };
        foreach (Card card in cards) profile.Collection[card.Id] = new CardQuantity();
        foreach (int id in starterCards)
        {
            starter.Cards[id] = new CardQuantity { Count = 2 };
            profile.Collection[id] = new CardQuantity { Count = 2 };
        }
        profile.Decks.Add(starter);
        while (profile.Decks.Count < 4) profile.Decks.Add(new Deck { Name = "---" });
        profile.Boosters[0] = 1;
        return profile;
    }

    private bool Craft(PlayerProfile p, int cardId, bool gold)
    {
        Card card = cards.Find(c => c.Id == cardId);
        if (card == null || !craftCosts.TryGetValue(card.Rarity, out int[] cost) || p.Spam < cost[gold ? 1 : 0])
        {
            return false;
        }
        p.Spam -= cost[gold ? 1 : 0];
        if (!p.Collection.TryGetValue(cardId, out CardQuantity quantity))
        {
            p.Collection[cardId] = quantity = new CardQuantity();
        }
        if (gold) quantity.GoldCount++;
        else quantity.Count++;
        return true;
    }

    /// <summary>
    /// Takes one booster of the kind and draws cards (commons most often). A card already owned twice
    /// becomes a brown copy; owned twice in brown too, it is sold for a quarter of its craft cost.
    /// </summary>
    private List<BoosterSlotResult> OpenBooster(PlayerProfile p, int kind)
    {
        if (p.Boosters.GetValueOrDefault(kind) <= 0)
        {
            throw new InvalidOperationException("No booster of kind " + kind);
        }
        p.Boosters[kind]--;
        var results = new List<BoosterSlotResult>();
        for (int i = 0; i < CardsPerBooster && cards.Count > 0; i++)
        {
            int roll = random.Next(100);
            int rarity = roll < 60 ? 1 : roll < 85 ? 2 : roll < 97 ? 3 : 4;
            List<Card> pool = cards.Where(c => c.Rarity == rarity).ToList();
            Card card = pool.Count > 0 ? pool[random.Next(pool.Count)] : cards[random.Next(cards.Count)];
            var result = new BoosterSlotResult { CardDrawn = card.Id };
            if (!p.Collection.TryGetValue(card.Id, out CardQuantity quantity))
            {
                p.Collection[card.Id] = quantity = new CardQuantity();
            }
            if (quantity.Count < 2)
            {
                quantity.Count++;
            }
            else if (quantity.GoldCount < 2)
            {
                quantity.GoldCount++;
                result.UpToBrown = true;
            }
            else
            {
                result.Sold = true;
                result.SellingPrice = craftCosts.TryGetValue(card.Rarity, out int[] cost) ? cost[0] / 4 : 0;
                p.Spam += result.SellingPrice;
            }
            results.Add(result);
        }
        return results;
    }

    private SingleHashValidationResult ValidateHash(string identifier, string md5)
    {
        if (!DataFiles.TryGetValue(identifier ?? "", out string file))
        {
            return new SingleHashValidationResult { Success = false, Url = null };
        }
        using (MD5 hasher = MD5.Create())
        using (FileStream stream = File.OpenRead(Path.Combine(DataFolder, file)))
        {
            string own = Convert.ToBase64String(hasher.ComputeHash(stream));
            return new SingleHashValidationResult { Success = own == md5, Url = HttpBaseUrl + file };
        }
    }

    /// <summary>The "FIP" leaderboard: every player and computer friend, best score first.</summary>
    private List<ScoreRecord> Leaderboard()
    {
        return profiles.Values.Select(p => new ScoreRecord { Id = p.PlayerId, Score = p.Fip ?? 0 })
            .Concat(computerFriends.Select(f => new ScoreRecord { Id = f.UserId, Score = f.Fip }))
            .OrderByDescending(r => r.Score).ThenBy(r => r.Id, StringComparer.Ordinal).ToList();
    }

    private LeaderboardResult QueryLeaderboard(LeaderboardQuery query)
    {
        var result = new LeaderboardResult();
        if (query.Name != "FIP")
        {
            return result;
        }
        List<ScoreRecord> board = Leaderboard();
        int start = query.StartId == null ? 0 : Math.Max(0, board.FindIndex(r => r.Id == query.StartId));
        for (int i = start; i < board.Count && i < start + Math.Max(1, query.Count); i++)
        {
            result.Results.Add(new LeaderboardRanking { Document = board[i] });
        }
        return result;
    }

    /// <summary>An invitation to a known player or computer friend (who plays it as the computer opponent) makes a game for both; its id is the answer.</summary>
    private string Invite(string user, string friendId)
    {
        if (!profiles.ContainsKey(friendId) && !computerFriends.Any(f => f.UserId == friendId))
        {
            throw new InvalidOperationException("Unknown player " + friendId);
        }
        Game game = computerFriends.Any(f => f.UserId == friendId) ? NewGame(user, 0, ComputerOpponent(friendId)) : NewGame(user, 0, null, friendId);
        return game.Id;
    }

    /// <summary>Reads the cards (id, rarity; the starter deck: 10 cards, test-deck cards first, by rarity) and the craft costs.</summary>
    private void LoadCardData()
    {
        using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(DataFolder, DataFiles["cardList"]))))
        {
            var starterPool = new List<(Card card, bool starter)>();
            foreach (JsonElement c in doc.RootElement.EnumerateArray())
            {
                var card = new Card { Id = c.GetProperty("card_id").GetInt32(), Rarity = c.GetProperty("card_rarity").GetInt32() };
                cards.Add(card);
                bool promo = c.TryGetProperty("is_promo_card", out JsonElement pr) && pr.ValueKind == JsonValueKind.True;
                bool starter = c.TryGetProperty("is_in_test_deck", out JsonElement td) && td.ValueKind == JsonValueKind.True;
                if (!promo) starterPool.Add((card, starter));
            }
            starterCards.AddRange(starterPool.OrderByDescending(s => s.starter).ThenBy(s => s.card.Rarity).ThenBy(s => s.card.Id)
                .Take(10).Select(s => s.card.Id));
        }
        using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(DataFolder, DataFiles["rarities"]))))
        {
            foreach (JsonElement r in doc.RootElement.EnumerateArray())
            {
                craftCosts[r.GetProperty("card_rarity_id").GetInt32()] =
                    new[] { r.GetProperty("craft_cost").GetInt32(), r.GetProperty("craft_cost_brown").GetInt32() };
            }
        }
    }
}
