/*
 * Models an editing timeline stored as a project object. Scalar values such as frame rate,
 * durations and mark points live in the object's metadata, while tracks, item groups, preview
 * settings and markers are packed into one JSON string kept as an object property. Save first
 * recomputes Duration from the items, inserts or updates the object and logs the action, then
 * writes the transcode profile as XML and the JSON data; LoadItems reads those properties back.
 * Items carry their source, marks, fades and gain, and compare by value.
 */
using Elnenor.Library.Enums;
using Elnenor.Library.Playlist;
using Elnenor.MAM.Services;
using Elnenor.Media.Transcode;
using MI2Settings;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;

namespace Elnenor.Library.Timeline
{
    public class MtsTimeline : CasObject
    {
        /// <summary>
        /// Property keys under which the JSON timeline data and the profile XML are stored for this
        /// object.
        /// </summary>
        private const string DataKey = "TimelineData";
        private const string ProfileKey = "TimelineProfile";

        public List<MtsTimelineTrack> Tracks { get; private set; }
        public List<MtsTimelineItemGroup> Groups { get; private set; }
        public MtsTimelinePreviewSettings PreviewSettings { get; set; }
        public List<MtsTimelineMarker> TimelineMarkers { get; set; }

        /// <summary>
        /// The time properties store time codes built with the current Framerate, so set Framerate
        /// before them. InPos and OutPos fall back to zero when their key holds no time code.
        /// </summary>
        public double Framerate { get { return Metadata.GetDouble(CasMetadataKey.TIMELINE_FRAMERATE); } set { Metadata.AddItem(CasMetadataKey.TIMELINE_FRAMERATE, value); } }
        public TimeSpan PlannedDuration { get { CasTimeCode tc = Metadata.GetTimeCode(CasMetadataKey.PLANNED_DURATION); return tc.Time; } set { Metadata.AddItem(CasMetadataKey.PLANNED_DURATION, new CasTimeCode(value.TotalSeconds, this.Framerate)); } }
        public TimeSpan Duration { get { CasTimeCode tc = Metadata.GetTimeCode(CasMetadataKey.FILE_DURATION); return tc.Time; } set { Metadata.AddItem(CasMetadataKey.FILE_DURATION, new CasTimeCode(value.TotalSeconds, this.Framerate)); } }
        public TimeSpan InPos { get { CasTimeCode tc = Metadata.GetTimeCode(CasMetadataKey.FILE_MARKIN); if (tc != null) return tc.Time; return TimeSpan.FromSeconds(0); } set { Metadata.AddItem(CasMetadataKey.FILE_MARKIN, new CasTimeCode(value.TotalSeconds, this.Framerate)); } }
        public TimeSpan OutPos { get { CasTimeCode tc = Metadata.GetTimeCode(CasMetadataKey.FILE_MARKOUT); if (tc != null) return tc.Time; return TimeSpan.FromSeconds(0); } set { Metadata.AddItem(CasMetadataKey.FILE_MARKOUT, new CasTimeCode(value.TotalSeconds, this.Framerate)); } }

        public int VideoTrackCount { get; set; }
        public int AudioTrackCount { get; set; }
        public int ParentObjectID { get; set; }
        public MtsTranscodeProfile Profile { get; set; }
        public string OutputFolder { get; set; }
        public int TimelineVersion { get; set; }

        /// <summary>
        /// Serialization shape shared by saveData and LoadItems; Version is filled from
        /// TimelineVersion.
        /// </summary>
        public class MtsTimelineData
        {
            public int Version { get; set; }
            public List<MtsTimelineTrack> Tracks { get; set; }
            public List<MtsTimelineItemGroup> Groups { get; set; }
            public MtsTimelinePreviewSettings PreviewSettings { get; set; }
            public List<MtsTimelineMarker> Markers { get; set; }
        }

        /// <summary>
        /// Creating one also creates default video and audio parts, so neither starts out null.
        /// </summary>
        public class MtsTimelinePreviewSettings
        {
            public MtsTimelineVideoPreviewSettings VideoPreviewSettings { get; set; }
            public MtsTimelineAudioPreviewSettings AudioPreviewSettings { get; set; }

            public MtsTimelinePreviewSettings()
            {
                VideoPreviewSettings = new MtsTimelineVideoPreviewSettings();
                AudioPreviewSettings = new MtsTimelineAudioPreviewSettings();
            }
        }
        public class MtsTimelineVideoPreviewSettings
        {
            public double FrameRate { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }

