/*
 * Carries a player's Rank together with OldFip and NewFip after a game, as MessagePack fields.
 */
using MsgPack.Serialization;

namespace Dto
{
    public class EndGameResult
    {
        [MessagePackMember(0)]
        public long Rank { get; set; }
        [MessagePackMember(1)]
        public int OldFip { get; set; }
        [MessagePackMember(2)]
        public int NewFip { get; set; }
    }
}
