/*
 * Builds and resolves file-system paths for archive jobs on the current archive disk and checks
 * that a job's input files can be reached. GetValidFileName is the main entry: it selects the disk
 * through getArchiveDisk, asks GetAvailableFolder for a dated day folder under the F tree, swaps F
 * for P or W through ReplaceProxyExt, and then makes the file name unique. CurrentDisk is shared
 * state: getArchiveDisk results are written into it, and GetAvailableFolder and the ReplaceIp
 * overloads read it, so the disk must be chosen before folders are built. SendPush and setPushPath
 * turn local destinations into UNC paths with an IP host. ConnectFolder and FileExists fill
 * m_SessionUsers with a share path before m_CasSession.Connect uses them.
 */
using Elnenor.Utility;
using System;
using Elnenor.Library;
using System.Data.Common;
using System.ServiceModel;
using Elnenor.Library.Enums;
using Elnenor.StorageManagement;
using System.Timers;
using System.Data.Odbc;
using System.Net;
using System.DirectoryServices.ActiveDirectory;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.IO;
using System.Diagnostics;

namespace Elnenor.Servers
{
    public partial class CasArchiveServerManager : IDisposable
    {
        /// <summary>
        /// Returns the day folder initialFolder\F\&lt;year&gt;\&lt;month&gt;\&lt;day&gt; for the
        /// job and ensures that it exists, or returns null. On some failures it also sets an error
        /// code on the job. Months and days are not zero-padded, so month 3, day 7 gives
        /// ...\F\&lt;year&gt;\3\7. It also creates the matching P and W day folders but returns the
        /// F one.
        /// </summary>
        private string GetAvailableFolder(CasArchiveJob Job, bool autoCreateFolder)
        {
            // Stays null unless one of the year-folder branches below assigns it.
            string destinationPath = null;

            // No Archive folder
            DateTime currentTime = System.DateTime.Now;
            // The job's FolderDate replaces the current time only when auto-creation is off,
            // either for this call or for the manager. DateTime.MinValue means the job carries no
            // date.
            if (!autoCreateFolder || !AutoFolderCreation)
            {
                if (Job.FolderDate != DateTime.MinValue)
                {
                    currentTime = Job.FolderDate;
                }
            }

            // For a local disk the root is <disk name>\<project GUID>. For any other disk type the
            // disk name itself is the root.
            string initialFolder = "";
            if (CurrentDisk.Type == MtsDiskType.Local)
            {
                initialFolder = CurrentDisk.Name + "\\" + OwnerProject.GUID;
            }
            else
            {
                initialFolder = CurrentDisk.Name;
                // Fills the connection parameters from the disk's ShareUser and ShareUserPWD. The
                // remote root is connected before any Directory.Exists check runs against it.
                CasNetConnParam netConnParam = new CasNetConnParam();
                netConnParam.x = CurrentDisk.ShareUser;
                netConnParam.z = CurrentDisk.ShareUserPWD;
                int result = ConnectArchiveServerFolder(initialFolder, netConnParam);
                // Any positive result is treated as a failed connection. The job gets
                // CannotConnectToRemoteStorage and no folder is returned.
                if (result > 0)
                {
                    MultiArchiver.WriteLog("", "Remote Location Connection Result: Failed: " + CasWin32Error.GetError(result), EventLogEntryType.Error);
                    SetErrorCode(Job, CasMasError.CannotConnectToRemoteStorage);
                    return null;
                }
            }

            // General Archive Folder
            if (!Directory.Exists(initialFolder))
            {
                // Root folder is missing. Everything from creating the folder to notifying the
                // client runs inside one try, so a failure at any step reports
                // ArchiveFolderCreationError and CannotCreateArchiveFolder.
                try
                {
                    string tempShareName = "";
                    // Determining Share Name
                    tempShareName = Path.GetPathRoot(initialFolder);
                    // The share name is derived from the path root (for example "D:\") together
                    // with the project GUID.
                    tempShareName = GetProjectShareName(tempShareName, OwnerProject.GUID);
                    // On a cluster the folder and share are not created. A warning with manual
                    // steps is logged and null is returned.
                    if (ClusterEnabled)
                    {
                        MultiArchiver.WriteLog(null, "Because of cluster system, MAS is not able to create folders and shares. Please create "
                            + initialFolder + " and its share "
                            + tempShareName + " manually.\r" +
                            "Then Change security of the folder.\r" +
                            "You need to add to security " + Environment.UserName + " and " + Elnenor.Win32.Security.ElnenorUserController.ValidGroupName + ". Change share permissions by adding "
                            + Elnenor.Win32.Security.ElnenorUserController.ValidUserName + " with full permissions. Also you can add project name to description of share.", EventLogEntryType.Warning);
                        return null;
                    }
                    // Order matters here. The secured directory must exist before it is recorded,
                    // shared and given share security. The local network resources are then
                    // refreshed, the DB flag is set, and the client is told the folder is
                    // connected.
                    CreateArchiveSecureDirectory(initialFolder, CurrentDisk);
                    MultiArchiver.ArchiveDirectories.AddAndSaveIfNotContains(initialFolder);
                    Elnenor.Win32.Security.CasNetShare.AddShare(m_FullComputerName, initialFolder, tempShareName, m_OwnerElnenorConnection.ProjectName, false);
                    ChangeShareSecurity(
                        m_FullComputerName,
                        initialFolder,
                        null,
                        tempShareName,
                        CurrentDisk);
                    m_NetworkResourceFinder.FindLocals();
                    // project storage - update DB
                    OwnerProject.ArchiveProject.UpdateDiskProjectFolderExists(this.CurrentDisk.GUID, true);
                    SendResponse(m_OwnerElnenorConnection, Job, CasArchiveCommand.ConnectArchiveFolder);
                }
                catch (Exception e)
                {
                    MultiArchiver.WriteLog(null, string.Format("GetAvailableFolder: {0}", e.ToString()), EventLogEntryType.Error);

                    SendResponse(m_OwnerElnenorConnection, Job, CasArchiveCommand.ArchiveFolderCreationError);
                    SetErrorCode(Job, CasMasError.CannotCreateArchiveFolder);
                    return null;
                }
            }
            else
            {
                // Root folder already exists. Adding the share is still attempted every time.
                string tempShareName = "";

                // Determining Share Name
                tempShareName = Path.GetPathRoot(initialFolder);
                tempShareName = GetProjectShareName(tempShareName, OwnerProject.GUID);
                int result = Elnenor.Win32.Security.CasNetShare.AddShare(m_FullComputerName, initialFolder, tempShareName, m_OwnerElnenorConnection.ProjectName, false);
                // Share security and the resource refresh run only when AddShare returns 1. Any
                // other result leaves the existing share as it is.
                if (result == 1)
                {
                    ChangeShareSecurity(
                        m_FullComputerName,
                        initialFolder,
                        null,
                        tempShareName,
                        CurrentDisk);
                    m_NetworkResourceFinder.FindLocals();
                }
            }

            // Project folder existing
            OwnerProject.ArchiveProject.UpdateDiskProjectFolderExists(this.CurrentDisk.GUID, true);
            // year folder
            String yearFolder = initialFolder + "\\F\\" + currentTime.Year.ToString();
            // The year folder under F decides whether the year tree is built. When it is missing,
            // the F, P and W year folders are created together with all twelve month folders.
            if (!Directory.Exists(yearFolder))
            {
                try
                {
                    string p2YearFolder = initialFolder + "\\P\\" + currentTime.Year.ToString();
                    string webYearFolder = initialFolder + "\\W\\" + currentTime.Year.ToString();
                    string infoYearFolder = initialFolder + "\\I\\" + currentTime.Year.ToString();
                    Directory.CreateDirectory(yearFolder);
                    Directory.CreateDirectory(p2YearFolder);
                    Directory.CreateDirectory(webYearFolder);
                    // i runs from 1 to 12, one folder per month, named without a leading zero.
                    for (int i = 1; i < 13; i++)
                    {
                        Directory.CreateDirectory(yearFolder + "\\" + i.ToString());
                        Directory.CreateDirectory(p2YearFolder + "\\" + i.ToString());
                        Directory.CreateDirectory(webYearFolder + "\\" + i.ToString());
                    }
                    // Day folders are not pre-created. Only the month part of the path is set
                    // here.
                    destinationPath = yearFolder + "\\" + currentTime.Month.ToString();
                }
                catch (Exception e)
                {
                    MultiArchiver.WriteLog(null, "GetAvailableFolder: " + e.ToString(), EventLogEntryType.Error);
                    SetErrorCode(Job, CasMasError.CannotCreateArchiveFolder);
                    return null;
                }
            }
            else
            {
                destinationPath = yearFolder + "\\" + currentTime.Month.ToString();
            }
            // The day folder is created on demand. Exceptions from here on are not caught in this
            // method and reach the caller.
            destinationPath = destinationPath + "\\" + currentTime.Day.ToString();
            if (!Directory.Exists(destinationPath))
            {
                Directory.CreateDirectory(destinationPath);
            }
            // Derives the P twin of the day folder by swapping the \F\ segment, so the proxy day
            // folder exists whenever the F one does.
            string temppPath = this.ReplaceProxyExt(destinationPath, TypeOfArchiveOperation.Proxy);
            if (!Directory.Exists(temppPath))
            {
                Directory.CreateDirectory(temppPath);
            }
            // Same swap for the W (web proxy) day folder.
            string temppPathWeb = this.ReplaceProxyExt(destinationPath, TypeOfArchiveOperation.WebProxy);
            if (!Directory.Exists(temppPathWeb))
            {
                Directory.CreateDirectory(temppPathWeb);
            }
            return destinationPath;
        }

