using MsgPack.Serialization;
using System.Collections.Generic;

namespace Dto
{
    /// <summary>
    /// Object use when launching a game session.
    /// </summary>
    public class GameStartArgument
    {
        /// <summary>
        /// Shared seed so that every client replays the same random sequence.
        /// </summary>
        [MessagePackMember(0)]
        public int Seed { get; set; }
        [MessagePackMember(1)]
        public List<PlayerDto> Players { get; set; }
    }
}
