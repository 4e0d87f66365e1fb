/*
 * Runs the archive server's core work. At start-up it prepares the Windows accounts, reads the
 * server configuration, opens the projects listed in the lifecycle settings, picks the IPs to
 * listen on, and starts a CasTalker listener and an MPSListener on that talker. A client that
 * handshakes gets an ACPT reply and an IP drawn from the multi-IP pools. When the client names a
 * project, it is also given a pooled MLProject, a per-project MtsILManager, and a
 * CasArchiveServerManager stored in m_ArchiverList under the connection's ID. Archive commands go
 * to that manager, and job-result, progress and cancel packages from MPS connections are matched
 * to it by ArchiverID and turned into queue, result and warning messages. On disconnect the
 * manager moves to m_DisconnectedList, where late MPS packages can still find it.
 */
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.StorageManagement;
using Elnenor.Utility;
using Elnenor.Win32.Network;
using Elnenor.Win32.Security;
using Elnenor.MAM.Services;
using PridaRex.Classes.Utilities;
using Elnenor.Servers.MPS;
using Elnenor.Win32;
using Microsoft.Win32;
using MultiIP;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Linq;
using System.Management;

namespace Elnenor.Servers
{
    /// <summary>
    /// Talker and MPS listener events reach this class as callbacks, so its shared state is kept in
    /// a synchronized Hashtable, a thread-safe list and two lock objects. Dispose must be called to
    /// stop the listener, the lifecycle managers and the archivers.
    /// </summary>
    public sealed class CasMultiArchiver : IDisposable
    {
        /// <summary>
        /// Keyed by the first IP written in each configured group, or by each machine IP in "all"
        /// mode. GetProperIP and DecreaseIP scan every pool whose group holds the IP a client
        /// connected to.
        /// </summary>
        Dictionary<string, MASIPPool> m_MultiIPPool = new Dictionary<string, MASIPPool>();
        MtsArchiveServerSettings m_ArchiveServerSettings;
        CasTalker m_Talker;
        /// <summary>
        /// Holds one CasArchiveServerManager per connected client. Entries are added by the
        /// handshake or by a first archive command, and are moved to m_DisconnectedList by
        /// m_Talker_OnDisconnect. Iterations that remove entries work on a copy of Values.
        /// </summary>
        Hashtable m_ArchiverList;    //map with connectionids of a single server
        MtsILManagerList m_ILMamagerList;

        MLProjectPool m_ProjectPool;
        ArrayList m_ConnectionList;  //Existing conneciton path list in a server
        NetworkResourceFinder m_NetworkResourceFinder;
        ManualResetEvent m_MREGetDisk;
        MtsILMSettings m_ILMSettings;
        /// <summary>
        /// Archivers whose client connection has closed. The three MPS package handlers still
        /// search it by owner ConnectionID, so results for jobs already sent to MPS are not lost.
        /// </summary>
        MtsThreadSafeList<CasArchiveServerManager> m_DisconnectedList;
        CasFileSecurity fileSec = new CasFileSecurity();
        bool m_LogEnable;
        /// <summary>
        /// The two security flags are set only by CheckUsersAndComputerName, from comparing stored
        /// SIDs with current ones. InitialFolderSecurity does nothing when both are false.
        /// </summary>
        bool m_blnComputerNameChanged, m_blnComputerIPChanged, m_CanIntializeSecurityForElnenor, m_CanIntializeSecurityForRunner;
        /// <summary>
        /// The Last values come from the configuration file as it was before this start. The
        /// current values are written back by AddUserSIDtoConfigFile, so a change is seen on
        /// exactly one start.
        /// </summary>
        string m_FullComputerName, m_FullComputerLastName, m_ServerLastIP, m_ServerIP, m_ReplaceIPString;
        string m_RunnerUser;
        List<string> m_IPList;

        MtsArchiveDirectories m_ArchiveDirectories;

        public ElnenorConnections m_MPSConnList;
        MPSListener m_MPSListener;
        CasMSSManager m_MSSManager;

        /// <summary>
        /// Plain concatenation, so CasServersStatics.WORKING_PATH has to end with a path separator
        /// for the file to land inside that directory.
        /// </summary>
        public static string ArchiveServerSettingFilePath = CasServersStatics.WORKING_PATH + @"MtsArchiveServerSettings.xml";
        MtsEventLogger m_EventLogger;

        int secCount;

