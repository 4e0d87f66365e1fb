/*
 * Builds archive command packages for an archive project and sends them to its archive servers,
 * and also filters and checks the objects those commands act on. CreateOfflinePackage fills a
 * package's Job from the object, the disk and the owning project's ProjectInfo, and the chosen
 * tape operator decides which settings block is filled. The broadcast methods each build one
 * package and pass that same instance through SendPackage to every entry of ArchiveServerList that
 * is neither null nor offline. The static filter and check methods return their results without
 * sending anything; IsTranscodable and IsTrimable also clear job settings when the object does not
 * qualify. Dispose raises the cancel flag, releases the prepare manager and the server folder
 * connection, then drops the object references.
 */
using System;
using System.Windows.Forms;

namespace Elnenor.Library
{
	/// <summary>
	/// Handles Archiving Submit
	/// </summary>
	public partial class CasArchiveProject: IDisposable
    {
        #region Public Methods

        // Creates the Offline Archiving package
        public Elnenor.Utility.CasArchivePackage CreateOfflinePackage(CasObject obj, Elnenor.StorageManagement.MtsDisk disk , Elnenor.Library.Enums.MtsSharedArhiving shareArch , Elnenor.Library.Enums.MtsDoubleCopyOfflineState doubleOff)
        {
            // Only Type marks this as an offline archive command; all the other data travels in
            // package.Job, which the following lines fill with the object's identity, the disk
            // serial and the caller's share and double-copy options.
            Elnenor.Utility.CasArchivePackage package = new Elnenor.Utility.CasArchivePackage();
            package.Type = Elnenor.Library.Enums.CasArchiveCommand.OfflineArchive;
            package.Job.ProgressArg.ObjectName = obj.ObjectName;
            package.Job.ProgressArg.ServerName = disk.OwnerServer.Name;
            package.Job.Name = obj.ObjectName;
            package.Job.ProgressArg.Tag = package.Job;
            package.Job.ProgressArg.Task = Elnenor.Library.Enums.InfoMessage.OfflineArchiving;
            package.Job.ObjectGUID = obj.GUID;
            package.Job.ObjectID = obj.ObjectID;
            package.Job.ObjectType = obj.ObjectType;
            package.Job.AssetType = obj.AssetType;
            package.Job.OwnerProjectGUID = obj.OwnerProject.GUID;
            package.Job.DiskSerialNumber = disk.SerialNumber;
            package.Job.ShareArchiving = shareArch;
            package.Job.DoubleCopyOfflineState = doubleOff;
            package.Job.IsOfflineArchive = true;

            // The tape operator is stored in ProjectInfo as an int under "TapeOperator" and is
            // cast to the enum without a range check. A value that matches none of the branches
            // below leaves every Is flag unset, and the package is returned with only the common
            // fields filled.
            Elnenor.Library.Enums.MtsTapeOperator tapeTool = (Elnenor.Library.Enums.MtsTapeOperator)obj.OwnerProject.ProjectInfo.GetIntValue("TapeOperator");
            
            // At most one branch runs. Each one sets its own Is flag and copies that operator's
            // connection settings from ProjectInfo into a new settings object on the job. The RDX
            // branch sets only its flag, and the XenData branch writes its values straight onto
            // the job.
            if (tapeTool == Elnenor.Library.Enums.MtsTapeOperator.Cache_A)
            {
                package.Job.IsCacheA = true;
                package.Job.CacheAServer = obj.OwnerProject.ProjectInfo.GetStrValue("CacheAServerName");
                package.Job.CacheAUser = obj.OwnerProject.ProjectInfo.GetStrValue("CacheAUserName");
                package.Job.CacheAPassword = obj.OwnerProject.ProjectInfo.GetStrValue("CacheAPassword");
            }
            else if (tapeTool == Elnenor.Library.Enums.MtsTapeOperator.FlashNet_SGL)
            {
                package.Job.IsFlashNetSGL = true;
                package.Job.FlashNetSettings = new Elnenor.Utility.ArchiveFlashNetSettings();
                package.Job.FlashNetSettings.Cluster1 = obj.OwnerProject.ProjectInfo.GetStrValue("FlashNetCluster1");
                package.Job.FlashNetSettings.Cluster2 = obj.OwnerProject.ProjectInfo.GetStrValue("FlashNetCluster2");
                package.Job.FlashNetSettings.Port = obj.OwnerProject.ProjectInfo.GetIntValue("FlashNetPort");
                package.Job.FlashNetSettings.UserName = obj.OwnerProject.ProjectInfo.GetStrValue("FlashNetUserName");
                package.Job.FlashNetSettings.VolumeGroup = obj.OwnerProject.ProjectInfo.GetStrValue("FlashNetVolumeGroup");
            }
            else if (tapeTool == Elnenor.Library.Enums.MtsTapeOperator.Sony_ODA)
            {
                package.Job.IsSonyODA = true;
                package.Job.SonyODASettings = new Elnenor.Utility.ArchiveSonyODASettings();
                package.Job.SonyODASettings.ODABasePath = obj.OwnerProject.ProjectInfo.GetStrValue("ODABasePath");
                package.Job.SonyODASettings.ODAPhysicalPath = obj.OwnerProject.ProjectInfo.GetStrValue("ODAPhysicalPath");
                package.Job.SonyODASettings.ODAServerIP = obj.OwnerProject.ProjectInfo.GetStrValue("ODAServerIP");
                package.Job.SonyODASettings.ODAServerPort = obj.OwnerProject.ProjectInfo.GetStrValue("ODAServerPort");
                // The ODA branch is the only place this method can fail: when CheckODALicense
                // returns false, the method returns null instead of a package, so callers must
                // check for null before sending.
                if(!CheckODALicense(package))
                    return null;
            }
            else if (tapeTool == Elnenor.Library.Enums.MtsTapeOperator.Archiware_P5)
            {
                package.Job.IsArchiwareP5 = true;
                package.Job.ArchiwareP5Settings = new Elnenor.Utility.ArchiveArchiwareP5Settings();
                package.Job.ArchiwareP5Settings.ServerIP = obj.OwnerProject.ProjectInfo.GetStrValue("ArchiwareP5ServerIP");
                package.Job.ArchiwareP5Settings.ServerPort = obj.OwnerProject.ProjectInfo.GetStrValue("ArchiwareP5ServerPort");
                package.Job.ArchiwareP5Settings.UserName = obj.OwnerProject.ProjectInfo.GetStrValue("ArchiwareP5UserName");
                package.Job.ArchiwareP5Settings.Password = obj.OwnerProject.ProjectInfo.GetStrValue("ArchiwareP5Password");
                package.Job.ArchiwareP5Settings.ArchivePlan = obj.OwnerProject.ProjectInfo.GetStrValue("ArchiwareP5Plan");
                package.Job.ArchiwareP5Settings.LocalDriveLetter = obj.OwnerProject.ProjectInfo.GetStrValue("ArchiwareP5LocalDriveLetter");
            }
            else if (tapeTool == Elnenor.Library.Enums.MtsTapeOperator.Amazon_S3)
            {
                package.Job.IsAmazonS3 = true;
                package.Job.AmazonS3Settings = new Elnenor.Utility.ArchiveAmazonS3Settings();
                package.Job.AmazonS3Settings.AccessKey = obj.OwnerProject.ProjectInfo.GetStrValue("AmazonS3AccessKey");
                package.Job.AmazonS3Settings.SecretKey = obj.OwnerProject.ProjectInfo.GetStrValue("AmazonS3SecretKey");
                package.Job.AmazonS3Settings.BucketName = obj.OwnerProject.ProjectInfo.GetStrValue("AmazonS3BucketName");
                package.Job.AmazonS3Settings.RegionName = obj.OwnerProject.ProjectInfo.GetStrValue("AmazonS3RegionName");
                package.Job.AmazonS3Settings.ServerURL = obj.OwnerProject.ProjectInfo.GetStrValue("AmazonS3Server");
                package.Job.AmazonS3Settings.UseChunkEncoding = obj.OwnerProject.ProjectInfo.GetBooleanValue("AmazonS3UseChunkEncoding");
            }
            else if (tapeTool == Elnenor.Library.Enums.MtsTapeOperator.Diva)
            {
                package.Job.IsDiva = true;
                package.Job.DivaSettings = new Elnenor.Utility.ArchiveDivaSettings();
                package.Job.DivaSettings.URL = obj.OwnerProject.ProjectInfo.GetStrValue("DivaURL");
                package.Job.DivaSettings.Username = obj.OwnerProject.ProjectInfo.GetStrValue("DivaUsername");
                package.Job.DivaSettings.Password = obj.OwnerProject.ProjectInfo.GetStrValue("DivaPassword");
                package.Job.DivaSettings.Source = obj.OwnerProject.ProjectInfo.GetStrValue("DivaSource");
                package.Job.DivaSettings.Media = obj.OwnerProject.ProjectInfo.GetStrValue("DivaMedia");
                package.Job.DivaSettings.FilePathRoot = obj.OwnerProject.ProjectInfo.GetStrValue("DivaFilePathRoot");

            }
            else if (tapeTool == Elnenor.Library.Enums.MtsTapeOperator.Google)
            {
                package.Job.IsGoogleCloudStorage = true;
                package.Job.GoogleCSSettings = new Elnenor.Utility.ArchiveGoogleCloudStorageSettings();
                package.Job.GoogleCSSettings.GoogleSAccessKey = obj.OwnerProject.ProjectInfo.GetStrValue("GoogleSAccessKey");
                package.Job.GoogleCSSettings.GoogleSBucketName = obj.OwnerProject.ProjectInfo.GetStrValue("GoogleSBucketName");
                package.Job.GoogleCSSettings.GoogleSSecretKey = obj.OwnerProject.ProjectInfo.GetStrValue("GoogleSSecretKey");
                package.Job.GoogleCSSettings.GoogleSRegionName = obj.OwnerProject.ProjectInfo.GetStrValue("GoogleSRegionName");
                package.Job.GoogleCSSettings.GoogleSCredentialFileContent = obj.OwnerProject.ProjectInfo.GetStrValue("GoogleSCredentialFileContent");
                package.Job.GoogleCSSettings.GoogleSServerURL = obj.OwnerProject.ProjectInfo.GetStrValue("GoogleSServer");
                package.Job.GoogleCSSettings.GoogleSChunkSize = obj.OwnerProject.ProjectInfo.GetIntValue("GoogleSChunkSize");

            }
            else if (tapeTool == Elnenor.Library.Enums.MtsTapeOperator.Quantum_Stornext)
            {
                package.Job.IsStornext = true;
                package.Job.StorenextSettings = new Elnenor.Utility.ArchiveStorenextSettings();
                package.Job.StorenextSettings.ServerURL = obj.OwnerProject.ProjectInfo.GetStrValue("StornextServerURL");
                package.Job.StorenextSettings.DirectoryOld = obj.OwnerProject.ProjectInfo.GetStrValue("StornextDirectoryNetwork");
                package.Job.StorenextSettings.DirectoryNew = obj.OwnerProject.ProjectInfo.GetStrValue("StornextDirectoryLocal");
                package.Job.StorenextSettings.LattusAccessKey = obj.OwnerProject.ProjectInfo.GetStrValue("StornextLattusAccessKey");
                package.Job.StorenextSettings.LattusSecretKey = obj.OwnerProject.ProjectInfo.GetStrValue("StornextLattusSecretKey");
                package.Job.StorenextSettings.LattusURL = obj.OwnerProject.ProjectInfo.GetStrValue("StornextLattusURL");
                package.Job.StorenextSettings.CopyCount = obj.OwnerProject.ProjectInfo.GetIntValue("StornextCopyCount", 1);

            }
            else if (tapeTool == Elnenor.Library.Enums.MtsTapeOperator.RDX)
            {
                package.Job.IsRDX = true;
                
            }
            else if (tapeTool == Elnenor.Library.Enums.MtsTapeOperator.XenData)
            {
                package.Job.IsXenData = true;
                package.Job.IsPartialRestoreEnabled = obj.OwnerProject.ProjectInfo.GetBooleanValue("PartialRestoreEnabled", false);
                package.Job.PartailRestoreIndexServerURL = obj.OwnerProject.ProjectInfo.GetStrValue("PartailRestoreIndexServerURL");
                package.Job.XenDataWorklowServerName = obj.OwnerProject.ProjectInfo.GetStrValue("XenDataWorkflowServerIP");
                package.Job.XenDataWorklowServerPort = obj.OwnerProject.ProjectInfo.GetIntValue("XenDataWorkflowServerPort");
            }

            // The package is only built here, not sent; the caller decides where it goes.
            return package;
        }

