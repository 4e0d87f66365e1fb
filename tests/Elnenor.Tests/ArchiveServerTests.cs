/*
 * Runs the archive server end to end over a loopback connection to a temporary archive project.
 * Each test builds a Mas fixture, whose constructor follows a fixed order: it adds the project
 * fields, registers two folder disks as the server's own, fills the static cluster settings and
 * mocked host services, starts the server and handshakes a client talker. The constructor then
 * blocks until the server answers with RefreshServers. Server replies arrive on the talker's event
 * thread and go into a queue, and WaitFor takes them out by type on the test thread. Dispose
 * releases everything and deletes the temporary root.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.MAM.Media;
using Elnenor.MAM.Media.Edit;
using Elnenor.MAM.Services;
using Elnenor.Servers;
using Elnenor.StorageManagement;
using Elnenor.Utility;
using Moq;
using Xunit;

namespace Elnenor.Tests
{
	/// <summary>
	/// The archive server (MAS) on port 6212 of a loopback address for a throwaway archive project,
	/// as a desktop client talks to it. Here the server runs as on a cluster node: its disks
	/// (two folders) are the ones the project lists, with their project folders made beforehand.
	/// The address is drawn from 127.0.0.0/8 (the cluster IP setting) so that another run of these
	/// tests on the machine has a listener of its own (the listeners reuse the port).
	/// </summary>
	public class ArchiveServerTests
	{
		/// <summary>
		/// Owns every resource of one test, and its constructor order matters: the disk list is
		/// saved only after the disks exist, and CasMultiArchiver is built only after the config
		/// and services are in place. The event handlers are attached before AddConnection, so no
		/// reply that arrives right after connecting goes unseen.
		/// </summary>
		sealed class Mas : IDisposable
		{
			/// <summary>
			/// One generator shared by all fixtures, so fixtures created in quick succession don't
			/// seed from the same clock value and draw the same address.
			/// </summary>
			static readonly Random s_Random = new Random();
			/// <summary>
			/// Each Next(1, 255) yields 1 to 254, so no octet is 0 or 255; an address looks like
			/// 127.38.201.7.
			/// </summary>
			public readonly string Address = "127." + s_Random.Next(1, 255) + "." + s_Random.Next(1, 255) + "." + s_Random.Next(1, 255);
			public readonly PgProject P = new PgProject();
			/// <summary>
			/// A unique folder, mas followed by 32 hex digits, holding the disks, input files,
			/// retrieve folder and the server's database directory; Dispose deletes it recursively.
			/// </summary>
			public readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mas" + Guid.NewGuid().ToString("N"))).FullName;
			public readonly MtsDisk DiskA, DiskB;
			public readonly CasMultiArchiver Server;
			public readonly CasTalker Client = new CasTalker(4);
			public readonly ElnenorConnection Connection;
			/// <summary>
			/// Set by the handshake handler on the talker's thread; the first test checks that the
			/// server reports itself there as MAS.
			/// </summary>
			public ElnenorConnection Accepted;
			public readonly CasField ShotDate;
			/// <summary>
			/// Filled from the client's event thread and drained by WaitFor on the test thread; the
			/// blocking collection carries the handoff between them.
			/// </summary>
			readonly BlockingCollection<CasArchivePackage> m_Packages = new BlockingCollection<CasArchivePackage>();

			public Mas()
			{
				P.Project.ProjectType = CasProjectType.ARCHIVE;
				P.Project.PutProjectValues(true);
				// the archive fields the server searches by number (the disk of a file, whether it has a
				// second copy) and a date of the footage
				Field(CFields.Elnenor_Archive_DiskSerialNumber, CasFieldType.Number, "Disk");
				Field(CFields.Elnenor_Asset_HasDoubleCopy, CasFieldType.Boolean, "Has double copy");
				ShotDate = Field(0, CasFieldType.Date, "Shot");
				// Runs after all three fields are added, so the project's field list includes
				// them.
				P.Project.LoadProjectFields();
				// The two serials are the values the tests assert on; for example, disk B's 7002
				// is the serial expected in asset metadata after archiving or moving.
				DiskA = Disk("A", 7001);
				DiskB = Disk("B", 7002);
				MtsArchiverServerInfo own = P.Project.ArchiveProject.ArchiveServerList.OwnServerInfo;
				own.DiskList.AddInOrder(DiskA);
				own.DiskList.AddInOrder(DiskB);
				// Persists the own server's disk list; the first test reloads it and expects the
				// serials in the order 7001, 7002.
				P.Project.ArchiveProject.SaveArchiveServer(own);

				// A fresh options object on each construction, so settings from an earlier fixture
				// don't carry over into this one.
				CasServersStatics.CONFIG = new CasAppOptions();
				CasServersStatics.CONFIG.SetValue("MultiEthernet", "");
				CasServersStatics.CONFIG.SetValue("MPSPortNumber", 6213);
				CasServersStatics.CONFIG.SetValue(CasServersStatics.ClusterEnable, true);
				CasServersStatics.CONFIG.SetValue(CasServersStatics.ClusterIP, Address);
				CasServersStatics.CONFIG.SetValue(CasServersStatics.Cluster_User, "cluster\\mas");
				// The server's database directory lies inside Root, so Dispose removes it too.
				CasServersStatics.CONFIG.SetValue(CasServersStatics.Cluster_MAS_Database_Directory, Root);

				// the host registers its informer (the client's talker) and its file format manager
				Mock<IApplicationInformer> informer = new Mock<IApplicationInformer>();
				// The server reaches the client's talker through the informer it is given, so
				// server and client share one CasTalker.
				informer.Setup(i => i.Talker).Returns(Client);
				Mock<IFileFormatManager> formats = new Mock<IFileFormatManager>();
				formats.Setup(f => f.CreateTrimmer(It.IsAny<int>())).Returns(new Mock<IFileTrimmer>().Object);
				// Clears registrations left by an earlier fixture before this one's file format
				// manager is registered for the server.
				ServiceLocator.ClearAll();
				ServiceLocator.RegisterService<IFileFormatManager>(formats.Object);
				Server = new CasMultiArchiver(6212, informer.Object);

				Client.OnHandShake += (t, c) => Accepted = c;
				Client.OnArchiveCommand += (t, c, o) => m_Packages.Add((CasArchivePackage)o);
				// A negative result from AddConnection fails the fixture before any handshake is
				// sent.
				Assert.True(Client.AddConnection(Address, 6212) >= 0);
				// The talker is new and has one connection, so index 0 is the one just added.
				Connection = Client.ElnenorConnections[0];
				// The handshake identity carries the project GUID, name, type and connection
				// string for the server.
				ElnenorConnection me = new ElnenorConnection();
				me.ComputerName = "editor-pc";
				me.ProjectID = P.Project.GUID;
				me.ProjectName = P.Name;
				me.ProjectType = CasProjectType.ARCHIVE;
				me.DatabaseInfo = new DatabaseInfo { ConnectionString = P.Database.ConnectionString };
				Client.Send(Connection, new CasCommand(CasCommandTypes.HandShake, MtsConverter.ToByteArray(me)));
				// the server's archiver for this client has read its disks
				WaitFor(CasArchiveCommand.RefreshServers);
			}

			CasField Field(int id, CasFieldType type, string name)
			{
				// Every field hangs off the project's root field; its first name slot gets the
				// display name.
				CasField field = new CasField { ID = id, GUID = Guid.NewGuid().ToString(), ParentFieldID = P.Project.RootField.ID, Type = type };
				field.Names[0] = name;
				// A zero id goes through P.Db.FieldAdd, while fixed ids use FieldAddWithID; only
				// ShotDate takes the zero path, and its ID is read later by the rule tests.
				Assert.True(id == 0 ? P.Db.FieldAdd(field) : P.Database.FieldAddWithID(field));
				return field;
			}

			MtsDisk Disk(string name, long serial)
			{
				// Name becomes the full folder path, and the tests build expected archive paths
				// from it; the project GUID subfolder is made up front to match
				// ProjectFolderExists.
				string folder = Path.Combine(Root, name);
				Directory.CreateDirectory(Path.Combine(folder, P.Project.GUID));
				return new MtsDisk { Name = folder, SerialNumber = serial, Type = MtsDiskType.Local, ProjectFolderExists = true };
			}

			public string NewFile(string name, string text)
			{
				// Source files are written under Root/in, outside both disks.
				string path = Path.Combine(Directory.CreateDirectory(Path.Combine(Root, "in")).FullName, name);
				File.WriteAllText(path, text);
				return path;
			}

			/// <summary>Sends a job as the archive project does (a delete goes as a JOB command).</summary>
			public void Send(CasArchiveCommand type, CasArchiveJob job)
			{
				CasArchivePackage package = new CasArchivePackage { Job = job, Type = type };
				CasCommandTypes command = type == CasArchiveCommand.Delete ? CasCommandTypes.JOB : CasCommandTypes.Command;
				Client.Send(Connection, new CasCommand(command, MtsConverter.ToByteArray(package)));
			}

			/// <summary>The next package of this type the server sends (queue notices pass by).</summary>
			public CasArchivePackage WaitFor(CasArchiveCommand type)
			{
				CasArchivePackage package;
				// Each take waits up to 20 seconds, and a package of another type is dropped, not
				// requeued, so the wait restarts. A caller awaiting two reply types must therefore
				// ask for them in arrival order.
				while (m_Packages.TryTake(out package, 20000))
					if (package.Type == type)
						return package;
				throw new TimeoutException("no " + type);
			}

			/// <summary>Archives a file of an asset to a disk and returns the server's result.</summary>
			public CasArchiveJob Archive(CasObject asset, string file, MtsDisk disk)
			{
				// The job names the asset by ID, GUID and owning project.
				CasArchiveJob job = new CasArchiveJob { Name = asset.ObjectName, ObjectID = asset.ObjectID, ObjectGUID = asset.GUID, OwnerProjectGUID = P.Project.GUID };
				job.ArcFile = true;
				job.ArchiveSourcePath = file;
				// Only the file name goes as destination; for example, "harbour.mxf" lands under
				// the disk's dated project folder, as the retrieve test expects.
				job.DestinationPath = Path.GetFileName(file);
				// The serial selects which of the two disks receives the file.
				job.DiskSerialNumber = disk.SerialNumber;
				Send(CasArchiveCommand.Archive, job);
				// Returns the job of the first Result package; any other package types received
				// first are discarded.
				return WaitFor(CasArchiveCommand.Result).Job;
			}

			public void Dispose()
			{
				// The client closes first, then the server, then the project and its database; the
				// folder is deleted last.
				Client.Dispose();
				Server.Dispose();
				P.Dispose();
				ServiceLocator.ClearAll();
				Directory.Delete(Root, true);
			}
		}

		[Fact]
		public void ServerStartsForTheProjectAndRegistersItsDisks()
		{
			using (Mas mas = new Mas())
			{
				// The handshake reply identifies the far side as MAS.
				Assert.Equal(CasProjectType.MAS, mas.Accepted.ProjectType);
				// Both the project pool and the ILM manager list are keyed by the project GUID
				// sent in the handshake.
				Assert.NotNull(mas.Server.ProjectPool[mas.P.Project.GUID]);
				Assert.NotNull(mas.Server.ILManagerList[mas.P.Project.GUID]);
				mas.P.Project.ArchiveProject.LoadArchiveServerAndDiskSets();
				MtsArchiverServerInfo own = mas.P.Project.ArchiveProject.ArchiveServerList.OwnServerInfo;
				// The disk list is reloaded from the project, so this checks what
				// SaveArchiveServer stored, in stored order.
				Assert.Equal(new long[] { 7001, 7002 }, own.DiskList.ConvertAll(d => d.SerialNumber));
				Assert.NotNull(mas.P.Db.ObjectPropertiesGet(own.Name, MtsStorageManagementKeys.ArchiveServerConnParam));
			}
		}

		[Fact]
		public void RemovingAProjectKeepsTheOtherProjects()
		{
			using (Mas mas = new Mas())
			{
				// A second project and its ILM manager are added straight into the server, so
				// removal has something to leave in place.
				MLProject other = new MLProject { GUID = Guid.NewGuid().ToString() };
				mas.Server.ProjectPool.Add(other);
				mas.Server.ILManagerList.Add(other.GUID, new MtsILManager(mas.Server, other.GUID));
				// the server lists the client's archiver just after the archiver has sent its disks
				Assert.True(System.Threading.SpinWait.SpinUntil(() => mas.Server.ArchiverCount == 1, 5000));

				mas.Server.RemoveProject(mas.Accepted, mas.P.Project);
				// The indexers yield null for a GUID they no longer hold.
				Assert.Null(mas.Server.ProjectPool[mas.P.Project.GUID]);
				Assert.Null(mas.Server.ILManagerList[mas.P.Project.GUID]);
				Assert.Equal(0, mas.Server.ArchiverCount);
				// The other project must still be the very instance added, not a reloaded copy.
				Assert.Same(other, mas.Server.ProjectPool[other.GUID]);
				Assert.NotNull(mas.Server.ILManagerList[other.GUID]);
			}
		}

		[Fact]
		public void AssetIsArchivedToADiskAndRetrieved()
		{
			using (Mas mas = new Mas())
			{
				CasObject asset = mas.P.Add("Harbour", CasObjectType.Asset);
				CasArchiveJob archived = mas.Archive(asset, mas.NewFile("harbour.mxf", "rushes"), mas.DiskB);
				Assert.True(archived.FileSuccess);
				DateTime today = DateTime.Now;
				// Files land under disk/project GUID/F/year/month/day with unpadded numbers; on 5
				// May the path uses the folders 5 and 5, not 05.
				string expected = Path.Combine(mas.DiskB.Name, mas.P.Project.GUID, "F", today.Year.ToString(), today.Month.ToString(), today.Day.ToString(), "harbour.mxf");
				// The server's path is normalised before it is compared.
				Assert.Equal(expected, Path.GetFullPath(archived.LocalArchiveSourcePath));
				Assert.Equal("rushes", File.ReadAllText(expected));

				CasObject read = mas.P.Reload(asset.ObjectID);
				// Reloading shows that the server wrote disk B's serial and the archived local
				// path into the asset's metadata.
				Assert.Equal(7002, read.Metadata.GetLong((int)MtFld.MTFLD_SOURCE_DISK_SERIAL_NUMBER));
				Assert.Equal(archived.LocalArchiveSourcePath, read.Metadata.GetFullLocalPath());

				// the client asks for the file by the path the asset records
				CasArchiveJob job = new CasArchiveJob { ObjectID = asset.ObjectID, ObjectGUID = asset.GUID, OwnerProjectGUID = mas.P.Project.GUID };
				job.ArchiveSourcePath = read.Metadata.GetFullPath();
				job.RetrieveFolder = Directory.CreateDirectory(Path.Combine(mas.Root, "out")).FullName;
				// A file with the same name already sits in the retrieve folder, so the server
				// must pick another name.
				File.WriteAllText(Path.Combine(job.RetrieveFolder, "harbour.mxf"), "older");
				mas.Send(CasArchiveCommand.Retrieve, job);
				CasArchiveJob retrieved = mas.WaitFor(CasArchiveCommand.RetrieveResult).Job;
				Assert.True(retrieved.RetFile);
				// The retrieved copy takes the #1 suffix beside the existing file, and its content
				// is the archived one.
				Assert.Equal(Path.Combine(job.RetrieveFolder, "harbour#1.mxf"), Path.GetFullPath(retrieved.DestinationPath));
				Assert.Equal("rushes", File.ReadAllText(retrieved.DestinationPath));
			}
		}

		[Fact]
		public void DiskContentsMoveToTheOtherDiskWithTheAssetsSharingTheFile()
		{
			using (Mas mas = new Mas())
			{
				CasObject asset = mas.P.Add("Harbour", CasObjectType.Asset);
				CasArchiveJob archived = mas.Archive(asset, mas.NewFile("harbour.mxf", "rushes"), mas.DiskA);
				CasObject sharing = mas.P.Add("Harbour cut", CasObjectType.Asset);
				// The second asset points at the same archived file through its UNC source field,
				// so moving the disk must update it as well.
				sharing.Metadata.EnsureAddItem((int)MtFld.MTFLD_ARCHIVED_SOURCE_UNC, archived.ArchiveSourcePath);
				Assert.True(sharing.Save());

				// Removing disk A makes the server move its contents to the remaining disk, and
				// the test waits for MoveResult before checking.
				mas.Send(CasArchiveCommand.RemoveDisk, new CasArchiveJob { DiskSerialNumber = mas.DiskA.SerialNumber, OwnerProjectGUID = mas.P.Project.GUID });
				mas.WaitFor(CasArchiveCommand.MoveResult);

				// Both disk names are Root plus one letter, so swapping the prefix maps a path
				// such as Root/A/guid/F/… to Root/B/guid/F/….
				string moved = mas.DiskB.Name + archived.LocalArchiveSourcePath.Substring(mas.DiskA.Name.Length);
				Assert.False(File.Exists(archived.LocalArchiveSourcePath));
				Assert.Equal("rushes", File.ReadAllText(moved));
				foreach (int id in new[] { asset.ObjectID, sharing.ObjectID })
				{
					CasObject read = mas.P.Reload(id);
					// Each asset sharing the file gets the moved path and disk B's serial.
					Assert.Equal(moved, read.Metadata.GetString((int)MtFld.MTFLD_ARCHIVED_SOURCE_PATH));
					Assert.Equal(7002, read.Metadata.GetLong((int)MtFld.MTFLD_SOURCE_DISK_SERIAL_NUMBER));
				}
				mas.P.Project.ArchiveProject.LoadArchiveServerAndDiskSets();
				// After reloading, disk 7001 stays listed but is in the Removed state.
				Assert.Equal(MtsDiskState.Removed, mas.P.Project.ArchiveProject.ArchiveServerList.GetDiskBySerialNumber(7001).State);
			}
		}

		[Fact]
		public void ArchivedFilesAreDeletedAndProjectStatisticsCountWhatIsLeft()
		{
			using (Mas mas = new Mas())
			{
				// The two files are 5 and 3 bytes long, so the statistics can tell which one is
				// left.
				CasArchiveJob first = mas.Archive(mas.P.Add("One", CasObjectType.Asset), mas.NewFile("one.mxf", "12345"), mas.DiskA);
				CasArchiveJob second = mas.Archive(mas.P.Add("Two", CasObjectType.Asset), mas.NewFile("two.mxf", "123"), mas.DiskB);

				// Send posts a delete as a JOB command; the server finds the file by the job's
				// local path.
				mas.Send(CasArchiveCommand.Delete, new CasArchiveJob { ObjectID = first.ObjectID, OwnerProjectGUID = mas.P.Project.GUID, LocalArchiveSourcePath = first.LocalArchiveSourcePath });
				Assert.Equal(CasMasError.None, mas.WaitFor(CasArchiveCommand.DeleteResult).Job.ErrorCode);
				Assert.False(File.Exists(first.LocalArchiveSourcePath));
				Assert.True(File.Exists(second.LocalArchiveSourcePath));

				mas.Send(CasArchiveCommand.ProjectStatistics, new CasArchiveJob { OwnerProjectGUID = mas.P.Project.GUID });
				// The reply has the same type as the request, and the figures travel in its Tag.
				CasProjectStatistics statistics = (CasProjectStatistics)mas.WaitFor(CasArchiveCommand.ProjectStatistics).Tag;
				Assert.Equal(mas.P.Project.GUID, statistics.ProjectID);
				Assert.Equal(1, statistics.FileCount);
				// Only the 3-byte "123" file remains, so the count is 1 and the size is 3.
				Assert.Equal(3, statistics.TotalSize);
			}
		}
		[Fact]
		public void IlmRuleMakesDoubleCopiesOfTheOldAssets()
		{
			using (Mas mas = new Mas())
			{
				CasObject old = mas.P.Add("Old harbour", CasObjectType.Asset);
				old.AssetType = CasObjectType.Video;
				old.Metadata.AddCreationMetadata();
				// The shot dates fall on either side of the rule's one-year cutoff: 2010 is older,
				// now is not.
				old.Metadata.AddItem(mas.ShotDate.ID, new DateTime(2010, 5, 1));
				Assert.True(old.Save());
				CasObject recent = mas.P.Add("New harbour", CasObjectType.Asset);
				recent.AssetType = CasObjectType.Video;
				recent.Metadata.AddCreationMetadata();
				recent.Metadata.AddItem(mas.ShotDate.ID, DateTime.Now);
				Assert.True(recent.Save());
				mas.Archive(old, mas.NewFile("old.mxf", "2010"), mas.DiskA);
				mas.Archive(recent, mas.NewFile("new.mxf", "now"), mas.DiskA);

				MtsILMRule rule = new MtsILMRule { Name = "Old footage to B", ActionType = MtsILMActionType.DoubleCopy };
				rule.DiskList.Add(mas.DiskB);
				// The rule matches assets whose shot date is less than one year before now, and
				// its double copies go to disk B.
				rule.SearchParam = new CasSearch { SearchType = CasSearchType.Advanced, CriteriaList = new System.Collections.ArrayList { new CasCriteria { Field = mas.ShotDate, CriteriaType = CasCriteriaType.Less, FirstValue = DateTime.Now.AddYears(-1) } } };
				mas.P.Project.ArchiveProject.ILMRuleList.Add(rule);
				// The rule is saved before it is run, because the run command names it by GUID
				// only.
				mas.P.Project.ArchiveProject.SaveILMRules(false);
				mas.Send(CasArchiveCommand.RunILMRuleNow, new CasArchiveJob { ILMRuleGUID = rule.GUID });

				CasArchiveJob copy = mas.WaitFor(CasArchiveCommand.Result).Job;
				// Only the old asset matches, so the first Result is its double copy.
				Assert.Equal(CasArchiveCommand.DoubleCopy, copy.Task);
				Assert.Equal(old.ObjectID, copy.ObjectID);
				CasObject read = mas.P.Reload(old.ObjectID);
				string second = read.Metadata.GetString((int)MtFld.MTFLD_DOUBLE_COPY_SOURCE_LOCAL_PATH);
				// The second copy's local path lies on disk B and holds the old file's content.
				Assert.StartsWith(mas.DiskB.Name, Path.GetFullPath(second));
				Assert.Equal("2010", File.ReadAllText(second));
				// The rule is recorded on the matched asset only; the recent one stays unmarked.
				Assert.True(MtsILManager.CheckedAppliedBefore(read, rule));
				Assert.False(MtsILManager.CheckedAppliedBefore(mas.P.Reload(recent.ObjectID), rule));
				// a Today criterion with no day offset matches the footage shot today
				MtsILMRule today = new MtsILMRule { SearchParam = new CasSearch { CriteriaList = new System.Collections.ArrayList { new CasCriteria { Field = mas.ShotDate, CriteriaType = CasCriteriaType.Today, FirstValue = "0" } } } };
				// CheckRule is evaluated in process against the reloaded asset, without the
				// server.
				Assert.True(today.CheckRule(mas.P.Reload(recent.ObjectID)));
			}
		}

		[Fact]
		public void IlmRuleTextCriterionNotAndNotContainFailOnAnEqualValue()
		{
			// Exact matches values that differ only in case, so this comparison ignores case; Not
			// and NotContain then both fail on such an equal value, and Not succeeds on a
			// different one.
			Assert.True(MtsILMRule.CompareString("Harbour", "harbour", CasCriteriaType.Exact, false));
			Assert.False(MtsILMRule.CompareString("Harbour", "harbour", CasCriteriaType.Not, false));
			Assert.False(MtsILMRule.CompareString("Harbour", "harbour", CasCriteriaType.NotContain, false));
			Assert.True(MtsILMRule.CompareString("Harbour", "market", CasCriteriaType.Not, false));
		}
	}
}