        /// <summary>
        /// Any exception during start-up is logged and the process ends with exit code 1, so no
        /// caller ever holds a half-built instance that threw.
        /// </summary>
        public CasMultiArchiver(int portNumber, IApplicationInformer informer)
        {
            try
            {
                Initializer(portNumber, informer);
            }
            catch (Exception Ex)
            {
                WriteLog("", Ex.Message, EventLogEntryType.Error);
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// The order of steps matters. m_ServerIP is read before CheckUsersAndComputerName compares
        /// it with the stored IP. CheckUsersAndComputerName must run before AddUserSIDtoConfigFile
        /// overwrites the stored names and SIDs. Projects are opened before the listener exists,
        /// but their lifecycle managers are started only after both listeners are up.
        /// </summary>
        private void Initializer(int portNumber, IApplicationInformer pinformer)
        {
            CasStatics.Session = new MtsSession();
            CasStatics.Session.C = long.MaxValue;
            CasStatics.Session.M = long.MaxValue;

			m_LogEnable = true;

            m_EventLogger = new MtsEventLogger("MAS");

            // InitialIPs writes log entries, so it has to run after m_EventLogger exists.
            InitialIPs();

            try
            {
                // When the MSS manager cannot be built, the error is swallowed and m_MSSManager
                // stays null. Dispose checks for null before using it.
                m_MSSManager = new CasMSSManager(CasServersStatics.CONFIG.GetIntValue("MSSPortNumber"));
            }
            catch (Exception)
            {

            }
            m_DisconnectedList = new MtsThreadSafeList<CasArchiveServerManager>();
            ProjectPool = new MLProjectPool();

            String user = null;

            // Reads the account the Windows service is configured to run under. When the key or
            // its ObjectName value is missing, user stays null and the process user name is used
            // later instead.
            RegistryKey key1 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Services\" + CasServersStatics.ELNENOR_ARCHIVE_SERVER_NAME);
            if (key1 != null)
            {
                Object obj = key1.GetValue("ObjectName");
                if (obj != null)
                {
                    user = obj.ToString();
                    if (user == "LocalSystem")
                    {
                        WriteLog(null, "MAS is running with local system account.", EventLogEntryType.Warning);
                    }
                    else
                    {
                        WriteLog(null, "MAS is running as " + user, EventLogEntryType.SuccessAudit);

                    }
                }
            }


            try
            {
                // Writes the LSA value "forceguest" as DWORD 0. Opening the key writable needs
                // administrator rights; on failure the exception is only logged and start-up
                // continues.
                Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Lsa", true);
                if (rk != null)
                    rk.SetValue("forceguest", 0, Microsoft.Win32.RegistryValueKind.DWord);
            }
            catch (Exception ex)
            {
                WriteLog(null, "SFS: " + ex.ToString());
            }

            var domainInfo = "Skipped.";
            WriteLog(null, "Domain Info: " + domainInfo);

            m_ServerIP = CASCarrier.GetMachineIp();
            // The archive accounts and their shares are Windows accounts (netapi32); elsewhere the
            // server serves its disks by their local paths and has no accounts to make.
            bool windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
            // On non-Windows platforms both account checks are skipped. On Windows, failing to
            // create the archive or reader user returns from Initializer before any listener is
            // opened, so the constructor completes but the server accepts no connections.
            if (windows && ElnenorUserController.GetArchiveUser() == false)
            {

                WriteLog(null, "MAS did not find Users and It will try to create.", EventLogEntryType.SuccessAudit);
                if (ElnenorUserController.CreateArchiveUser() == false)
                {
                    WriteLog(null, "MAS could not create Users.\r\nThis operation requires higher privilege.\r\nPlease contact your administrator and restart MAS.", EventLogEntryType.Error);
                    return;
                }
            }

            if (windows && !(ElnenorUserController.ReaderUserExists()))
            {
                WriteLog(null, "MAS did not find reader user and It will try to create.", EventLogEntryType.SuccessAudit);

                int errorCode = ElnenorUserController.AddReaderLocalUser();
                if (errorCode > 0)
                {
                    WriteLog(null, "ElnenorReader User creation error: " + CasWin32Error.GetError(errorCode), EventLogEntryType.Error);
                    return;
                }
            }

            // For example, an ObjectName of ".\svcuser" becomes "svcuser". Replace removes every
            // ".\" in the string, not only the leading one.
            m_RunnerUser = user == null ? Environment.UserName : user;
            if (m_RunnerUser.StartsWith(@".\"))
            {
                m_RunnerUser = m_RunnerUser.Replace(@".\", "");
            }

            m_MREGetDisk = new ManualResetEvent(true);
            m_ArchiverList = new Hashtable();
            // The synchronized wrapper replaces the plain table, and only the wrapper is kept, so
            // every access goes through its lock for writes.
            m_ArchiverList = Hashtable.Synchronized(m_ArchiverList);

            m_FullComputerName = CASCarrier.GetFullName();

            m_NetworkResourceFinder = new NetworkResourceFinder(m_FullComputerName);
            m_NetworkResourceFinder.FindLocals();

            ServiceLocator.RegisterService<IApplicationInformer>(pinformer);

            m_ConnectionList = new ArrayList();
            m_MPSConnList = new ElnenorConnections();

            // The file is copied from the process's current directory into the system directory
            // only when it is missing there, then its attributes are reset to Normal.
            if (windows && !File.Exists(Environment.SystemDirectory + @"\MtsDirectory.dir"))
            {
                File.Copy("MtsDirectory.dir", Environment.SystemDirectory + @"\MtsDirectory.dir");
                File.SetAttributes(Environment.SystemDirectory + @"\MtsDirectory.dir", FileAttributes.Normal);
            }

            // This must run before AddUserSIDtoConfigFile, which overwrites the stored computer
            // name, IP and SIDs that this step compares against.
            CheckUsersAndComputerName();

            AddUserSIDtoConfigFile();

            var clusterEnabled = CasServersStatics.CONFIG.GetBooleanValue(CasServersStatics.ClusterEnable, false);

            m_ILMamagerList = new MtsILManagerList();
            string databaseDirectory = null;
            databaseDirectory = CasServersStatics.CONFIG.GetStrValue(CasServersStatics.Cluster_MAS_Database_Directory);
            // In cluster mode, a missing database directory, a user without a backslash or an
            // undecryptable password are only logged; start-up goes on with those values.
            if (clusterEnabled)
            {
                if (String.IsNullOrEmpty(databaseDirectory))
                {
                    WriteLog("", "Please set Cluster_MAS_Database_Directory in ServersConfig.xml", EventLogEntryType.Error);
                }

                var clusterUser = CasServersStatics.CONFIG.GetStrValue(CasServersStatics.Cluster_User);
                if (clusterUser.Contains("\\") == false)
                {
                    WriteLog("", "Cluster user is not a correct format. It must contain ''.", EventLogEntryType.Error);
                }

                var clusterPassed = CasServersStatics.CONFIG.GetStrValue(CasServersStatics.Cluster_Password);
                // Format returns null for any input it cannot base64-decode or decrypt, which is
                // what the null check below relies on.
                clusterPassed = Format(clusterPassed);
                if (clusterPassed == null)
                {
                    WriteLog("", "Cluster password is not a correct.", EventLogEntryType.Error);
                }
            }
            ArchiveDirectories = new MtsArchiveDirectories(this, databaseDirectory);
            // Built with this instance and the cluster database directory, which is null when the
            // setting is absent.
            ArchiveDirectories.LoadFromFile(null);

            m_ArchiveServerSettings = new MtsArchiveServerSettings();
            m_ArchiveServerSettings.LoadFromFile(ArchiveServerSettingFilePath);

            // Needs ProjectPool and the name/IP change flags from CheckUsersAndComputerName,
            // because each project it opens is pooled and may be rewritten for a new server name
            // or IP.
            loadILManager();

            var listenAllIPs = CasServersStatics.CONFIG.GetBooleanValue("ListenAllIps", false);
            var serverSelectedIPs = CasServersStatics.CONFIG.GetStrValue(CasServersStatics.SERVER_SELECTED_IP_LIST, null);
            // ipList is the set the talker will listen on, while m_IPList keeps every machine IP
            // for the DefaultShareIP check further down.
            List<String> ipList = CASCarrier.GetAllIPs();
            string clusterIP = null;

            m_IPList = CASCarrier.GetAllIPs();

            // In cluster mode the talker listens only on the configured cluster IP. Otherwise,
            // unless ListenAllIps is true, only the first IP from GetAllIPs is kept; for example,
            // three IPs become one.
            if (clusterEnabled)
            {
                clusterIP = CasServersStatics.CONFIG.GetStrValue(CasServersStatics.ClusterIP);
                if (String.IsNullOrEmpty(clusterIP))
                {
                    WriteLog("", "MAS is working in cluster mode. Cluster IP is empty", EventLogEntryType.Error);
                }
                else
                {
                    WriteLog("", "MAS is working in cluster mode. Cluster IP is " + clusterIP, EventLogEntryType.Information);
                }

                if (CheckIPIsAvailable(clusterIP) == false)
                {
                    WriteLog("", String.Format("Given cluster IP ('{0}') is not one of the ips this machine has!", clusterIP), EventLogEntryType.Error);
                }
                ipList = new List<string>() { clusterIP };
            }
            else if (!listenAllIPs)
            {
                if (ipList.Count > 1)
                {
                    ipList.RemoveRange(1, ipList.Count-1);
                }
            }

            // A non-empty SERVER_SELECTED_IP_LIST replaces whatever was chosen above, even in
            // cluster mode. For example, "A;B;" gives the list A, B, because empty entries are
            // dropped.
            if(!String.IsNullOrEmpty(serverSelectedIPs))
            {
                string[] ips = serverSelectedIPs.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
                if(ips.Length > 0)
                {
                    ipList.Clear();
                    ipList.AddRange(ips);
                }
            }

            try
            {
                // Ports up to 1024 are replaced by 6212. For example, 80 listens on 6212, while
                // 7000 stays 7000. The last argument is passed as 16384.
                m_Talker = new CasTalker(portNumber <= 1024 ? 6212 : portNumber, ipList, 16384);
            }
            catch (Exception ex)
            {
                WriteLog("", String.Format("Cannot open port (TCP {0}) listener. ", portNumber) + ex.Message, EventLogEntryType.Warning);
                throw new Exception("Service could not start. Possibly another Elnenor Archive Server is already running. Please open task manager and stop Elnenor Archive Server.exe. Then try again.");
            }

            // The handlers are attached after construction, so a connection accepted in between
            // would raise no events here.
            m_Talker.OnDisconnect += new CasTalker.OnDisconnectEventHandler(m_Talker_OnDisconnect);
            m_Talker.OnConnectionMade += new CasTalker.OnConnectionMadeEventHandler(m_Talker_OnConnectionMade);
            m_Talker.OnArchiveCommand += new CasTalker.OnGeneralManagerEventHandler(m_Talker_OnArchiveCommand);
            m_Talker.OnHandShake += new CasTalker.OnConnectionMadeEventHandler(m_Talker_OnHandShake);

            // The MPS listener is built on the same talker, so MPS packages arrive over the same
            // connections and port as client commands.
            m_MPSListener = new MPSListener(Talker);
            m_MPSListener.JobResultPackage += new MPSListener.ListenerEventHandler(m_MPSListener_JobResultPackage);
            m_MPSListener.ProgressPackage += new MPSListener.ListenerEventHandler(m_MPSListener_ProgressPackage);
            m_MPSListener.RemoveCancelPackage += new MPSListener.ListenerEventHandler(m_MPSListener_RemoveCancelPackage);
            
            m_MPSListener.StartListening();

            // DefaultShareIP overrides the computed value only when it is one of this machine's
            // IPs. Otherwise it is logged and ignored.
            m_ReplaceIPString = GetIP();
            string defaultShareIP = CasServersStatics.CONFIG.GetStrValue(CasServersStatics.DefaultShareIP, null);
            if(!String.IsNullOrEmpty(defaultShareIP))
            {
                WriteLog("", "Default Share IP: " + defaultShareIP);
                if(IPList.Contains(defaultShareIP))
                {
                    m_ReplaceIPString = defaultShareIP;
                }
            }

            // Starts the managers created by loadILManager. Managers created later by
            // createILManager or by an archive command start themselves.
            startAllILManagers();
            bool force = CasServersStatics.CONFIG.GetBooleanValue("LogEnableForSocket", false);
            m_Talker.SetLogForSocket(force);
        }

        /// <summary>
        /// Returns true only if a TCP socket can be bound to the address on port 62062, which fails
        /// with SocketException when the address does not belong to this machine or that port is
        /// taken there.
        /// </summary>
        bool CheckIPIsAvailable(string ipToBeChecked)
        {
            var socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
            try
            {
                var ep = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(ipToBeChecked), 62062);
                socket.Bind(ep);
                socket.Close();
            }
            catch (System.Net.Sockets.SocketException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The MultiEthernet value "all" makes one pool per machine IP. A value like "A;B,C" makes
        /// two pools, {A,B} keyed by A and {C} keyed by C, and drops listed IPs the machine does
        /// not have. An empty value makes a single pool holding only the machine IP.
        /// </summary>
        void InitialIPs()
        {
            var ips = CasServersStatics.CONFIG.GetStrValue("MultiEthernet");
            string[] groups = null;
            if (ips.ToLower() == "all")
            {
                WriteLog("", "Multi Ethernet is enabled in all mode", EventLogEntryType.SuccessAudit);
                var allips = CASCarrier.GetAllIPs();
                for (int i = 0; i < allips.Count; i++)
                {
                    MASIPPool pool = new MASIPPool();
                    pool.Initialize(new string[] { allips[i] });
                    m_MultiIPPool.Add(allips[i], pool);
                }
            }
            else if (!String.IsNullOrEmpty(ips))
            {
                WriteLog("", "Multi Ethernet is enabled", EventLogEntryType.SuccessAudit);
                groups = ips.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                var allips = CASCarrier.GetAllIPs();
                foreach (var group in groups)
                {
                    string[] tmpips = group.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    MASIPPool pool = new MASIPPool();
                    List<string> goodips = new List<string>();
                    foreach (var ip in tmpips)
                    {
                        if (!allips.Contains(ip))
                        {
                            WriteLog("", "Invalid IP: " + ip + ". It is not the one of the IPs of this machine. Please check ServersConfig.xml.", EventLogEntryType.Error);
                            continue;
                        }
                        goodips.Add(ip);
                    }
                    pool.Initialize(goodips);
                    // The key is the first IP as written, even if that IP was dropped as invalid.
                    // A repeated first IP makes Dictionary.Add throw ArgumentException, which ends
                    // start-up through the constructor's catch.
                    m_MultiIPPool.Add(tmpips[0], pool);
                }
            }
            else
            {
                WriteLog("", "Multi Ethernet is disabled", EventLogEntryType.SuccessAudit);
                groups = new string[] { CASCarrier.GetMachineIp() };
                MASIPPool pool = new MASIPPool();
                pool.Initialize(groups);
                m_MultiIPPool.Add(groups[0], pool);
            }
        }

        /// <summary>
        /// Compares values saved on the previous start with current ones and sets flags that
        /// loadILManager, createProjectForPool and InitialFolderSecurity act on. Any exception is
        /// logged, and the flags not yet set stay false.
        /// </summary>
        private void CheckUsersAndComputerName()
        {
            try
            {

                if (CasServersStatics.CONFIG == null)
                    return;

                //Check Last Name and Current Name

                m_FullComputerLastName = CasServersStatics.CONFIG.GetStrValue(CasServersStatics.COMPUTER_LASTNAME);
                if (!String.IsNullOrEmpty(m_FullComputerLastName))
                {
                    m_FullComputerLastName = ObmenoStringModifier.ToLower(m_FullComputerLastName);
                    // The names are compared in lower case, so a change only in letter case is not
                    // treated as a rename.
                    if (ObmenoStringModifier.ToLower(CasServersStatics.FULL_COMPUTER_NAME) != m_FullComputerLastName)
                    {
                        m_blnComputerNameChanged = true;
                        WriteLog(null, "Server Name was changed from " + m_FullComputerLastName + " to " + m_FullComputerName + ". MAS will update project databases according to new Name");
                    }
                }


                //Check LastIP and Current IP
                m_ServerLastIP = CasServersStatics.CONFIG.GetStrValue(CasServersStatics.SERVER_LAST_IP);
                if (!String.IsNullOrEmpty(m_ServerLastIP))
                {
                    // Only an IP stored from a previous start counts. On a first start,
                    // SERVER_LAST_IP is empty and no change is flagged.
                    if (m_ServerIP != m_ServerLastIP)
                    {
                        m_blnComputerIPChanged = true;
                        WriteLog(null, "Server IP was changed from " + m_ServerLastIP + " to " + m_ServerIP + ". MAS will update project databases according to new IP");
                    }
                }

                //Check ElnenorUser and RunnerUser 
                string ElnenorSIDLastStr = CasServersStatics.CONFIG.GetStrValue(CasServersStatics.METUSVALIDUSER_SID);
                string RunnerSIDLastStr = CasServersStatics.CONFIG.GetStrValue(CasServersStatics.RUNNERUSER_SID);

                // An empty stored SID leaves m_CanIntializeSecurityForElnenor false. Only a stored
                // SID that differs from the current valid user's SID turns folder security on.
                if (ElnenorSIDLastStr.Length > 0)
                {
                    if (ElnenorSIDLastStr == ElnenorUserController.ValidSID)
                    {
                        m_CanIntializeSecurityForElnenor = false;
                        WriteLog(null, "Elnenor User:Same", EventLogEntryType.SuccessAudit);

                    }
                    else
                    {
                        m_CanIntializeSecurityForElnenor = true;
                        WriteLog(null, "Elnenor User:Not Same" + EventLogEntryType.SuccessAudit.ToString());
                    }

                }

                if (RunnerSIDLastStr.Length > 0)
                {
                    // The SID is resolved from the runner account name, so a runner user that
                    // cannot be resolved throws and lands in the catch below.
                    Sid runnersid = new Sid(RunnerUser);

                    if (RunnerSIDLastStr == runnersid.SidString)
                    {
                        m_CanIntializeSecurityForRunner = false;
                        WriteLog(null, "Runner User:Same", EventLogEntryType.SuccessAudit);
                    }
                    else
                    {
                        m_CanIntializeSecurityForRunner = true;
                        WriteLog(null, "Runner User:Not Same" + EventLogEntryType.SuccessAudit.ToString());
                    }
                }

            }
            catch (Exception ex)
            {
                WriteLog(null, "CheckUsers:  " + ex.Message);
            }
        }

        /// <summary>
        /// Project'in herbir diskindeki genel directory Security'sinin duzenlenmesi
        /// </summary>
        /// <param name="project"></param>
        public void InitialFolderSecurityWithDelegate(MLProject project)
        {
            // BeginInvoke runs InitialFolderSecurity on a thread-pool thread and returns at once,
            // so project loading does not wait for the folder walk.
            MtsInitialFolderSecurity del = new MtsInitialFolderSecurity(InitialFolderSecurity);
            del.BeginInvoke(project, null, null);
        }

        private delegate void MtsInitialFolderSecurity(MLProject project);

        /// <summary>
        /// Grants the accounts flagged by CheckUsersAndComputerName on every existing project
        /// folder of every disk of the project, walking the whole tree below each folder. It then
        /// adds the valid user to that folder's share.
        /// </summary>
        public void InitialFolderSecurity(MLProject project)
        {
            if (project == null)
                return;
            
            if (!CanIntializeSecurityForElnenor && !CanIntializeSecurityForRunner)
                return;
            
            string folderName = String.Empty;
            CasFileSecurity fileSec = new CasFileSecurity();

            MtsDiskList disks = project.ArchiveProject.ArchiveServerList.GetAllDisk();
            MtsDisk disk = null;
            DateTime startTime = DateTime.Now;
            // secCount is a field: it is reset here, counted up by SetSubFolderSecurity, and
            // reported in the log line at the end.
            secCount = 0;
            for (int i = 0; i < disks.Count; i++)
            {
                disk = disks[i];
                if (!disk.ProjectFolderExists)
                    continue;

                // For example, disk "D:\Archive" and project GUID G give the folder
                // "D:\Archive\G". Disks without ProjectFolderExists, or whose folder is absent,
                // are skipped.
                folderName = disk.Name + @"\" + project.GUID;
                
                if (!System.IO.Directory.Exists(folderName))
                    continue;
                
                try
                {
                    // Only the accounts whose flag is true are passed; a null argument tells
                    // SetSubFolderSecurity to skip that account.
                    if (CanIntializeSecurityForElnenor && CanIntializeSecurityForRunner)
                    {
                        SetSubFolderSecurity(folderName, ElnenorUserController.ValidUserName, RunnerUser);
                    }
                    else if (CanIntializeSecurityForRunner)
                    {
                        SetSubFolderSecurity(folderName, null, RunnerUser);
                    }
                    else
                    {
                        SetSubFolderSecurity(folderName, ElnenorUserController.ValidUserName, null);
                    }
                }
                catch (Exception ex)
                {
                    // A failure partway through one disk's tree is logged, and the share update
                    // and the remaining disks still run.
                    WriteLog(null, "SetSubFolderSecurity:  " + ex.Message);
                }

                //set user settings
                CasNetShare.AddUser(m_FullComputerName, folderName, CasArchiveServerManager.GetProjectShareName(disk.Name, project.GUID), ElnenorUserController.ValidUserName, null);
            }
            // For example, one folder holding two files and one empty subfolder gives a count of
            // 4: two folders and two files.
            TimeSpan duration = DateTime.Now - startTime;
            WriteLog(null, "Security has been initialized. Time: " + duration.ToString() + " Count: " + secCount.ToString(), EventLogEntryType.SuccessAudit);
        }

        /// <summary>
        /// Seçili path'deki tüm alt klasörleri tarayıp herbirine duzeltme yapar
        /// </summary>
        /// <param name="path"></param>
        void SetSubFolderSecurity(string path, string elnenorUserName, string runnerUserName)
        {
            // Depth-first recursion: the folder itself, then its files, then each subfolder in
            // turn. A path that no longer exists returns without counting.
            DirectoryInfo selectedDirectory = new DirectoryInfo(path);
            if (!selectedDirectory.Exists)
                return;

            if (elnenorUserName != null)
                fileSec.AddUser(null, path, elnenorUserName, null);
            if (runnerUserName != null)
                fileSec.AddUser(null, path, runnerUserName, null);
            secCount++;

            FileInfo[] files = selectedDirectory.GetFiles();

            foreach (FileInfo fi in files)
            {
                secCount++;
                if (elnenorUserName != null)
                    fileSec.AddUser(null, fi.FullName, elnenorUserName, null);
                if (runnerUserName != null)
                    fileSec.AddUser(null, fi.FullName, runnerUserName, null);
            }

            DirectoryInfo[] folders = selectedDirectory.GetDirectories();
            foreach (DirectoryInfo di in folders)
            {
                SetSubFolderSecurity(di.FullName, elnenorUserName, runnerUserName);
            }
        }

        /// <summary>
        /// Every IP of the machine as read at start-up, not only the ones the talker listens on.
        /// </summary>
        public List<string> IPList { get { return m_IPList; } }
        /// <summary>
        /// Contains the connections will be replaced by archiver in the given amount of time.
        /// </summary>
        public MtsThreadSafeList<CasArchiveServerManager> DisconnectedArchivers
        {
            get { return m_DisconnectedList; }
        }

        public MPSListener MPSListener
        {
            get { return m_MPSListener; }
            set { m_MPSListener = value; }
        }

        public ElnenorConnections MPSConnList
        {
            get { return m_MPSConnList; }
        }

        public MtsArchiveDirectories ArchiveDirectories
        {
            get { return m_ArchiveDirectories; }
            set { m_ArchiveDirectories = value; }
        }

        public MtsILManagerList ILManagerList
        {
            get { return m_ILMamagerList; }
        }

        public MtsILMSettings ILMSettings
        {
            get { return m_ILMSettings; }
            set { m_ILMSettings = value; }
        }

        public MLProjectPool ProjectPool
        {
            get { return m_ProjectPool; }
            set { m_ProjectPool = value; }
        }

        public bool CanIntializeSecurityForElnenor
        {
            get { return m_CanIntializeSecurityForElnenor; }
        }

        public bool CanIntializeSecurityForRunner
        {
            get { return m_CanIntializeSecurityForRunner; }
        }

        public string ReplaceIPString
        {
            get { return m_ReplaceIPString; }
        }

        public string RunnerUser
        {
            get { return m_RunnerUser; }
        }

        /// <summary>
        /// Counts only connected archivers; those in DisconnectedArchivers are not included.
        /// </summary>
        public int ArchiverCount
        {
            get
            {
                return m_ArchiverList.Count;
            }
        }

        public string FullComputerName
        {
            get { return m_FullComputerName; }
        }

        public NetworkResourceFinder NetworkResourceFinder
        {
            get { return m_NetworkResourceFinder; }
        }
        public CasTalker Talker
        {
            get { return m_Talker; }

        }

        public MtsEventLogger Log
        {
            get
            {
                return m_EventLogger;
            }
        }

        /// <summary>
        /// Decrypts a base64 string with Rijndael using 256-bit blocks, a 256-bit key and PKCS7
        /// padding. The key is 32 bytes, one per character of a fixed string, and the same bytes
        /// serve as the IV. The plaintext is read with StreamReader's default UTF-8 decoding. Any
        /// failure, such as bad base64 or bad padding, returns null.
        /// </summary>
        internal string Format(String str)
        {
            try
            {

                System.Security.Cryptography.RijndaelManaged rij = new System.Security.Cryptography.RijndaelManaged();
                rij.BlockSize = 256;
                rij.KeySize = 256;
                rij.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                byte[] key = new byte[32];
                string mystring = "REPLACE_WITH_32_CHAR_KEY_VALUE__";
                for (int i = 0; i < mystring.Length; i++)
                {
                    key[i] = Convert.ToByte(mystring[i]);
                }
                MemoryStream filestream = new MemoryStream(Convert.FromBase64String(str));

                System.Security.Cryptography.ICryptoTransform desencrypt = rij.CreateDecryptor(key, key);

                filestream.Position = 0;

                System.Security.Cryptography.CryptoStream csread = new System.Security.Cryptography.CryptoStream(filestream, desencrypt, System.Security.Cryptography.CryptoStreamMode.Read);

                System.IO.StreamReader sr = new System.IO.StreamReader(csread);
                return sr.ReadToEnd();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// In cluster mode, or when con is null, returns CasServersStatics.IP. Otherwise it returns
        /// what the first pool containing the client's accept-socket IP hands out, falling back to
        /// CasServersStatics.IP when no pool matches or the pool gives an empty IP.
        /// </summary>
        public string GetProperIP(ElnenorConnection con)
        {
            if (CasServersStatics.ClusterEnabled)
            {
                return CasServersStatics.IP;
            }

            if (con == null)
                return CasServersStatics.IP;

            foreach (var pool in m_MultiIPPool.Values)
            {
                if (pool.IsInGroup(con.ConnInfoEx.AcceptSocketIP))
                {
                    string choosedip = pool.GetProperIP().IP;
                    if (!String.IsNullOrEmpty(choosedip))
                        return choosedip;
                }
            }
            return CasServersStatics.IP;
        }

        /// <summary>
        /// Undoes the GetProperIP choice on disconnect. It passes the AlternativeIP that the
        /// handshake stored on the connection to RemoveIP, on every pool whose group holds the
        /// connection's accept-socket IP.
        /// </summary>
        public void DecreaseIP(ElnenorConnection con)
        {
            foreach (var pool in m_MultiIPPool.Values)
            {
                string conip = con.ConnInfoEx.AcceptSocketIP;
                if (pool.IsInGroup(conip))
                {
                    pool.RemoveIP(con.AlternativeIP);
                }
            }
        }

        private void m_MPSListener_RemoveCancelPackage(MPSListener sender, ElnenorConnection con, MPSPackage package)
        {
            // An empty ArchiverID cannot be matched to any archiver, so the package is dropped.
            if (String.IsNullOrEmpty(package.ArchiverID))
                return;

            // The lookup is by the package's ArchiverID, which is the ConnectionID the archiver
            // was listed under. A client that has already gone is looked for in the disconnected
            // list instead, and its DateDisconnected is moved to now.
            CasArchiveServerManager archiver = m_ArchiverList[package.ArchiverID] as CasArchiveServerManager;
            if (archiver == null)
            {
                for (int i = 0; i < m_DisconnectedList.Count; i++)
                {
                    if (m_DisconnectedList[i].OwnerElnenorConnection.ConnectionID == package.ArchiverID)
                    {
                        archiver = m_DisconnectedList[i];
                        archiver.DateDisconnected = DateTime.Now;
                    }
                }
            }
            if (archiver == null)
                return;

            // A cancelled job is marked cancelled, removed from the archiver's objects, has Tag
            // set to false, and is reported to the client as Canceled. A package without a
            // CasArchiveJob is ignored.
            CasArchiveJob Job = package.ArchiveJob as CasArchiveJob;
            if (Job != null)
            {
                CasArchiveServerManager.SetJobCanceled(Job);
                archiver.DeleteObject(Job);
                Job.Tag = false;
                archiver.SendQueue(Job, CasArchiveCommand.Canceled);
            }
        }

        /// <summary>
        /// Relays an MPS progress update to the client that owns the job. The archiver is found the
        /// same way as in the other MPS handlers, and the job's progress is replaced by the
        /// package's ProgressArgs.
        /// </summary>
        private void m_MPSListener_ProgressPackage(MPSListener sender, ElnenorConnection con, MPSPackage package)
        {
            CasArchiveServerManager archiver = m_ArchiverList[package.ArchiverID] as CasArchiveServerManager;
            if (archiver == null)
            {
                for (int i = 0; i < m_DisconnectedList.Count; i++)
                {
                    if (m_DisconnectedList[i].OwnerElnenorConnection.ConnectionID == package.ArchiverID)
                    {
                        archiver = m_DisconnectedList[i];
                        archiver.DateDisconnected = DateTime.Now;
                        break;
                    }
                }
            }
            if (archiver == null)
                return;

            CasArchiveJob Job = package.ArchiveJob as CasArchiveJob;
            MtsProgressArg progressArg = package.ParameterCollection["ProgressArgs"] as MtsProgressArg;
            Job.ProgressArg = progressArg;
            // For example, this server "mas01" and MPS machine "mps02" give the server name "mas01
            // - mps02 (MPS)".
            Job.ProgressArg.ServerName = FullComputerName + " - " + con.ComputerName + " (MPS)";

            //Real Task kullanılacak
            setRealTask(Job);

            // Checked in order, so a transcode profile wins over a proxy profile, and a proxy
            // profile over a web proxy one. With none set, Status stays as the package sent it.
            if (Job.TranscodeProfile != null)
            {
                Job.ProgressArg.Status = InfoMessage.TrancodingSource;
            }
            else if (Job.ProxyProfile != null)
            {
                Job.ProgressArg.Status = InfoMessage.CreatingProxy;
            }
            else if (Job.WebProxyProfile != null)
            {
                Job.ProgressArg.Status = InfoMessage.CreatingProxy;
            }

            archiver.SendQueue(Job, CasArchiveCommand.QueueAdd, false);
        }

        /// <summary>
        /// Rewrites a UNC path to this machine's name and asks CASUNC for the local path. For
        /// example, "\\host\share\dir\f" becomes "\\MACHINE\share\dir\f", and a result such as
        /// "D:\s\dir\f\" loses its trailing backslash. The path needs a backslash after the host
        /// part; otherwise IndexOf gives -1 and Substring throws.
        /// </summary>
        private string GetLocalPath(string UNC)
        {
            int index = UNC.IndexOf(@"\", 2);
            string deger = UNC.Substring(index, UNC.Length - index);
            string localpath = @"\\" + System.Environment.MachineName + deger;
            String returnValue = CASUNC.GetLocalPath(localpath, System.Environment.MachineName);
            if (String.IsNullOrEmpty(returnValue))
                return UNC;

            if (returnValue.EndsWith(@"\"))
                returnValue = returnValue.Remove(returnValue.Length - 1, 1);
            return returnValue;
        }

        /// <summary>
        /// Applies a finished, rejected or failed MPS job to its archiver. It updates the job's
        /// paths, flags and error code, then tells the client through SendQueue, SendResult or
        /// SendRetrieveResult. It may also put the job back at the top of the archiver's queue for
        /// its next step.
        /// </summary>
        private void m_MPSListener_JobResultPackage(MPSListener sender, ElnenorConnection con, MPSPackage package)
        {
            CasArchiveServerManager archiver = m_ArchiverList[package.ArchiverID] as CasArchiveServerManager;
            if (archiver == null)
            {
                for (int i = 0; i < m_DisconnectedList.Count; i++)
                {
                    if (m_DisconnectedList[i].OwnerElnenorConnection.ConnectionID == package.ArchiverID)
                    {
                        archiver = m_DisconnectedList[i];
                        archiver.DateDisconnected = DateTime.Now;
                    }
                }
            }
            if (archiver == null)
                return;

            CasArchiveJob Job = package.ArchiveJob as CasArchiveJob;
            // CmdResultType must be present, because the cast from a missing entry would throw.
            // ErrorCode is optional and defaults to None.
            MPSCommandResult cmdResultType = (MPSCommandResult)package.ParameterCollection["CmdResultType"];
            CasMasError errorCode = CasMasError.None;
            if (package.ParameterCollection.ContainsKey("ErrorCode"))
            {
                errorCode = (CasMasError)package.ParameterCollection["ErrorCode"];
            }

            //if job is rejected
            if (cmdResultType == MPSCommandResult.Rejected)
            {
                // A rejected job leaves MPS tracking and loses all its profiles and overlay, so it
                // cannot be sent to MPS again as is. With no error code it stays queued
                // (QueueAdd); with one it is removed.
                if (archiver.MPSObjectGUIDs.Contains(Job.ObjectID))
                    archiver.MPSObjectGUIDs.Remove(Job.ObjectID);

                CasArchiveServerManager.SetErrorCode(Job, errorCode);
                Job.TranscodeProfile = null;
                Job.ProxyProfile = null;
                Job.WebProxyProfile = null;
                Job.TranscodeOverlay = null;
                CasArchiveServerManager.SetJobCanceled(Job);
                if (Job.ProgressArg != null)
                    Job.ProgressArg.Status = InfoMessage.Canceled;
                if (errorCode == CasMasError.None)
                {
                    archiver.SendQueue(Job, CasArchiveCommand.QueueAdd);
                    return;
                }
                else
                {
                    archiver.SendQueue(Job, CasArchiveCommand.QueueRemove);
                    return;
                }
            }


            // Only a cancelled or Finished progress counts as completion. Any other status falls
            // to the final else branch, which treats the job as not completed.
            MtsProgressArg progressArg = package.ParameterCollection["ProgressArgs"] as MtsProgressArg;
            if (progressArg.IsCancelled || progressArg.Status == InfoMessage.Finished)
            {
                if (archiver.MPSObjectGUIDs.Contains(Job.ObjectID))
                    archiver.MPSObjectGUIDs.Remove(Job.ObjectID);

                string destPath = "";
                if (package.ParameterCollection.ContainsKey("FinalFilePath"))
                {
                    destPath = package.ParameterCollection["FinalFilePath"].ToString();
                }


                //if the command is archive
                if (Job.Task == CasArchiveCommand.Archive)
                {
                    //Check first, is it done for file or proxy
                    if (Job.TranscodeProfile != null)//File
                    {
                        // A transcoded file replaces the source: the MPS output path becomes both
                        // the destination and the archive source. The former path is kept so a
                        // Move job can delete the original afterwards.
                        string FormerPath = Job.FormerPath;

                        Job.DestinationPath = destPath;
                        Job.ArchiveSourcePath = Job.DestinationPath;//henüz kopyalama işlemi olmadığı için
                        if (MtsFileHelper.IsMultiFileFormat(destPath))
                        {
                            Job.LocalArchiveSourcePath = GetLocalPath(destPath);
                        }
                        Job.ArcFile = false;
                        Job.TranscodeProfile = null;
                        Job.FileSuccess = (cmdResultType == MPSCommandResult.Successful) ? true : false;
                        if (!Job.FileSuccess)
                        {
                            CasArchiveServerManager.SetErrorCode(Job, errorCode);
                        }
                        else
                        {
                            Job.Fileinfo = new FileInfo(Job.ArchiveSourcePath);
                            // The original is deleted only for Move jobs with no source connection
                            // parameter. A negative result from DeleteFile leaves the file in
                            // place and adds the FileCopiedButNotDeleted warning.
                            if (Job.Move && Job.ConnectionParamForSourceArchive == null && MtsFileHelper.DeleteFile(FormerPath) < 0)
                            {
                                CasArchiveServerManager.SetWarning(Job, MtsServerWarnings.FileCopiedButNotDeleted);
                            }

                            // The MD5 signature is taken from the transcoded file now at
                            // ArchiveSourcePath, not from the original.
                            Job.FileSignature = ObmenoFileHasher.ComputeMD5Hash(Job.ArchiveSourcePath, false);
                        }
                    }
                    else //Proxies
                    {
                        if (Job.ProxyProfile != null)
                        {
                            // QueueAdd is sent before the job's paths and flags are updated. The
                            // branch always ends with QueueRemove and returns, so a proxy result
                            // never reaches the asset-creation step below.
                            archiver.SendQueue(Job, CasArchiveCommand.QueueAdd);
                            Job.ProxyDestinationPath = destPath;
                            Job.ArchiveProxyPath = Job.ProxyDestinationPath;//henüz kopyalama işlemi olmadığı için
                            if (MtsFileHelper.IsMultiFileFormat(destPath))
                            {
                                Job.LocalArchiveProxyPath = GetLocalPath(destPath);
                            }
                            Job.ArcProxy = false;
                            Job.ProxyProfile = null;
                            Job.ProxyFileSuccess = (cmdResultType == MPSCommandResult.Successful) ? true : false;
                            if (!Job.ProxyFileSuccess)
                            {
                                Job.Tag = false;
                                Job.ArchiveProxyPath = null;
                                progressArg.Status = InfoMessage.Finished;
                                CasArchiveServerManager.SetWarning(Job, MtsServerWarnings.ProxyNotCreated);
                            }
                            else
                            {
                                // A successful proxy ends with status Finished, while a successful
                                // web proxy below ends with Waiting. Both send their result before
                                // QueueRemove.
                                Job.ProgressArg.Status = InfoMessage.Finished;
                                Job.ProxyFileinfo = new FileInfo(Job.ArchiveProxyPath);
                                archiver.SendResult(Job, CasArchiveCommand.SetProxyResult, false);
                            }

                            archiver.SendQueue(Job, CasArchiveCommand.QueueRemove);
                            return;
                        }
                        else if (Job.WebProxyProfile != null)
                        {
                            archiver.SendQueue(Job, CasArchiveCommand.QueueAdd);
                            Job.WebProksiDestinationPath = destPath;
                            Job.WebProksiArchivePath = Job.WebProksiDestinationPath;
                            if (MtsFileHelper.IsMultiFileFormat(destPath))
                            {
                                Job.WebProksiLocalArchivePath = GetLocalPath(destPath);
                            }
                            Job.ArcWebProxy = false;
                            Job.WebProxyProfile = null;
                            Job.WebProxyFileSuccess = (cmdResultType == MPSCommandResult.Successful) ? true : false;
                            if (!Job.WebProxyFileSuccess)
                            {
                                Job.Tag = false;
                                progressArg.Status = InfoMessage.Finished;
                                Job.WebProksiArchivePath = null;
                                CasArchiveServerManager.SetWarning(Job, MtsServerWarnings.WebProxyNotCreated);

                            }
                            else
                            {
                                Job.ProgressArg.Status = InfoMessage.Waiting;
                                Job.WebProxyFileinfo = new FileInfo(Job.WebProksiArchivePath);
                                archiver.SendResult(Job, CasArchiveCommand.SetWebProxyResult, false);
                            }

                            archiver.SendQueue(Job, CasArchiveCommand.QueueRemove);
                            return;
                        }
                    }

                    // Reached for an archive job whose file was transcoded, or that had no profile
                    // at all. AssetCreationMode defaults to DoNothing when the package does not
                    // carry it.
                    AssetCreationMode assetCreationMode = AssetCreationMode.DoNothing;
                    if (package.ParameterCollection.ContainsKey("AssetCreationMode"))
                    {
                        assetCreationMode = (AssetCreationMode)package.ParameterCollection["AssetCreationMode"];
                    }

                    if (assetCreationMode == AssetCreationMode.Attach)
                    {
                        // In Attach mode the archiver's SendRemoveOrAddFromAttachments is handed
                        // to SaveAttachment as a callback, and no Result is sent to the client
                        // from here.
                        Action<CasArchiveJob, bool> func = new Action<CasArchiveJob, bool>(archiver.SendRemoveOrAddFromAttachments);
                        CasArchiveServerManager.SaveAttachment(Job, false, archiver.OwnerProject, func);
                        archiver.SendQueue(Job, CasArchiveCommand.QueueRemove);
                    }
                    else
                    {
                        archiver.SendResult(Job, CasArchiveCommand.Result, false);
                        if (errorCode == CasMasError.None)
                        {
                            // With no error and any Arc flag still set, the job goes back to the
                            // top of the queue for its next archive step, and returns without
                            // QueueRemove. For example, after a file transcode ArcFile is false,
                            // but a pending ArcProxy requeues it.
                            if (Job.ArcProxy || Job.ArcWebProxy || Job.ArcFile)
                            {
                                archiver.AddTopOfTheQueue(Job, CasArchiveCommand.Archive, false);
                                return;
                            }
                        }
                        archiver.SendQueue(Job, CasArchiveCommand.QueueRemove);
                    }
                }
                else if (Job.Task == CasArchiveCommand.Retrieve)
                {
                    // On failure, the error is set and the job removed. On success with ProxyFirst
                    // and RetProxy, the job is requeued at the top for a proxy retrieve with
                    // Transcode off; with no proxy requested, the proxy path is cleared.
                    // QueueRemove follows in both success cases.
                    Job.RetFile = (cmdResultType == MPSCommandResult.Successful) ? true : false;
                    if (!Job.RetFile)
                    {
                        CasArchiveServerManager.SetErrorCode(Job, errorCode);
                        archiver.SendQueue(Job, CasArchiveCommand.QueueRemove);
                    }
                    else
                    {
                        Job.RetFile = false;
                        Job.TranscodeProfile = null;
                        if (Job.ProxyFirst && Job.RetProxy)
                        {
                            Job.Transcode = false;
                            Job.ProgressArg.Status = InfoMessage.Waiting;
                            archiver.AddTopOfTheQueue(Job, CasArchiveCommand.Retrieve, true);
                        }
                        else if (!Job.RetProxy)
                        {
                            Job.RetrieveProxyPath = null;
                        }

                        archiver.SendQueue(Job, CasArchiveCommand.QueueRemove);
                    }

                    // Skipped only when a proxy retrieve was just requeued, so the client gets the
                    // retrieve result once both parts are done. A failed retrieve still sends it.
                    if (!(Job.ProxyFirst && Job.RetProxy))
                        archiver.SendRetrieveResult(Job);
                }
                else if (Job.Task == CasArchiveCommand.SetProxy)
                {
                    // A proxy made on its own: success stores the output path and sends
                    // SetProxyResult, failure sets the error code. Either way the job leaves the
                    // queue.
                    Job.ProxyFileSuccess = (cmdResultType == MPSCommandResult.Successful) ? true : false;
                    Job.ProxyProfile = null;
                    if (Job.ProxyFileSuccess)
                    {
                        Job.ArchiveProxyPath = destPath;
                        if (MtsFileHelper.IsMultiFileFormat(destPath))
                        {
                            Job.LocalArchiveProxyPath = GetLocalPath(destPath);
                        }
                        Job.ProxyFileinfo = new System.IO.FileInfo(Job.ArchiveProxyPath);
                        archiver.SendResult(Job, CasArchiveCommand.SetProxyResult, false);
                    }
                    else
                    {
                        CasArchiveServerManager.SetErrorCode(Job, errorCode);
                    }

                    archiver.SendQueue(Job, CasArchiveCommand.QueueRemove);
                }
                else if (Job.Task == CasArchiveCommand.SetWebProxy)
                {
                    Job.WebProxyFileSuccess = (cmdResultType == MPSCommandResult.Successful) ? true : false;
                    Job.WebProxyProfile = null;
                    if (Job.WebProxyFileSuccess)
                    {
                        Job.WebProksiArchivePath = destPath;
                        if (MtsFileHelper.IsMultiFileFormat(destPath))
                        {
                            Job.WebProksiLocalArchivePath = GetLocalPath(destPath);
                        }
                        Job.WebProxyFileinfo = new System.IO.FileInfo(Job.WebProksiArchivePath);
                        archiver.SendResult(Job, CasArchiveCommand.SetWebProxyResult, false);
                    }
                    else
                    {
                        CasArchiveServerManager.SetErrorCode(Job, errorCode);
                    }

                    archiver.SendQueue(Job, CasArchiveCommand.QueueRemove);
                }
            }
            else //if not completed with success
            {
                // Reached when MPS reported neither finished nor cancelled. All profiles are
                // cleared, and the job stays queued only when no error code came with it.
                CasArchiveServerManager.SetErrorCode(Job, errorCode);
                Job.TranscodeProfile = null;
                Job.ProxyProfile = null;
                Job.WebProxyProfile = null;
                if (errorCode == CasMasError.None)
                {
                    archiver.SendQueue(Job, CasArchiveCommand.QueueAdd);
                    return;
                }
                else
                {
                    archiver.SendQueue(Job, CasArchiveCommand.QueueRemove);
                }
            }
        }

        /// <summary>
        /// Copies the job's Task into its progress Task for Archive, Retrieve and SetProxy. For any
        /// other Task, including SetWebProxy, ProgressArg.Task is left unchanged.
        /// </summary>
        void setRealTask(CasArchiveJob Job)
        {
            if (Job.Task == CasArchiveCommand.Archive)//Arşive kabul ediliyor. Bunun içindeki akışta taskconfigin deger almasi icin boyle bir kontrol edildi
            {
                Job.ProgressArg.Task = InfoMessage.Archive;
            }
            else if (Job.Task == CasArchiveCommand.Retrieve)
            {
                Job.ProgressArg.Task = InfoMessage.RetrieveRequest;
            }
            else if (Job.Task == CasArchiveCommand.SetProxy)
            {
                Job.ProgressArg.Task = InfoMessage.CreateProxy;
            }
        }

        /// <summary>
        /// Does nothing before loadILManager has created ILMSettings.
        /// </summary>
        public void SaveILMList()
        {
            if (ILMSettings == null)
                return;

            ILMSettings.Save(MtsStorageManagementKeys.ILMSettingsDFileName);
        }

        /// <summary>
        /// Extensions are reloaded before the project fields are loaded.
        /// </summary>
        private void loadProject(MLProject project)
        {
            project.ExtensionManager.ReloadExtensions();
            project.LoadProjectFields();
        }

        /// <summary>
        /// Opens every project listed in the lifecycle settings and gives each the same per-project
        /// setup as createProjectForPool. It creates one MtsILManager per project, but does not
        /// start it.
        /// </summary>
        private void loadILManager()
        {
            ILMSettings = new MtsILMSettings();

            // ILMSettings is created before this check, so when the session's LT is "M" the object
            // exists but is empty and no project is opened.
            if (CasStatics.Session.LT == "M")
                return;

            ILMSettings.LoadFromFile(MtsStorageManagementKeys.ILMSettingsEFileName);

            MtsILMProjectInfo ilmProjectInfo = null;
            MtsILManager tempilmanager = null;
            MLProject project = null;

            for (int i = 0; i < ILMSettings.ProjectList.Count; i++)
            {
                ilmProjectInfo = ILMSettings.ProjectList[i];
                if (ilmProjectInfo.ConnectionString != null)
                {
					project = MLProject.LoadByConnectionString(ilmProjectInfo.ConnectionString, ilmProjectInfo.OracleDBName, ilmProjectInfo.ProjectID);

                    if (project != null)
                    {
						if (project.CurrentUser == null)
							project.CurrentUser = CasStatics.ILMUser;

                        loadProject(project);
                        ProjectPool.Add(project);
                        project.FileSignatureWorker = new MtsFileSignatureWorker();

                        if (m_blnComputerNameChanged)
                            project.ArchiveProject.UpdateServerNameProperties(m_FullComputerLastName, m_FullComputerName);

                        if (m_blnComputerIPChanged)
                            project.Database.ReplaceIP(m_ServerLastIP, m_ServerIP, m_FullComputerName);

                        project.Database.ObjectPropertiesSet(m_FullComputerLastName, MtsStorageManagementKeys.ArchiveServerIP, m_ServerIP);
                        InitialFolderSecurityWithDelegate(project);
                    }
                    else
                    {
                        // A project that cannot be opened is dropped from the in-memory list. i is
                        // stepped back so the entry that shifted into slot i is not skipped.
                        // Entries without a connection string are skipped but kept.
                        ILMSettings.ProjectList.Remove(ilmProjectInfo);
                        i--;
                        WriteLog("", "Failed to open project, please check database server connectivity" + ilmProjectInfo.ProjectName, EventLogEntryType.Warning);
                        continue;
                    }

                    // An existing manager for the same project ID is replaced, and archive-server
                    // folder connection starts only when a manager was created.
                    tempilmanager = MtsILManager.CreateILManager(this, ilmProjectInfo.ProjectID);

                    if (tempilmanager != null)
                    {
                        project.ArchiveProject.ConnectAllArchiveServersFolderWithDelegate();
                        m_ILMamagerList.Remove(ilmProjectInfo.ProjectID);
                        m_ILMamagerList.Add(ilmProjectInfo.ProjectID, tempilmanager);
                    }

                    // Opens at most about ten projects a second.
                    Thread.Sleep(100);
                }
            }
        }

        private void startAllILManagers()
        {
            foreach (MtsILManager item in m_ILMamagerList.Values)
            {
                item.Start();
            }
        }

        /// <summary>
        /// Saves the current computer name, machine IP and both users' SIDs for the next start's
        /// comparison. A failure, for example a SID that cannot be resolved, is logged, and nothing
        /// after the failing step is saved.
        /// </summary>
        private void AddUserSIDtoConfigFile()
        {
            try
            {
                CasServersStatics.CONFIG.SetValue(CasServersStatics.COMPUTER_LASTNAME, CasServersStatics.FULL_COMPUTER_NAME);
                CasServersStatics.CONFIG.SetValue(CasServersStatics.SERVER_LAST_IP, CASCarrier.GetMachineIp());

                Sid validsid = new Sid(ElnenorUserController.ValidUserName);
                CasServersStatics.CONFIG.SetValue(CasServersStatics.METUSVALIDUSER_SID, validsid.SidString);

                Sid runnersid = new Sid(RunnerUser);
                CasServersStatics.CONFIG.SetValue(CasServersStatics.RUNNERUSER_SID, runnersid.SidString);

                CasServersStatics.CONFIG.Save();
            }
            catch (Exception ex)
            {
                WriteLog(null, "From MultiArchive Server->AddUserSIDtoFile:  " + ex.Message);
            }

        }

        /// <summary>
        /// When the configured IP is the localhost IP, the full computer name is used instead. For
        /// example, a local-only setup shares paths by name, not by IP.
        /// </summary>
        private string GetIP()
        {
            string repStr = null;
            repStr = CasServersStatics.IP == CasServersStatics.LOCALHOST_IP ? m_FullComputerName : CasServersStatics.IP;
            return repStr;
        }


        /// <summary>
        /// Removes the connection from the talker's and the MPS lists and releases its pooled IP.
        /// If it belonged to an archiver, the archiver is marked for disposal and moved to the
        /// disconnected list.
        /// </summary>
        private void m_Talker_OnDisconnect(CasTalker objTalker, ElnenorConnection elnenorConn)
        {
            try
            {
                if (elnenorConn != null)
                {
                    m_Talker.ElnenorConnections.Remove(elnenorConn);
                    MPSConnList.Remove(elnenorConn);
                    DecreaseIP(elnenorConn);
                    //if the disconnected connection is archiver.
                    if (!m_ArchiverList.ContainsKey(elnenorConn.ConnectionID))
                        return;

                    // The manager is moved rather than disposed, so DisconnectedArchivers and the
                    // MPS handlers can still reach it.
                    CasArchiveServerManager archiver = (CasArchiveServerManager)m_ArchiverList[elnenorConn.ConnectionID];
                    if (archiver != null)
                    {
                        archiver.DisposeMe = true;
                        archiver.DateDisconnected = DateTime.Now;
                        m_ArchiverList.Remove(elnenorConn.ConnectionID);
                        m_DisconnectedList.Add(archiver);
                    }
                }
                else
                    WriteLog(this, "ElnenorConn is null", EventLogEntryType.Error);
            }
            catch (Exception Ex)
            {
                WriteLog(null, "m_Talker_OnDisconnect:" + Ex.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Only connections on the configured MPS port get an immediate ACPT reply. Other clients
        /// are answered in m_Talker_OnHandShake.
        /// </summary>
        private void m_Talker_OnConnectionMade(CasTalker objTalker, ElnenorConnection elnenorConn)
        {
            try
            {
                if (CasServersStatics.CONFIG == null)
                    return;

                if (elnenorConn.Port == CasServersStatics.CONFIG.GetIntValue("MPSPortNumber"))
                {
                    ElnenorConnection handShakeCon = new ElnenorConnection();
                    handShakeCon.ComputerName = CasServersStatics.FULL_COMPUTER_NAME;
                    handShakeCon.DatabaseInfo = new DatabaseInfo() { ShareColl = ShareCollection.LocalShares };
                    handShakeCon.ProjectType = CasProjectType.MAS;
                    handShakeCon.ConnParam = GetConnParam();

                    CasCommand Command = new CasCommand(CasCommandTypes.ACPT, MtsConverter.ToByteArray(handShakeCon));
                    Talker.Send(elnenorConn, Command);
                }
            }
            catch (Exception Ex)
            {
                WriteLog(null, "m_Talker_OnConnectionMade:" + Ex.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Builds the connection parameters sent in the ACPT reply. x gets the valid user name,
        /// prefixed with the machine name and a backslash unless clustering is on. z gets
        /// ElnenorUserController.PWD, or a fixed fallback when that is null. y is null.
        /// </summary>
        public CasNetConnParam GetConnParam()
        {
            CasNetConnParam connParam = new CasNetConnParam();
            connParam.y = null;
            if (!CasServersStatics.ClusterEnabled)
            {
                connParam.x = Environment.MachineName + @"\" + ElnenorUserController.ValidUserName;
            }
            else
            {
                connParam.x = ElnenorUserController.ValidUserName;
            }

            connParam.z = ElnenorUserController.PWD;
            if (connParam.z == null)
                connParam.z = "12345";

            return connParam;
        }

        /// <summary>
        /// Returns the existing entry for the project's GUID when there is one. Otherwise it adds a
        /// new entry and saves the settings file; the fields are filled after the Add but before
        /// SaveILMList, so the saved file includes them.
        /// </summary>
        public MtsILMProjectInfo CreateILMProjectInfo(MLProject project)
        {
            MtsILMProjectInfo ilmProjInfo = ILMSettings.ProjectList[project.GUID];
            if (ilmProjInfo != null)
                return ilmProjInfo;

            ilmProjInfo = new MtsILMProjectInfo();
            ILMSettings.ProjectList.Add(ilmProjInfo);
            ilmProjInfo.ConnectionString = project.Database.ConnectionString;
            ilmProjInfo.OracleDBName = project.Database.DbLocation;
            ilmProjInfo.ProjectID = project.GUID;
            ilmProjInfo.ProjectName = project.ObjectName;
            SaveILMList();
            return ilmProjInfo;
        }

        /// <summary>
        /// Separate locks let a project load and a lifecycle-manager creation for different
        /// connections proceed at the same time.
        /// </summary>
        Object m_SynchObjProject = new Object();
        Object m_SynchObjILM = new Object();

        //Thread safe
        private MLProject createProjectForPool(ElnenorConnection elnenorConn)
        {
            // Returns the pooled project for the connection, or loads it once from the
            // connection's database info. The lock keeps two connections of the same project from
            // loading it twice. Exceptions are logged, and whatever project value was reached is
            // returned.
            lock (m_SynchObjProject)
            {

                MLProject project = null;
                try
                {
                    project = ProjectPool[elnenorConn.ProjectID];
                    if (project == null)
                    {
                        if (String.IsNullOrEmpty(elnenorConn.DatabaseInfo.ConnectionString))
                            return null;
                        project = MLProject.LoadByConnectionString(elnenorConn.DatabaseInfo.ConnectionString, elnenorConn.DatabaseInfo.DbLocation, elnenorConn.ProjectID);

                        // A project of another type is logged as an error but is still pooled and
                        // used.
                        if (project != null && project.ProjectType != CasProjectType.ARCHIVE)
                        {
                            WriteLog(this, "Invalid project type detected! Project Type: " + project.ProjectType.ToString() + ". Project GUID: " + project.GUID + ". Project Name: " + project.ObjectName, EventLogEntryType.Error);
                        }

                        if (project != null)
                        {
							if (project.CurrentUser == null)
								project.CurrentUser = CasStatics.ILMUser;

                            loadProject(project);
                            project.ArchiveProject.ConnectAllArchiveServersFolderWithDelegate();
                            ProjectPool.Add(project);
                            project.FileSignatureWorker = new MtsFileSignatureWorker();

                            if (m_blnComputerNameChanged)
                                project.ArchiveProject.UpdateServerNameProperties(m_FullComputerLastName, m_FullComputerName);

                            if (m_blnComputerIPChanged)
                                project.Database.ReplaceIP(m_ServerLastIP, m_ServerIP, m_FullComputerName);

                            project.Database.ObjectPropertiesSet(m_FullComputerLastName, MtsStorageManagementKeys.ArchiveServerIP, m_ServerIP);
                            InitialFolderSecurityWithDelegate(project);
                        }
                    }
                }
                catch (Exception ex)
                {
                    WriteLog("", "createProjectForPool \r\n" + ex.ToString(), EventLogEntryType.Error);
                }
                return project;
            }
        }

        //Thread safe
        private void createILManager(ElnenorConnection elnenorConn)
        {
            // Under its own lock, creates and starts a lifecycle manager for the connection's
            // project when none is listed yet. A second connection of the same project returns
            // early.
            lock (m_SynchObjILM)
            {
                if (m_ILMamagerList.ContainsKey(elnenorConn.ProjectID))
                    return;
                try
                {
                    MtsILManager ilmanager = m_ILMamagerList[elnenorConn.ProjectID];
                    if (ilmanager == null)
                    {
                        ilmanager = new MtsILManager(this, elnenorConn.ProjectID);
                        ilmanager.Start();
                        m_ILMamagerList.Add(elnenorConn.ProjectID, ilmanager);
                    }
                }
                catch (Exception ex)
                {

                    WriteLog("", "Create ILM Manager \r\n" + ex.ToString(), EventLogEntryType.Error);
                }
            }
        }

        /// <summary>
        /// Answers a non-MPS client with an ACPT reply carrying this server's identity, connection
        /// parameters and an IP chosen from the pools. For a project it then prepares the project
        /// and lifecycle manager and lists an archiver, unless the server is full. MPS connections
        /// are only added to MPSConnList.
        /// </summary>
        private void m_Talker_OnHandShake(CasTalker objTalker, ElnenorConnection elnenorConn)
        {
            try
            {

                // With session LT "A", a client whose short computer name differs from this
                // machine's name gets no reply at all. The comparison ignores case.
                if (CasStatics.Session.LT == "A" && elnenorConn.ComputerName != null)
                {
                    string shortname = CASCarrier.GetShortName(elnenorConn.ComputerName);
                    if (String.Compare(shortname, Environment.MachineName.ToLowerInvariant(), true) != 0)
                        return;
                }
                if (elnenorConn.ProjectType != CasProjectType.MPS)
                {
                    ElnenorConnection handShakeCon = new ElnenorConnection();
                    handShakeCon.ComputerName = CasServersStatics.FULL_COMPUTER_NAME;
                    handShakeCon.DatabaseInfo = new DatabaseInfo() { ShareColl = ShareCollection.LocalShares };
                    handShakeCon.ProjectType = CasProjectType.MAS;
                    handShakeCon.ConnParam = GetConnParam();
                    // The chosen IP is also stored on the client's connection, so DecreaseIP can
                    // release it when the connection closes.
                    handShakeCon.AlternativeIP = GetProperIP(elnenorConn);
                    elnenorConn.AlternativeIP = handShakeCon.AlternativeIP;
                    elnenorConn.CreatedDate = DateTime.Now;
                    WriteLog("", "IP for " + elnenorConn.ComputerName + " is " + handShakeCon.AlternativeIP);
                    CasCommand cssCommand = new CasCommand(CasCommandTypes.ACPT, MtsConverter.ToByteArray(handShakeCon));
                    Talker.Send(elnenorConn, cssCommand);

                    //creating ilm manager
                    if (elnenorConn.ProjectID != null)
                    {
                        // A connection without a ProjectID gets the reply but no archiver.
                        MLProject project = createProjectForPool(elnenorConn);
                        createILManager(elnenorConn);
                    }
                    else
                    {
                        return;
                    }
                    // check the count limit
                    if (m_ArchiveServerSettings != null)
                    {
                        // A new archiver is listed while the count is at most ClientLimitCount.
                        // For example, with a limit of 10 a client arriving at count 10 is added,
                        // and one arriving at 11 gets ServerFull and is disconnected.
                        if (m_ArchiverList.Count <= m_ArchiveServerSettings.ClientLimitCount)
                        {
                            CasArchiveServerManager archiver = null;
                            if (!m_ArchiverList.ContainsKey(elnenorConn.ConnectionID))
                            {
                                if (archiver == null)
                                {
                                    archiver = new CasArchiveServerManager(this, elnenorConn);
                                }
                                m_ArchiverList.Add(elnenorConn.ConnectionID, archiver);
                            }
                        }
                        else
                        {
                            SendResponse(elnenorConn, new CasArchiveJob(), CasArchiveCommand.ServerFull);
                            Talker.Disconnect(elnenorConn);
                        }
                    }
                }
                else
                {
                    MPSConnList.Add(elnenorConn);
                }
            }
            catch (OutOfMemoryException ex)
            {
                WriteLog(null, "Handshake:" + ex.ToString(), EventLogEntryType.Error);
                // An OutOfMemoryException is logged and passed on to the talker, while all other
                // exceptions end the handshake here after logging.
                throw ex;
            }
            catch (Exception Ex)
            {
                WriteLog(null, "Handshake:" + Ex.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Handles one command package from a client. Settings and rule-run packages are handled
        /// here and return. Other packages go to the connection's archiver, which is created on
        /// first use when the server is not full; the project's lifecycle manager is then made sure
        /// to exist.
        /// </summary>
        private void m_Talker_OnArchiveCommand(CasTalker objTalker, ElnenorConnection elnenorConn, object obj)
        {
            try
            {
                CasArchivePackage package = (CasArchivePackage)obj;
                if (package.Type == CasArchiveCommand.ArchiveSettings)
                {
                    // Changes the client limit for all later connections and persists it at once.
                    // Archivers already listed over the new limit are kept.
                    m_ArchiveServerSettings.ClientLimitCount = Convert.ToInt32(package.Tag);
                    m_ArchiveServerSettings.Save(ArchiveServerSettingFilePath);
                    return;
                }
                else if (package.Type == CasArchiveCommand.RunILMRuleNow)
                {
                    m_ILMamagerList.RunRuleNow(elnenorConn, package.Job.ILMRuleGUID);
                    return;
                }

                // Non-MPS connections without a ProjectID stop here, so their commands reach no
                // archiver.
                if (elnenorConn.ProjectType != CasProjectType.MPS)
                {
                    if (elnenorConn.ProjectID != null)
                    {
                        MLProject project = createProjectForPool(elnenorConn);
                        createILManager(elnenorConn);
                    }
                    else
                    {
                        return;
                    }
                }


                CasArchiveServerManager archiver = null;
                if (m_ArchiverList.ContainsKey(elnenorConn.ConnectionID))
                {
                    archiver = m_ArchiverList[elnenorConn.ConnectionID] as CasArchiveServerManager;
                }

                if (archiver == null)
                {
                    // Uses the same limit test as the handshake. When full, the client is told
                    // ServerFull but stays connected.
                    if (m_ArchiverList.Count <= m_ArchiveServerSettings.ClientLimitCount)
                    {
                        CasArchiveServerManager archiData = new CasArchiveServerManager(this, elnenorConn);
                        m_ArchiverList.Add(elnenorConn.ConnectionID, archiData);

                        // The return value is not used, so a matching item on another archiver
                        // does not stop the command from being queued here.
                        SearchAllArchiver(package, elnenorConn);
                        archiData.AddAchiveCommand(objTalker, elnenorConn, package);
                    }
                    else
                    {
                        WriteLog("", "Server is full. Client Count: " + m_ArchiverList.Count);
                        SendResponse(elnenorConn, new CasArchiveJob(), CasArchiveCommand.ServerFull);
                    }
                }
                else if (archiver != null)
                {
                    SearchAllArchiver(package, elnenorConn);
                    archiver.AddAchiveCommand(objTalker, elnenorConn, package);
                }

                // A missing manager is created and started here as a fallback, and the event is
                // logged as a warning.
                MtsILManager tempilManager = m_ILMamagerList[elnenorConn.ProjectID];
                if (tempilManager == null)
                {
                    WriteLog("", "ArchiveCommand\r\nILManager is NULL ...ProjectID=" + elnenorConn.ProjectID, EventLogEntryType.Warning);
                    tempilManager = new MtsILManager(this, elnenorConn.ProjectID);
                    tempilManager.Start();
                    m_ILMamagerList.Add(elnenorConn.ProjectID, tempilManager);
                }
            }
            catch (OutOfMemoryException ex)
            {
                WriteLog(null, "ArchiveCommand:" + ex.ToString(), EventLogEntryType.Error);
                throw ex;
            }
            catch (Exception Ex)
            {
                WriteLog(null, "ArchiveCommand: " + Ex.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Queues a job the server makes itself (a lifecycle rule's) with an archiver of the
        /// project, as its client's job; false when no client of the project is connected.
        /// </summary>
        public bool AddArchiveCommand(string projectID, CasArchivePackage package)
        {
            // Iterates a copy of Values, because another thread may change the synchronized table
            // meanwhile. Only the first archiver of the project receives the package.
            foreach (CasArchiveServerManager archiver in new ArrayList(m_ArchiverList.Values))
            {
                if (archiver.OwnerElnenorConnection.ProjectID == projectID)
                {
                    archiver.AddAchiveCommand(Talker, archiver.OwnerElnenorConnection, package);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Pauses every lifecycle manager listed at the time of the call; managers added later
        /// start unpaused.
        /// </summary>
        public void PauseAllILManagers()
        {
            foreach (MtsILManager item in ILManagerList.Values)
            {
                item.Pause();
            }
        }

        /// <summary>
        /// Enumerates the live keys, so an exception from any archiver, or a list change during the
        /// loop, ends it. The remaining archivers are not paused, and the error is logged.
        /// </summary>
        public void PauseAllArchivers()
        {
            try
            {
                CasArchiveServerManager archiver = null;
                foreach (string key in m_ArchiverList.Keys)
                {
                    archiver = m_ArchiverList[key] as CasArchiveServerManager;
                    archiver.PauseArchiver();
                }
            }
            catch (Exception Ex)
            {
                string exMessage = "PauseAllArchivers: " + Ex.ToString();
                WriteLog(this, exMessage, EventLogEntryType.Error);
            }
        }

        public void ResumeAllILManagers()
        {
            foreach (MtsILManager item in ILManagerList.Values)
            {
                item.Resume();
            }
        }

        /// <summary>
        /// Like PauseAllArchivers, the first failure stops the loop and is only logged.
        /// </summary>
        public void StartAllArchivers()
        {
            try
            {
                CasArchiveServerManager archiver = null;
                foreach (String key in m_ArchiverList.Keys)
                {
                    archiver = m_ArchiverList[key] as CasArchiveServerManager;
                    archiver.StartArchiver();
                }
            }
            catch (Exception Ex)
            {
                string exMessage = "StartAllArchivers: " + Ex.ToString();
                WriteLog(this, exMessage, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Job.Type is restored to its value from before the package was built and serialized, so
        /// the job leaves with the Type it came in with.
        /// </summary>
        private void SendQueue(ElnenorConnection mconn, CasArchiveJob Job, CasArchiveCommand type)
        {
            CasArchiveCommand old = Job.Type;
            CasArchivePackage queuePackage = new CasArchivePackage();
            queuePackage.Job = Job;
            queuePackage.Type = type;
            CasCommand command = new CasCommand(CasCommandTypes.CCAU, m_FullComputerName, "LPNC", MtsConverter.ToByteArray(queuePackage));
            Job.Type = old;

            Talker.Send(mconn, command);
        }

        /// <summary>
        /// Sends through m_Talker directly. The handshake and archive-command handlers use it to
        /// send ServerFull with an empty job.
        /// </summary>
        private void SendResponse(ElnenorConnection mconn, CasArchiveJob Job, CasArchiveCommand type)
        {
            CasArchiveCommand old = Job.Type;
            CasArchivePackage queuePackage = new CasArchivePackage();
            queuePackage.Job = Job;
            queuePackage.Type = type;
            CasCommand command = new CasCommand(CasCommandTypes.CCAU, m_FullComputerName, "LPNC", MtsConverter.ToByteArray(queuePackage));
            Job.Type = old;

            m_Talker.Send(mconn, command);
        }

        /// <summary>
        /// The sender is not used. If writing fails, the event log is cleared and this entry is
        /// dropped.
        /// </summary>
        public void WriteLog(object sender, String message, EventLogEntryType type)
        {
            if (m_LogEnable)
            {
                try
                {
                    Log.WriteLog(message, type);
                }
                catch (System.Exception )
                {
                    Log.Clear();
                }
            }
        }

        public void WriteLog(object sender, String message)
        {
            if (m_LogEnable)
            {
                try
                {
                    Log.WriteLog(message);
                }
                catch (System.Exception)
                {
                    Log.Clear();
                }
            }
        }

        /// <summary>
        /// Disposes and unlists every connected archiver of the project, disposes and removes its
        /// lifecycle manager, and drops the project from the pool. The archivers are taken from a
        /// copy, because removing entries while enumerating a Hashtable throws
        /// InvalidOperationException.
        /// </summary>
        public void RemoveProject(ElnenorConnection conn, MLProject project)
        {
            foreach (CasArchiveServerManager archiver in new ArrayList(m_ArchiverList.Values))
            {
                if (archiver.OwnerElnenorConnection.ProjectID == project.GUID)
                {
                    archiver.Dispose();
                    m_ArchiverList.Remove(archiver.OwnerElnenorConnection.ConnectionID);
                }
            }
            if (ILManagerList[project.GUID] != null)
                ILManagerList[project.GUID].Dispose();
            ILManagerList.Remove(project.GUID);
            ProjectPool.Remove(project.GUID);
        }

        //Arşive yönelik json formatındaki gönderilen packeta göre arşiv serverlarındaki kuyruklarda öğenin olup olmadığını döner. Tüm kuyruklara bakar.
        //Signature'i olan job ların aynı serverda çalışmasını sağlar.
        public bool SearchAllArchiver(CasArchivePackage package, ElnenorConnection mconn)
        {
            CasArchiveServerManager archiver = null;

            // Only Archive packages are looked up; any other type returns false without checking.
            if (package.Type != CasArchiveCommand.Archive)
                return false;

            foreach (String key in m_ArchiverList.Keys)
            {
                archiver = m_ArchiverList[key] as CasArchiveServerManager;
                if (archiver != null)
                {
                    if (archiver.IsItemExist(package, mconn))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Besides an archiver's queues, this also finds objects that an archiver has handed to MPS
        /// and not yet taken back. Only connected archivers are checked.
        /// </summary>
        public bool SearchAllArchiver(int objectID)
        {
            foreach (string key in m_ArchiverList.Keys)
            {
                CasArchiveServerManager archiver = m_ArchiverList[key] as CasArchiveServerManager;
                if (archiver != null)
                {
                    if (archiver.IsItemExist(objectID))
                        return true;

                    if (archiver.MPSObjectGUIDs.Contains(objectID))
                        return true;
                }
            }
            return false;
        }

        private void DisconnectFolder()
        {
            if (m_ConnectionList == null)
                return;

            CasNetConnecter connect = new CasNetConnecter();

            // Each entry is disconnected by its string form.
            for (int count = 0; count < m_ConnectionList.Count; count++)
                connect.Disconnect(m_ConnectionList[count].ToString());
        }


        /// <summary>
        /// The talker is disposed first, before lifecycle managers, listed archivers, disconnected
        /// archivers and the MSS manager. Only an InvalidCastException is caught; any other
        /// exception leaves Dispose before the folders are disconnected and the stop is logged.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (Talker != null)
                {
                    Talker.Dispose();
                }

                foreach (MtsILManager ilmItem in m_ILMamagerList.Values)
                {
                    ilmItem.Dispose();
                }

                if (m_ArchiverList != null)
                {
                    // a copy: the talker's disconnects take archivers off the list meanwhile
                    foreach (CasArchiveServerManager archiverItem in new ArrayList(m_ArchiverList.Values))
                    {
                        archiverItem.Dispose();
                    }
                }

                if (m_DisconnectedList != null)
                {
                    for (int i = 0; i < m_DisconnectedList.Count; i++)
                    {
                        m_DisconnectedList[i].Dispose();
                    }
                }

                if (m_MSSManager != null)
                    m_MSSManager.Dispose();
            }
            catch (InvalidCastException Ex)
            {
                WriteLog(null, "Multi_Archiver Dispose: " + Ex.ToString(), EventLogEntryType.Error);
            }

            // Runs after the catch, so folders are disconnected even when an archiver failed with
            // an InvalidCastException.
            DisconnectFolder();

            WriteLog(null, "Elnenor Archive Server was stopped successfully." + DateTime.Now.ToString(), EventLogEntryType.SuccessAudit);
        }


        /// <summary>
        /// Uses port 6212 and no informer, so ServiceLocator registers null as the
        /// IApplicationInformer.
        /// </summary>
        public CasMultiArchiver()
            : this(6212, null)
        {
        }
    }
}