        /// <summary>
        /// Sends the ArchiveSettings command to one server, so each server gets its own client
        /// limit rather than a shared value.
        /// </summary>
        public void SendArchiveServerGeneralSetting(Elnenor.StorageManagement.MtsArchiverServerInfo server)
        {
            // A null or offline server gets nothing, and no error is reported.
            if (Elnenor.StorageManagement.MtsArchiverServerInfo.IsNullOrOffline(server))
                return;

            Elnenor.Utility.CasArchivePackage package = new Elnenor.Utility.CasArchivePackage();
            package.Type = Elnenor.Library.Enums.CasArchiveCommand.ArchiveSettings;
            package.Tag = server.ClientLimit;

            SendPackage(package, server);
        }

        /// <summary>
        /// Tells every reachable archive server of this project to refresh its MPS list; the
        /// command carries only its type and no job data.
        /// </summary>
        private void sendMPSListToArchiveServers()
        {

            // With no server list the call does nothing.
            if (ArchiveServerList == null)
                return;

            // The package is created once, outside the loop, and the same instance goes to every
            // server.
            Elnenor.Utility.CasArchivePackage archPack = new Elnenor.Utility.CasArchivePackage();
            archPack.Type = Elnenor.Library.Enums.CasArchiveCommand.UpdateMPS;

            for (int i = 0; i < ArchiveServerList.Count; i++)
            {
                Elnenor.StorageManagement.MtsArchiverServerInfo server = ArchiveServerList[i];
                // Null or offline servers are skipped without retry; the loop carries on with the
                // next entry.
                if (Elnenor.StorageManagement.MtsArchiverServerInfo.IsNullOrOffline(server))
                    continue;
                SendPackage(archPack, server);
            }
        }

