/*
 * Keeps the server-side state for one connected client of a project on this archive server. Jobs
 * go into a synchronized queue through AddQueue, and a background thread runs Archiver. A
 * manual-reset event acts as a gate, which PauseArchiver resets and StartArchiver sets. When the
 * connection is online, the constructor records the session users, reconciles local drives with
 * the project's archive-server record, tells the client to connect its archive folder, and opens
 * process-server connections. Other methods create temp and archive folders and set folder and
 * share permissions.
 */
using System;
using System.Collections;
using System.Management;
using System.ServiceProcess;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using System.Linq;

using Elnenor.Library;
using Elnenor.Library.Database;
using Elnenor.Library.Enums;
using Elnenor.StorageManagement;
using Elnenor.MAM.Services;
using Elnenor.Utility;
using Elnenor.Servers;
using Elnenor.Win32.Security;
using Elnenor.Win32.Network;
using Elnenor.Extensions;
using Elnenor.MAM.Media;
using Elnenor.MAM.Media.Edit;

namespace Elnenor.Servers
{
	public partial class CasArchiveServerManager : IDisposable
	{
		/// <summary>
		/// CasInitializer replaces this with a Queue.Synchronized wrapper, so callers of AddQueue
		/// and the archiver thread can share it without their own locking.
		/// </summary>
		private Queue m_ArcQueue = null;
		private Thread m_TheadArchiver = null;
		private CasArchiveJob m_CurrentJob = null;
		private CasArchiveJob m_LastJob = null;
		private FileInfo m_CurrentFileInfo = null;
		/// <summary>
		/// Created signaled, so the gate starts open; PauseArchiver and StartArchiver toggle it.
		/// </summary>
		private ManualResetEvent m_MREArchiveController;
		private CasMultiArchiver m_CasMultiArchiver = null;
		private ElnenorConnection m_OwnerElnenorConnection = null;
		private ElnenorConnection m_MPSElnenorConnection = null;
		private IFileTrimmer m_Trimmer = null;
		private FileCopyClass m_FileCopyClass = null;
		private CasSession m_CasSession = null;
		private CasConnecterUserCollection m_SessionUsers = null;
		private MtsDisk m_curDisc = null;
		private bool m_blnDispose = false;
		private bool m_blnCancelMoveContens = false;
		private bool m_isLocal = false;
		private bool m_bSendStatus = false;
		/// <summary>
		/// The MPSObjectGUIDs getter returns this same list instance, so callers who change it
		/// change the manager's state.
		/// </summary>
		private List<int> m_MPSObjectGUIDs = new List<int>();
		private bool m_thIsRunning = false;
		/// <summary>
		/// Holds -1 until a value is assigned through MPSConnectionIndex.
		/// </summary>
		private int m_MPSConnectionIndex = -1;
		/// <summary>
		/// Cache for OwnerProject, filled on the first read that finds the project in the pool.
		/// </summary>
		private Elnenor.Library.MLProject m_OwnerProject = null;
		private bool m_blnCanceling = false;
		private IAVEditWrapper m_edit=null;
		private object m_SynchSendResult=new object();


		private MtsFileSignatureWorker m_FileSignatureWorker = null;
		private PridaRex.Utilities.AIClient m_AIClient = null;

		private CasDirectoryInfo m_CasDirectoryInfo = null;
		private CasProjectStatistics m_ProjectStatistics = null;
		
		public List<int> MPSObjectGUIDs
		{
			get{ return m_MPSObjectGUIDs;}
		}
		public long SentTranscodedItemCount{get;set;}
		public DateTime DateDisconnected{get;set;}
		
		/// <summary>
		/// All setup happens in CasInitializer; any exception there is logged and rethrown, so
		/// construction fails instead of returning a manager.
		/// </summary>
		public CasArchiveServerManager(CasMultiArchiver multiArchiver, ElnenorConnection elnenorConn)
		{
			CasInitializer(multiArchiver, elnenorConn);
		}

