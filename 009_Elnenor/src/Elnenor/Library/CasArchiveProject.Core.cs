using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;
using Elnenor.Servers;
using Elnenor.StorageManagement;
using Elnenor.Utility;
using PridaRex.Classes;
using PridaRex.Classes.Cache_A;

namespace Elnenor.Library
{
    /// <summary>
    /// How a project uses its storage.
    /// </summary>
    public enum MtsStorageUsageType
    {
        /// <summary>Files are copied to archive disks.</summary>
        Archive = 0,
        /// <summary>Files stay where they are; archive places are used for outputs only.</summary>
        Library = 1,
        /// <summary>Both.</summary>
        Hybrid = 2
    }

    /// <summary>
    /// A queue the archive thread and its callers share.
    /// </summary>
    public class MtsSyncQueue<T>
    {
        private readonly Queue<T> m_Queue = new Queue<T>();

        public int Count
        {
            get { lock (m_Queue) return m_Queue.Count; }
        }

        public void Enqueue(T item)
        {
            lock (m_Queue) m_Queue.Enqueue(item);
        }

        public T Dequeue()
        {
            lock (m_Queue) return m_Queue.Dequeue();
        }

        public void Clear()
        {
            lock (m_Queue) m_Queue.Clear();
        }
    }

    /// <summary>
    /// The core of a project's archive side: the archive servers with their disks, the disk sets,
    /// the lifecycle (ILM) rules and options, the prepare-asset cache, and the state the archive,
    /// retrieve and delete operations of the other pieces share. Servers, disk sets, rules and
    /// options are stored as properties of the project object (binary serialized).
    /// </summary>
    public partial class CasArchiveProject
    {
        private MLProject m_Project;
        private CasObject m_ParentObjForThread;
        private Thread m_thArchiver;
        private Thread m_threadQueueWorker;
        private readonly MtsSyncQueue<MtsArchiveQueueParam> m_Queue = new MtsSyncQueue<MtsArchiveQueueParam>();
        private volatile bool m_CancelArchiving;
        private bool m_blnProtectedWarning = true;
        private bool m_DontShowDiskNotFound;
        private bool m_DontShowUpdateArchiving;
        private bool m_blnRequestApplyToAll;
        private DialogResult m_deleteLastDialogResult = DialogResult.None;
        private MtsRequestQuestionParams m_reqParam;
        private MtsRequestQuestionParams m_LastDeleteReqParam;
        private MtsArchiveSecurityResult m_LastRequestResult = MtsArchiveSecurityResult.Secure;
        private readonly Hashtable m_P5Volumes = Hashtable.Synchronized(new Hashtable());
        private readonly List<string> m_ConnectedShares = new List<string>();

        private MtsArchiverServerInfoList m_ArchiveServerList;
        private MtsDiskSetList m_DiskSetList;
        private MtsILMOptions m_ILMOptions;
        private MtsILMRuleList m_ILMRuleList;
        private MtsPrepareAssetOptions m_PrepareAssetOptions;
        private MtsPrepareAssetManager m_PrepareAssetManager;
        private CacheAService m_CacheAService;
        private MtsArchiwareP5Client m_ArchiwareP5;

        public CasArchiveProject(MLProject project)
        {
            m_Project = project;
        }

        /// <summary>The project this archive side belongs to.</summary>
        public MLProject Project
        {
            get { return m_Project; }
        }

        /// <summary>The application's connection hub, through which packages go to the servers.</summary>
        public CasTalker Talker
        {
            get
            {
                IApplicationInformer informer = ServiceLocator.GetService<IApplicationInformer>();
                return informer == null ? null : informer.Talker;
            }
        }

        public MtsStorageUsageType StorageUsageType
        {
            get
            {
                object v = Project == null || Project.Database == null ? null : Project.Database.ObjectPropertiesGet(Project.GUID, MtsStorageManagementKeys.UsageOfStorage);
                return v == null ? MtsStorageUsageType.Archive : (MtsStorageUsageType)Convert.ToInt32(v);
            }
            set
            {
                if (Project != null && Project.Database != null)
                    Project.Database.ObjectPropertiesSet(Project.GUID, MtsStorageManagementKeys.UsageOfStorage, (int)value);
            }
        }

        #region servers and disk sets