            public MtsTimelineVideoPreviewSettings()
            {
                FrameRate = 25;
                Width = 720;
                Height = 576;
            }
        }
        public class MtsTimelineAudioPreviewSettings
        {
            public int SampleRate { get; set; }
            public int ChannelCount { get; set; }
            public int BitCount { get; set; }
            /// <summary>
            /// Has no default and remains null unless assigned.
            /// </summary>
            public MI2AudioMixerSettings MixerSettings { get; set; }

            public MtsTimelineAudioPreviewSettings()
            {
                SampleRate = 48000;
                ChannelCount = 2;
                BitCount = 16;
            }
        }
        public class MtsTimelineMarker
        {
            public TimeSpan MarkTime;
            public string Note;

            /// <summary>
            /// The parameterless constructor lets serializers create a marker before filling its
            /// public fields.
            /// </summary>
            public MtsTimelineMarker() { }
            public MtsTimelineMarker(TimeSpan markerTime, string markerNote)
            {
                MarkTime = markerTime;
                Note = markerNote;
            }
        }


        // constructor
        public MtsTimeline()
            : base()
        {
            this.ObjectType = CasObjectType.Timeline;
            Tracks = new List<MtsTimelineTrack>();
            Groups = new List<MtsTimelineItemGroup>();
        }
        /// <summary>
        /// Returns a timeline with default metadata; the constructor alone adds none of these
        /// defaults.
        /// </summary>
        public static MtsTimeline CreateNew()
        {
            MtsTimeline tml = new MtsTimeline();
            prepareDefaultTimeline(tml);
            return tml;
        }
        /// <summary>
        /// Defaults: version 1, name Timeline, bitrate 24, 25 fps, and planned length and mark-out
        /// of 1200 s at 25 fps (20 minutes), with duration and mark-in at 0. Metadata is created
        /// only when none exists yet.
        /// </summary>
        private static void prepareDefaultTimeline(MtsTimeline tml)
        {
            tml.TimelineVersion = 1;
            if (tml.Metadata == null)
                tml.Metadata = new CasMetadata(tml);
            tml.Metadata.AddItem(CasMetadataKey.ASSET_NAME, "Timeline");
            tml.Metadata.AddItem(CasMetadataKey.FILE_BITRATE, 24); // Mbps
            tml.Metadata.AddItem(CasMetadataKey.TIMELINE_FRAMERATE, 25.0d); // fps PAL      

            tml.Metadata.AddItem(CasMetadataKey.PLANNED_DURATION, new CasTimeCode(1200, 25));
            tml.Metadata.AddItem(CasMetadataKey.FILE_DURATION, new CasTimeCode(0, 25));
            tml.Metadata.AddItem(CasMetadataKey.FILE_MARKIN, new CasTimeCode(0, 25));
            tml.Metadata.AddItem(CasMetadataKey.FILE_MARKOUT, new CasTimeCode(1200, 25));
        }
        /// <summary>
        /// Duration is recomputed first so the stored FILE_DURATION matches the items. An ObjectID
        /// of 0 or less takes the insert path, and any other value takes the update path; each is
        /// logged with the current user's ID, or null without a user. A failed insert or update
        /// returns false before any data is written; otherwise the result is that of saveData.
        /// </summary>
        public override bool Save()
        {
            ReCalculateDuration();

            string user = (OwnerProject.CurrentUser != null) ? OwnerProject.CurrentUser.UserID : null;

            if (ObjectID <= 0)
            {
                if (!base.Save())
                    return false;
                OwnerProject.Database.AddAction(CasActionGroup.Timeline, ObjectName, CasActionType.Add, "", ObjectID, user);
            }
            else
            {
                if (!Update())
                    return false;
                OwnerProject.Database.AddAction(CasActionGroup.Timeline, ObjectName, CasActionType.PlaylistEdit, "", ObjectID, user);
            }


            return saveData();
        }
        /// <summary>
        /// Profile XML is written only when a profile is set, and that write does not affect the
        /// return value. The JSON is also added to or replaced in Properties, so the in-memory map
        /// matches what LoadItems would read back. The database write of the JSON decides the
        /// result.
        /// </summary>
        private bool saveData()
        {
            if (Profile != null)
            {
                OwnerProject.Database.ObjectPropertiesSet(this.GUID, ProfileKey, Profile.ToXML(false));
            }

            MtsTimelineData data = new MtsTimelineData();
            data.Version = TimelineVersion;
            data.Tracks = Tracks;
            data.Groups = Groups;
            data.PreviewSettings = PreviewSettings;
            data.Markers = TimelineMarkers;
            string json = JsonConvert.SerializeObject(data);

            if (Properties == null)
                Properties = new Hashtable();

            if (Properties.ContainsKey(DataKey))
                Properties[DataKey] = json;
            else
                Properties.Add(DataKey, json);

            return OwnerProject.Database.ObjectPropertiesSet(this.GUID, DataKey, json);
        }
        /// <summary>
        /// Replaces Tracks and Groups with the stored data and reloads Properties from the
        /// database. When a key is absent, the matching members (preview settings, markers,
        /// profile) keep their current values instead of being reset. Returns true in every case;
        /// malformed JSON surfaces as a deserialization exception.
        /// </summary>
        public bool LoadItems()
        {
            Tracks.Clear();
            Groups.Clear();

            Properties = OwnerProject.Database.ObjectPropertiesGetAll(GUID);
            if (Properties == null)
                Properties = new Hashtable();

            if (Properties.ContainsKey(DataKey))
            {
                string json = (string)Properties[DataKey];

                MtsTimelineData data = JsonConvert.DeserializeObject<MtsTimelineData>(json);
                Tracks.AddRange(data.Tracks);
                Groups.AddRange(data.Groups);
                this.PreviewSettings = data.PreviewSettings;
                this.TimelineMarkers = data.Markers;
            }

            if (Properties.ContainsKey(ProfileKey))
            {
                string profileXml = (string)Properties[ProfileKey];
                this.Profile = MtsTranscodeProfile.FromXML(profileXml);
            }

            return true;
        }

