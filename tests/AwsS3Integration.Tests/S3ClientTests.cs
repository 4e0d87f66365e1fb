/*
 * Exercises ObmenoAWSS3Client against an S3 endpoint whose address comes from ELNENOR_S3_URL, or a
 * local port when that is unset. xUnit builds a new instance for each test, so the constructor
 * gives every test its own bucket, made through the AWS SDK, and its own temporary folder. Dispose
 * disposes every client that Connect made and deletes the folder, but leaves the bucket. Paths are
 * passed with backslashes, forward slashes, a leading separator or the bucket name as first
 * segment, and the tests expect every form to reach the same place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Amazon.S3;
using Amazon.S3.Model;
using AwsS3Integration;
using Xunit;

namespace AwsS3Integration.Tests
{
    // Runs against moto (.ci/run starts it); the address comes from ELNENOR_S3_URL.
    public class S3ClientTests : IDisposable
    {
        static readonly string Url = Environment.GetEnvironmentVariable("ELNENOR_S3_URL") ?? "http://127.0.0.1:5123";
        /// <summary>
        /// Guid format "N" is lowercase hex, so the name is "elnenor-" plus 12 hex characters: 20
        /// lowercase characters, within S3's bucket naming rules.
        /// </summary>
        readonly string bucket = "elnenor-" + Guid.NewGuid().ToString("N").Substring(0, 12);
        readonly string local = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Every client that Connect makes is kept here so that Dispose can dispose it even when an
        /// assertion ends the test early.
        /// </summary>
        readonly List<ObmenoAWSS3Client> clients = new List<ObmenoAWSS3Client>();

        public S3ClientTests()
        {
            Directory.CreateDirectory(local);
            // The bucket is made with the SDK directly rather than with the client under test, so
            // each test starts from an empty, existing bucket.
            using (var s3 = new AmazonS3Client("test", "test", new AmazonS3Config { ServiceURL = Url }))
                s3.PutBucket(new PutBucketRequest { BucketName = bucket });
        }

        public void Dispose()
        {
            clients.ForEach(c => c.Dispose());
            Directory.Delete(local, true);
        }

        ObmenoAWSS3Client Connect(bool chunked)
        {
            var c = new ObmenoAWSS3Client("test", "test", bucket, "us-east-1", Url, chunked);
            c.Connect();
            clients.Add(c);
            return c;
        }

        string LocalFile(string name, int size)
        {
            string path = Path.Combine(local, name);
            // Byte i holds i mod 256, because the cast keeps only the low byte. A 100000-byte file
            // therefore repeats the pattern 0..255, so a block that is shifted or lost on the
            // round trip breaks the byte comparison.
            File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)i).ToArray());
            return path;
        }

        [Fact]
        public void Connect_SeesTheBucketAsRootFolder()
        {
            var c = Connect(true);
            // The bucket itself is expected to show as a folder under the root, with no subfolders
            // while it is empty.
            Assert.True(c.DirectoryExists("/" + bucket));
            Assert.Empty(c.GetSubDirectories(bucket));
        }

        [Fact]
        public void Directories_AreCreatedTestedListedAndDeleted()
        {
            var c = Connect(true);
            c.CreateDirectory("\\" + bucket + "\\clips\\2024");
            c.CreateDirectory("clips/2025");
            Assert.True(c.DirectoryExists("clips\\2024"));
            Assert.True(c.GetDirectoryInfo("/clips/2025").Exists);
            // Listing order is not assumed, hence the sort. Listing "" is expected to give only
            // the top-level folder.
            Assert.Equal(new[] { "2024", "2025" }, c.GetSubDirectories("clips").OrderBy(n => n).ToArray());
            Assert.Equal(new[] { "clips" }, c.GetSubDirectories(""));

            c.DeleteDirectory("clips\\2024", false);
            Assert.False(c.DirectoryExists("clips\\2024"));
            // clips\2024 went with false because it is empty; clips still holds 2025, so true is
            // passed. Deleting the folder again must throw.
            c.DeleteDirectory("clips", true);
            Assert.False(c.DirectoryExists("clips/2025"));
            Assert.Throws<DirectoryNotFoundException>(() => c.DeleteDirectory("clips", true));
        }

        [Fact]
        public void Files_UploadWithProgressDownloadInfoMoveDelete()
        {
            var c = Connect(true);
            string src = LocalFile("a.mxf", 100000);
            var progress = new List<long>();
            c.UploadFile(src, "\\media\\a.mxf", (path, done, total, pct) => { Assert.Equal(src, path); progress.Add(done); });
            // The last progress report must equal the full size, 100000 bytes.
            Assert.Equal(100000, progress.Last());

            Assert.True(c.FileExists(bucket + "/media/a.mxf"));
            Assert.Equal(new[] { "a.mxf" }, c.GetFiles("media"));
            var info = c.GetFileInfo("media\\a.mxf");
            Assert.True(info.Exists);
            Assert.Equal(100000, info.Length);

            string dst = Path.Combine(local, "back.mxf");
            long got = 0;
            // got is overwritten on each report, so it ends with the last byte count.
            c.DownloadFile("media/a.mxf", dst, (path, done, total, pct) => got = done);
            Assert.Equal(File.ReadAllBytes(src), File.ReadAllBytes(dst));
            Assert.Equal(100000, got);

            c.MoveFile("media/a.mxf", "archive\\a.mxf");
            Assert.False(c.FileExists("media/a.mxf"));
            Assert.True(c.FileExists("archive/a.mxf"));

            c.DeleteFile("archive/a.mxf");
            Assert.False(c.FileExists("archive/a.mxf"));
            Assert.Throws<FileNotFoundException>(() => c.DeleteFile("archive/a.mxf"));
        }

        [Fact]
        public void Upload_WithoutChunkEncodingPutsTheWholeFile()
        {
            var c = Connect(false);
            string src = LocalFile("b.wav", 5000);
            // A null progress callback must be accepted.
            c.UploadFile(src, "audio/b.wav", null);
            Assert.Equal(5000, c.GetFileInfo("audio/b.wav").Length);
        }

        [Fact]
        public void Upload_WithoutChunkEncodingReportsAFailedUpload()
        {
            var c = Connect(false);
            Assert.Throws<FileNotFoundException>(() => c.UploadFile(Path.Combine(local, "missing.wav"), "audio/missing.wav", null));
        }
    }
}