        /// <summary>The project's archive servers, loaded on first use.</summary>
        public MtsArchiverServerInfoList ArchiveServerList
        {
            get
            {
                if (m_ArchiveServerList == null)
                    LoadArchiveServerAndDiskSets();
                return m_ArchiveServerList;
            }
            set
            {
                m_ArchiveServerList = value;
            }
        }

        /// <summary>The project's disk sets (the system sets at least), loaded on first use.</summary>
        public MtsDiskSetList DiskSetList
        {
            get
            {
                if (m_DiskSetList == null)
                    LoadArchiveServerAndDiskSets();
                return m_DiskSetList;
            }
            set
            {
                m_DiskSetList = value;
            }
        }

        private T LoadProperty<T>(string key) where T : class
        {
            if (Project == null || Project.Database == null)
                return null;
            try
            {
                object v = Project.Database.ObjectPropertiesGet(Project.GUID, key);
                byte[] bytes = v as byte[];
                return bytes == null ? null : MtsConverter.ToObject(bytes) as T;
            }
            catch (Exception ex)
            {
                IApplicationInformer informer = ServiceLocator.GetService<IApplicationInformer>();
                if (informer != null)
                    informer.WriteLog("CasArchiveProject: " + key + " could not be read: " + ex.Message);
                return null;
            }
        }

        private void SaveProperty(string key, object value)
        {
            if (Project == null || Project.Database == null)
                return;
            Project.Database.ObjectPropertiesSet(Project.GUID, key, value == null ? null : MtsConverter.ToByteArray(value));
        }

        /// <summary>
        /// Reads the servers and disk sets again. A disk listed in a set is the same object as the
        /// server's disk with that GUID, so the set and the server see one state.
        /// </summary>
        public void LoadArchiveServerAndDiskSets()
        {
            MtsArchiverServerInfoList servers = LoadProperty<MtsArchiverServerInfoList>(MtsStorageManagementKeys.ArchiveServers) ?? new MtsArchiverServerInfoList();
            MtsDiskSetList sets = LoadProperty<MtsDiskSetList>(MtsStorageManagementKeys.DiskSets);
            if (sets == null || sets.Count == 0)
                sets = MtsDiskSetList.CreateSystemDiskSets();
            foreach (MtsArchiverServerInfo s in servers)
                s.LinkDisks();
            foreach (MtsDiskSet set in sets)
            {
                if (set.DiskList == null)
                    continue;
                for (int i = 0; i < set.DiskList.Count; i++)
                {
                    MtsDisk shared = servers.GetDiskByGUID(set.DiskList[i].GUID);
                    if (shared != null)
                        set.DiskList[i] = shared;
                    set.DiskList[i].OwnerDiskSet = set;
                }
            }
            m_ArchiveServerList = servers;
            m_DiskSetList = sets;
        }

        public void SaveArchiveServers(bool reload)
        {
            SaveProperty(MtsStorageManagementKeys.ArchiveServers, m_ArchiveServerList ?? new MtsArchiverServerInfoList());
            if (reload)
                LoadArchiveServerAndDiskSets();
        }

        /// <summary>Stores one server's entry (adding or replacing it by name).</summary>
        public void SaveArchiveServer(MtsArchiverServerInfo server)
        {
            if (server == null)
                return;
            MtsArchiverServerInfoList list = ArchiveServerList;
            MtsArchiverServerInfo old = list[server.Name];
            if (old != null && !ReferenceEquals(old, server))
                list[list.IndexOf(old)] = server;
            else if (old == null)
                list.Add(server);
            server.LinkDisks();
            SaveArchiveServers(false);
            if (server.ConnParam != null && Project != null && Project.Database != null)
                Project.Database.ObjectPropertiesSet(server.Name, MtsStorageManagementKeys.ArchiveServerConnParam, MtsConverter.ToByteArray(server.ConnParam));
        }

        public void SaveDiskSets(bool reload)
        {
            SaveProperty(MtsStorageManagementKeys.DiskSets, m_DiskSetList ?? MtsDiskSetList.CreateSystemDiskSets());
            if (reload)
                LoadArchiveServerAndDiskSets();
        }

        /// <summary>Stores the sets after one of them changed.</summary>
        public void SaveDiskSet(MtsDiskSet set)
        {
            if (set == null)
                return;
            MtsDiskSetList sets = DiskSetList;
            MtsDiskSet old = sets[set.GUID];
            if (old == null)
                sets.AddInOrder(set);
            else if (!ReferenceEquals(old, set))
                sets[sets.IndexOf(old)] = set;
            SaveDiskSets(false);
        }

