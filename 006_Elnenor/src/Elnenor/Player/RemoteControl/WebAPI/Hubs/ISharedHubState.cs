using Elnenor.Player.Project;
using Elnenor.Player.Services;

namespace Elnenor.Player.RemoteControl.WebAPI.Hubs
{
    /// <summary>
    /// The interface used by the WebAPIAPPController to get SignalR event triggers
    /// in case of events (like Player events).
    /// </summary>
    public interface ISharedHubState
    {
    }
}
