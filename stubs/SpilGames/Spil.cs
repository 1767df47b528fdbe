// Stand-in for the Spil Games SDK (analytics, wallet, player data): a plain object that records
// every event it is sent in Events (one line each, e.g. "milestone tutorialStep_001_INTRO") and
// answers a user id kept in the save folder. Nothing is sent anywhere; the SDK's events are
// never raised.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SpilGames.Unity.Helpers;
using SpilGames.Unity.Utils;

#pragma warning disable CS0067 // the SDK events are declared for the game to subscribe to, never raised
namespace SpilGames.Unity
{
    public class Spil
    {
        static Spil instance;

        public static Spil Instance
        {
            get
            {
                if (instance == null)
                    instance = new Spil();
                return instance;
            }
        }

        public static PlayerDataHelper PlayerData { get; } = new PlayerDataHelper();

        /// <summary>Stand-in only: what the game sent, in order.</summary>
        public readonly List<string> Events = new List<string>();

        public event Action OnPlayerDataAvailable;
        public event Action<SpilErrorMessage> OnPlayerDataError;
        public event Action<string, PlayerDataUpdatedData> OnPlayerDataUpdated;
        public event Action OnSpilGameDataAvailable;
        public event Action<SpilErrorMessage> OnSpilGameDataError;

        /// <summary>A Guid made once per save folder and kept there in "SpilUserId.txt".</summary>
        public string GetSpilUserId()
        {
            string folder = UnityEngine.Application.persistentDataPath;
            string path = Path.Combine(folder, "SpilUserId.txt");
            if (!File.Exists(path))
            {
                Directory.CreateDirectory(folder);
                File.WriteAllText(path, Guid.NewGuid().ToString());
            }
            return File.ReadAllText(path).Trim();
        }

        public void SendCustomEvent(string eventName, Dictionary<string, object> dict)
        {
            string data = dict == null ? "" : string.Join(",", dict.Select(pair => pair.Key + "=" + pair.Value));
            Events.Add("custom " + eventName + " " + data);
        }

        public void TrackEquipEvent(string equippedItem, string equippedTo)
        {
            Events.Add("equip " + equippedItem + " " + equippedTo);
        }

        public void TrackMilestoneAchievedEvent(string name)
        {
            Events.Add("milestone " + name);
        }

        public void TrackWalletInventoryEvent(string reason, string location, List<TrackingCurrency> currencyList, List<TrackingItem> itemsList)
        {
            string currencies = currencyList == null ? "" : string.Join(",", currencyList.Select(c => c.name + ":" + c.delta + "/" + c.currentBalance));
            string items = itemsList == null ? "" : string.Join(",", itemsList.Select(i => i.name + ":" + i.delta + "/" + i.amount));
            Events.Add("wallet " + reason + " | " + location + " | " + currencies + " | " + items);
        }

        public void UpdatePlayerData()
        {
            Events.Add("updatePlayerData");
        }
    }
}

namespace SpilGames.Unity.Helpers
{
    public class PlayerDataHelper
    {
        public WalletHelper Wallet { get; } = new WalletHelper();
    }

    public class PlayerDataUpdatedData
    {
    }

    public class WalletHelper
    {
        /// <summary>
        /// This stub keeps no balance: it only records the call in Spil.Instance.Events, where the
        /// SDK's wallet adds the amount to the player's balance of that currency.
        /// </summary>
        public void Add(int currencyId, int amount, string reason, string location)
        {
            Spil.Instance.Events.Add("walletAdd " + currencyId + " " + amount + " " + reason + " | " + location);
        }
    }
}

namespace SpilGames.Unity.Utils
{
    public class SpilErrorMessage
    {
        public string message;
    }

    public class TrackingCurrency
    {
        public string name;
        public int type;
        public int currentBalance;
        public int delta;
    }

    public class TrackingItem
    {
        public string name;
        public int type;
        public int amount;
        public int delta;
    }
}
