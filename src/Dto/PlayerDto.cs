/*
 * Pairs a player's Id and Name with a Deck, serialized by MessagePack.
 */
using MsgPack.Serialization;

namespace Dto
{
    public class PlayerDto
    {
        [MessagePackMember(0)]
        public string Id { get; set; }
        [MessagePackMember(1)]
        public string Name { get; set; }
        [MessagePackMember(2)]
        public Deck Deck { get; set; }
    }
}
