/*
 * Holds the settings for a storyboard taken from a media file: source path and extension, sample
 * count and interval, an in/out range, frame size and a list of frame numbers. Instances come from
 * either constructor and are copied field by field with Clone. MtsImageSequenceStoryboardParam
 * then groups one of them with thumbnail options, an object and a path.
 */
using System;
using Elnenor.Library;
using Elnenor.Library.Enums;

namespace Elnenor.Media
{
    [Serializable]
    public class CasStoryboardParam
    {
        public string FilePath;
        public string FileExtension;
        public double FrameRate { get; set; }
        public string FileSignature { get; set; }
        public int SampleCount;
        public double Interval;
        public double In;
        public double Out;
        public int Width;
        public int Height;
        public string IndexPath { get; set; }
        public CasStoryboardType Type;
        public int[] Frames { get; set; }
        /// <summary>
        /// NonSerialized keeps m_Project and Tag out of binary serialization, so a deserialized
        /// copy has both set to null.
        /// </summary>
        [NonSerialized]
        public MLProject m_Project;
        [NonSerialized]
        public Object Tag;

        public bool IsEncrypted = false;
        public string Key;

        public CasStoryboardParam()
        {
            // Starting Frames as an empty array lets callers read its Length without a null check;
            // the other constructor does the same.
            Frames = new int[] { };
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="fileExtension"></param>
        /// <param name="sampleCount"></param>
        /// <param name="interval"></param>
        /// <param name="markIn"></param>
        /// <param name="markOut"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public CasStoryboardParam(string filePath, string fileExtension, int sampleCount, double interval, double markIn, double markOut, int width, int height)
        {
            FilePath     = filePath;
            FileExtension= fileExtension;
            SampleCount  = sampleCount;
            Interval     = interval;
            In           = markIn;
            Out          = markOut;
            Width        = width;
            Height       = height;
            Frames       = new int[] { };
            FrameRate    = 0;
        }

        /// <summary>
        /// Copies only the fields assigned below. FileSignature, IndexPath, Type, IsEncrypted, Key,
        /// m_Project and Tag keep the parameterless constructor's defaults. Frames shares the same
        /// array, so changing an element shows in both objects.
        /// </summary>
        public CasStoryboardParam Clone()
        {
            CasStoryboardParam param = new CasStoryboardParam();
            param.FilePath = this.FilePath;
            param.FileExtension = this.FileExtension;
            param.SampleCount = this.SampleCount;
            param.Interval = this.Interval;
            param.In = this.In;
            param.Out = this.Out;
            param.Width = this.Width;
            param.Height = this.Height;
            param.Frames = this.Frames;
            param.FrameRate = this.FrameRate;
            return param;
        }
    }

    public class MtsImageSequenceStoryboardParam
    {
        public CasStoryboardParam StoryboardParam { get; set; }
        public MtsThumbnailOptions ThumbnailOptions { get; set; }
        public CasObject Obj { get; set; }
        public string Path { get; set; }
    }
}