        /// <summary>
        /// Static entry point that goes through every project in the collection and forwards the
        /// MPS update through each archive-type project's own server list.
        /// </summary>
        public static void SendMPSListToArchiveServers(CasObjectCollection projects)
        {
            if (projects == null)
                return;

            for (int i = 0; i < projects.Count; i++)
            {
                // The direct cast means any element that is not an MLProject throws
                // InvalidCastException and stops the loop for the remaining projects.
                MLProject mlProject = (MLProject)projects[i];
                if (mlProject.ProjectType == Elnenor.Library.Enums.CasProjectType.ARCHIVE)
                {
                    // The private instance method can be called on another project's
                    // ArchiveProject because the call is made from inside the same class.
                    mlProject.ArchiveProject.sendMPSListToArchiveServers();
                }
            }
        }

    

        /// <summary>
        /// Sends the UpdateMAS command the same way the MPS update does: one shared package, sent
        /// only to servers that are neither null nor offline.
        /// </summary>
        public void SendMASListToArchiveServers()
        {
            if (ArchiveServerList == null)
                return;

            Elnenor.Utility.CasArchivePackage archPack = new Elnenor.Utility.CasArchivePackage();
            archPack.Type = Elnenor.Library.Enums.CasArchiveCommand.UpdateMAS;

            for (int i = 0; i < ArchiveServerList.Count; i++)
            {
                Elnenor.StorageManagement.MtsArchiverServerInfo server = ArchiveServerList[i];
                if (Elnenor.StorageManagement.MtsArchiverServerInfo.IsNullOrOffline(server))
                    continue;
                SendPackage(archPack, server);
            }
        }
   

