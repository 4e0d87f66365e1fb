/*
 * Windows Media output settings: MI2WMSettings holds profile, codec and streaming choices plus a
 * list of per-stream configurations, and MI2WMStreamConfig holds one such configuration. Both copy
 * through ICopyable.CopyTo, which casts its argument to the concrete type, and both compare field
 * by field through internal CheckSame methods. CopyTo rebuilds the stream list by cloning each
 * MI2WMStreamConfig, whose fields are all strings and value types, so a copy shares no mutable
 * state with its source.
 */
using System;
using System.Xml.Serialization;
using System.Collections;

namespace MI2Settings
{
    public class MI2WMSettings : IFileFormatSettings, ICopyable
    {
        #region Public Properties

        [XmlAttribute]
        public string ProfileName;

        [XmlAttribute]
        public string VideoCodecName;

        [XmlAttribute]
        public string VideoMode;

        [XmlAttribute]
        public string AudioCodecName;

        [XmlAttribute]
        public string AudioMode;

        [XmlAttribute]
        public bool VideoSameSize;

        [XmlAttribute]
        public UInt32 StreamCount;

        /// <summary>
        /// ArrayList is untyped; XmlArrayItem tells XmlSerializer to read and write its items as
        /// MI2WMStreamConfig, and CopyTo and CheckSame cast every item to that type, so only
        /// MI2WMStreamConfig objects may be added.
        /// </summary>
        [XmlArrayItem(typeof(MI2WMStreamConfig))]
        public ArrayList StreamConfig;

        [XmlAttribute]
        public bool Streaming;

        [XmlAttribute]
        public int StreamingPortNumber;
        #endregion

        /// <summary>
        /// XmlSerializer also runs this constructor before reading, so XML without
        /// StreamingPortNumber yields 9000, and StreamConfig starts empty rather than null.
        /// </summary>
        public MI2WMSettings()
            : base()
        {
            StreamConfig = new ArrayList();
            StreamingPortNumber = 9000;
        }

        #region FileFormatSettings Members

        public string GetFileExtension()
        {
            // An empty or null VideoCodecName is treated as audio-only output and gives ".wma";
            // any other value gives ".wmv".
            if (String.IsNullOrEmpty(VideoCodecName))
                return ".wma";
            return ".wmv";
        }

        #endregion

        #region ICopyable Members

        public void CopyTo(ICopyable dest)
        {
            // A dest that is not MI2WMSettings throws InvalidCastException here, before any field
            // is copied.
            MI2WMSettings destSett = (MI2WMSettings)dest;

            destSett.ProfileName = this.ProfileName;
            destSett.VideoCodecName = this.VideoCodecName;
            destSett.AudioCodecName = this.AudioCodecName;

            destSett.VideoMode = this.VideoMode;
            destSett.AudioMode = this.AudioMode;

            destSett.VideoSameSize = this.VideoSameSize;

            destSett.StreamCount = this.StreamCount;

            // A null list stays null in the copy rather than becoming empty, so CheckSame still
            // reports the pair as equal.
            if (this.StreamConfig == null)
                destSett.StreamConfig = null;
            else
            {
                destSett.StreamConfig = new ArrayList(this.StreamConfig.Count);
                foreach (MI2WMStreamConfig strmConf in this.StreamConfig)
                {
                    destSett.StreamConfig.Add(strmConf.Clone());
                }
            }
            destSett.Streaming = this.Streaming;
            destSett.StreamingPortNumber = this.StreamingPortNumber;
        }

        /// <summary>
        /// Check if settings are the same
        /// </summary>
        /// <param name="set1"></param>
        /// <param name="set2"></param>
        /// <returns></returns>
        internal static bool CheckSame(MI2WMSettings set1, MI2WMSettings set2)
        {
            if (set1 == null && set2 == null)
                return true;
            if (set1 == null || set2 == null)
                return false;

            if (set1.ProfileName != set2.ProfileName)
                return false;
            if (set1.VideoCodecName != set2.VideoCodecName)
                return false;
            if (set1.AudioCodecName != set2.AudioCodecName)
                return false;

            if (set1.VideoMode != set2.VideoMode)
                return false;
            if (set1.AudioMode != set2.AudioMode)
                return false;

            if (set1.VideoSameSize != set2.VideoSameSize)
                return false;

            if (set1.StreamCount != set2.StreamCount)
                return false;

            if (set1.Streaming != set2.Streaming)
                return false;
            if (set1.StreamingPortNumber != set2.StreamingPortNumber)
                return false;

            // Lists are compared only if at least one side has one: both null are equal, a single
            // null differs even from an empty list, and items are matched by position.
            if (set1.StreamConfig != null || set2.StreamConfig != null)
            {
                if (set1.StreamConfig == null || set2.StreamConfig == null)
                    return false;
                if (set1.StreamConfig.Count != set2.StreamConfig.Count)
                    return false;
                for (int i = 0; i < set1.StreamConfig.Count; ++i)
                {
                    if (!MI2WMStreamConfig.CheckSame((MI2WMStreamConfig)set1.StreamConfig[i], (MI2WMStreamConfig)set2.StreamConfig[i]))
                        return false;
                }
            }
            return true;
        }
        #endregion
    }

