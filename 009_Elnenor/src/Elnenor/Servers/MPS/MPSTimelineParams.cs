/*
 * Holds serializable timeline settings and converts them to TimelineParameters. MPSTimelineParams
 * holds output format defaults and lists of source items and tracks. Convert copies the scalars
 * and converts each source item and each track; each track converts its own items through the same
 * MPSTimelineSourceItem.ToTimelineSourceItem, so an item ends up in the same form whether it sits
 * in the source list or in a track.
 */
using System;
using System.Collections.Generic;
using Elnenor.Utility;

using MI2Settings;

namespace Elnenor.Servers.MPS
{
    /// <summary>
    /// 
    /// </summary>
    [Serializable]
    public class MPSTimelineParams
    {
        /// <summary>
        /// 
        /// </summary>
        public double FrameRate = 25;

        /// <summary>
        /// 
        /// </summary>
        public int Width = 720;

        /// <summary>
        /// 
        /// </summary>
        public int Height = 576;

        /// <summary>
        /// 
        /// </summary>
        public int ARNum = 4;
        /// <summary>
        /// 
        /// </summary>
        public int ARDen = 3;

        /// <summary>
        /// 
        /// </summary>
        public int AudioChannelCount = 2;

        /// <summary>
        /// 
        /// </summary>
        public int AudioSampleRate = 48000;

        /// <summary>
        /// 
        /// </summary>
        public int AudioBitsPerSample = 16;

        /// <summary>
        /// 
        /// </summary>
        public List<MPSTimelineTrack> Tracks;

        /// <summary>
        /// 
        /// </summary>
        public List<MPSTimelineSourceItem> SourceList;

        /// <summary>
        /// 
        /// </summary>
        public bool  IsTimeline = false;
      
  
        /// <summary>
        /// 
        /// </summary>
        public MPSTimelineParams()
        {
            // Both lists start empty, so Convert can walk them on an instance built through this
            // constructor. The other fields keep their initializer defaults: 25 fps, 720 by 576,
            // 4:3, two channels at 48000 Hz and 16 bits.
            Tracks = new List<MPSTimelineTrack>();
            SourceList = new List<MPSTimelineSourceItem>();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static TimelineParameters Convert(MPSTimelineParams param)
        {
            // Static, and it reads param without a null check, so a null argument throws. ARNum
            // and ARDen are copied into TargetARNum and TargetARDen.
            TimelineParameters tParam = new TimelineParameters();
            tParam.TargetARNum = param.ARNum;
            tParam.TargetARDen = param.ARDen;
            tParam.Width = param.Width;
            tParam.Height = param.Height;
            tParam.FrameRate = param.FrameRate;
            tParam.AudioChannelCount = param.AudioChannelCount;
            tParam.AudioSampleRate = param.AudioSampleRate;
            tParam.AudioBitsPerSample = param.AudioBitsPerSample;
            tParam.IsTimeline = param.IsTimeline;

            // Source items are added to tParam.List in order; SourceList is not null-checked here,
            // unlike Tracks, so it must not be null.
            foreach(MPSTimelineSourceItem mpsTlItem in param.SourceList)
            {
                tParam.List.Add(mpsTlItem.ToTimelineSourceItem());
            }

            // A null or empty track list adds no tracks.
            if (param.Tracks != null && param.Tracks.Count > 0)
            {
                for (int i = 0; i < param.Tracks.Count; i++)
                {                    
                    tParam.Tracks.Add(param.Tracks[i].ToTimelineTrack());
                }
            }
            
            return tParam;
        }
    }

