/*
 * Runs the archive server's job loop for one client project: a worker thread takes archive jobs
 * from a queue one at a time, and Process hands each to a handler by its task. The handlers copy,
 * trim, join or delete files on the archive disks, taking the disk from the job or else the
 * current disk. They hand transcodes to a connected process server instead of copying, and they
 * write the resulting paths, disk serials and sizes into the object's metadata. Most handlers end
 * by sending the client the outcome (Result, DeleteResult, MoveResult and the like) and then a
 * QueueRemove, all through SendPackage, which sends under one lock. State that passes between
 * steps lives on the job (paths, success flags, ErrorCode, ProgressArg). The manager holds
 * m_curDisc, m_CurrentJob, the cancel flags and the progress-throttle fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.MAM.Media.Edit;
using Elnenor.MAM.Services;
using Elnenor.Servers.MPS;
using Elnenor.StorageManagement;
using Elnenor.Utility;
using Elnenor.Win32.Network;

namespace Elnenor.Library.Enums
{
    /// <summary>
    /// The ports the suite's servers listen on.
    /// </summary>
    public enum ElnenorPort
    {
        MTPORT_MSS = 6211,
        MTPORT_ARCHIVER = 6212,
        MTPORT_MPS = 6213
    }
}

namespace Elnenor.Servers
{
    /// <summary>
    /// The archive server's work loop for one client project: jobs the client sent (archive,
    /// retrieve, delete, proxies, attachments, join, change source, storage updates) are taken
    /// from the queue one by one; files are copied (or trimmed) to and from the archive disks,
    /// transcodes go to a process server (its result comes back through CasMultiArchiver), and
    /// the client is told about queue changes, progress and results.
    /// </summary>
    public partial class CasArchiveServerManager
    {
        /// <summary>
        /// Time of the last progress notice. MinValue makes the first call of SendProgressByRate
        /// always send, because the elapsed time is then far above 500 ms.
        /// </summary>
        private DateTime m_LastProgressSent = DateTime.MinValue;
        /// <summary>
        /// Percentage of the last progress notice, -1 before any was sent, so the first percentage
        /// always differs from it.
        /// </summary>
        private int m_LastProgressPercent = -1;

        #region work loop

        /// <summary>
        /// Worker loop that runs until m_thIsRunning clears or the manager is disposed. Jobs are
        /// handled strictly one at a time. Any exception a handler throws turns into a failed,
        /// cancelled job, which the client sees as a Result and a QueueRemove, so the loop itself
        /// keeps going.
        /// </summary>
        private void Archiver()
        {
            while (m_thIsRunning && !m_blnDispose)
            {
                try
                {
                    // Blocks while the controller handle is not signalled, which is how the loop
                    // is paused. The queue is checked only after the handle lets the thread
                    // through.
                    m_MREArchiveController.WaitOne();
                    if (m_ArcQueue.Count == 0)
                    {
                        // Nothing is queued, so the loop polls again after 200 ms instead of
                        // spinning.
                        Thread.Sleep(200);
                        continue;
                    }
                    // Queue entries that are not a CasArchiveJob are dropped without notice.
                    CasArchiveJob job = m_ArcQueue.Dequeue() as CasArchiveJob;
                    if (job == null)
                        continue;
                    // m_CurrentJob names the job in progress while Process runs and is cleared in
                    // the finally block, so it is null between jobs.
                    m_CurrentJob = job;
                    try
                    {
                        Process(job);
                    }
                    catch (Exception ex)
                    {
                        // The log gets the job and the full exception; the client gets only the
                        // UnknownError code.
                        MultiArchiver.WriteLog(this, "Archiver: " + job + ": " + ex, EventLogEntryType.Error);
                        SetErrorCode(job, CasMasError.UnknownError);
                        SetJobCanceled(job);
                        SendResult(job, CasArchiveCommand.Result, false);
                        SendQueue(job, CasArchiveCommand.QueueRemove);
                    }
                    finally
                    {
                        // Runs on success and failure alike: the job just handled becomes
                        // m_LastJob.
                        m_LastJob = job;
                        m_CurrentJob = null;
                    }
                }
                catch (ThreadAbortException)
                {
                    // An aborted thread leaves the loop at once instead of logging and retrying.
                    return;
                }
                catch (Exception ex)
                {
                    // Errors outside a job, while waiting or dequeuing, are logged and retried
                    // after 500 ms, so a lasting fault does not spin the CPU.
                    MultiArchiver.WriteLog(this, "Archiver loop: " + ex.Message, EventLogEntryType.Error);
                    Thread.Sleep(500);
                }
            }
        }

        /// <summary>
        /// Sends a job to its handler by Task. Every path that reaches a handler first resets the
        /// move-contents cancel flag and announces the job as Running with QueueAdd; cancelled jobs
        /// skip both.
        /// </summary>
        private void Process(CasArchiveJob job)
        {
            // A job cancelled while it waited in the queue is checked on both Task and Type. It is
            // only reported back as Canceled and none of its work runs.
            if (job.Task == CasArchiveCommand.Canceled || job.Type == CasArchiveCommand.Canceled)
            {
                SendQueue(job, CasArchiveCommand.Canceled);
                return;
            }
            // Reset for each job, so a cancelled earlier move cannot make this job's copies report
            // OperationCanceled.
            m_blnCancelMoveContens = false;
            job.ProgressArg.Status = InfoMessage.Running;
            SendQueue(job, CasArchiveCommand.QueueAdd);
            switch (job.Task)
            {
                case CasArchiveCommand.Archive:
                case CasArchiveCommand.OfflineArchive:
                case CasArchiveCommand.ChangeSource:
                    ProcessArchive(job);
                    break;
                case CasArchiveCommand.DoubleCopy:
                    ProcessDoubleCopy(job);
                    break;
                case CasArchiveCommand.Retrieve:
                    ProcessRetrieve(job);
                    break;
                case CasArchiveCommand.Delete:
                    ProcessDelete(job);
                    break;
                case CasArchiveCommand.SetProxy:
                case CasArchiveCommand.SetWebProxy:
                    ProcessSetProxy(job);
                    break;
                case CasArchiveCommand.DeleteProxy:
                case CasArchiveCommand.DeleteWebProxy:
                    ProcessDeleteProxy(job);
                    break;
                case CasArchiveCommand.AddAttachment:
                    ProcessAddAttachment(job);
                    break;
                case CasArchiveCommand.DeleteAttachment:
                    ProcessDeleteAttachment(job);
                    break;
                case CasArchiveCommand.Join:
                    ProcessJoin(job);
                    break;
                // A storage update only reloads the project's archive servers and disk sets.
                // Without an owner project nothing is reloaded, but the job still leaves the
                // queue.
                case CasArchiveCommand.UpdateStorageManagementInfo:
                    if (OwnerProject != null)
                        OwnerProject.ArchiveProject.LoadArchiveServerAndDiskSets();
                    SendQueue(job, CasArchiveCommand.QueueRemove);
                    break;
                case CasArchiveCommand.RequestAccept:
                case CasArchiveCommand.RequestReject:
                case CasArchiveCommand.RequestDelete:
                    ProcessRequest(job);
                    break;
                case CasArchiveCommand.RemoveDisk:
                case CasArchiveCommand.MoveContents:
                    ProcessMoveContents(job);
                    break;
                // An unknown task is logged and removed from the client's queue, with no result
                // sent.
                default:
                    MultiArchiver.WriteLog(this, "Archiver: no handler for " + job.Task, EventLogEntryType.Warning);
                    SendQueue(job, CasArchiveCommand.QueueRemove);
                    break;
            }
        }

        /// <summary>
        /// The job kinds the queue takes. A job without an object or project is refused (and the
        /// client told so).
        /// </summary>
        private bool ValidType(CasArchiveJob job)
        {
            if (job == null)
                return false;
            // The three storage-management kinds are accepted without any project check.
            switch (job.Type)
            {
                case CasArchiveCommand.UpdateStorageManagementInfo:
                case CasArchiveCommand.RemoveDisk:
                case CasArchiveCommand.MoveContents:
                    return true;
            }
            // Any other kind is refused only when both the job's project GUID and the manager's
            // owner project are missing; either one is enough. The error code is set before
            // refusing.
            if (string.IsNullOrEmpty(job.OwnerProjectGUID) && OwnerProject == null)
            {
                SetErrorCode(job, CasMasError.UnknownError);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies one file with the job's progress; true when it arrived. With move the source
        /// is deleted then (a warning when it stays).
        /// </summary>
        private bool CopyFile(CasArchiveJob job, string source, string destination, bool move)
        {
            // The destination folder is created first, so a target in a folder that does not exist
            // yet can still be written.
            string folder = Path.GetDirectoryName(destination);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                Directory.CreateDirectory(folder);
            // A failed copy while the move-contents cancel flag is set is reported as
            // OperationCanceled. Callers that set CannotBeCopied only when ErrorCode is still None
            // keep this code.
            bool ok = m_FileCopyClass.Copy(new CopyParam(source, destination, true, true));
            if (!ok && m_blnCancelMoveContens)
                SetErrorCode(job, CasMasError.OperationCanceled);
            // The source is deleted only after a successful copy. A negative result from
            // DeleteFile means the source stayed; that is only a warning, so true is still
            // returned.
            if (ok && move && MtsFileHelper.DeleteFile(source) < 0)
                SetWarning(job, MtsServerWarnings.FileCopiedButNotDeleted);
            return ok;
        }

        /// <summary>Trims source to destination with the job's trim parameters.</summary>
        private bool TrimFile(CasArchiveJob job, CasTrimParamater trim, string source, string destination)
        {
            // In and Out come from the trim parameter given, which is the job's source or proxy
            // trim parameter; the parameter itself also goes along as the Tag.
            FileTrimParam ftp = new FileTrimParam();
            ftp.SourcePath = source;
            ftp.TargetPath = destination;
            ftp.IN = trim.In;
            ftp.OUT = trim.Out;
            ftp.Tag = trim;
            return m_Trimmer.Trim(ftp);
        }

        /// <summary>
        /// Sends the job's transcode to a process server; its result comes back through
        /// CasMultiArchiver. False when no process server is connected.
        /// </summary>
        private bool SendToMPS(CasArchiveJob job, string sourcePath, string targetUnc)
        {
            // Returning false lets the caller fall back to a local copy or trim.
            if (m_MPSElnenorConnection == null || job.MpsPackage == null)
                return false;
            MPSPackage package = job.MpsPackage;
            package.ArchiverID = OwnerElnenorConnection.ConnectionID;
            package.ArchiveJob = job;
            package.ParameterCollection["SourceFilePath"] = sourcePath;
            package.ParameterCollection["TargetFilePathUnc"] = targetUnc;
            // The object's ID is recorded once, however many of its transcodes are sent.
            if (!m_MPSObjectGUIDs.Contains(job.ObjectID))
                m_MPSObjectGUIDs.Add(job.ObjectID);
            CasCommand cmd = new CasCommand(CasCommandTypes.TRANSCODE, MtsConverter.ToByteArray(package));
            Talker.Send(m_MPSElnenorConnection, cmd);
            // The job is left Waiting and announced again with QueueAdd. Callers return right
            // after a true result without sending a Result, so the outcome comes later with the
            // process server's reply.
            job.ProgressArg.Status = InfoMessage.Waiting;
            SendQueue(job, CasArchiveCommand.QueueAdd);
            return true;
        }

        /// <summary>
        /// Archives a job's source file, then its proxy and web proxy, to one disk, and records the
        /// result in the object. Only a failure of the source file stops the job and removes a
        /// newly created object; proxy failures are warnings. A job without ArcFile stores only
        /// proxies and metadata.
        /// </summary>
        private void ProcessArchive(CasArchiveJob job)
        {
            if (!ConnectFolder(job))
            {
                // the files are pushed by the client, the job comes back
                SendQueue(job, CasArchiveCommand.QueueRemove);
                return;
            }
            // The job's own disk comes first; the server's current disk is the fallback.
            MtsDisk disk = getArchiveDisk(job) ?? CurrentDisk;
            if (disk == null)
            {
                // With no disk, the object made for this job is removed and the client gets
                // NoDiskToArchive as a direct response before the queue removal.
                DeleteObject(job);
                SendResponse(m_OwnerElnenorConnection, job, CasArchiveCommand.NoDiskToArchive);
                SendQueue(job, CasArchiveCommand.QueueRemove);
                return;
            }
            // m_curDisc is set to the chosen disk before any target name is built below.
            m_curDisc = disk;

            if (job.ArcFile)
            {
                string dest = GetValidFileName(job, TypeOfArchiveOperation.Source);
                if (string.IsNullOrEmpty(dest))
                {
                    SetErrorCode(job, CasMasError.TargetFolderCannotBeFound);
                    DeleteObject(job);
                    SendResult(job, CasArchiveCommand.Result, false);
                    SendQueue(job, CasArchiveCommand.QueueRemove);
                    return;
                }
                // With a transcode profile, the source goes to the process server, which writes to
                // the UNC form of the chosen target. If no process server is connected, the plain
                // copy below runs instead.
                if (job.TranscodeProfile != null && SendToMPS(job, job.ArchiveSourcePath, PathToUNC(dest, false)))
                    return;
                job.ProgressArg.Status = InfoMessage.CopySource;
                // Trimming is used only when a trim mode is set and a source trim parameter
                // exists. Otherwise the file is copied, and the copy is a move (the source is
                // deleted) only when Move is set and the source needs no separate archive
                // connection.
                bool ok = job.Trim != MtsTrimMode.NoTrim && job.TrimParam != null
                    ? TrimFile(job, job.TrimParam, job.ArchiveSourcePath, dest)
                    : CopyFile(job, job.ArchiveSourcePath, dest, job.Move && job.ConnectionParamForSourceArchive == null);
                job.FileSuccess = ok;
                if (!ok)
                {
                    // A code already set, such as OperationCanceled from CopyFile, is kept.
                    if (job.ErrorCode == CasMasError.None)
                        SetErrorCode(job, CasMasError.CannotBeCopied);
                    DeleteObject(job);
                    SendResult(job, CasArchiveCommand.Result, false);
                    SendQueue(job, CasArchiveCommand.QueueRemove);
                    return;
                }
                // From here the job's paths point into the archive: FormerPath keeps the client's
                // original, LocalArchiveSourcePath the disk path and ArchiveSourcePath the share
                // path. Size and MD5 are taken from the archived copy.
                job.FormerPath = job.ArchiveSourcePath;
                job.LocalArchiveSourcePath = dest;
                job.ArchiveSourcePath = PathToUNC(dest, true);
                job.Fileinfo = new FileInfo(dest);
                job.FileSignature = ObmenoFileHasher.ComputeMD5Hash(dest, false);
            }
            // A proxy failure only sets a warning and the job goes on; an empty target name skips
            // the proxy silently.
            if (job.ArcProxy && !string.IsNullOrEmpty(job.ArchiveProxyPath))
            {
                string dest = GetValidFileName(job, TypeOfArchiveOperation.Proxy);
                if (!string.IsNullOrEmpty(dest))
                {
                    job.ProgressArg.Status = InfoMessage.ProxyArchiving;
                    bool ok = job.Trim != MtsTrimMode.NoTrim && job.ProxyTrimParam != null
                        ? TrimFile(job, job.ProxyTrimParam, job.ArchiveProxyPath, dest)
                        : CopyFile(job, job.ArchiveProxyPath, dest, false);
                    job.ProxyFileSuccess = ok;
                    if (ok)
                    {
                        job.LocalArchiveProxyPath = dest;
                        job.ArchiveProxyPath = PathToUNC(dest, true);
                        job.ProxyFileinfo = new FileInfo(dest);
                    }
                    else
                        SetWarning(job, MtsServerWarnings.ProxyNotCreated);
                }
            }
            // The web proxy is always copied, never trimmed and never moved.
            if (job.ArcWebProxy && !string.IsNullOrEmpty(job.WebProksiArchivePath))
            {
                string dest = GetValidFileName(job, TypeOfArchiveOperation.WebProxy);
                if (!string.IsNullOrEmpty(dest))
                {
                    bool ok = CopyFile(job, job.WebProksiArchivePath, dest, false);
                    job.WebProxyFileSuccess = ok;
                    if (ok)
                    {
                        job.WebProksiLocalArchivePath = dest;
                        job.WebProksiArchivePath = PathToUNC(dest, true);
                        job.WebProxyFileinfo = new FileInfo(dest);
                    }
                    else
                        SetWarning(job, MtsServerWarnings.WebProxyNotCreated);
                }
            }
            // The disk serial is set on every archive job that gets this far, whichever files were
            // copied.
            job.DiskSerialNumber = disk.SerialNumber;
            CasObject obj = loadJobObject(job);
            // When isVirtualTape is false, localPath is true, which keeps the job from being
            // marked offline.
            addOfflineMetadata(obj, job, !isVirtualTape());
            // The offline flag added above is only in memory; saveArchiveMetadata saves it
            // together with the file fields. Without an object nothing is saved, but the client
            // still gets a Result.
            if (obj != null)
                saveArchiveMetadata(obj, job, disk);
            // Disk sizes are read again after all files have landed, so the stored free space
            // includes them.
            updateDiskSize(disk);
            job.ProgressArg.Status = InfoMessage.Finished;
            SendResult(job, CasArchiveCommand.Result, false);
            SendQueue(job, CasArchiveCommand.QueueRemove);
        }

        /// <summary>The job's object from the project database (by ID, else GUID) with its metadata; null when gone.</summary>
        private CasObject loadJobObject(CasArchiveJob job)
        {
            if (OwnerDatabase == null)
                return null;
            // An ID of 0 or less means no ID. The GUID is the fallback, and is also used when the
            // ID finds nothing.
            CasObject obj = job.ObjectID > 0 ? OwnerDatabase.ObjectGet(job.ObjectID) : null;
            if (obj == null && !string.IsNullOrEmpty(job.ObjectGUID))
                obj = OwnerDatabase.ObjectGet(job.ObjectGUID);
            if (obj == null)
                return null;
            // The owner project is set before LoadMetadata, so the metadata loads for this
            // manager's project.
            obj.OwnerProject = OwnerProject;
            obj.LoadMetadata();
            return obj;
        }

        /// <summary>
        /// Records in the object where the job put its files: the archived file (its share path,
        /// local path and name), this server, the disk and the size, and the proxies.
        /// </summary>
        private void saveArchiveMetadata(CasObject obj, CasArchiveJob job, MtsDisk disk)
        {
            // Source fields are written only for a successful file that has its FileInfo; a
            // proxy-only job leaves them as they were.
            if (job.FileSuccess && job.Fileinfo != null)
            {
                obj.Metadata.EnsureAddItem((int)MtFld.MTFLD_ARCHIVED_SOURCE_UNC, job.ArchiveSourcePath);
                obj.Metadata.EnsureAddItem((int)MtFld.MTFLD_ARCHIVED_SOURCE_PATH, job.LocalArchiveSourcePath);
                // the archived file's own name, as a double copy's is kept (the client's delete looks it up)
                obj.Metadata.EnsureAddItem(CFields.Elnenor_File_Name, Path.GetFileName(job.LocalArchiveSourcePath));
                obj.Metadata.EnsureAddItem((int)MtFld.MTFLD_OWNER_COMPUTER, m_FullComputerName);
                obj.Metadata.EnsureAddItem((int)MtFld.MTFLD_SOURCE_DISK_SERIAL_NUMBER, disk.SerialNumber);
                obj.Metadata.EnsureAddItem((int)FieldID.FileSize, job.Fileinfo.Length);
            }
            // Proxy fields go through CasObject.PutProxyMetadata, whose last argument is true for
            // the web proxy and false for the proxy.
            if (job.ProxyFileSuccess)
                CasObject.PutProxyMetadata(obj, job.ArchiveProxyPath, job.LocalArchiveProxyPath, disk.SerialNumber, false);
            if (job.WebProxyFileSuccess)
                CasObject.PutProxyMetadata(obj, job.WebProksiArchivePath, job.WebProksiLocalArchivePath, disk.SerialNumber, true);
            // The metadata is saved even when no file succeeded, which still stores the offline
            // flag set by addOfflineMetadata.
            obj.Metadata.Save(false);
        }

        /// <summary>
        /// A second copy of an archived object's file on the job's disk (an ILM rule's double
        /// copy): the copy's paths, disk and server go to the object's double copy fields.
        /// </summary>
        private void ProcessDoubleCopy(CasArchiveJob job)
        {
            CasObject obj = loadJobObject(job);
            // The local archived path is preferred; when it is empty or the file is missing on
            // this machine, the share path is used.
            string source = obj == null ? null : obj.Metadata.GetString((int)MtFld.MTFLD_ARCHIVED_SOURCE_PATH);
            if (string.IsNullOrEmpty(source) || !File.Exists(source))
                source = obj == null ? null : obj.Metadata.GetString((int)MtFld.MTFLD_ARCHIVED_SOURCE_UNC);
            // Unlike archiving there is no fallback to the current disk: without the job's disk
            // nothing is copied.
            MtsDisk disk = getArchiveDisk(job);
            m_curDisc = disk;
            string dest = null;
            if (disk != null && !string.IsNullOrEmpty(source))
            {
                // The copy keeps the archived file's name and is created as a new file.
                job.ArchiveSourcePath = source;
                job.DestinationPath = Path.GetFileName(source);
                job.FileCreationType = CasFileCreationType.New;
                dest = GetValidFileName(job, TypeOfArchiveOperation.Source);
            }
            // FileSuccess can be true only when a source was found, which needs a loaded object,
            // so obj is not null in the branch below.
            job.FileSuccess = !string.IsNullOrEmpty(dest) && CopyFile(job, source, dest, false);
            if (job.FileSuccess)
            {
                job.DoubleCopyPath = PathToUNC(dest, true);
                obj.Metadata.EnsureAddItem((int)MtFld.MTFLD_DOUBLE_COPY_SOURCE_FILE_UNC, job.DoubleCopyPath);
                obj.Metadata.EnsureAddItem((int)MtFld.MTFLD_DOUBLE_COPY_SOURCE_FILE_NAME, Path.GetFileName(dest));
                obj.Metadata.EnsureAddItem((int)MtFld.MTFLD_DOUBLE_COPY_SOURCE_LOCAL_PATH, dest);
                obj.Metadata.EnsureAddItem((int)MtFld.MTFLD_DOUBLE_COPY_OWNER_COMPUTER, m_FullComputerName);
                obj.Metadata.EnsureAddItem((int)MtFld.MTFLD_DOUBLE_COPY_SOURCE_DISK_SERIAL_NUMBER, disk.SerialNumber);
                obj.Metadata.EnsureAddItem((int)FieldID.HasDoubleCopy, true);
                obj.Metadata.EnsureAddItem((int)FieldID.DoubleCopyDate, DateTime.Now);
                obj.Metadata.EnsureAddItem((int)FieldID.DoubleCopyMachine, m_FullComputerName);
                obj.Metadata.Save(false);
                updateDiskSize(disk);
            }
            else if (job.ErrorCode == CasMasError.None)
                SetErrorCode(job, CasMasError.CannotBeCopied);
            job.ProgressArg.Status = InfoMessage.Finished;
            SendResult(job, CasArchiveCommand.Result, false);
            SendQueue(job, CasArchiveCommand.QueueRemove);
        }

        /// <summary>
        /// Copies an archived file, its proxy or both into the job's retrieve folder and reports
        /// RetrieveResult. The share is connected with the source-archive credentials, else the
        /// job's own. The connect result is not checked; a copy that then fails gives
        /// CannotBeCopied.
        /// </summary>
        private void ProcessRetrieve(CasArchiveJob job)
        {
            ConnectArchiveServerFolder(job.ArchiveSourcePath, job.ConnectionParamForSourceArchive ?? job.ConnectionParam);
            string folder = job.RetrieveFolder;
            if (string.IsNullOrEmpty(folder))
            {
                SetErrorCode(job, CasMasError.TargetFolderCannotBeFound);
                SendRetrieveResult(job);
                SendQueue(job, CasArchiveCommand.QueueRemove);
                return;
            }
            // The main file is skipped when only the proxy is asked for, or when the proxy comes
            // first and is to be retrieved. For example, ProxyFirst true with RetProxy true
            // retrieves just the proxy.
            bool proxyOnly = job.OnlyRetrieveProxy || (job.ProxyFirst && job.RetProxy);
            if (!proxyOnly && !string.IsNullOrEmpty(job.ArchiveSourcePath))
            {
                // The client's name for the object wins over the archive file's name.
                string name = string.IsNullOrEmpty(job.Name) ? Path.GetFileName(job.ArchiveSourcePath) : job.Name;
                string dest = GetNewNameOfFileForRetrieve(Path.Combine(folder, name));
                // Transcoding on retrieve needs both the Transcode flag and a profile; the process
                // server then writes to dest.
                if (job.Transcode && job.TranscodeProfile != null && SendToMPS(job, job.ArchiveSourcePath, dest))
                    return;
                job.ProgressArg.Status = InfoMessage.CopySource;
                bool ok = job.Trim != MtsTrimMode.NoTrim && job.TrimParam != null
                    ? TrimFile(job, job.TrimParam, job.ArchiveSourcePath, dest)
                    : CopyFile(job, job.ArchiveSourcePath, dest, false);
                job.RetFile = ok;
                if (ok)
                    job.DestinationPath = dest;
                else if (job.ErrorCode == CasMasError.None)
                    SetErrorCode(job, CasMasError.CannotBeCopied);
            }
            // A failed proxy copy leaves RetrieveProxyPath unset and sets no error code of its
            // own.
            if (job.RetProxy && !string.IsNullOrEmpty(job.ArchiveProxyPath))
            {
                string dest = GetNewNameOfFileForRetrieve(Path.Combine(folder, Path.GetFileName(job.ArchiveProxyPath)));
                if (CopyFile(job, job.ArchiveProxyPath, dest, false))
                    job.RetrieveProxyPath = dest;
            }
            job.ProgressArg.Status = InfoMessage.Finished;
            SendRetrieveResult(job);
            SendQueue(job, CasArchiveCommand.QueueRemove);
        }

        private void ProcessDelete(CasArchiveJob job)
        {
            bool ok = true;
            // Each of the five files is tried. The source, proxy and web proxy use the local path
            // when known, else the share path; the double copies use their stored paths.
            foreach (string path in new[] { job.LocalArchiveSourcePath ?? job.ArchiveSourcePath, job.LocalArchiveProxyPath ?? job.ArchiveProxyPath,
                job.WebProksiLocalArchivePath ?? job.WebProksiArchivePath, job.DoubleCopyPath, job.DoubleCopyProxyPath })
            {
                if (string.IsNullOrEmpty(path))
                    continue;
                // One failed deletion marks the job with CannotDeleteSourceFile, but the other
                // files are still tried.
                if (MtsFileHelper.DeleteFile(path) < 0)
                    ok = false;
            }
            if (!ok)
                SetErrorCode(job, CasMasError.CannotDeleteSourceFile);
            // updateDiskSize ignores a null disk, so a job without a known disk skips the refresh.
            updateDiskSize(getArchiveDisk(job));
            job.ProgressArg.Status = InfoMessage.Finished;
            SendResult(job, CasArchiveCommand.DeleteResult, false);
            SendQueue(job, CasArchiveCommand.QueueRemove);
        }

        /// <summary>
        /// Archives a proxy or a web proxy, chosen by the task, for an existing object. It goes
        /// through the process server when a profile and a package exist, else it is copied; the
        /// result command matches the kind.
        /// </summary>
        private void ProcessSetProxy(CasArchiveJob job)
        {
            bool web = job.Task == CasArchiveCommand.SetWebProxy;
            string source = web ? job.WebProksiArchivePath : job.ArchiveProxyPath;
            MtsDisk disk = getArchiveDisk(job) ?? CurrentDisk;
            m_curDisc = disk;
            string dest = disk == null ? null : GetValidFileName(job, web ? TypeOfArchiveOperation.WebProxy : TypeOfArchiveOperation.Proxy);
            bool ok = false;
            if (!string.IsNullOrEmpty(dest) && !string.IsNullOrEmpty(source))
            {
                // Clears the profile when there is no process server package, so the job is copied
                // instead and goes back to the client without that profile.
                MtsTranscodeProfileHolderGuard(job, web);
                if ((web ? job.WebProxyProfile : job.ProxyProfile) != null && SendToMPS(job, source, PathToUNC(dest, false)))
                    return;
                ok = CopyFile(job, source, dest, false);
            }
            if (web)
            {
                job.WebProxyFileSuccess = ok;
                if (ok)
                {
                    job.WebProksiLocalArchivePath = dest;
                    job.WebProksiArchivePath = PathToUNC(dest, true);
                    job.WebProxyFileinfo = new FileInfo(dest);
                }
            }
            else
            {
                job.ProxyFileSuccess = ok;
                if (ok)
                {
                    job.LocalArchiveProxyPath = dest;
                    job.ArchiveProxyPath = PathToUNC(dest, true);
                    job.ProxyFileinfo = new FileInfo(dest);
                }
            }
            // The disk serial is recorded only on success.
            if (!ok)
                SetErrorCode(job, CasMasError.CannotBeCopied);
            else if (disk != null)
                job.DiskSerialNumber = disk.SerialNumber;
            job.ProgressArg.Status = InfoMessage.Finished;
            SendResult(job, web ? CasArchiveCommand.SetWebProxyResult : CasArchiveCommand.SetProxyResult, false);
            SendQueue(job, CasArchiveCommand.QueueRemove);
        }

        private static void MtsTranscodeProfileHolderGuard(CasArchiveJob job, bool web)
        {
            // a profile without a process server job package is copied as it is
            if (job.MpsPackage == null)
            {
                if (web) job.WebProxyProfile = null;
                else job.ProxyProfile = null;
            }
        }

        private void ProcessDeleteProxy(CasArchiveJob job)
        {
            bool web = job.Task == CasArchiveCommand.DeleteWebProxy;
            string path = web ? job.WebProksiLocalArchivePath : job.LocalArchiveProxyPath;
            // A missing local path counts as success, so a proxy never archived here deletes
            // cleanly; the share path is not tried.
            bool ok = string.IsNullOrEmpty(path) || MtsFileHelper.DeleteFile(path) >= 0;
            if (!ok)
                SetErrorCode(job, CasMasError.CannotDeleteSourceFile);
            job.ProgressArg.Status = InfoMessage.Finished;
            SendResult(job, web ? CasArchiveCommand.DeleteWebProxyResult : CasArchiveCommand.DeleteProxyResult, false);
            SendQueue(job, CasArchiveCommand.QueueRemove);
        }

        private void ProcessAddAttachment(CasArchiveJob job)
        {
            // Connects with the job's credentials before reading the source. The attachment lands
            // on the job's disk, else on the current one.
            ConnectArchiveServerFolder(job.ArchiveSourcePath, job.ConnectionParam);
            MtsDisk disk = getArchiveDisk(job) ?? CurrentDisk;
            m_curDisc = disk;
            string dest = disk == null ? null : GetValidFileName(job, TypeOfArchiveOperation.Source);
            bool ok = !string.IsNullOrEmpty(dest) && CopyFile(job, job.ArchiveSourcePath, dest, false);
            if (ok)
            {
                job.LocalArchiveSourcePath = dest;
                // The share path goes to AttachmentPath, while ArchiveSourcePath keeps the
                // client's source path.
                job.AttachmentPath = PathToUNC(dest, true);
                job.Fileinfo = new FileInfo(dest);
                job.DiskSerialNumber = disk.SerialNumber;
                // Not silent, so SaveAttachment calls SendRemoveOrAddFromAttachments with add true
                // once the record is stored. The client gets no Result for attachments, only this
                // notice and the queue removal.
                SaveAttachment(job, false, OwnerProject, SendRemoveOrAddFromAttachments);
                updateDiskSize(disk);
            }
            else
                SetErrorCode(job, CasMasError.CannotBeCopied);
            job.ProgressArg.Status = InfoMessage.Finished;
            SendQueue(job, CasArchiveCommand.QueueRemove);
        }

        private void ProcessDeleteAttachment(CasArchiveJob job)
        {
            string path = job.LocalArchiveSourcePath ?? job.AttachmentPath;
            // The database record is removed only when the file was deleted or there was no path;
            // a failed deletion keeps the record and sets CannotDeleteSourceFile.
            if (!string.IsNullOrEmpty(path) && MtsFileHelper.DeleteFile(path) < 0)
                SetErrorCode(job, CasMasError.CannotDeleteSourceFile);
            else if (OwnerDatabase != null && job.AttachmentID > 0)
                OwnerDatabase.ObjectAttachmentDelete(job.AttachmentID);
            // The client is told of the removal in either case.
            SendRemoveOrAddFromAttachments(job, false);
            job.ProgressArg.Status = InfoMessage.Finished;
            SendQueue(job, CasArchiveCommand.QueueRemove);
        }

        private void ProcessJoin(CasArchiveJob job)
        {
            MtsDisk disk = getArchiveDisk(job) ?? CurrentDisk;
            m_curDisc = disk;
            string dest = disk == null ? null : GetValidFileName(job, TypeOfArchiveOperation.Source);
            bool ok = false;
            // A join needs a target and at least one input. Each input's share is connected first
            // with its own credentials.
            if (!string.IsNullOrEmpty(dest) && job.JoinList != null && job.JoinList.Count > 0)
            {
                if (job.NetworkConnectionParams != null)
                    foreach (NetworkConnectionParam p in job.NetworkConnectionParams)
                        ConnectArchiveServerFolder(p.sourcePath, p.NetworkConParam);
                // The editor is looked up for each job; when none is registered, the join fails
                // and is logged.
                m_edit = ServiceLocator.GetService<IAVEditWrapper>();
                if (m_edit != null)
                {
                    // The joined output is written as an MPEG program stream.
                    MpegStreamType type = MpegStreamType.PS;
                    ok = m_edit.Join(job.JoinList, dest, type);
                    if (!ok)
                        MultiArchiver.WriteLog(this, "Join: " + m_edit.GetLastError(), EventLogEntryType.Error);
                }
                else
                    MultiArchiver.WriteLog(this, "Join: no audio/video editor is registered", EventLogEntryType.Error);
            }
            job.FileSuccess = ok;
            if (ok)
            {
                job.LocalArchiveSourcePath = dest;
                job.ArchiveSourcePath = PathToUNC(dest, true);
                job.Fileinfo = new FileInfo(dest);
                job.DiskSerialNumber = disk.SerialNumber;
                updateDiskSize(disk);
            }
            else
            {
                SetErrorCode(job, CasMasError.CannotBeCopied);
                DeleteObject(job);
            }
            job.ProgressArg.Status = InfoMessage.Finished;
            SendResult(job, CasArchiveCommand.Result, false);
            SendQueue(job, CasArchiveCommand.QueueRemove);
        }

        private void ProcessRequest(CasArchiveJob job)
        {
            // Accept sets Approved, Reject sets Rejected and Delete removes the request. An
            // unknown GUID or a missing project does nothing, but the job still leaves the queue.
            if (OwnerProject != null && !string.IsNullOrEmpty(job.RequestGUID))
            {
                MtsRequest request = OwnerDatabase.RequestGetByGuid(job.RequestGUID);
                if (request != null)
                {
                    // The request gets the project's request manager before it is deleted or
                    // updated.
                    request.Manager = OwnerProject.RequestManager;
                    if (job.Task == CasArchiveCommand.RequestDelete)
                        request.Delete();
                    else
                        OwnerDatabase.RequestUpdateStatus(job.Task == CasArchiveCommand.RequestAccept ? RequestStatus.Approved : RequestStatus.Rejected, request);
                }
            }
            SendQueue(job, CasArchiveCommand.QueueRemove);
        }

        /// <summary>
        /// Moves the project's files off a disk (its serial is the job's DiskSerialNumber), object
        /// by object, to the server's other active disk with the most usable free space; the
        /// objects' archived paths follow, and so do those of the objects sharing the file. The
        /// disk is marked Removed when the job is a RemoveDisk and all went.
        /// </summary>
        private void ProcessMoveContents(CasArchiveJob job)
        {
            MtsArchiverServerInfo own = OwnServerInfo;
            MtsDisk source = own == null || own.DiskList == null ? null : own.DiskList.GetDiskBySerialNumber(job.DiskSerialNumber);
            // An unknown disk or a missing database ends the job with only a queue removal and no
            // MoveResult.
            if (source == null || OwnerDatabase == null)
            {
                SendQueue(job, CasArchiveCommand.QueueRemove);
                return;
            }
            // All disks of this server are measured first, so the choice of target below uses
            // current free space.
            foreach (MtsDisk d in own.DiskList)
                updateDiskSize(d);
            bool allMoved = true;
            foreach (object id in OwnerDatabase.ObjectGetOnArchiveDisk(source.SerialNumber))
            {
                // Cancellation is checked before each object. Stopping counts as not all moved, so
                // a RemoveDisk job keeps the disk.
                if (m_blnCancelMoveContens)
                {
                    allMoved = false;
                    break;
                }
                // The target is chosen again for each object, because each move changes free
                // space. Example: with B at 50 GB and C at 80 GB usable, C is chosen; once C falls
                // below B, the next object goes to B. Only active disks other than the source
                // count, and no such disk gives NotActive.
                MtsDisk target = null;
                foreach (MtsDisk d in own.DiskList)
                    if (d.SerialNumber != source.SerialNumber && d.State == MtsDiskState.Active && (target == null || d.UsableFreeSpace > target.UsableFreeSpace))
                        target = d;
                MoveDiskStatus status = target == null ? MoveDiskStatus.NotActive : moveObject(job, OwnerDatabase.ObjectGet(Convert.ToInt32(id)), source, target);
                if (status != MoveDiskStatus.OK)
                {
                    allMoved = false;
                    MultiArchiver.WriteLog(this, "Move " + id + " from " + source.Name + ": " + status, EventLogEntryType.Warning);
                }
            }
            // The disk is marked Removed and the server entry saved only when every object moved
            // and nothing was cancelled; MoveContents leaves the disk state alone.
            if (job.Task == CasArchiveCommand.RemoveDisk && allMoved)
            {
                source.State = MtsDiskState.Removed;
                OwnerProject.ArchiveProject.SaveArchiveServer(own);
            }
            SendResult(job, CasArchiveCommand.MoveResult, false);
            SendQueue(job, CasArchiveCommand.QueueRemove);
        }

        /// <summary>
        /// Moves an object's archived file from source to target (a disk of this server) keeping
        /// its place under the disk, and records the new place.
        /// </summary>
        private MoveDiskStatus moveObject(CasArchiveJob job, CasObject obj, MtsDisk source, MtsDisk target)
        {
            // The checks run in order: a loaded object, then an active target, then a target
            // listed among this server's disks.
            if (obj == null)
                return MoveDiskStatus.InvalidObject;
            if (target.State != MtsDiskState.Active)
                return MoveDiskStatus.NotActive;
            if (OwnServerInfo.DiskList.GetDiskBySerialNumber(target.SerialNumber) == null)
                return MoveDiskStatus.NotOnMe;
            obj.OwnerProject = OwnerProject;
            obj.LoadMetadata();
            string oldLocal = obj.Metadata.GetString((int)MtFld.MTFLD_ARCHIVED_SOURCE_PATH);
            // The object must say it lies on the source disk, and its local path must start with
            // the disk name (ignoring case) and exist; otherwise the result is InvalidObject.
            if (obj.Metadata.GetLong((int)MtFld.MTFLD_SOURCE_DISK_SERIAL_NUMBER) != source.SerialNumber || string.IsNullOrEmpty(oldLocal)
                || !oldLocal.StartsWith(source.Name, StringComparison.OrdinalIgnoreCase) || !File.Exists(oldLocal))
                return MoveDiskStatus.InvalidObject;
            // The file must fit into the target's usable free space, not its raw free space.
            if (new FileInfo(oldLocal).Length > target.UsableFreeSpace)
                return MoveDiskStatus.NotEnoughSpace;
            string oldUNC = obj.Metadata.GetString((int)MtFld.MTFLD_ARCHIVED_SOURCE_UNC);
            // The path below the disk is kept: with source D: and target E:, D:\Arc\a.mxf becomes
            // E:\Arc\a.mxf. The StartsWith check above keeps the Substring in range.
            string newLocal = target.Name + oldLocal.Substring(source.Name.Length);
            // Copied with move true, so the source file is deleted after a good copy; a failed
            // deletion only sets a warning.
            if (!CopyFile(job, oldLocal, newLocal, true))
            {
                SetErrorCode(job, CasMasError.CannotBeCopied);
                return MoveDiskStatus.InvalidObject;
            }
            string newUNC = PathToUNC(newLocal, true);
            obj.Metadata.EnsureAddItem((int)MtFld.MTFLD_ARCHIVED_SOURCE_UNC, newUNC);
            obj.Metadata.EnsureAddItem((int)MtFld.MTFLD_ARCHIVED_SOURCE_PATH, newLocal);
            obj.Metadata.EnsureAddItem((int)MtFld.MTFLD_OWNER_COMPUTER, m_FullComputerName);
            obj.Metadata.EnsureAddItem((int)MtFld.MTFLD_SOURCE_DISK_SERIAL_NUMBER, target.SerialNumber);
            // The offline state is checked before the save, so it is stored in the same save as
            // the new paths.
            checkOfflineStateAfterMove(obj);
            obj.Metadata.Save(false);
            // Other objects that share the file are found by its old share path, so they are
            // updated only when that path was recorded.
            if (!string.IsNullOrEmpty(oldUNC))
            {
                updateOtherObjectsWithSameSourceFileAsPrimary(obj, oldUNC, newUNC, newLocal, target);
                updateOtherObjectsWithSameSourceFile(obj, oldUNC, newUNC, newLocal, target);
            }
            // Both disks change size: the source gains free space and the target loses it.
            updateDiskSize(source);
            updateDiskSize(target);
            return MoveDiskStatus.OK;
        }

        #endregion

        #region client messages

        private void SendPackage(ElnenorConnection conn, CasArchivePackage package)
        {
            // With no connection or no talker, the package is dropped without notice.
            if (conn == null || Talker == null)
                return;
            // Every send of this manager takes this lock, so each command goes out whole, whether
            // the worker thread or another caller sends it.
            lock (m_SynchSendResult)
            {
                CasCommand cmd = new CasCommand(CasCommandTypes.ArchiveCommand, MtsConverter.ToByteArray(package));
                Talker.Send(conn, cmd);
            }
        }

        /// <summary>
        /// Tells the client the job's place in the queue (QueueAdd with its progress, QueueRemove,
        /// Canceled).
        /// </summary>
        public void SendQueue(CasArchiveJob job, CasArchiveCommand command)
        {
            SendQueue(job, command, true);
        }

        /// <summary>With checkStatus false the notice goes even while nothing changed.</summary>
        public void SendQueue(CasArchiveJob job, CasArchiveCommand command, bool checkStatus)
        {
            if (job == null)
                return;
            // While m_blnCanceling is set, QueueAdd notices are held back unless checkStatus is
            // false; QueueRemove and Canceled always go. SendProgressByRate passes false, so
            // progress still reaches the client.
            if (checkStatus && m_blnCanceling && command == CasArchiveCommand.QueueAdd)
                return;
            CasArchivePackage package = new CasArchivePackage();
            package.Type = command;
            package.Job = job;
            SendPackage(m_OwnerElnenorConnection, package);
        }

        /// <summary>Answers a client request at once (no disk, server full, already queued...).</summary>
        public void SendResponse(ElnenorConnection conn, CasArchiveJob job, CasArchiveCommand command)
        {
            CasArchivePackage package = new CasArchivePackage();
            package.Type = command;
            package.Job = job;
            // Without a given connection, the answer goes to the owner connection.
            SendPackage(conn ?? m_OwnerElnenorConnection, package);
        }

        /// <summary>
        /// Sends the job's outcome (the command says which: Result, SetProxyResult...). With
        /// toAll every connection of the project hears it.
        /// </summary>
        public void SendResult(CasArchiveJob job, CasArchiveCommand command, bool toAll)
        {
            if (job == null)
                return;
            CasArchivePackage package = new CasArchivePackage();
            package.Type = command;
            package.Job = job;
            if (!toAll)
            {
                SendPackage(m_OwnerElnenorConnection, package);
                return;
            }
            // Every connection with the owner connection's project ID gets the same package, the
            // owner included.
            for (int i = 0; i < Talker.ElnenorConnections.Count; i++)
            {
                ElnenorConnection c = Talker.ElnenorConnections[i];
                if (c != null && c.ProjectID == m_OwnerElnenorConnection.ProjectID)
                    SendPackage(c, package);
            }
        }

        public void SendRetrieveResult(CasArchiveJob job)
        {
            SendResult(job, CasArchiveCommand.RetrieveResult, false);
        }

        /// <summary>
        /// Progress of the current copy as a percentage, sent at most twice a second or when the
        /// percentage changes by 5.
        /// </summary>
        private void SendProgressByRate(CasArchiveJob job, long total, long transferred)
        {
            if (job == null || job.ProgressArg == null)
                return;
            // Example: 512 MB of 2 GB transferred gives 25. A total of 0 or less gives 0, and the
            // value never goes above 100.
            int percent = total <= 0 ? 0 : (int)Math.Min(100, transferred * 100 / total);
            // Current is updated on every call, even when no notice is sent.
            job.ProgressArg.Current = percent;
            DateTime now = DateTime.Now;
            // A notice is skipped only when all three hold: under 500 ms since the last one, under
            // 5 points of change, and below 100. For example, with 20% sent 300 ms ago, 23% is
            // skipped and 25% is sent; 100% is always sent.
            if ((now - m_LastProgressSent).TotalMilliseconds < 500 && Math.Abs(percent - m_LastProgressPercent) < 5 && percent < 100)
                return;
            m_LastProgressSent = now;
            m_LastProgressPercent = percent;
            SendQueue(job, CasArchiveCommand.QueueAdd, false);
        }

        private void SendProjectStatistics(CasProjectStatistics statistics)
        {
            // The statistics travel in the package's Tag, with no job.
            CasArchivePackage package = new CasArchivePackage();
            package.Type = CasArchiveCommand.ProjectStatistics;
            package.Tag = statistics;
            SendPackage(m_OwnerElnenorConnection, package);
        }

        /// <summary>Tells the client an attachment was added (add) or removed.</summary>
        public void SendRemoveOrAddFromAttachments(CasArchiveJob job, bool add)
        {
            CasArchivePackage package = new CasArchivePackage();
            package.Type = add ? CasArchiveCommand.AddToAttachments : CasArchiveCommand.RemoveFromAttachments;
            package.Job = job;
            SendPackage(m_OwnerElnenorConnection, package);
        }

        #endregion

        #region job state helpers

        public static void SetErrorCode(CasArchiveJob job, CasMasError code)
        {
            if (job == null)
                return;
            // The code is set even when it is None, but then the message is left as it was. Any
            // other code replaces the message with the language text looked up by the enum's type
            // name and the code's name.
            job.ErrorCode = code;
            if (job.ProgressArg != null && code != CasMasError.None)
                job.ProgressArg.Message = new MtsInfoMessageArg(CasLang.GetStatement(typeof(CasMasError).Name, code.ToString()));
        }

        public static void SetWarning(CasArchiveJob job, MtsServerWarnings warning)
        {
            if (job == null || job.ProgressArg == null)
                return;
            // Only the message changes; ErrorCode stays, so a job with a warning still counts as a
            // success.
            job.ProgressArg.Message = new MtsInfoMessageArg(CasLang.GetStatement(typeof(MtsServerWarnings).Name, warning.ToString()));
        }

        /// <summary>
        /// Removes the object the client stored for a job that will not complete (a new archive
        /// object without files).
        /// </summary>
        public void DeleteObject(CasArchiveJob job)
        {
            // Acts only on a new object of an Archive task; any other task, or a file that is not
            // new, leaves the object alone.
            if (job == null || OwnerDatabase == null || job.FileCreationType != CasFileCreationType.New || job.Task != CasArchiveCommand.Archive)
                return;
            try
            {
                CasObject obj = string.IsNullOrEmpty(job.ObjectGUID) ? null : OwnerDatabase.ObjectGet(job.ObjectGUID);
                // An ExistingObjectID of 1 or more means the client reused an object, and that
                // object is kept.
                if (obj != null && (job.ExistingObjectID < 1))
                    obj.Delete(true);
            }
            catch (Exception ex)
            {
                // Failures are logged as warnings, so cleanup never stops the error reporting that
                // follows it.
                MultiArchiver.WriteLog(this, "DeleteObject: " + ex.Message, EventLogEntryType.Warning);
            }
        }

        /// <summary>
        /// Marks the job (and the object, when given) as archived offline (tape) unless the
        /// disk is a plain local one.
        /// </summary>
        private void addOfflineMetadata(CasObject obj, CasArchiveJob job, bool localPath)
        {
            bool offline = false;
            try
            {
                // Offline means the current disk, which need not be the job's disk, is listed in
                // the project's offline disk set. Any exception in this lookup leaves the value
                // false.
                offline = CurrentDisk != null && OwnerProject != null && OwnerProject.ArchiveProject.DiskSetList.OfflineSet != null
                    && OwnerProject.ArchiveProject.DiskSetList.OfflineSet.DiskList[CurrentDisk.GUID] != null;
            }
            catch (Exception)
            {
            }
            // localPath true always clears the flag.
            job.IsOfflineArchive = offline && !localPath;
            if (obj != null && obj.Metadata != null)
                obj.Metadata.AddItem((int)BuiltinFields.Offline, job.IsOfflineArchive);
        }

        /// <summary>
        /// Reads a disk's sizes again and stores them with this server's entry in the project;
        /// what the disk can still take (its archive buffer) is its usable free space.
        /// </summary>
        private void updateDiskSize(MtsDisk disk)
        {
            if (disk == null || string.IsNullOrEmpty(disk.Name) || OwnerProject == null)
                return;
            try
            {
                // A bare drive name gets a trailing backslash for DriveInfo, so E: becomes E:\.
                string root = disk.Name.EndsWith("\\") ? disk.Name : disk.Name + "\\";
                DriveInfo d = new DriveInfo(root);
                // A drive that is not ready keeps its old sizes.
                if (!d.IsReady)
                    return;
                MtsArchiverServerInfo own = OwnerProject.ArchiveProject.ArchiveServerList.OwnServerInfo;
                MtsDisk stored = own.DiskList == null ? null : own.DiskList.GetDiskBySerialNumber(disk.SerialNumber);
                // Both the disk given and this server's stored entry with the same serial are
                // updated; the two may be the same object.
                foreach (MtsDisk x in new[] { disk, stored })
                {
                    if (x == null) continue;
                    x.TotalSize = d.TotalSize;
                    x.FreeSpace = d.AvailableFreeSpace;
                    // The archive buffer is read after total size and free space are set.
                    x.ArchiveBuffer = x.UsableFreeSpace;
                }
                // Saved only when this server lists the disk.
                if (stored != null)
                    OwnerProject.ArchiveProject.SaveArchiveServer(own);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Connects the share of a UNC path with the credentials; 0 when connected or nothing was
        /// needed, else the Win32 error.
        /// </summary>
        public static int ConnectArchiveServerFolder(string path, CasNetConnParam param)
        {
            // A local path or missing credentials need no connection and give 0.
            if (string.IsNullOrEmpty(path) || param == null || !path.StartsWith(@"\\"))
                return 0;
            // Example: \\srv\arc\x\a.mxf splits into srv, arc, x and a.mxf, and \\srv\arc is
            // connected; a path with only a host gives 0.
            string[] parts = path.Substring(2).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2)
                return 0;
            string share = @"\\" + parts[0] + @"\" + parts[1];
            int rc = new CasNetConnecter().Connect(share, param);
            // The two codes the comment names as already connected count as success; any other
            // nonzero code goes back to the caller.
            return rc == 1219 || rc == 85 ? 0 : rc; // already connected
        }

        /// <summary>The share name of a UNC path ("share" of \\host\share\...), or null.</summary>
        public static string GetNetNameFromUNC(string path)
        {
            if (string.IsNullOrEmpty(path) || !path.StartsWith(@"\\"))
                return null;
            // Same split as in ConnectArchiveServerFolder: \\srv\arc\x\a.mxf gives arc, and a path
            // with only a host gives null.
            string[] parts = path.Substring(2).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            return parts.Length >= 2 ? parts[1] : null;
        }

        /// <summary>
        /// Stores the attachment a job copied (to the project of the job) and calls back to tell
        /// the client.
        /// </summary>
        public static void SaveAttachment(CasArchiveJob job, bool silent, MLProject project, Action<CasArchiveJob, bool> notify)
        {
            if (job == null || project == null || project.Database == null)
                return;
            MtsAttachment a = new MtsAttachment();
            a.ObjectID = job.ObjectID;
            // The attachment name falls back to the job's name, the local path to DestinationPath
            // and the share path to ArchiveSourcePath.
            a.Name = string.IsNullOrEmpty(job.AttachmentName) ? job.Name : job.AttachmentName;
            a.Tag = job.AttachmentTag;
            a.FileLocalPath = job.LocalArchiveSourcePath ?? job.DestinationPath;
            a.FileUNCPath = job.AttachmentPath ?? job.ArchiveSourcePath;
            a.DiskSerialNumber = job.DiskSerialNumber;
            a.CreationDateTime = DateTime.Now;
            a.Type = job.AssetType;
            if (job.Fileinfo != null)
                a.FileSize = job.Fileinfo.Length;
            // The new ID is copied to the job, and the client is told, only when the add or update
            // succeeded; silent true keeps the client from being told.
            if (project.Database.ObjectAttachmentAddOrUpdate(a))
            {
                job.AttachmentID = a.ID;
                if (notify != null && !silent)
                    notify(job, true);
            }
        }

        #endregion
    }
}
