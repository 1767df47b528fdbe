/*
 * Holds the public part of a profile for MessagePack transfer: Id, Name, GamerTag and Country.
 */
using MsgPack.Serialization;

namespace Dto
{
    public class ProfileSummary
    {
        [MessagePackMember(0)]
        public string Id { get; set; }
        [MessagePackMember(1)]
        public string Name { get; set; }
        [MessagePackMember(2)]
        public string GamerTag { get; set; }
        [MessagePackMember(3)]
        public string Country { get; set; }
    }
}