    public class MI2WMStreamConfig : ICopyable
    {
        /// <summary>
        /// These values apply to every new config and, during XML deserialization, to each
        /// attribute the XML leaves out.
        /// </summary>
        public MI2WMStreamConfig()
            : base()
        {
            this.AudioFormatName = "128 kbps, 48 kHz, stereo CBR";
            this.VideoFormatName = "PAL";
            this.VideoFrameRate = 2500;
            this.VideoBitRate = 887;
            this.VideoWidth = 720;

            this.VideoHeight = 576;
            this.VideoKeyFrame = 5;
            this.VideoSmoothness = 80;
            this.VideoComplexity = 0;
        }

        [XmlAttribute]
        public string AudioFormatName;

        [XmlAttribute]
        public string VideoFormatName;

        [XmlAttribute]
        public int VideoFrameRate;

        [XmlAttribute]
        public UInt32 VideoBitRate;

        private UInt32 m_VideoWidth;

        [XmlAttribute]
        public UInt32 VideoWidth
        {
            get { return m_VideoWidth; }
            set { m_VideoWidth = value; }
        }
        [XmlAttribute]
        public UInt32 VideoHeight;

        [XmlAttribute]
        public UInt32 VideoKeyFrame;

        [XmlAttribute]
        public UInt32 VideoSmoothness;

        [XmlAttribute]
        public UInt32 VideoComplexity;

        #region ICopyable Members

        public void CopyTo(ICopyable dest)
        {
            // Copies the same nine fields that CheckSame compares; a dest of another type throws
            // InvalidCastException.
            MI2WMStreamConfig dstConf = (MI2WMStreamConfig)dest;
            dstConf.AudioFormatName = this.AudioFormatName;
            dstConf.VideoFormatName = this.VideoFormatName;
            dstConf.VideoFrameRate = this.VideoFrameRate;
            dstConf.VideoBitRate = this.VideoBitRate;
            dstConf.VideoWidth = this.VideoWidth;
            dstConf.VideoHeight = this.VideoHeight;
            dstConf.VideoKeyFrame = this.VideoKeyFrame;
            dstConf.VideoSmoothness = this.VideoSmoothness;
            dstConf.VideoComplexity = this.VideoComplexity;
        }

        /// <summary>
        /// A memberwise copy is enough because every field is a string or a value type.
        /// </summary>
        public MI2WMStreamConfig Clone()
        {
            return (MI2WMStreamConfig)this.MemberwiseClone();
        }

        /// <summary>
        /// Check if settings are the same
        /// </summary>
        /// <param name="set1"></param>
        /// <param name="set2"></param>
        /// <returns></returns>
        internal static bool CheckSame(MI2WMStreamConfig set1, MI2WMStreamConfig set2)
        {
            // Two nulls count as equal, a single null as different; after that all nine fields
            // must match.
            if (set1 == null && set2 == null)
                return true;
            if (set1 == null || set2 == null)
                return false;
            if (set1.AudioFormatName != set2.AudioFormatName)
                return false;
            if (set1.VideoFormatName != set2.VideoFormatName)
                return false;
            if (set1.VideoFrameRate != set2.VideoFrameRate)
                return false;
            if (set1.VideoBitRate != set2.VideoBitRate)
                return false;
            if (set1.VideoWidth != set2.VideoWidth)
                return false;
            if (set1.VideoHeight != set2.VideoHeight)
                return false;
            if (set1.VideoKeyFrame != set2.VideoKeyFrame)
                return false;
            if (set1.VideoSmoothness != set2.VideoSmoothness)
                return false;
            if (set1.VideoComplexity != set2.VideoComplexity)
                return false;
            return true;
        }
        #endregion
    }
}