		/// <summary>
		/// The queue and gate are created before the archiver thread starts, so the thread sees
		/// them. The online steps run in a fixed order: users, then disks (which saves and
		/// broadcasts RefreshServers), then the connect-folder message, then process servers.
		/// connectMPSes sleeps at least 2.5 s, so building an online manager blocks the caller for
		/// that long.
		/// </summary>
		private void CasInitializer(CasMultiArchiver multiArchiver, ElnenorConnection elnenorConn)
		{
			try
			{
				m_OwnerElnenorConnection = elnenorConn;
				m_CasMultiArchiver = multiArchiver;
                m_ArcQueue = new Queue();
				// Only the wrapper is kept; the plain queue is not referenced directly afterwards.
				m_ArcQueue = Queue.Synchronized(m_ArcQueue);

				m_thIsRunning = true;
				m_MREArchiveController = new ManualResetEvent(true);

				m_TheadArchiver = new System.Threading.Thread(new ThreadStart(Archiver));
				m_TheadArchiver.Name = "Archiver_Thread(" + elnenorConn.ComputerName + ")";
				m_TheadArchiver.Priority = ThreadPriority.AboveNormal;
				// As a background thread, it does not keep the process alive at shutdown.
				m_TheadArchiver.IsBackground = true;
				m_TheadArchiver.Start();
				m_bSendStatus = false;

				m_CasDirectoryInfo = new CasDirectoryInfo();
				m_CasDirectoryInfo.OnDirInfoFound += new CasDirectoryInfo.CasDirectoryEventHandler(m_CasDirectoryInfo_OnDirInfoFound);

                var fileFormatMgr = ServiceLocator.GetService<IFileFormatManager>();

				if (fileFormatMgr==null)
				{
					MultiArchiver.WriteLog(null, "CasArchiveServerManager.CasInitializer : File Format  Manager is null", EventLogEntryType.Error);
				}
	
	            m_Trimmer = fileFormatMgr.CreateTrimmer(-1);
				m_Trimmer.ProgressChanged += new TrimEventHander(m_TrimManager_OnProgress);
				m_Trimmer.Finished += new TrimEventHander(m_TrimManager_OnStop);

				m_FileCopyClass = new FileCopyClass();
				m_FileCopyClass.OnProgress += new FileCopyClassEventHander(m_FileCopyClass_OnProgress);

				m_CasSession = new CasSession();
				m_CasSession.OnError += new OnErrorEventHandler(m_CasSession_OnError);
				m_CasSession.OnInformation += new OnInformaionEventHandler(m_CasSession_OnInformation);

				m_SessionUsers = new CasConnecterUserCollection();

				// True only when the configured IP equals the loopback constant.
				m_isLocal = (CasServersStatics.IP == CasServersStatics.LOCALHOST_IP);

				// An offline connection skips user, disk and process-server setup; the remaining
				// helpers are still created.
				if (elnenorConn.Online)
				{
					SetConnecterUsers();
					loadDiskToArchiveServerInfo();
					SendConnectionAction(m_OwnerElnenorConnection);
					connectMPSes();
				}

				m_FileSignatureWorker = new MtsFileSignatureWorker();
			}
			catch(Exception exc)
			{
				// Logs the exception text and stack trace, then rethrows with a bare throw so the
				// original stack is kept.
				MultiArchiver.WriteLog(null, "CasArchiveServerManager.CasInitializer" + exc.ToString() + "    \r\n" + exc.StackTrace, EventLogEntryType.Error);
				throw;
			}
		}

		public bool DisposeMe
		{
			get
			{
				return m_blnDispose;
			}
			set
			{
				m_blnDispose = value;
			}
		}
		
		/// <summary>
		/// Returns null while no owner project can be resolved; otherwise getOwnerServerInfo
		/// supplies this server's record.
		/// </summary>
		public MtsArchiverServerInfo OwnServerInfo
		{
			get
			{
				if (OwnerProject != null)
				{
					return getOwnerServerInfo();
				}
				return null;

			}
		}

		/// <summary>
		/// Resolves lazily. While the cache is null, every read looks the project up in the
		/// multi-archiver's pool by the owner connection's ProjectID, until a non-null project is
		/// cached.
		/// </summary>
		public MLProject OwnerProject
		{
			get
			{
				if (m_OwnerProject != null)
				{
					return m_OwnerProject;
				}
				m_OwnerProject = MultiArchiver.ProjectPool[m_OwnerElnenorConnection.ProjectID]; 
				return m_OwnerProject;
			}

		}

		public ICasProjectDatabase OwnerDatabase
		{
			get
			{
				if (OwnerProject != null)
				{
					return OwnerProject.Database;
				}
				return null;
			}
		}

		public string ReplaceIPString
		{
			get
			{
				return MultiArchiver.ReplaceIPString;
			}
		}

		public int MPSConnectionIndex
		{
			get
			{
				return m_MPSConnectionIndex;
			}
			set
			{
				m_MPSConnectionIndex = value;
			}
		}