    /// <summary>
    /// 
    /// </summary>
    [Serializable]
    public class MPSTimelineTrack
    {
        /// <summary>
        /// 
        /// </summary>
        public bool IsAudio;
        /// <summary>
        /// 
        /// </summary>
        public List<MPSTimelineSourceItem> Items;
        /// <summary>
        /// 
        /// </summary>
        public MPSTimelineTrack()
        {
            // Starts empty; ToTimelineTrack walks it without a null check.
            Items = new List<MPSTimelineSourceItem>();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        internal TimelineTrack ToTimelineTrack()
        {
            TimelineTrack track = new TimelineTrack();

            // Creates the item list only if the new TimelineTrack did not already provide one.
            if(track.Items == null)
            {
                track.Items = new List<TimelineSourceItem>();
            }

            track.IsAudio = this.IsAudio;

            // Items are converted in order, so the track keeps its sequence.
            for (int i = 0; i < this.Items.Count; i++)
            {
                track.Items.Add(this.Items[i].ToTimelineSourceItem());
            }
            
            return track;
        }
    }

    /// <summary>
    /// 
    /// </summary>
    [Serializable]
    public class MPSTimelineSourceItem
    {
        /// <summary>
        /// 
        /// </summary>
        public CasNetConnParam NetConnParam;
        /// <summary>
        /// 
        /// </summary>
        public string Path;
        /// <summary>
        /// 
        /// </summary>
        public double In;
        /// <summary>
        /// 
        /// </summary>
        public double Out;
        /// <summary>
        /// 
        /// </summary>
        public int SourceARNum;
        /// <summary>
        /// 
        /// </summary>
        public int SourceARDen;
        /// <summary>
        /// 
        /// </summary>
        public MtsMI2ARConversionMethod AspectRatioConvertionMethod;
        /// <summary>
        /// 
        /// </summary>
        public bool HasVideo;
        /// <summary>
        /// 
        /// </summary>
        public bool HasAudio;
        /// <summary>
        /// 
        /// </summary>
        public bool IsStillImage = false;
        /// <summary>
        /// 
        /// </summary>
        public bool IsSubtitle = false;
        /// <summary>
        /// 
        /// </summary>
        public int SourceChannelNo;
        /// <summary>
        /// 
        /// </summary>
        public int TargetChannelNo;
        /// <summary>
        /// 
        /// </summary>
        public bool IsBlankArea;
        /// <summary>
        /// 
        /// </summary>
        public TimelineFadeParams FadeInParams;
        /// <summary>
        /// 
        /// </summary>
        public TimelineFadeParams FadeOutParams;
        /// <summary>
        /// 
        /// </summary>
        public TimelineGainParams AudioGain;

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public TimelineSourceItem ToTimelineSourceItem()
        {
            // Copies path, In and Out points, aspect data, channel numbers and flags one to one;
            // the aspect conversion method is stored as ARConversionMethod on the target.
            TimelineSourceItem retVal = new TimelineSourceItem();
           
            retVal.SourcePath = this.Path;
            retVal.IN = this.In;
            retVal.OUT = this.Out;
            retVal.ARConversionMethod = this.AspectRatioConvertionMethod;
            retVal.SourceARNum = this.SourceARNum;
            retVal.SourceARDen = this.SourceARDen;
            retVal.HasVideo = this.HasVideo;
            retVal.HasAudio = this.HasAudio;
            retVal.IsStillImage = this.IsStillImage;
            retVal.SourceChannelNo = this.SourceChannelNo;
            retVal.TargetChannelNo = this.TargetChannelNo;
            retVal.IsBlankArea = this.IsBlankArea;
            retVal.IsSubtitle = this.IsSubtitle;

            // Fade and gain settings are passed as Clone() results, not as the instances held
            // here; a null setting leaves whatever value the new TimelineSourceItem already has.
            if (this.FadeInParams != null)
            {
                retVal.FadeInParams = this.FadeInParams.Clone();          
            }
            if (this.FadeOutParams != null)
            {
                retVal.FadeOutParams = this.FadeOutParams.Clone();
            }
            if (this.AudioGain != null)
            {
                retVal.AudioGain = this.AudioGain.Clone();
            }            

            return retVal;
        }
    }
}
