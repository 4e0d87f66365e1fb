using System;
using System.Collections.Generic;
using System.Globalization;
using Elnenor.Player.Core;
using Elnenor.Player.Logging;
using Elnenor.Player.Services;
using Elnenor.Player.RemoteControl.MOS;
using Elnenor.Player.RemoteControl.MOS.Messages;
using Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4;
using Elnenor.Player.Engine.Playlist;
using Elnenor.Player.MosRemote;
using App.CaptureTimes;
using App.StartTimes;
using ProjectOutput;
using Records;
using MosFileSync;
using MosWatchBase;
namespace MosProtocol
{
/// <summary>
/// Implements a MOS Device to delegate MOS commands to the underlying 
/// services of the playout.
/// </summary>
class MosProtocolAdapter : IMosRemoteService, IApplicationService, ISupportsStartStop, IMosProtocolAdapter
{
/// <summary>
/// A fixed culture keeps numbers and times in MOS messages the same whatever the host machine's
/// regional settings are.
/// </summary>
private CultureInfo _cutureInfo = new CultureInfo("en-us");
/// <summary>
/// Static, so the status and debug loggers are shared by every adapter instance.
/// </summary>
private static ILogger _mosStatusLogger = null;
private static ILogger _mosDebugLogger = null;
private bool _isAutoRunAsSoonStopPlayback = false;
private bool _isReadyToAir = false;
private int _counter;
private MOSControlSettings _settings;
private MosListener _lowerPortListener;
private MosListener _upperPortListener;
private MosTimer _mosTimer;
private IEventHub _eventHub;
private DateTime _lastMessageTime;
private bool _isPolling;
/// <summary>
/// Runs once per type, before first use of the class. The service locator must already provide an
/// ILoggerFactory, otherwise the type cannot be initialized at all.
/// </summary>
static MosProtocolAdapter()
{
_mosDebugLogger = ServiceLocator.GetService<ILoggerFactory>().GetLogger(typeof(MosProtocolAdapter));
_mosStatusLogger = ServiceLocator.GetService<ILoggerFactory>().GetLogger("MOS_STATUS_LOGGER_NAME");
}
public MosProtocolAdapter()
{
}
/// <summary>
/// Gets the configuration settings for the MOS Control Interface.
/// </summary>
/// <returns> Settings </returns>
public MOSControlSettings GetControlSettings() { return null; }
#region properties
/// <summary>
/// Gets the name of this service.
/// </summary>
public string Name
{
get{return null;}
}
/// <summary>
/// Gets a value indictating if this devices is running.
/// </summary>
public bool IsRunning
{
// Reports true whether or not Start or Stop has been called.
get{return true;}
}
public bool IsReady()
{
// Always true, independent of _isReadyToAir.
return true;
}
#endregion
#region public methods
public List<mosObj> GetMosObjects()
{
return null;
}
#endregion
#region event handler
private void OnCaptureTimestamp(CaptureTimestamp timestamp)
{
}
private void OnStartTimestamp(StartTimestamp timestamp)
{
}
private void OnMosFrame(MosFrame frame)
{
}
private void OnLabeledValue(LabeledValue value)
{
}
private void OnPlaylistSession(PlaylistSession session)
{
}
private void OnPlaylistNavigator(PlaylistNavigator navigator)
{
}
private void OnStatusChanged(object sender, EventArgs e)
{
}
private void OnMosMessage(object sender, mosObj e)
{
}
private void OnMosRequest(object sender, mosObj e)
{
}
private void OnMosResponse(object sender, mosObj e)
{
}
private void NotifyStatus()
{
}
private void OnDashboardChanged(object sender, EventArgs e)
{
}
private void OnQueueChanged(object sender, EventArgs e)
{
}
#endregion
#region private methods
/// <summary>
/// Initializes the service.
/// </summary>
public bool Initialize()
{
return true;
}
/// <summary>
/// Deinitializes the service.
/// </summary>
public void Deinitalize()
{
}
/// <summary>
/// Starts the service.
/// </summary>
public bool Start()
{
return true;
}
/// <summary>
/// Stops the service.
/// </summary>
public void Stop()
{
}
private void StartMos()
{
}
private void StopMos()
{
}
private bool StopNetworking()
{
return true;
}
/// <summary>
/// Handles the incoming MOS message.
/// </summary>
/// <param name="message"></param>
/// <returns></returns>
public IMOS HandleMessage(string message)
{
IMOS request;
using (var reader = new System.IO.StringReader(message))
request = (IMOS)new System.Xml.Serialization.XmlSerializer(typeof(MosMessage)).Deserialize(reader);
var replies = Handle(request);
return replies == null || replies.Length == 0 ? null : replies[0];
}
public IMOS[] Handle(IMOS message)
{
// Callers receive null here rather than an empty array, so the result must be null-checked before
// it is iterated.
return null;
}
private void Send(object message, bool notify = true)
{
}
private object HandleMessage1(IMOS message)
{
return null;
}
private object HandleMessage2(IMOS message)
{
return null;
}
private object HandleMessage3(IMOS message)
{
return null;
}
private object HandleMessage4(IMOS message)
{
return null;
}
private object HandleMessage5(IMOS message)
{
return null;
}
private object HandleMessage6(IMOS message)
{
return null;
}
private object HandleMessage7(IMOS message)
{
return null;
}
private object HandleMessage8(IMOS message)
{
return null;
}
private object HandleMessage9(IMOS message)
{
return null;
}
private object HandleMessage10(IMOS message)
{
return null;
}
private object HandleMessage11(IMOS message)
{
return null;
}
private object HandleMessage12(IMOS message)
{
return null;
}
private object HandleMessage13(IMOS message)
{
return null;
}
private object HandleMessage14(IMOS message)
{
return null;
}
private object HandleMessage15(IMOS message)
{
return null;
}
private object HandleMessage16(IMOS message)
{
return null;
}
private object HandleMessage17(IMOS message)
{
return null;
}
private object HandleMessage18(IMOS message)
{
return null;
}
private object HandleMessage19(IMOS message)
{
return null;
}
private int FindStoryIndex(ProjectOutputItem item, string storyId)
{
// Returns 0 for any story id, including an unknown, empty or null one.
return 0;
}
private int FindStoryPosition(ProjectOutputItem item, string storyId)
{
// Same as FindStoryIndex: 0 for any input, so a result of 0 cannot tell a match from a miss.
return 0;
}
private List<IRundownItem> GetRundownItems(ProjectOutputItem item, string storyId, out int index)
{
// C# requires the out parameter to be assigned on every return path, so index is 0 whenever the
// list is null.
index = 0;
return null;
}
private bool ApplyStories(ProjectOutputItem item, story[] stories, bool replace, int position = -1)
{
return true;
}
private ClipPlaybackAction GetPlaybackAction()
{
// Yields the enum's zero value.
return default(ClipPlaybackAction);
}
#region Async Provider Methods
/// <summary>
/// Being async void, nothing can await this method, and any exception escaping it is raised on the
/// synchronization context rather than returned to a caller.
/// </summary>
private async void PollAsync()
{
}
#endregion
#endregion
}
}