        public void SendRunRuleToArchiveServers(Elnenor.StorageManagement.MtsILMRule rule)
        {
            // Asks the archive servers to run an ILM rule at once; the rule is identified to them
            // only by the GUID and name copied into the job.
            Elnenor.Utility.CasArchivePackage archPack = new Elnenor.Utility.CasArchivePackage();
            archPack.Type = Elnenor.Library.Enums.CasArchiveCommand.RunILMRuleNow;
            archPack.Job.ILMRuleGUID = rule.GUID;
            archPack.Job.ILMRuleName = rule.Name;

            // Each server in the list gets the same package, and null or offline entries are
            // skipped just as in the other broadcasts.
            for (int i = 0; i < ArchiveServerList.Count; i++)
            {
                Elnenor.StorageManagement.MtsArchiverServerInfo server = ArchiveServerList[i];
                if (Elnenor.StorageManagement.MtsArchiverServerInfo.IsNullOrOffline(server))
                    continue;
                SendPackage(archPack, server);
            }
        }

        /// <summary>
        /// Looks a volume up by name in m_P5Volumes and reports whether its stored value converts
        /// to true.
        /// </summary>
        public bool IsVolumeOnline(string volumeName)
        {
            // An unknown volume name is reported as offline instead of being looked up.
            if (m_P5Volumes.Contains(volumeName) == false)
                return false;

            object o = m_P5Volumes[volumeName];
            // Convert.ToBoolean accepts the stored object in any convertible form: for example, a
            // stored true, the string "True" or the number 1 all give true, and 0 gives false.
            return Convert.ToBoolean(o);
        }