        /// <summary>Records whether a disk holds the project's folder.</summary>
        public void UpdateDiskProjectFolderExists(string diskGUID, bool exists)
        {
            foreach (MtsArchiverServerInfo s in ArchiveServerList)
            {
                MtsDisk d = s.DiskList == null ? null : s.DiskList[diskGUID];
                if (d == null)
                    continue;
                if (d.ProjectFolderExists != exists)
                {
                    d.ProjectFolderExists = exists;
                    SaveArchiveServers(false);
                }
                return;
            }
        }

        /// <summary>
        /// After an archive server was renamed: its entry, its stored connection parameters and
        /// the server names in object metadata follow the new name.
        /// </summary>
        public void UpdateServerNameProperties(string oldName, string newName)
        {
            if (string.IsNullOrEmpty(oldName) || string.IsNullOrEmpty(newName) || string.Equals(oldName, newName, StringComparison.OrdinalIgnoreCase))
                return;
            MtsArchiverServerInfo s = ArchiveServerList[oldName];
            if (s != null)
            {
                s.Name = newName;
                SaveArchiveServers(false);
            }
            if (Project != null && Project.Database != null)
            {
                object conn = Project.Database.ObjectPropertiesGet(oldName, MtsStorageManagementKeys.ArchiveServerConnParam);
                if (conn != null)
                    Project.Database.ObjectPropertiesSet(newName, MtsStorageManagementKeys.ArchiveServerConnParam, conn);
                Project.Database.UpdateArchiveServerNameMetadata(oldName, newName);
            }
        }

        /// <summary>
        /// The disk an object is archived to: the top active disk of the disk sets whose rule
        /// fits it, else the disk with most free space; null when there is none.
        /// </summary>
        public MtsDisk GetArchiveDisk(CasObject obj, bool withProxy)
        {
            MtsDisk disk = null;
            if (DiskSetList != null && DiskSetList.Count > 0)
                disk = DiskSetList.GetTopActiveDisc(obj, true);
            if (disk == null || disk.OwnerServer == null)
                disk = ArchiveServerList.GetDiskByFreeSpace(obj, withProxy);
            return disk;
        }

        /// <summary>
        /// Connects, on a worker thread, the network disks of all servers with their share
        /// credentials, so their paths can be read from this machine.
        /// </summary>
        public void ConnectAllArchiveServersFolderWithDelegate()
        {
            Thread t = new Thread(ConnectAllArchiveServersFolder);
            t.IsBackground = true;
            t.Name = "ConnectArchiveServerFolders";
            t.Start();
        }

        public void ConnectAllArchiveServersFolder()
        {
            CasNetConnecter connecter = new CasNetConnecter();
            foreach (MtsArchiverServerInfo s in ArchiveServerList)
            {
                if (s.DiskList == null)
                    continue;
                foreach (MtsDisk d in s.DiskList)
                {
                    if (d.Type != MtsDiskType.Network || d.State == MtsDiskState.Removed || string.IsNullOrEmpty(d.Name))
                        continue;
                    CasNetConnParam p = new CasNetConnParam();
                    p.x = d.ShareUser;
                    p.z = d.ShareUserPWD;
                    if (connecter.Connect(d.Name, p) == 0)
                        lock (m_ConnectedShares)
                            if (!m_ConnectedShares.Contains(d.Name))
                                m_ConnectedShares.Add(d.Name);
                }
            }
        }

        /// <summary>Drops the share connections ConnectAllArchiveServersFolder made.</summary>
        public void DisconnectArciveServerFolder()
        {
            CasNetConnecter connecter = new CasNetConnecter();
            lock (m_ConnectedShares)
            {
                foreach (string share in m_ConnectedShares)
                    connecter.Disconnect(share);
                m_ConnectedShares.Clear();
            }
        }

        /// <summary>Set by an archive server once it has read its tape library.</summary>
        public bool TapeLibraryInitialize { get; set; }

        /// <summary>
        /// Makes the offline (tape) side ready: the servers and sets are read again when forced or
        /// not read yet, and the Archiware P5 volume states are refreshed when P5 is set up.
        /// </summary>
        public void InitializeOfflineArchiver(bool force)
        {
            if (force || m_ArchiveServerList == null)
                LoadArchiveServerAndDiskSets();
            if (ArchiwareP5 != null)
                RefreshP5Volumes();
        }

