/*
 * Holds a player's stored profile for MessagePack transfer: identity, Spam balance, card
 * collection, decks, booster counts, wheel state, country and ranking.
 */
using MsgPack.Serialization;
using System;
using System.Collections.Generic;

namespace Dto
{
    public class PlayerProfile
    {
        /// <summary>
        /// Collection and Boosters start empty, while Decks stays null until it is assigned or
        /// deserialized.
        /// </summary>
        public PlayerProfile()
        {
            Collection = new Dictionary<int, CardQuantity>();
            Boosters = new Dictionary<int, int>();
        }
        [MessagePackMember(0)]
        public string Id { get; set; }
        [MessagePackMember(1)]
        public string PlayerId { get; set; }
        [MessagePackMember(2)]
        public string Name { get; set; }
        [MessagePackMember(3)]
        public long Spam { get; set; }
        /// <summary>
        /// Keyed by card id; SetCraftCost reads Count from it to stop crafting at two copies.
        /// </summary>
        [MessagePackMember(4)]
        public Dictionary<int, CardQuantity> Collection { get; set; }
        [MessagePackMember(5)]
        public List<Deck> Decks { get; set; }
        [MessagePackMember(6)]
        public int UnlockedDeckSlots { get; set; }
        [MessagePackMember(7)]
        public Dictionary<int, int> Boosters { get; set; }
        [MessagePackMember(8)]
        public DateTime LastTrollWheelDate { get; set; }
        [MessagePackMember(9)]
        public int TrollWheelAvailable { get; set; }
        [MessagePackMember(10)]
        public string Country { get; set; }
        /// <summary>
        /// Fip and Rank are nullable, so a missing value is kept apart from zero.
        /// </summary>
        [MessagePackMember(11)]
        public int? Fip { get; set; }
        [MessagePackMember(12)]
        public long? Rank { get; set; }
        [MessagePackMember(13)]
        public string GamerTag { get; set; }
    }
}