        /// <summary>
        /// Rewrites the host of a UNC path to an IP address. It returns the input unchanged when
        /// the manager is local, when MtsDFS.IsFileOnDFS returns 0, or when the path is not UNC.
        /// </summary>
        protected string ReplaceIp(string source)
        {
            if (m_isLocal == true)
            {
                return source;
            }
            if (Elnenor.Win32.Network.MtsDFS.IsFileOnDFS(source, true) == 0)
            {
                return source;
            }
            if (source.StartsWith(@"\\"))
            {
                // Splitting "\\srv\share\clip.mxf" on '\' gives "", "", "srv", "share",
                // "clip.mxf". Index 2 is the host, and index 3 onward is the rest of the path.
                string[] sourcePathArr = source.Split(new char[] { '\\' });
                if (sourcePathArr.Length > 2)
                {
                    string sourceIP = string.Empty;
                    // A host with four or more dot-separated parts, such as a.b.c.d, is used as it
                    // is without a lookup.
                    string[] arr = sourcePathArr[2].Split(new char[] { '.' });
                    if (arr.Length > 3)
                    {
                        sourceIP = sourcePathArr[2];
                    }

                    if (sourceIP.Length == 0)
                    {
                        // Other hosts are looked up through CASCarrier.GetIPFromHistory. If that
                        // yields null or empty, the original host name is kept.
                        sourceIP = Elnenor.Utility.CASCarrier.GetIPFromHistory(sourcePathArr[2]);
                    }

                    if (string.IsNullOrEmpty(sourceIP))
                    {
                        sourceIP = sourcePathArr[2];
                    }

                    string pathToSource = string.Empty;
                    // Rejoins the remaining segments with single backslashes.
                    // "\\srv\share\clip.mxf" becomes "\\<ip>\share\clip.mxf", and "\\srv" alone
                    // becomes "\\<ip>".
                    for (int j = 3; j < sourcePathArr.Length; j++)
                    {
                        pathToSource += @"\" + sourcePathArr[j];
                    }

                    source = @"\\" + sourceIP + pathToSource;
                    return source;
                }
            }
            return source;
        }