        #endregion

        #region options

        public MtsILMOptions ILMOptions
        {
            get
            {
                if (m_ILMOptions == null)
                    m_ILMOptions = LoadProperty<MtsILMOptions>(MtsStorageManagementKeys.ILMOptions) ?? new MtsILMOptions();
                return m_ILMOptions;
            }
            set
            {
                m_ILMOptions = value;
            }
        }

        public MtsILMRuleList ILMRuleList
        {
            get
            {
                if (m_ILMRuleList == null)
                    m_ILMRuleList = LoadProperty<MtsILMRuleList>(MtsStorageManagementKeys.ILMRules) ?? new MtsILMRuleList();
                return m_ILMRuleList;
            }
            set
            {
                m_ILMRuleList = value;
            }
        }

        /// <summary>Reads the rules and options again.</summary>
        public void LoadILM()
        {
            m_ILMOptions = null;
            m_ILMRuleList = null;
            MtsILMOptions o = ILMOptions;
            MtsILMRuleList r = ILMRuleList;
        }

        public void SaveILMRules(bool reload)
        {
            SaveProperty(MtsStorageManagementKeys.ILMRules, m_ILMRuleList ?? new MtsILMRuleList());
            if (reload)
                m_ILMRuleList = null;
        }

        public void SaveILMOptions()
        {
            SaveProperty(MtsStorageManagementKeys.ILMOptions, ILMOptions);
        }

        public MtsPrepareAssetOptions PrepareAssetOptions
        {
            get
            {
                if (m_PrepareAssetOptions == null)
                    m_PrepareAssetOptions = LoadProperty<MtsPrepareAssetOptions>(MtsStorageManagementKeys.PrepareAssetOptions) ?? new MtsPrepareAssetOptions();
                return m_PrepareAssetOptions;
            }
            set
            {
                m_PrepareAssetOptions = value;
            }
        }

        public void SavePrepareAssetOptions()
        {
            SaveProperty(MtsStorageManagementKeys.PrepareAssetOptions, PrepareAssetOptions);
        }

        /// <summary>The cache of assets prepared (copied near) for editing.</summary>
        public MtsPrepareAssetManager PrepareAssetManager
        {
            get
            {
                if (m_PrepareAssetManager == null)
                    m_PrepareAssetManager = new MtsPrepareAssetManager(this);
                return m_PrepareAssetManager;
            }
        }

        #endregion

        #region tape operators

        /// <summary>
        /// The Cache-A appliance the project's tapes are in, from the project settings
        /// CacheAServerName, CacheAUserName and CacheAPassword; null when no server is set.
        /// </summary>
        public CacheAService CacheASevice
        {
            get
            {
                if (m_CacheAService == null && Project != null && Project.ProjectInfo != null)
                {
                    string server = Project.ProjectInfo.GetStrValue("CacheAServerName");
                    if (!string.IsNullOrEmpty(server))
                        m_CacheAService = new CacheAService(server, Project.ProjectInfo.GetStrValue("CacheAUserName"), Project.ProjectInfo.GetStrValue("CacheAPassword"));
                }
                return m_CacheAService;
            }
        }

        /// <summary>
        /// The Archiware P5 server, from the project settings P5ServerName, P5ServerPort,
        /// P5UserName and P5Password; null when no server is set.
        /// </summary>
        public MtsArchiwareP5Client ArchiwareP5
        {
            get
            {
                if (m_ArchiwareP5 == null && Project != null && Project.ProjectInfo != null)
                {
                    string server = Project.ProjectInfo.GetStrValue("P5ServerName");
                    if (!string.IsNullOrEmpty(server))
                    {
                        int port = Project.ProjectInfo.GetIntValue("P5ServerPort");
                        m_ArchiwareP5 = new MtsArchiwareP5Client(server, port > 0 ? port : MtsArchiwareP5Client.DefaultPort,
                            Project.ProjectInfo.GetStrValue("P5UserName"), Project.ProjectInfo.GetStrValue("P5Password"));
                    }
                }
                return m_ArchiwareP5;
            }
        }

