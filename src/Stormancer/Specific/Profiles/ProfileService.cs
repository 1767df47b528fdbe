using System.Collections.Generic;
using System.Threading.Tasks;
using Dto;

namespace Stormancer.Specific.Profiles
{
    /// <summary>
    /// The game's profile service on the "services" scene: each member is one call to the game's server,
    /// which keeps the player's profile (collection, decks, Spam, boosters, spins) and answers with it.
    /// </summary>
    public class ProfileService
    {
        private readonly Scene scene;

        public ProfileService(Scene scene)
        {
            this.scene = scene;
        }

        /// <summary>
        /// The player's profile. createIfMissing makes a new player's profile (starter collection and deck);
        /// withRank has the server work out the player's rank again.
        /// </summary>
        public Task<PlayerProfile> Get(bool createIfMissing = false, bool withRank = false)
        {
            return scene.Rpc<PlayerProfile>("profile.get", createIfMissing, withRank);
        }

        public Task SetCountry(string countryCode)
        {
            return scene.Rpc("profile.setcountry", countryCode);
        }

        public Task SetName(string name)
        {
            return scene.Rpc("profile.setname", name);
        }

        /// <summary>Adds (or removes, when negative) Spam.</summary>
        public Task AddSpam(long spam)
        {
            return scene.Rpc("profile.addspam", spam);
        }

        /// <summary>Sets the number of wheel spins available.</summary>
        public Task SetSpins(int spins)
        {
            return scene.Rpc("profile.setspins", spins);
        }

        public Task AddBoosters(int boosterKind, int quantity)
        {
            return scene.Rpc("profile.addboosters", boosterKind, quantity);
        }

        /// <summary>Crafts one copy (gold: a brown one) for its rarity's cost; false when refused.</summary>
        public Task<bool> Craft(int cardId, bool gold)
        {
            return scene.Rpc<bool>("profile.craft", cardId, gold);
        }

        /// <summary>Opens one booster of that kind: one result per card drawn.</summary>
        public Task<List<BoosterSlotResult>> OpenBooster(int boosterKind)
        {
            return scene.Rpc<List<BoosterSlotResult>>("profile.openbooster", boosterKind);
        }

        /// <summary>Rewards a win against the computer; answers the player's Spam after the reward.</summary>
        public Task<long> RegisterWinAgainstAI()
        {
            return scene.Rpc<long>("profile.winai");
        }

        /// <summary>Compares the Base64 MD5 of a cached data file with the server's; Url is where to fetch it.</summary>
        public Task<SingleHashValidationResult> ValidateHash(string identifier, string md5)
        {
            return scene.Rpc<SingleHashValidationResult>("profile.validatehash", identifier, md5);
        }

        /// <summary>Saves the deck in its slot (slots are added up to deckIndex as needed).</summary>
        public Task SaveDeck(int deckIndex, Deck deck)
        {
            return scene.Rpc("profile.savedeck", deckIndex, deck);
        }
    }
}
