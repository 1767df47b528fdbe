using System.Threading.Tasks;

namespace Stormancer.Specific.GameInvitation
{
    /// <summary>
    /// The game's invitation service on the "services" scene: inviting a friend gives the id of the game
    /// to join (Online.JoinGame).
    /// </summary>
    public class GameInvitationService
    {
        private readonly Scene scene;

        public GameInvitationService(Scene scene)
        {
            this.scene = scene;
        }

        /// <summary>Invites a friend; the answer is the game id once the friend accepted.</summary>
        public Task<string> Invite(string userId)
        {
            return scene.Rpc<string>("invitation.invite", userId);
        }
    }
}
