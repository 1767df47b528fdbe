/*
 * Holds the regular Count and the GoldCount of copies for one card, as MessagePack fields.
 */
using MsgPack.Serialization;

namespace Dto
{
    public class CardQuantity
    {
        [MessagePackMember(0)]
        public int Count { get; set; }
        [MessagePackMember(1)]
        public int GoldCount { get; set; }

    }
}