        /// <summary>
        /// Replaces the UNC host with an IP taken from the given disk, or from CurrentDisk when
        /// disk is null. Unlike the one-argument overload, this one does no DFS check and no
        /// history lookup.
        /// </summary>
        protected string ReplaceIp(string source, string ip, MtsDisk disk)
        {
            if (m_isLocal == true)
            {
                return source;
            }
            if (disk != null)
            {
                // For a network disk the passed ip is always replaced with the disk's OnwerIP. For
                // a local disk, the passed ip is replaced with ReplaceIPString only when it is
                // empty.
                if ((disk.Type == MtsDiskType.Network || string.IsNullOrEmpty(ip)))
                    ip = (disk.Type == MtsDiskType.Local ? this.ReplaceIPString : disk.OnwerIP);
            }
            else
            {
                if ((this.CurrentDisk.Type == MtsDiskType.Network || string.IsNullOrEmpty(ip)))
                    ip = (this.CurrentDisk.Type == MtsDiskType.Local ? this.ReplaceIPString : this.CurrentDisk.OnwerIP);
            }

            // Same split and rejoin as the one-argument overload, with the chosen ip as the host.
            if (source.StartsWith(@"\\"))
            {
                string[] sourcePathArr = source.Split(new char[] { '\\' });
                if (sourcePathArr.Length > 2)
                {
                    string sourceIP = ip;
                    string pathToSource = string.Empty;
                    for (int j = 3; j < sourcePathArr.Length; j++)
                    {
                        pathToSource += @"\" + sourcePathArr[j];
                    }

                    source = @"\\" + sourceIP + pathToSource;
                    return source;
                }
            }
            return source;
        }

        /// <summary>
        /// Same rule as the disk overload, always using CurrentDisk. Any exception, such as a null
        /// source or a null CurrentDisk, is logged as a warning and the original source is
        /// returned.
        /// </summary>
        protected string ReplaceIp(string source, string ip)
        {
            try
            {
                if (m_isLocal == true)
                {
                    return source;
                }
                // A network CurrentDisk always overrides the passed ip with OnwerIP. A local disk
                // supplies ReplaceIPString only when ip is empty.
                if ((this.CurrentDisk.Type == MtsDiskType.Network || string.IsNullOrEmpty(ip)))
                    ip = (this.CurrentDisk.Type == MtsDiskType.Local ? this.ReplaceIPString : this.CurrentDisk.OnwerIP);

                if (source.StartsWith(@"\\"))
                {
                    string[] sourcePathArr = source.Split(new char[] { '\\' });
                    if (sourcePathArr.Length > 2)
                    {
                        string sourceIP = ip;
                        string pathToSource = string.Empty;
                        for (int j = 3; j < sourcePathArr.Length; j++)
                        {
                            pathToSource += @"\" + sourcePathArr[j];
                        }

                        source = @"\\" + sourceIP + pathToSource;
                        return source;
                    }
                }
                return source;
            }
            catch (Exception e)
            {
                MultiArchiver.WriteLog("", "ReplaceIp" + e.Message, EventLogEntryType.Warning);
                return source;
            }
        }

        /// <summary>
        /// Builds connection parameters from ElnenorUserController.ValidUserName and PWD, the
        /// process's UserDomainName and session type Elnenor. TargetComputer does not affect the
        /// result.
        /// </summary>
        protected CasNetConnParam CreateElnenorConnecter(string TargetComputer)
        {
            CasNetConnParam connecter = new CasNetConnParam();
            {
                connecter.x = Elnenor.Win32.Security.ElnenorUserController.ValidUserName;
                connecter.z = Elnenor.Win32.Security.ElnenorUserController.PWD;
                connecter.y = Environment.UserDomainName;
                connecter.m = CasSessionUserType.Elnenor;
            }
            return connecter;
        }

        /// <summary>
        /// Returns null outside a domain. When in a domain, it returns parameters built from
        /// CasServersStatics.MAS_LOCALUSERNAME and MAS_PWD.
        /// </summary>
        protected CasNetConnParam CreateLocalElnenorConnecter()
        {
            CasNetConnParam localConnecter = null;
            if (Elnenor.Win32.Security.ElnenorUserController.InDomain)
            {
                localConnecter = new CasNetConnParam();
                localConnecter.x = Elnenor.Library.CasServersStatics.MAS_LOCALUSERNAME;
                localConnecter.z = Elnenor.Library.CasServersStatics.MAS_PWD;
                localConnecter.y = Environment.UserDomainName;
                localConnecter.m = CasSessionUserType.Elnenor;
            }
            return localConnecter;
        }

