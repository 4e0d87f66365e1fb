using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Elnenor.Player.Engine;
using Elnenor.Player.Engine.Playlist;
using Records;

namespace Elnenor.Player.Project
{
    /// <summary>Project XML file data structure.</summary>
    [XmlRoot("ElnenorPlayerProject")]
    public sealed class PlayerProject
    {
        /// <summary>
        /// These backing fields are never read or written by the auto-properties below, so values
        /// live only in the compiler-generated storage.
        /// </summary>
        private string FilePath_value;
        private bool isReady_value;

        private string Name_value;
        private string ProjectId_value = string.Empty;

        private ProjectGeneralSettings GeneralSettings_value;
        private ProjectFormatSettings FormatSettings_value;
        private ProjectPreviewSettings PreviewSettings_value;

        private List<ProjectPlaylistItem> PlaylistItems_value;
        private List<ProjectRundown> Rundowns_value;

        /// <summary>The path of the project file.</summary>
        [XmlIgnore]
        internal string FilePath { get; set; }
        /// <summary>Returns <c>true</c> if the project is ready, otherwise <c>false</c>.</summary>
        [XmlIgnore]
        internal bool IsReady { get; set; } = true;
        /// <summary>The name of the project.</summary>
        [XmlIgnore]
        internal string Name { get; set; }

        /// <summary>The uniqure ID of the project.</summary>
        public string ID { get; set; }
        /// <summary>General project settings.</summary>
        public ProjectGeneralSettings GeneralSettings { get; set; }
        /// <summary>Format of the project.</summary>
        public ProjectFormatSettings FormatSettings { get; set; }
        /// <summary>The audio and video format used for previewing.</summary>
        public ProjectPreviewSettings PreviewSettings { get; set; }

        /// <summary>An array of playlist items.</summary>
        public List<ProjectPlaylistItem> PlaylistItems { get; set; }
        /// <summary>A list of rundowns stored in the project.</summary>
        public List<ProjectRundown> Rundowns { get; set; }

        /// <summary>Returns the total item count in the whole project.</summary>
        public int GetTotalItemCount()
        {
            // Throws NullReferenceException if PlaylistItems or Rundowns is null, or if any
            // rundown has a null Items list. Stories are not counted; only playlist items and
            // rundown items are.
            var count = PlaylistItems.Count;
            foreach (var rd in Rundowns)
                count += rd.Items.Count;
            return count;
        }
    }
    /// <summary>Contains general parameters of the project.</summary>
    public sealed class ProjectGeneralSettings
    {
        /// <summary>Type of the default operation at the end of the playlist.</summary>
        public PlaylistEndOperationType PlaylistEndOperation { get; set; }
    }
    /// <summary>Represents the video and audio format of the project.</summary>
    public sealed class ProjectFormatSettings
    {
        private string FormatName_value;
        private double Framerate_value;
        private bool IsDropFrame_value;
        private bool IsInterlaced_value;

        private int VideoWidth_value;
        private int VideoHeight_value;
        private int AspectX_value;
        private int AspectY_value;
        private int AudioChannelCount_value;
        private int AudioSamplerate_value;
        private bool IsAudioOnly_value;

        /// <summary>The name of the project's format.</summary>
        public string FormatName { get; set; }
        /// <summary>The framerate of the project.</summary>
        public double Framerate { get; set; }
        /// <summary>Indicates whether the project uses Drop Frame Timecode.</summary>
        public bool IsDropFrame { get; set; }
        /// <summary>Indicates whether the project uses an interlaced video format.</summary>
        public bool IsInterlaced { get; set; }

        /// <summary>The width of the project's video.</summary>
        public int VideoWidth { get; set; }
        /// <summary>The height of the project's video.</summary>
        public int VideoHeight { get; set; }
        /// <summary>The horizontal aspect component of the project's video.</summary>
        public int AspectX { get; set; }
        /// <summary>The vertical aspect component of the project's video.</summary>
        public int AspectY { get; set; }
        /// <summary>The number of audio channels the project uses.</summary>
        public int AudioChannelCount { get; set; }
        /// <summary>The sample rate of the project's audio.</summary>
        public int AudioSamplerate { get; set; }
        /// <summary>Returns <c>true</c> if the project uses an audio only format, otherwise <c>false</c>.</summary>
        public bool IsAudioOnly { get; set; }


