using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.MAM.Media.AudioVideo;
using Elnenor.MAM.Services;
using Elnenor.Media;
using Xunit;

namespace Elnenor.Tests
{
    public class StoryboardTests : IDisposable
    {
        readonly string m_Clip = Path.Combine(Path.GetTempPath(), "elnenor-clip-" + Guid.NewGuid().ToString("N") + ".avi");

        public StoryboardTests()
        {
            // 4 s at 25 fps, made by ffmpeg: 2 s black, then 2 s white
            string black = "-f lavfi -i color=c=black:s=320x240:r=25:d=2 ", white = "-f lavfi -i color=c=white:s=320x240:r=25:d=2 ";
            using (Process ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", "-v error " + black + white + "-filter_complex concat=n=2 -c:v mpeg4 \"" + m_Clip + "\"") { UseShellExecute = false }))
                ffmpeg.WaitForExit();
            // the application's part: the frame extractor it registers
            ServiceLocator.ClearAll();
            ServiceLocator.RegisterService<IStoryboardFrameExtractorFactory>(new MtsStoryboardFrameExtractorFactory());
        }

        public void Dispose()
        {
            File.Delete(m_Clip);
        }

        /// <summary>
        /// A video asset's storyboard is made with its bin's options: the number of frames spread
        /// over the clip, at the bin's frame size, each with its time code; the asset's metadata
        /// counts them. A thumbnail is the frame at the default offset.
        /// </summary>
        [Fact]
        public void StoryboardOfAVideoAssetFollowsItsBinsOptions()
        {
            using (PgProject p = new PgProject())
            {
                CasObject bin = p.Add("Bin", CasObjectType.Bin);
                bin.StoryboardOptions = new CasStoryboardOptions { TotalFramesCount = 4, Width = 80, Height = 60 };
                CasObject clip = p.Add("Clip", CasObjectType.Asset, bin);
                clip.AssetType = CasObjectType.Video;
                clip.Metadata.AddItem(CasMetadataType.UNCFullPath, m_Clip);

                clip.SetStoryboard();

                Assert.Equal(4, clip.Storyboard.Count);
                for (int i = 0; i < 4; i++)
                {
                    CasThumbnail frame = clip.Storyboard[i];
                    Assert.Equal(i, frame.TimeCode.TotalSeconds, 3);
                    Assert.Equal(CasStoryboardType.Storyboard, frame.Type);
                    Assert.Equal(80, frame.ThumbImage.Width);
                    Assert.Equal(60, frame.ThumbImage.Height);
                }
                Assert.True(((Bitmap)clip.Storyboard[1].ThumbImage).GetPixel(40, 30).R < 50);
                Assert.True(((Bitmap)clip.Storyboard[2].ThumbImage).GetPixel(40, 30).R > 200);
                Assert.Equal(4, clip.Metadata.GetInt((int)FieldID.StoryboardCount));
            }

            CasStoryboardCreater creater = new CasStoryboardCreater { DefaultThumbWidth = 64, DefaultThumbHeight = 48, DefaultThumbOffset = TimeSpan.FromSeconds(2).Ticks };
            Assert.Equal(64, creater.CreateThumbnail(m_Clip, 75, false, null).ThumbImage.Width);
            Assert.Null(creater.CreateThumbnail(m_Clip + ".missing", 75, false, null));
        }
    }
}
