using System;
using System.IO;
using System.Linq;
using System.Net;
using Elnenor.Utility;
using Xunit;

namespace Elnenor.Tests
{
    // Export storage handlers: a local folder, and FTP against the server .ci/run starts (ELNENOR_FTP_URL).
    public class ExportStorageTests : IDisposable
    {
        static readonly string FtpUrl = Environment.GetEnvironmentVariable("ELNENOR_FTP_URL") ?? "ftp://elnenor:elnenor@127.0.0.1:2121";
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "exp" + Guid.NewGuid().ToString("N"))).FullName;
        readonly string src;

        public ExportStorageTests()
        {
            src = Path.Combine(dir, "clip.mxf");
            File.WriteAllBytes(src, Enumerable.Range(0, 300000).Select(i => (byte)(i % 251)).ToArray());
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void Folder_CopyRenameDelete()
        {
            IMtsExportStorageHandler h = StorageHandlerFactory.GetStorageHandlerForPath(dir);
            string folder = h.Combine(dir, "export");
            Assert.True(h.MakeFolder(folder));
            h.DoFileCreationTest(folder);
            Assert.Empty(Directory.GetFiles(folder));

            string dest = h.Combine(folder, "clip.mxf");
            Assert.True(h.Copy(src, ref dest));
            Assert.Equal(File.ReadAllBytes(src), File.ReadAllBytes(dest));

            string renamed = h.Combine(folder, "renamed.mxf");
            h.Rename(dest, renamed);
            Assert.True(h.Exists(renamed));
            Assert.False(h.Exists(dest));
            h.Delete(renamed);
            Assert.False(h.Exists(renamed));
        }

        [Fact]
        public void Ftp_UploadListRenameDelete()
        {
            string folder = FtpUrl + "/exp" + Guid.NewGuid().ToString("N") + "/clips";
            IMtsExportStorageHandler h = StorageHandlerFactory.GetStorageHandlerForPath(folder);
            h.CreateDirectory(folder);
            Assert.True(h.CheckDirectoryExists(folder));
            h.DoFileCreationTest(folder);

            string dest = h.Combine(folder, "clip.mxf");
            Assert.True(h.Copy(src, ref dest));
            Assert.True(h.Exists(dest));
            using (var web = new WebClient())
                Assert.Equal(File.ReadAllBytes(src), web.DownloadData(dest));

            string renamed = h.Combine(folder, "renamed.mxf");
            h.Rename(dest, renamed);
            Assert.True(h.Exists(renamed));
            Assert.False(h.Exists(dest));
            h.Delete(renamed);
            Assert.False(h.Exists(renamed));
            Assert.Throws<Exception>(() => h.Delete(renamed));
            h.Close();
        }

        [Fact]
        public void Ftp_CopyIntoNewMixedCaseFolder()
        {
            string dest = FtpUrl + "/Exp" + Guid.NewGuid().ToString("N") + "/Clips/clip.mxf";
            Assert.True(new FileCopyClass().Copy(src, dest));
            using (var web = new WebClient())
                Assert.Equal(File.ReadAllBytes(src), web.DownloadData(dest));
        }

        [Fact]
        public void Ftp_RefusedLogin_FailsTheCopy()
        {
            var uri = new UriBuilder(FtpUrl) { Password = "wrong", Path = "/refused/clip.mxf" };
            var copier = new FileCopyClass();
            Assert.False(copier.Copy(src, uri.Uri.ToString()));
            Assert.Equal(FileCopyStatus.Error, copier.Status);
        }
    }
}