        /// <summary>Reads which P5 volumes are in the library (online) now.</summary>
        public void RefreshP5Volumes()
        {
            MtsArchiwareP5Client p5 = ArchiwareP5;
            if (p5 == null)
                return;
            m_P5Volumes.Clear();
            foreach (KeyValuePair<string, bool> v in p5.GetVolumeStates())
                m_P5Volumes[v.Key] = v.Value;
        }

        /// <summary>
        /// The Sony ODA licence check: Sony ODA is not licensed, so it always refuses;
        /// the user is told and no package is made.
        /// </summary>
        private bool CheckODALicense(CasArchivePackage package)
        {
            IApplicationInformer informer = ServiceLocator.GetService<IApplicationInformer>();
            if (informer != null)
                informer.WriteLog("Sony ODA is not licensed; no package is made.");
            return false;
        }

        #endregion

        #region security

        /// <summary>
        /// Whether the current user may add the object to the parent: Secure when the permission
        /// is there; Requested when the user may only ask and (with createRequest) a request was
        /// filled in and accepted; InSecure otherwise.
        /// </summary>
        private MtsArchiveSecurityResult checkArchiveSecurity(CasObject parent, CasObject obj, ref MtsRequest request, CasPermissionType permission, bool createRequest, CasUser user)
        {
            if (user == null && Project != null)
                user = Project.CurrentUser;
            if (parent == null || parent.Security == null || parent.Security.HasPermission(user, permission))
                return MtsArchiveSecurityResult.Secure;
            if (!parent.Security.HasPermission(user, CasPermissionType.Request) || !createRequest)
                return MtsArchiveSecurityResult.InSecure;

            if (m_reqParam == null)
                m_reqParam = new MtsRequestQuestionParams();
            if (!m_reqParam.IsApplyToAll)
            {
                IApplicationInformer informer = ServiceLocator.GetService<IApplicationInformer>();
                if (informer == null)
                    return MtsArchiveSecurityResult.InSecure;
                informer.RequestQuestion(this, m_reqParam, CasLang.GetStatement("PredefinedLang", "m_langArchive"),
                    CasLang.PredefinedLang != null ? CasLang.PredefinedLang.m_langRequestText : "");
            }
            if (m_reqParam.DialogueResult != DialogResult.OK)
                return MtsArchiveSecurityResult.InSecure;
            if (request == null)
                request = new MtsRequest(Project.RequestManager);
            request.RequestType = RequestType.Archive;
            request.ObjectGUID = obj.GUID;
            request.SecondaryObjectGUID = parent.GUID;
            request.UserID = user == null ? null : user.UserID.ToString();
            request.Comment = m_reqParam.Comment;
            request.Priority = m_reqParam.Priority;
            request.Status = RequestStatus.Pending;
            return MtsArchiveSecurityResult.Requested;
        }

        /// <summary>Secure when the current user has the permission on the object, else InSecure.</summary>
        private MtsArchiveSecurityResult checkSecurity(CasObject obj, CasPermissionType permission, bool silent)
        {
            CasUser user = Project == null ? null : Project.CurrentUser;
            if (obj == null || obj.Security == null || obj.Security.HasPermission(user, permission))
                return MtsArchiveSecurityResult.Secure;
            if (!silent)
            {
                IApplicationInformer informer = ServiceLocator.GetService<IApplicationInformer>();
                if (informer != null)
                    informer.MsgBox(this, obj.ObjectName, new MtsInfoMessageArg(InfoMessage.InSufficientPermissions), MessageBoxIcon.Error);
            }
            return MtsArchiveSecurityResult.InSecure;
        }

        #endregion

        /// <summary>
        /// Sends the web proxy of an object to the archive: a proxy package marked for the web
        /// proxy (path given, package built when none is passed).
        /// </summary>
        public void SendWebProxyPackage(CasObject obj, string webProxyPath, CasArchivePackage package, bool changeDisk)
        {
            if (package == null)
                package = new CasArchivePackage();
            package.Job.ArcWebProxy = true;
            package.Job.ArcFile = false;
            package.Job.ArcProxy = false;
            package.Job.WebProksiArchivePath = webProxyPath;
            SendProxyPackage(obj, webProxyPath, package, changeDisk);
        }

        /// <summary>Sends a package (a lifecycle rule's job) to an archive server.</summary>
        public void SendPackageToServer(CasArchivePackage package, MtsArchiverServerInfo server)
        {
            SendPackage(package, server);
        }

