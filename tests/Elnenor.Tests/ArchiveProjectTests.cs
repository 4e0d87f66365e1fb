using System;
using System.Collections.Concurrent;
using System.IO;
using System.Windows.Forms;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.MAM.Media;
using Elnenor.MAM.Media.Edit;
using Elnenor.MAM.Services;
using Elnenor.MAM.UI;
using Elnenor.Media.Transcode;
using Elnenor.Servers;
using Elnenor.Servers.MPS;
using Elnenor.StorageManagement;
using Elnenor.Utility;
using Moq;
using Xunit;

namespace Elnenor.Tests
{
    /// <summary>
    /// A desktop client's archive project (CasArchiveProject) archives, retrieves and deletes an
    /// asset through the archive server (CasMultiArchiver) on port 6212 of a loopback address
    /// (drawn from 127.0.0.0/8, so that another run on the machine has its own listener), whose
    /// disk is a folder the project lists.
    /// </summary>
    public class ArchiveProjectTests : IDisposable
    {
        static readonly Random s_Random = new Random();
        readonly string m_Address = "127." + s_Random.Next(1, 255) + "." + s_Random.Next(1, 255) + "." + s_Random.Next(1, 255);
        readonly PgProject P = new PgProject();
        readonly string m_Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "arc" + Guid.NewGuid().ToString("N"))).FullName;
        readonly CasTalker m_Client = new CasTalker(4);
        readonly CasMultiArchiver m_Server;
        readonly BlockingCollection<CasArchivePackage> m_Answers = new BlockingCollection<CasArchivePackage>();

        public ArchiveProjectTests()
        {
            P.Project.ProjectType = CasProjectType.ARCHIVE;
            P.Project.PutProjectValues(true);
            P.Project.CurrentUser = new CasUser { UserID = "u1", Username = "archivist", SecurityLevel = CasSecurityLevel.Administrator };
            string disk = Path.Combine(m_Root, "disk");
            Directory.CreateDirectory(Path.Combine(disk, P.Project.GUID));
            MtsArchiverServerInfo own = P.Project.ArchiveProject.ArchiveServerList.OwnServerInfo;
            own.DiskList.AddInOrder(new MtsDisk { Name = disk, SerialNumber = 7101, Type = MtsDiskType.Local, ProjectFolderExists = true });
            P.Project.ArchiveProject.SaveArchiveServer(own);

            CasServersStatics.CONFIG = new CasAppOptions();
            CasServersStatics.CONFIG.SetValue("MultiEthernet", "");
            CasServersStatics.CONFIG.SetValue(CasServersStatics.ClusterEnable, true);
            CasServersStatics.CONFIG.SetValue(CasServersStatics.ClusterIP, m_Address);
            CasServersStatics.CONFIG.SetValue(CasServersStatics.Cluster_User, "cluster\\mas");
            CasServersStatics.CONFIG.SetValue(CasServersStatics.Cluster_MAS_Database_Directory, m_Root);

            // the application's part: its talker, its archive helper, its file formats, its user
            // (the server registers the informer it is given)
            Mock<IApplicationInformer> informer = new Mock<IApplicationInformer>();
            informer.Setup(i => i.Talker).Returns(m_Client);
            informer.Setup(i => i.MetadataEntry(It.IsAny<MLProject>(), It.IsAny<CasObject>())).Returns(true);
            // the user agrees to delete an archived file
            informer.Setup(i => i.MsgBox(It.IsAny<object>(), It.IsAny<string>(), It.IsAny<string>(), MessageBoxIcon.Warning, MessageBoxButtons.YesNo)).Returns(DialogResult.Yes);
            Mock<IUserInterfaceService> ui = new Mock<IUserInterfaceService>();
            ui.Setup(u => u.MessageBox).Returns(new Mock<IMessageBox>().Object);
            Mock<IFileFormatManager> formats = new Mock<IFileFormatManager>();
            formats.Setup(f => f.CreateTrimmer(It.IsAny<int>())).Returns(new Mock<IFileTrimmer>().Object);
            ServiceLocator.ClearAll();
            ServiceLocator.RegisterService<IFileFormatManager>(formats.Object);
            ServiceLocator.RegisterService<IArchiveHelper>(new MtsArchiveHelper());
            ServiceLocator.RegisterService<IUserInterfaceService>(ui.Object);
            m_Server = new CasMultiArchiver(6212, informer.Object);

            // the client logs in to the server with its project's database
            System.Threading.ManualResetEvent accepted = new System.Threading.ManualResetEvent(false);
            m_Client.OnHandShake += (t, c) => accepted.Set();
            m_Client.OnArchiveCommand += (t, c, o) => m_Answers.Add((CasArchivePackage)o);
            Assert.True(m_Client.AddConnection(m_Address, 6212) >= 0);
            ElnenorConnection me = new ElnenorConnection();
            me.ComputerName = "editor-pc";
            me.ProjectID = P.Project.GUID;
            me.ProjectName = P.Name;
            me.ProjectType = CasProjectType.ARCHIVE;
            me.DatabaseInfo = new DatabaseInfo { ConnectionString = P.Database.ConnectionString };
            m_Client.Send(m_Client.ElnenorConnections[0], new CasCommand(CasCommandTypes.HandShake, MtsConverter.ToByteArray(me)));
            // the server answers with its name, by which the project finds its connection
            Assert.True(accepted.WaitOne(20000));
            WaitFor(CasArchiveCommand.RefreshServers);
            P.Project.ArchiveProject.LoadArchiveServerAndDiskSets();
        }

        public void Dispose()
        {
            m_Client.Dispose();
            m_Server.Dispose();
            P.Dispose();
            ServiceLocator.ClearAll();
            Directory.Delete(m_Root, true);
        }

        /// <summary>The next package of this type the server sends (queue notices pass by).</summary>
        CasArchivePackage WaitFor(CasArchiveCommand type)
        {
            CasArchivePackage package;
            while (m_Answers.TryTake(out package, 20000))
                if (package.Type == type)
                    return package;
            throw new TimeoutException("no " + type);
        }

        [Fact]
        public void AssetIsArchivedRetrievedAndDeletedThroughTheArchiveProject()
        {
            CasArchiveProject archive = P.Project.ArchiveProject;
            CasObject bin = P.Add("Rushes", CasObjectType.Bin);
            string source = Path.Combine(Directory.CreateDirectory(Path.Combine(m_Root, "in")).FullName, "harbour.mxf");
            File.WriteAllText(source, "rushes");
            CasObject clip = P.Add("Harbour", CasObjectType.Asset, bin);
            clip.AssetType = CasObjectType.Video;
            clip.ObjectSubType = CasObjectType.Asset;
            clip.Metadata.AddItem(CasMetadataType.UNCFullPath, source);
            Assert.True(clip.Save());

            // the asset is archived as a new asset of the bin, its file copied to the disk
            Assert.Equal(0, archive.Archive(clip, bin, new MtsArchiveParams(), false, false, null));
            CasArchiveJob archived = WaitFor(CasArchiveCommand.Result).Job;
            Assert.True(archived.FileSuccess);
            Assert.Equal("rushes", File.ReadAllText(archived.LocalArchiveSourcePath));
            CasObject copy = P.Reload(archived.ObjectID);
            Assert.Equal(bin.ObjectID, P.Db.ObjectGetParentID(copy.ObjectID));
            Assert.Equal(7101, copy.Metadata.GetLong((int)BuiltinFields.ArchiveDiskSerial));

            // retrieved into a folder named with '\\', as the archive project names folders (under
            // MONO_IOMAP=all that is the folder here), as a new asset of the bin
            string folder = Directory.CreateDirectory(Path.Combine(m_Root, "out")).FullName;
            CasRetrieveParam retrieve = new CasRetrieveParam { FolderPath = folder.Replace('/', '\\'), SelectedBin = bin };
            retrieve.RetrieveObjList.Add(copy);
            CasArchiveProject.retriever(retrieve);
            CasArchiveJob retrieved = WaitFor(CasArchiveCommand.RetrieveResult).Job;
            Assert.Equal("rushes", File.ReadAllText(Path.Combine(folder, "Harbour.mxf")));

            // the retrieved asset still names the archived file, so only the object goes
            archive.Delete(copy, null, true);
            Assert.Null(P.Db.ObjectGet(copy.ObjectID));
            Assert.True(File.Exists(archived.LocalArchiveSourcePath));
            // with the last asset naming it, the server deletes the file; its proxy, which
            // another record names too, stays
            string proxy = Path.Combine(m_Root, "harbour_proxy.mp4");
            File.WriteAllText(proxy, "proxy");
            CasObject last = P.Reload(retrieved.ObjectID);
            foreach (CasObject named in new[] { last, P.Add("Harbour proxy", CasObjectType.Asset, bin) })
            {
                named.Metadata.AddItem((int)BuiltinFields.ArchiveProxyPath, proxy.Replace('/', '\\'));
                Assert.True(named.Save());
            }
            archive.Delete(last, null, true);
            Assert.Equal(CasMasError.None, WaitFor(CasArchiveCommand.DeleteResult).Job.ErrorCode);
            Assert.False(File.Exists(archived.LocalArchiveSourcePath));
            Assert.True(File.Exists(proxy));
        }

        [Fact]
        public void TranscodeAsANewAssetAddsItToTheAssetsBin()
        {
            CasObject bin = P.Add("Rushes", CasObjectType.Bin);
            CasObject other = P.Add("Finished", CasObjectType.Bin);
            CasObject clip = SavedVideoClip(bin);
            MtsTranscodeProfile profile = TranscodeTests.H264Profile();

            // the asset stays as it is, the new one joins it; a target bin set without the
            // different-target-bin flag, whose rights were not checked, gets nothing
            TranscodeHelper.Transcode(clip, new MtsTranscodeSettings { VideoProfile = profile, MPSName = m_Address, TargetBin = other }, false);
            Assert.Equal(2, P.Db.ObjectGetChildCount(bin.ObjectID));
            Assert.Equal(0, P.Db.ObjectGetChildCount(other.ObjectID));
        }

        /// <summary>A saved video asset "Harbour" of the bin, its file harbour.mxf in the root.</summary>
        private CasObject SavedVideoClip(CasObject bin)
        {
            CasObject clip = P.Add("Harbour", CasObjectType.Asset, bin);
            clip.AssetType = CasObjectType.Video;
            clip.Metadata.AddItem(CasMetadataType.UNCFullPath, Path.Combine(m_Root, "harbour.mxf"));
            Assert.True(clip.Save());
            return clip;
        }

        /// <summary>
        /// A transcode whose creation mode picks no archive disk (neither transcode nor create,
        /// or changing the source of an asset whose disk is not known) is refused with a message
        /// and sends nothing; the asset is not marked archived.
        /// </summary>
        [Fact]
        public void TranscodeWithoutADiskIsRefused()
        {
            CasObject bin = P.Add("Rushes", CasObjectType.Bin);
            CasObject clip = SavedVideoClip(bin);
            MtsTranscodeProfile profile = TranscodeTests.H264Profile();

            // the application's part: the messages' texts
            TranscodeHelper.LoadLanguageText();
            foreach (AssetCreationMode mode in new[] { AssetCreationMode.DoNotTranscodeAndDoNotCreate, AssetCreationMode.ChangeSource })
            {
                Assert.False(TranscodeHelper.Transcode(clip, new MtsTranscodeSettings { VideoProfile = profile, MPSName = m_Address, AssetCreation = mode }, false));
                Assert.Equal(1, P.Db.ObjectGetChildCount(bin.ObjectID));
                Assert.False(P.Reload(clip.ObjectID).StatusContains(CasObjectStatus.Archived));
            }
        }
    }
}
