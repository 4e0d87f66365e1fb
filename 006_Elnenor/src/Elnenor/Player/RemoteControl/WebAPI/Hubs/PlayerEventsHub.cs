using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;

namespace Elnenor.Player.RemoteControl.WebAPI.Hubs
{
    /// <summary>
    /// SignalR hub through which the remote clients receive the player events.
    /// </summary>
    [HubAuthorize]
    public class PlayerEventsHub : Hub
    {
        private readonly ISharedHubState _hubState;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="hubState">Shared hub state</param>
        public PlayerEventsHub(ISharedHubState hubState)
        {
            // SignalR creates a hub instance for each call, so fields set here do not persist
            // between calls or connections.
            _hubState = hubState;
        }

        public override Task OnConnected()
        {
            return base.OnConnected();
        }

        public override Task OnReconnected()
        {
            return base.OnReconnected();
        }

        public override Task OnDisconnected(bool stopCalled)
        {
            return base.OnDisconnected(stopCalled);
        }
    }
}
