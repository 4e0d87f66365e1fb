using Elnenor.MediaManagement;
using Elnenor.Player.Data.Graphics;
using Elnenor.Player.Data.Modules;
using Elnenor.Player.Data.Rundowns;
using Elnenor.Player.Data.Templates;
using Elnenor.Player.Data.Texts;
using Elnenor.Player.Project;
using Elnenor.Player.Services;
using Elnenor.Player.Services.MediaManagement;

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
