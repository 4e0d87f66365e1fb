/*
 * Manages the archive job queue and updates object metadata after files move to another disk.
 * AddAchiveCommand stamps each incoming package with the owner connection, sends a QueueAdd notice
 * and then enqueues the job, reorders the queue through AddTopOfTheQueue, or handles the command
 * at once. CancelItem takes a job out of the running slot and out of the queue, and cancels the
 * trimmer, file copier, edit and MPS transcode. Both rebuild m_ArcQueue between a Reset and a Set
 * of m_MREArchiveController: the queue is drained into an array and re-enqueued in its new order.
 * After a move, the updateOtherObjects helpers rewrite the path, owner computer and disk serial
 * fields of each other object the database lists for the old path, and checkOfflineStateAfterMove
 * refreshes their tape fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.EnterpriseServices;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Text;
using System.Timers;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceProcess;

using Elnenor.Library;
using Elnenor.Library.Database;
using Elnenor.Library.Enums;
using Elnenor.MAM.Media;
using Elnenor.MAM.Services;

using Elnenor.Win32.Network;
using Elnenor.StorageManagement;
using Elnenor.Utility;

using Elnenor.Servers.MPS;

using PridaRex.Classes;
using PridaRex.Classes.Cache_A;

namespace Elnenor.Servers
{
    public partial class CasArchiveServerManager : IDisposable
    {
        /// <summary>
        /// Asks the database for objects whose archived source UNC field matches oldFilePath and
        /// removes objSource's own ID; List.Remove drops one occurrence and does nothing if the ID
        /// is absent. Each object that loads gets its primary source fields pointed at newUNC and
        /// _newLocal, this machine's name and the new disk's serial, and a copy of objSource's tape
        /// state. It is then saved and disposed. IDs for which ObjectGet returns null are skipped
        /// without notice.
        /// </summary>
        private void updateOtherObjectsWithSameSourceFileAsPrimary(CasObject objSource, string oldFilePath, string newUNC, string _newLocal, MtsDisk newDisk)
        {
            List<int> IDList = OwnerDatabase.GetObjectIDListByFilePath(oldFilePath, (int)MtFld.MTFLD_ARCHIVED_SOURCE_UNC);
            IDList.Remove(objSource.ObjectID);
            CasObject otherObject = null;
            foreach (int objId in IDList)
            {
                otherObject = OwnerDatabase.ObjectGet(objId);
                if (otherObject != null)
                {
                    otherObject.LoadMetadata();
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_ARCHIVED_SOURCE_UNC, newUNC);
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_ARCHIVED_SOURCE_PATH, _newLocal);
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_OWNER_COMPUTER, m_FullComputerName);
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_SOURCE_DISK_SERIAL_NUMBER, newDisk.SerialNumber);
                    // Runs before Save so the copied tape fields are written in the same save. The
                    // helper only edits metadata and never saves.
                    checkOfflineStateAfterMove(otherObject, objSource);
                    otherObject.Metadata.Save(false);
                    otherObject.Dispose();
                }
            }
        }

        /// <summary>
        /// Looks up objects by the double-copy proxy UNC field but rewrites their archived web
        /// proxy UNC, path and MPEG disk serial. Unlike the source-file helpers, it leaves the
        /// owner computer and the tape state as they are.
        /// </summary>
        private void updateOtherObjectsWithSameProxyFileAsPrimary(CasObject objSource, string oldFilePath, string newUNC, string _newLocal, MtsDisk newDisk)
        {
            List<int> IDList = OwnerDatabase.GetObjectIDListByFilePath(oldFilePath, (int)MtFld.MTFLD_DOUBLE_COPY_SOURCE_PROXY_FILE_UNC);
            IDList.Remove(objSource.ObjectID);
            CasObject otherObject = null;
            foreach (int objId in IDList)
            {
                otherObject = OwnerDatabase.ObjectGet(objId);
                if (otherObject != null)
                {
                    otherObject.LoadMetadata();
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_ARCHIVED_WEBPROXY_UNC, newUNC);
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_ARCHIVED_WEBPROXY_PATH, _newLocal);
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_SOURCE_DISK_SERIAL_NUMBER_FOR_MPEG, newDisk.SerialNumber);
                    otherObject.Metadata.Save(false);
                    otherObject.Dispose();
                }
            }
        }


        /// <summary>
        /// Finds objects whose double-copy source UNC equals oldFilePath and copies obj's current
        /// primary source metadata into their double-copy fields. The values are read from obj's
        /// metadata, not from newUNC or _newLocal, so obj must already hold its post-move archived
        /// source UNC, path, owner computer and disk serial when this runs.
        /// </summary>
        private void updateOtherObjectsWithSameDoubleCopyFileAsPrimarySource(CasObject objSource, string oldFilePath, string newUNC, string _newLocal, MtsDisk newDisk, CasObject obj)
        {
            List<int> IDList = OwnerDatabase.GetObjectIDListByFilePath(oldFilePath, (int)MtFld.MTFLD_DOUBLE_COPY_SOURCE_FILE_UNC);
            IDList.Remove(objSource.ObjectID);
            CasObject otherObject = null;
            foreach (int objId in IDList)
            {
                otherObject = OwnerDatabase.ObjectGet(objId);
                if (otherObject != null)
                {
                    otherObject.LoadMetadata();
                    string _pathUNC = obj.Metadata.GetString((int)MtFld.MTFLD_ARCHIVED_SOURCE_UNC);
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_DOUBLE_COPY_SOURCE_FILE_UNC, _pathUNC);
                    // The file name is derived from the UNC. For example, \\host\share\clip.mxf
                    // gives clip.mxf.
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_DOUBLE_COPY_SOURCE_FILE_NAME, Path.GetFileName(_pathUNC));
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_DOUBLE_COPY_SOURCE_LOCAL_PATH, obj.Metadata.GetString((int)MtFld.MTFLD_ARCHIVED_SOURCE_PATH));
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_DOUBLE_COPY_OWNER_COMPUTER, obj.Metadata.GetString((int)MtFld.MTFLD_OWNER_COMPUTER));
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_DOUBLE_COPY_SOURCE_DISK_SERIAL_NUMBER, obj.Metadata.GetString((int)MtFld.MTFLD_SOURCE_DISK_SERIAL_NUMBER));
                    checkOfflineStateAfterMove(otherObject, objSource);
                    otherObject.Metadata.Save(false);
                    otherObject.Dispose();
                }
            }
        }

        /// <summary>
        /// Finds objects whose archived web proxy UNC equals oldFilePath and fills their
        /// double-copy proxy fields. The UNC and file name come from oldFilePath, and the local
        /// path and MPEG disk serial are read from obj's web proxy metadata. No tape-state refresh
        /// is done.
        /// </summary>
        private void updateOtherObjectsWithSameDoubleCopyProxyFileAsPrimarySource(CasObject objSource, string oldFilePath, string newUNC, string _newLocal, MtsDisk newDisk, CasObject obj)
        {
            List<int> IDList = OwnerDatabase.GetObjectIDListByFilePath(oldFilePath, (int)MtFld.MTFLD_ARCHIVED_WEBPROXY_UNC);
            IDList.Remove(objSource.ObjectID);
            CasObject otherObject = null;
            foreach (int objId in IDList)
            {
                otherObject = OwnerDatabase.ObjectGet(objId);
                if (otherObject != null)
                {
                    otherObject.LoadMetadata();
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_DOUBLE_COPY_SOURCE_PROXY_FILE_UNC, oldFilePath);
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_DOUBLE_COPY_SOURCE_PROXY_FILE_NAME, Path.GetFileName(oldFilePath));
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_DOUBLE_COPY_SOURCE_PROXY_LOCAL_PATH, obj.Metadata.GetString((int)MtFld.MTFLD_ARCHIVED_WEBPROXY_PATH));
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_DOUBLE_COPY_SOURCE_PROXY_DISK_SERIAL_NUMBER, obj.Metadata.GetString((int)MtFld.MTFLD_SOURCE_DISK_SERIAL_NUMBER_FOR_MPEG));
                    otherObject.Metadata.Save(false);
                    otherObject.Dispose();
                }
            }
        }

        /// <summary>
        /// Objects whose double-copy source UNC equals oldFilePath get their double-copy source
        /// UNC, file name, local path, owner computer and disk serial set from the new location.
        /// They then take objSource's tape state before the save.
        /// </summary>
        private void updateOtherObjectsWithSameSourceFile(CasObject objSource, string oldFilePath, string newUNC, string _newLocal, MtsDisk newDisk)
        {
            List<int> IDList = OwnerDatabase.GetObjectIDListByFilePath(oldFilePath, (int)MtFld.MTFLD_DOUBLE_COPY_SOURCE_FILE_UNC);
            IDList.Remove(objSource.ObjectID);
            CasObject otherObject = null;
            foreach (int objId in IDList)
            {
                otherObject = OwnerDatabase.ObjectGet(objId);
                if (otherObject != null)
                {
                    otherObject.LoadMetadata();
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_DOUBLE_COPY_SOURCE_FILE_UNC, newUNC);
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_DOUBLE_COPY_SOURCE_FILE_NAME, Path.GetFileName(newUNC));
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_DOUBLE_COPY_SOURCE_LOCAL_PATH, _newLocal);
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_DOUBLE_COPY_OWNER_COMPUTER, m_FullComputerName);
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_DOUBLE_COPY_SOURCE_DISK_SERIAL_NUMBER, newDisk.SerialNumber);
                    checkOfflineStateAfterMove(otherObject, objSource);
                    otherObject.Metadata.Save(false);
                    otherObject.Dispose();
                }
            }
        }

        /// <summary>
        /// Double-copy proxy version of the same pattern: the lookup field and the rewritten fields
        /// both belong to the double-copy proxy set. The file name is derived again from newUNC so
        /// that it stays in step with the UNC.
        /// </summary>
        private void updateOtherObjectsWithSameProxyFile(CasObject objSource, string oldFilePath, string newUNC, string _newLocal, MtsDisk newDisk)
        {
            List<int> IDList = OwnerDatabase.GetObjectIDListByFilePath(oldFilePath, (int)MtFld.MTFLD_DOUBLE_COPY_SOURCE_PROXY_FILE_UNC);
            IDList.Remove(objSource.ObjectID);
            CasObject otherObject = null;
            foreach (int objId in IDList)
            {
                otherObject = OwnerDatabase.ObjectGet(objId);
                if (otherObject != null)
                {
                    otherObject.LoadMetadata();
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_DOUBLE_COPY_SOURCE_PROXY_FILE_UNC, newUNC);
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_DOUBLE_COPY_SOURCE_PROXY_FILE_NAME, Path.GetFileName(newUNC));
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_DOUBLE_COPY_SOURCE_PROXY_LOCAL_PATH, _newLocal);
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_DOUBLE_COPY_SOURCE_PROXY_DISK_SERIAL_NUMBER, newDisk.SerialNumber);
                    otherObject.Metadata.Save(false);
                    otherObject.Dispose();
                }
            }
        }

        /// <summary>
        /// Looks up by archived source UNC and rewrites the primary source fields the same way
        /// updateOtherObjectsWithSameSourceFileAsPrimary does, including the tape-state copy from
        /// objSource.
        /// </summary>
        private void updateOtherObjectsWithSameDoubleCopyFile(CasObject objSource, string oldFilePath, string newUNC, string _newLocal, MtsDisk newDisk)
        {
            List<int> IDList = OwnerDatabase.GetObjectIDListByFilePath(oldFilePath, (int)MtFld.MTFLD_ARCHIVED_SOURCE_UNC);
            IDList.Remove(objSource.ObjectID);
            CasObject otherObject = null;
            foreach (int objId in IDList)
            {
                otherObject = OwnerDatabase.ObjectGet(objId);
                if (otherObject != null)
                {
                    otherObject.LoadMetadata();
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_ARCHIVED_SOURCE_UNC, newUNC);
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_ARCHIVED_SOURCE_PATH, _newLocal);
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_OWNER_COMPUTER, m_FullComputerName);
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_SOURCE_DISK_SERIAL_NUMBER, newDisk.SerialNumber);
                    checkOfflineStateAfterMove(otherObject, objSource);
                    otherObject.Metadata.Save(false);
                    otherObject.Dispose();
                }
            }
        }

        /// <summary>
        /// Looks up by archived web proxy UNC and rewrites the web proxy UNC, path and MPEG disk
        /// serial to the new location. Tape fields are not touched.
        /// </summary>
        private void updateOtherObjectsWithSameDoubleCopyProxyFile(CasObject objSource, string oldFilePath, string newUNC, string _newLocal, MtsDisk newDisk)
        {
            List<int> IDList = OwnerDatabase.GetObjectIDListByFilePath(oldFilePath, (int)MtFld.MTFLD_ARCHIVED_WEBPROXY_UNC);
            IDList.Remove(objSource.ObjectID);
            CasObject otherObject = null;
            foreach (int objId in IDList)
            {
                otherObject = OwnerDatabase.ObjectGet(objId);
                if (otherObject != null)
                {
                    otherObject.LoadMetadata();
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_ARCHIVED_WEBPROXY_UNC, newUNC);
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_ARCHIVED_WEBPROXY_PATH, _newLocal);
                    otherObject.Metadata.EnsureAddItem((int)MtFld.MTFLD_SOURCE_DISK_SERIAL_NUMBER_FOR_MPEG, newDisk.SerialNumber);
                    otherObject.Metadata.Save(false);
                    otherObject.Dispose();
                }
            }
        }

        /// <summary>
        /// Takes the tape state from objSource instead of checking obj itself, so every object that
        /// shares a moved file ends up with the same tape flag as the object that moved. Only
        /// metadata changes here; the caller must save.
        /// </summary>
        private void checkOfflineStateAfterMove(CasObject obj, CasObject objSource)
        {
            // If any one of the four primary or secondary, source or proxy checks reports tape,
            // the object counts as archived on tape.
            bool bTape = objSource.IsPrimarySourceOnTape(OwnServerInfo) ||
                objSource.IsPrimaryProxyOnTape(OwnServerInfo) ||
                objSource.IsSecondarySourceOnTape(OwnServerInfo) ||
                objSource.IsSecondaryProxyOnTape(OwnServerInfo);

            //원래 잘못된 타이프를 그대로 가진체 다른 디스크로 이동될 수도 있다.
            if (bTape)
            {
                // Copies only the tape ID, volume name and archive time from objSource. Whatever
                // cartridge ID and cartridge name obj already holds are kept.
                obj.Metadata.AddItem((int)MtFld.MTFLD_IS_ARCHIVED_ON_TAPE, true);
                obj.Metadata.AddItem((int)MtFld.MTFLD_TAPE_ID, objSource.Metadata.GetString((int)MtFld.MTFLD_TAPE_ID));
                obj.Metadata.AddItem((int)MtFld.MTFLD_TAPE_VOLUME_NAME, objSource.Metadata.GetString((int)MtFld.MTFLD_TAPE_VOLUME_NAME));
                obj.Metadata.AddItem((int)MtFld.MTFLD_TIME_OF_ARCHIVED_ON_TAPE, objSource.Metadata.GetDateTime((int)MtFld.MTFLD_TIME_OF_ARCHIVED_ON_TAPE));
            }
            else
            {
                // When nothing is on tape, the flag is set to false and all four tape identity
                // fields are deleted, so tape IDs from before the move do not remain.
                obj.Metadata.AddItem((int)MtFld.MTFLD_IS_ARCHIVED_ON_TAPE, false);
                obj.Metadata.DeleteItem((int)MtFld.MTFLD_TAPE_ID);
                obj.Metadata.DeleteItem((int)MtFld.MTFLD_TAPE_VOLUME_NAME);
                obj.Metadata.DeleteItem((int)MtFld.MTFLD_TAPE_CARTRIDGE_ID);
                obj.Metadata.DeleteItem((int)MtFld.MTFLD_TAPE_CARTRIDGE_NAME);
                // TIME_OF_ARCHIVED_ON_TAPE Doesn't Needed To Be Deleted Although It Doesn't Have Information Needed.
                // Do Not Use The Value When MTFLD_IS_ARCHIVED_ON_TAPE is false.
            }
        }

        /// <summary>
        /// Works out the tape state from obj's own locations. When obj is on tape, it fills in the
        /// tape identity from the archive backend: a non-virtual tape gets the temporary cartridge
        /// ID from CasStatics in both the tape ID field and the cartridge ID field. A virtual tape
        /// gets the serial number and volume name reported by the CacheA service.
        /// </summary>
        private void checkOfflineStateAfterMove(CasObject obj)
        {
            bool bTape = obj.IsPrimarySourceOnTape(OwnServerInfo) ||
                obj.IsPrimaryProxyOnTape(OwnServerInfo) ||
                obj.IsSecondarySourceOnTape(OwnServerInfo) ||
                obj.IsSecondaryProxyOnTape(OwnServerInfo);

            if (bTape)
            {
                // InitializeOfflineArchiver(true) runs before any ID is written. The real
                // cartridge is not known at this point, so the CasStatics temporary ID is stored.
                var virtualTape = isVirtualTape();
                if(!virtualTape)
                {
                    OwnerProject.ArchiveProject.InitializeOfflineArchiver(true);
                    obj.Metadata.AddItem((int)MtFld.MTFLD_TAPE_ID, CasStatics.XenDataTempCartridgeID);
                    obj.Metadata.AddItem((int)MtFld.MTFLD_TAPE_CARTRIDGE_ID, CasStatics.XenDataTempCartridgeID);
                } else
                {
                    // If the service is null, this branch writes nothing and execution continues
                    // to mark the object as on tape, with no tape ID or volume name.
                    CacheAService service = OwnerProject.ArchiveProject.CacheASevice;
                    if (service != null)
                    {
                        CacheAGenericResult result = null;
                        // Logs in only when the service is not already logged in. A null login
                        // result, or an error value above zero, returns from the whole method,
                        // leaving IS_ARCHIVED_ON_TAPE and the archive time as they were.
                        if (!service.isLoggedin)
                        {
                            result = service.Login();
                            if (result == null)
                                return;
                            if (result.error > 0)
                                return;
                        }
                        // A null status, or a status with no volume name, also returns early and
                        // changes no tape field. Only a medium that reports a volume name is
                        // recorded.
                        var status = service.GetMediumStatus();
                        if (status == null)
                            return;
                        else if (status.medium_volume_name == null)
                            return;
                        obj.Metadata.AddItem((int)MtFld.MTFLD_TAPE_ID, status.medium_serial_number);
                        obj.Metadata.AddItem((int)MtFld.MTFLD_TAPE_VOLUME_NAME, status.medium_volume_name);
                    }
                }

                // Reached for a non-virtual tape, for a null service, or after a successful medium
                // query.
                obj.Metadata.AddItem((int)MtFld.MTFLD_IS_ARCHIVED_ON_TAPE, true);

                // Prefers the database server's clock. DateTime.MinValue is treated as a failed
                // read and replaced by the local DateTime.Now.
                DateTime timeArchived = OwnerDatabase.GetServerDateTime();
                if (timeArchived == DateTime.MinValue) timeArchived = DateTime.Now;
                obj.Metadata.AddItem((int)MtFld.MTFLD_TIME_OF_ARCHIVED_ON_TAPE, timeArchived);
            }
            else
            {
                // Clears the same four tape identity fields as the two-argument overload.
                obj.Metadata.AddItem((int)MtFld.MTFLD_IS_ARCHIVED_ON_TAPE, false);
                obj.Metadata.DeleteItem((int)MtFld.MTFLD_TAPE_ID);
                obj.Metadata.DeleteItem((int)MtFld.MTFLD_TAPE_VOLUME_NAME);
                obj.Metadata.DeleteItem((int)MtFld.MTFLD_TAPE_CARTRIDGE_ID);
                obj.Metadata.DeleteItem((int)MtFld.MTFLD_TAPE_CARTRIDGE_NAME);
                // TIME_OF_ARCHIVED_ON_TAPE Doesn't Needed To Be Deleted Although It Doesn't Have Information Needed.
                // Do Not Use The Value When MTFLD_IS_ARCHIVED_ON_TAPE is false.
            }
        }

        /// <summary>
        /// CancelItem을 하면 MPS에도 Cancel 시킴.
        /// </summary>
        /// <param name="Job"></param>
        public void CancelMPSJob(CasArchiveJob Job)
        {
            // Sends a cancel for Job to each connection on the MPS port, not only the first one
            // found, tagged with the owner connection's ID. Exceptions are written to the
            // MultiArchiver log and not rethrown, so CancelItem goes on with the local cancel even
            // when the MPS call fails.
            try
            {
                ElnenorConnection msConn = null;

                for (int i = 0; i < Talker.ElnenorConnections.Count; i++)
                {
                    msConn = Talker.ElnenorConnections[i];
                    if (msConn.Port == (int)ElnenorPort.MTPORT_MPS)
                    {
                        MPSHelper.CancelArchiveTranscode(OwnerElnenorConnection.ConnectionID, Job, Talker, msConn);
                    }
                }
            }
            catch (Exception ex)
            {
                MultiArchiver.WriteLog(this, string.Format("Cancel MPS Job: {0}", ex.ToString()), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Marks a job canceled in place by setting both Task and Type to Canceled. After this,
        /// later checks on either field, such as the Retrieve test in CancelItem or the Task match
        /// in IsItemExist, no longer see the original command. ProgressArg and its Message are
        /// updated only when they are present.
        /// </summary>
        public static void SetJobCanceled(CasArchiveJob Job)
        {
            Job.Task = CasArchiveCommand.Canceled;
            Job.Type = CasArchiveCommand.Canceled;
            if (Job.ProgressArg != null)
            {
                Job.ProgressArg.Status = InfoMessage.Canceled;
                if (Job.ProgressArg.Message != null)
                    Job.ProgressArg.Message.InfoMsg = InfoMessage.Canceled;
            }
        }

        /// <summary>
        /// Cancels one job wherever it is. It asks MPS to cancel, marks LastJob if it is the same
        /// job, stops the running work if CurrentJob matches, and removes matching entries from the
        /// queue. Non-matching jobs are put back in their original order between the Reset and the
        /// Set. A null job returns at once, and exceptions are passed to the application informer.
        /// </summary>
        public void CancelItem(CasArchiveJob Job)
        {
            try
            {
                if (Job == null)
                    return;

                CancelMPSJob(Job);

                // LastJob is only marked canceled; no result is sent for it.
                if (LastJob != null && LastJob.JobID == Job.JobID) SetJobCanceled(LastJob);

                m_MREArchiveController.Reset();

                Object[] arrayQueue = m_ArcQueue.ToArray();
                m_ArcQueue.Clear();

                // m_blnCanceling stays raised for the whole block whenever a job is running, even
                // if it is not the job being canceled.
                if (CurrentJob != null)
                {
                    m_blnCanceling = true;

                    if (CurrentJob.JobID == Job.JobID)
                    {
                        m_blnCancelMoveContens = true;

                        // Only one copy engine is canceled: the trimmer when the job trims,
                        // otherwise the plain file copier. A Join job with an edit in progress
                        // also has its edit canceled.
                        if (CurrentJob.Trim != MtsTrimMode.NoTrim)
                        {
                            m_Trimmer.Cancel();
                        }
                        else
                        {
                            m_FileCopyClass.Cancel();
                        }

                        if (CurrentJob.Task == CasArchiveCommand.Join && m_edit != null)
                        {
                            m_edit.Cancel();
                        }

                        SetErrorCode(CurrentJob, CasMasError.OperationCanceled);

                        // The Type test must run before SetJobCanceled, which overwrites Type with
                        // Canceled. Retrieve jobs send their result back. Other jobs have their
                        // object deleted first and are marked canceled afterwards.
                        if (CurrentJob.Type == CasArchiveCommand.Retrieve)
                        {
                            SetJobCanceled(CurrentJob);
                            SendRetrieveResult(CurrentJob);
                        }
                        else
                        {
                            DeleteObject(CurrentJob);
                            SetJobCanceled(CurrentJob);
                        }
                    }

                    m_blnCanceling = false;

                }

                // Queued jobs that match are treated like the running job, get a Canceled queue
                // notice, and are dropped by skipping the re-enqueue. For example, the queue [A,
                // target, C] becomes [A, C].
                foreach (CasArchiveJob dsJob in arrayQueue)
                {
                    if (dsJob.JobID == Job.JobID)
                    {
                        SetErrorCode(dsJob, CasMasError.OperationCanceled);

                        if (dsJob.Type == CasArchiveCommand.Retrieve)
                        {
                            SetJobCanceled(dsJob);
                            SendRetrieveResult(dsJob);
                        }
                        else
                        {
                            DeleteObject(dsJob);
                            SetJobCanceled(dsJob);
                        }

                        //Canceled 를 보낼 수 있도록 임시
                        SendQueue(dsJob, CasArchiveCommand.Canceled);

                        continue;
                    }

                    m_ArcQueue.Enqueue(dsJob);
                }
                
                // The controller is set again only after the queue has been rebuilt.
                m_MREArchiveController.Set();
            }
            catch (Exception ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(ex));
            }
        }

        /// <summary>
        /// With checkLocalState true, a local server returns the path unchanged and only a
        /// non-local one converts it through m_NetworkResourceFinder. With checkLocalState false,
        /// the conversion always happens.
        /// </summary>
        private string PathToUNC(string path, bool checkLocalState)
        {
            if (checkLocalState)
            {
                if (!m_isLocal)
                {
                    return m_NetworkResourceFinder.PathToUNC(path);
                }

                return path;
            }

            return m_NetworkResourceFinder.PathToUNC(path);
        }

        /// <summary>
        /// 큐에 새로운 작업을 넣는다.
        /// </summary>
        /// <param name="objTalker"></param>
        /// <param name="elnenorConn"></param>
        /// <param name="package"></param>
        public void AddAchiveCommand(CasTalker objTalker, ElnenorConnection elnenorConn, CasArchivePackage package)
        {
            package.Job.ConnectionID = m_OwnerElnenorConnection.ConnectionID;
            package.Job.OwnerComputerName = m_OwnerElnenorConnection.ComputerName;
            package.Job.Task = package.Job.Type;
            package.Job.ProgressArg.Status = InfoMessage.Waiting;


            // Each package first has its connection ID and owner computer name overwritten with
            // the owner connection's, its Task copied from Type, and its progress set to Waiting;
            // the switch then decides where it goes. For most queued commands, ValidType only
            // controls the QueueAdd notice and the job is enqueued either way. Commands with no
            // case are ignored.
            switch (package.Type)
            {
                case CasArchiveCommand.Delete:
                    // Delete and Retrieve are placed by AddTopOfTheQueue before validation, so an
                    // invalid job is still queued; only its progress task and notice are skipped.
                    AddTopOfTheQueue(package.Job, CasArchiveCommand.Delete, false);
                    if (!ValidType(package.Job))
                        return;
                    package.Job.ProgressArg.Task = InfoMessage.Delete;
                    SendQueue(package.Job, CasArchiveCommand.QueueAdd);
                    break;

                case CasArchiveCommand.Cancel:
                    CancelItem(package.Job);
                    break;

                case CasArchiveCommand.Retrieve:
                    AddTopOfTheQueue(package.Job, CasArchiveCommand.Retrieve, false);
                    if (!ValidType(package.Job))
                        return;
                    package.Job.ProgressArg.Task = InfoMessage.RetrieveRequest;
                    SendQueue(package.Job, CasArchiveCommand.QueueAdd);
                    break;

                case CasArchiveCommand.Archive:
                    // The first Archive request with no current disk picks one. If none is
                    // available, the job's object is deleted, the sender gets NoDiskToArchive, and
                    // nothing is queued. Once a disk is chosen, all archivers are started.
                    if (CurrentDisk == null)
                    {
                        CurrentDisk = getArchiveDisk(package.Job);
                        if (CurrentDisk == null)
                        {
                            DeleteObject(package.Job);
                            SendResponse(elnenorConn, package.Job, CasArchiveCommand.NoDiskToArchive);
                            return;
                        }
                        MultiArchiver.StartAllArchivers();
                    }

                    // setUNCForElnenorOnline builds the share from Job.OwnerComputerName, which
                    // was overwritten above with the owner connection's computer name.
                    if (package.Job.FromElnenorOnline)
                    {
                        setUNCForElnenorOnline(package.Job, false);
                    }

                    // The duplicate check gets a null connection, so a repeated Archive request is
                    // dropped with no ItemAlreadyInQueue reply.
                    if (IsItemExist(package, null))
                        return;

                    // Runs after the duplicate check and before queuing, so the queued job holds
                    // the rewritten paths.
                    ReplaceIp(package.Job);

                    if (ValidType(package.Job))
                    {
                        package.Job.ProgressArg.Task = InfoMessage.Archive;
                        SendQueue(package.Job, CasArchiveCommand.QueueAdd);
                    }
                    m_ArcQueue.Enqueue(package.Job);
                    break;

                case CasArchiveCommand.ProjectStatistics:
                    GetProjectStatistics(package.Job);
                    break;

                // Handled the same way as ProjectStatistics, at once and without queuing.
                case CasArchiveCommand.GetElnenorFilesSize:
                    GetProjectStatistics(package.Job);
                    break;

                // Empties the whole queue, not only move jobs, and sends a bare StopMoving package
                // back to the requesting connection.
                case CasArchiveCommand.StopMoving:
                    m_ArcQueue.Clear();
                    CasArchivePackage StopMovingPackage = new CasArchivePackage();
                    StopMovingPackage.Type = CasArchiveCommand.StopMoving;
                    CasCommand StopMovingCommand = new CasCommand(CasCommandTypes.CsReqToArchiverByTM, MtsConverter.ToByteArray(StopMovingPackage));
                    Talker.Send(elnenorConn, StopMovingCommand);
                    break;

                case CasArchiveCommand.SetProxy:
                // UI에서 웹프록시 생성 요청이 들어오면 CasArchiveCommand.SetWebProxy 명령어가 들어온다. 하지만 기존의 프로젝트 -> 아카이브 모듈로 넘어올 때
                    // 프로젝트 모듈의 CasElnenorSender의 프로퍼티 중 ElnenorConnection에 의해서 보내질 명령이 결정 된다.
                    // CasElnenorSender.Connections.Add(CasStaticsServerName.ROLE_ARCHIVER, CasStaticsServerName.QueueName_Archiver, (byte)ElnenorPort.MTPORT_ARCHIVER);
                    // 이 부분이 Connections에 새롭게 추가된 CasStaticsServerName.ROLE_ARCHIVER이다. 이것은 결국 기존의 MTPORT_ARCHIVER를 그대로 따르므로,
                    // CasArchiveCommand.SetProxy 명령을 보내게 되어있으므로 이를 수정해 주었다.
                case CasArchiveCommand.SetWebProxy:
                    // SetProxy falls through to this case. For online requests, the proxy path is
                    // the one converted to a UNC path.
                    if (package.Job.FromElnenorOnline)
                    {
                        setUNCForElnenorOnline(package.Job, true);
                    }

                    if (ValidType(package.Job))
                    {
                        package.Job.ProgressArg.Task = InfoMessage.CreateProxy;
                        package.Job.ProgressArg.GUID = Guid.NewGuid().ToString();
                        SendQueue(package.Job, CasArchiveCommand.QueueAdd);
                    }
                    m_ArcQueue.Enqueue(package.Job);

                    break;
                case CasArchiveCommand.ChangeSource:
                    // Like SetWebProxy, ChangeSource converts the proxy path for online requests
                    // before queuing.
                    if (package.Job.FromElnenorOnline)
                    {
                        setUNCForElnenorOnline(package.Job, true);
                    }

                    IsFilesExist(package.Job);

                    if (ValidType(package.Job))
                    {
                        package.Job.ProgressArg.Task = InfoMessage.ChangeSource;
                        package.Job.ProgressArg.GUID = Guid.NewGuid().ToString();
                        SendQueue(package.Job, CasArchiveCommand.QueueAdd);
                    }
                    m_ArcQueue.Enqueue(package.Job);
                    break;

                case CasArchiveCommand.Join:
                    if (ValidType(package.Job))
                    {
                        package.Job.ProgressArg.Task = InfoMessage.Join;
                        package.Job.ProgressArg.GUID = Guid.NewGuid().ToString();
                        SendQueue(package.Job, CasArchiveCommand.QueueAdd);
                    }
                    m_ArcQueue.Enqueue(package.Job);
                    break;

                case CasArchiveCommand.DeleteAttachment:
                    if (ValidType(package.Job))
                    {
                        package.Job.ProgressArg.Task = InfoMessage.AttachmentDelete;
                        package.Job.ProgressArg.GUID = Guid.NewGuid().ToString();
                        SendQueue(package.Job, CasArchiveCommand.QueueAdd);
                    }
                    m_ArcQueue.Enqueue(package.Job);
                    break;

                case CasArchiveCommand.AddAttachment:
                    if (ValidType(package.Job))
                    {
                        package.Job.ProgressArg.Task = InfoMessage.Attach;
                        package.Job.ProgressArg.GUID = Guid.NewGuid().ToString();
                        SendQueue(package.Job, CasArchiveCommand.QueueAdd);
                    }

                    m_ArcQueue.Enqueue(package.Job);
                    break;

                // The proxy path is copied into LocalArchiveProxyPath before queuing, so the
                // queued job carries the same path in both properties.
                case CasArchiveCommand.DeleteProxy:
                    if (ValidType(package.Job))
                    {
                        package.Job.ProgressArg.Task = InfoMessage.DeleteProxy;
                        SendQueue(package.Job, CasArchiveCommand.QueueAdd);
                    }

                    //웹 프록시에 설정한 정보를 로컬 프록시에
                    package.Job.LocalArchiveProxyPath = package.Job.ArchiveProxyPath;

                    m_ArcQueue.Enqueue(package.Job);
                    break;

                // Mirror of DeleteProxy: the queued job carries WebProksiArchivePath in
                // WebProksiLocalArchivePath as well.
                case CasArchiveCommand.DeleteWebProxy:
                    if (ValidType(package.Job))
                    {
                        package.Job.ProgressArg.Task = InfoMessage.DeleteProxy;
                        SendQueue(package.Job, CasArchiveCommand.QueueAdd);
                    }

                    //로컬 프록시에 설정한 정보를 웹 프록시에
                    package.Job.WebProksiLocalArchivePath = package.Job.WebProksiArchivePath;

                    m_ArcQueue.Enqueue(package.Job);
                    break;

                case CasArchiveCommand.RequestAccept:
                case CasArchiveCommand.RequestReject:
                case CasArchiveCommand.RequestDelete:
                    if (ValidType(package.Job))
                    {
                        SendQueue(package.Job, CasArchiveCommand.QueueAdd);
                    }

                    m_ArcQueue.Enqueue(package.Job);
                    break;

                // RemoveDisk and MoveContents both go to the very front of the queue. Existing
                // MoveContents jobs are grouped right after the Retrieve jobs, while queued
                // RemoveDisk jobs are sorted with the other commands.
                case CasArchiveCommand.RemoveDisk:
                case CasArchiveCommand.MoveContents:
                    if (ValidType(package.Job))
                    {
                        SendQueue(package.Job, CasArchiveCommand.QueueAdd);
                    }

                    AddTopOfTheQueue(package.Job, CasArchiveCommand.MoveContents, true);
                    break;

                // Needs an owner project; without one the request is dropped. Otherwise it goes to
                // the front of the queue.
                case CasArchiveCommand.UpdateStorageManagementInfo:
                    if (OwnerProject == null)
                        return;
                    AddTopOfTheQueue(package.Job, CasArchiveCommand.UpdateStorageManagementInfo, true);
                    break;

                // Queued and announced without a ValidType check.
                case CasArchiveCommand.DoubleCopy:
                    m_ArcQueue.Enqueue(package.Job);
                    SendQueue(package.Job, CasArchiveCommand.QueueAdd);
                    break;

                // UpdateMPS and UpdateMAS run at once and never enter the queue.
                case CasArchiveCommand.UpdateMPS:
                    updateMPSes();
                    break;

                case CasArchiveCommand.UpdateMAS:
                    updateMASes();
                    break;

                // Passes the connection, so a duplicate OfflineArchive request gets an
                // ItemAlreadyInQueue reply and is not queued.
                case CasArchiveCommand.OfflineArchive:
                    if (IsItemExist(package, elnenorConn))
                        return;

                    if (ValidType(package.Job))
                    {
                        package.Job.ProgressArg.Task = InfoMessage.OfflineArchiving;
                        SendQueue(package.Job, CasArchiveCommand.QueueAdd);
                    }

                    m_ArcQueue.Enqueue(package.Job);
                    break;
            }
        }

        /// <summary>
        /// 각 명령 작업을 큐에 넣는다.
        /// Archive 경우에는 Insert 하지 않고 들어 온 순서대로 xArchive를 수행
        /// </summary>
        /// <param name="Job"></param>
        /// <param name="command"></param>
        /// <param name="bAddFirst"></param>
        public void AddTopOfTheQueue(CasArchiveJob Job, CasArchiveCommand command, bool bAddFirst)
        {
            // Rebuilds the queue in groups, each keeping its original order: Job first if
            // bAddFirst, then all Retrieve jobs, then jobs of the same command, then Job if not
            // bAddFirst, then everything else. Example: [Archive A, Retrieve R, Delete D1, Archive
            // B] plus a new Delete D2 with bAddFirst false gives [R, D1, D2, A, B]. [Archive A,
            // Retrieve R] plus MoveContents M with bAddFirst true gives [M, R, A].
            m_MREArchiveController.Reset();

            Object[] arrayQueue = m_ArcQueue.ToArray();
            m_ArcQueue.Clear();

            if (bAddFirst)
            {
                m_ArcQueue.Enqueue(Job);
            }

            foreach (CasArchiveJob dsJob in arrayQueue)
            {
                if (dsJob.Type == CasArchiveCommand.Retrieve)
                {
                    m_ArcQueue.Enqueue(dsJob);
                }
            }

            // The Type != Retrieve test keeps Retrieve jobs from being added twice when command is
            // Retrieve. A new Retrieve therefore lands after all existing Retrieve jobs.
            foreach (CasArchiveJob dsJob in arrayQueue)
            {
                if (dsJob.Type != CasArchiveCommand.Retrieve && dsJob.Type == command)
                {
                    m_ArcQueue.Enqueue(dsJob);
                }
            }

            if (!bAddFirst)
            {
                m_ArcQueue.Enqueue(Job);
            }

            foreach (CasArchiveJob dsJob in arrayQueue)
            {
                if (dsJob.Type != CasArchiveCommand.Retrieve && dsJob.Type != command)
                {
                    m_ArcQueue.Enqueue(dsJob);
                }
            }

            m_MREArchiveController.Set();
        }

        #region Events
        /// <summary>
        /// Trim progress and file-copy progress are both reported against CurrentJob, not against
        /// the object that raised the event, as transferred size over total size.
        /// </summary>
        private void m_TrimManager_OnProgress(object sender, object _arg)
        {
            // _arg must be a CasTrimEventArg; any other type throws InvalidCastException here.
            CasTrimEventArg arg = (CasTrimEventArg)_arg;
            SendProgressByRate(CurrentJob, arg.progress.TotalSize, arg.progress.TransferredSize);
        }

        private void m_TrimManager_OnStop(object sender, object arg)
        {

        }

        private void m_FileCopyClass_OnProgress(object sender, CasProgress progress)
        {
            SendProgressByRate(CurrentJob, progress.TotalSize, progress.TransferredSize);
        }

        #endregion

        /// <summary>
        /// 각 작업을 아카이버 큐에 넣기전 이미 큐에 작임이 들어가 있는지 검사 한다.
        /// </summary>
        /// <param name="objectID"></param>
        /// <returns></returns>
        public bool IsItemExist(int objectID)
        {
            // Checks for a duplicate by numeric object ID, looking at the running job first and
            // then at a snapshot of the queue. Only Archive tasks count, so a queued Retrieve for
            // the same ID gives false.
            bool IsCurrentExist = false;
            bool IsQueueExist = false;


            if (CurrentJob != null)
            {
                IsCurrentExist = (objectID == CurrentJob.ObjectID);
                IsCurrentExist &= CurrentJob.Task == CasArchiveCommand.Archive;
            }

            if (IsCurrentExist)
                return true;

            Object[] arrayQueue = m_ArcQueue.ToArray();
            foreach (CasArchiveJob dsJob in arrayQueue)
            {
                IsQueueExist = (objectID == dsJob.ObjectID);
                IsQueueExist &= dsJob.Task == CasArchiveCommand.Archive;

                if (IsQueueExist)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 각 작업을 아카이버 큐에 넣기전 이미 큐에 작임이 들어가 있는지 검사 한다.
        /// </summary>
        /// <param name="package"></param>
        /// <param name="elnenorConn"></param>
        /// <returns></returns>
        public bool IsItemExist(CasArchivePackage package, ElnenorConnection elnenorConn)
        {
            // A job is a duplicate when its object GUID, project GUID and Task all equal the
            // package's. TranscodeAsAttach packages are never treated as duplicates, and jobs with
            // a null project or object GUID are skipped. When a match is found and elnenorConn is
            // given, the sender is told ItemAlreadyInQueue.
            if (package.Job.TranscodeAsAttach)
            {
                return false;
            }

            bool IsCurrentExist = false;
            bool IsQueueExist = false;

            string _objectGUID = null;
            string _projectGUID = null;

            string projectGUID = package.Job.OwnerProjectGUID;
            string objectGUID = package.Job.ObjectGUID;

            if (CurrentJob != null)
            {
                _projectGUID = CurrentJob.OwnerProjectGUID;
                if (_projectGUID != null)
                {
                    _objectGUID = CurrentJob.ObjectGUID;
                    if (_objectGUID != null)
                    {
                        IsCurrentExist = _objectGUID.Equals(objectGUID);
                        IsCurrentExist &= _projectGUID.Equals(projectGUID);
                        IsCurrentExist &= package.Job.Task == CurrentJob.Task;
                    }
                }
            }

            // Scans a ToArray snapshot so the live queue is not enumerated, and stops at the first
            // match.
            Object[] arrayQueue = m_ArcQueue.ToArray();
            foreach (CasArchiveJob dsJob in arrayQueue)
            {
                _projectGUID = dsJob.OwnerProjectGUID;
                if (_projectGUID != null)
                {
                    _objectGUID = dsJob.ObjectGUID;
                    if (_objectGUID != null)
                    {
                        IsQueueExist = objectGUID.Equals(_objectGUID);
                        IsQueueExist &= _projectGUID.Equals(projectGUID);
                        IsQueueExist &= package.Job.Task == dsJob.Task;
                    }

                    if (IsQueueExist)
                        break;
                }
            }

            if (IsCurrentExist || IsQueueExist)
            {
                if (elnenorConn != null)
                    SendResponse(elnenorConn, package.Job, CasArchiveCommand.ItemAlreadyInQueue);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Does no rewriting when either DoNotReplaceIP or DoNotConvertIPFrom is set. Otherwise the
        /// original source path is saved in TempSourcePath before the string overload rewrites it.
        /// The proxy path is rewritten without a saved copy, and null paths are left alone.
        /// </summary>
        private void ReplaceIp(CasArchiveJob Job)
        {
            if (Job.DoNotReplaceIP || Job.DoNotConvertIPFrom) return;
            string proxy = Job.ArchiveProxyPath;
            string source = Job.ArchiveSourcePath;
            if (source != null)
            {
                Job.TempSourcePath = source;
                Job.ArchiveSourcePath = ReplaceIp(source);
            }
            if (proxy != null)
            {
                Job.ArchiveProxyPath = ReplaceIp(proxy);
            }
        }

        /// <summary>
        /// Returns false when a source path is given but missing, or a proxy path is given but
        /// missing. With both paths null, it returns true.
        /// </summary>
        private bool IsFilesExist(CasArchiveJob Job)
        {
            bool bFileExist = true;
            string strArcSorucePath = Job.ArchiveSourcePath;
            string strArcProxyPath = Job.ArchiveProxyPath;



            //Source File 이 존재 하는지 체크
            if (strArcSorucePath != null)
            {
                if (File.Exists(strArcSorucePath))
                    bFileExist = true;
                else
                    return false;
            }

            //Proxy File 이 존재 하는지 체크
            if (strArcProxyPath != null)
            {
                if (!File.Exists(strArcProxyPath))
                    bFileExist = false;
            }
            return bFileExist;
        }

        #region ArchiveServer Disconnect Folder

        /// <summary>
        /// 아카이브 서버 종료시 Call 된다.
        /// </summary>
        public void Dispose()
        {
            // Shuts down in this order: disconnect the archive folders, empty the queue, clear the
            // run flag, cancel the running job. Because the queue is already empty, CancelItem
            // only acts on CurrentJob, and a null CurrentJob makes it return at once.
            DisconnectArchiveFolder();

            if (m_ArcQueue != null)
            {
                m_ArcQueue.Clear();
            }

            m_thIsRunning = false;

            CancelItem(CurrentJob);
        }
        #endregion

        /// <summary>
        /// Turns a local drive path from an online request into an administrative share on the
        /// owner computer. Example: owner PC1 and D:\media\clip.mxf give the root D:\, which
        /// becomes D$\, and Path.Combine yields \\PC1\D$\media\clip.mxf. A path that is already UNC
        /// has a root with no colon and is rooted, so Path.Combine returns it unchanged. Empty
        /// paths are left alone.
        /// </summary>
        private void setUNCForElnenorOnline(CasArchiveJob Job, bool forProxy)
        {
            if (!Job.FromElnenorOnline)
                return;
            string uncPath = forProxy ? Job.ArchiveProxyPath : Job.ArchiveSourcePath;
            if (string.IsNullOrEmpty(uncPath))
                return;
            string localRoot = Path.GetPathRoot(uncPath);
            if (uncPath.IndexOf(localRoot) >= 0)
            {
                uncPath = uncPath.Replace(localRoot, localRoot.Replace(":", "$"));
                uncPath = Path.Combine((@"\\"+Job.OwnerComputerName+@"\"), uncPath);
            }
            if (!forProxy)
                Job.ArchiveSourcePath = uncPath;
            else
                Job.ArchiveProxyPath = uncPath;
        }
    }
}
