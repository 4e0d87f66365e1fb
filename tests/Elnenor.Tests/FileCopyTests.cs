/*
 * Exercises FileCopyClass on plain files and on package formats whose copies bring along side
 * files, sidecars, frames or referenced media. Each test writes its sources with Make into a
 * private temporary folder, copies them into an out folder under it, and checks the files written,
 * the final path reported back in the CopyParam, and the checksum or status. Package builds the
 * CopyParam form that the package tests share. The folder is removed in Dispose after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Elnenor.Utility;
using Xunit;

namespace Elnenor.Tests
{
    // The copy engine and the package formats it recognises (run with MONO_IOMAP=all, as .ci/run
    // does: the formats build Windows paths).
    public class FileCopyTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own folder.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "copy" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Without text, the file holds size bytes of (i*7 + length of relative) wrapped to a byte.
        /// For "src/clip.mxf" (12 characters), the bytes run 12, 19, 26…, and byte 37 is 271 mod
        /// 256 = 15. Files with different paths therefore differ in content. A size of 0 makes an
        /// empty file.
        /// </summary>
        string Make(string relative, int size = 1000, string text = null)
        {
            string path = Path.Combine(dir, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (text != null)
                File.WriteAllText(path, text);
            else
                File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)(i * 7 + relative.Length)).ToArray());
            return path;
        }

        /// <summary>
        /// Only combines the path; nothing is created.
        /// </summary>
        string In(string relative)
        {
            return Path.Combine(dir, relative);
        }

        /// <summary>
        /// The CopyParam form with the flags false, true that every package test passes.
        /// </summary>
        static CopyParam Package(string src, string dest)
        {
            return new CopyParam(src, dest, false, true);
        }

        [Fact]
        public void Copy_ReportsProgressAndChecksum()
        {
            // 3 MiB + 17 at 256 KiB blocks is 12 full blocks plus a final 17-byte block, so the
            // last read is partial.
            string src = Make("src/clip.mxf", 3 * 1024 * 1024 + 17);
            var param = new CopyParam(src, In("clip.mxf")) { CreateChecksum = true, BlockSize = 256 * 1024 };
            var progress = new List<long>();
            var copier = new FileCopyClass();
            copier.OnProgress += (s, p) => progress.Add(p.TransferredSize);

            Assert.True(copier.Copy(param));

            byte[] data = File.ReadAllBytes(src);
            Assert.Equal(data, File.ReadAllBytes(In("clip.mxf")));
            using (var md5 = MD5.Create())
                Assert.Equal(BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLowerInvariant(), param.Checksum);
            // The last progress value is 100 for a file of over 3 MiB, so TransferredSize here
            // ends at 100, not at the byte count.
            Assert.Equal(100, progress.Last());
            Assert.Equal(FileCopyStatus.Succeeded, copier.Status);
            // With no collision, the final path is the requested destination.
            Assert.Equal(In("clip.mxf"), param.FinalPathAfterCopy);
        }

        [Fact]
        public void Copy_CancelRemovesTheDestination_EmptySourceIsRefused()
        {
            string src = Make("src/big.mov", 2 * 1024 * 1024);
            var copier = new FileCopyClass();
            // Cancel fires on the first progress report; 2 MiB at 64 KiB blocks is 32 blocks, so
            // the copy is cut off early.
            copier.OnProgress += (s, p) => copier.Cancel();
            Assert.False(copier.Copy(new CopyParam(src, In("big.mov")) { BlockSize = 64 * 1024 }));
            Assert.Equal(FileCopyStatus.Canceled, copier.Status);
            // The partly written destination is removed after the cancel.
            Assert.False(File.Exists(In("big.mov")));

            string empty = Make("src/empty.mov", 0);
            // A zero-length source is refused, and no destination file is created.
            Assert.False(new FileCopyClass().Copy(new CopyParam(empty, In("empty.mov"))));
            Assert.False(File.Exists(In("empty.mov")));
        }

        [Fact]
        public void P2Clip_IsCopiedWithItsSideFiles_AndRenamedOnCollision()
        {
            string video = Make("card/CONTENTS/VIDEO/0001AB.MXF");
            Make("card/CONTENTS/AUDIO/0001AB00.MXF");
            Make("card/CONTENTS/AUDIO/0001AB01.MXF");
            Make("card/CONTENTS/CLIP/0001AB.XML", text: "<P2Main><ClipContent><ClipName>0001AB</ClipName></ClipContent></P2Main>");
            Make("card/CONTENTS/ICON/0001AB.BMP");
            Make("card/CONTENTS/PROXY/0001AB.MP4");
            Make("card/CONTENTS/VOICE/0001AB.WAV");
            Assert.True(P2File.IsP2(video));

            // The destination names only the clip file, yet the side files land under out/CONTENTS
            // in their own subfolders.
            var param = Package(video, In("out/0001AB.MXF"));
            Assert.True(new FileCopyClass().Copy(param));
            // Audio side files carry two-digit channel suffixes after the clip name, and each must
            // arrive.
            foreach (string f in new[] { "VIDEO/0001AB.MXF", "AUDIO/0001AB00.MXF", "AUDIO/0001AB01.MXF", "CLIP/0001AB.XML", "ICON/0001AB.BMP", "PROXY/0001AB.MP4", "VOICE/0001AB.WAV" })
                Assert.True(File.Exists(In("out/CONTENTS/" + f)), f);

            // A second copy into the same card gets a free clip name; its side files and ClipName follow it.
            var again = Package(video, In("out/0001AB.MXF"));
            Assert.True(new FileCopyClass().Copy(again));
            // FinalPathAfterCopy reports the new clip name chosen on collision.
            string name = Path.GetFileNameWithoutExtension(again.FinalPathAfterCopy);
            Assert.NotEqual("0001AB", name);
            Assert.True(File.Exists(In("out/CONTENTS/AUDIO/" + name + "01.MXF")));
            // The clip XML is renamed and its ClipName text is rewritten to the new name.
            Assert.Contains("<ClipName>" + name + "</ClipName>", File.ReadAllText(In("out/CONTENTS/CLIP/" + name + ".XML")));
        }

        [Fact]
        public void P2UHDClip_IsCopiedWithItsSideFiles()
        {
            string video = Make("card/CONTENTS/AVCLIP/0001AB01.MXF");
            Make("card/CONTENTS/CLIP/0001AB01.XML", text: "<P2Main><ClipContent><ClipName>0001AB01</ClipName></ClipContent></P2Main>");
            Make("card/CONTENTS/ICON/0001AB01.BMP");
            Make("card/CONTENTS/PROXY/0001AB01.MOV");

            var param = Package(video, In("out/0001AB01.MXF"));
            Assert.True(new FileCopyClass().Copy(param));
            // Each copied file is compared byte for byte with its source.
            foreach (string f in new[] { "AVCLIP/0001AB01.MXF", "CLIP/0001AB01.XML", "ICON/0001AB01.BMP", "PROXY/0001AB01.MOV" })
                Assert.Equal(File.ReadAllBytes(In("card/CONTENTS/" + f)), File.ReadAllBytes(In("out/CONTENTS/" + f)));
            // The reported path uses backslashes, so it is normalised before comparing.
            Assert.Equal(In("out/CONTENTS/AVCLIP/0001AB01.MXF"), param.FinalPathAfterCopy.Replace('\\', '/'));
        }

        [Fact]
        public void CanonXFClip_IsCopiedIntoACardLayout()
        {
            // XML and CIF are named after the clip folder AA0001, while INDEX.MIF sits one level
            // up; all of them must follow the MXF.
            string video = Make("card/CONTENTS/CLIPS001/AA0001/AA000101.MXF", 5000);
            Make("card/CONTENTS/CLIPS001/AA0001/AA000101.SIF");
            Make("card/CONTENTS/CLIPS001/AA0001/AA0001.XML", text: "<VideoClip><Title>t</Title></VideoClip>");
            Make("card/CONTENTS/CLIPS001/AA0001/AA0001.CIF");
            Make("card/CONTENTS/CLIPS001/INDEX.MIF");

            var param = Package(video, In("out/AA000101.MXF"));
            param.CreateChecksum = true;
            Assert.True(new FileCopyClass().Copy(param));
            foreach (string f in new[] { "AA0001/AA000101.MXF", "AA0001/AA000101.SIF", "AA0001/AA0001.XML", "AA0001/AA0001.CIF", "INDEX.MIF" })
                Assert.True(File.Exists(In("out/CONTENTS/CLIPS001/" + f)), f);
            // The copy also creates a JOURNAL folder that the source card does not have.
            Assert.True(Directory.Exists(In("out/CONTENTS/CLIPS001/JOURNAL")));
            // With CreateChecksum set, a checksum is filled in even for a package copy.
            Assert.NotNull(param.Checksum);
        }

        [Fact]
        public void RedClip_IsCopiedWithItsSidecars()
        {
            // The sidecars are named from the clip name without its leading reel part and trailing
            // segment: A001_C001_0101AB_001 pairs with C001_0101AB.
            string clip = Make("red/A001_C001_0101AB_001.R3D");
            Make("red/C001_0101AB.RMD");
            Make("red/C001_0101AB.rtn");
            // The out folder is created first, since the copy writes into it directly.
            Directory.CreateDirectory(In("out"));

            Assert.True(new FileCopyClass().Copy(Package(clip, In("out/A001_C001_0101AB_001.R3D"))));
            Assert.True(File.Exists(In("out/A001_C001_0101AB_001.R3D")));
            Assert.True(File.Exists(In("out/C001_0101AB.RMD")));
            Assert.True(File.Exists(In("out/C001_0101AB.rtn")));

            // a sidecar the copy refuses (an empty one) takes back the clip copied before it
            string second = Make("red/A001_C002_0101AB_001.R3D");
            Make("red/C002_0101AB.RMD", 0);
            Assert.False(new FileCopyClass().Copy(Package(second, In("out/A001_C002_0101AB_001.R3D"))));
            Assert.False(File.Exists(In("out/A001_C002_0101AB_001.R3D")));
        }

        [Fact]
        public void ImageSequence_IsCopiedFrameByFrame()
        {
            for (int i = 1; i <= 5; i++)
                Make("seq/shot_" + i.ToString("0000") + ".dpx");
            // shot_01.dpx has a two-digit number, unlike the four-digit frames, and is expected to
            // stay out of the copied sequence.
            Make("seq/shot_01.dpx");
            string first = In("seq/shot_0001.dpx");
            Assert.True(ImageSequenceFile.IsSequencePath(first));

            var param = Package(first, In("out/take_0001.dpx"));
            Assert.True(new FileCopyClass().Copy(param));
            // Frames are renamed after the destination's base, so five files from take_0001 to
            // take_0005 must appear.
            Assert.Equal(Enumerable.Range(1, 5).Select(i => "take_" + i.ToString("0000") + ".dpx"),
                Directory.GetFiles(In("out")).Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void SmilManifest_IsReadAndItsMediaCopied()
        {
            Make("smil/hi.mp4");
            Make("smil/lo.mp4");
            Make("smil/audio.m4a");
            Make("outside.mp4");
            string smil = Make("smil/show.smil", text:
                "<smil xmlns=\"http://www.w3.org/2001/SMIL20/Language\"><head/><body><switch>" +
                "<video src=\"hi.mp4\" system-bitrate=\"2000000\"/><video src=\"lo.mp4\"/><video src=\"../outside.mp4\"/>" +
                "<audio src=\"audio.m4a\"/></switch></body></smil>");

            // The manifest comes first, then its media in document order; ../outside.mp4 lies
            // outside the manifest folder and is left out.
            Assert.Equal(new[] { "show.smil", "hi.mp4", "lo.mp4", "audio.m4a" }, new SMILFile().GetAllFiles(smil).Select(Path.GetFileName));
            Directory.CreateDirectory(In("out"));
            Assert.True(new FileCopyClass().Copy(Package(smil, In("out/show.smil"))));
            // Only the manifest and its three media reach the out folder.
            Assert.Equal(new[] { "audio.m4a", "hi.mp4", "lo.mp4", "show.smil" }, Directory.GetFiles(In("out")).Select(Path.GetFileName).OrderBy(n => n));
        }
    
        [Fact]
        public void SmoothStreamingPackage_IsCopiedAndTheSecondLanguageMerged()
        {
            // The manifest points at its client manifest show_tur.ismc.
            Make("ss/show_tur.ism", text: "<smil xmlns=\"http://www.w3.org/2001/SMIL20/Language\"><head><meta name=\"clientManifestRelativePath\" content=\"show_tur.ismc\"/></head><body><switch>\r\n"
                + "<video src=\"show_tur.ismv\" systemBitrate=\"1000000\"></video>\r\n"
                + "<audio src=\"show_tur.isma\" systemBitrate=\"128000\"><param name=\"trackName\" value=\"audio\" valuetype=\"data\"/></audio>\r\n</switch></body></smil>");
            string ismc = "<SmoothStreamingMedia MajorVersion=\"2\" MinorVersion=\"0\" Duration=\"100\">\r\n"
                + "<StreamIndex\r\n    Type=\"audio\"\r\n    Name=\"audio\"\r\n    QualityLevels=\"1\"\r\n    Url=\"QualityLevels({bitrate})/Fragments(audio={start time})\">\r\n"
                + "<QualityLevel Index=\"0\" Bitrate=\"128000\"/>\r\n</StreamIndex>\r\n</SmoothStreamingMedia>";
            Make("ss/show_tur.ismc", text: ismc);
            Make("ss/show_tur.ismv");
            Make("ss/show_tur.isma");
            // The preset names the original language "tur" and the second language "eng".
            Make("ss/preset.info", text: " OriginalLanguageName=\"tur\" SecondLanguageName=\"eng\"");
            // The Second folder holds the second-language audio that is merged into the copy.
            Make("ss/Second/second.ism", text: "<smil><body><switch>\r\n<audio src=\"second.isma\" systemBitrate=\"96000\"><param name=\"trackName\" value=\"audio\" valuetype=\"data\"/></audio>\r\n</switch></body></smil>");
            Make("ss/Second/second.ismc", text: ismc);
            Make("ss/Second/second.isma");

            var param = Package(In("ss/show_tur.ism"), In("out/show_tur.ism"));
            Assert.True(new FileCopyClass().Copy(param));

            // The package lands in a folder named after it; the original-language suffix is dropped.
            Assert.Equal(In("out/show_tur/show.ism"), param.FinalPathAfterCopy.Replace('\\', '/'));
            string ism = File.ReadAllText(In("out/show_tur/show.ism"));
            // The client manifest reference follows the renamed file.
            Assert.Contains("content=\"show.ismc\"", ism);
            // The second-language audio track is added with the second language appended to its
            // track name.
            Assert.Contains("<audio src=\"second.isma\" systemBitrate=\"96000\"><param name=\"trackName\" value=\"audio_eng\"", ism);
            string merged = File.ReadAllText(In("out/show_tur/show.ismc"));
            // the added stream brings its own quality level, and each stream's count stays that of its levels
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(merged, "<QualityLevel ").Count);
            // Each of the two audio streams still declares one quality level.
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(merged, "QualityLevels=\"1\"").Count);
            Assert.Contains("Name=\"audio_eng\"", merged);
            // The original stream is tagged with the original language.
            Assert.Contains("Language=\"tur\"", merged);
            Assert.True(File.Exists(In("out/show_tur/second.isma")));
            // Media files keep their names even though the manifests lose the _tur suffix.
            Assert.True(File.Exists(In("out/show_tur/show_tur.ismv")));
        }
    }
}