        /// <summary>
        /// Duration becomes the latest end point over every item in every track, where an item ends
        /// at TimeLineIn plus its marked length. Example: TimeLineIn 10 s, MarkIn 2 s and MarkOut 7
        /// s end at 15 s. Groups are not scanned, and a timeline with no items gets 0.
        /// </summary>
        internal void ReCalculateDuration()
        {
            double maxDur = 0;

            // go through all tracks
            for (int j = 0; j < this.Tracks.Count; j++)
            {
                MtsTimelineTrack trk = this.Tracks[j];

                // go through all items of the track
                for (int i = 0; i < trk.Items.Count; i++)
                {
                    MtsTimelineItem tml = trk.Items[i];

                    double dur = tml.TimeLineIn.TotalSeconds + (tml.MarkOut.TotalSeconds - tml.MarkIn.TotalSeconds);
                    if (dur > maxDur)
                        maxDur = dur;
                }
            }
            this.Duration = TimeSpan.FromSeconds(maxDur);
        }
    }

    public class MtsTimelineTrack
    {
        public int Order { get; set; }
        public PlaylistTrackType TrackType { get; set; }
        public List<MtsTimelineItem> Items { get; set; }

        public MtsTimelineTrack()
        {
            Items = new List<MtsTimelineItem>();
        }
    }

    public class MtsTimelineFadeParams
    {
        public TimeSpan Duration { get; set; }
        public int StartPercent { get; set; }
        public int EndPercent { get; set; }

        /// <summary>
        /// Memberwise copy; every member is a value type, so the copy is independent of the
        /// original.
        /// </summary>
        public MtsTimelineFadeParams Clone()
        {
            return (MtsTimelineFadeParams)this.MemberwiseClone();
        }

        /// <summary>
        /// Compares all three values; other must not be null, since its members are read directly.
        /// </summary>
        public bool IsEqual(MtsTimelineFadeParams other)
        {
            if (Duration != other.Duration)
                return false;
            if (StartPercent != other.StartPercent)
                return false;
            if (EndPercent != other.EndPercent)
                return false;

            return true;
        }
    }
    public class MtsTimelineGainParams
    {
        public bool IsEnabled { get; set; }
        public int GainValue { get; set; }

