using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Elnenor.Library.Enums;

namespace Elnenor.Library.Playlist
{
    public delegate void PlaylistItemHandler(object sender, MtsPlaylistItem item);

    /// <summary>
    /// How a fixed-start item is fitted when the item before it runs over its start.
    /// </summary>
    [Serializable]
    public enum CustomOverlapResolutionType
    {
        Default = 0
    }

    /// <summary>
    /// One entry of a playlist track. The columns of the playlist item table are its own fields;
    /// the scheduling values (fixed start, day offset, start tolerances, loop, performer,
    /// category, timecode) and the event parameters live in AdditionalProperties, which is
    /// stored as the AdditionalData text.
    /// </summary>
    [Serializable]
    public class MtsPlaylistItem
    {
        private int m_ItemID = -1;
        private float m_Version = 1.0f;
        private string m_PlaylistEntryID;
        private PlaylistItemType m_ItemType;
        private PlaylistItemSubType m_SubType;
        private int m_AssetID = -1;
        private CasObjectType m_AssetType;
        private int m_OwnerPlaylistID = -1;
        private PlaylistTrackType m_TrackType;
        private int m_ItemIndex = -1;
        private long m_In;
        private long m_Out;
        private string m_Note;
        private Dictionary<string, string> m_AdditionalProperties = new Dictionary<string, string>();
        private MtsList<MtsPlaylistMetadataItem> m_CustomMetadata = new MtsList<MtsPlaylistMetadataItem>();
        private bool m_IsModified;
        private long m_TimelineIn;
        private long m_TimelineOut;

        [NonSerialized] private CasObject m_Asset;
        [NonSerialized] private MtsPlaylistTrack m_OwnerTrack;

        public event PlaylistItemHandler InOutChanged;
        public event PlaylistItemHandler PropertiesChanged;
        public event PlaylistItemHandler ModifiedChanged;

        public MtsPlaylistItem()
        {
            IsAdded = true;
        }

        /// <summary>
        /// A new item with the content of <paramref name="source"/>; the database identity (ID,
        /// entry ID, owner) is taken too only when <paramref name="copyIdentity"/> is set.
        /// </summary>
        public MtsPlaylistItem(MtsPlaylistItem source, bool copyIdentity) : this()
        {
            CopyFrom(source, copyIdentity);
        }

        #region Stored columns

        public int ItemID { get { return m_ItemID; } set { m_ItemID = value; } }

        public float Version { get { return m_Version; } set { setField(ref m_Version, value); } }

        public string PlaylistEntryID { get { return m_PlaylistEntryID; } set { setField(ref m_PlaylistEntryID, value); } }

        public PlaylistItemType ItemType { get { return m_ItemType; } set { setField(ref m_ItemType, value); } }

        public PlaylistItemSubType SubType { get { return m_SubType; } set { setField(ref m_SubType, value); } }

        public int AssetID { get { return m_AssetID; } set { setField(ref m_AssetID, value); } }

        public CasObjectType AssetType { get { return m_AssetType; } set { setField(ref m_AssetType, value); } }

        public int OwnerPlaylistID { get { return m_OwnerPlaylistID; } set { setField(ref m_OwnerPlaylistID, value); } }

        public PlaylistTrackType TrackType { get { return m_TrackType; } set { setField(ref m_TrackType, value); } }

        /// <summary>
        /// The position in the owner track (the stored order when not in a track). Setting it
        /// stores the value and marks the item modified when the stored order changes.
        /// </summary>
        public int ItemIndex
        {
            get { return m_OwnerTrack != null && m_OwnerTrack.IndexOf(this) >= 0 ? m_OwnerTrack.IndexOf(this) : m_ItemIndex; }
            set { setField(ref m_ItemIndex, value); }
        }

        /// <summary>In point in ticks.</summary>
        public long In
        {
            get { return m_In; }
            set { if (m_In == value) return; m_In = value; IsModified = true; OnInOutChanged(); }
        }

        /// <summary>Out point in ticks.</summary>
        public long Out
        {
            get { return m_Out; }
            set { if (m_Out == value) return; m_Out = value; IsModified = true; OnInOutChanged(); }
        }

        public string Note { get { return m_Note; } set { setField(ref m_Note, value); } }

        /// <summary>AdditionalProperties as stored text (XML); empty when there are none.</summary>
        public string AdditionalData
        {
            get
            {
                if (m_AdditionalProperties.Count == 0) return string.Empty;
                XElement root = new XElement("Properties");
                foreach (KeyValuePair<string, string> pair in m_AdditionalProperties)
                    root.Add(new XElement("Property", new XAttribute("Name", pair.Key), pair.Value ?? ""));
                return root.ToString(SaveOptions.DisableFormatting);
            }
            set
            {
                m_AdditionalProperties.Clear();
                if (string.IsNullOrEmpty(value)) return;
                foreach (XElement e in XElement.Parse(value).Elements("Property"))
                    m_AdditionalProperties[(string)e.Attribute("Name")] = e.Value;
            }
        }