        /// <summary>Copies non-static values to the target settings.</summary>
        public void CopyTo(ProjectFormatSettings target)
        {
            // Every public setting is copied here, so a new property added to this class must also
            // be added to this method, or CopyTo will silently leave it unchanged on the target.
            target.FormatName = FormatName;
            target.Framerate = Framerate;
            target.IsDropFrame = IsDropFrame;
            target.IsInterlaced = IsInterlaced;

            target.IsAudioOnly = IsAudioOnly;
            target.AspectX = AspectX;
            target.AspectY = AspectY;
            target.AudioChannelCount = AudioChannelCount;
            target.AudioSamplerate = AudioSamplerate;
            target.VideoHeight = VideoHeight;
            target.VideoWidth = VideoWidth;
        }
    }
    /// <summary>Represents a RUNDOWN that holds multiple playlist items.</summary>
    public sealed class ProjectRundown
    {
        private string ID_value;
        private string Name_value;
        private ProjectOutputSettings OutputSettings_value;
        private List<ProjectPlaylistItem> Items_value;

        /// <summary>The uniquer ID of the rundown.</summary>
        public string ID { get; set; }
        /// <summary>The name of the rundown.</summary>
        public string Name { get; set; }
        /// <summary>Output settings of the current rundown.</summary>
        public ProjectOutputSettings OutputSettings { get; set; }
        /// <summary>A list of items in the current rundown.</summary>
        public List<ProjectPlaylistItem> Items { get; set; }


        /// <summary><c>Name</c> value of this instance.</summary>
        public override string ToString()
        {
            // Returns null when Name is not set, so any display that calls ToString on a rundown
            // shows nothing for it.
            return Name;
        }
    }
    /// <summary>Represents a story that groups items in a rundown.</summary>
    public sealed class ProjectStory
    {
        private string ID_value;
        private string Name_value;

        /// <summary>The uniqure ID of the story.</summary>
        public string ID { get; set; }
        /// <summary>The name of the story.</summary>
        public string Name { get; set; }
    }
    /// <summary>Represents a playlist item.</summary>
    public sealed class ProjectPlaylistItem
    {
        private string ItemID_value;

        /// <summary>
        /// Not written to the XML file, so after loading a project this is null until it is set
        /// again.
        /// </summary>
        [XmlIgnore]
        public string ItemID { get; set; }
        [XmlAttribute]
        public string ID { get; set; }
        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public PlaylistItemType ItemType { get; set; }
        [XmlAttribute]
        public string StoryID { get; set; }

        public string SourcePath { get; set; }
        public string SourceFormat { get; set; }
        public string ProxyPath { get; set; }
        public string ProxyFormat { get; set; }

        public TimeCode InTime { get; set; }
        public TimeCode OutTime { get; set; }
        public TimeCode OriginalDuration { get; set; }

        public Elnenor.Player.Engine.Audio.AudioMixerSettings MixerSettings { get; set; }
        public bool Loop { get; set; }
        public ClipPlaybackAction PlaybackAction { get; set; }

        public string Note { get; set; }


        /// <summary>
        /// Builds a serializable snapshot of a rundown record, so later edits to the record do not
        /// change the saved copy.
        /// </summary>
        internal static ProjectPlaylistItem CreateFromRecord(IRundownItem sourceItem)
        {
            // A null source is rejected with NullReferenceException rather than
            // ArgumentNullException, so callers catching one will not catch the other.
            if (sourceItem == null)
                throw new NullReferenceException();
            var ppi = new ProjectPlaylistItem();
            // ID is written as an XML attribute, so it is stored as text, while ItemID is ignored
            // by the serializer and does not survive a save and reload.
            ppi.ID = sourceItem.ID.ToString();
            ppi.ItemID = sourceItem.ItemID;
            ppi.Name = sourceItem.Name;
            ppi.Note = sourceItem.Note;
            ppi.SourceFormat = sourceItem.SourceFormatName;
            ppi.SourcePath = sourceItem.SourcePath;
            ppi.ProxyFormat = sourceItem.ProxyFormatName;
            ppi.ProxyPath = sourceItem.ProxyPath;
            ppi.ItemType = sourceItem.ItemType;
            // The mixer settings are cloned so the project item and the record never share one
            // mixer instance; a record without a mix (its channels pass through) keeps none.
            ppi.MixerSettings = (Elnenor.Player.Engine.Audio.AudioMixerSettings)sourceItem.MixerSettings?.Clone();
            // Missing timecodes are replaced with a default TimeCode, so InTime, OutTime and
            // OriginalDuration are never null after this method.
            ppi.InTime = sourceItem.InTime ?? new TimeCode();
            ppi.OutTime = sourceItem.OutTime ?? new TimeCode();
            ppi.Loop = sourceItem.Loop;
            ppi.PlaybackAction = sourceItem.PlaybackAction;
            ppi.OriginalDuration = sourceItem.OriginalDuration ?? new TimeCode();
            // StoryID links the item to a ProjectStory by its ID. It is written as an XML
            // attribute and is null when the record has no story.
            ppi.StoryID = sourceItem.StoryItemID;
            return ppi;
        }
    }
}
