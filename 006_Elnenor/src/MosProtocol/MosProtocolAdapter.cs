using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using Elnenor.Player;
using Elnenor.Player.Core;
using Elnenor.Player.Logging;
using Elnenor.Player.Services;
using Elnenor.Player.RemoteControl.MOS;
using Elnenor.Player.RemoteControl.MOS.Messages;
using Elnenor.Player.RemoteControl.MOS.Messages.Enums;
using Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4;
using Elnenor.Player.Engine.Playlist;
using Elnenor.Player.MosRemote;
using App.CaptureTimes;
using App.StartTimes;
using Items;
using ProjectOutput;
using Records;
using MosFileSync;
using MosWatchBase;
using Net;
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
/// Messages are handled one at a time, whichever connection they come on.
/// </summary>
private readonly object _handleSync = new object();
private string _ncsId;
private bool _isStarted;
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
public MOSControlSettings GetControlSettings()
{
return MOSControlSettings.Load();
}
#region properties
/// <summary>
/// Gets the name of this service.
/// </summary>
public string Name
{
get{return "MOS";}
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
/// <summary>
/// An item went on air: the NRCS gets its PLAY status.
/// </summary>
private void OnLabeledValue(LabeledValue value)
{
SendItemStatus(value.GetFirstItem(), "PLAY");
}
private void OnPlaylistSession(PlaylistSession session)
{
}
/// <summary>
/// Playout moved on: the item left stopped, the item ahead is ready.
/// </summary>
private void OnPlaylistNavigator(PlaylistNavigator navigator)
{
SendItemStatus(navigator.GetPreviousItem(), "STOP");
SendItemStatus(navigator.GetNextItem(), "READY");
}
/// <summary>
/// The MOS settings were saved: changed ones apply at once, on the new ports.
/// </summary>
private void OnSettingsSaved(MOSControlSettings settings)
{
var saved = MOSControlSettings.Load();
if (_settings != null && saved.IsTheSame(_settings))
{
return;
}
_settings = saved;
if (_isStarted)
{
StopMos();
if (_settings.Enabled)
{
StartMos();
}
}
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
/// Initializes the service: it follows the playout through the event hub.
/// </summary>
public bool Initialize()
{
_eventHub = ServiceLocator.GetService<IEventHub>();
_eventHub.Subscribe<LabeledValue>(OnLabeledValue);
_eventHub.Subscribe<PlaylistNavigator>(OnPlaylistNavigator);
_eventHub.Subscribe<MOSControlSettings>(OnSettingsSaved);
return true;
}
/// <summary>
/// Deinitializes the service.
/// </summary>
public void Deinitalize()
{
if (_eventHub != null)
{
_eventHub.Unsubscribe<LabeledValue>(OnLabeledValue);
_eventHub.Unsubscribe<PlaylistNavigator>(OnPlaylistNavigator);
_eventHub.Unsubscribe<MOSControlSettings>(OnSettingsSaved);
_eventHub = null;
}
}
/// <summary>
/// Starts the service: with MOS enabled in the settings, the NRCS can connect on the lower and
/// upper ports. Returns false when a port cannot be opened.
/// </summary>
public bool Start()
{
if (_eventHub == null)
{
Initialize();
}
_settings = _settings ?? MOSControlSettings.Load();
_isStarted = true;
try
{
if (_settings.Enabled)
{
StartMos();
}
return true;
}
catch (System.Net.Sockets.SocketException ex)
{
_mosDebugLogger.Error("MOS ports " + _settings.LowPort + "/" + _settings.HighPort + " cannot be opened", ex);
StopMos();
return false;
}
}
/// <summary>
/// Stops the service.
/// </summary>
public void Stop()
{
_isStarted = false;
StopMos();
}
private void StartMos()
{
_lowerPortListener = new MosListener(IPAddress.Any, _settings.LowPort, this);
_lowerPortListener.Listen();
_upperPortListener = new MosListener(IPAddress.Any, _settings.HighPort, this);
_upperPortListener.Listen();
_mosStatusLogger.Info("MOS " + _settings.MosId + " listening on ports " + _settings.LowPort + " and " + _settings.HighPort);
}
private void StopMos()
{
StopNetworking();
}
private bool StopNetworking()
{
if (_lowerPortListener != null)
{
_lowerPortListener.Dispose();
_lowerPortListener = null;
}
if (_upperPortListener != null)
{
_upperPortListener.Dispose();
_upperPortListener = null;
}
return true;
}
/// <summary>
/// Reads a message as it came on the wire and handles it; returns the reply, or null.
/// </summary>
public IMOS HandleMessage(string message)
{
var replies = Handle(MosMessage.Parse(message));
return replies.Length == 0 ? null : replies[0];
}
/// <summary>
/// Handles the incoming MOS message.
/// </summary>
/// <param name="message"></param>
/// <returns>The replies to send back, none for a message that needs none.</returns>
public IMOS[] Handle(IMOS message)
{
_lastMessageTime = DateTime.Now;
var settings = _settings ?? (_settings = MOSControlSettings.Load());
if (settings.FilterMsgByMOSId && message.mosID != settings.MosId)
{
_mosDebugLogger.Debug("Message for MOS " + message.mosID + " ignored");
return new IMOS[0];
}
_ncsId = message.ncsID;
object reply;
lock (_handleSync)
{
switch (message.MessageType)
{
case MosMessageType.heartbeat: reply = HandleHeartbeat(message); break;
case MosMessageType.reqMachInfo: reply = HandleReqMachInfo(message); break;
case MosMessageType.roCreate:
case MosMessageType.roReplace: reply = HandleRoCreateOrReplace(message); break;
case MosMessageType.roDelete: reply = HandleRoDelete(message); break;
case MosMessageType.roMetadataReplace: reply = HandleRoMetadataReplace(message); break;
case MosMessageType.roReadyToAir: reply = HandleRoReadyToAir(message); break;
case MosMessageType.roStoryAppend:
case MosMessageType.roStoryInsert: reply = HandleRoStoryAppendOrInsert(message); break;
case MosMessageType.roStoryReplace: reply = HandleRoStoryReplace(message); break;
case MosMessageType.roStoryDelete: reply = HandleRoStoryDelete(message); break;
case MosMessageType.roStoryMove:
case MosMessageType.roStoryMoveMultiple: reply = HandleRoStoryMove(message); break;
case MosMessageType.roStorySwap: reply = HandleRoStorySwap(message); break;
case MosMessageType.roItemInsert:
case MosMessageType.roItemReplace: reply = HandleRoItemInsertOrReplace(message); break;
case MosMessageType.roItemDelete:
case MosMessageType.roItemMoveMultiple: reply = HandleRoItemDeleteOrMove(message); break;
case MosMessageType.roElementAction: reply = HandleRoElementAction(message); break;
default: reply = null; break;
}
}
if (reply == null)
{
return new IMOS[0];
}
return new IMOS[] { new MosMessage { mosID = settings.MosId, ncsID = message.ncsID, messageID = message.messageID, Item = reply } };
}
/// <summary>
/// Sends a message of this device to every connected NRCS: running order messages on the upper
/// port, the others on the lower. It is sent from the thread pool, as a send waits for the
/// NRCS's answer; a failure is logged there.
/// </summary>
private void Send(object message, bool notify = true)
{
var listener = message.GetType().Name.StartsWith("ro") ? _upperPortListener : _lowerPortListener;
if (listener == null)
{
return;
}
var mos = new MosMessage { mosID = _settings.MosId, ncsID = _ncsId, messageID = Interlocked.Increment(ref _counter).ToString(_cutureInfo), Item = message };
if (notify)
{
_mosStatusLogger.Info("TX " + message.GetType().Name);
}
// Sent off the caller's thread, one after another, so the NRCS gets them in the order they were made.
lock (_sendLock)
{
_sending = _sending.ContinueWith(previous =>
{
try
{
listener.SendToAllClients(mos);
}
catch (Exception ex)
{
_mosDebugLogger.Error("Sending " + message.GetType().Name + " failed", ex);
}
}, System.Threading.Tasks.TaskScheduler.Default);
}
}
private readonly object _sendLock = new object();
private System.Threading.Tasks.Task _sending = System.Threading.Tasks.Task.FromResult(0);
private string Now()
{
return DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss", _cutureInfo);
}
private static RunningOrderAck Ack(string roID)
{
return new RunningOrderAck { roID = roID, roStatus = "ACK" };
}
/// <summary>
/// The running orders are the MOS rundowns of the Player's project.
/// </summary>
private static IProjectManager Projects
{
get { return ServiceLocator.GetService<IProjectManager>(); }
}
private static ProjectOutputItem FindRunningOrder(string roID)
{
return Projects.RundownList.FirstOrDefault(rundown => rundown.IsMOSEnabled && rundown.ID == roID);
}
/// <summary>
/// Sends the status of an item of a running order; items of other rundowns have none.
/// </summary>
private void SendItemStatus(IRundownItem item, string status)
{
if (item == null || item.OwnerRundown == null || !item.OwnerRundown.IsMOSEnabled)
{
return;
}
Send(new roElementStat { element = ElementKind.item, roID = item.OwnerRundown.ID, storyID = item.StoryID, itemID = item.ItemID, status = status, time = Now() });
}
/// <summary>
/// heartbeat: answered with a heartbeat.
/// </summary>
private object HandleHeartbeat(IMOS message)
{
return new heartbeat { time = Now() };
}
/// <summary>
/// reqMachInfo: this device, its version and the profiles it supports (0, basic
/// communication, and 2, running orders).
/// </summary>
private object HandleReqMachInfo(IMOS message)
{
var assembly = typeof(MosProtocolAdapter).Assembly;
return new listMachInfo
{
manufacturer = assembly.GetCustomAttribute<AssemblyCompanyAttribute>().Company,
model = assembly.GetCustomAttribute<AssemblyProductAttribute>().Product,
hwRev = "",
swRev = assembly.GetName().Version.ToString(),
DOM = "",
SN = Environment.MachineName,
ID = _settings.MosId,
time = Now(),
mosRev = "2.8.4",
supportedProfiles = new supportedProfiles
{
deviceType = deviceType.MOS,
mosProfile = Enumerable.Range(0, 8).Select(n => new mosProfile { number = n, Value = n == 0 || n == 2 ? "YES" : "NO" }).ToArray()
}
};
}
/// <summary>
/// roCreate and roReplace: the running order becomes a rundown of the project, holding its
/// stories' items, and the playlist the Player plays.
/// </summary>
private object HandleRoCreateOrReplace(IMOS message)
{
var ro = (roCreate)message.Item;
var rundown = FindRunningOrder(ro.roID) ?? new ProjectOutputItem { ID = ro.roID, IsMOSEnabled = true };
rundown.Name = ro.roSlug;
ApplyStories(rundown, ro.story, true);
if (!Projects.RundownList.Contains(rundown))
{
Projects.AddRundown(rundown);
}
Projects.SelectRundown(rundown);
return Ack(ro.roID);
}
/// <summary>
/// roDelete: the rundown leaves the project, emptied; a playlist that played it is emptied too.
/// </summary>
private object HandleRoDelete(IMOS message)
{
var ro = (roDelete)message.Item;
var rundown = FindRunningOrder(ro.roID);
if (rundown != null)
{
rundown.GetSlots().Clear();
if (rundown == Projects.SelectedRundown)
{
Projects.SelectRundown(rundown);
}
Projects.RemoveRundown(rundown);
}
return Ack(ro.roID);
}
/// <summary>
/// roMetadataReplace: the rundown takes the new slug.
/// </summary>
private object HandleRoMetadataReplace(IMOS message)
{
var ro = (roMetadataReplace)message.Item;
return Change(ro.roID, rundown => rundown.Name = ro.roSlug);
}
/// <summary>
/// roReadyToAir: acknowledged, and the running order's new status is sent back.
/// </summary>
private object HandleRoReadyToAir(IMOS message)
{
var ro = (roReadyToAir)message.Item;
_isReadyToAir = ro.roAir == roAir.READY;
Send(new roElementStat { element = ElementKind.ro, roID = ro.roID, status = _isReadyToAir ? "READY" : "NOT READY", time = Now() });
return Ack(ro.roID);
}
/// <summary>
/// roStoryAppend and roStoryInsert: stories go at the end, or before the story named.
/// </summary>
private object HandleRoStoryAppendOrInsert(IMOS message)
{
var append = message.Item as roStoryAppend;
var insert = message.Item as roStoryInsert;
return append != null
? Change(append.roID, rundown => ApplyStories(rundown, append.story, false))
: Change(insert.roID, rundown => ApplyStories(rundown, insert.story, false, FindStoryPosition(rundown, insert.storyID)));
}
/// <summary>
/// roStoryReplace: the stories take the place of the story named.
/// </summary>
private object HandleRoStoryReplace(IMOS message)
{
var ro = (roStoryReplace)message.Item;
return Change(ro.roID, rundown => ReplaceStory(rundown, ro.storyID, ro.story));
}
/// <summary>
/// roStoryDelete: the stories named go.
/// </summary>
private object HandleRoStoryDelete(IMOS message)
{
var ro = (roStoryDelete)message.Item;
return Change(ro.roID, rundown => MoveStories(rundown, ro.storyID, null, false));
}
/// <summary>
/// roStoryMove and roStoryMoveMultiple: the stories named move before the last one named, or
/// to the end when it is empty.
/// </summary>
private object HandleRoStoryMove(IMOS message)
{
var move = message.Item as roStoryMove;
var ids = move != null ? new[] { move.storyID, move.storyID1 } : ((roStoryMoveMultiple)message.Item).storyID;
var roID = move != null ? move.roID : ((roStoryMoveMultiple)message.Item).roID;
return Change(roID, rundown => MoveStories(rundown, ids.Take(ids.Length - 1), ids.Last(), true));
}
/// <summary>
/// roStorySwap: the two stories trade places.
/// </summary>
private object HandleRoStorySwap(IMOS message)
{
var ro = (roStorySwap)message.Item;
return Change(ro.roID, rundown => SwapStories(rundown, ro.storyID, ro.storyID1));
}
/// <summary>
/// roItemInsert and roItemReplace: items go into a story before the item named (at the story's
/// end when it is empty), or take its place.
/// </summary>
private object HandleRoItemInsertOrReplace(IMOS message)
{
var ro = (roItemInsert)message.Item;
var replace = ro is roItemReplace;
return Change(ro.roID, rundown => InsertItems(rundown, ro.storyID, ro.item, ro.itemID, replace));
}
/// <summary>
/// roItemDelete: the items named go. roItemMoveMultiple: they move before the last one named.
/// </summary>
private object HandleRoItemDeleteOrMove(IMOS message)
{
var delete = message.Item as roItemDelete;
var move = message.Item as roItemMoveMultiple;
return delete != null
? Change(delete.roID, rundown => MoveItems(rundown, delete.storyID, delete.itemID, null, false))
: Change(move.roID, rundown => MoveItems(rundown, move.storyID, move.itemID.Take(move.itemID.Length - 1), move.itemID.Last(), true));
}
/// <summary>
/// roElementAction: inserts, replaces, moves, swaps or deletes the source stories or items at
/// the target.
/// </summary>
private object HandleRoElementAction(IMOS message)
{
var ro = (roElementAction)message.Item;
var target = ro.element_target ?? new element_target();
var source = ro.element_source == null || ro.element_source.Items == null ? new object[0] : ro.element_source.Items;
var stories = source.OfType<story>().ToArray();
var items = source.OfType<item>().ToArray();
var ids = source.OfType<string>().ToArray();
var isItems = items.Length > 0 || (ro.element_source != null && ro.element_source.ItemsElementName != null && ro.element_source.ItemsElementName.Contains(ItemsChoiceType2.itemID));
return Change(ro.roID, rundown =>
{
switch (ro.operation)
{
case roElementActionOperation.INSERT:
if (isItems) InsertItems(rundown, target.storyID, items, target.itemID, false);
else ApplyStories(rundown, stories, false, FindStoryPosition(rundown, target.storyID));
break;
case roElementActionOperation.REPLACE:
if (isItems) InsertItems(rundown, target.storyID, items, target.itemID, true);
else ReplaceStory(rundown, target.storyID, stories);
break;
case roElementActionOperation.MOVE:
if (isItems) MoveItems(rundown, target.storyID, ids, target.itemID, true);
else MoveStories(rundown, ids, target.storyID, true);
break;
case roElementActionOperation.DELETE:
if (isItems) MoveItems(rundown, target.storyID, ids, null, false);
else MoveStories(rundown, ids, null, false);
break;
case roElementActionOperation.SWAP:
if (isItems) SwapItems(rundown, target.storyID, ids[0], ids[1]);
else SwapStories(rundown, ids[0], ids[1]);
break;
}
});
}
/// <summary>
/// Applies a change to a known running order, which the playlist shows when it plays the
/// running order; an unknown one is refused.
/// </summary>
private RunningOrderAck Change(string roID, Action<ProjectOutputItem> change)
{
var rundown = FindRunningOrder(roID);
if (rundown == null)
{
return new RunningOrderAck { roID = roID, roStatus = "NACK: unknown running order" };
}
change(rundown);
if (rundown == Projects.SelectedRundown)
{
Projects.SelectRundown(rundown);
}
return Ack(roID);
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
/// <summary>
/// The slot of the story's first item, or -1 when the rundown holds no item of the story.
/// </summary>
private int FindStoryIndex(ProjectOutputItem item, string storyId)
{
var slots = item.GetSlots();
for (int i = 0; i < slots.Count; i++)
{
if (slots[i].StoryID == storyId)
{
return i;
}
}
return -1;
}
/// <summary>
/// Where stories go to stand before the story named: its first slot, or the end of the rundown
/// when the id is empty or unknown.
/// </summary>
private int FindStoryPosition(ProjectOutputItem item, string storyId)
{
var index = string.IsNullOrEmpty(storyId) ? -1 : FindStoryIndex(item, storyId);
return index < 0 ? item.GetSlots().Count : index;
}
/// <summary>
/// The story's items in order; index is the slot of the first, -1 when there is none.
/// </summary>
private List<IRundownItem> GetRundownItems(ProjectOutputItem item, string storyId, out int index)
{
index = FindStoryIndex(item, storyId);
return item.GetSlots().Where(slot => slot.StoryID == storyId).ToList();
}
/// <summary>
/// Puts the stories' items into the rundown at a slot (the end for -1); replace empties the
/// rundown first.
/// </summary>
private bool ApplyStories(ProjectOutputItem item, story[] stories, bool replace, int position = -1)
{
var slots = item.GetSlots();
if (replace)
{
slots.Clear();
}
if (position < 0 || position > slots.Count)
{
position = slots.Count;
}
foreach (var story in stories ?? new story[0])
{
foreach (var mosItem in story.item ?? new item[0])
{
slots.Insert(position++, CreateRundownItem(item, story.storyID, mosItem));
}
}
return true;
}
/// <summary>
/// A clip of the rundown for an item of a story: its source is the item's file path, else its
/// object id; its length the item's edit duration in frames; its media details its file's.
/// </summary>
private IRundownItem CreateRundownItem(ProjectOutputItem rundown, string storyId, item mosItem)
{
long frames;
long.TryParse(mosItem.itemEdDur, NumberStyles.Integer, _cutureInfo, out frames);
var path = mosItem.objPaths != null && mosItem.objPaths.objPath != null && mosItem.objPaths.objPath.File != null ? mosItem.objPaths.objPath.File.href : mosItem.objID;
var clip = new PlaylistClip(path, new TimeCode(frames), mosItem.itemSlug) { StoryID = storyId, ItemID = mosItem.itemID, OwnerRundown = rundown, PlaybackAction = GetPlaybackAction() };
MediaFactories.MediaFactory.ReadMediaDetails(clip);
return clip;
}
private void ReplaceStory(ProjectOutputItem rundown, string storyId, story[] stories)
{
int index;
GetRundownItems(rundown, storyId, out index);
RemoveSlots(rundown, slot => slot.StoryID == storyId);
ApplyStories(rundown, stories, false, index);
}
/// <summary>
/// Takes the stories' items out of the rundown and, with reinsert, puts them back in the order
/// named before the story named by beforeStoryId.
/// </summary>
private void MoveStories(ProjectOutputItem rundown, IEnumerable<string> storyIds, string beforeStoryId, bool reinsert)
{
var moved = storyIds.SelectMany(id => RemoveSlots(rundown, slot => slot.StoryID == id)).ToList();
if (reinsert)
{
InsertSlots(rundown, moved, FindStoryPosition(rundown, beforeStoryId));
}
}
/// <summary>
/// The second story moves before the first, and the first before the story that followed the
/// second (to the end when none did).
/// </summary>
private void SwapStories(ProjectOutputItem rundown, string storyId1, string storyId2)
{
int index1, index2;
GetRundownItems(rundown, storyId1, out index1);
GetRundownItems(rundown, storyId2, out index2);
if (index1 > index2)
{
SwapStories(rundown, storyId2, storyId1);
return;
}
var next = rundown.GetSlots().Skip(index2).FirstOrDefault(slot => slot.StoryID != storyId2);
MoveStories(rundown, new[] { storyId2 }, storyId1, true);
MoveStories(rundown, new[] { storyId1 }, next == null ? null : next.StoryID, true);
}
/// <summary>
/// The slot of an item of a story; where the item is not found, the slot after the story's
/// last item, or the end of the rundown.
/// </summary>
private int FindItemPosition(ProjectOutputItem rundown, string storyId, string itemId)
{
var slots = rundown.GetSlots();
int index;
var items = GetRundownItems(rundown, storyId, out index);
var found = items.FirstOrDefault(slot => slot.ItemID == itemId && !string.IsNullOrEmpty(itemId));
if (found != null)
{
return slots.IndexOf(found);
}
return items.Count > 0 ? slots.IndexOf(items.Last()) + 1 : slots.Count;
}
private void InsertItems(ProjectOutputItem rundown, string storyId, item[] items, string itemId, bool replace)
{
var position = FindItemPosition(rundown, storyId, itemId);
if (replace)
{
RemoveSlots(rundown, slot => slot.StoryID == storyId && slot.ItemID == itemId);
}
InsertSlots(rundown, (items ?? new item[0]).Select(mosItem => CreateRundownItem(rundown, storyId, mosItem)).ToList(), position);
}
/// <summary>
/// Takes the items of a story out of the rundown and, with reinsert, puts them back in the
/// order named before the item named by beforeItemId.
/// </summary>
private void MoveItems(ProjectOutputItem rundown, string storyId, IEnumerable<string> itemIds, string beforeItemId, bool reinsert)
{
var moved = itemIds.SelectMany(id => RemoveSlots(rundown, slot => slot.StoryID == storyId && slot.ItemID == id)).ToList();
if (reinsert)
{
InsertSlots(rundown, moved, FindItemPosition(rundown, storyId, beforeItemId));
}
}
private void SwapItems(ProjectOutputItem rundown, string storyId, string itemId1, string itemId2)
{
var slots = rundown.GetSlots();
var index1 = FindItemPosition(rundown, storyId, itemId1);
var index2 = FindItemPosition(rundown, storyId, itemId2);
var item1 = slots[index1];
slots[index1] = slots[index2];
slots[index2] = item1;
}
private static List<IRundownItem> RemoveSlots(ProjectOutputItem rundown, Func<IRundownItem, bool> match)
{
var slots = rundown.GetSlots();
var removed = slots.Where(match).ToList();
foreach (var slot in removed)
{
slots.RemoveAt(slots.IndexOf(slot));
}
return removed;
}
private static void InsertSlots(ProjectOutputItem rundown, List<IRundownItem> items, int position)
{
var slots = rundown.GetSlots();
foreach (var item in items)
{
slots.Insert(position++, item);
}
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
