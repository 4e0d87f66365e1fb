/*
 * Holds DV video and audio options as plain integer fields that serialize as XML attributes, and
 * adds an uncompressed preset type that reports the .avi extension. MI2DVSettings owns one video
 * block and one audio block, which its constructor creates. Its CopyTo and CheckSame hand off to
 * each block's own method, so copying and comparing go field by field.
 */
using System;
using System.Xml.Serialization;

namespace MI2Settings
{
    #region DV100Basic
    /// <summary>
    /// Video options are raw integers with no range checks. XmlAttribute writes each one as an
    /// attribute of the element rather than as a child element.
    /// </summary>
    public class MI2DVVideoBasic
    {
        [XmlAttribute]
        public int Interlacing;
        [XmlAttribute]
        public int FieldSwap;
        [XmlAttribute]
        public int AspectRatio;
        [XmlAttribute]
        public int VideoStandart;
        [XmlAttribute]
        public int Encoder;
        [XmlAttribute]
        public int Format;


        /// <summary>
        /// XmlSerializer uses this parameterless constructor to rebuild the object before it sets
        /// attributes, so every field starts at 0.
        /// </summary>
        public MI2DVVideoBasic()
        {
        }


        /// <summary>
        /// Writes Interlacing, AspectRatio, VideoStandart, Encoder and Format onto the destination,
        /// which must be non-null.
        /// </summary>
        public void CopyTo( MI2DVVideoBasic _dest )
        {
            _dest.Interlacing = Interlacing;
            _dest.AspectRatio = AspectRatio;
            _dest.VideoStandart = VideoStandart;
            _dest.Encoder = Encoder;
            _dest.Format = Format;
        }

        /// <summary>
        /// Two nulls count as equal and a single null as different. Otherwise it compares the same
        /// five fields that CopyTo writes and returns false at the first mismatch.
        /// </summary>
        internal static bool CheckSame(MI2DVVideoBasic set1, MI2DVVideoBasic set2)
        {
            if (set1 == null && set2 == null)
                return true;

            if (set1 == null || set2 == null)
                return false;

            if (set1.Interlacing != set2.Interlacing) return false;
            if (set1.AspectRatio != set2.AspectRatio) return false;
            if (set1.VideoStandart != set2.VideoStandart) return false;
            if (set1.Encoder != set2.Encoder) return false;
            if (set1.Format != set2.Format) return false;
            return true;
        }
    }
    #endregion
    #region DV100AudioBasic
    /// <summary>
    /// Audio options stored as integer attributes; for a DV preset, GetAudioChannelCount returns
    /// Channels directly.
    /// </summary>
    public class MI2DVAudioBasic
    {
        [XmlAttribute]
        public int UseAudio;
        [XmlAttribute]
        public int Channels;
        [XmlAttribute]
        public int SampleRate;
        [XmlAttribute]
        public int SampleBitrate;

        public MI2DVAudioBasic()
        {
        }

        /// <summary>
        /// Overwrites all four audio fields, so _dest must be non-null or a NullReferenceException
        /// is thrown.
        /// </summary>
        public void CopyTo(MI2DVAudioBasic _dest)
        {
            _dest.UseAudio = UseAudio;
            _dest.Channels = Channels;
            _dest.SampleRate = SampleRate;
            _dest.SampleBitrate = SampleBitrate;
        }

        /// <summary>
        /// Null handling matches the video block, and the single condition returns false if any one
        /// of the four fields differs.
        /// </summary>
        internal static bool CheckSame(MI2DVAudioBasic set1, MI2DVAudioBasic set2)
        {
            if (set1 == null && set2 == null)
                return true;

            if (set1 == null || set2 == null)
                return false;

            if (set1.UseAudio != set2.UseAudio || set1.Channels != set2.Channels || set1.SampleRate != set2.SampleRate || set1.SampleBitrate != set2.SampleBitrate)
                return false;

            return true;
        }
    }
    #endregion

    public class MI2UncompressedSettings : MIConfigurableSettings
    {
        public override string GetFileExtension()
        {
            return ".avi";
        }
    }

    /// <summary>
    /// The constructor creates both blocks, so CopyTo can write into a fresh instance's blocks
    /// without null checks.
    /// </summary>
    public class MI2DVSettings
    {
        public MI2DVVideoBasic VideoBasic;
        public MI2DVAudioBasic AudioBasic;

        public MI2DVSettings()
        {
            VideoBasic = new MI2DVVideoBasic();
            AudioBasic = new MI2DVAudioBasic();
        }

        public string GetFileExtension()
        {
            return ".avi";
        }

        /// <summary>
        /// Delegates to each block, so _dest and its VideoBasic and AudioBasic must all be
        /// non-null.
        /// </summary>
        public void CopyTo(MI2DVSettings _dest)
        {
            VideoBasic.CopyTo(_dest.VideoBasic);
            AudioBasic.CopyTo(_dest.AudioBasic);
        }

        public static bool CheckSame(MI2DVSettings set1, MI2DVSettings set2)
        {
            // Both are null
            if (set1 == null && set2 == null) return true;
            // At least one is null (the other one is not null)
            if (set1 == null || set2 == null) return false;

            // Video is checked before audio and the first difference returns false; each block's
            // CheckSame treats two null blocks as equal.
            if (!MI2DVVideoBasic.CheckSame(set1.VideoBasic, set2.VideoBasic)) return false;
            if (!MI2DVAudioBasic.CheckSame(set1.AudioBasic, set2.AudioBasic)) return false;

            return true;
        }
    }
}
