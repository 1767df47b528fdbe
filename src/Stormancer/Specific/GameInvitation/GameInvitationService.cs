using System;
using System.Threading.Tasks;

namespace Stormancer.Specific.GameInvitation
{
    /// <summary>
    /// The game's invitation service on the "services" scene: inviting a friend gives the id of the game
    /// to join (Online.JoinGame); an invitation from someone else arrives through OnInvitationReceived.
    /// </summary>
    public class GameInvitationService
    {
        private readonly Scene scene;

        public GameInvitationService(Scene scene)
        {
            this.scene = scene;
            scene.AddRoute("invitation.received", arg =>
            {
                string[] invitation = (string[])arg;
                var handler = OnInvitationReceived;
                if (handler != null) handler(invitation[0], invitation[1]);
            });
        }

        /// <summary>(inviter's user id, game id)</summary>
        public event Action<string, string> OnInvitationReceived;

        /// <summary>Invites a friend; the answer is the game id once the friend accepted.</summary>
        public Task<string> Invite(string userId)
        {
            return scene.Rpc<string>("invitation.invite", userId);
        }

        /// <summary>Accepts an invitation; the answer is the game id to join.</summary>
        public Task<string> Accept(string gameId)
        {
            return scene.Rpc<string>("invitation.accept", gameId);
        }
    }
}