		public ElnenorConnection OwnerElnenorConnection
		{
			get
			{
				return m_OwnerElnenorConnection;
			}
			set
			{
				m_OwnerElnenorConnection = value;
			}
		}

		public ElnenorConnection MPSElnenorConnection
		{
			get
			{
				return m_MPSElnenorConnection;
			}
			set
			{
				m_MPSElnenorConnection = value;
			}
		}

		public string CurrentObjectID
		{
			get
			{
				return CurrentJob.ObjectGUID;
			}
		}
		
		public FileInfo CurrentFileInfo
		{
			get
			{
				return m_CurrentFileInfo;
			}
			set
			{
				m_CurrentFileInfo = value;
			}
		}

        public MtsDisk CurrentDisk
		{
			get
			{
				return m_curDisc;
			}
			set
			{
				m_curDisc = value;
			}
		}

		internal CasArchiveJob LastJob
		{
			get
			{
				return m_LastJob;
			}
			set
			{
				m_LastJob = value;
			}
		}

        public CasArchiveJob CurrentJob
		{
			get
			{
				return m_CurrentJob;
			}
			set
			{
				m_CurrentJob = value;
			}
		}

		/// <summary>
		/// Reads false when no configuration is loaded, instead of throwing.
		/// </summary>
		public bool ClusterEnabled
		{
			get
			{
				if (CasServersStatics.CONFIG == null)
				{
					return false;
				}
				return CasServersStatics.CONFIG.GetBooleanValue(CasServersStatics.ClusterEnable);
			}
		}

		/// <summary>
		/// Reads false when no configuration is loaded, instead of throwing.
		/// </summary>
		public bool AutoFolderCreation
		{
			get
			{
				if (CasServersStatics.CONFIG == null)
				{
					return false;
				}
				return CasServersStatics.CONFIG.GetBooleanValue(CasServersStatics.AutoFolderCreation);
			}
		}
			
		
		private CasMultiArchiver MultiArchiver
		{
			get
			{
				return m_CasMultiArchiver;
			}
		}

		private CasTalker Talker
		{
			get
			{
				return this.MultiArchiver.Talker;
			}
		}

		private NetworkResourceFinder m_NetworkResourceFinder
		{
			get
			{
				return this.MultiArchiver.NetworkResourceFinder;
			}
		}

		private string m_FullComputerName
		{
			get
			{
				return MultiArchiver.FullComputerName;
			}
		}


		//sete job ekleme
        public void AddQueue(CasArchiveJob Job)
		{
            // The synchronized wrapper makes this call usable from any thread.
            m_ArcQueue.Enqueue(Job);
		}

		/// <summary>
		/// Reloads the process-server names from the project's PROCESS_SERVER_NAMES property and
		/// then reconnects. For example, "A;B" becomes two names. An empty or missing value keeps
		/// the existing list. Errors go to the application informer and are not passed to the
		/// caller.
		/// </summary>
		private void updateMPSes()
		{
			try
			{
				if (OwnerProject != null)
				{
					string MPSNames = (string)OwnerDatabase.ObjectPropertiesGet(OwnerProject.GUID, CasStatics.PROCESS_SERVER_NAMES);
					if (!string.IsNullOrEmpty(MPSNames))
					{
						// Split keeps empty entries, so "A;;B" or a trailing ';' also adds an
						// empty name.
						string[] names = MPSNames.Split(new char[] { ';' });
						OwnerProject.ProcessServerNames.Clear();
						foreach (string name in names)
						{
							OwnerProject.ProcessServerNames.Add(name);
						}
					}
				}

				connectMPSes();
			}
			catch (Exception exc)
			{
				ServiceLocator.GetService<Elnenor.Library.IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(exc));
			}
		}

