/*
 * Defines the data objects that describe events on single playlist items. The base class copies an
 * IRundownItem's identifiers, name, slot position, type, playback action and note into strings and
 * an int, and each subclass adds fields for one kind of event: added, moved, changed, or current
 * clip changed. The item constructors leave those added fields unset, apart from the proxy path
 * and format of an added item, so the code raising the event fills them through the setters.
 */
using Records;

namespace Elnenor.Player.RemoteControl.WebAPI.Hubs
{
    public class PlaylistItemEventData
    {

        private string playlistID;
        private string itemID;
        private string storyID;
        private string clipID;
        private string clipName;
        private int clipIndex;
        private string itemType;
        private string playbackAction;

        private string note;

        public string PlaylistID
        {
            get { return playlistID; }
            set { playlistID = value; }
        }

        public string ItemID
        {
            get { return itemID; }
            set { itemID = value; }
        }

        public string StoryID
        {
            get { return storyID; }
            set { storyID = value; }
        }

        public string ClipID
        {
            get { return clipID; }
            set { clipID = value; }
        }

        public string ClipName
        {
            get { return clipName; }
            set { clipName = value; }
        }

        public int ClipIndex
        {
            get { return clipIndex; }
            set { clipIndex = value; }
        }

        public string ItemType
        {
            get { return itemType; }
            set { itemType = value; }
        }

        public string PlaybackAction
        {
            get { return playbackAction; }
            set { playbackAction = value; }
        }

        public string Note
        {
            get { return note; }
            set { note = value; }
        }

        public PlaylistItemEventData()
        {
        }

        /// <summary>
        /// A null OwnerRundown leaves PlaylistID null and ClipIndex at -1; otherwise ClipIndex is
        /// whatever GetSlotIndex returns for the item at the moment of construction.
        /// </summary>
        internal PlaylistItemEventData(IRundownItem item)
        {
            playlistID = item.OwnerRundown?.ID;
            // ItemID takes the item's own ID as text, while ClipID takes item.ItemID, so ItemID
            // here is not item.ItemID.
            itemID = item.ID.ToString();
            storyID = item.StoryID;
            clipID = item.ItemID;
            clipName = item.Name;
            clipIndex = item.OwnerRundown?.GetSlotIndex(item) ?? -1;
            // ItemType and PlaybackAction are sent as the ToString text of the item's values.
            itemType = item.ItemType.ToString();
            playbackAction = item.PlaybackAction.ToString();

            // With no note the field stays null.
            this.note = item.Note;
        }
    }

    public class PlaylistItemAddedEventData : PlaylistItemEventData
    {
        /// <summary>
        /// FilePath, InTime and OutTime are not set by the item constructor and stay null until
        /// assigned.
        /// </summary>
        private string filePath;
        private string inTime;
        private string outTime;

        private string proxyPath;
        private string proxyFormat;

        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        public string InTime
        {
            get { return inTime; }
            set { inTime = value; }
        }


        public string OutTime
        {
            get { return outTime; }
            set { outTime = value; }
        }

        public string ProxyPath
        {
            get { return proxyPath; }
            set { proxyPath = value; }
        }

        public string ProxyFormat
        {
            get { return proxyFormat; }
            set { proxyFormat = value; }
        }

        public PlaylistItemAddedEventData()
        {
        }

        internal PlaylistItemAddedEventData(IRundownItem item)
            : base(item)
        {

            // Proxy fields are filled only when the clip has a proxy; otherwise they stay null.
            if (item.ProxyPath != null)
            {
                proxyPath = item.ProxyPath;
                proxyFormat = item.ProxyFormatName;
            }
        }
    }

    public class PlaylistItemMovedEventData : PlaylistItemEventData
    {
        /// <summary>
        /// Defaults to 0; the item constructor sets only ClipIndex from the current slot, so the
        /// caller must assign the target index.
        /// </summary>
        private int newIndex;

        public int NewIndex
        {
            get { return newIndex; }
            set { newIndex = value; }
        }

        public PlaylistItemMovedEventData()
        {
        }

        internal PlaylistItemMovedEventData(IRundownItem item) : base(item)
        {
        }
    }

    public class PlaylistItemChangedEventData : PlaylistItemEventData
    {
        /// <summary>
        /// Property names what changed and Value holds its new text; both stay null until set.
        /// </summary>
        private string property;
        private string value;

        public string Property
        {
            get { return property; }
            set { property = value; }
        }

        public string Value
        {
            get { return value; }
            // this.value is needed because the setter's implicit value parameter hides the field
            // of the same name.
            set { this.value = value; }
        }

        public PlaylistItemChangedEventData()
        {
        }

        internal PlaylistItemChangedEventData(IRundownItem item) :  base(item)
        {
        }
    }

    public class CurrentClipChangedEventData : PlaylistItemEventData
    {
        /// <summary>
        /// Stays null unless the caller sets it; the item constructor does not fill it.
        /// </summary>
        private string filePath;

        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        public CurrentClipChangedEventData()
        {
        }

        internal CurrentClipChangedEventData(IRundownItem item) : base(item)
        {
        }
    }
}
