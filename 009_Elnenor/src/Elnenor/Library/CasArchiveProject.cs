/*
 * Sends archived items back out of the archive as retrieve jobs, either as new catalog objects
 * placed under a bin or as plain files written to a target folder. PrepareAsset checks the prepare
 * folder's size limit and any existing output file, builds a parameter set and hands it to
 * RetrieveFile. The static entry points Retrieve, which runs retriever asynchronously, and
 * RetrieveFile filter the requested items by restore rights, then have each distinct owner
 * project's CasArchiveProject process the filtered list; the instance methods skip items of other
 * projects and recurse through containers. Each non-container item becomes a CasArchivePackage
 * whose job carries paths, naming, connection, tape operator settings, transcode and trim choices
 * before sendRetrievePackage is called. The shared CasRetrieveParam is changed during a run
 * (object list, OnlyFile, FolderPath) and put back afterwards, except for the trailing separator
 * added to FolderPath.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using Elnenor.MAM.Security;
using Elnenor.Utility;
using Elnenor.StorageManagement;
using Elnenor.Library.Enums;
using Elnenor.Media.Transcode;
using Elnenor.Extensions;
using Elnenor.MAM.Services;
using System.Windows.Forms;
using PridaRex.Classes.Utilities;

namespace Elnenor.Library
{
    public partial class CasArchiveProject : IDisposable
    {
        #region Prepare Asset
        /// <summary>
        /// Copies one archived asset into the configured prepare folder as a plain file. A null
        /// object returns silently, and so does an empty prepared path further down; the other
        /// early exits each show a message first.
        /// </summary>
        public void PrepareAsset(CasObject obj)
        {
            if (obj == null)
                return;

            // The L suffixes keep the product in long arithmetic, so MaxCapacity is scaled by 1024
            // three times: a MaxCapacity of 2 gives a limit of 2,147,483,648, the figure compared
            // with the folder size.
            long sizeOfPrepareFolder = PridaRex.Classes.MtsPrepareAssetManager.GetTempFolderSize(Project.ArchiveProject.PrepareAssetOptions.TempDir);
            long maxFolderSize = Project.ArchiveProject.PrepareAssetOptions.MaxCapacity * 1024L * 1024L * 1024L;

            // klasör boyutu ayarlanan boyutu aşmışsa
            if (sizeOfPrepareFolder > maxFolderSize)
            {

                ServiceLocator.GetService<IApplicationInformer>().MsgBox(this, CasStatics.ApplicationName, string.Format(CasLang.GetStatement("PrepareAsset", "FolderFull"), Project.ArchiveProject.PrepareAssetOptions.TempDir), MessageBoxButtons.OK);
                return;
            }

            // FileSize is added to the current folder size to see whether this item still fits.
            // Example: MaxCapacity 10 gives 10,737,418,240; a folder at 9,663,676,416 plus a file
            // of 2,147,483,648 makes 11,811,160,064, which is over, so the message is shown and
            // nothing is queued.
            long objSize = obj.Metadata.GetLong((int)CasMetadataEnum.FileSize);

            if (sizeOfPrepareFolder + objSize > maxFolderSize)
            {

                ServiceLocator.GetService<IApplicationInformer>().MsgBox(this, CasStatics.ApplicationName, CasLang.GetStatement("PrepareAsset", "FileExceedsPrepareFolderLimit"), MessageBoxButtons.OK);
                return;
            }

            // A null TempDir stops here, before any folder is created or any job built.
            if (obj.OwnerProject.ArchiveProject.PrepareAssetOptions.TempDir == null)
            {
                MessageBox.Show("Ayarlar Yapılmadı. Buraya gelememeli");
                return;
            }

            // Prepare always fetches only the primary file, untrimmed, with no proxy and no
            // storyboard; Transcode starts false and is switched on only by one of the branches
            // below.
            CasRetrieveParam param = new CasRetrieveParam();
            param.FromPrepare = true;
            param.Transcode = false;
            param.RunLocal = true; // Prepare her zaman local olmalı aksi takdirde srver yeri olmadığından copy edemez
            param.RetrieveProxy = false;
            param.RetrieveStoryboard = false;
            param.DownloadProxyAtOnce = false;
            param.Trim = MtsTrimMode.NoTrim;

            // The branches are keyed on the asset type, so at most one profile is set. An asset
            // whose type has transcoding turned off or no format chosen keeps Transcode false and
            // is copied unchanged.
            if (obj.OwnerProject.ArchiveProject.PrepareAssetOptions.TranscodeAudio && obj.OwnerProject.ArchiveProject.PrepareAssetOptions.AudioFormat != null && obj.AssetType == CasObjectType.Audio)
            {
                param.AudioProfile = MtsTranscodeProfileHelper.GetProfile(obj.OwnerProject, obj.OwnerProject.ArchiveProject.PrepareAssetOptions.AudioFormat);
                param.Transcode = true;
            }
            else if (obj.OwnerProject.ArchiveProject.PrepareAssetOptions.TranscodeVideo && obj.OwnerProject.ArchiveProject.PrepareAssetOptions.VideoFormat != null && obj.AssetType == CasObjectType.Video)
            {
                param.VideoProfile = MtsTranscodeProfileHelper.GetProfile(obj.OwnerProject, obj.OwnerProject.ArchiveProject.PrepareAssetOptions.VideoFormat);
                // Video is the only type that also receives an overlay preset alongside its
                // transcode profile.
                param.VideoOverlay = MtsOverlayPresetsHelper.GetProfile(obj.OwnerProject,obj.OwnerProject.ArchiveProject.PrepareAssetOptions.VideoOverlay);
                param.Transcode = true;
            }
            else if (obj.OwnerProject.ArchiveProject.PrepareAssetOptions.TranscodeImage && obj.OwnerProject.ArchiveProject.PrepareAssetOptions.ImageFormat != null && obj.AssetType == CasObjectType.Image)
            {
                param.ImageProfile = MtsTranscodeProfileHelper.GetProfile(obj.OwnerProject, obj.OwnerProject.ArchiveProject.PrepareAssetOptions.ImageFormat);
                param.Transcode = true;
            }

            // The job writes into the temp dir, so it is created on demand when it is missing.
            param.FolderPath = obj.OwnerProject.ArchiveProject.PrepareAssetOptions.TempDir;
            if (!Directory.Exists(param.FolderPath))
            {
                Directory.CreateDirectory(param.FolderPath);
            }

            param.RetrieveObjList = new CasObjectCollection();
            param.RetrieveObjList.Add(obj);

            // The expected output path is worked out before retrieval so that an existing file can
            // be refused; an empty path aborts without any message.
            string fp = obj.OwnerProject.ArchiveProject.PrepareAssetManager.GetFullPathOfPreperadAsset(obj);

            if (string.IsNullOrEmpty(fp))
                return;

            if (File.Exists(fp))
            {
                ServiceLocator.GetService<IApplicationInformer>().MsgBox(this, CasStatics.ApplicationName, string.Format(CasLang.GetStatement("PrepareAsset", "FileAlreadyExists"), obj.ObjectName), MessageBoxButtons.OK);
                return;
            }
            else
            {
                // The path goes into PrepareList before the job is sent, so the manager tracks the
                // file while it is still being produced. Because FromPrepare is set, retrieveFile
                // later names the job with this same path's file name.
                obj.OwnerProject.ArchiveProject.PrepareAssetManager.PrepareList.Add(fp);
            }

            // RetrieveFile runs on the calling thread and applies the same restore-rights check to
            // this single item as any other retrieval.
            param.OnlyFile = true;

            RetrieveFile(param);
        }
        #endregion  Prepare Asset
        #region Retrieve asset from tape
        /// <summary>
        /// Returns at once; retriever runs on a thread-pool thread through the delegate's
        /// BeginInvoke. No callback is passed and EndInvoke is never called, so the caller gets no
        /// signal when the work finishes.
        /// </summary>
        public static void Retrieve(CasRetrieveParam retrieveParam)
        {
            Action<CasRetrieveParam> d = new Action<CasRetrieveParam>(retriever);

            d.BeginInvoke(retrieveParam,null, null);
        }

        /// <summary>
        /// Builds the distinct owner projects of the items that pass the restore-rights check, then
        /// has each of those projects run retrieve on the items that passed.
        /// </summary>
        public static void retriever(CasRetrieveParam retrieveParam)
        {
            CasObject obj = null;
            MLProject prj = null;

            // Distinct owner projects in first-seen order; ArrayList.Contains compares with
            // Equals.
            System.Collections.ArrayList sameProjects = new System.Collections.ArrayList();

            CasObjectCollection allowedObjs = new CasObjectCollection();

            // An item that fails the rights check does not add its project. Only the items that
            // pass are handed to retrieve.
            for (int x = 0; x < retrieveParam.RetrieveObjList.Count; x++)
            {
                obj = retrieveParam.RetrieveObjList[x] as CasObject;

                if (checkRestoreRight(obj, retrieveParam))
                {
                    allowedObjs.Add(obj);
                    if (!sameProjects.Contains(obj.OwnerProject))
                        sameProjects.Add(obj.OwnerProject);
                }
            }

            // The filtered list replaces the caller's list only while the projects run, and the
            // original is put back afterwards, so the caller's parameter still holds every item it
            // asked for.
            var allObjs = retrieveParam.RetrieveObjList;
            retrieveParam.RetrieveObjList = allowedObjs;
            // Every project receives the same filtered list; each retrieve call skips items whose
            // owner GUID differs from its own project's.
            for (int i = 0; i < sameProjects.Count; i++)
            {
                prj = sameProjects[i] as MLProject;
                prj.ArchiveProject.retrieve(retrieveParam);
            }
            retrieveParam.RetrieveObjList = allObjs;
        }

        /// <summary>
        /// Asks for the tape-restore permission only when a file that is needed is offline or
        /// nearline: the primary source unless OnlyProxy is set, and the primary proxy when
        /// RetrieveProxy is set. Online files pass without a check. Example: OnlyProxy true with
        /// RetrieveProxy false checks nothing and returns true.
        /// </summary>
        private static bool checkRestoreRight(CasObject obj, CasRetrieveParam retrieveParam)
        {
            if (!retrieveParam.OnlyProxy)
            {
                MtsFileAccessType access = obj.GetFileAccessType(MtsFileType.PrimarySource);

                if ((access == MtsFileAccessType.Offline || access == MtsFileAccessType.Nearline))
                {
                    if (!ServiceLocator.GetService<ISecurityProvider>().CheckPermissionForActionAndPulishError(null, null, "Archive.RestoreFromTape"))
                    {
                        return false;
                    }
                }
            }

            if (retrieveParam.RetrieveProxy)
            {
                MtsFileAccessType access = obj.GetFileAccessType(MtsFileType.PrimaryProxy);

                if ((access == MtsFileAccessType.Offline || access == MtsFileAccessType.Nearline))
                {
                    if (!ServiceLocator.GetService<ISecurityProvider>().CheckPermissionForActionAndPulishError(null, null, "Archive.RestoreFromTape"))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Turns the items of this project into new catalog objects under SelectedBin.
        /// </summary>
        private void retrieve(CasRetrieveParam retrieveParam)
        {
            // A fresh MtsRequestQuestionParams is assigned at the start of every run.
            m_reqParam = new MtsRequestQuestionParams();

            // OnlyFile is held false while items are processed and restored at the end, so the
            // value the caller set survives the call.
            bool tmpOnlyFile = retrieveParam.OnlyFile;
            retrieveParam.OnlyFile = false;

            // Adds a trailing separator if there is none: '/' for FTP targets, '\\' otherwise.
            // Example: 'D:\\Out' becomes 'D:\\Out\\'. Unlike OnlyFile, this change stays on the
            // parameter after the call.
            if (retrieveParam.FolderPath.StartsWithFtp())
            {
                if (!retrieveParam.FolderPath.EndsWith("/"))
                    retrieveParam.FolderPath = retrieveParam.FolderPath + "/";
            }
            else
            {
                if (!retrieveParam.FolderPath.EndsWith("\\"))
                    retrieveParam.FolderPath = retrieveParam.FolderPath + "\\";
            }

            MtsRequest mtsrequest = null;
            CasObject retObject = null;
            for (int x = 0; x < retrieveParam.RetrieveObjList.Count; x++)
            {
                retObject = retrieveParam.RetrieveObjList[x] as CasObject;

                // Items owned by other projects are left for their own project's call.
                if (retObject.OwnerProject.GUID != this.Project.GUID)
                    continue;

                CasObject objRef = retObject;

                // A request item stands in for the archived object: its Tag is an MtsRequest, and
                // that request's Tag is the object that is actually retrieved.
                if (retObject.ObjectSubType == CasObjectType.RequestItem)
                {
                    mtsrequest = (MtsRequest)retObject.Tag;
                    objRef = mtsrequest.Tag as CasObject;
                }

                // Every top-level item is placed under SelectedBin; children of containers get the
                // newly saved copy as their parent instead.
                retrieveItem(objRef, retrieveParam, retrieveParam.SelectedBin);
            }

            retrieveParam.OnlyFile = tmpOnlyFile;
        }


        /// <summary>
        /// Makes a copy of obj under parent. For a non-container the copy is prepared and sent in a
        /// retrieve job; for a container the copy is saved and each child is handled by a recursive
        /// call.
        /// </summary>
        private void retrieveItem(CasObject obj, CasRetrieveParam retrieveParam, CasObject parent)
        {
            CasObject newCAS = obj.Copy(false, true);
            newCAS.ParentObject = parent;

            // eğer bir object ise storyboard gereksiz kayıyor
            // bu yuzden yalnızca asset lerde kullanacagız.
            if (!CasObject.CheckIfContainerType(obj.ObjectType))
            {
                #region Storyboard
                // The storyboard is loaded from the source when it is missing or empty and then
                // copied onto the new object; when it is not requested, any storyboard the copy
                // carries is cleared.
                if (retrieveParam.RetrieveStoryboard)
                {
                    if (obj.Storyboard == null || obj.Storyboard.Count < 1)
                    {
                        obj.LoadStoryboard();
                    }

                    if (obj.Storyboard != null)
                    {
                        newCAS.Storyboard = obj.Storyboard.Copy();
                    }
                }
                else if (newCAS.Storyboard != null)
                    newCAS.Storyboard.Clear();
                #endregion

                // The copy is marked Retrieved before the job is built from it.
                newCAS.StatusAdd(CasObjectStatus.Retrieved);

                // The job first takes the copy's name and is then renamed to the object name with
                // invalid characters replaced by '-' plus the real extension of the source path.
                // Transcode is set only if the parameter asks for it and isTranscodable finds a
                // profile for the asset type.
                CasArchivePackage package = new CasArchivePackage();
                package.Type = CasArchiveCommand.Retrieve;

                #region Job Parameters
                package.Job.RetrieveFolder = MtsArchiveHelper.FolderNameReplacer(retrieveParam.FolderPath);

                package.Job.Name = newCAS.ObjectName;
                package.Job.OwnerProjectGUID = newCAS.OwnerProject.GUID;

                package.Job.RefObjectID = obj.ObjectID;
                package.Job.RefProjectGUID = obj.OwnerProject.GUID;
                package.Job.CurrentUserID = obj.OwnerProject.CurrentUser.UserID;
                package.Job.CurrentUserName = obj.OwnerProject.CurrentUser.Username;

                package.Job.ObjectType = CasObjectType.Asset;
                package.Job.AssetType = obj.AssetType;
                package.Job.ArchiveSourcePath = newCAS.Metadata.GetFullPath();
                package.Job.LocalArchiveSourcePath = newCAS.Metadata.GetFullLocalPath();
                package.Job.RunLocal = retrieveParam.RunLocal;

                package.Job.RetFile = true;
                package.Job.Trim = retrieveParam.Trim;

                package.Job.Transcode = retrieveParam.Transcode && isTranscodable(obj, retrieveParam);
                package.Job.RetrieveParam = retrieveParam.Clone();
                package.Job.ProxyFirst = retrieveParam.DownloadProxyAtOnce;

                package.Job.Name = MtsFileHelper.ReplaceInvalidChars(obj.ObjectName, '-') + MtsArchiveHelper.GetRealExtension(package.Job.ArchiveSourcePath);
                package.Job.ConnectionParam = GetConnectionParam(obj);

                // A remote connection, from a non-local disk in GetConnectionParam, is also stored
                // as RemoteConnectionParam; a null connection (no tape volume) skips this.
                if (package.Job.ConnectionParam != null && package.Job.ConnectionParam.IsRemote)
                {
                    package.Job.RemoteConnectionParam = package.Job.ConnectionParam;
                }

                // With a proxy requested, both proxy paths go into the job; otherwise the proxy
                // metadata is removed from the copy so it does not point at a proxy that was never
                // fetched.
                if (retrieveParam.RetrieveProxy)
                {
                    package.Job.LocalArchiveProxyPath = newCAS.Metadata.GetString((int)CasMetadataEnum.ProxyPathLocal);
                    package.Job.ArchiveProxyPath = newCAS.Metadata.GetString((int)CasMetadataEnum.ProxyPath);
                    package.Job.RetProxy = true;
                }
                else
                {
                    CasObject.RemoveProxyMetadata(newCAS, false);
                }

                // Tape location and archive file bookkeeping are stripped from the copy. The
                // connection was already resolved from obj, which keeps its own TapeVolumeID.
                newCAS.Metadata.DeleteItem((int)CasMetadataEnum.TapeVolumeID);
                newCAS.Metadata.DeleteItem((int)CasMetadataEnum.ArchiveFiles);
                newCAS.Metadata.DeleteItem((int)CasMetadataEnum.ArchiveFileCount);
                newCAS.Metadata.DeleteItem((int)CasMetadataEnum.TapeLastGeometry);
                newCAS.Metadata.DeleteItem((int)CasMetadataEnum.TranscodePreset);

                // Second gate on transcoding, done on the built job: when it fails, both the job
                // flag and the job's own RetrieveParam flag are cleared so the two stay in
                // agreement.
                if (IsTranscodable(package.Job, obj))
                {
                    setTrancodeParam(obj, newCAS, retrieveParam, package);
                }
                else
                {
                    package.Job.Transcode = false;
                    package.Job.RetrieveParam.Transcode = false;
                }

                // Trim parameters are written only for a trimmable job whose mode is not NoTrim; a
                // job that cannot be trimmed has both trim fields forced to NoTrim.
                if (IsTrimable(package.Job, obj))
                {
                    if (retrieveParam.Trim != MtsTrimMode.NoTrim)
                    {
                        setRetieveTrimParam(newCAS, retrieveParam, package);
                    }                    
                }
                else
                {
                    package.Job.Trim = MtsTrimMode.NoTrim;
                    package.Job.RetrieveParam.Trim = MtsTrimMode.NoTrim;
                }

                #endregion

                // Storyboard metadata is written into the copy before the package is sent together
                // with the source and the copy.
                CasObject.PutStoryboardMetadata(newCAS);
                sendRetrievePackage(obj, newCAS, package);
            }
            else
            {
                // Container branch: the copy is saved as a new catalog container rather than sent
                // as a job.
                saveObjAndImportCategoriesAndFields(newCAS, obj);

                // A dynamic bin is turned into a generic bin in the copy; its children are copied
                // one by one below.
                if (newCAS.ObjectSubType == CasObjectType.DynamicBin)
                    newCAS.ObjectSubType = CasObjectType.GenericBin;

                // If the metadata entry step returns false, this container and all of its children
                // are skipped.
                if (!ServiceLocator.GetService<IApplicationInformer>().MetadataEntry(this.Project, newCAS))
                    return;

                // Only after a successful save are the source's children loaded and retrieved with
                // the new copy as parent, so the copied tree follows the source hierarchy; a
                // failed save stops this branch.
                if (newCAS.Save())
                {
                    obj.LoadAllChildObjects(true);
                    for (int i = 0; i < obj.ChildObjects.Count; i++)
                    {
                        CasObject child = obj.ChildObjects[i] as CasObject;
                        retrieveItem(child, retrieveParam, newCAS);
                    }
                }
            }
        }
        #endregion Retrieve asset from tape
        #region Retrieve Files from Tape

        /// <summary>
        /// Applies the same rights filtering and per-project dispatch as retriever, but on the
        /// calling thread and through retrieveFile, which writes plain files and creates no catalog
        /// objects.
        /// </summary>
        public static void RetrieveFile(CasRetrieveParam retrieveParam)
        {
            CasObject obj = null;
            MLProject prj = null;

            System.Collections.ArrayList sameProjects = new System.Collections.ArrayList();

            CasObjectCollection allowedObjs = new CasObjectCollection();

            for (int i = 0; i < retrieveParam.RetrieveObjList.Count; i++)
            {
                obj = retrieveParam.RetrieveObjList[i] as CasObject;

                if (checkRestoreRight(obj, retrieveParam))
                {
                    allowedObjs.Add(obj);
                    if (!sameProjects.Contains(obj.OwnerProject))
                        sameProjects.Add(obj.OwnerProject);
                }
            }

            // The caller's list is swapped for the allowed items only during dispatch and restored
            // afterwards.
            var allObjs = retrieveParam.RetrieveObjList;
            retrieveParam.RetrieveObjList = allowedObjs;
            for (int i = 0; i < sameProjects.Count; i++)
            {
                prj = sameProjects[i] as MLProject;
                prj.ArchiveProject.retrieveFile(retrieveParam);
            }
            retrieveParam.RetrieveObjList = allObjs;
        }

        /// <summary>
        /// Writes this project's items as files into FolderPath.
        /// </summary>
        private void retrieveFile(CasRetrieveParam retrieveParam)
        {
            m_reqParam = new MtsRequestQuestionParams();

            bool tmpOnlyFile = retrieveParam.OnlyFile;
            // OnlyFile is forced true for the run and set back to the caller's value at the end.
            retrieveParam.OnlyFile = true;

            // Trailing separator as in retrieve: '/' for FTP, '\\' otherwise; this change is kept
            // after the call.
            if (retrieveParam.FolderPath.StartsWithFtp())
            {
                if (!retrieveParam.FolderPath.EndsWith("/"))
                    retrieveParam.FolderPath = retrieveParam.FolderPath + "/";
            }
            else
            {
                if (!retrieveParam.FolderPath.EndsWith("\\"))
                    retrieveParam.FolderPath = retrieveParam.FolderPath + "\\";
            }

            MtsRequest mtsrequest = null;
            foreach (CasObject retObject in retrieveParam.RetrieveObjList)
            {
                if (retObject.OwnerProject.GUID != this.Project.GUID)
                    continue;

                CasObject objRef = retObject;

                // As in retrieve, a request item is resolved through two Tag hops to the archived
                // object.
                if (retObject.ObjectSubType == CasObjectType.RequestItem)
                {
                    mtsrequest = (MtsRequest)retObject.Tag;
                    objRef = mtsrequest.Tag as CasObject;
                }

                // Top-level items start with fromRec false, so no parent folder name is added to
                // their path.
                retrieveFile(objRef, retrieveParam, false);
            }

            retrieveParam.OnlyFile = tmpOnlyFile;
        }

        /// <summary>
        /// Sends a file job for an asset, or walks a container, adding the container's name to
        /// FolderPath for its children. FolderPath is saved on entry and restored on exit, so each
        /// call leaves the path as it found it.
        /// </summary>
        private void retrieveFile(CasObject obj, CasRetrieveParam retrieveParam, bool fromRec)
        {
            var backupPath = retrieveParam.FolderPath;
            if (!CasObject.CheckIfContainerType(obj.ObjectType))
            {
                // With fromRec set, the parent's name is added as a subfolder; both calls in this
                // class pass false.
                if (fromRec)
                {
                    if (retrieveParam.FolderPath.StartsWithFtp())
                        retrieveParam.FolderPath = retrieveParam.FolderPath + obj.ParentObject.ObjectName + "/";
                    else
                        retrieveParam.FolderPath = retrieveParam.FolderPath + obj.ParentObject.ObjectName + "\\";
                }

                // Unlike retrieveItem, no copy is made here: every job field is read directly from
                // obj.
                CasArchivePackage package = new CasArchivePackage();
                package.Type = CasArchiveCommand.Retrieve;


                #region Job Parameters
                package.Job.RetrieveFolder = MtsArchiveHelper.FolderNameReplacer(retrieveParam.FolderPath);

                // A custom name formatter is built only when NameFormat is non-empty; it is used
                // below only if FormatterEnable is also set.
                MtsCustomNameFormatter formatter = null;

                if (!string.IsNullOrEmpty(retrieveParam.NameFormat))
                    formatter = new MtsCustomNameFormatter(retrieveParam.NameFormat);

                package.Job.Name = obj.ObjectName;
                package.Job.RefObjectID = obj.ObjectID;
                package.Job.RefProjectGUID = obj.OwnerProject.GUID;
                package.Job.CurrentUserID = obj.OwnerProject.CurrentUser.UserID;
                package.Job.CurrentUserName = obj.OwnerProject.CurrentUser.Username;
                package.Job.ObjectGUID = obj.GUID;
                package.Job.ObjectType = CasObjectType.Asset;
                package.Job.AssetType = obj.AssetType;
                package.Job.ArchiveSourcePath = obj.Metadata.GetFullPath();
                package.Job.LocalArchiveSourcePath = obj.Metadata.GetFullLocalPath();

                package.Job.RetFile = true;
                package.Job.Trim = retrieveParam.Trim;

                package.Job.Transcode = retrieveParam.Transcode && isTranscodable(obj, retrieveParam);
                package.Job.RetrieveParam = retrieveParam.Clone();
                package.Job.RunLocal = retrieveParam.RunLocal;
                package.Job.ProxyFirst = retrieveParam.DownloadProxyAtOnce;
                package.Job.OnlyRetrieveProxy = retrieveParam.OnlyProxy;
                package.Job.AVIDContentFolder = retrieveParam.AVIDContentFolder;

                // Naming priority: a prepare job reuses the file name of the path PrepareAsset
                // recorded, so the output matches the PrepareList entry; next comes the custom
                // formatter with the real extension; otherwise the object name with invalid
                // characters replaced by '-' plus the real extension.
                if (retrieveParam.FromPrepare)
                {
                    package.Job.Name = Path.GetFileName(this.PrepareAssetManager.GetFullPathOfPreperadAsset(obj));
                }
                else if (formatter != null && retrieveParam.FormatterEnable)
                {
                    package.Job.Name = formatter.GetCustomName(obj) + MtsArchiveHelper.GetRealExtension(package.Job.ArchiveSourcePath);
                }
                else
                {
                    package.Job.Name = MtsFileHelper.ReplaceInvalidChars(obj.ObjectName ,'-')+ MtsArchiveHelper.GetRealExtension(package.Job.ArchiveSourcePath);
                }
                package.Job.RetrieveParam.OnlyFile = true;

                package.Job.ConnectionParam = GetConnectionParam(obj);

                // A remote connection also fills RemoteConnectionParam; a null connection leaves
                // it unset.
                if (package.Job.ConnectionParam != null && package.Job.ConnectionParam.IsRemote)
                {
                    package.Job.RemoteConnectionParam = package.Job.ConnectionParam;
                }

                // Operator-specific settings are added only when the primary source is nearline;
                // offline and online files get none.
                MtsFileAccessType access = obj.GetFileAccessType(MtsFileType.PrimarySource);

                if (access == MtsFileAccessType.Nearline)
                {
                    // The tape operator comes from the project's "TapeOperator" integer, cast to
                    // MtsTapeOperator; a value that matches no branch adds nothing to the job.
                    MtsTapeOperator tapeOperator = (MtsTapeOperator)obj.OwnerProject.ProjectInfo.GetIntValue("TapeOperator");

                    // Each branch sets the job flag for its operator and copies that operator's
                    // settings from project info; some branches also take the object's CatalogID
                    // metadata to locate the file.
                    if (tapeOperator == MtsTapeOperator.Cache_A)
                    {
                        package.Job.IsCacheA = true;
                    }
                    else if (tapeOperator == MtsTapeOperator.Sony_ODA)
                    {
                        // This operator's settings are filled only when the session's HSM value is
                        // 2 or 3; for any other value the job gets nothing for it.
                        if (CasStatics.Session.HSM == 2 || CasStatics.Session.HSM == 3)
                        {
                            package.Job.IsSonyODA = true;

                            // Existing settings on the job are reused, and a new settings object
                            // is created only when none is present.
                            if (package.Job.SonyODASettings == null)
                            {
                                package.Job.SonyODASettings = new ArchiveSonyODASettings();
                            }

                            package.Job.SonyODASettings.ODABasePath = obj.OwnerProject.ProjectInfo.GetStrValue("ODABasePath");
                            package.Job.SonyODASettings.ODAPhysicalPath = obj.OwnerProject.ProjectInfo.GetStrValue("ODAPhysicalPath");
                            package.Job.SonyODASettings.ODAServerIP = obj.OwnerProject.ProjectInfo.GetStrValue("ODAServerIP");
                            package.Job.SonyODASettings.ODAServerPort = obj.OwnerProject.ProjectInfo.GetStrValue("ODAServerPort");
                            package.Job.SonyODASettings.ODACatalogID = obj.Metadata.GetString((int)CasMetadataEnum.CatalogID);
                            package.Job.SonyODASettings.ODACartridgeID = obj.Metadata.GetString((int)CasMetadataEnum.CartridgeID);
                        }
                    }
                    else if(tapeOperator == MtsTapeOperator.Archiware_P5)
                    {
                        package.Job.IsArchiwareP5 = true;

                        package.Job.ArchiwareP5Settings = new ArchiveArchiwareP5Settings();
                        package.Job.ArchiwareP5Settings.ServerIP = obj.OwnerProject.ProjectInfo.GetStrValue("ArchiwareP5ServerIP");
                        package.Job.ArchiwareP5Settings.ServerPort = obj.OwnerProject.ProjectInfo.GetStrValue("ArchiwareP5ServerPort");
                        package.Job.ArchiwareP5Settings.UserName = obj.OwnerProject.ProjectInfo.GetStrValue("ArchiwareP5UserName");
                        package.Job.ArchiwareP5Settings.Password = obj.OwnerProject.ProjectInfo.GetStrValue("ArchiwareP5Password");
                        package.Job.ArchiwareP5Settings.ArchivePlan = obj.OwnerProject.ProjectInfo.GetStrValue("ArchiwareP5Plan");
                        package.Job.ArchiwareP5Settings.LocalDriveLetter = obj.OwnerProject.ProjectInfo.GetStrValue("ArchiwareP5LocalDriveLetter");

                        package.Job.ArchiveEntryID = obj.Metadata.GetString((int)CasMetadataEnum.CatalogID);
                    }
                    else if (tapeOperator == MtsTapeOperator.FlashNet_SGL)
                    {
                        package.Job.IsFlashNetSGL = true;

                        package.Job.FlashNetSettings = new ArchiveFlashNetSettings();
                        package.Job.FlashNetSettings.Cluster1 = obj.OwnerProject.ProjectInfo.GetStrValue("FlashNetCluster1");
                        package.Job.FlashNetSettings.Cluster2 = obj.OwnerProject.ProjectInfo.GetStrValue("FlashNetCluster2");
                        package.Job.FlashNetSettings.Port = obj.OwnerProject.ProjectInfo.GetIntValue("FlashNetPort");
                        package.Job.FlashNetSettings.UserName = obj.OwnerProject.ProjectInfo.GetStrValue("FlashNetUserName");
                        package.Job.FlashNetSettings.VolumeGroup = obj.OwnerProject.ProjectInfo.GetStrValue("FlashNetVolumeGroup");
                    }
                    else if (tapeOperator == MtsTapeOperator.Quantum_Stornext)
                    {
                        package.Job.IsStornext = true;

                        package.Job.StorenextSettings = new ArchiveStorenextSettings();
                        package.Job.StorenextSettings.ServerURL = obj.OwnerProject.ProjectInfo.GetStrValue("StornextServerURL");
                        package.Job.StorenextSettings.DirectoryOld = obj.OwnerProject.ProjectInfo.GetStrValue("StornextDirectoryNetwork");
                        package.Job.StorenextSettings.DirectoryNew = obj.OwnerProject.ProjectInfo.GetStrValue("StornextDirectoryLocal");
                        package.Job.StorenextSettings.LattusAccessKey = obj.OwnerProject.ProjectInfo.GetStrValue("StornextLattusAccessKey");
                        package.Job.StorenextSettings.LattusSecretKey = obj.OwnerProject.ProjectInfo.GetStrValue("StornextLattusSecretKey");
                        package.Job.StorenextSettings.LattusURL = obj.OwnerProject.ProjectInfo.GetStrValue("StornextLattusURL");
                        package.Job.StorenextSettings.CopyCount = obj.OwnerProject.ProjectInfo.GetIntValue("StornextCopyCount", 1);
                    }
                    else if (tapeOperator == MtsTapeOperator.Amazon_S3)
                    {
                        package.Job.IsAmazonS3 = true;

                        package.Job.AmazonS3Settings = new ArchiveAmazonS3Settings();
                        package.Job.AmazonS3Settings.AccessKey = obj.OwnerProject.ProjectInfo.GetStrValue("AmazonS3AccessKey");
                        package.Job.AmazonS3Settings.SecretKey = obj.OwnerProject.ProjectInfo.GetStrValue("AmazonS3SecretKey");
                        package.Job.AmazonS3Settings.BucketName = obj.OwnerProject.ProjectInfo.GetStrValue("AmazonS3BucketName");
                        package.Job.AmazonS3Settings.RegionName = obj.OwnerProject.ProjectInfo.GetStrValue("AmazonS3RegionName");
                        package.Job.AmazonS3Settings.FileURL = obj.Metadata.GetString((int)CasMetadataEnum.CatalogID);
                        package.Job.AmazonS3Settings.ServerURL = obj.OwnerProject.ProjectInfo.GetStrValue("AmazonS3Server");
                        package.Job.AmazonS3Settings.UseChunkEncoding = obj.OwnerProject.ProjectInfo.GetBooleanValue("AmazonS3UseChunkEncoding");
                    }
                    else if (tapeOperator == MtsTapeOperator.Diva)
                    {
                        package.Job.IsDiva = true;
                        package.Job.DivaSettings = new ArchiveDivaSettings();
                        package.Job.DivaSettings.URL = obj.OwnerProject.ProjectInfo.GetStrValue("DivaURL");
                        package.Job.DivaSettings.Username = obj.OwnerProject.ProjectInfo.GetStrValue("DivaUsername");
                        package.Job.DivaSettings.Password = obj.OwnerProject.ProjectInfo.GetStrValue("DivaPassword");
                        package.Job.DivaSettings.Source = obj.OwnerProject.ProjectInfo.GetStrValue("DivaSource");
                        package.Job.DivaSettings.Media = obj.OwnerProject.ProjectInfo.GetStrValue("DivaMedia");
                        package.Job.DivaSettings.FilePathRoot = obj.OwnerProject.ProjectInfo.GetStrValue("DivaFilePathRoot");
                    }
                    else if (tapeOperator == MtsTapeOperator.Google)
                    {
                        package.Job.IsGoogleCloudStorage = true;
                        package.Job.GoogleCSSettings = new ArchiveGoogleCloudStorageSettings();
                        package.Job.GoogleCSSettings.GoogleSAccessKey = obj.OwnerProject.ProjectInfo.GetStrValue("GoogleSAccessKey");
                        package.Job.GoogleCSSettings.GoogleSBucketName = obj.OwnerProject.ProjectInfo.GetStrValue("GoogleSBucketName");
                        package.Job.GoogleCSSettings.GoogleSSecretKey = obj.OwnerProject.ProjectInfo.GetStrValue("GoogleSSecretKey");
                        package.Job.GoogleCSSettings.GoogleSRegionName = obj.OwnerProject.ProjectInfo.GetStrValue("GoogleSRegionName");
                        package.Job.GoogleCSSettings.GoogleSCredentialFileContent = obj.OwnerProject.ProjectInfo.GetStrValue("GoogleSCredentialFileContent");
                        package.Job.GoogleCSSettings.GoogleSServerURL = obj.OwnerProject.ProjectInfo.GetStrValue("GoogleSServer");
                        package.Job.GoogleCSSettings.GoogleSChunkSize = obj.OwnerProject.ProjectInfo.GetIntValue("GoogleSChunkSize");
                        package.Job.GoogleCSSettings.GoogleSFileURL = obj.Metadata.GetString((int)CasMetadataEnum.CatalogID);
                    }
                    else if (tapeOperator == MtsTapeOperator.RDX)
                    {
                        package.Job.IsRDX = true;
                    }
                    else if (tapeOperator == MtsTapeOperator.XenData)
                    {
                        package.Job.IsXenData = true;
                        package.Job.FileAccessType = access;

                        package.Job.PartailRestoreMOV_XML_Folder = obj.OwnerProject.ProjectInfo.GetStrValue("PartailRestoreMOV_XML_Folder");
                        package.Job.PartailRestoreMXF_XML_Folder = obj.OwnerProject.ProjectInfo.GetStrValue("PartailRestoreMXF_XML_Folder");
                        package.Job.PartailRestoreContentFolder = obj.OwnerProject.ProjectInfo.GetStrValue("PartailRestoreContentFolder");
                        package.Job.PartailRestoreXML_Result_Folder = obj.OwnerProject.ProjectInfo.GetStrValue("PartailRestoreXML_Result_Folder");
                        package.Job.PartailRestoreIndexServerURL = obj.OwnerProject.ProjectInfo.GetStrValue("PartailRestoreIndexServerURL");
                    }
                }

                // The same transcode gate as in retrieveItem, except that obj is passed both as
                // the source and as the target object, since no copy exists here.
                if (IsTranscodable(package.Job, obj))
                {
                    setTrancodeParam(obj, obj, retrieveParam, package);
                }
                else
                {
                    package.Job.Transcode = false;
                    package.Job.RetrieveParam.Transcode = false;
                }

                // Here trim parameters are set for any trimmable job, whatever its mode; a job
                // that cannot be trimmed has both trim fields set to NoTrim.
                if (IsTrimable(package.Job, obj))
                {
                    setRetieveTrimParam(obj, retrieveParam, package);
                }
                else
                {
                    package.Job.Trim = MtsTrimMode.NoTrim;
                    package.Job.RetrieveParam.Trim = MtsTrimMode.NoTrim;
                }

                // Proxy paths are added only on request; there is no copy here whose proxy
                // metadata would need removing.
                if (retrieveParam.RetrieveProxy)
                {
                    package.Job.ArchiveProxyPath = obj.Metadata.GetString((int)CasMetadataEnum.ProxyPath);
                    package.Job.LocalArchiveProxyPath = obj.Metadata.GetString((int)CasMetadataEnum.ProxyPathLocal);
                    package.Job.RetProxy = true;
                }

                #endregion

                // No new object is built in file mode, so null is passed where retrieveItem passes
                // its copy.
                sendRetrievePackage(obj, null, package);
            }
            else
            {
                // A container is not sent itself: its children are loaded, its name is appended to
                // the target folder, and each child is retrieved into that subfolder.
                obj.LoadAllChildObjects(true);

                if (retrieveParam.FolderPath.StartsWithFtp())
                    retrieveParam.FolderPath = retrieveParam.FolderPath + obj.ObjectName + "/";
                else
                    retrieveParam.FolderPath = retrieveParam.FolderPath + obj.ObjectName + "\\";

                // Each child gets its own call, which restores FolderPath on return, so siblings
                // all see the same container folder. Example: 'D:\\Out\\' with container 'A'
                // holding container 'B' writes B's files to 'D:\\Out\\A\\B\\'.
                for (int i = 0; i < obj.ChildObjects.Count; i++)
                {
                    CasObject child = obj.ChildObjects[i] as CasObject;
                    retrieveFile(child, retrieveParam, false);
                }
            }
            // Restores the folder path saved on entry, so after a container the caller's path is
            // back to, for example, 'D:\\Out\\'.
            retrieveParam.FolderPath = backupPath;
        }
        #endregion #region Retrieve Files from Tape

        /// <summary>
        /// True only when a profile is set for the object's own asset type. Example: a video asset
        /// with only AudioProfile set gives false, so the job's Transcode stays false even when the
        /// parameter's Transcode is true. Any type other than the four listed gives false.
        /// </summary>
        private bool isTranscodable(CasObject obj, CasRetrieveParam retrieveParam)
        {
            switch (obj.AssetType)
            {
                case CasObjectType.Audio:
                    return retrieveParam.AudioProfile != null;
                case CasObjectType.Video:
                    return retrieveParam.VideoProfile != null;
                case CasObjectType.Image:
                    return retrieveParam.ImageProfile != null;
                case CasObjectType.Sequence:
                    return retrieveParam.SequenceProfile != null;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Resolves the connection for the disk that holds the object, using its TapeVolumeID
        /// metadata as the disk serial number.
        /// </summary>
        public CasNetConnParam GetConnectionParam(CasObject obj)
        {
            long diskID = obj.Metadata.GetLong((int)CasMetadataEnum.TapeVolumeID);

            // An ID below 1 means there is no volume to reach, so null is returned and the callers
            // leave the connection fields empty.
            if (diskID < 1)
                return null;

            MtsDisk disk = ArchiveServerList.GetDiskBySerialNumber(diskID);

            // A local disk uses its owner server's own connection object, which is returned as is
            // rather than a new one.
            if (disk.Type == MtsDiskType.Local)
            {
                int index;
                // When x equals MAS_LOCALUSERNAME and has no backslash, it is rewritten as the
                // server name, a backslash, then the old value; for a server 'SRV1' this gives
                // 'SRV1\\' followed by the old value. The rewrite changes the server's object, so
                // x no longer equals the constant and later calls leave it alone.
                if (CasServersStatics.MAS_LOCALUSERNAME == disk.OwnerServer.ConnParam.x)
                {
                    index = disk.OwnerServer.ConnParam.x.IndexOf("\\");

                    if (index < 0)
                    {
                        disk.OwnerServer.ConnParam.x = disk.OwnerServer.Name + "\\" + disk.OwnerServer.ConnParam.x;
                    }
                }

                return disk.OwnerServer.ConnParam;
            }
            else
            {
                // Any other disk type gets a new parameter with x from ShareUser, z from
                // ShareUserPWD and IsRemote true, which makes the callers also set
                // RemoteConnectionParam.
                CasNetConnParam param = new CasNetConnParam();
                param.x = disk.ShareUser;
                param.z = disk.ShareUserPWD;
                param.IsRemote = true;
                return param;
            }
        }
    }
}