        public bool IsEqual(MtsTimelineGainParams other)
        {
            if (IsEnabled != other.IsEnabled)
                return false;
            if (GainValue != other.GainValue)
                return false;

            return true;
        }
    }
    public class MtsTimelineItem
    {
        public int ID { get; set; }
        public MtsTimelineItemType ItemType { get; set; }
        public string ProjectGUID { get; set; }
        public int SourceAssetID { get; set; }
        public bool SourceIsAsset { get; set; }
        public int SourceItemID { get; set; }
        public TimeSpan OriginalDuration { get; set; }
        public virtual TimeSpan MarkIn { get; set; }
        public virtual TimeSpan MarkOut { get; set; }
        public TimeSpan TimeLineIn { get; set; }
        public string FileLocalPath { get; set; }
        public string FileUNCPath { get; set; }
        public string LowResLocalPath { get; set; }
        public string LowResUNCPath { get; set; }
        public int SourceChannelNo { get; set; }
        public int TargetChannelNo { get; set; }
        public Size Dimensions { get; set; }
        public string Name { get; set; }
        public int StreamNo { get; set; }

        public MtsTimelineFadeParams FadeIn { get; set; }
        public MtsTimelineFadeParams FadeOut { get; set; }
        public MtsTimelineGainParams AudioGain { get; set; }

        /// <summary>
        /// Fade and gain settings must both be null or equal by IsEqual. After that, type, project,
        /// source, original duration, marks, timeline position, source channel and ID must match.
        /// Paths, Name, Dimensions, StreamNo and TargetChannelNo are not compared.
        /// </summary>
        public bool Equals(MtsTimelineItem other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            if ((FadeIn == null && other.FadeIn != null) || (FadeIn != null && other.FadeIn == null))
                return false;
            if (FadeIn != null && !FadeIn.IsEqual(other.FadeIn))
                return false;
            if ((FadeOut == null && other.FadeOut != null) || (FadeOut != null && other.FadeOut == null))
                return false;
            if (FadeOut != null && !FadeOut.IsEqual(other.FadeOut))
                return false;
            if ((AudioGain == null && other.AudioGain != null) || (AudioGain != null && other.AudioGain == null))
                return false;
            if (AudioGain != null && !AudioGain.IsEqual(other.AudioGain))
                return false;

            return Equals(other.ItemType, ItemType) &&
                Equals(other.ProjectGUID, ProjectGUID) &&
                other.SourceAssetID == SourceAssetID &&
                other.SourceIsAsset == SourceIsAsset &&
                other.SourceItemID == SourceItemID &&
                other.OriginalDuration.Equals(OriginalDuration) &&
                other.MarkIn.Equals(MarkIn) &&
                other.MarkOut.Equals(MarkOut) &&
                other.TimeLineIn.Equals(TimeLineIn) &&
                other.SourceChannelNo == SourceChannelNo &&
                other.ID == ID;
        }
        /// <summary>
        /// An exact type match is required, so an instance of a derived type is never equal through
        /// this overload.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != typeof(MtsTimelineItem))
                return false;
            return Equals((MtsTimelineItem)obj);
        }
        /// <summary>
        /// Items with a nonzero ID hash to that ID, and since Equals also compares ID, equal items
        /// then share a hash. Otherwise fields are folded with multiply-by-397 and XOR; unchecked
        /// lets the multiplication wrap on overflow instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            if (ID != 0)
                return ID;

            unchecked
            {
                int hashCode = ItemType.GetHashCode();
                hashCode = (hashCode * 397) ^ (ProjectGUID != null ? ProjectGUID.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ SourceAssetID;
                hashCode = (hashCode * 397) ^ SourceItemID;
                hashCode = (hashCode * 397) ^ SourceChannelNo;
                hashCode = (hashCode * 397) ^ TargetChannelNo;
                hashCode = (hashCode * 397) ^ OriginalDuration.GetHashCode();
                hashCode = (hashCode * 397) ^ MarkIn.GetHashCode();
                hashCode = (hashCode * 397) ^ MarkOut.GetHashCode();
                hashCode = (hashCode * 397) ^ TimeLineIn.GetHashCode();
                hashCode = (hashCode * 397) ^ ID;
                return hashCode;
            }
        }
        /// <summary>
        /// Shallow copy: FadeIn, FadeOut and AudioGain are the same objects in both items, so
        /// changing one through the copy also changes the original.
        /// </summary>
        public MtsTimelineItem Clone()
        {
            return (MtsTimelineItem)this.MemberwiseClone();
        }
    }
    public class MtsTimelineItemGroup
    {
        public List<MtsTimelineItem> Items { get; set; }

        public MtsTimelineItemGroup()
        {
            Items = new List<MtsTimelineItem>();
        }
    }
}
