/*
 * Holds one wheel outcome: a Kind, compared with the SPAM, BROWN or BOOSTER constants, and an
 * integer Parameter.
 */
using MsgPack.Serialization;

namespace Dto
{
    public class TrollWheelResult
    {
        public const string SPAM = "spam";
        public const string BROWN = "brown";
        public const string BOOSTER = "booster";
        [MessagePackMember(0)]
        public string Kind { get; set; }
        [MessagePackMember(1)]
        public int Parameter { get; set; }
    }
}