        /// <summary>
        /// Sends a proxy job (SetProxy, or SetWebProxy for a web proxy package) for an archived
        /// object to the server of a proxy disk: the proxy file at newPath, or the one the job's
        /// proxy profile makes. The object's present proxy disk is kept unless changeDisk (or it
        /// has none); with deleteSourceFiles the source is removed once the proxy is made.
        /// </summary>
        public void SendProxyPackage(CasObject Obj, string newPath, CasArchivePackage package, bool changeDisk, bool deleteSourceFiles)
        {
            if (package == null)
            {
                package = new CasArchivePackage();
                package.Job.ArcProxy = true;
                package.Job.ArcFile = false;
            }
            bool web = package.Job.ArcWebProxy;
            package.Type = web ? CasArchiveCommand.SetWebProxy : CasArchiveCommand.SetProxy;
            if (!string.IsNullOrEmpty(newPath))
            {
                if (web)
                    package.Job.WebProksiArchivePath = newPath;
                else
                    package.Job.ArchiveProxyPath = newPath;
            }
            package.Job.DeleteSourceAfterCreateProxy = deleteSourceFiles;
            package.Job.ObjectType = Obj.ObjectType;
            package.Job.AssetType = Obj.AssetType;
            package.Job.ObjectID = Obj.ObjectID;
            package.Job.ObjectGUID = Obj.GUID;
            package.Job.Name = Obj.ObjectName;
            package.Job.OwnerProjectGUID = Obj.OwnerProject.GUID;
            if (Obj.ParentObject != null)
                package.Job.ParentObjectGUID = Obj.ParentObject.GUID;

            MtsDisk disk = null;
            if (!changeDisk && Obj.Metadata != null)
            {
                long serial = Obj.Metadata.GetLong(web ? CFields.Elnenor_Media_WebProxy_DiskSerialNumber : CFields.Elnenor_Media_Proxy_DiskSerialNumber);
                if (serial > 0)
                    disk = ArchiveServerList.GetDiskBySerialNumber(serial);
            }
            if (disk == null)
                disk = ArchiveServerList.GetProxyDisk(Obj);
            if (disk == null || MtsArchiverServerInfo.IsNullOrOffline(disk.OwnerServer))
            {
                IApplicationInformer informer = ServiceLocator.GetService<IApplicationInformer>();
                if (informer != null && CasLang.PredefinedLang != null)
                    informer.MsgBox(this, string.Format(CasLang.PredefinedLang.m_langMsgNoDisk, Obj.ObjectName));
                return;
            }
            package.Job.DiskSerialNumber = disk.SerialNumber;
            SendPackage(package, disk.OwnerServer);
        }

        /// <summary>
        /// Rewrites the server part of the object's UNC file paths to the address of the server
        /// that holds the disk, so files are reached by IP (see MtsAttachment.ReplacePathsWithIP).
        /// </summary>
        public void ReplacePathsWithIP(CasObject obj)
        {
            if (obj == null || obj.Metadata == null)
                return;
            ReplaceFieldHost(obj, (int)BuiltinFields.ArchiveSourcePath, obj.Metadata.GetLong((int)BuiltinFields.ArchiveDiskSerial));
            ReplaceFieldHost(obj, (int)BuiltinFields.ArchiveProxyPath, obj.Metadata.GetLong((int)CasMetadataKeys.AssetProxyDiskSerialNumber));
        }

        private void ReplaceFieldHost(CasObject obj, int fieldID, long diskSerial)
        {
            string path = obj.Metadata.GetString(fieldID);
            if (string.IsNullOrEmpty(path) || !path.StartsWith(@"\\") || diskSerial <= 0)
                return;
            MtsDisk disk = ArchiveServerList.GetDiskBySerialNumber(diskSerial);
            if (disk == null || disk.OwnerServer == null)
                return;
            string ip = disk.Type == MtsDiskType.Network ? disk.OnwerIP : disk.OwnerServer.IP;
            ElnenorConnection c = disk.Type == MtsDiskType.Network ? null : disk.OwnerServer.OwnerConnection;
            if (c != null && !string.IsNullOrEmpty(c.AlternativeIP))
                ip = c.AlternativeIP;
            if (string.IsNullOrEmpty(ip))
                return;
            int hostEnd = path.IndexOf('\\', 2);
            if (hostEnd < 0)
                return;
            obj.Metadata.AddItem(fieldID, @"\\" + ip + path.Substring(hostEnd));
        }
    }
}
