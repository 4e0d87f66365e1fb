/*
 * Runs each outside-service client against a local server object that the test starts and
 * disposes, then checks the visible outcome: files removed, restored or copied, replies parsed,
 * request fields recorded. Each test gets its own temporary directory, created in the constructor
 * and removed with its contents in Dispose, which also clears ServiceLocator registrations.
 * NewFile and NewWave produce source files with predictable bytes, so restored or trimmed copies
 * can be compared byte for byte or by sample value.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Amazon.S3;
using Amazon.S3.Model;
using Diva;
using Elnenor.Library;
using Elnenor.MAM.Services;
using Elnenor.Utility;
using Moq;
using OutsideServers;
using PridaRex.FlashNetSGL;
using PridaRex.StorageManagement;
using PridaRex.Utilities;
using StorNext;
using Xunit;

namespace Elnenor.Tests
{
    /// <summary>
    /// 009's clients of outside services, each against its stand-in in stubs/OutsideServers (S3:
    /// moto at ELNENOR_S3_URL), started on 127.0.0.1 by the test and reached through the client's
    /// own settings.
    /// </summary>
    public class IntegrationTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test works in a directory of its
        /// own.
        /// </summary>
        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "elnenor_int_" + Guid.NewGuid().ToString("N"));

        public IntegrationTests()
        {
            Directory.CreateDirectory(m_Dir);
        }

        public void Dispose()
        {
            // This drops registrations such as the IApplicationInformer mock from
            // IndexAndConformThroughMarquis so they do not reach later tests.
            ServiceLocator.ClearAll();
            Directory.Delete(m_Dir, true);
        }

        private string NewFile(string name, int length, int seed)
        {
            string path = Path.Combine(m_Dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Byte i is (i * seed) mod 251. With seed 7 the bytes run 0, 7, 14 …, and byte 36 is
            // 252 mod 251 = 1. Creating the directory first lets a name such as "source/clip.mxf"
            // land in a subfolder.
            File.WriteAllBytes(path, Enumerable.Range(0, length).Select(i => (byte)((i * seed) % 251)).ToArray());
            return path;
        }

        [Fact]
        public void ArchiveAndRestoreAFileThroughFlashNet()
        {
            using (FlashNetServer server = new FlashNetServer(Path.Combine(m_Dir, "tape")))
            {
                string file = NewFile("clip.mxf", 70000, 7);
                // The content is read before archiving because the archive removes the source, and
                // the restore must reproduce these bytes at the same path.
                byte[] content = File.ReadAllBytes(file);
                FlashNetSGLServerParam serverParam = new FlashNetSGLServerParam { ClusterNode1 = "127.0.0.1", PortNumber = server.Port };
                string guid = Guid.NewGuid().ToString();

                FlashNetSGLOperationResult archived = FlashNetSGLOperations.Archive(serverParam,
                    new FlashNetSGLArchiveParam { GUID = guid, FullFileName = file, VolumeGroup = "News", UserName = "mam", VerifyFiles = 1, DisplayName = "clip" });
                Assert.Equal(0, archived.ErrorCode);
                // archive requests ask the server to delete the source once it is on tape
                Assert.False(File.Exists(file));

                FlashNetSGLOperationResult restored = FlashNetSGLOperations.Restore(serverParam,
                    new FlashNetSGLRestoreParam { GUID = guid, FullFileName = file, UserName = "mam" });
                Assert.Equal(0, restored.ErrorCode);
                Assert.Equal(content, File.ReadAllBytes(file));

                // a request the server refuses ends with code 2 and the server's error
                FlashNetSGLOperationResult refused = FlashNetSGLOperations.Restore(serverParam,
                    new FlashNetSGLRestoreParam { GUID = Guid.NewGuid().ToString(), FullFileName = file, UserName = "mam" });
                Assert.Equal(2, refused.ErrorCode);
                Assert.Contains("is not archived", refused.ErrorString);
            }
        }

        [Fact]
        public void ArchiveAFileThroughFlashNetWhoseRepliesComeInTwoParts()
        {
            // With ReplyPause set, each server reply arrives in two parts; the same result as the
            // single-part case is expected.
            using (FlashNetServer server = new FlashNetServer(Path.Combine(m_Dir, "tape")) { ReplyPause = 500 })
            {
                string file = NewFile("clip.mxf", 1000, 7);
                FlashNetSGLServerParam serverParam = new FlashNetSGLServerParam { ClusterNode1 = "127.0.0.1", PortNumber = server.Port };
                FlashNetSGLOperationResult archived = FlashNetSGLOperations.Archive(serverParam,
                    new FlashNetSGLArchiveParam { GUID = Guid.NewGuid().ToString(), FullFileName = file, VolumeGroup = "News", UserName = "mam", VerifyFiles = 1, DisplayName = "clip" });
                Assert.Equal(0, archived.ErrorCode);
                Assert.False(File.Exists(file));
            }
        }

        [Fact]
        public void ArchiveAndRestoreAFileThroughDiva()
        {
            using (DivaCoreServer server = new DivaCoreServer(Path.Combine(m_Dir, "diva"), "diva", "secret"))
            {
                NewFile("source/clip.mxf", 50000, 3);
                DivaAPIClient client = new DivaAPIClient(new DivaAPIConfiguration { Url = server.Url });
                // A wrong password makes SendLoginRequest return false rather than throw; the
                // requests below follow the successful second login.
                Assert.False(client.SendLoginRequest("diva", "wrong"));
                Assert.True(client.SendLoginRequest("diva", "secret"));

                // The arguments are source server, file name, group, source directory and object
                // name; "clip_0001" is the name the restore asks for later.
                Assert.True(client.SendArchiveRequest("mam-server", "clip.mxf", "TapeGroup", Path.Combine(m_Dir, "source"), "clip_0001"));
                // the object is now in the collection: a second archive under its name fails
                Assert.False(client.SendArchiveRequest("mam-server", "clip.mxf", "TapeGroup", Path.Combine(m_Dir, "source"), "clip_0001"));

                // The file comes back under its original name in the given directory, which is why
                // "restored/clip.mxf" is compared with the source.
                Assert.True(client.SendRestoreRequest("mam-server", Path.Combine(m_Dir, "restored"), "clip_0001"));
                Assert.Equal(File.ReadAllBytes(Path.Combine(m_Dir, "source", "clip.mxf")), File.ReadAllBytes(Path.Combine(m_Dir, "restored", "clip.mxf")));
            }
        }

        [Fact]
        public void FetchAnObjectFromS3ThroughAWSManager()
        {
            string url = Environment.GetEnvironmentVariable("ELNENOR_S3_URL") ?? "http://127.0.0.1:5123";
            // Twelve lowercase hex digits from a fresh GUID give a valid bucket name that cannot
            // clash with leftovers from earlier runs.
            string bucket = "elnenor-lattus-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            // The bucket and object are seeded with the SDK's own client, so only the read goes
            // through AWSManager.
            using (AmazonS3Client s3 = new AmazonS3Client("test", "test", new AmazonS3Config { ServiceURL = url }))
            {
                s3.PutBucket(bucket);
                s3.PutObject(new PutObjectRequest { BucketName = bucket, Key = "media/clip.mxf", ContentBody = "clip essence" });
            }

            AWSManager manager = new AWSManager(url, "test", "test");
            string target = Path.Combine(m_Dir, "clip.mxf");
            Assert.True(manager.GetObject(bucket, "media/clip.mxf", target));
            Assert.Equal("clip essence", File.ReadAllText(target));
            // A missing key surfaces as AmazonS3Exception from GetObject, not as a false return.
            Assert.Throws<AmazonS3Exception>(() => manager.GetObject(bucket, "media/none.mxf", Path.Combine(m_Dir, "none.mxf")));
        }

        [Fact]
        public void FileInfoOfALargeArchivedFileThroughStorNext()
        {
            using (StorNextServer server = new StorNextServer())
            {
                // 3 GiB is 3,221,225,472 bytes, above int.MaxValue, so the size has to come back
                // as a 64-bit value.
                server.Add("/stornext/media/news/evening.mxf", 3L * 1024 * 1024 * 1024, "TAPE");
                // The last two arguments map the share prefix onto the server path, so
                // \\san\media\news\evening.mxf is looked up as /stornext/media/news/evening.mxf.
                StorNextOperations stornext = new StorNextOperations(server.Url + "/fileinfo", @"\\san\media", "/stornext/media");
                FileInfoResponse reply = stornext.GetFileInfo(@"\\san\media\news\evening.mxf");
                StorNext.FileInfo info = Assert.Single(reply.fileInfos);
                Assert.Equal(3L * 1024 * 1024 * 1024, info.fileSize);
                Assert.Equal("TAPE", info.location);
                // An unknown path yields null rather than an empty reply or an exception.
                Assert.Null(stornext.GetFileInfo(@"\\san\media\news\none.mxf"));
            }
        }

        /// <summary>16-bit mono PCM at 8000 Hz whose sample n holds n, with a BWF start of 10:00:00.</summary>
        private string NewWave(string name, int seconds)
        {
            string path = Path.Combine(m_Dir, name);
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                int samples = seconds * 8000;
                w.Write("RIFF".ToCharArray());
                // The RIFF size counts everything after itself: "WAVE" 4, fmt 8 + 16, bext 8 +
                // 346, data header 8, and two bytes per sample. For 4 s that is 390 + 64000 =
                // 64390.
                w.Write(4 + 8 + 16 + 8 + 346 + 8 + samples * 2);
                w.Write("WAVEfmt ".ToCharArray());
                w.Write(16);
                // Format tag 1 (PCM), one channel, 8000 Hz, 16000 bytes per second, and 2-byte
                // blocks of 16-bit samples.
                w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
                w.Write("bext".ToCharArray());
                w.Write(346);
                // The 338 bytes of bext fields before the time reference stay zero. The 64-bit
                // time reference counts samples since midnight, so 10 × 3600 × 8000 = 288,000,000
                // gives 10:00:00.
                w.Write(new byte[338]);
                w.Write(10L * 3600 * 8000);
                w.Write("data".ToCharArray());
                w.Write(samples * 2);
                // (short)i wraps after 32767, so sample n holds n only for files of at most 4 s at
                // 8000 Hz.
                for (int i = 0; i < samples; i++)
                    w.Write((short)i);
            }
            return path;
        }

        [Fact]
        public void IndexAndConformThroughMarquis()
        {
            string input = Path.Combine(m_Dir, "xmlin"), output = Path.Combine(m_Dir, "xmlout"), content = Path.Combine(m_Dir, "content");
            using (MarquisServer server = new MarquisServer(input, output, content))
            {
                ServiceLocator.ClearAll();
                // ClearAll removes anything an earlier test left; the Marquis code then finds this
                // mock as the IApplicationInformer through ServiceLocator.
                ServiceLocator.RegisterService<IApplicationInformer>(new Mock<IApplicationInformer>().Object);
                string source = NewWave("source.wav", 4);
                MarquisOperations marquis = new MarquisOperations(server.Url);

                Assert.Equal("NotIndexed", marquis.GetFileInfo(source).IndexResult);
                IndexerReport report = marquis.IndexFile(source);
                Assert.Equal("Succeeded", report.IndexResult);
                // The start comes from the bext time reference (10 h), and the duration from 32000
                // samples at 8000 Hz (4 s), both with frame 00.
                Assert.Equal("10:00:00:00", report.FileStartTC);
                Assert.Equal("00:00:04:00", report.FileDuration);

                // Mark in at 1.0 s and mark out at 3.0 s at 25 fps select two seconds, samples
                // 8000 to 23999.
                CasTrimParamater trim = new CasTrimParamater
                {
                    SourceLocalPath = source, FrameRate = 25, DestinationPath = Path.Combine(m_Dir, "part.wav"),
                    MarkIn = new CasTimeCode(1.0, 25), MarkOut = new CasTimeCode(3.0, 25)
                };
                // it waits for the server's answer file without end: the test gives it 30 s
                Task<bool> conform = Task.Run(() => marquis.PartialRestore(trim, content, input, output));
                // Wait returns false on timeout and Result is then not read, so a restore that
                // never answers fails the test instead of blocking it.
                Assert.True(conform.Wait(30000) && conform.Result);
                byte[] part = File.ReadAllBytes(trim.DestinationPath);
                // 2 s from 1 s into the file: 16000 samples starting with sample 8000
                Assert.Equal(44 + 32000, part.Length);
                Assert.Equal(8000, BitConverter.ToInt16(part, 44));
                // PartialRestore leaves nothing behind in the content directory.
                Assert.Empty(Directory.GetFiles(content));
            }
        }

        [Fact]
        public void EmbeddingsSearchAndTranslationThroughTheAIClient()
        {
            using (AIServer server = new AIServer("ai", "secret"))
            {
                AIClient client = new AIClient(new AIClient.APIConfiguration { Url = server.Url + "/", UserName = "ai", Password = "secret" });
                // Before GetToken the client holds no token, and DBExists throws APIException even
                // though the configuration carries the credentials.
                Assert.Throws<AIClient.APIException>(() => client.DBExists("x"));
                Assert.NotNull(client.GetToken("ai", "secret"));
                Assert.False(client.IsTokenExpired());

                string db = AIClient.FormatGUID(Guid.NewGuid().ToString());
                Assert.False(client.DBExists(db));
                client.CreateDB(db);
                Assert.True(client.DBExists(db));

                string video = NewFile("sea.mp4", 90000, 13);
                AIClient.AITask task = client.CreateTask(db, AIClient.ModelType.CLIP, 8, "Sea at night", video, 1234, 90000, AIClient.FileType.VIDEO, 4, 50, "none");
                Assert.Equal(8, task.mam_id);
                // server.Requests is read by endpoint and field name. Every checked field arrives
                // as a string: ModelType.CLIP goes as "Clip", and 8, 4 and 50 go as text.
                Assert.Equal(new[] { db, "Clip", "8", video, "4", "50", "none" },
                    new[] { "db_name", "model_name", "mam_id", "file_path", "file_duration_in_seconds", "interval", "detection_method" }.Select(k => (string)server.Requests["tasks"][k]));
                // This polls at most 100 times every 50 ms, about 5 s, and moves on even if the
                // task never completes, so the record checks fail instead.
                for (int i = 0; i < 100 && client.GetTaskById(task.id).status != "completed"; i++)
                    Thread.Sleep(50);

                var records = client.GetOpenClipEmbeddingRecords(db, 1, 100);
                Assert.NotEmpty(records);
                // Every record must belong to MAM id 8 and the video's path, and GetRecordCount
                // must equal the size of this page of up to 100.
                Assert.All(records, r => Assert.Equal(new object[] { 8, video }, new object[] { r.object_id, r.media_path }));
                Assert.Equal(records.Count, client.GetRecordCount(db, AIClient.CollectionType.OPEN_CLIP_EMBEDDINGS));

                // the request's limit goes as the group size
                var byPrompt = client.SearchPrompt(new AIClient.SearchRequest { dbName = db, prompt = "sea", page = 1, pageSize = 10, limit = 1 });
                Assert.Equal(new[] { "sea", "1" }, new[] { "prompt", "group_size" }.Select(k => (string)server.Requests["search/prompt"][k]));
                // The search returns one result for object 8 holding a single item, which fits the
                // group size of 1.
                Assert.Equal(8, byPrompt.results.Single().object_id);
                Assert.Single(byPrompt.results[0].items);
                client.SearchImageSimilarity(new AIClient.SearchRequest { dbName = db, base64Image = "AAEC", page = 1, pageSize = 1 });
                Assert.Equal("AAEC", (string)server.Requests["search/image-similarity"]["base64_string"]);

                Assert.Equal("Bir kırmızı araba", client.TranslateTrToEn("Bir kırmızı araba"));
            }
        }

        [Fact]
        public void SendAnEMailThroughSmtp()
        {
            using (SmtpServer server = new SmtpServer("mam@example.org", "secret"))
            {
                EmailSettings settings = new EmailSettings(true)
                {
                    MailServer = "127.0.0.1", PortNo = server.Port, UseSSL = false,
                    UserName = "mam@example.org", Password = "secret", ToAddress = "desk@example.org"
                };
                ObmenoEMail.Send(settings, "<b>Archive finished</b>", "Elnenor report");

                SmtpServer.Message mail = Assert.Single(server.Messages);
                // Only UserName carries this address in the settings, yet it shows up both as the
                // authenticated user and as the sender.
                Assert.Equal("mam@example.org", mail.User);
                Assert.Equal("mam@example.org", mail.From);
                Assert.Equal(new[] { "desk@example.org" }, mail.To);
                // Data is the raw message, so the subject appears as a header line and the HTML
                // body appears unescaped.
                Assert.Contains("Subject: Elnenor report", mail.Data);
                Assert.Contains("<b>Archive finished</b>", mail.Data);
            }
        }
    }
}
