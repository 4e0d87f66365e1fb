/*
 * Tests how a video asset's storyboard and thumbnails are made from its bin's options, and how an
 * MP3 asset's storyboard comes from its embedded artwork. Each test gets a fresh instance with its
 * own temporary clip rendered by ffmpeg, and the ServiceLocator cleared and given a frame
 * extractor factory before the test body runs. The MP3 test swaps in ArtworkFactory, whose
 * ArtworkReader runs ffmpeg to pull the attached picture. It feeds that picture to
 * CasStoryboardCreater through FrameReady and Finished, which the creater passes on as OnSample
 * and OnFinished.
 */
using System;
using System.Collections.Generic;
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
        /// <summary>
        /// A new GUID per instance gives every test its own clip, so tests run side by side never
        /// share or delete each other's file.
        /// </summary>
        readonly string m_Clip = Path.Combine(Path.GetTempPath(), "elnenor-clip-" + Guid.NewGuid().ToString("N") + ".avi");

        public StoryboardTests()
        {
            // 4 s at 25 fps, made by ffmpeg: 2 s black, then 2 s white
            string black = "-f lavfi -i color=c=black:s=320x240:r=25:d=2 ", white = "-f lavfi -i color=c=white:s=320x240:r=25:d=2 ";
            // Two 2 s colour sources are concatenated into a single 4 s MPEG-4 stream, so the
            // picture turns from black to white at exactly 2 s. WaitForExit makes sure the file is
            // complete before any test reads it.
            using (Process ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", "-v error " + black + white + "-filter_complex concat=n=2 -c:v mpeg4 \"" + m_Clip + "\"") { UseShellExecute = false }))
                ffmpeg.WaitForExit();
            // the application's part: the frame extractor it registers
            ServiceLocator.ClearAll();
            ServiceLocator.RegisterService<IStoryboardFrameExtractorFactory>(new MtsStoryboardFrameExtractorFactory());
        }

        public void Dispose()
        {
            // Deletes only the video clip; the MP3 test removes its own file in its finally block.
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
                // Four frames over the 4 s clip, at 80x60, which the assertions below check.
                bin.StoryboardOptions = new CasStoryboardOptions { TotalFramesCount = 4, Width = 80, Height = 60 };
                CasObject clip = p.Add("Clip", CasObjectType.Asset, bin);
                clip.AssetType = CasObjectType.Video;
                // The storyboard reads the clip through this path.
                clip.Metadata.AddItem(CasMetadataType.UNCFullPath, m_Clip);

                clip.SetStoryboard();

                Assert.Equal(4, clip.Storyboard.Count);
                for (int i = 0; i < 4; i++)
                {
                    CasThumbnail frame = clip.Storyboard[i];
                    // Four frames spread over 4 s fall at 0, 1, 2 and 3 s. For i = 2 the time code
                    // must be 2.000 s, compared to three decimal places.
                    Assert.Equal(i, frame.TimeCode.TotalSeconds, 3);
                    Assert.Equal(CasStoryboardType.Storyboard, frame.Type);
                    Assert.Equal(80, frame.ThumbImage.Width);
                    Assert.Equal(60, frame.ThumbImage.Height);
                }
                // (40, 30) is the centre of an 80x60 frame. Frame 1 at 1 s lies in the black half,
                // so its red channel is low; frame 2 at 2 s is the first white frame.
                Assert.True(((Bitmap)clip.Storyboard[1].ThumbImage).GetPixel(40, 30).R < 50);
                Assert.True(((Bitmap)clip.Storyboard[2].ThumbImage).GetPixel(40, 30).R > 200);
                Assert.Equal(4, clip.Metadata.GetInt((int)FieldID.StoryboardCount));
            }

            // The offset is given in ticks, here 2 s, and the size 64x48 replaces the bin's
            // options used above.
            CasStoryboardCreater creater = new CasStoryboardCreater { DefaultThumbWidth = 64, DefaultThumbHeight = 48, DefaultThumbOffset = TimeSpan.FromSeconds(2).Ticks };
            Assert.Equal(64, creater.CreateThumbnail(m_Clip, 75, false, null).ThumbImage.Width);
            // A path that does not exist yields null rather than an exception.
            Assert.Null(creater.CreateThumbnail(m_Clip + ".missing", 75, false, null));
        }

        /// <summary>
        /// An MP3 asset's storyboard is its embedded artwork, read by the embedded thumbnail
        /// reader of the application's factory: the picture arrives through OnSample, then
        /// OnFinished.
        /// </summary>
        [Fact]
        public void StoryboardOfAnMP3AssetIsItsArtwork()
        {
            // The MP3 sits next to the clip, so it shares the clip's unique name.
            string mp3 = Path.ChangeExtension(m_Clip, ".mp3");
            // 1 s of tone with a red 64x48 picture as its artwork
            using (Process ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", "-v error -f lavfi -i sine=d=1 -f lavfi -i color=c=red:s=64x48:d=1 -map 0:a -map 1:v -frames:v 1 -c:v png -disposition:v attached_pic -id3v2_version 3 \"" + mp3 + "\"") { UseShellExecute = false }))
                ffmpeg.WaitForExit();
            try
            {
                ServiceLocator.ClearAll();
                // Replaces the video factory from the constructor, so the creater reads artwork
                // through ArtworkReader.
                ServiceLocator.RegisterService<IStoryboardFrameExtractorFactory>(new ArtworkFactory());
                List<CasThumbnail> samples = new List<CasThumbnail>();
                int finished = 0;
                CasStoryboardCreater creater = new CasStoryboardCreater();
                // The event argument is the CasThumbnail itself; the cast fails if the creater
                // passes anything else.
                creater.OnSample += (s, e) => samples.Add((CasThumbnail)e);
                creater.OnFinished += (s, e) => finished++;

                creater.GetStoryBoard(new CasStoryboardParam { FilePath = mp3, FileExtension = ".mp3", Tag = new CasObject { AssetFormat = CasFormat.MP3 } });

                // Exactly one sample: the single attached picture, not a series of frames.
                CasThumbnail art = Assert.Single(samples);
                Assert.Equal(64, art.ThumbImage.Width);
                // (32, 24) is the centre of the 64x48 red picture.
                Assert.True(((Bitmap)art.ThumbImage).GetPixel(32, 24).R > 200);
                Assert.Equal(1, finished);
            }
            finally
            {
                File.Delete(mp3);
            }
        }

        /// <summary>The application's factory whose embedded reader takes a file's artwork with ffmpeg.</summary>
        class ArtworkFactory : IStoryboardFrameExtractorFactory
        {
            /// <summary>
            /// Frame extraction still uses the application's extractor; only embedded reading is
            /// replaced.
            /// </summary>
            public IStoryboardFrameExtractor CreateNew() { return new MtsStoryboardFrameExtractor(); }
            public IEmbeddedThumbnailsReader CreateEmbeddedReaderFor(string filePath) { return new ArtworkReader { Path = filePath }; }
        }

        /// <summary>
        /// Reads the first picture stream of a file with ffmpeg and reports it through its events.
        /// </summary>
        class ArtworkReader : IEmbeddedThumbnailsReader
        {
            public string Path;
            public event StoryboardFrameHandler FrameReady;
            public event Action Finished;

            public Image ReadMainThumbnail()
            {
                // -an drops the audio, and one frame of the attached picture is written as BMP to
                // standard output ("-").
                ProcessStartInfo start = new ProcessStartInfo("ffmpeg", "-v error -i \"" + Path + "\" -an -frames:v 1 -f image2pipe -vcodec bmp -") { UseShellExecute = false, RedirectStandardOutput = true };
                using (Process ffmpeg = Process.Start(start))
                using (MemoryStream bmp = new MemoryStream())
                {
                    // Standard output is read to the end before waiting, because a full pipe would
                    // stop ffmpeg and WaitForExit would never return.
                    ffmpeg.StandardOutput.BaseStream.CopyTo(bmp);
                    ffmpeg.WaitForExit();
                    // No bytes means no picture or a failed run, and that is reported as null.
                    if (bmp.Length == 0)
                        return null;
                    bmp.Position = 0;
                    // Image.FromStream needs its stream for the image's whole lifetime, so the
                    // picture is copied into a Bitmap that stays valid after the MemoryStream is
                    // disposed.
                    using (Image decoded = Image.FromStream(bmp))
                        return new Bitmap(decoded);
                }
            }

            /// <summary>
            /// Raises FrameReady only when a picture was found, raises Finished in either case, and
            /// returns whether a picture was found.
            /// </summary>
            public bool ReadAll()
            {
                Image art = ReadMainThumbnail();
                if (art != null && FrameReady != null)
                    FrameReady(art, 0, 0);
                if (Finished != null)
                    Finished();
                return art != null;
            }

            /// <summary>
            /// Reading is synchronous and holds nothing open, so there is nothing to cancel or
            /// release.
            /// </summary>
            public void Cancel() { }
            public void Dispose() { }
        }
    }
}
