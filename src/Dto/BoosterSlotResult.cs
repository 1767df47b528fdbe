/*
 * Holds one booster slot's result as MessagePack fields 0 to 3: the card drawn, whether it was
 * sold, its selling price and UpToBrown.
 */
using MsgPack.Serialization;

namespace Dto
{
    public class BoosterSlotResult
    {
        [MessagePackMember(0)]
        public int CardDrawn { get; set; }
        [MessagePackMember(1)]
        public bool Sold { get; set; }
        [MessagePackMember(2)]
        public int SellingPrice { get; set; }
        [MessagePackMember(3)]
        public bool UpToBrown { get; set; }
    }
}