        /// <summary>
        /// Rebuilds m_SessionUsers, the list that m_CasSession.Connect and CancelConn receive. The
        /// list holds the owner connection's parameters, then the Elnenor connecter, then the local
        /// connecter when in a domain, so it has two or three entries.
        /// </summary>
        protected void SetConnecterUsers()
        {
            m_SessionUsers.Clear();
            m_SessionUsers.Add(m_OwnerElnenorConnection.ConnParam);
            m_SessionUsers.Add(CreateElnenorConnecter(null));
            CasNetConnParam localConnecter = CreateLocalElnenorConnecter();
            if (localConnecter != null)
                m_SessionUsers.Add(localConnecter);
        }

        /// <summary>
        /// Sets k on every session user to the "\\host\share" prefix of source, or to null when
        /// source is not UNC or has no share segment. Example: "\\srv\share\dir\f.mxf" gives
        /// "\\srv\share", while "\\srv" gives null.
        /// </summary>
        protected void UpdatePaths(string source)
        {
            string[] sourcePathArr = source.Split(new char[] { '\\' });
            for (int i = 0; i < m_SessionUsers.Count; i++)
            {
                if (source.StartsWith(@"\\") && sourcePathArr.Length > 3)
                {
                    m_SessionUsers[i].k = @"\\" + sourcePathArr[2] + @"\" + sourcePathArr[3];
                }
                else
                {
                    m_SessionUsers[i].k = null;
                }
            }
        }

        /// <summary>
        /// Returns true for a null source or a file File.Exists can see, in which case result stays
        /// -2 and nothing is connected. Otherwise it connects the session users to the file's share
        /// and returns true only when Connect returns 0, without checking the file again.
        /// </summary>
        protected bool FileExists(string source)
        {
            int result = -2;

            if (source == null)
            {
                return true;
            }

            if (!File.Exists(source))
            {
                MultiArchiver.WriteLog(null, source + "cannot be accessed.\r\nMAS will try to connect it.", EventLogEntryType.Warning);
                UpdatePaths(source);
                // UpdatePaths must run first so every session user carries this file's share
                // prefix.
                result = m_CasSession.Connect(m_SessionUsers);
                MultiArchiver.WriteLog(null, "FileExists:" + source + "\r\n" + CasWin32Error.GetError(result));
            }
            return (result == -2 || result == 0);
        }

        /// <summary>
        /// Cancels the connections for the same m_SessionUsers list that FileExists passes to
        /// Connect.
        /// </summary>
        protected void CancelConnections()
        {
            m_CasSession.CancelConn(m_SessionUsers);
        }

