/*
 * Collects the media files of a set of assets into one content folder by copying them, transcoding
 * them, or first bringing nearline and offline material online. Callers pass the asset lists
 * through the Set methods and then call Start. A collector thread sorts the items into work queues
 * and, every 100 ms, hands the next item to one of three background workers; each worker has its
 * own thread and handles one item at a time. Workers report start, progress and finish through
 * events, which the collector relays to its own subscribers while it moves items between the
 * queues and the finished and failed lists. Collection ends when nothing more can be dispatched
 * and no worker is busy, on cancel, or after the first failed item, and Finished then carries the
 * overall result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnenor.MAM.Services;
using Elnenor.MAM.UI;

using System.Threading;

using Elnenor.Utility;
using Elnenor.Servers.MPS;
using Elnenor.Media.Transcode;
using Elnenor.Library.Enums;
using Elnenor.StorageManagement;
using Elnenor.Media;
using System.IO;
using System.Windows.Forms;
using Elnenor.Library;
using Elnenor.MAM.Enums;

namespace Elnenor.Library.Playlist
{
    public class MtsContentCollector : IDisposable
    {
        /// <summary>
        /// Inner classes
        /// </summary>
        #region Private Classes
        
        #region WorkManagerBase
        protected abstract class WorkManagerBase
        {
            #region Private Members

            /// <summary>
            /// Auto-reset signal that wakes the worker thread once per DoWork or Dispose call. It
            /// is created in Start and closed by DisposeResources when the thread exits.
            /// </summary>
            private AutoResetEvent m_WorkEvent;
            /// <summary>
            /// The item being processed. It is non-null from DoWork until OnWorkFinished clears it,
            /// and while it is set, further DoWork calls have no effect.
            /// </summary>
            protected ContentCollectorItem m_CurrentItem;
            private Thread m_WorkerThread;
            /// <summary>
            /// Busy from OnWorkStarted until OnWorkFinished. The collector polls this value to
            /// decide whether the worker may take a new item.
            /// </summary>
            private WorkerStatus m_Status;
            /// <summary>
            /// Set by Stop. The worker thread checks it after each wake-up and leaves its loop once
            /// it is true.
            /// </summary>
            private bool m_StopRequested;
            /// <summary>
            /// Once set, it stays true for the life of the worker. DoContentWork checks it before
            /// the success flag, so a cancelled item is reported as Cancelled even if its work
            /// completed.
            /// </summary>
            protected bool m_Cancelled = false;
            /// <summary>
            /// Search result for the current asset's target file, filled by FindTargetCheckRecord.
            /// The copy and transcode workers read its suggested and found paths.
            /// </summary>
            private TargetFileSearchRecord m_TargetCheckRecord;
            private MtsContentCollector m_ContentCollector;
            /// <summary>
            /// Attachment matching the current asset, filled by FindAttachmentItem. When one is
            /// present, the copy worker takes the attachment's file instead of the asset's file.
            /// </summary>
            private AttachmentFileItem m_AttachmentItem;

            #endregion
            #region Constructor
            /// <summary>
            /// Keeps the owning collector. Every derived worker reads its settings, search results,
            /// attachment list or tape loader.
            /// </summary>
            public WorkManagerBase(MtsContentCollector contCollector)
            {
                m_ContentCollector = contCollector;
            }
            #endregion
            #region Properties
            protected MtsContentCollector ContentCollector
            {
                get { return m_ContentCollector; }
            }
            protected ContentCollectorItem CurrentItem
            {
                get { return m_CurrentItem; }
                set { m_CurrentItem = value; }
            }
            protected TargetFileSearchRecord TargetCheckRecord
            {
                get { return m_TargetCheckRecord; }
                set { m_TargetCheckRecord = value; }
            }
            protected AttachmentFileItem AttachmentItem
            {
                get
                {
                    return m_AttachmentItem;
                }
            }
            protected bool StopRequested
            {
                get { return m_StopRequested; }
            }
            public WorkerStatus Status
            {
                get { return m_Status; }
                protected set { m_Status = value; }
            }
            #endregion
            #region Events
            #region WorkStarted
            public event ContentWorkStartHandler WorkStarted;
            /// <summary>
            /// Marks the worker Busy before subscribers run, so from this point the collector's
            /// dispatch loop stops handing this worker new items.
            /// </summary>
            protected void OnWorkStarted(ContentCollectorItem item)
            {
                Status = WorkerStatus.Busy;
                if (WorkStarted != null)
                {
                    WorkStarted(this, item);
                }
            }
            #endregion

            #region WorkProgress
            public event ContentWorkProgressHandler WorkProgress;
            protected void OnWorkProgress(ContentCollectorItem item, int percent)
            {
                if (WorkProgress != null)
                {
                    WorkProgress(this, item, percent);
                }
            }
            #endregion

            #region WorkFinished
            public event ContentWorkFinishHandler WorkFinished;
            /// <summary>
            /// Subscribers run while the worker is still Busy and CurrentItem is still set. Only
            /// afterwards is the item cleared and the status set to Idle, so the collector records
            /// the result before it can dispatch another item to this worker.
            /// </summary>
            protected void OnWorkFinished(ContentCollectorItem item, MtsOperationResult result)
            {
                if (WorkFinished != null)
                {
                    WorkFinished(this, item, result);
                }
                CurrentItem = null;
                Status = WorkerStatus.Idle;
            }
            #endregion
            #region StatusMessage

            public event EventHandler StatusMessage;
            protected void OnStatusMessage(StatusMessageArgs arg)
            {
                if (StatusMessage != null)
                {
                    StatusMessage(this, arg);
                }
            }
            #endregion
            #endregion
            #region Methods
            #region Working thread
            /// <summary>
            /// Loop of the worker thread: each wake of m_WorkEvent runs DoContentWork for the item
            /// that DoWork placed in CurrentItem. A wake caused by Dispose finds m_StopRequested
            /// set and exits without doing work. Any exception leaving DoContentWork ends the loop
            /// silently; the thread then closes the event and reports Idle.
            /// </summary>
            protected virtual void WorkerThreadMethod()
            {
                try
                {
                    do
                    {
                        m_WorkEvent.WaitOne();
                        // Checked before the work, so the wake-up sent by Dispose ends the thread
                        // instead of starting another job.
                        if (m_StopRequested)
                        {
                            break;
                        }
                        this.DoContentWork();
                    }
                    while (m_StopRequested == false);
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Closes the wake event on every exit path, whether the loop ended through
                    // Stop, Dispose or an exception.
                    DisposeResources();
                }
                Status = WorkerStatus.Idle;
            }
            #endregion
            /// <summary>
            /// Accepts an item only when the worker is Idle and holds no item; otherwise the call
            /// returns without effect. The check and the assignment run under the worker's lock,
            /// and the signal is sent afterwards. Start must have run first, because m_WorkEvent is
            /// created there.
            /// </summary>
            public virtual void DoWork(ContentCollectorItem item)
            {
                lock (this)
                {
                    if (this.Status != WorkerStatus.Idle)
                    {
                        return;
                    }
                    if (m_CurrentItem != null)
                    {
                        return;
                    }
                    m_CurrentItem = item;
                }
                m_WorkEvent.Set();
            }
            /// <summary>
            /// Each worker overrides this with its actual job. The job must end with
            /// OnWorkFinished, which clears CurrentItem so the worker can accept another item.
            /// </summary>
            protected virtual void DoContentWork()
            {
            }
            /// <summary>
            /// Creates the wake event before starting the thread, so the thread's first WaitOne has
            /// an event to wait on. A second call does nothing while the thread field is set.
            /// </summary>
            public void Start()
            {
                if (m_WorkerThread != null)
                {
                    return;
                }
                this.m_WorkEvent = new AutoResetEvent(false);
                this.m_WorkerThread = new Thread(new ThreadStart(this.WorkerThreadMethod));
                this.m_WorkerThread.Name = "ContentWorkerThread";
                this.m_WorkerThread.IsBackground = true;
                this.m_WorkerThread.Start();

            }
            /// <summary>
            /// Only raises the flag. The worker thread sees it on its next wake-up, which Dispose
            /// forces by setting the event.
            /// </summary>
            protected void Stop()
            {
                this.m_StopRequested = true;
            }
            /// <summary>
            /// Builds FinalFilePath by joining DestFolder with DestFileName. With
            /// OverwriteExistingFiles off, the joined path is replaced by what
            /// MtsFileHelper.GenerateFileName returns, and DestFileName is taken back from the
            /// final path so the two stay in step. Example: folder Out and name clip.mxf give
            /// Out\clip.mxf when overwriting is allowed.
            /// </summary>
            protected void PrepareDestFileName()
            {
                string tempName = CurrentItem.DestFileName;
                string fullName = Path.Combine(CurrentItem.DestFolder, tempName);
                if (!this.ContentCollector.Settings.OverwriteExistingFiles)
                {
                    fullName = MtsFileHelper.GenerateFileName(fullName);
                }
                CurrentItem.DestFileName = Path.GetFileName(fullName);
                CurrentItem.FinalFilePath = fullName;
            }
            /// <summary>
            /// Also stores the match in TargetCheckRecord; with no match that field is cleared,
            /// so no record of a previous item is kept.
            /// </summary>
            protected TargetFileSearchRecord FindTargetCheckRecord()
            {
                // Linear search by asset ObjectID, where the first match wins.
                // TargetFileSearchResults must have been set on the collector, because its Count
                // is read without a null check.
                for (int i = 0; i < this.ContentCollector.TargetFileSearchResults.Count; i++)
                {
                    if (this.ContentCollector.TargetFileSearchResults[i].AssetID == CurrentItem.Asset.ObjectID)
                    {
                        return m_TargetCheckRecord = this.ContentCollector.TargetFileSearchResults[i];
                    }
                }
                return m_TargetCheckRecord = null;
            }
            /// <summary>
            /// Returns the first attachment whose AssetID equals the current asset's ObjectID, or
            /// null. The collector's attachment list must be set. The match is also kept for
            /// AttachmentItem.
            /// </summary>
            protected AttachmentFileItem FindAttachmentItem()
            {
                AttachmentFileItem attachment = this.ContentCollector.AttachmentItems.FirstOrDefault(x => x.AssetID == CurrentItem.Asset.ObjectID);
                this.m_AttachmentItem = attachment;
                return attachment;
            }
		    /// <summary>
		    /// The base cancel only sets the flag; derived workers also stop the thread and abort
		    /// their running operation. A worker that isn't Busy ignores the call.
		    /// </summary>
		    public virtual void Cancel()
            {
                if (this.Status != WorkerStatus.Busy)
                {
                    return;
                }
                m_Cancelled = true;                
            }
            /// <summary>
            /// Stops the thread loop and wakes the thread so it can exit. A Busy worker is also
            /// cancelled, so its job in progress ends early. The null check covers a worker whose
            /// Start never ran.
            /// </summary>
            public void Dispose()
            {
                this.Stop();
                if (m_WorkEvent != null)
                {
                    this.m_WorkEvent.Set();
                }
                if (this.Status == WorkerStatus.Busy)
                {
                    this.Cancel();
                }
            }
            /// <summary>
            /// Closes the wake event under the worker's lock, the same lock DoWork takes, and
            /// swallows any error raised while closing.
            /// </summary>
            protected void DisposeResources()
            {
                lock (this)
                {
                    try
                    {
                        if (this.m_WorkEvent != null)
                        {
                            this.m_WorkEvent.Close();
                        }
                        this.m_WorkEvent = null;
                    }
                    catch
                    {
                    }                    
                }
            }
            #endregion
        }

        #endregion

        #region ContentCopyManager
        protected class ContentCopyManager : WorkManagerBase
        {
            /// <summary>
            /// Copier of the attempt in progress. It is null between attempts, so Cancel reaches
            /// only a copy that is actually running.
            /// </summary>
            FileCopyClass m_FileCopier = null;
            #region Constructor
            public ContentCopyManager(MtsContentCollector contCollector): base(contCollector)
            {
            }
            #endregion
            #region Methods
            /// <summary>
            /// Copy job: looks up the target record and attachment for the item, copies the file,
            /// and then picks the result, with Cancelled taking precedence over Failed. On success
            /// it builds the asset that represents the copied file and stores it in NewAsset before
            /// reporting. Exceptions raised outside copyFile are not caught here; they end the
            /// worker thread through WorkerThreadMethod's catch.
            /// </summary>
            protected override void DoContentWork()
            {
                this.OnWorkStarted(CurrentItem);
                FindTargetCheckRecord();
                this.FindAttachmentItem();
                bool succeeded = this.copyFile();
                MtsOperationResult result = MtsOperationResult.Succeded;
                if (this.m_Cancelled)
                {
                    result = MtsOperationResult.Cancelled;
                }
                else if (!succeeded)
                {
                    result = MtsOperationResult.Failed;
                }
                if (result == MtsOperationResult.Succeded)
                {
                    CasObject createdAsset = null;
                    // An attachment that already carries a prepared asset is reused and only gains
                    // the copied file's disk path. Otherwise a new asset is built from the copied
                    // file and analysed; the cast requires its Tag to hold a FileInfo.
                    if (AttachmentItem != null && AttachmentItem.NewAsset != null)
                    {
                        createdAsset = AttachmentItem.NewAsset;
                        createdAsset.Metadata.AddItem(CmsMetadataItemType.DiskPath, CurrentItem.FinalFilePath);
                    }
                    else
                    {
                        createdAsset = new CasObject(CurrentItem.FinalFilePath, false, CurrentItem.Asset.OwnerProject);
                        createdAsset.Analyze((FileInfo)createdAsset.Tag, false);                        
                    }
                    // The new asset takes over the source asset's project, ObjectID, GUID, name
                    // and custom metadata, so it stands in for the original in the collected
                    // result.
                    createdAsset.OwnerProject = CurrentItem.Asset.OwnerProject;
                    createdAsset.ObjectID = CurrentItem.Asset.ObjectID;
                    createdAsset.GUID = CurrentItem.Asset.GUID;
                    createdAsset.ObjectName = CurrentItem.Asset.ObjectName;
                    CasObject.TransferCustomMetadata(CurrentItem.Asset, createdAsset);
                    CurrentItem.NewAsset = createdAsset;
                }
                this.OnWorkFinished(CurrentItem, result);
            }
            /// <summary>
            /// Besides setting the flag, stops the worker thread after this job and cancels the
            /// running copy if one is active. The progress handler also calls this once m_Cancelled
            /// is set.
            /// </summary>
            public override void Cancel()
            {
                if (this.Status != WorkerStatus.Busy)
                {
                    return;
                }
                this.m_Cancelled = true;
                this.Stop();
                if (m_FileCopier != null)
                {
                    m_FileCopier.Cancel();
                }
            }
            #region Helpers

            /// <summary>
            /// Copies the item's file and returns true on success. Order of steps: reuse an
            /// existing target file, authenticate, settle the destination name, pick the source,
            /// make up to five automatic attempts, then enter a retry loop driven by the user. Any
            /// exception ends as false.
            /// </summary>
            private bool copyFile()
            {
                bool ret = false;
                try
                {
                    // If the target search already found the file, no copy is needed: the found
                    // path becomes the final path and progress jumps to 100.
                    string fileAlreadyExists = this.TargetCheckRecord != null ? this.TargetCheckRecord.FoundFilePath : null;
                    if (!string.IsNullOrEmpty(fileAlreadyExists))
                    {
                        CurrentItem.FinalFilePath = fileAlreadyExists;
                        this.OnWorkProgress(CurrentItem, 100);
                        return true;
                    }

                    CasObject asset = CurrentItem.Asset;
                    CasAuthenticateParam param;
                    // Archive projects need both Archive and Retrieve permission; other projects
                    // need only Archive. If Authenticate returns less than 1, the copy ends as
                    // failed.
                    if (asset.OwnerProject.ProjectType == CasProjectType.ARCHIVE)
                    {
                        param = new CasAuthenticateParam(asset, CasPermissionType.Archive, true, false, true);
                        if (asset.OwnerProject.Authenticate(param) < 1)
                        {
                            return false;
                        }
                        // The same parameter object is reused; only the permission being checked
                        // changes.
                        param.permissionType = CasPermissionType.Retrieve;
                        if (asset.OwnerProject.Authenticate(param) < 1)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        param = new CasAuthenticateParam(asset, CasPermissionType.Archive, true, false, true);
                        if (asset.OwnerProject.Authenticate(param) < 1)
                        {
                            return false;
                        }
                    }

                    // A suggested path from the target search supplies only the file name.
                    // PrepareDestFileName then joins that name with DestFolder.
                    if (TargetCheckRecord != null && !string.IsNullOrEmpty(TargetCheckRecord.SuggestedFilePath))
                    {
                        this.CurrentItem.DestFileName = Path.GetFileName(TargetCheckRecord.SuggestedFilePath);
                    }
                    this.PrepareDestFileName();
                    // Case-sensitive comparison. When the path actually used differs from the
                    // suggestion, for example because another name was generated, the record
                    // stores the real path in CopiedFilePath.
                    if (TargetCheckRecord != null && string.Compare(TargetCheckRecord.SuggestedFilePath, CurrentItem.FinalFilePath, false) != 0)
                    {
                        TargetCheckRecord.CopiedFilePath = CurrentItem.FinalFilePath;
                    }

                    // An attachment supplies its own file as the source, replacing the asset path
                    // that was set when the item was created.
                    if (AttachmentItem != null)
                    {
                        CurrentItem.SourceFilePath = this.AttachmentItem.FilePath;
                    }


                    // At most five automatic attempts. After each failure a status message is
                    // raised and the thread waits 3 seconds; a cancel seen after an attempt ends
                    // the copy at once. Example: five failures take five attempts and 15 seconds
                    // of waiting before the user is asked.
                    int attempts = 0;
                    do
                    {
                        attempts++;
                        string derivedFinalPath = null;
                        // The copier reports where it placed the file; on success that reported
                        // path replaces FinalFilePath.
                        ret = tryToCopy(CurrentItem.SourceFilePath, CurrentItem.FinalFilePath, out derivedFinalPath);
                        if (ret)
                        {
                            CurrentItem.FinalFilePath = derivedFinalPath;
                        }
                        if (!ret && attempts <= 5)
                        {
                            OnStatusMessage(new StatusMessageArgs(string.Format(CasLang.GetStatement("FrmRealizePlaylistWizard", "CpyErr"), Path.GetFileName(CurrentItem.SourceFilePath)), InfoType.Error));
                            Thread.Sleep(3000);
                        }
                        if (this.m_Cancelled)
                        {
                            return false;
                        }
                    }
                    while (!ret && attempts < 5);
                    // Once the automatic attempts fail, the user decides. Ignore returns true with
                    // a warning, so the item continues as copied. Abort fails the item. Retry
                    // waits 2 seconds and tries again, repeating until a copy works or a cancel is
                    // flagged.
                    if (!ret)
                    {
                        do
                        {
                            DialogResult tryResult = ServiceLocator.GetService<IUserInterfaceService>().MessageBox.Show(string.Format(CasLang.GetStatement("FrmRealizePlaylistWizard", "QuRetryCpy"), Path.GetFileName(CurrentItem.SourceFilePath)), MessageBoxButtons.AbortRetryIgnore);
                            if (tryResult == DialogResult.Ignore)
                            {
                                OnStatusMessage(new StatusMessageArgs(string.Format(CasLang.GetStatement("FrmRealizePlaylistWizard", "CpyErrIgnored"), Path.GetFileName(CurrentItem.SourceFilePath)), InfoType.Warning));
                                return true;
                            }
                            else if (tryResult == DialogResult.Abort)
                            {
                                return false;
                            }
                            else if(m_Cancelled)
                            {
                                return false;
                            }
                            Thread.Sleep(2000);
                            string derivedFinalPath = null;
                            ret = tryToCopy(CurrentItem.SourceFilePath, CurrentItem.FinalFilePath, out derivedFinalPath);
                            if (ret)
                            {
                                CurrentItem.FinalFilePath = derivedFinalPath;
                            }
                        }
                        while (!ret && !m_Cancelled);
                    }
                }
                catch (Exception)
                {
                    ret = false;
                }
                
                return ret;
            }
            /// <summary>
            /// Makes one copy attempt from source to dest. An existing file at dest is deleted
            /// first, ignoring any failure. The copier is kept in m_FileCopier only for the
            /// duration of the attempt, so Cancel can stop it. finalPath receives the copier's
            /// reported path. On an exception, a status message and an application exception report
            /// are raised, and false is returned.
            /// </summary>
            private bool tryToCopy(string source, string dest, out string finalPath )
            {
                bool res = false;
                finalPath = null;
                try
                {
                    if(File.Exists(dest))
                    {
                        try
                        {
                            MtsFileHelper.DeleteFile(dest);
                        }
                        catch { }
                    }
                    m_FileCopier = new FileCopyClass();                   
                    CopyParam cp = new CopyParam();
                    cp.SourcePath = source;
                    cp.DestinationPath = dest;
                    cp.ConsiderSeparateFile = true;
                    m_FileCopier.OnProgress += new FileCopyClassEventHander(FileCopier_OnProgress);
                    res = m_FileCopier.Copy(cp);
                    finalPath = cp.FinalPathAfterCopy;
                }
                catch (Exception ex)
                {
                    OnStatusMessage(new StatusMessageArgs(string.Format(CasLang.GetStatement("FrmRealizePlaylistWizard", "ExcMsg"), ex.Message), InfoType.Error));
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(ex));
                    res = false;
                }
                finally
                {
                    if (m_FileCopier != null)
                    {
                        // Detaching with a new delegate instance works because delegates compare
                        // equal by target and method.
                        m_FileCopier.OnProgress -= new FileCopyClassEventHander(FileCopier_OnProgress);
                        m_FileCopier.Dispose();
                        m_FileCopier = null;
                    }
                }
                return res;
            }
            /// <summary>
            /// Converts transferred size to a whole percent; for example, 250 of 1000 gives 25.
            /// While a cancel is flagged, each progress tick repeats Cancel so the running copier
            /// is told to stop.
            /// </summary>
            private void FileCopier_OnProgress(object sender, CasProgress progress)
            {
                int percent = (int)(progress.TransferredSize * 100 / progress.TotalSize);
                if (m_Cancelled)
                {
                    this.Cancel();
                }
                OnWorkProgress(CurrentItem, percent);
            }
            #endregion
            #endregion
        }
        #endregion

        #region ContentTranscodeManager
        protected class ContentTranscodeManager : WorkManagerBase
        {
            /// <summary>
            /// Released by the job result handler. The transcode methods block on it after sending
            /// a package.
            /// </summary>
            AutoResetEvent m_ExternalWorkEnd = new AutoResetEvent(false);
            MPSPackage m_MPSPack;
            /// <summary>
            /// Server the current job was sent to. Together with m_SentPackageID, Cancel needs it
            /// to cancel the remote job.
            /// </summary>
            string m_MPSName;
            /// <summary>
            /// ID of the package in flight. Listener callbacks ignore packages whose
            /// RelatedPackageID differs. It is cleared after each item.
            /// </summary>
            string m_SentPackageID;
            /// <summary>
            /// Outcome written by the job result handler and read after the wait. It is reset at
            /// the start of each item.
            /// </summary>
            bool m_Succeded;
            #region Constructor
            public ContentTranscodeManager(MtsContentCollector contCollector): base(contCollector)
            {
            }
            #endregion
            #region Methods
            /// <summary>
            /// Transcode job: takes the file name from the target search suggestion, then runs the
            /// archive or library path depending on the owning project, and waits for the media
            /// processing server's result. The result comes from m_Succeded, which the listener
            /// sets, not from the helper's return value. On success, the asset for the transcoded
            /// file is built and stored in NewAsset. Every path, including exceptions and thread
            /// aborts, reports a result; finally detaches the listener and clears the package ID.
            /// </summary>
            protected override void DoContentWork()
            {
                try
                {
                    this.m_Succeded = false;
                    this.OnWorkStarted(CurrentItem);
                    FindTargetCheckRecord();
                    if (TargetCheckRecord != null && !string.IsNullOrEmpty(TargetCheckRecord.SuggestedFilePath))
                    {
                        this.CurrentItem.DestFileName = Path.GetFileName(TargetCheckRecord.SuggestedFilePath);
                    }
                    if (this.CurrentItem.Asset.OwnerProject.ProjectType == CasProjectType.ARCHIVE)
                    {
                        this.transcodeArchiveAsset();
                    }
                    else
                    {
                        this.transcodeLibraryAsset();
                    }                    
                    MtsOperationResult result = MtsOperationResult.Succeded;

                    if (this.m_Cancelled)
                    {
                        result = MtsOperationResult.Cancelled;
                    }
                    else if (!this.m_Succeded)
                    {
                        result = MtsOperationResult.Failed;
                    }

                    if (result == MtsOperationResult.Succeded)
                    {
                        // As in the copy worker, a final path that differs from the suggestion is
                        // written back to the target record.
                        if (TargetCheckRecord != null && string.Compare(TargetCheckRecord.SuggestedFilePath, CurrentItem.FinalFilePath, false) != 0)
                        {
                            TargetCheckRecord.CopiedFilePath = CurrentItem.FinalFilePath;
                        }
                        // The new asset takes the source asset's project, ObjectID, name and
                        // custom metadata.
                        CasObject createdAsset = new CasObject(CurrentItem.FinalFilePath, true, CurrentItem.Asset.OwnerProject);
                        createdAsset.OwnerProject = CurrentItem.Asset.OwnerProject;
                        createdAsset.ObjectID = CurrentItem.Asset.ObjectID;
                        createdAsset.ObjectName = CurrentItem.Asset.ObjectName;
                        CasObject.TransferCustomMetadata(CurrentItem.Asset, createdAsset);
                        CurrentItem.NewAsset = createdAsset;
                    }
                    this.OnWorkFinished(CurrentItem, result);
                }
                catch (ThreadAbortException)
                {
                    this.OnWorkFinished(CurrentItem, MtsOperationResult.Failed);
                }
                catch (Exception e)
                {
                    this.OnStatusMessage(new StatusMessageArgs(string.Format(CasLang.GetStatement("FrmRealizePlaylistWizard", "ExcMsg"), e.Message), InfoType.Error));
                    this.OnWorkFinished(CurrentItem, MtsOperationResult.Failed);
                }
                finally
                {
                    m_SentPackageID = null;
                    this.registerToListener(false);
                }
            }
            protected void DisposeResources()
            {
                // Closes the base wake event first, then the event used to wait for the server's
                // result.
                base.DisposeResources();
                if (this.m_ExternalWorkEnd != null)
                {
                    this.m_ExternalWorkEnd.Close();
                    this.m_ExternalWorkEnd = null;
                }
            }
            /// <summary>
            /// Sets the cancel flag, stops the thread after this item and, once a package has been
            /// sent, asks the server to cancel the job. The wait in the transcode methods is not
            /// released here; it ends when the server's result package arrives.
            /// </summary>
            public override void Cancel()
            {
                if (this.Status != WorkerStatus.Busy)
                {
                    return;
                }
                this.m_Cancelled = true;
                this.Stop();
                if (string.IsNullOrEmpty(m_MPSName) || string.IsNullOrEmpty(m_SentPackageID))
                {
                    return;
                }
                MPSHelper.CancelJob(m_MPSName, m_SentPackageID);
            }

            #region Helpers
            /// <summary>
            /// Library path: computes the output name and builds the settings and the package. It
            /// records the package ID and attaches the listener before sending, so a result that
            /// arrives right after the send can already be matched. Returns false when no package
            /// ID is produced or the send fails. Otherwise it blocks until the result handler
            /// signals, unless a cancel is already flagged.
            /// </summary>
            private bool transcodeLibraryAsset()
            {
                this.PrepareDestFileName();
                // createTranscodeSettings returns null when no server is chosen. The next line
                // then throws, and DoContentWork's catch reports the item as Failed.
                MtsTranscodeSettings transcodeSettings = this.createTranscodeSettings();
                this.m_MPSName = transcodeSettings.MPSName;
                this.m_MPSPack = TranscodeHelper.CreateMPSPackage(this.CurrentItem.Asset, this.CurrentItem.Asset.ParentObject, transcodeSettings);
                if (this.m_MPSPack.PackageID == null)
                {
                    m_SentPackageID = null;
                    return false;
                }
                
                this.m_SentPackageID = this.m_MPSPack.PackageID;
                // Reset before registering, so a signal left over from an earlier item can't end
                // this wait early.
                this.m_ExternalWorkEnd.Reset();
                this.registerToListener(true);
                if (!TranscodeHelper.SendToMPS(m_MPSPack, transcodeSettings))
                {
                    return false;
                }
                if (this.m_MPSPack.PackageID == null)
                {
                    return false;
                }
                if (!m_Cancelled)
                {
                    this.m_ExternalWorkEnd.WaitOne();
                }
                return this.m_Succeded;

            }
            /// <summary>
            /// Archive path: works like the library path, but first builds a retrieve job and links
            /// it with the package in both directions, so the server both retrieves and transcodes.
            /// The UNC source path parameter is also copied to the plain SourceFilePath key.
            /// </summary>
            private bool transcodeArchiveAsset()
            {
                this.PrepareDestFileName();
                CasArchiveJob archiveJob = this.createArchiveJob();
                MtsTranscodeSettings transcodeSettings = this.createTranscodeSettings();
                this.m_MPSName = transcodeSettings.MPSName;
                this.m_MPSPack = TranscodeHelper.CreateMPSPackage(this.CurrentItem.Asset, this.CurrentItem.Asset.ParentObject, transcodeSettings);
                this.m_MPSPack.ArchiverID = archiveJob.JobID;
                this.m_MPSPack.ArchiveJob = archiveJob;
                archiveJob.MpsPackage = m_MPSPack;
                this.m_SentPackageID = this.m_MPSPack.PackageID;
                this.m_MPSPack.ParameterCollection.Add("SourceFilePath", this.m_MPSPack.ParameterCollection["SourceFilePathUnc"].ToString());
                this.m_ExternalWorkEnd.Reset();
                this.registerToListener(true);
                if (!TranscodeHelper.SendToMPS(m_MPSPack, transcodeSettings))
                {
                    return false;
                }
                if (this.m_MPSPack.PackageID == null)
                {
                    return false;
                }
                if (!m_Cancelled)
                {
                    this.m_ExternalWorkEnd.WaitOne();
                }
                return this.m_Succeded;
            }
            /// <summary>
            /// Describes retrieving the asset from its archive into the destination folder. Name is
            /// set twice, so the job carries the destination file name, which is assigned last. A
            /// remote connection is also stored as RemoteConnectionParam. Progress starts as
            /// Waiting, tagged with this machine's name.
            /// </summary>
            private CasArchiveJob createArchiveJob()
            {
                CasArchiveJob archiveJob = new CasArchiveJob();
                CasObject asset = CurrentItem.Asset;
                archiveJob.RetrieveFolder = CurrentItem.DestFolder;
                archiveJob.Name = asset.ObjectName;
                archiveJob.RefObjectID = asset.ObjectID;
                archiveJob.RefProjectGUID = asset.OwnerProject.GUID;
                archiveJob.ObjectType = CasObjectType.Asset;
                archiveJob.AssetType = asset.AssetType;
                archiveJob.ArchiveSourcePath = asset.Metadata.GetFullPath();
                archiveJob.LocalArchiveSourcePath = CurrentItem.SourceFilePath;
                archiveJob.Name = CurrentItem.DestFileName;
                archiveJob.ConnectionParam = this.CurrentItem.Asset.OwnerProject.ArchiveProject.GetConnectionParam(CurrentItem.Asset); 
                if (archiveJob.ConnectionParam != null && archiveJob.ConnectionParam.IsRemote)
                {
                    archiveJob.RemoteConnectionParam = archiveJob.ConnectionParam;
                }
                archiveJob.Task = CasArchiveCommand.Retrieve;
                archiveJob.ProgressArg.Message = new MtsInfoMessageArg(InfoMessage.Waiting);
                archiveJob.ProgressArg.ServerName = CasStatics.PC_FULLNAME;
                archiveJob.ProgressArg.Status = InfoMessage.Waiting;
                return archiveJob;                
            }            
            /// <summary>
            /// Transcode variant of the name builder: it changes the extension to that of the
            /// profile for the asset's type. Types other than video, audio or image get .mpg; for
            /// example, an asset of another type named x.dat becomes x.mpg. Unlike the base
            /// version, it passes the path through GenerateFileName whatever OverwriteExistingFiles
            /// says.
            /// </summary>
            protected void PrepareDestFileName()
            {
                string tempName = CurrentItem.DestFileName;
                string trExtension = ".mpg";
                if (CurrentItem.Asset.AssetType == CasObjectType.Video)
                {
                    trExtension = MtsMediaFileOperations.GetTranscodeExtension(ContentCollector.Settings.VideoProfile);
                }
                else if (CurrentItem.Asset.AssetType == CasObjectType.Audio)
                {
                    trExtension = MtsMediaFileOperations.GetTranscodeExtension(ContentCollector.Settings.AudioProfile);
                }
                else if (CurrentItem.Asset.AssetType == CasObjectType.Image)
                {
                    trExtension = MtsMediaFileOperations.GetTranscodeExtension(ContentCollector.Settings.ImageProfile);
                }
                tempName = Path.ChangeExtension(tempName, trExtension);
                string fullName = Path.Combine(CurrentItem.DestFolder, tempName);
                fullName = MtsFileHelper.GenerateFileName(fullName);
                CurrentItem.DestFileName = Path.GetFileName(fullName);
                CurrentItem.FinalFilePath = fullName;
            }
            /// <summary>
            /// Asks MPSHelper to pick a server for the owning project and returns null if none is
            /// given. The settings carry the collector's three profiles, the single asset type, and
            /// the target name and folder. AssetCreation is DoNothing; DoContentWork builds the
            /// asset itself once the result arrives.
            /// </summary>
            private MtsTranscodeSettings createTranscodeSettings()
            {
                string mpsName = MPSHelper.SelectMPSForTranscode(CurrentItem.Asset.OwnerProject, true);
                if (string.IsNullOrEmpty(mpsName))
                {
                    return null;
                }
                MtsTranscodeSettings ret = new MtsTranscodeSettings();
                ret.AudioProfile = ContentCollector.Settings.AudioProfile;
                ret.VideoProfile = ContentCollector.Settings.VideoProfile;
                ret.ImageProfile = ContentCollector.Settings.ImageProfile;
                ret.AssetCreation = AssetCreationMode.DoNothing;
                ret.MPSName = mpsName;
                ret.ExistingAssetTypes = new List<CasObjectType>(1);
                ret.ExistingAssetTypes.Add(CurrentItem.Asset.AssetType);
                ret.TargetFileName = CurrentItem.DestFileName;
                ret.TargetFolderUnc = CurrentItem.DestFolder;
                return ret;
            }
            #endregion
            #region Event Listener
            /// <summary>
            /// Attaches or detaches both handlers on the shared MPSListener from the collector
            /// settings. Removal with fresh delegate instances matches the attached handlers by
            /// target and method.
            /// </summary>
            private void registerToListener(bool register)
            {
                if (register)
                {
                    ContentCollector.Settings.MPSListener.JobResultPackage += new Elnenor.Servers.MPS.MPSListener.ListenerEventHandler(MPSListener_JobResultPackage);
                    ContentCollector.Settings.MPSListener.ProgressPackage += new Elnenor.Servers.MPS.MPSListener.ListenerEventHandler(MPSListener_ProgressPackage);
                }
                else 
                {
                    ContentCollector.Settings.MPSListener.JobResultPackage -= new Elnenor.Servers.MPS.MPSListener.ListenerEventHandler(MPSListener_JobResultPackage);
                    ContentCollector.Settings.MPSListener.ProgressPackage -= new Elnenor.Servers.MPS.MPSListener.ListenerEventHandler(MPSListener_ProgressPackage);	 
                }
          
            }
            /// <summary>
            /// Handles the server's final answer for the sent package. A missing result type counts
            /// as failure, and Successful counts as success; on success a FinalFilePath parameter
            /// overrides the computed output path. Any matching package releases the waiting
            /// transcode method.
            /// </summary>
            private void MPSListener_JobResultPackage(MPSListener sender, Elnenor.Servers.ElnenorConnection con, MPSPackage package)
            {
                if (package.RelatedPackageID != m_SentPackageID)
                {
                    return;
                }
                object o = package.ParameterCollection["CmdResultType"];
                if (o == null)
                {
                    m_Succeded = false;
                }
                else
                {
                    MPSCommandResult result = (MPSCommandResult)o;
                    m_Succeded = result == MPSCommandResult.Successful;
                    if (m_Succeded && package.ParameterCollection.ContainsKey("FinalFilePath"))
                    {
                        CurrentItem.FinalFilePath = package.ParameterCollection["FinalFilePath"].ToString();
                    }
                }
                this.m_ExternalWorkEnd.Set();
            }
            /// <summary>
            /// Relays the percent from matching progress packages and ignores packages without
            /// ProgressArgs. While a cancel is flagged, it is repeated here, so the server is asked
            /// again to cancel as long as progress keeps arriving.
            /// </summary>
            private void MPSListener_ProgressPackage(MPSListener sender, Elnenor.Servers.ElnenorConnection con, MPSPackage package)
            {
                if (package.RelatedPackageID != m_SentPackageID)
                {
                    return;
                }
                object o = package.ParameterCollection["ProgressArgs"];
                if (o == null)
                {
                    return;
                }
                MtsProgressArg arg = (MtsProgressArg)o;
                if (m_Cancelled)
                {
                    this.Cancel();
                }
                OnWorkProgress(CurrentItem, arg.Percent);
            }
            #endregion
            #endregion
        }
        #endregion

        #region NearlineContentManager
        protected class NearlineContentManager : WorkManagerBase
        {
            #region Data Members
            /// <summary>
            /// Released by the restore handler or by Cancel. loadAsset blocks on it while a restore
            /// runs.
            /// </summary>
            private AutoResetEvent m_ExternalWorkEnd = new AutoResetEvent(false);
            /// <summary>
            /// Set by loadAsset for assets that are already accessible, or by the restore handler.
            /// It is read after loadAsset returns.
            /// </summary>
            private bool m_Succeded;
            #endregion
            #region Constructor
            public NearlineContentManager(MtsContentCollector contCollector): base(contCollector)
            {
            }
            #endregion            
            #region Methods
            /// <summary>
            /// Brings a nearline asset online through the collector's tape library loader; this
            /// worker writes no file itself. The result follows m_Succeded, with Cancelled taking
            /// precedence. Any exception reports Failed, and the restore handler is always
            /// detached.
            /// </summary>
            protected override void DoContentWork()
            {
                m_Succeded = false;
                try
                {
                    this.OnWorkStarted(CurrentItem);
                    FindTargetCheckRecord();                   
                    this.loadAsset();                    
                    MtsOperationResult result = MtsOperationResult.Succeded;

                    if(this.m_Cancelled)
                    {
                        result = MtsOperationResult.Cancelled;
                    }
                    else if(!this.m_Succeded)
                    {
                        result = MtsOperationResult.Failed;
                    }
                    this.OnWorkFinished(CurrentItem, result);
                }
                catch (Exception)
                {
                    this.OnWorkFinished(CurrentItem, MtsOperationResult.Failed);
                }
                finally
                {
                    this.registerToRestorer(false);
                }
            }
		    /// <summary>
		    /// Runs under the same lock as loadAsset's setup. It sets the cancel flag, stops the
		    /// thread after this item and releases any restore wait, so DoContentWork reports
		    /// Cancelled.
		    /// </summary>
		    public override void Cancel()
            {
                lock (this)
                {
                    if (this.Status != WorkerStatus.Busy)
                    {
                        return;
                    }
                    this.m_Cancelled = true;
                    this.Stop();
                    this.m_ExternalWorkEnd.Set();
                }
            }
            protected void DisposeResources()
            {
                base.DisposeResources();
                if (this.m_ExternalWorkEnd != null)
                {
                    this.m_ExternalWorkEnd.Close();
                    this.m_ExternalWorkEnd = null;
                }
            }            
            #region Helpers
            /// <summary>
            /// The cancel check, event reset and registration run under the lock that Cancel also
            /// takes. A cancel therefore either comes first and skips the restore, or comes after
            /// the reset, so its signal isn't lost. The asset's access type is then refreshed.
            /// Nearline starts a restore and waits if the loader accepted it; Accessible succeeds
            /// at once; any other type fails. When the loader refuses, the method returns whatever
            /// m_Succeded already holds.
            /// </summary>
            bool loadAsset()
            {
                lock (this)
                {
                    if (m_Cancelled)
                    {
                        return false;
                    }
                    this.m_ExternalWorkEnd.Reset();
                    this.registerToRestorer(true);
                }
                CurrentItem.Asset.FileAccesType = CurrentItem.Asset.GetFileAccessType(MtsFileType.PrimarySource);
                if (CurrentItem.Asset.FileAccesType == MtsFileAccessType.Nearline)
                {
                    bool started = ContentCollector.TapeLibraryLoader.Add(CurrentItem.Asset, CurrentItem.Asset.OwnerProject, CurrentItem.Asset.OwnerProject.CurrentUser.UserID, MtsTapeRestorerArg.Source);
                    if (started && !m_Cancelled)
                    {
                        this.m_ExternalWorkEnd.WaitOne();
                    }
                    return this.m_Succeded;
                }
                else if (CurrentItem.Asset.FileAccesType == MtsFileAccessType.Accessible)
                {
                    this.m_Succeded = true;
                    return true;
                }
                else
                {
                    return false;
                }

            }
            #region Event Listener
            private void registerToRestorer(bool register)
            {
                if (register)
                {
                    this.ContentCollector.TapeLibraryLoader.OnRestored += new CasObjectHandler(TapeLibraryLoader_OnRestored);                    
                }
                else
                {
                    this.ContentCollector.TapeLibraryLoader.OnRestored -= new CasObjectHandler(TapeLibraryLoader_OnRestored);
                }
            }
            /// <summary>
            /// Only a restore of the current asset, matched by ObjectID and project GUID, counts.
            /// It marks success and ends the wait.
            /// </summary>
            void TapeLibraryLoader_OnRestored(CasObject obj)
            {
                if (obj.ObjectID != CurrentItem.Asset.ObjectID || obj.OwnerProject.GUID != this.CurrentItem.Asset.OwnerProject.GUID)
                {
                    return;
                }
                m_Succeded = true;                
                this.m_ExternalWorkEnd.Set();
            }
            #endregion
            #endregion
            #endregion
        }
        #endregion        

        #endregion

        #region Delegates
        /// <summary>
        /// These three events run between the workers and the collector. The public delegates below
        /// add the work type for outside subscribers.
        /// </summary>
        protected delegate void ContentWorkStartHandler(object sender, ContentCollectorItem item);
        protected delegate void ContentWorkProgressHandler(object sender, ContentCollectorItem item, int percent);
        protected delegate void ContentWorkFinishHandler(object sender, ContentCollectorItem item, MtsOperationResult result);
        public delegate void WorkStartHandler(object sender, ContentCollectorItem item, WorkType wrkType);
        public delegate void WorkProgressHandler(object sender, ContentCollectorItem item, int percent);
        public delegate void WorkFinishHandler(object sender, ContentCollectorItem item, MtsOperationResult result);
        
        /// <summary>
        /// Raised once, when the collector thread ends, with the overall result.
        /// </summary>
        public delegate void ContentCollectionFinished(object sender, MtsOperationResult result);
        /// <summary>
        /// Carries the cartridge identity of the first offline item, so a listener can ask for that
        /// cartridge to be loaded.
        /// </summary>
        public delegate void NeedCartridgeHandler(object sender, string cartridgeID, string cartridgeName);
        #endregion

        #region Enums

        /// <summary>
        /// Tells which worker handled an item: Copy for the copy worker, Transcode for the
        /// transcode worker, GetOnline for the nearline worker.
        /// </summary>
        public enum WorkType
        {
            Copy,
            Transcode,
            GetOnline
        }

        #endregion

        /// <summary>
        /// One instance of each worker per Start call. They are disposed and set to null when the
        /// collector thread ends.
        /// </summary>
        private ContentCopyManager m_CopyManager;
        private ContentTranscodeManager m_TranscodeManager;
        private NearlineContentManager m_NearlineContentManager;
        /// <summary>
        /// Input lists as given to the Set methods, after duplicate removal. distributeAssets turns
        /// them into the runtime queues.
        /// </summary>
        private List<CasObject> m_tempAccessibleList;
        private List<ContentCollectorItem> m_tempNearlineList;
        private List<ContentCollectorItem> m_tempOfflineList;
        private List<ContentCollectorItem> m_tempTranscodeList;

        /// <summary>
        /// Runtime queues shared by the collector thread and the workers' finish handlers. Copy and
        /// transcode items leave their queue when dispatched; nearline and offline items stay until
        /// they are moved.
        /// </summary>
        private MtsThreadSafeList<ContentCollectorItem> m_CopyList;
        private MtsThreadSafeList<ContentCollectorItem> m_NearlineList;
        private MtsThreadSafeList<ContentCollectorItem> m_OfflineList;
        private MtsThreadSafeList<ContentCollectorItem> m_TranscodeList;
        /// <summary>
        /// Set from outside and read by the workers, so SetTargetFileSearchResults must be called
        /// before Start.
        /// </summary>
        private List<TargetFileSearchRecord> m_TargetFileSearchResults;
        private List<AttachmentFileItem> m_AttachmentItems;

        /// <summary>
        /// The finished list holds copied or transcoded items plus those passed in through
        /// SetReadyList. The failed list holds failed and cancelled items.
        /// </summary>
        private MtsThreadSafeList<ContentCollectorItem> m_FinishedList;
        private MtsThreadSafeList<ContentCollectorItem> m_FailedList;
        
        private readonly MtsRealizationWizardInfo.RealizationSettings m_Settings;
        
        private Thread m_CollectorThread;

        /// <summary>
        /// Set by Cancel and read by the collector thread between dispatches and while it waits for
        /// a cartridge.
        /// </summary>
        private bool m_CancelRequested = false;
        private MtsOperationResult m_OverallResult;

        #region Constructor
        /// <summary>
        /// Only stores the settings. The lists come through the Set methods, and work begins with
        /// Start.
        /// </summary>
        public MtsContentCollector(MtsRealizationWizardInfo.RealizationSettings sett)
        {
            this.m_Settings = sett;
        }
        #endregion

        /// <summary>
        /// The nearline worker uses it to start restores and to listen for their completion, so it
        /// must be set before nearline items are processed.
        /// </summary>
        public MtsTapeLibraryLoader TapeLibraryLoader
        {
            get;
            set;
        }

        public MtsRealizationWizardInfo.RealizationSettings Settings
        {
            get { return this.m_Settings; }
        }
        /// <summary>
        /// Counts Failed results. The collector thread resets it when it starts and stops
        /// dispatching as soon as it is above zero, so the first failure ends the whole collection.
        /// </summary>
        public int ErrorCount
        {
            get;
            private set;
        }
        public MtsThreadSafeList<ContentCollectorItem> FinishedList
        {
            get { return m_FinishedList; }
        }
        public MtsThreadSafeList<ContentCollectorItem> FailedList
        {
            get { return this.m_FailedList; }
        }
        public List<TargetFileSearchRecord> TargetFileSearchResults
        {
            get
            {
                return this.m_TargetFileSearchResults;
            }
        }
        public List<AttachmentFileItem> AttachmentItems
        {
            get
            {
                return m_AttachmentItems;
            }
        }
        /// <summary>
        /// Set just before Finished is raised.
        /// </summary>
        public MtsOperationResult OverallResult
        {
            get
            {
                return m_OverallResult;
            }
            private set
            {
                m_OverallResult = value;
            }
        }
    

        public bool DiscardFileCopyErrors
        {
            get;
            set;
        }
        #region Events
        #region WorkStarted
        public event WorkStartHandler WorkStarted;
        protected void OnWorkStarted(ContentCollectorItem item, WorkType wrkType)
        {
            if (WorkStarted != null)
            {
                WorkStarted(this, item, wrkType);
            }
        }
        #endregion

        #region WorkProgress
        public event WorkProgressHandler WorkProgress;
        protected void OnWorkProgress(ContentCollectorItem item, int percent)
        {
            if (WorkProgress != null)
            {
                WorkProgress(this, item, percent);
            }
        }
        #endregion


        #region WorkFinished
        public event WorkFinishHandler WorkFinished;
        /// <summary>
        /// Relays a worker's result, then files items that didn't succeed. Cancelled items go only
        /// to the failed list; Failed items also raise ErrorCount, which ends the dispatch loop on
        /// its next pass. The per-worker handlers file successful items before calling this.
        /// </summary>
        protected void OnWorkFinished(WorkManagerBase workManager, ContentCollectorItem item, MtsOperationResult result)
        {
            if (WorkFinished != null)
            {
                WorkFinished(this, item, result);
            }
            if (result == MtsOperationResult.Cancelled)
            {
                this.m_FailedList.Add(item);
            }
            else if (result == MtsOperationResult.Failed)
            {
                this.m_FailedList.Add(item);
                this.ErrorCount++;
            }
        }
        #endregion
        #region StatusMessage

        public event EventHandler StatusMessage;
        protected void OnStatusMessage(StatusMessageArgs arg)
        {
            if (StatusMessage != null)
            {
                StatusMessage(this, arg);
            }
        }
        #endregion
        #region Finished
        public event ContentCollectionFinished Finished;
        /// <summary>
        /// Stores the result before raising Finished, so handlers can also read OverallResult.
        /// </summary>
        protected void OnContentCollectionFinished(MtsOperationResult result)
        {
            this.OverallResult = result;
            if (Finished != null)
            {
                Finished(this, result);
            }
        }
        #endregion
        #region NeedCartridge

        public event NeedCartridgeHandler NeedCartridge;
        /// <summary>
        /// Raised by requestCartridgeForItem on the collector thread, once for each round of
        /// waiting for a cartridge.
        /// </summary>
        protected void OnNeedCartridge(ContentCollectorItem item)
        {
            if (NeedCartridge != null)
            {
                NeedCartridge(this, item.CartridgeID, item.CartridgeName);
            }
        }
        #endregion
        #endregion

        #region Methods

        #region Prepare to Work
        /// <summary>
        /// Each list setter removes duplicate assets by ObjectID in place and keeps that list. All
        /// four setters must be called before Start, because distributeAssets and Dispose read the
        /// lists without null checks.
        /// </summary>
        public void SetAccessibleList(List<CasObject> lst)
        {
            this.m_tempAccessibleList = removeDuplicateAssets(lst);
        }

        public void SetNearlineList(List<ContentCollectorItem> lst)
        {
            this.m_tempNearlineList = removeDuplicateAssets(lst);
        }

        public void SetOfflineList(List<ContentCollectorItem> lst)
        {
            this.m_tempOfflineList = removeDuplicateAssets(lst);
        }

        public void SetTranscodeList(List<ContentCollectorItem> lst)
        {
            this.m_tempTranscodeList = removeDuplicateAssets(lst);
        }
        /// <summary>
        /// Items that are already in place become the start of the finished list. Start keeps this
        /// list instead of creating an empty one.
        /// </summary>
        public void SetReadyList(List<ContentCollectorItem> lst) 
        {
            
            m_FinishedList = new MtsThreadSafeList<ContentCollectorItem>(removeDuplicateAssets(lst));
        }
        /// <summary>
        /// Both lists are kept as given, without copying or removing duplicates.
        /// </summary>
        public void SetTargetFileSearchResults(List<TargetFileSearchRecord> results)
        {
            this.m_TargetFileSearchResults = results;
        }
        public void SetAttachmentList(List<AttachmentFileItem> lst)
        {
            this.m_AttachmentItems = lst;
        }
        #endregion
        #endregion
        #region Start Work
        /// <summary>
        /// Creates fresh queues and a fresh failed list, and keeps a finished list set through
        /// SetReadyList. It then builds the three workers, wires their events, and starts the
        /// collector thread, which does the rest. No progress handler is attached to the nearline
        /// worker, which raises no progress anyway.
        /// </summary>
        public void Start()
        {
            this.m_CopyList = new MtsThreadSafeList<ContentCollectorItem>();
            this.m_NearlineList = new MtsThreadSafeList<ContentCollectorItem>();
            this.m_OfflineList = new MtsThreadSafeList<ContentCollectorItem>();
            this.m_TranscodeList = new MtsThreadSafeList<ContentCollectorItem>();
            if (m_FinishedList == null)
            {
                m_FinishedList = new MtsThreadSafeList<ContentCollectorItem>();
            }
            m_FailedList = new MtsThreadSafeList<ContentCollectorItem>();

            m_CopyManager = new ContentCopyManager(this);
            m_CopyManager.WorkStarted += new ContentWorkStartHandler(CopyManager_WorkStarted);
            m_CopyManager.WorkProgress += new ContentWorkProgressHandler(CopyManager_WorkProgress);
            m_CopyManager.WorkFinished += new ContentWorkFinishHandler(CopyManager_WorkFinished);
            m_CopyManager.StatusMessage += new EventHandler(m_CopyManager_StatusMessage);

            m_TranscodeManager = new ContentTranscodeManager(this);
            m_TranscodeManager.WorkStarted += new ContentWorkStartHandler(TranscodeManager_WorkStarted);
            m_TranscodeManager.WorkProgress += new ContentWorkProgressHandler(TranscodeManager_WorkProgress);
            m_TranscodeManager.WorkFinished += new ContentWorkFinishHandler(TranscodeManager_WorkFinished);
            m_TranscodeManager.StatusMessage += new EventHandler(m_TranscodeManager_StatusMessage);
            
            m_NearlineContentManager = new NearlineContentManager(this);
            m_NearlineContentManager.WorkStarted += new ContentWorkStartHandler(NearlineContentManager_WorkStarted);
            m_NearlineContentManager.WorkFinished += new ContentWorkFinishHandler(NearlineContentManager_WorkFinished);
            m_NearlineContentManager.StatusMessage += new EventHandler(m_NearlineContentManager_StatusMessage);

            m_CollectorThread = new Thread(new ThreadStart(this.collectorThreadMethod));
            m_CollectorThread.Name = "MtsContentCollectorThread";
            m_CollectorThread.IsBackground = true;
            m_CollectorThread.Start();
        }

        /// <summary>
        /// Sets the collector's flag and cancels each existing worker; a worker that isn't Busy
        /// ignores the call. The collector thread notices the flag within about 100 ms, or between
        /// waits while asking for a cartridge, and then reports Cancelled.
        /// </summary>
        public void Cancel()
        {
            this.m_CancelRequested = true;
            if (this.m_CopyManager != null)
            {
                this.m_CopyManager.Cancel();
            }
            if (this.m_TranscodeManager != null)
            {
                this.m_TranscodeManager.Cancel();
            }
            if (this.m_NearlineContentManager != null)
            {
                this.m_NearlineContentManager.Cancel();
            }
        }
        #endregion        
        
        #region IDisposable Members

        /// <summary>
        /// Empties and drops the input and runtime lists, clears the event subscribers, disposes
        /// the workers and aborts the collector thread. Start must have run, because the runtime
        /// lists are cleared without null checks. Errors from the event and thread cleanup are
        /// swallowed.
        /// </summary>
        public void Dispose()
        {
            this.m_tempAccessibleList.Clear();
            this.m_tempAccessibleList = null;
            this.m_tempNearlineList.Clear();
            this.m_tempNearlineList = null;
            this.m_tempOfflineList.Clear();
            this.m_tempOfflineList = null;
            this.m_tempTranscodeList.Clear();
            this.m_tempTranscodeList = null;
            this.m_CopyList.Clear();
            this.m_CopyList = null;
            this.m_NearlineList.Clear();
            this.m_NearlineList = null;
            this.m_OfflineList.Clear();
            this.m_OfflineList = null;
            this.m_TranscodeList.Clear();
            this.m_TranscodeList = null;
            this.m_FinishedList = null; //not clearing this list as it has to be carried forward
            this.m_FailedList = null;
            try
            {
                this.Finished = null;
                this.WorkFinished = null;
                this.WorkProgress = null;
                this.WorkStarted = null;
                this.disposeWorkManagers();
                if (this.m_CollectorThread != null)
                {
                    try
                    {
                        this.m_CollectorThread.Abort();
                    }
                    catch
                    {
                    }
                    this.m_CollectorThread = null;
                }
            }
            catch
            {
            }
        }

        #endregion
        
        #region Helpers

        #region Collection Thread method
        /// <summary>
        /// Collector thread: distributes the input into queues, pauses for a second, resets
        /// ErrorCount and starts the workers. Then, every 100 ms, it hands out at most one item
        /// until a cancel, a failure or a pass with nothing left to dispatch. Workers are disposed
        /// on every exit, which cancels any still busy. The result is Cancelled if a cancel was
        /// requested, otherwise Failed if any item failed, otherwise Succeeded.
        /// </summary>
        private void collectorThreadMethod()
        {
            this.distributeAssets();
            Thread.Sleep(1000);
            this.ErrorCount = 0;
            // The workers start before the loop, because DoWork needs the wake event that each
            // worker's Start creates.
            this.m_CopyManager.Start();
            this.m_TranscodeManager.Start();
            this.m_NearlineContentManager.Start();
            try
            {
                 do{
                    Thread.Sleep(100);
                    if (this.m_CancelRequested || this.ErrorCount > 0)
                    {
                        break;
                    }
                    if (!startNextWork())
                    {
                        break;
                    }
                    // Checked again because startNextWork may have spent a long time waiting for a
                    // cartridge.
                    if (this.m_CancelRequested)
                    {
                        break;
                    }
                }while(true);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
               
                this.disposeWorkManagers();
            }
            if (this.m_CancelRequested)
            {
                this.OnContentCollectionFinished(MtsOperationResult.Cancelled);
            }
            else if (this.ErrorCount > 0)
            {
                this.OnContentCollectionFinished(MtsOperationResult.Failed);
            }
            else
            {
                this.OnContentCollectionFinished(MtsOperationResult.Succeded);
            }
        }        
        /// <summary>
        /// Disposing a Busy worker cancels its current job. Stopping the collector after a failure
        /// therefore also cancels work running in the other workers.
        /// </summary>
        private void disposeWorkManagers()
        {
            if (this.m_CopyManager != null)
            {
                this.m_CopyManager.Dispose();
                this.m_CopyManager = null;
            }
            if (this.m_TranscodeManager != null)
            {
                this.m_TranscodeManager.Dispose();
                this.m_TranscodeManager = null;
            }
            if (this.m_NearlineContentManager != null)
            {
                this.m_NearlineContentManager.Dispose();
                this.m_NearlineContentManager = null;
            }
        }        
        #endregion
        /// <summary>
        /// Hands at most one item to a worker per call, checking copy, transcode, nearline and
        /// offline work in that order. A Busy worker at any stage ends the pass with true, so the
        /// workers after it get nothing new on that pass. Transcode takes the first item that isn't
        /// waiting in the nearline or offline queue; a nearline item stays queued until it is
        /// restored. With only offline items left, the call blocks while a cartridge is requested.
        /// Returns false only when nothing is busy and nothing can be dispatched.
        /// </summary>
        private bool startNextWork()
        {
            if (this.m_CopyManager.Status == WorkerStatus.Busy)
            {
                return true;
            }
            { 
                if( m_CopyList.Count > 0 )
                {
                    ContentCollectorItem curItem = m_CopyList[0];
                    m_CopyList.Remove(curItem);
                    // The destination name is reset from the source path at dispatch, overriding
                    // any name set earlier.
                    curItem.DestFileName = Path.GetFileName(curItem.SourceFilePath);
                    this.m_CopyManager.DoWork(curItem);
                    return true;
                }
            }
            if( this.m_TranscodeManager.Status == WorkerStatus.Busy )
            {
                return true;
            }            
            { 
                if( m_TranscodeList.Count > 0 )
                {
                    ContentCollectorItem curItem = null;
                    for (int i = 0; i < m_TranscodeList.Count; i++)
                    {
                        curItem = m_TranscodeList[i];
                        bool isOnlineAsset = !isNearlineOrOffline(curItem.Asset);
                        if (isOnlineAsset)
                        {
                            m_TranscodeList.Remove(curItem);
                            curItem.DestFileName = Path.GetFileName(curItem.SourceFilePath);
                            this.m_TranscodeManager.DoWork(curItem);
                            return true;
                        }                        
                    }                    
                }
            }
            if(this.m_NearlineContentManager.Status == WorkerStatus.Busy)
            {
                return true;
            }
            {
                if (m_NearlineList.Count > 0)
                {
                    this.m_NearlineContentManager.DoWork(m_NearlineList[0]);
                    return true;
                }
            }
            if (m_OfflineList.Count > 0)
            {
                return requestCartridgeForItem(m_OfflineList[0]);

            }
            return false;
        }
        /// <summary>
        /// Requests an offline item's cartridge until its file is nearline or accessible. Each
        /// round raises NeedCartridge, waits 4 seconds, reinitialises the offline archiver, then
        /// polls up to three times, 2 seconds apart while still offline; three polls without
        /// success start another round. A cancel or an error returns false. Example: offline on the
        /// first poll and nearline on the second ends after one 2-second wait; the offline items
        /// are then moved and true is returned.
        /// </summary>
        private bool requestCartridgeForItem(ContentCollectorItem item)
        {
            int tryCounter;
            do
            {
                if(this.m_CancelRequested)
                {
                    return false;
                }
                if (this.ErrorCount > 0)
                {
                    return false;
                }
                this.OnNeedCartridge(item);
                if (this.m_CancelRequested)
                {
                    return false;
                }
                Thread.Sleep(4000);
                item.Asset.OwnerProject.ArchiveProject.InitializeOfflineArchiver(true);
                tryCounter = 0;
                while (tryCounter < 3)
                {
                    MtsFileAccessType fileAccess = item.Asset.GetFileAccessType(MtsFileType.PrimarySource);
                    if (fileAccess == MtsFileAccessType.Offline)
                    {
                        Thread.Sleep(2000);
                    }
                    else if (fileAccess == MtsFileAccessType.Nearline || fileAccess == MtsFileAccessType.Accessible)
                    {
                        break;
                    }
                    tryCounter++;
                }
            }
            while (tryCounter >= 3);
            this.updateOfflineAssets();
            return true;
        }
        /// <summary>
        /// Re-reads the access type of every offline item. Nearline items move to the nearline
        /// queue, and items still offline stay. After a removal, i is stepped back so the item
        /// shifted into slot i isn't skipped. Example: with A offline and B nearline, A stays and B
        /// moves, leaving one offline item.
        /// </summary>
        private void updateOfflineAssets()
        {
            ContentCollectorItem item;
            for (int i = 0; i < m_OfflineList.Count; i++)
            {
                item = m_OfflineList[i];
                item.Asset.FileAccesType = item.Asset.GetFileAccessType(MtsFileType.PrimarySource);
                if (item.Asset.FileAccesType == MtsFileAccessType.Nearline)
                {
                    this.removeFromOfflineList(item);
                    this.m_NearlineList.Add(item);
                    i--;
                }
                else if (item.Asset.FileAccesType == MtsFileAccessType.Accessible)
                {
                    this.removeFromOfflineList(item);
                    // Accessible items leave the offline list and are queued for copying unless
                    // they wait for a transcode, which picks them up once they are off that list.
                    if (!this.containsAsset(m_TranscodeList, item.Asset))
                    {
                        m_CopyList.Add(item);
                    }
                    i--;
                }
            }            
        }
        /// <summary>
        /// Removes in place every later entry whose ObjectID matches an earlier one and returns the
        /// same list. After a removal, j is stepped back so the shifted entry is checked. Example:
        /// distinct assets with IDs 5, 7, 5, 9, 7 leave 5, 7, 9.
        /// </summary>
        private List<CasObject> removeDuplicateAssets(List<CasObject> lst)
        {
            CasObject curAsset, tmp;
            for (int i = 0; i < lst.Count; i++)
            {
                curAsset = lst[i];
                for (int j = i + 1; j < lst.Count; j++)
                {
                    tmp = lst[j];
                    if (tmp.ObjectID == curAsset.ObjectID)
                    {
                        lst.Remove(tmp);
                        j--;
                    }
                }
            }
            return lst;
        }
        /// <summary>
        /// Same as the asset version, but compares the items' asset ObjectIDs.
        /// </summary>
        private List<ContentCollectorItem> removeDuplicateAssets(List<ContentCollectorItem> lst)
        {
            ContentCollectorItem curAsset, tmp;
            for (int i = 0; i < lst.Count; i++)
            {
                curAsset = lst[i];
                for (int j = i + 1; j < lst.Count; j++)
                {
                    tmp = lst[j];
                    if (tmp.Asset.ObjectID == curAsset.Asset.ObjectID)
                    {
                        lst.Remove(tmp);
                        j--;
                    }
                }
            }
            return lst;
        }
        /// <summary>
        /// Builds the runtime queues. Accessible assets that aren't also waiting for a transcode
        /// become copy items, built from their attachment when one matches, so an asset that is
        /// both accessible and listed for transcoding is only transcoded. Nearline, offline and
        /// transcode items go to their own queues with DestFolder set to the content location. The
        /// attachment list must be set, as it is searched without a null check.
        /// </summary>
        private void distributeAssets()
        {
            

            for (int i = 0; i < this.m_tempAccessibleList.Count; i++)
            {
                CasObject _curAsset = m_tempAccessibleList[i];
                if (!containsAsset(this.m_tempTranscodeList, _curAsset))
                {
                    AttachmentFileItem attachment = m_AttachmentItems.FirstOrDefault(x => x.AssetID == _curAsset.ObjectID);
                    if (attachment != null)
                    {
                        ContentCollectorItem itm = this.createContentItem(attachment);
                        this.m_CopyList.Add(itm);
                    }
                    else
                    {
                        ContentCollectorItem itm = this.createContentItem(_curAsset);
                        this.m_CopyList.Add(itm);
                    }
                }
            }
            for (int i = 0; i < this.m_tempNearlineList.Count; i++)
            {
                this.setContentItemProperties(m_tempNearlineList[i]);
                this.m_NearlineList.Add(m_tempNearlineList[i]);
            }
            for (int i = 0; i < this.m_tempOfflineList.Count; i++)
            {
                this.setContentItemProperties(m_tempOfflineList[i]);
                this.m_OfflineList.Add(m_tempOfflineList[i]);
            }
            for (int i = 0; i < this.m_tempTranscodeList.Count; i++)
            {
                this.setContentItemProperties(m_tempTranscodeList[i]);
                this.m_TranscodeList.Add(m_tempTranscodeList[i]);
            }
        }
        /// <summary>
        /// Linear search by ObjectID. This overload serves the plain input lists; the one further
        /// down serves the thread-safe queues.
        /// </summary>
        private bool containsAsset(List<ContentCollectorItem> lst, CasObject ast)
        {
            for (int i = 0; i < lst.Count; i++)
            {
                if (lst[i].Asset.ObjectID == ast.ObjectID)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True while the asset still waits in the nearline or offline queue, meaning its file is
        /// not yet online for transcoding.
        /// </summary>
        private bool isNearlineOrOffline(CasObject ast)
        {
            bool contains = this.containsAsset(m_NearlineList, ast);
            if (contains)
            {
                return true;
            }
            contains = this.containsAsset(m_OfflineList, ast);
            return contains;
        }
        /// <summary>
        /// Copy item for an asset: the source is the asset's full metadata path, and the target is
        /// that file name in the content location.
        /// </summary>
        private ContentCollectorItem createContentItem(CasObject ast)
        {
            ContentCollectorItem item = new ContentCollectorItem();
            item.Asset = ast;            
            item.SourceFormat = ast.GetFileFormat();
            item.SourceFilePath = item.Asset.Metadata.GetFullPath();
            item.DestFolder = this.Settings.ContentLocation;            
            item.DestFileName = Path.GetFileName(item.SourceFilePath);
            return item;
        }
        /// <summary>
        /// Copy item for an attachment: built the same way, but the source path and format come
        /// from the attachment.
        /// </summary>
        private ContentCollectorItem createContentItem(AttachmentFileItem atcItem)
        {
            ContentCollectorItem item = new ContentCollectorItem();
            item.Asset = atcItem.Asset;
            item.SourceFormat = atcItem.FileFormat;
            item.SourceFilePath = atcItem.Attachment.GetOneOfPath();
            item.DestFolder = this.Settings.ContentLocation;
            item.DestFileName = Path.GetFileName(item.SourceFilePath);
            return item;
        }
        private void setContentItemProperties(ContentCollectorItem item)
        {
            item.DestFolder = this.Settings.ContentLocation;
        }
        private bool containsAsset(MtsThreadSafeList<ContentCollectorItem> lst, CasObject ast)
        {
            for (int i = 0; i < lst.Count; i++)
            {
                if (lst[i].Asset.ObjectID == ast.ObjectID)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Called when a restore succeeds. It drops the item from the nearline queue and queues it
        /// for copying, unless a transcode is pending for the asset; startNextWork then picks up
        /// that transcode, since the asset is no longer nearline.
        /// </summary>
        private void removeFromNearlineList(ContentCollectorItem item)
        {
            for (int i = 0; i < this.m_NearlineList.Count; i++)
            {
                if (m_NearlineList[i].Asset.ObjectID == item.Asset.ObjectID)
                {
                    this.m_NearlineList.Remove(this.m_NearlineList[i]);
                }
            }
            if (!this.containsAsset(m_TranscodeList, item.Asset))
            {
                m_CopyList.Add(item);
            }
        }
        /// <summary>
        /// Drops every offline entry with the item's ObjectID; the caller queues the item
        /// elsewhere.
        /// </summary>
        private void removeFromOfflineList(ContentCollectorItem item)
        {
            for (int i = 0; i < this.m_OfflineList.Count; i++)
            {
                if (m_OfflineList[i].Asset.ObjectID == item.Asset.ObjectID)
                {
                    this.m_OfflineList.Remove(this.m_OfflineList[i]);
                }
            }
        }
        #region Copy Event Processing
        private void CopyManager_WorkStarted(object sender, ContentCollectorItem item)
        {
            OnWorkStarted(item, WorkType.Copy);
        }
        private void CopyManager_WorkProgress(object sender, ContentCollectorItem item, int percent)
        {
            OnWorkProgress(item, percent);
        }
        /// <summary>
        /// Successful copies enter the finished list before the shared handler files failures.
        /// </summary>
        private void CopyManager_WorkFinished(object sender, ContentCollectorItem item, MtsOperationResult result)
        {
            if (result == MtsOperationResult.Succeded)
            {
                this.m_FinishedList.Add(item);
            }
            OnWorkFinished((WorkManagerBase)sender, item, result);
        }
        /// <summary>
        /// The workers raise StatusMessage only with StatusMessageArgs, so this cast holds for
        /// events coming from them.
        /// </summary>
        private void m_CopyManager_StatusMessage(object sender, EventArgs e)
        {
            OnStatusMessage((StatusMessageArgs)e);
        }
        #endregion

        #region Transcode Event Processing
        private void TranscodeManager_WorkStarted(object sender, ContentCollectorItem item)
        {
            OnWorkStarted(item, WorkType.Transcode);
        }
        private void TranscodeManager_WorkProgress(object sender, ContentCollectorItem item, int percent)
        {
            OnWorkProgress(item, percent);
        }
        /// <summary>
        /// As with copies, successful transcodes join the finished list first.
        /// </summary>
        private void TranscodeManager_WorkFinished(object sender, ContentCollectorItem item, MtsOperationResult result)
        {
            if (result == MtsOperationResult.Succeded)
            {
                this.m_FinishedList.Add(item);
            }
            OnWorkFinished((WorkManagerBase)sender, item, result);
        }
        private void m_TranscodeManager_StatusMessage(object sender, EventArgs e)
        {
            OnStatusMessage((StatusMessageArgs)e);
        }
        #endregion
        #region NearlineTranscode Event Processing
        private void NearlineContentManager_WorkStarted(object sender, ContentCollectorItem item)
        {
            OnWorkStarted(item, WorkType.GetOnline);           
        }
        /// <summary>
        /// A restored asset isn't finished yet: it moves to the copy queue or waits for its pending
        /// transcode. Its result is relayed like any other, so a failed restore stops the
        /// collection.
        /// </summary>
        private void NearlineContentManager_WorkFinished(object sender, ContentCollectorItem item, MtsOperationResult result)
        {
            if (result == MtsOperationResult.Succeded)
            {
                this.removeFromNearlineList(item);                
            }
            OnWorkFinished((WorkManagerBase)sender, item, result);
        }
        private void m_NearlineContentManager_StatusMessage(object sender, EventArgs e)
        {
            OnStatusMessage((StatusMessageArgs)e);
        }
        #endregion
        #endregion
    }

    
}
