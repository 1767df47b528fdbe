/*
 * Describes a deck for MessagePack transfer: a Name, Cards mapping an int key to its CardQuantity,
 * and the Avatar and CardBack numbers. The constructor starts Cards empty.
 */
using MsgPack.Serialization;
using System.Collections.Generic;

namespace Dto
{
    public class Deck
    {
        public Deck()
        {
            Cards = new Dictionary<int, CardQuantity>();
        }

        [MessagePackMember(0)]
        public string Name { get; set; }
        [MessagePackMember(1)]
        public Dictionary<int, CardQuantity> Cards { get; set; }
        [MessagePackMember(2)]
        public int Avatar { get; set; }
        [MessagePackMember(3)]
        public int CardBack { get; set; }
        /// <summary>
        /// Adds up Count over all entries and leaves out GoldCount; an empty deck gives 0.
        /// </summary>
        public int GetCount()
        {
            int count = 0;
            foreach (var card in Cards)
            {
                count += card.Value.Count;
            }
            return count;
        }
    }
}