		/// <summary>
		/// Reloads the archive servers and disk sets with tape library initialization on, then
		/// reconnects all archive-server folders; it returns quietly when there is no project.
		/// </summary>
		private void updateMASes()
		{
			try
			{
                if (OwnerProject == null)
                {
                    return;
                }

				OwnerProject.ArchiveProject.TapeLibraryInitialize = true;
				OwnerProject.ArchiveProject.LoadArchiveServerAndDiskSets();

				OwnerProject.ArchiveProject.ConnectAllArchiveServersFolderWithDelegate();
			}
			catch (Exception exc)
			{
                ServiceLocator.GetService<Elnenor.Library.IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(exc));
			}
		}

		/// <summary>
		/// Connects one named process server. A missing or non-positive MPSPortNumber skips it.
		/// Alternative IPs come from PROCESS_SERVER_ALTERNATIVEIPS split on ';', and stay null when
		/// that value is empty. The 1 s pause happens only when AddConnection returns a
		/// non-negative result.
		/// </summary>
		private void connectMPS(string Name)
		{
			int port = CasServersStatics.CONFIG.GetIntValue("MPSPortNumber");
			
			if (port <= 0)
			{
				return;
			}
			object objAlternativeIPs = OwnerProject.Database.ObjectPropertiesGet(Name, CasStatics.PROCESS_SERVER_ALTERNATIVEIPS);
			List<string> ipList = null;
			if (objAlternativeIPs != null && !string.IsNullOrEmpty(objAlternativeIPs.ToString()))
			{
				ipList = objAlternativeIPs.ToString().Split(";");
			}
			if (Talker.AddConnection(Name, ipList, port) >= 0)
			{
				Thread.Sleep(1000);
			}
		}

		private void connectMPSes()
		{
            // Fixed delay of 2.5 s on the calling thread before any connection is attempted.
            Thread.Sleep(2500);

			int port = CasServersStatics.CONFIG.GetIntValue("MPSPortNumber");
			
			if (port <= 0)
			{
				return;
			}
			
			// This brace-less if guards the whole foreach below.
			if (OwnerProject != null)
			foreach (string name in OwnerProject.ProcessServerNames)
			{
				object objAlternativeIPs= OwnerProject.Database.ObjectPropertiesGet(name, CasStatics.PROCESS_SERVER_ALTERNATIVEIPS);
				List<string> ipList = null; 
				if (objAlternativeIPs != null && !string.IsNullOrEmpty(objAlternativeIPs.ToString()))
				{
					ipList = objAlternativeIPs.ToString().Split(";");
				}

				Talker.AddConnection(name,ipList, port);
				Thread.Sleep(100);
			}

			// Also connects to this machine, by full computer name and without alternative IPs,
			// when the process-server service exists and is running.
			if(CasServiceManager.ExistsAndRunning(CasServersStatics.ELNENOR_PROCESS_SERVER_NAME))
			{
				Talker.AddConnection(m_FullComputerName, port);
			}

			// Next, every Talker connection flagged MPSExists gets a process-server connection to
			// its computer name, with 100 ms between attempts.
			ElnenorConnection mconn = null;
			for (int i = 0; i < Talker.ElnenorConnections.Count; i++)
			{
				mconn = Talker.ElnenorConnections[i];
				if (mconn.MPSExists)
				{
					Talker.AddConnection(mconn.ComputerName, port);
					Thread.Sleep(100);
				}
			}
		}

		/// <summary>
		/// Sends one ConnectArchiveFolder command for the first qualifying disk and then stops.
		/// Nothing is sent when the connection has no project ID or when no disk qualifies.
		/// </summary>
		private void SendConnectionAction(ElnenorConnection mconn)
		{
			MtsArchiverServerInfo asi = OwnServerInfo;

			if (asi == null)
			{
				return;
			}

			string diskName = string.Empty;
			for (int i = 0; i < asi.DiskList.Count; i++)
			{
				diskName = asi.DiskList[i].Name;
				if (!string.IsNullOrEmpty(mconn.ProjectID))
				{
					if (asi.DiskList[i].Type != MtsDiskType.Network)
					{
						// Only non-network disks must have an existing folder. A name ending in a
						// backslash is checked as it is; otherwise the project ID is appended. For
						// example, "D:" with project "P1" checks "D:\P1", while "D:\" checks just
						// "D:\".
						if (!Directory.Exists((diskName.EndsWith(@"\")? diskName:  (diskName + "\\" + mconn.ProjectID))))
						{
							continue;
						}
					}

					CasArchivePackage arcPack = new CasArchivePackage();
					arcPack.Type = CasArchiveCommand.ConnectArchiveFolder;
					CasCommand comConnectArchive = new CasCommand(CasCommandTypes.ArchiveCommand, m_FullComputerName, "LPNC", MtsConverter.ToByteArray(arcPack));
					Talker.Send(mconn, comConnectArchive);

					break;
				}
			}
		}

		/// <summary>
		/// For each disk, ensures &lt;disk&gt;\&lt;TempName&gt;\&lt;projectGUID&gt; exists, with F
		/// and P subfolders. A share is attempted only when the TempName folder is newly created;
		/// an error on one disk is logged and the loop moves on to the next disk.
		/// </summary>
		private void CreateTempFolder()
		{
			string shareName=string.Empty;
			string diskFolder = string.Empty;
			string tempFolder = string.Empty;

			MtsArchiverServerInfo asi = OwnServerInfo;

			if (asi == null)
			{
				return;
			}

			foreach (MtsDisk disk in asi.DiskList)
			{
				try
				{
					diskFolder = disk.Name + @"\" + TempName;
					
					if (!Directory.Exists(diskFolder))
					{
						Directory.CreateDirectory(diskFolder);

						// For example, disk "D:" gives the share name "D-" followed by TempName.
						shareName = disk.Name.Replace(@"\", "").Replace(":", "") + "-" + CasArchiveServerManager.TempName;

						if (!ClusterEnabled)
						{
							CasNetShare.AddShare(Environment.MachineName, diskFolder, shareName, "Elnenor Temp Folder", false);
						}
						else
						{
							MultiArchiver.WriteLog(null, "Because of cluster system, MAS cannot create share. Please create share " + shareName + " for " + diskFolder + " manually.", EventLogEntryType.Warning);
                        }
					}

					// OwnerProject is non-null here, because OwnServerInfo returned a record only
					// after checking it.
					tempFolder = diskFolder + @"\" + OwnerProject.GUID;

					if (!Directory.Exists(tempFolder))
					{
						Directory.CreateDirectory(tempFolder);
					}

					if (!Directory.Exists(tempFolder + @"\F"))
                        Directory.CreateDirectory(tempFolder + @"\F");
                    if (!Directory.Exists(tempFolder + @"\P"))
						Directory.CreateDirectory(tempFolder + @"\P");
				}
				catch(Exception exc)
				{
					MultiArchiver.WriteLog(this, exc.Message, EventLogEntryType.Error);
				}
			}
		}
	
		//diskleri db'ye kaydetmek için
		private void loadDiskToArchiveServerInfo()
		{
			// Reconciles this server's stored disk list with the drives attached now, matched by
			// serial number. Known disks take their stored GUID. New disks are appended and placed
			// in the primary set, or in the offline set when IsXenDataDisk or IsRDX is true. When
			// anything changed, the record and disk sets are saved; folder flags and sizes are
			// then refreshed and RefreshServers is sent.
			MtsDiskList localDisks = null;

			if (OwnerProject != null)
			{
				OwnerProject.ArchiveProject.LoadArchiveServerAndDiskSets();
			}

			MtsArchiverServerInfo asi = OwnServerInfo;

			if (asi == null)
			{
				MultiArchiver.WriteLog(this,  "OwnServerInfo is NULL" , EventLogEntryType.Error);
				return;
			}
			// Connection parameters are refreshed on every run and stored as a property near the
			// end, whether or not anything changed.
			asi.ConnParam = MultiArchiver.GetConnParam();

			if (asi.DiskList == null)
			{
				asi.DiskList = new MtsDiskList();
            }
			
			localDisks = MtsDriveHelper.GetLocalDrives();

			// Either set may be null; each step that uses them checks first.
			MtsDiskSet primarySet =OwnerProject.ArchiveProject.DiskSetList != null ? OwnerProject.ArchiveProject.DiskSetList.PrimarySet : null;
			MtsDiskSet offlineSet = OwnerProject.ArchiveProject.DiskSetList != null ? OwnerProject.ArchiveProject.DiskSetList.OfflineSet : null;

			MtsDisk localDisk = null;
			MtsDisk aDisk = null;

			bool changed = false;

			// In cluster mode, a drive is kept only when its serial number appears in this string;
			// an empty string skips every drive.
			string allowedDiskIDs = CasServersStatics.CONFIG.GetStrValue(CasServersStatics.Cluster_AllowedDiskIDs);

            for (int i = 0; i < localDisks.Count; i++)
            {
                localDisk = localDisks[i];

                if (CasServersStatics.ClusterEnabled)
                {
                    if (string.IsNullOrEmpty(allowedDiskIDs))
                    {
                        continue; //With in Cluster System user must specify the similar disk IDs for this server.
                    }
                    // Contains is a substring test, so serial 123 also passes when the allowed
                    // text is "41234".
                    if (!allowedDiskIDs.Contains(localDisk.SerialNumber.ToString()))
                    {
                        continue;
                    }
                }

                // Matching is by serial number, not by drive letter, so a drive whose letter
                // changed keeps its stored record.
                aDisk = asi.DiskList.GetDiskBySerialNumber(localDisk.SerialNumber);

                if (aDisk != null)
                {
                    if (localDisk.IsXenDataDisk())
                    {
                        // A known XenData or RDX disk is moved out of any other set into the
                        // offline set. This step is skipped when the project has no offline set.
                        if (offlineSet != null && aDisk.OwnerDiskSet != null && aDisk.OwnerDiskSet.GUID != offlineSet.GUID)
                        {
                            aDisk.OwnerDiskSet.DiskList.Remove(aDisk);
                            OwnerProject.ArchiveProject.SaveDiskSet(aDisk.OwnerDiskSet);
                        }
                        // The disk is added only when the offline set does not already hold it, so
                        // it is never listed there twice.
                        if (offlineSet != null && offlineSet.DiskList[aDisk.GUID] == null)
                        {
                            offlineSet.DiskList.AddInOrder(aDisk);
                            aDisk.OwnerDiskSet = offlineSet;
                            OwnerProject.ArchiveProject.SaveDiskSet(aDisk.OwnerDiskSet);
                        }

                        // For example, volume "Backup" on "E:" is shared at "E:\" as "Backup (E)".
                        string shareName = localDisk.VolumeName + " (" + localDisk.Name.Replace(":", "") + ")";
                        ShareToEveryone(CasStatics.PC_FULLNAME, localDisk.Name + @"\", shareName);
                    }
                    else if (localDisk.IsRDX())
                    {
                        // Same move into the offline set as above, but no share is created.
                        if (offlineSet != null && aDisk.OwnerDiskSet != null && aDisk.OwnerDiskSet.GUID != offlineSet.GUID)
                        {
                            aDisk.OwnerDiskSet.DiskList.Remove(aDisk);
                            OwnerProject.ArchiveProject.SaveDiskSet(aDisk.OwnerDiskSet);
                        }
                        if (offlineSet != null && offlineSet.DiskList[aDisk.GUID] == null)
                        {
                            offlineSet.DiskList.AddInOrder(aDisk);
                            aDisk.OwnerDiskSet = offlineSet;
                            OwnerProject.ArchiveProject.SaveDiskSet(aDisk.OwnerDiskSet);
                        }
                    }

                    // Copying the stored GUID makes the later folder-flag and size updates refer
                    // to the database record.
                    localDisk.GUID = aDisk.GUID;
                }
                else
                {
                    changed = true;
                    // For example, with three disks stored, a new disk gets Order 3 before it is
                    // appended.
                    localDisk.Order = asi.DiskList.Count;
                    if (!localDisk.IsXenDataDisk() && !localDisk.IsRDX())
                    {
                        if (primarySet != null)
                        {
                            if (primarySet.DiskList[localDisk.GUID] == null)
                            {
                                primarySet.DiskList.AddInOrder(localDisk);
                            }
                            localDisk.OwnerDiskSet = primarySet;
                        }
                    }
                    else if (offlineSet != null)
                    {
                        if (offlineSet.DiskList[localDisk.GUID] == null)
                        {
                            offlineSet.DiskList.AddInOrder(localDisk);
                        }
                        localDisk.OwnerDiskSet = offlineSet;
                    }

                    asi.DiskList.AddInOrder(localDisk);
                }
            }
			
			// The IP is updated in memory and saved only when a change triggers SaveArchiveServer.
			asi.IP = CasServersStatics.IP;

			// Old disks are removed even when nothing was added, so changed also covers removals.
			// removeOldDisks is evaluated first so the || never skips it.
			changed = removeOldDisks(localDisks, asi.DiskList) || changed;
			
			if (changed)
			{
				MultiArchiver.WriteLog(null, "Disk added or removed. " + OwnerProject.ObjectName, EventLogEntryType.SuccessAudit);
				OwnerProject.ArchiveProject.SaveArchiveServer(asi);
                if (primarySet != null)
                {
				    OwnerProject.ArchiveProject.SaveDiskSet(primarySet);
                }
                if (offlineSet != null )
                {
				    OwnerProject.ArchiveProject.SaveDiskSet(offlineSet);
                }
			}

			// The second pass covers every attached drive, including those skipped by the cluster
			// filter. Local drives check <name>\<projectGUID>; other drives check the name itself.
			// Only true is ever written, so a missing folder leaves the stored flag as it is.
			for (int i = 0; i < localDisks.Count; i++)
			{
				localDisk = localDisks[i];

				string folder;
				if (localDisk.Type == MtsDiskType.Local)
				{
					folder = localDisk.Name + @"\" + OwnerProject.GUID;
				}
				else
				{
					folder = localDisk.Name;
				}
		
				if (Directory.Exists(folder))
				{
					OwnerProject.ArchiveProject.UpdateDiskProjectFolderExists(localDisk.GUID, true);
				}

				updateDiskSize(localDisk);
			}

			OwnerDatabase.ObjectPropertiesSet(asi.Name, MtsStorageManagementKeys.ArchiveServerConnParam, MtsConverter.ToByteArray(asi.ConnParam));
			SendDiskAdded();

			getElnenorFileSize();
		}

		/// <summary>
		/// Drops stored Local disks whose serial number is no longer attached and leaves non-local
		/// entries in place. It returns false at once in cluster mode.
		/// </summary>
		private bool removeOldDisks(MtsDiskList newDiskList, MtsDiskList oldDiskList)
		{			
			if (CasServersStatics.ClusterEnabled)
			{
				return false; //cluster disks must remain in db.
			}

			bool removed = false;

			MtsDisk disk = null;

			for (int i = 0; i < oldDiskList.Count; i++)
			{
				disk = oldDiskList[i];

				if (disk.Type != MtsDiskType.Local)
				{
					continue;
				}
				
				if (newDiskList.GetDiskBySerialNumber(disk.SerialNumber) == null)
				{
					oldDiskList.RemoveAt(i);
					// Steps back after RemoveAt so the shifted item is not skipped. For example,
					// removing index 1 of [A,B,C] moves C to index 1, and i-- checks it next.
					i--;
					removed = true;
				}
			}

			return removed;
		}
		/// <summary>
		/// Broadcasts RefreshServers on the owner connection.
		/// </summary>
		private void SendDiskAdded()
		{
			CasArchivePackage arcPack = new CasArchivePackage();
			arcPack.Type = CasArchiveCommand.RefreshServers;

			CasCommand com = new CasCommand(CasCommandTypes.ArchiveCommand, MtsConverter.ToByteArray(arcPack));
			Talker.Send(m_OwnerElnenorConnection, com);
		}

		private void SendXenDataMediums()
		{
			CasArchivePackage arcPack = new CasArchivePackage();
			// Tag and Type both carry GetOfflineDisks.
			arcPack.Tag = arcPack.Type = CasArchiveCommand.GetOfflineDisks;

			CasCommand com = new CasCommand(CasCommandTypes.ArchiveCommand, MtsConverter.ToByteArray(arcPack));
			Talker.Send(m_OwnerElnenorConnection, com);
		}

		public void PauseArchiver()
		{
			// Closes the gate until StartArchiver sets it again.
			m_MREArchiveController.Reset();
		}

		public void StartArchiver()
		{
			m_MREArchiveController.Set();
		}

		/// <summary>
		/// For example, "D:\" with project "P1" gives "D-P1".
		/// </summary>
		public static string GetProjectShareName(string diskName, string projectID)
		{
			return  diskName.Replace(@"\", "").Replace(":", "") + "-" + projectID;
		}


		/// <summary>
		/// True when another connection, with a different ConnectionID, belongs to the same
		/// project; the owner's own connection does not count.
		/// </summary>
		private bool IsProjectOnline(string projectID)
		{
			ElnenorConnection mconn = null;
			for (int i = 0; i < MultiArchiver.Talker.ElnenorConnections.Count; i++)
			{
				mconn = MultiArchiver.Talker.ElnenorConnections[i];
				if (mconn.ProjectID == projectID && mconn.ConnectionID != OwnerElnenorConnection.ConnectionID)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Disconnects the project share named by GetProjectShareName for every disk in this
		/// server's record.
		/// </summary>
		private void DisconnectArchiveFolder()
		{
			MtsArchiverServerInfo asi = OwnServerInfo;

			if (asi == null)
			{
				return;
			}

			CasNetConnecter netConn = new CasNetConnecter();
			string diskName = string.Empty;
			for (int i = 0; i < asi.DiskList.Count; i++)
			{
				diskName = asi.DiskList[i].Name;
				netConn.Disconnect(GetProjectShareName(diskName, OwnerElnenorConnection.ProjectID));
			}
		}

		//arşiv dizinini dinamik olarak kullanıcıya açmak için
		public void CreateArchiveSecureDirectory(string folder, MtsDisk disk)
		{
			// Creates the folder, then grants access. SetAttributes replaces the folder's
			// attributes, so ordinary disks end up with exactly System and Hidden.
			CasFileSecurity csecurity = new CasFileSecurity();
			csecurity.CreateDir(folder, null, null);

			//disk disk hidden değilse içindeki dosyalar görünür olmalı
			if (!disk.IsXenDataDisk() && !disk.IsRDX())
			{
				File.SetAttributes(folder, FileAttributes.System | FileAttributes.Hidden);
			}

			if (disk.Type == MtsDiskType.Local)
			{
				// Local disks grant the valid group, the valid user and the reader user; other
				// disks grant the disk's SecurityUser. In both cases, IsPublicArchive adds
				// Everyone with read and execute rights, inherited by children.
				csecurity.AddUser(null, folder, ElnenorUserController.ValidGroupName, null);
				csecurity.AddUser(null, folder, ElnenorUserController.ValidUserName, null);
				csecurity.AddUser(null, folder, CasServersStatics.MAS_READERUSERNAME, null);

				if (OwnerProject != null && OwnerProject.ProjectInfo.GetBooleanValue("IsPublicArchive", false))
				{
					Sid sid_WriteDominator = new Sid("Everyone", null);
					AceAccessAllowed ace = new AceAccessAllowed(sid_WriteDominator, AccessType.GENERIC_READ | AccessType.GENERIC_EXECUTE, AceFlags.INHERIT_ACE | AceFlags.CONTAINER_INHERIT_ACE);
					csecurity.AddUser(null, folder, "Everyone", ace);
				}
			}
			else
			{
				csecurity.AddUser(null, folder, disk.SecurityUser, null);

                if (OwnerProject != null && OwnerProject.ProjectInfo.GetBooleanValue("IsPublicArchive", false))
                {
                    Sid sid_WriteDominator = new Sid("Everyone", null);
                    AceAccessAllowed ace = new AceAccessAllowed(sid_WriteDominator, AccessType.GENERIC_READ | AccessType.GENERIC_EXECUTE, AceFlags.INHERIT_ACE | AceFlags.CONTAINER_INHERIT_ACE);
                    csecurity.AddUser(null, folder, "Everyone", ace);
                }
			}
		}

		/// <summary>
		/// For local disks, a null userName falls back to ValidUserName. Other disks always use
		/// disk.ShareUser and ignore the argument; if that is null, nothing is changed.
		/// </summary>
		public void ChangeShareSecurity(string ComputerName, string localPath, string userName, string shareName, MtsDisk disk)  
		{
			if (disk.Type == MtsDiskType.Local)
			{
				if (userName == null)
				{
					userName = ElnenorUserController.ValidUserName;
				}
			}
			else
			{
				userName = disk.ShareUser;
			}
			if (userName == null)
			{
				return;
			}

			CasNetShare.AddUser(ComputerName, localPath, shareName, userName, null);

			Sid sid_ReadDominator = new Sid(CasServersStatics.MAS_READERUSERNAME);
			AceAccessAllowed ace = null;
			ace = new AceAccessAllowed(sid_ReadDominator, AccessType.GENERIC_READ | AccessType.GENERIC_EXECUTE, AceFlags.INHERIT_ACE | AceFlags.CONTAINER_INHERIT_ACE);
			// The reader user gets read and execute rights, inherited by child objects.
			CasNetShare.AddUser(ComputerName, localPath, shareName, 	CasServersStatics.MAS_READERUSERNAME, ace); 

			// Everyone's existing entry is removed. Only public archives get it back, after 50 ms,
			// and then with read and execute rights.
			CasNetShare.RemoveUser(ComputerName, localPath, shareName, "Everyone");

            if (OwnerProject != null && OwnerProject.ProjectInfo.GetBooleanValue("IsPublicArchive", false))
            {
                System.Threading.Thread.Sleep(50);

                Sid sid_EverydDominator = new Sid("Everyone");
                ace = null;
                ace = new AceAccessAllowed(sid_EverydDominator, AccessType.GENERIC_READ | AccessType.GENERIC_EXECUTE, AceFlags.INHERIT_ACE | AceFlags.CONTAINER_INHERIT_ACE);
                CasNetShare.AddUser(ComputerName, localPath, shareName, "Everyone", ace);
            }
		}

		/// <summary>
		/// Returns the NetError code as an int, or -1 when CreateShare throws; the exception itself
		/// is swallowed.
		/// </summary>
		public static int ShareToEveryone(string computer, string localPath, string shareName)
		{
			try
			{
				CasNetShare.NetError ret =CasNetShare.CreateShare(computer, localPath, shareName, "Elnenor Tape System", false, true);

				return (int)ret;
			}
			catch(Exception)
			{
			} 
			return -1;
		}
	}
}
