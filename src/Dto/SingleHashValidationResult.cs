/*
 * Reports the Success flag and a single Url of one hash check, for MessagePack.
 */
using MsgPack.Serialization;

namespace Dto
{
    public class SingleHashValidationResult
    {
        [MessagePackMember(0)]
        public bool Success { get; set; }
        [MessagePackMember(1)]
        public string Url { get; set; }
    }
}
