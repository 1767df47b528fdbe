/*
 * Reports whether a hash check succeeded, together with a string-to-string Urls map, as
 * MessagePack fields.
 */
using System.Collections.Generic;
using MsgPack.Serialization;

namespace Dto
{
    public class HashValidationResult
    {
        [MessagePackMember(0)]
        public bool Success { get; set; }
        [MessagePackMember(1)]
        public Dictionary<string, string> Urls { get; set; }
    }
}