        /// <summary>
        /// Checks the validity of Projects Transcode Settings for the objects
        /// </summary>
        public static bool IsTranscodable(Elnenor.Utility.CasArchiveJob Job, CasObject obj)
        {
            // The answer comes only from obj.IsTranscodable(); the job is used just to clear its
            // transcode settings when the answer is no.
            bool transDone = false;

            if (obj.IsTranscodable())
                transDone = true;
            else
            {
                // Clearing the flag and both profiles keeps a job for a non-transcodable object
                // from carrying transcode settings from its project.
                Job.Transcode = false;
                Job.TranscodeProfile = null;
                Job.ProxyProfile = null;
                transDone = false;
            }
            return transDone;
        }

        /// <summary>
        /// Checks the validity of Projects Trim Settings for the objects
        /// </summary>
        public static bool IsTrimable(Elnenor.Utility.CasArchiveJob Job, CasObject obj)
        {
            // Only assets whose AssetType is Sequence, Audio or Video can be trimmed. For those,
            // the method returns true without touching Job.Trim.
            if (obj.ObjectType == Elnenor.Library.Enums.CasObjectType.Asset)
            {
                if (obj.AssetType == Elnenor.Library.Enums.CasObjectType.Sequence ||
                   obj.AssetType == Elnenor.Library.Enums.CasObjectType.Audio ||
                   obj.AssetType == Elnenor.Library.Enums.CasObjectType.Video)
                {
                    return true;
                }
            }
            // Every other case ends here: for example, a Bin object or an asset of another type
            // gets NoTrim and the result false.
            Job.Trim = Elnenor.Library.Enums.MtsTrimMode.NoTrim;
            return false;
        }

        /// <summary>
        /// Filters the objects to be retrieved from a project or a list from  nested folders
        /// </summary>
        public static CasObjectCollection FilterRetrievableObjects(CasObjectCollection coll)
        {
            // Builds a new collection, leaves the input unchanged and keeps the input order.
            CasObjectCollection archCol = new CasObjectCollection();
            for (int j = 0; j < coll.Count; j++)
            {
                CasObject objInList = coll[j];

                // if item is not
                // File - Project - Deleted Object - Located within a project not in Archive | Asset - Virtual - Request Item |  
                // Bin - Bin | Bin - Generic Bin | Bin - Dynamic Bin | Template
                if (objInList.ObjectType != Elnenor.Library.Enums.CasObjectType.File &&
                   objInList.ObjectType != Elnenor.Library.Enums.CasObjectType.Project &&
                   objInList.IsDeleted == false &&
                   objInList.OwnerProject != null &&
                   objInList.OwnerProject.ProjectType == Elnenor.Library.Enums.CasProjectType.ARCHIVE &&
                   (objInList.ObjectType != Elnenor.Library.Enums.CasObjectType.VirtualItem || objInList.ObjectSubType == Elnenor.Library.Enums.CasObjectType.RequestItem) &&
                   (objInList.ObjectType != Elnenor.Library.Enums.CasObjectType.Bin || objInList.ObjectSubType == Elnenor.Library.Enums.CasObjectType.GenericBin || objInList.ObjectSubType == Elnenor.Library.Enums.CasObjectType.DynamicBin) &&
                   (objInList.ObjectType != Elnenor.Library.Enums.CasObjectType.Template) &&
                   Elnenor.StorageManagement.MtsILManager.IsObjectStableForRetrieve(objInList))
                {
                        // Unlike the archive filter, this one also keeps request-item virtual
                        // items and dynamic bins, and it checks stability with
                        // IsObjectStableForRetrieve. The OwnerProject null test comes before
                        // ProjectType, so short-circuiting avoids dereferencing null, and the
                        // stability call runs only for objects that passed every cheaper test.
                        archCol.Add(objInList);
                    
                }
            }
            return archCol;
        }