        public MtsList<MtsPlaylistMetadataItem> CustomMetadata { get { return m_CustomMetadata; } }

        #endregion

        #region Item state

        public CasObject Asset { get { return m_Asset; } set { m_Asset = value; } }

        public MtsPlaylistTrack OwnerTrack { get { return m_OwnerTrack; } set { m_OwnerTrack = value; } }

        public string Name { get; set; }

        /// <summary>Set for each written item by the exporters that sign their entries.</summary>
        public string UniqueExportID { get; set; }

        /// <summary>True until the item has been written to the database.</summary>
        public bool IsAdded { get; set; }

        /// <summary>While set, changes raise no events.</summary>
        public bool SuspendEvents { get; set; }

        public bool IsModified
        {
            get { return m_IsModified; }
            private set
            {
                if (m_IsModified == value) return;
                m_IsModified = value;
                if (!SuspendEvents && ModifiedChanged != null) ModifiedChanged(this, this);
            }
        }

        public long Duration { get { return m_Out - m_In; } }

        /// <summary>Start on the playlist's timeline, in ticks (set by the owner track).</summary>
        public long TimelineIn
        {
            get { return m_TimelineIn; }
            set { if (m_TimelineIn == value) return; m_TimelineIn = value; OnPropertiesChanged(); }
        }

        /// <summary>End on the playlist's timeline, in ticks (set by the owner track).</summary>
        public long TimelineOut
        {
            get { return m_TimelineOut; }
            set { if (m_TimelineOut == value) return; m_TimelineOut = value; OnPropertiesChanged(); }
        }

        public CasTimeCode InTC { get { return new CasTimeCode(In, FrameRate); } }

        public CasTimeCode OutTC { get { return new CasTimeCode(Out, FrameRate); } }

        public CasTimeCode DurationTC { get { return new CasTimeCode(Duration, FrameRate); } }

        /// <summary>The owner playlist's frame rate, else the asset's, else 25.</summary>
        private double FrameRate
        {
            get
            {
                if (m_OwnerTrack != null && m_OwnerTrack.OwnerPlaylist != null && m_OwnerTrack.OwnerPlaylist.FrameRate > 0)
                    return m_OwnerTrack.OwnerPlaylist.FrameRate;
                if (m_Asset != null && m_Asset.Metadata != null)
                {
                    double rate = m_Asset.Metadata.GetDouble(CFields.Elnenor_Media_Video_FrameRate);
                    if (rate > 0) return rate;
                }
                return 25;
            }
        }

        #endregion

        #region Scheduling and event values (in AdditionalProperties)

        public Dictionary<string, string> AdditionalProperties { get { return m_AdditionalProperties; } }

        /// <summary>Fixed start time of day in ticks; -1 when the item has none.</summary>
        public long FixedStartTime { get { return getLong("FixedStartTime", -1); } set { setProperty("FixedStartTime", value, -1); } }

        public bool HasFixedStartTime { get { return FixedStartTime >= 0; } }

        public int DayOffset { get { return (int)getLong("DayOffset", 0); } set { setProperty("DayOffset", value, 0); } }

        public bool Everyday { get { return getLong("Everyday", 0) != 0; } set { setProperty("Everyday", value ? 1 : 0, 0); } }

        /// <summary>Seconds the item may start earlier than its fixed start; -1 when not set.</summary>
        public int StartEarlier { get { return (int)getLong("StartEarlier", -1); } set { setProperty("StartEarlier", value, -1); } }

        /// <summary>Seconds the item may start later than its fixed start; -1 when not set.</summary>
        public int StartLater { get { return (int)getLong("StartLater", -1); } set { setProperty("StartLater", value, -1); } }

        public CustomOverlapResolutionType CustomOverlapResolution
        {
            get { return (CustomOverlapResolutionType)getLong("OverlapResolution", 0); }
            set { setProperty("OverlapResolution", (int)value, 0); }
        }

        public bool LoopClip { get { return getLong("LoopClip", 0) != 0; } set { setProperty("LoopClip", value ? 1 : 0, 0); } }

        /// <summary>Timecode of the clip's first frame, in ticks; 0 when not set.</summary>
        public long TimeCode { get { return getLong("TimeCode", 0); } set { setProperty("TimeCode", value, 0); } }

        public string Star { get { return getString("Star"); } set { setString("Star", value); } }

        public string Category { get { return getString("Category"); } set { setString("Category", value); } }

        private long getLong(string key, long defaultValue)
        {
            string s;
            long v;
            return m_AdditionalProperties.TryGetValue(key, out s) && long.TryParse(s, out v) ? v : defaultValue;
        }

        private void setProperty(string key, long value, long defaultValue)
        {
            if (getLong(key, defaultValue) == value) return;
            if (value == defaultValue) m_AdditionalProperties.Remove(key);
            else m_AdditionalProperties[key] = value.ToString();
            IsModified = true;
            OnPropertiesChanged();
        }

        private string getString(string key)
        {
            string s;
            return m_AdditionalProperties.TryGetValue(key, out s) ? s : null;
        }

