/*
 * Identifies a user by UserId, Name and GamerTag as MessagePack fields 0 to 2.
 */
using MsgPack.Serialization;

namespace Dto
{
    public class UserDto
    {
        [MessagePackMember(0)]
        public string UserId { get; set;}
        [MessagePackMember(1)]
        public string Name { get; set; }
        [MessagePackMember(2)]
        public string GamerTag { get; set; }
    }
}