        /// <summary>
        /// Filters the objects to be archived from project or a list from  nested folders
        /// </summary>
        public static CasObjectCollection FilterArchivableObjects(CasObjectCollection coll)
        {
            // Same shape as the retrieve filter: a new collection in input order, with the input
            // left unchanged.
            CasObjectCollection archCol = new CasObjectCollection();
            for (int j = 0; j < coll.Count; j++)
            {
                CasObject objInList = coll[j];
                // if item is not
                // File - Project - Deleted Object - Located within a project not in Archive | Virtual |  
                // Bin - Bin | Bin - Generic Bin | Template
                if (objInList.ObjectType != Elnenor.Library.Enums.CasObjectType.File &&
                    objInList.ObjectType != Elnenor.Library.Enums.CasObjectType.Project &&
                    objInList.IsDeleted == false &&
                    objInList.OwnerProject != null &&
                    objInList.OwnerProject.ProjectType == Elnenor.Library.Enums.CasProjectType.ARCHIVE &&
                    objInList.ObjectType != Elnenor.Library.Enums.CasObjectType.VirtualItem &&
                    (objInList.ObjectType != Elnenor.Library.Enums.CasObjectType.Bin || objInList.ObjectSubType == Elnenor.Library.Enums.CasObjectType.GenericBin) &&
                    (objInList.ObjectType != Elnenor.Library.Enums.CasObjectType.Template) &&
                    Elnenor.StorageManagement.MtsILManager.IsObjectStable(objInList))
                {
                    {
                        // An object is kept only if it passes every test: not a file, project,
                        // template or any virtual item, not deleted, owned by an archive-type
                        // project, a bin only when it is a generic bin, and stable by
                        // IsObjectStable, which is evaluated last.
                        archCol.Add(objInList);
                    }
                }
            }

            return archCol;
        }

        /// <summary>
        /// Registers a job's progress with the application informer. When no informer service is
        /// available, the job's progress argument is left as it was.
        /// </summary>
        private void addProgress(CasObject obj, Elnenor.Utility.CasArchiveJob Job, Elnenor.Library.Enums.InfoMessage task)
        {
            IApplicationInformer applicationInformer = Elnenor.MAM.Services.ServiceLocator.GetService<IApplicationInformer>();
            if (applicationInformer == null)
                return;

            Job.ProgressArg.Tag = Job;
            Job.ProgressArg.ObjectName = Job.Name;
            // The server name is the local computer's name, not an archive server's.
            Job.ProgressArg.ServerName = CasServersStatics.FULL_COMPUTER_NAME;
            Job.ProgressArg.Task = task;
            Job.ProgressArg.Status = Elnenor.Library.Enums.InfoMessage.Preparing;
            // The informer receives the argument with status Preparing before Start is called on
            // it, so the handler sees the job in its preparing state first.
            applicationInformer.CatchProgressEvent(this, Job.ProgressArg);
            Job.ProgressArg.Start();
        }

        public void Dispose()
        {
            // The cancel flag is raised first, before the manager is disposed and the folder
            // connection is closed.
            m_CancelArchiving = true;
            // PrepareAssetManager may be null and is disposed only when present.
            if (PrepareAssetManager != null)
                PrepareAssetManager.Dispose();

            DisconnectArciveServerFolder();
            
            // The thread parent object and the project reference are cleared last, after the
            // teardown calls above that may still use them.
            m_ParentObjForThread = null;
            m_Project = null;
        }
        #endregion
    }
}