        /// <summary>
        /// Returns whether the job's input files can be reached. When one cannot be reached and
        /// pushing is allowed, the job is pushed and false is returned.
        /// </summary>
        protected bool ConnectFolder(CasArchiveJob Job)
        {
            // The source path is read after setUNCForElnenorOnline(Job, false), which runs only
            // for file or proxy archiving. The proxy path is read after the call with true, so
            // this order decides which form each path takes.
            if (Job.ArcFile || Job.ArcProxy)
            {
                setUNCForElnenorOnline(Job, false);
            }
            string filenameMp = Job.ArchiveSourcePath;

            setUNCForElnenorOnline(Job, true);
            string filenameProxy = Job.ArchiveProxyPath;

            // With explicit source-archive connection parameters, each non-empty path's folder is
            // connected before its existence is checked.
            if (Job.ConnectionParamForSourceArchive != null)
            {
                if (!string.IsNullOrEmpty(filenameMp))
                {
                    ConnectArchiveServerFolder(filenameMp, Job.ConnectionParamForSourceArchive);
                }
                if (!string.IsNullOrEmpty(filenameProxy))
                {
                    ConnectArchiveServerFolder(filenameProxy, Job.ConnectionParamForSourceArchive);
                }
            }
            // A null path counts as present, so a job without a proxy is judged on its source
            // alone.
            bool existsMp = filenameMp != null ? FileExists(filenameMp) : true;
            bool existsProxy = filenameProxy != null ? FileExists(filenameProxy) : true;
            if (!existsMp || !existsProxy)
            {
                if (Job.DoNotPush == false)
                {
                    SendPush(Job);
                }
                else
                {
                    // With DoNotPush set, no push is sent and the result follows the proxy alone.
                    // A missing source with a present proxy therefore still returns true.
                    return existsProxy;
                }
                this.MultiArchiver.WriteLog(null, "File(s) cannot be accessed and they will be pushed!\r\n" + filenameMp + "\r\n" + filenameProxy);
            }
            else
            {
                // Both files are reachable.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Switches an F-tree path to the tree for the given operation by replacing the \F\
        /// segment. For example, "D:\g\F\Y\3\7" becomes "D:\g\P\Y\3\7" for Proxy. Source leaves the
        /// path unchanged.
        /// </summary>
        protected string ReplaceProxyExt(string source, TypeOfArchiveOperation op)
        {
            string what = "";
            switch(op)
            {
                case TypeOfArchiveOperation.Source:
                    what = "F";
                    break;
                case TypeOfArchiveOperation.Proxy:
                    what = "P";
                    break;
                case TypeOfArchiveOperation.WebProxy:
                    what = "W";
                    break;
            }

            // String.Replace is ordinal and replaces every \F\ occurrence, including any inside
            // the disk or root part of the path.
            return source.Replace("\\F\\", "\\" + what + "\\");
        }

        /// <summary>
        /// Rewrites the job's local destinations as UNC paths whose host is replaceIP. who is a bit
        /// mask: 2 means source, 4 proxy and 8 web proxy, and SendPush passes 14 for all three.
        /// </summary>
        private void setPushPath(CasArchiveJob Job, int who, string replaceIP)
        {
            // ConnectionParam is replaced whatever the mask holds.
            Job.ConnectionParam = MultiArchiver.GetConnParam();
            string ArchivePath = Job.DestinationPath;

            // Sending archiving file to the specified storages
            if ((who & 2) == 2 && Job.ArcFile && ArchivePath != null && !Elnenor.Win32.Network.CASUNC.IsNetworkPath(ArchivePath))
            {
                // Runs only when source archiving is requested and the destination is set and is
                // not already a network path. The local name is kept in LocalArchiveSourcePath,
                // and the UNC form with the IP host becomes DestinationPath.
                string tmpOutputFile = GetValidFileName(Job, TypeOfArchiveOperation.Source);
                if (tmpOutputFile != null && tmpOutputFile.Length > 1)
                {
                    Job.LocalArchiveSourcePath = tmpOutputFile;
                    tmpOutputFile = PathToUNC(tmpOutputFile, true);
                    ArchivePath = ReplaceIp(tmpOutputFile, replaceIP);
                    Job.DestinationPath = ArchivePath;
                }
            }

            //Proxy 
            if ((who & 4) == 4)
            {
                // Unlike the source branch, GetValidFileName runs before the IsNetworkPath test
                // here. It may therefore select a disk and create folders even when the result is
                // then not used.
                ArchivePath = Job.ProxyDestinationPath;
                if (Job.ArcProxy && ArchivePath != null)
                {
                    string tmpOutputFile = GetValidFileName(Job, TypeOfArchiveOperation.Proxy);
                    if (!Elnenor.Win32.Network.CASUNC.IsNetworkPath(ArchivePath) && tmpOutputFile != null && tmpOutputFile.Length > 1)
                    {
                        Job.LocalArchiveProxyPath = tmpOutputFile;
                        tmpOutputFile = PathToUNC(tmpOutputFile, true);
                        // An empty UNC conversion leaves ProxyDestinationPath as it was, while
                        // LocalArchiveProxyPath is still set.
                        if (!string.IsNullOrEmpty(tmpOutputFile))
                            ArchivePath = ReplaceIp(tmpOutputFile, replaceIP);
                        Job.ProxyDestinationPath = ArchivePath;
                    }
                }
            }

            // Webproxy 
            if ((who & 8) == 8)
            {
                // Web proxy follows the proxy branch's order, storing the local name in
                // WebProksiLocalArchivePath.
                ArchivePath = Job.WebProksiDestinationPath;
                if (Job.ArcWebProxy && ArchivePath != null)
                {
                    string tmpOutputFile = GetValidFileName(Job, TypeOfArchiveOperation.WebProxy);
                    if (!Elnenor.Win32.Network.CASUNC.IsNetworkPath(ArchivePath) && tmpOutputFile != null && tmpOutputFile.Length > 1)
                    {
                        Job.WebProksiLocalArchivePath = tmpOutputFile;
                        tmpOutputFile = PathToUNC(tmpOutputFile, true);
                        ArchivePath = ReplaceIp(tmpOutputFile, replaceIP);
                        Job.WebProksiDestinationPath = ArchivePath;
                    }
                }
            }
        }

        /// <summary>
        /// Sends the job back to the owner connection as a Push request with UNC destinations, or
        /// fails the job when the paths cannot be prepared.
        /// </summary>
        private void SendPush(CasArchiveJob Job)
        {
            CasArchivePackage archivePackage = new CasArchivePackage();
            archivePackage.Type = CasArchiveCommand.Push;
            archivePackage.Job = Job;
            // The package and the job both carry the Push type, because the job is serialized
            // inside the package.
            archivePackage.Job.Type = CasArchiveCommand.Push;

            try
            {
                // The IP put into every destination comes from MultiArchiver.GetProperIP for the
                // owner connection.
                setPushPath(Job, 2 | 4 | 8, MultiArchiver.GetProperIP(this.OwnerElnenorConnection));
                // A temporary source path, when set, replaces the archive source path sent with
                // the push.
                if (Job.TempSourcePath != null)
                {
                    Job.ArchiveSourcePath = Job.TempSourcePath;
                }
            }
            catch (Exception e)
            {
                // Any failure while building paths sets AccessisDenied, cancels the job and
                // reports a failed result. No push is sent.
                this.MultiArchiver.WriteLog("", "Push: " + e.ToString());
                SetErrorCode(Job, CasMasError.AccessisDenied);
                SetJobCanceled(Job);
                SendResult(Job, CasArchiveCommand.Result, false);
                return;
            }

            bool localPath = isVirtualTape();
            // Offline metadata is added with the flag set to the negation of isVirtualTape.
            addOfflineMetadata(null, Job, !localPath);
            MtsDisk targetDisk = getArchiveDisk(Job);

            archivePackage.Job.ProgressArg.Status = InfoMessage.Waiting;
            // The package is serialized here, before the profiles are cleared below. The bytes
            // sent therefore still hold the transcode and proxy profiles, while the job kept in
            // memory drops them.
            CasCommand retCommand = new CasCommand(CasCommandTypes.archiverRequest, MtsConverter.ToByteArray(archivePackage));
            this.Talker.Send(m_OwnerElnenorConnection, retCommand);
            Job.TranscodeProfile = null;
            Job.ProxyProfile = null;
            Job.WebProxyProfile = null;
        }

        /// <summary>
        /// True when the project has an offline disk set that lists CurrentDisk's GUID and
        /// CurrentDisk is not a XenData disk.
        /// </summary>
        private bool isVirtualTape()
        {
            bool isVTAP = OwnerProject.ArchiveProject.DiskSetList.OfflineSet != null && OwnerProject.ArchiveProject.DiskSetList.OfflineSet.DiskList[CurrentDisk.GUID] != null;
            return isVTAP && !CurrentDisk.IsXenDataDisk();
        }

        private string getRequestedFileName(CasArchiveJob Job, TypeOfArchiveOperation op)
        {
            // CreateTempFolder runs before anything else, even when no disk is found later.
            CreateTempFolder();
            string source = string.Empty;
            string destination = string.Empty;
            string retFileName = string.Empty;
            switch (op)
            {
                case TypeOfArchiveOperation.Source:
                    source = Job.ArchiveSourcePath;
                    destination = Job.DestinationPath;
                    break;
                case TypeOfArchiveOperation.Proxy:
                    source = Job.ArchiveProxyPath;
                    destination = Job.ProxyDestinationPath;
                    break;
                case TypeOfArchiveOperation.WebProxy:
                    source = Job.WebProksiArchivePath;
                    destination = Job.WebProksiDestinationPath;
                    break;
            }
            destination = Path.GetFileName(destination);

            // Overwrites the shared CurrentDisk. A job with no matching disk yields null.
            CurrentDisk = getArchiveDisk(Job);
            if (CurrentDisk == null)
                return null;

            string path = string.Empty;
            path = CurrentDisk.Name + "\\" + TempName + "\\" +
                OwnerProject.GUID;
            switch (op)
            {
                case TypeOfArchiveOperation.Source:
                    destination = path + "\\F\\" + destination;
                    break;
                case TypeOfArchiveOperation.Proxy:
                    destination = path + "\\P\\" + destination;
                    break;
                case TypeOfArchiveOperation.WebProxy:
                    destination = path + "\\W\\" + destination;
                    break;
            }
            destination = GetNewNameOfFileForArchive(source, destination, true);
            return destination;
        }

        /// <summary>
        /// Waits for the project's own server info while all IL managers are paused. It polls every
        /// 50 ms and gives up after 100 polls, about 5 seconds, or at once on dispose. The managers
        /// are resumed on each return path.
        /// </summary>
        private MtsArchiverServerInfo getOwnerServerInfo()
        {
            // Making server info controller paused
            MultiArchiver.PauseAllILManagers();

            int k = 0;
            MtsArchiverServerInfo archiverServerInformation = OwnerProject.ArchiveProject.ArchiveServerList.OwnServerInfo;
            while(archiverServerInformation == null && k < 100)
            {
                if (m_blnDispose)
                {
                    MultiArchiver.ResumeAllILManagers();
                    return null;
                }

                k++;
                Thread.Sleep(50);
                archiverServerInformation = OwnerProject.ArchiveProject.ArchiveServerList.OwnServerInfo;
                // Logging starts from the second retry, so a single short wait is not reported.
                if (k > 1)
                    MultiArchiver.WriteLog(null, "getOwnerServerInfo:OwnServerInfo " + k.ToString() + ". IP&Name: " + CasServersStatics.IP + "&" + CasServersStatics.FULL_COMPUTER_NAME, EventLogEntryType.Error);
            }
            if (k == 100)
            {
                MultiArchiver.ResumeAllILManagers();
                return null;
            }
            Thread.Sleep(50);
            archiverServerInformation = archiverServerInformation.Clone();

            MultiArchiver.ResumeAllILManagers();
            // Return 
            return archiverServerInformation;
        }

        /// <summary>
        /// Resolves the job's disk by serial number from OwnServerInfo. Serial numbers below 1
        /// return null.
        /// </summary>
        private MtsDisk getArchiveDisk(CasArchiveJob Job)
        {
            if (Job.DiskSerialNumber < 1L)
                return null;

            int i = 0;
            MtsArchiverServerInfo ownServerInfo = OwnServerInfo;
            // Up to 5 reads of OwnServerInfo. The worst-case sleep is about 0.25 s here, plus 2.5
            // s in each of the two loops below.
            while (ownServerInfo == null && i < 5)
            {
                i++;
                ownServerInfo = OwnServerInfo;
                Thread.Sleep(50);
                MultiArchiver.WriteLog(null, "getArchiveDisk:OwnServerInfo " + i.ToString(), EventLogEntryType.Error);
            }

            if (i == 5)
                return null;

            i = 0;
            // While the disk list is missing or empty, the archive server and disk sets are
            // reloaded, up to 50 times.
            while((ownServerInfo.DiskList == null || ownServerInfo.DiskList.Count == 0) && i < 50)
            {
                OwnerProject.ArchiveProject.LoadArchiveServerAndDiskSets();
                i++;
                Thread.Sleep(50);
                MultiArchiver.WriteLog(null, "getArchiveDisk:OwnServerInfo.DiskList " + i.ToString(), EventLogEntryType.Error);
            }

            if (i == 50)
                return null;

            i = 0;
            MtsDisk disk = null;
            // The lookup is retried up to 50 times. Even a first-try hit is followed by one 50 ms
            // sleep, and logging starts from the third try.
            while (disk == null && i < 50)
            {
                disk = ownServerInfo.DiskList.GetDiskBySerialNumber(Job.DiskSerialNumber);
                i++;
                Thread.Sleep(50);
                if(i > 2)
                    MultiArchiver.WriteLog(null, "getArchiveDisk:OwnServerInfo.DiskList.GetDiskBySerialNumber" + i.ToString(), EventLogEntryType.Error);
            }

            if (disk == null)
                return null;

            // The disk is round-tripped through MtsConverter.ToByteArray and ToObject. Because of
            // the as cast, a result of any other type becomes null.
            byte[] packageData = MtsConverter.ToByteArray(disk);
            object obj = MtsConverter.ToObject(packageData);
            return obj as MtsDisk;
        }


        /// <summary>
        /// Returns the full destination file name for the given operation. It returns null when no
        /// disk has room, when no folder can be provided, or through getRequestedFileName.
        /// </summary>
        protected string GetValidFileName(CasArchiveJob Job, TypeOfArchiveOperation op)
        {
            // Requested archives use the temp-folder naming, and none of the rules below apply to
            // them.
            if (Job.IsArchiveRequested)
                return getRequestedFileName(Job, op);

            bool toP2 = false;
            // ToP2 is read from the MPS package parameters with Convert.ToBoolean. A missing key
            // means false.
            if (Job.MpsPackage != null && Job.MpsPackage.ParameterCollection != null && Job.MpsPackage.ParameterCollection.ContainsKey("ToP2"))
                toP2 = Convert.ToBoolean(Job.MpsPackage.ParameterCollection["ToP2"]);

            string source = string.Empty;
            string destination = string.Empty;
            string destnationPath = string.Empty;
            switch (op)
            {
                case TypeOfArchiveOperation.Source:
                    source = Job.ArchiveSourcePath;
                    destination = Job.DestinationPath;
                    break;
                case TypeOfArchiveOperation.Proxy:
                    source = Job.ArchiveProxyPath;
                    destination = Job.ProxyDestinationPath;
                    break;
                case TypeOfArchiveOperation.WebProxy:
                    source = Job.WebProksiArchivePath;
                    destination = Job.WebProksiDestinationPath;
                    break;
            }
            // An empty destination is only logged and processing continues.
            if (string.IsNullOrEmpty(destination))
            {
                MultiArchiver.WriteLog(null, "Destination path is null or empty... ", EventLogEntryType.Error);
            }
            // A bare file name or creation type New needs a fresh disk folder. For example, for
            // "clip.mxf" with Source, a day folder "E:\g\F\Y\3\7" gives "E:\g\F\Y\3\7\clip.mxf"
            // before the uniqueness step.
            if (Path.GetDirectoryName(destination) == "" || Job.FileCreationType == CasFileCreationType.New)
            {
                CurrentDisk = getArchiveDisk(Job);

                // The disk's ArchiveBuffer must be at least the job's TotalLength. Otherwise the
                // archive controller is reset, NoDiskToArchive is sent and null is returned.
                if (CurrentDisk == null || CurrentDisk.ArchiveBuffer < Job.TotalLength)
                {
                    MultiArchiver.WriteLog(null, "There is not enough space for " + source, EventLogEntryType.Error);
                    m_MREArchiveController.Reset();
                    SendResponse(m_OwnerElnenorConnection, Job, CasArchiveCommand.NoDiskToArchive);
                    return null;
                }
                destnationPath = GetAvailableFolder(Job, Job.AutoFolderCreation);
            }
            else if (Job.FileCreationType == CasFileCreationType.Overwrite && !File.Exists(destination))
            {
                // Overwrite of a file that does not exist yet goes to today's folder, since
                // auto-creation is forced. Only the file name is kept.
                destnationPath = GetAvailableFolder(Job, true);
                destination = Path.GetFileName(destination);
            }

            // When neither branch ran, destnationPath is still the empty string, not null. The
            // destination then keeps its own directory.
            if (destnationPath != null)
            {
                // Moves the F-tree folder into the P or W tree for proxy operations.
                destnationPath = this.ReplaceProxyExt(destnationPath, op);
                if (Path.GetDirectoryName(destination) == "")
                {
                    destination = destnationPath + "\\" + destination;
                }
                else if (Job.FileCreationType == CasFileCreationType.New)
                {
                    // For New, only the file name of a full destination is kept and moved into the
                    // fresh folder.
                    destination = destnationPath + "\\" + Path.GetFileName(destination);
                }
                // Overwrite keeps the exact name. Every other creation type is made unique.
                if (Job.FileCreationType != CasFileCreationType.Overwrite)
                {
                    // With ToP2, P2File chooses the name from the directory alone and ignores
                    // source.
                    if (toP2)
                    {
                        destination = P2File.GetNewFileNameInDirectory(Path.GetDirectoryName(destination));
                    }
                    else
                    {
                        destination = GetNewNameOfFileForArchive(source, destination, toP2);
                    }
                }
            }
            else
            {
                // GetAvailableFolder failed, and any error code has already been set on the job.
                return null;
            }
            return destination;
        }

        /// <summary>
        /// Finds a free name for a retrieved file. FTP destinations are returned as they are, and a
        /// non-empty P2 or P2UHD result wins. Otherwise "#n" is appended: if "C:\out\clip.mxf" and
        /// "clip#1.mxf" exist, the result is "C:\out\clip#2.mxf".
        /// </summary>
        public static String GetNewNameOfFileForRetrieve(string destination)
        {
            if (Elnenor.Extensions.StringExtensions.StartsWithFtp(destination))
                return destination;

            string newNameOfFile = P2File.GetNewNameOfFileP2(destination);
            if (!string.IsNullOrEmpty(newNameOfFile))
                return newNameOfFile;

            newNameOfFile = P2UHDFile.GetNewNameOfFileP2UHD(destination);
            if (!string.IsNullOrEmpty(newNameOfFile))
                return newNameOfFile;

            int i = 0;
            string directoryName = Path.GetDirectoryName(destination);
            // GetDirectoryName of a root file already ends in a backslash, for example "C:\", so
            // the separator is added only when missing.
            if (!directoryName.EndsWith("\\"))
                directoryName += "\\";
            string newFileName = Path.GetFileNameWithoutExtension(destination);
            string fileExtension = Path.GetExtension(destination);
            string resultPathName = directoryName + newFileName + fileExtension;
            // After 999 tries the last generated name, ending in #999, is returned.
            while (i < 999)
            {
                i++;
                if (!File.Exists(resultPathName)) break;
                resultPathName = directoryName + newFileName + "#" + i.ToString() + fileExtension;
            }
            return resultPathName;
        }

        /// <summary>
        /// Same as GetNewNameOfFileForRetrieve, except that the suffix is a timestamp in
        /// parentheses, such as "clip(&lt;stamp&gt;).mxf", instead of "#n".
        /// </summary>
        public static String GetNewNameOfFileForRetrieveWithTranscode(string destination)
        {
            if (Elnenor.Extensions.StringExtensions.StartsWithFtp(destination))
                return destination;

            string newNameOfFile = P2File.GetNewNameOfFileP2(destination);
            if (!string.IsNullOrEmpty(newNameOfFile))
                return newNameOfFile;

            newNameOfFile = P2UHDFile.GetNewNameOfFileP2UHD(destination);
            if (!string.IsNullOrEmpty(newNameOfFile))
                return newNameOfFile;

            int i = 0;
            string directoryName = Path.GetDirectoryName(destination);
            if (!directoryName.EndsWith("\\"))
                directoryName += "\\";
            string newFileName = Path.GetFileNameWithoutExtension(destination);
            string fileExtension = Path.GetExtension(destination);
            string resultPathName = directoryName + newFileName + fileExtension;
            while (i < 999)
            {
                i++;
                if (!File.Exists(resultPathName)) break;
                // The UTC time is rendered with the current culture's format. Dots become "_", and
                // MtsFileHelper.ReplaceInvalidChars replaces the other characters a file name
                // cannot hold. Two tries within the same second produce the same timestamp, so
                // from the second try on the try number is appended to keep the names distinct.
                string timeStamp = DateTime.Now.ToUniversalTime().ToString().Replace(".", "_");
                timeStamp = MtsFileHelper.ReplaceInvalidChars(timeStamp, '_');
                // From the second try the name has the form "clip(<stamp>)_2.mxf". The try number
                // is added only after the first timestamp name.
                resultPathName = directoryName + newFileName + "(" + timeStamp + ")" + (i > 1 ? "_" + i.ToString() : "") + fileExtension;
            }
            return resultPathName;
        }

        /// <summary>
        /// Chooses a new archive file name by media type. It returns early for P2 with ToP2,
        /// DNxHD-to-DNxHD and Canon sources, and otherwise numbers the destination until no file
        /// has that name.
        /// </summary>
        public static String GetNewNameOfFileForArchive(string source, string destination, bool toP2)
        {
            // A P2 source uses the P2 directory naming only when toP2 is set and the helper
            // returns a non-empty name. Otherwise it falls through to numbering.
            if (P2File.IsP2(source))
            {
                string p2Folder = null;
                if (toP2)
                {
                    p2Folder = P2File.GetNewFileNameInDirectory(Path.GetDirectoryName(destination));
                }
                if (!string.IsNullOrEmpty(p2Folder))
                {
                    return p2Folder;
                }
            }
            else if (DNxHDFile.IsDNxHD(source))
            {
                // A DNxHD source going to a DNxHD destination keeps the source's own file name in
                // the destination folder, with no existence check.
                if (DNxHDFile.IsDNxHD(destination))
                {
                    string folderPath = Path.GetDirectoryName(destination);
                    string newFilePath = folderPath + "\\" + Path.GetFileName(source);
                    return newFilePath;
                }
            }
            else if (CanonFileHelper.IsPartOfCanonFile(source))
            {
                // Canon special
                string mainFolderOfCanon = CanonFileHelper.GetMainDirectoryName(source);
                // Canon files go into a subfolder named after the first 8 characters of the value
                // GuidUtils.Create builds from the Canon main folder name. The file name itself is
                // kept unchanged.
                string newFolder = GuidUtils.Create(mainFolderOfCanon).ToString().Substring(0, 8);
                destination = Path.Combine(Path.GetDirectoryName(destination), newFolder, Path.GetFileName(destination));
                return destination;
            }

            int i = 0;
            string directoryName = Path.GetDirectoryName(destination);
            if (!directoryName.EndsWith("\\"))
                directoryName += "\\";
            string newFileName = Path.GetFileNameWithoutExtension(destination);
            string fileExtension = Path.GetExtension(destination);
            string resultPathName = directoryName + newFileName + fileExtension;
            while (i < 999)
            {
                i++;
                if (!File.Exists(resultPathName)) break;
                // The numbered base name comes from MtsArchiveHelper.AddNumber(newFileName, i).
                // The directory and extension are re-attached around it.
                resultPathName = MtsArchiveHelper.AddNumber(newFileName, i);
                resultPathName = directoryName + resultPathName + fileExtension;
            }
            return resultPathName;
        }
    }
}