        private void setString(string key, string value)
        {
            if (getString(key) == value) return;
            if (value == null) m_AdditionalProperties.Remove(key);
            else m_AdditionalProperties[key] = value;
            IsModified = true;
            OnPropertiesChanged();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Takes the content of <paramref name="source"/>: type, asset, in/out, note, properties
        /// and custom metadata; its ID, entry ID and owner too when <paramref name="copyIdentity"/>.
        /// </summary>
        public void CopyFrom(MtsPlaylistItem source, bool copyIdentity)
        {
            if (copyIdentity)
            {
                m_ItemID = source.m_ItemID;
                m_PlaylistEntryID = source.m_PlaylistEntryID;
                m_OwnerPlaylistID = source.m_OwnerPlaylistID;
                m_TrackType = source.m_TrackType;
                m_ItemIndex = source.m_ItemIndex;
                IsAdded = source.IsAdded;
            }
            m_Version = source.m_Version;
            m_ItemType = source.m_ItemType;
            m_SubType = source.m_SubType;
            m_AssetID = source.m_AssetID;
            m_AssetType = source.m_AssetType;
            m_Asset = source.m_Asset;
            m_Note = source.m_Note;
            Name = source.Name;
            m_AdditionalProperties = new Dictionary<string, string>(source.m_AdditionalProperties);
            m_CustomMetadata.Clear();
            for (int i = 0; i < source.m_CustomMetadata.Count; i++)
            {
                MtsPlaylistMetadataItem m = source.m_CustomMetadata[i];
                m_CustomMetadata.Add(new MtsPlaylistMetadataItem(m.Key, m.Value));
            }
            bool inOut = m_In != source.m_In || m_Out != source.m_Out;
            m_In = source.m_In;
            m_Out = source.m_Out;
            IsModified = true;
            if (inOut) OnInOutChanged();
            OnPropertiesChanged();
        }

        /// <summary>The name written for the item: its own, else its asset's, else empty.</summary>
        public string GetItemName()
        {
            if (!string.IsNullOrEmpty(Name)) return Name;
            if (m_Asset != null && !string.IsNullOrEmpty(m_Asset.ObjectName)) return m_Asset.ObjectName;
            return string.Empty;
        }

        /// <summary>
        /// The name of a logo preset event by its LogoPresetType: 0 logo on, 1 logo off, 2 change
        /// logo.
        /// </summary>
        public static string GetLogoEventTypeName(MtsPlaylistItem item)
        {
            string type;
            item.AdditionalProperties.TryGetValue("LogoPresetType", out type);
            switch (type)
            {
                case "0": return "LogoOn";
                case "1": return "LogoOff";
                case "2": return "ChangeLogo";
                default: return string.Empty;
            }
        }

        /// <summary>The template's values of the item's asset become its custom metadata.</summary>
        public void RefreshCustomMetadata(MtsPlaylistMetadataTemplate template)
        {
            if (template == null || m_Asset == null) return;
            m_CustomMetadata.Clear();
            foreach (KeyValuePair<string, string> pair in template.GetMetadataValues(m_Asset))
                m_CustomMetadata.Add(new MtsPlaylistMetadataItem(pair.Key, pair.Value));
            IsModified = true;
        }

        /// <summary>
        /// In and out are read again from the asset's in/out timecodes (video and audio assets),
        /// as a new item takes them.
        /// </summary>
        public void RefreshInOutMetadata()
        {
            if (m_Asset == null || m_Asset.Metadata == null) return;
            if (m_Asset.AssetType != CasObjectType.Video && m_Asset.AssetType != CasObjectType.Audio) return;
            CasTimeCode inTC = m_Asset.Metadata.GetTimeCode(1079);
            CasTimeCode outTC = m_Asset.Metadata.GetTimeCode(1080);
            if (inTC == null || outTC == null) return;
            In = inTC.Ticks;
            Out = outTC.Ticks;
        }

        public void ResetModifiedStatus()
        {
            IsModified = false;
        }

        public override string ToString()
        {
            return GetItemName();
        }

        #endregion

        private void setField<T>(ref T field, T value)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            IsModified = true;
            OnPropertiesChanged();
        }

        private void OnInOutChanged()
        {
            if (!SuspendEvents && InOutChanged != null) InOutChanged(this, this);
        }

        private void OnPropertiesChanged()
        {
            if (!SuspendEvents && PropertiesChanged != null) PropertiesChanged(this, this);
        }
    }

    /// <summary>Orders stored items by track, then by their stored order.</summary>
    public class PlaylistItemComparer : IComparer<MtsPlaylistItem>
    {
        public int Compare(MtsPlaylistItem x, MtsPlaylistItem y)
        {
            int c = ((int)x.TrackType).CompareTo((int)y.TrackType);
            return c != 0 ? c : x.ItemIndex.CompareTo(y.ItemIndex);
        }
    }

    /// <summary>The version 1.0 playlist operations (GetOperationsClass creates it by name).</summary>
    public class MtsPlaylistOp1_0 : MtsPlaylistOperations
    {
        public MtsPlaylistOp1_0() : base(1.0f)
        {
        }
    }
}
