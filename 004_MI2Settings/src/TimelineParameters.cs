/*
 * Describes an edit timeline and its target output. It holds tracks of source items, each with a
 * source file, in and out points, aspect-ratio settings, channel mapping and optional fade and
 * gain. The constructor starts both item lists empty, but a track's Items list is not created here
 * and stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace MI2Settings
{
    [Serializable]
    public class TimelineSourceItem
    {
        public string SourcePath;
        public double FrameRate;
        public int Width;
        public int Height;
        public MtsMI2ARConversionMethod ARConversionMethod;
        public int SourceARNum;
        public int SourceARDen;
        public bool HasVideo;
        public bool HasAudio;
        public bool IsStillImage;
        public int SourceChannelNo;
        public int TargetChannelNo;
        public bool IsBlankArea;  // black area
        public bool IsSubtitle;
        /// <summary>
        /// IN and OUT start at -1 until set, and ToString prints them as they stand.
        /// </summary>
        public double IN = -1;
        public double OUT = -1;
        public TimelineFadeParams FadeInParams;
        public TimelineFadeParams FadeOutParams;
        public TimelineGainParams AudioGain;

        // this is for engine usage only
        [NonSerialized]
        public Object TimelineFileInfo;

        public override string ToString()
        {
            // Without a path, ToString falls back to the type name.
            if (SourcePath == null) return base.ToString();
            return SourcePath + ": " + IN + "-" + OUT;
        }
    }

    [Serializable]
    public class TimelineTrack
    {
        public bool IsAudio;
        public List<TimelineSourceItem> Items;
    }

    [Serializable]
    public class TimelineParameters
    {
        public List<TimelineTrack> Tracks;
        public List<TimelineSourceItem> List; // leave it for engine legacy support

        /// <summary>
        /// Audio defaults to two channels, 48000 Hz and 16 bits per sample; video size, aspect
        /// ratio and frame rate start at zero.
        /// </summary>
        public int AudioChannelCount = 2;
        public int AudioSampleRate = 48000;
        public int AudioBitsPerSample = 16;
        public int Width;
        public int Height;
        public int TargetARNum;
        public int TargetARDen;
        public double FrameRate;
        public bool IsTimeline;

        public TimelineParameters()
        {
            Tracks = new List<TimelineTrack>();
            List = new List<TimelineSourceItem>();
        }
    }
}
