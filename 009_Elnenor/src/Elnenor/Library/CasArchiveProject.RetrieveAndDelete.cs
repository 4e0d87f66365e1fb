// 09.04.2007

using System;
using System.Data;
using System.IO;
using System.Text;
using System.Drawing;
using System.Threading;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;

using PridaRex;
using Elnenor.Media;
using Elnenor.Media.Transcode;
using Elnenor.Library.Playlist;
using Elnenor.Library.Enums;
using Elnenor.Library;
using Elnenor.Servers;
using Elnenor.Servers.MPS;
using Elnenor.Utility;
using Elnenor.StorageManagement;
using Elnenor.MAM.UI;
using Elnenor.MAM.Services;
using static Elnenor.Library.CasLang;


namespace Elnenor.Library
{
    /// <summary>
    /// CasArchiveProject represents a CAS project including 
    /// a Database, a Cas communications thread, an Area name,
    /// multiple CasObject and a CasArchiveInfoCollection.
    /// </summary>
    public partial class CasArchiveProject : IDisposable
    {
        // Archive
        #region Retrieve & Create

        private void sendRetrievePackage(CasObject archiveObj, CasObject libObj, CasArchivePackage p)
        {
            if (libObj != null)
            {
                CasObject.RemoveOldMetadata(libObj.Metadata);
                libObj.Metadata.AddCreationMetadata();
            }

            // The task is set before either branch runs, so progress shows a retrieve request even
            // when the remote branch stops early because the server is offline.
            p.Job.ProgressArg.Task = InfoMessage.RetrieveRequest;

            // When the job does not run locally, it goes to the archiver server that owns the disk
            // whose serial is stored in the archive object's metadata. Otherwise it is queued on
            // this PC through the application informer. Both branches save and register the
            // library copy first, when one is given.
            if (p.Job.RetrieveParam.RunLocal == false)		  // job calistirilacak pc disinda bir yerlerde (Elnenor Server, Local Server, CasC)
            {
                long serial = archiveObj.Metadata.GetLong((int)BuiltinFields.ArchiveDiskSerial);
                MtsDisk disk = this.ArchiveServerList.GetDiskBySerialNumber(serial);
                // A serial with no matching disk gives a null server, and that is handled the same
                // way as an offline server.
                MtsArchiverServerInfo server = disk != null ? disk.OwnerServer : null;
                // On a null or offline server the method warns and returns before anything is
                // saved, so the library copy is never added and no package is sent.
                if (MtsArchiverServerInfo.IsNullOrOffline(server))
                {
                    ServiceLocator.GetService<IApplicationInformer>().MsgBox(this, CasStatics.ApplicationName,
                        String.Format(PredefinedLang.m_langMsgServerDisconnected, server), MessageBoxIcon.Warning, MessageBoxButtons.OK);
                    return;
                }

                if (libObj != null)
                {
                    addProgress(archiveObj, p.Job, InfoMessage.RetrieveRequest);

                    // Saving must come before AddNewObject so that the object has an ObjectID to
                    // copy into the job.
                    saveObjAndImportCategoriesAndFields(libObj, archiveObj);

                    // If the owner project refuses the new object, the progress is finished and
                    // the package is not sent, so no retrieve runs for an object that does not
                    // exist in the library.
                    if (!libObj.OwnerProject.AddNewObject(libObj))
                    {
                        p.Job.ProgressArg.Finish();
                        return;	// Ownerproje(I2) tarafindan eklenemedi
                    }
                    // The job carries the new library object's ID, which ties the retrieved file
                    // to that object.
                    p.Job.ObjectID = libObj.ObjectID;
                }

                this.SendPackage(p, server);
            }
            else				// job local olarak calistirilacak
            {
                if (libObj != null)
                {
                    addProgress(archiveObj, p.Job, InfoMessage.RetrieveRequest);

                    saveObjAndImportCategoriesAndFields(libObj, archiveObj);

                    if (!libObj.OwnerProject.AddNewObject(libObj))
                    {
                        p.Job.ProgressArg.Finish();
                        return;	// Ownerproje(I2) tarafindan eklenemedi
                    }
                    p.Job.ObjectID = libObj.ObjectID;
                }

                // Stamping this PC's full name marks the job as owned by and run on this computer.
                p.Job.OwnerComputerName = CasStatics.PC_FULLNAME;

                // When no application informer is registered, the local job is never queued, and
                // nothing reports this.
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().AddArchiveJob(p.Job);
                }
            }
        }

        private void setTrancodeParam(CasObject srcObject, CasObject obj, CasRetrieveParam retrieveParam,
            CasArchivePackage p)
        {
            // Without the Transcode flag the job keeps its original format, and every transcode
            // field stays unset.
            if (!retrieveParam.Transcode)
            {
                return;
            }

            p.Job.MpsIP = MPSHelper.SelectMPSForTranscode(srcObject.OwnerProject, true);
            // When no MPS is found, an error code is stored and the method returns early, leaving
            // TranscodeProfile null so that no transcode package is added.
            if (p.Job.MpsIP == null)
            {
                p.Job.ErrorCode = CasMasError.MPSNotFound;
                return;
            }

            string ext = null;
            MtsTranscodeProfile transcodeProfile = null;

            // The profile is chosen by asset type. Image, video and sequence jobs also take an
            // overlay, and audio jobs do not. Any other asset type leaves the profile null.
            if (obj.AssetType == CasObjectType.Image)
            {
                MtsTranscodeProfile imageProfile;
                p.Job.TranscodeProfile = imageProfile = MtsTranscodeProfileHelper.GetProfile(obj.OwnerProject, retrieveParam.ImageProfile);

                p.Job.TranscodeOverlay = retrieveParam.ImageOverlay;

                ext = MtsMediaFileOperations.GetTranscodeExtension(imageProfile);
            }
            else if (obj.AssetType == CasObjectType.Audio)
            {
                p.Job.TranscodeProfile = transcodeProfile = MtsTranscodeProfileHelper.GetProfile(obj.OwnerProject, retrieveParam.AudioProfile);

                ext = MtsMediaFileOperations.GetTranscodeExtension(transcodeProfile);
            }
            else if (obj.AssetType == CasObjectType.Video)
            {
                p.Job.TranscodeProfile = transcodeProfile = MtsTranscodeProfileHelper.GetProfile(obj.OwnerProject, retrieveParam.VideoProfile);

                ext = MtsMediaFileOperations.GetTranscodeExtension(transcodeProfile);
                p.Job.TranscodeOverlay = retrieveParam.VideoOverlay;
            }
            else if (obj.AssetType == CasObjectType.Sequence)
            {
                p.Job.TranscodeProfile = transcodeProfile = MtsTranscodeProfileHelper.GetProfile(obj.OwnerProject, retrieveParam.SequenceProfile);

                ext = MtsMediaFileOperations.GetTranscodeExtension(transcodeProfile);
                p.Job.TranscodeOverlay = retrieveParam.SequenceOverlay;
            }

            // A null profile, from an unlisted asset type or a failed profile lookup, skips the
            // renaming and the MPS package.
            if (p.Job.TranscodeProfile != null)
            {
                p.Job.TranscodeEx = ext;

                if (!p.Job.RetrieveParam.FromPrepare)
                {
                    // For a normal retrieve, an empty name becomes the object name plus the new
                    // extension. Any name is then forced to that extension, so "clip.mxf" with
                    // ".mp4" becomes "clip.mp4".
                    if (string.IsNullOrEmpty(p.Job.Name))
                    {
                        p.Job.Name = obj.ObjectName + ext;
                    }
                    p.Job.Name = Path.ChangeExtension(p.Job.Name, ext);
                }
                else
                {
                    // For a prepared asset the job is renamed, and the prepare list entry is
                    // swapped to the new name in the same folder. For example, "D:\prep\clip.mxf"
                    // is replaced by "D:\prep\clip.mp4" when the job name becomes "clip.mp4".
                    p.Job.Name = Path.GetFileNameWithoutExtension(p.Job.Name) + ext;
                    string path = obj.OwnerProject.ArchiveProject.PrepareAssetManager.GetFullPathOfPreperadAsset(srcObject);
                    obj.OwnerProject.ArchiveProject.PrepareAssetManager.PrepareList.Remove(path);
                    obj.OwnerProject.ArchiveProject.PrepareAssetManager.PrepareList.Add(Path.GetDirectoryName(path) + "\\" + p.Job.Name);
                }

                // The transcode package is attached to the job. setRetieveTrimParam later adds
                // SourceIn and SourceOut to its parameter collection when it exists.
                MtsArchiveHelper.AddMPSPackageToJob(MPSMessageType.Transcode, p.Job, obj, srcObject,
                    p.Job.TranscodeProfile, null);
            }
        } //function end

        private void setRetieveTrimParam(CasObject obj, CasRetrieveParam retrieveParam, CasArchivePackage p)
        {
            // NoTrim needs no parameters. Other modes pick their in and out points from the
            // object's metadata fields.
            if (p.Job.Trim == MtsTrimMode.NoTrim)
            {
                return;
            }

            CasTrimParamater trimParam = new CasTrimParamater();

            CasTimeCode inTc = null;
            CasTimeCode outTc = null;

            if (p.Job.Trim == MtsTrimMode.MarkInOut)
            {
                inTc = obj.Metadata.GetTimeCode((int)BuiltinFields.MarkIN);

                outTc = obj.Metadata.GetTimeCode((int)BuiltinFields.MarkOUT);
            }
            else if (p.Job.Trim == MtsTrimMode.MasterInOut)
            {
                inTc = obj.Metadata.GetTimeCode((int)BuiltinFields.MasterIN);

                outTc = obj.Metadata.GetTimeCode((int)BuiltinFields.MasterOUT);
            }

            // Sequence in and out points are copied from the caller's existing trim parameters
            // before the mark checks, so a sequence trim survives even when the clip marks are
            // missing.
            if (retrieveParam.TrimSequence)
            {
                trimParam.SeqIN = retrieveParam.TrimParam.SeqIN;
                trimParam.SeqOUT = retrieveParam.TrimParam.SeqOUT;
            }

            // If either mark is missing and no sequence trim is asked for, the job falls back to
            // NoTrim instead of trimming with partial points.
            if ((inTc == null) || (outTc == null))
            {
                if (!retrieveParam.TrimSequence)
                {
                    p.Job.Trim = MtsTrimMode.NoTrim;
                    return;
                }
            }
            else if (inTc.TotalSeconds == 0)
            {
                // An in point at zero with an out point equal to the duration covers the whole
                // clip, so the trim is dropped. For example, Duration 120 s, in 0 s and out 120 s
                // gives NoTrim.
                CasTimeCode tempTC = obj.Metadata.GetTimeCode((int)BuiltinFields.Duration);
                if (tempTC.TotalSeconds == outTc.TotalSeconds)
                {
                    p.Job.Trim = MtsTrimMode.NoTrim;
                    return;
                }
            }

            trimParam.MarkIn = inTc;
            trimParam.MarkOut = outTc;
            // The frame rate, drop-frame flag and start timecode travel with the marks so that the
            // positions can be turned into frames at the destination.
            trimParam.FrameRate = obj.Metadata.GetDouble((int)BuiltinFields.FrameRate);

            trimParam.SourcePath = p.Job.ArchiveSourcePath;
            trimParam.SrcExtension = MtsArchiveHelper.GetRealExtension(trimParam.SourcePath);
            trimParam.DestExtension = trimParam.SrcExtension;
            // The destination is the folder path joined directly to the job name without its
            // extension, plus the source extension. For example, "E:\out\" + "clip" + ".mxf" gives
            // "E:\out\clip.mxf", so FolderPath must already end with a separator.
            trimParam.DestinationPath = retrieveParam.FolderPath + Path.GetFileNameWithoutExtension(p.Job.Name) + trimParam.SrcExtension;
            trimParam.SourceAssetFormat = obj.AssetFormat;
            trimParam.SourceAssetType = obj.AssetType;
            trimParam.ProxyAssetFormat = CasObject.GetProxyAssetFormat(obj);
            trimParam.ProxyAssetType = CasObject.GetProxyAssetType(obj);
            trimParam.SourceLocalPath = obj.Metadata.GetString((int)BuiltinFields.PreparedPath);
            trimParam.IsDropFrame = obj.Metadata.GetBool((int)BuiltinFields.DropFrame);
            trimParam.StartTime = obj.Metadata.GetTimeCode((int)BuiltinFields.StartTimecode);
            trimParam.ObjectName = obj.ObjectName;

            // One trim parameter instance is shared by the retrieve parameters, the job and, when
            // the proxy is retrieved, the proxy trim.
            retrieveParam.TrimParam = trimParam;
            p.Job.TrimParam = trimParam;
            if (retrieveParam.RetrieveProxy)
            {
                p.Job.ProxyTrimParam = trimParam;
            }

            // The source positions are added only when an MPS package was attached earlier, as
            // setTrancodeParam does, and only when an in point exists.
            if (p.Job.MpsPackage != null && p.Job.MpsPackage.ParameterCollection != null && inTc != null)
            {
                p.Job.MpsPackage.ParameterCollection.Add("SourceIn", inTc.Position);
                p.Job.MpsPackage.ParameterCollection.Add("SourceOut", outTc.Position);
            }
        }

        #endregion

        // Delete
        #region Delete

        /// <summary>
        /// Method Delete
        /// </summary>
        /// <param name="objColl">Parametre 1</param>
        /// <param name="request">Parametre 2</param>
        /// <param name="delforever">Parametre 3</param>
        public void DeleteWithThread(CasObjectCollection objColl, MtsRequest request, bool delforever)
        {
            // ParameterizedThreadStart passes a single object, so the three arguments go in an
            // array whose order must match the unpacking in startDeleteThread.
            object[] arr = new object[3];
            arr[0] = objColl;
            arr[1] = request;
            arr[2] = delforever;

            Thread DeleteThread = new Thread(startDeleteThread);
            DeleteThread.Name = "DeleteArchivedAssets";
            // As a background thread, the deletion does not keep the process alive on exit and may
            // be cut off partway.
            DeleteThread.IsBackground = true;
            DeleteThread.Start(arr);
        }

        /// <summary>
        /// Method Delete
        /// </summary>
        /// <param name="objParam">Parametre 1</param>
        public void startDeleteThread(object objParam)
        {
            object[] objArray = (object[])objParam;

            CasObjectCollection objColl = objArray[0] as CasObjectCollection;
            MtsRequest request = objArray[1] as MtsRequest;
            // The unboxing cast throws if the third element is not a bool. The first two become
            // null if they are of the wrong type.
            bool delforever = (bool)objArray[2];

            Delete(objColl, request, delforever);
        }

        /// <summary>
        /// Method Delete
        /// </summary>
        /// <param name="obj">Parametre 1</param>
        /// <param name="request">Parametre 2</param>
        /// <param name="delforever">Parametre 3</param>
        public void Delete(CasObject obj, MtsRequest request, bool delforever)
        {
            // A single object is wrapped in a new collection so that it takes the same path as a
            // batch, including progress and permission handling.
            CasObjectCollection objColl = new CasObjectCollection();
            objColl.Add(obj);
            Delete(objColl, request, delforever);
        }

        /// <summary>
        /// Method Delete
        /// </summary>
        /// <param name="objColl">Parametre 1</param>
        /// <param name="request">Parametre 2</param>
        /// <param name="delforever">Parametre 3</param>
        public void Delete(CasObjectCollection objColl, MtsRequest request, bool delforever)
        {
            // A null or empty collection returns before any progress event is raised.
            if (objColl == null || objColl.Count == 0)
            {
                return;
            }

            CasObject selectedObject = null;

            // The protected-children warning flag is reset at the start of each run, and the
            // container branch of the recursive Delete reads it.
            m_blnProtectedWarning = false;

            MtsProgressArg deleteProgressArg = new MtsProgressArg();
            deleteProgressArg.ServerName = CasStatics.PC_FULLNAME;
            deleteProgressArg.Task = InfoMessage.Deleting;
            deleteProgressArg.Status = InfoMessage.Preparing;

            if (ServiceLocator.GetService<IApplicationInformer>() != null)
            {
                ServiceLocator.GetService<IApplicationInformer>().CatchProgressEvent(null, deleteProgressArg);
            }

            int maxTotalItemCount = 0;
            // The progress maximum is the sum of each object's total item count, so a bin with
            // many descendants weighs more than a single asset.
            foreach (CasObject castempobj in objColl)
            {
                maxTotalItemCount += castempobj.GetTotalItemCount(castempobj.ObjectID);
            }
            deleteProgressArg.Min = 0;
            deleteProgressArg.MaxValue = maxTotalItemCount;
            deleteProgressArg.Status = InfoMessage.Deleting;

            if (deleteProgressArg.IsCancelled)
            {
                deleteProgressArg.Status = InfoMessage.Canceled;
                return;
            }

            // Count is read again on each pass, so children of bins appended below are processed
            // later by this same loop.
            for (int i = 0; i < objColl.Count; i++)
            {
                if (deleteProgressArg.IsCancelled)
                {
                    deleteProgressArg.Status = InfoMessage.Canceled;
                    return;
                }

                selectedObject = objColl[i] as CasObject;

                // Null and protected objects are skipped without advancing the progress.
                if (selectedObject == null || selectedObject.IsProtected)
                {
                    continue;
                }

                // A non-null result means at least one protected descendant exists. The user is
                // told, and the whole object is skipped with one progress step.
                string pObjectsGuidList = selectedObject.LookupProtectedChildren();
                if (pObjectsGuidList != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().MsgBox(selectedObject, CasStatics.ApplicationName, PredefinedLang.strProtectedAssets,
                        MessageBoxButtons.OK);

                    deleteProgressArg.Progress(1);
                    continue;
                }

                deleteProgressArg.ObjectName = selectedObject.ObjectName;

                // A bin's direct children are added to the working collection so that each is
                // checked and deleted as a separate item.
                if (selectedObject.ObjectType == CasObjectType.Bin)
                {
                    CasObjectCollection childColl = selectedObject.ChildObjects;
                    if (childColl != null && childColl.Count > 0)
                    {
                        foreach (CasObject obj in childColl)
                        {
                            objColl.Add(obj);
                        }
                    }
                }

                if (selectedObject.ObjectType == CasObjectType.Prompter)
                {
                    // A prompter under a playout server is detached and taken out of the area
                    // instead of being deleted from the archive.
                    if (selectedObject.ParentObject.ObjectType == CasObjectType.PlayoutServer)
                    {
                        (selectedObject.ParentObject as MtsPlayoutServer).DetachPrompter(selectedObject);
                        selectedObject.OwnerProject.RemoveItemFromArea(selectedObject);

                        deleteProgressArg.Progress(1);

                        continue;
                    }
                }

                if (request == null)
                {
                    CasAuthenticateParam authenticateDel = new CasAuthenticateParam(
                        selectedObject, CasPermissionType.Delete, true, false, true);

                    // With no request, the user must pass the delete check. An Authenticate result
                    // below 1 counts as refused.
                    if (1 > this.Project.Authenticate(authenticateDel))
                    {
                        // A refused user who may file requests gets a delete request instead. The
                        // stored dialog answer is reused only while "apply to all" was chosen, so
                        // the question is asked once per batch in that case.
                        if (selectedObject.Security.HasPermission
                            (selectedObject.OwnerProject.CurrentUser, CasPermissionType.Request))
                        {
                            if (m_LastDeleteReqParam == null)
                            {
                                m_LastDeleteReqParam = new MtsRequestQuestionParams();
                            }
                            else if (m_LastDeleteReqParam.IsApplyToAll == false)
                            {
                                m_LastDeleteReqParam = new MtsRequestQuestionParams();
                            }

                            if (m_LastDeleteReqParam.IsApplyToAll == false)
                            {
                                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                                {
                                    ServiceLocator.GetService<IApplicationInformer>().RequestQuestion
                                        (this, m_LastDeleteReqParam, PredefinedLang.m_langDelete, PredefinedLang.m_langRequestText);
                                }
                            }

                            // Only an OK answer saves the request and marks the object and its
                            // children as Requested with a Deleted sub-status. Nothing is removed
                            // at this point.
                            if (m_LastDeleteReqParam.DialogueResult == DialogResult.OK)
                            {
                                selectedObject.OwnerProject.RequestManager.CreateAndSave(selectedObject,
                                    RequestType.Delete, m_LastDeleteReqParam.Comment, m_LastDeleteReqParam.Priority, false);

                                selectedObject.OwnerProject.RequestManager.SetAllChildrenStatus(selectedObject,
                                    CasObjectStatus.Requested, CasObjectSubStatus.Deleted, true, true);
                            }
                        }
                        else if (ServiceLocator.GetService<IApplicationInformer>() != null)
                        {
                            ServiceLocator.GetService<IApplicationInformer>().MsgBox(this, selectedObject.ObjectName,
                                new MtsInfoMessageArg(InfoMessage.InSufficientPermissions), MessageBoxIcon.Error);
                        }

                        // Refused objects still advance the progress by one step and are never
                        // deleted in this run.
                        deleteProgressArg.Progress(1);

                        continue;
                    }
                }

                // delforever can only set IsDeleted. An object already marked deleted stays
                // deleted even when delforever is false.
                selectedObject.IsDeleted |= delforever;

                // An object not marked deleted only has its mapping removed, and any pending job
                // is cancelled. A deleted object goes through the full recursive delete.
                if (!selectedObject.IsDeleted) // Deleting Map to folder
                {
                    selectedObject.DeleteMap(!CasStatics.IsElnenorOnline, deleteProgressArg, false);
                    this.sendDeleteCancelPackage(selectedObject);
                }
                else
                {
                    CasObject selectedMainParent = null;
                    if (CasObject.CheckIfContainerType(selectedObject.ObjectType))
                    {
                        // A container passes itself as the main parent, so every job created for
                        // its descendants carries its ID and GUID.
                        selectedMainParent = selectedObject;
                    }
                    else
                    {
                        selectedMainParent = null;
                    }
                    Delete(selectedObject, selectedObject.ParentObject, selectedMainParent, (objColl.Count > 1), false, request);
                }
            }

            // The bar is forced to its maximum because skipped and recursive items do not add up
            // to exactly MaxValue.
            deleteProgressArg.Current = deleteProgressArg.MaxValue;
            // Clearing the stored request answer makes the next batch ask again.
            m_LastDeleteReqParam = null;
            deleteProgressArg.Status = InfoMessage.Finished;
        }

        /// <summary>
        /// Non-container objects, except templates, become a delete command sent to the archiver
        /// server. Containers and templates recurse over their children and are removed only when
        /// they are left empty.
        /// </summary>
        public void Delete(CasObject obj, CasObject parentObj, CasObject deleteMainParent, bool blnIsColl, bool blnParentDeleting, MtsRequest request)
        {
            if (!CasObject.CheckIfContainerType(obj.ObjectType) && obj.ObjectType != CasObjectType.Template)
            {
                // Metadata is loaded on demand because the command builder and the disk lookup
                // below both read fields from it.
                if ((obj.Metadata == null) || !obj.Metadata.IsMetadataLoaded())
                {
                    obj.LoadMetadata();
                }

                // A null command means the object was handled locally. A null package means the
                // user declined or the disk was unavailable. In both cases nothing is sent.
                CasCommand cmd = createDeleteCommand(obj, parentObj, deleteMainParent, blnIsColl, blnParentDeleting, request);
                if (cmd != null && cmd.package != null)
                {
                    long diskSerial = obj.Metadata.GetLong((int)BuiltinFields.ArchiveDiskSerial);

                    MtsDisk disk = ArchiveServerList.GetDiskBySerialNumber(diskSerial);
                    MtsArchiverServerInfo server = disk.OwnerServer;

                    if (MtsArchiverServerInfo.IsNullOrOffline(server))
                    {
                        // The message box's check value is saved and restored so that this warning
                        // does not change the apply-to-all choice used by later confirmations.
                        bool ch = ServiceLocator.GetService<IUserInterfaceService>().MessageBox.CheckValue;

                        ServiceLocator.GetService<IApplicationInformer>().MsgBox(this,
                            String.Format(PredefinedLang.m_langMsgCannotDeleteDisconnectedFile, server != null ? server.Name : null, obj.ObjectName));

                        ServiceLocator.GetService<IUserInterfaceService>().MessageBox.CheckValue = ch;

                        return;
                    }

                    string currentUserID = obj.OwnerProject.CurrentUser != null ? obj.OwnerProject.CurrentUser.UserID : null;
                    // The delete action is written to the database log before the command is sent,
                    // with a null user ID when no user is logged in.
                    obj.OwnerProject.Database.AddAction(CasActionGroup.Object, obj.ObjectName, CasActionType.DeleteCommand, "", obj.ObjectID, currentUserID);

                    // Attachments are removed before the command goes out, regardless of what the
                    // server later does.
                    this.DeleteAttachments(obj);

                    Talker.Send(server.OwnerConnection, cmd);
                }
            }
            else
            {
                bool blnIsInvolvedProtected = false;
                bool blnIsAuthenticateFailed = false;

                //Load mostly because that it may be empty. Bug Analyst(?): 1551104
                obj.LoadChildObjects(true);

                CasObject child = null;
                if (obj.ChildObjects != null)
                {
                    for (int i = 0; i < obj.ChildObjects.Count; i++)
                    {
                        // Each child is processed after a 100 ms pause, so large containers take
                        // at least a tenth of a second per child.
                        System.Threading.Thread.Sleep(100);
                        child = obj.ChildObjects[i];

                        if (child == null)
                        {
                            continue;
                        }
                        // A protected child is kept, and the flag it sets later stops the
                        // container itself from being deleted.
                        if (child.IsProtected)
                        {
                            blnIsInvolvedProtected = true;
                            continue;
                        }

                        if (request == null)
                        {
                            CasAuthenticateParam authenticateDel = new CasAuthenticateParam(
                                child, CasPermissionType.Delete, false, false, true);

                            // A child whose delete permission is refused is kept in the same way.
                            // The authentication here does not show a message per child, unlike
                            // the top-level check.
                            if (1 > this.Project.Authenticate(authenticateDel))
                            {
                                blnIsAuthenticateFailed = true;
                                continue;
                            }
                        }

                        child.IsDeleted = true;

                        // Children are deleted as part of a parent delete. The batch flag becomes
                        // true when the parent has more than one child, which makes the
                        // source-file prompt offer "apply to all".
                        Delete(child, obj, deleteMainParent, blnIsColl || obj.ChildObjects.Count > 1, true, request);
                    }
                }

                //Her bir bin icin bekliyorum - MetadataComputer'a da gerek kalmiyor.
                Thread.Sleep(1000);

                // The container is deleted only when no child was protected or refused.
                // DeleteObjectIfChildNotExist still counts what remains before removing it.
                if (!blnIsInvolvedProtected && !blnIsAuthenticateFailed)
                {
                    DeleteObjectIfChildNotExist(obj);
                }
                else
                {
                    if (blnIsInvolvedProtected && m_blnProtectedWarning)
                    {
                        ServiceLocator.GetService<IApplicationInformer>().MsgBox(this, CasStatics.ApplicationName, PredefinedLang.strProtectedAssets,
                            MessageBoxIcon.Warning, MessageBoxButtons.OK, PredefinedLang.strApplyAllItems);

                        // Ticking "apply to all" in the warning turns off further protected-asset
                        // warnings for the rest of the run.
                        m_blnProtectedWarning = !ServiceLocator.GetService<IUserInterfaceService>().MessageBox.CheckValue;
                    }
                }
            }
        }

        private CasCommand createDeleteCommand(CasObject obj, CasObject parentObj, CasObject deleteMainParent, bool blnColl, bool blnParentDeleting, MtsRequest request)
        {
            // Any pending job for the object is cancelled first, even when the object turns out to
            // be handled locally.
            this.sendDeleteCancelPackage(obj);

            // Archived objects, playlists, playout servers, prompters, and assets whose subtype is
            // not Asset with no request are deleted directly, and no server command is built.
            if (obj.StatusContains(CasObjectStatus.Archived)
                || obj.ObjectType == CasObjectType.Playlist
                || obj.ObjectType == CasObjectType.PlayoutServer
                || obj.ObjectType == CasObjectType.Prompter
                || (obj.ObjectType == CasObjectType.Asset && obj.ObjectSubType != CasObjectType.Asset && request == null)) //this is for request.
            {
                obj.Delete(true);
                return null;
            }

            CasArchivePackage package = new CasArchivePackage();

            obj.ResetPreparedAsset();

            long diskSerial = obj.Metadata.GetLong((int)BuiltinFields.ArchiveDiskSerial);
            long tapeSerial = obj.Metadata.GetLong((int)BuiltinFields.TapeSerial);

            //Diskle alakasi olmayan objeler bu sekilde objectselect() ile actiranlarin yapacagi islemleri yapacaklar.
            if (diskSerial == long.MinValue)
            {
                // A serial of long.MinValue means no archive disk is recorded, so only the object
                // itself is deleted.
                obj.Delete(true);
                return null;
            }

            MtsDisk disk = this.ArchiveServerList.GetDiskBySerialNumber(diskSerial);
            // A missing or disabled disk gives a JOB command with a null payload, which tells the
            // caller to send nothing and keep the object.
            if (disk == null || disk.State == MtsDiskState.Disable)
            {
                bool ch = ServiceLocator.GetService<IUserInterfaceService>().MessageBox.CheckValue;

                ServiceLocator.GetService<IApplicationInformer>().MsgBox(this,
                    String.Format(PredefinedLang.m_langMsgCannotDeleteOnNotAvaliableDisk, obj.ObjectName));

                ServiceLocator.GetService<IUserInterfaceService>().MessageBox.CheckValue = ch;

                return new CasCommand(CasCommandTypes.JOB, null);
            }

            package.Job.Name = obj.ObjectName;

            CasMetadataItem paramTmp;
            paramTmp = obj.OwnerProject.Database.MetadataGet(obj.ObjectID, (int)BuiltinFields.ArchiveSourcePath);

            // Without a stored archive source path there is no file to delete, so null is returned
            // and the caller does nothing.
            if (paramTmp == null)
            {
                return null;
            }

            package.Job.ArchiveSourcePath = paramTmp.ToString();

            paramTmp = obj.OwnerProject.Database.MetadataGet(obj.ObjectID, (int)BuiltinFields.ArchiveProxyPath);
            // Optional paths are copied only when stored and not database-null, so the job leaves
            // them unset otherwise.
            if (paramTmp != null && !paramTmp.IsMetadataValueNullOrDbNull())
            {
                package.Job.ArchiveProxyPath = paramTmp.ToString();
            }

            paramTmp = obj.OwnerProject.Database.MetadataGet(obj.ObjectID, (int)BuiltinFields.PreparedPath);
            if (paramTmp != null && !paramTmp.IsMetadataValueNullOrDbNull())
            {
                package.Job.LocalArchiveSourcePath = paramTmp.ToString();
            }

            paramTmp = obj.OwnerProject.Database.MetadataGet(obj.ObjectID, (int)BuiltinFields.PreparedProxyPath);
            if (paramTmp != null && !paramTmp.IsMetadataValueNullOrDbNull())
            {
                package.Job.LocalArchiveProxyPath = paramTmp.ToString();
            }

            paramTmp = obj.OwnerProject.Database.MetadataGet(obj.ObjectID, (int)BuiltinFields.ArchiveDoubleCopyPath);
            if (paramTmp != null && !paramTmp.IsMetadataValueNullOrDbNull())
            {
                package.Job.DoubleCopyPath = paramTmp.ToString();
            }

            paramTmp = obj.OwnerProject.Database.MetadataGet(obj.ObjectID, (int)BuiltinFields.ArchiveDoubleCopyProxyPath);
            if (paramTmp != null && !paramTmp.IsMetadataValueNullOrDbNull())
            {
                package.Job.DoubleCopyProxyPath = paramTmp.ToString();
            }

            package.Job.IndexFilePath = obj.Metadata.GetString((int)Elnenor.Library.Metastan.X2Fields.ElnenorIndex2File);

            package.Job.SourceIsOffline = obj.Metadata.GetBool((int)BuiltinFields.Offline);

            if (package.Job.SourceIsOffline)
            {
                // The tape operator stored in project info decides whether the offline-storage
                // settings are filled in. They are filled only for the one operator value checked
                // and for HSM modes 2 or 3.
                MtsTapeOperator tapeOperator = (MtsTapeOperator)obj.OwnerProject.ProjectInfo.GetIntValue("TapeOperator");

                if (tapeOperator == MtsTapeOperator.Sony_ODA)
                {
                    if (CasStatics.Session.HSM == 2 || CasStatics.Session.HSM == 3)
                    {
                        package.Job.IsSonyODA = true;
                        package.Job.SonyODASettings.ODABasePath = obj.OwnerProject.ProjectInfo.GetStrValue("ODABasePath");
                        package.Job.SonyODASettings.ODAPhysicalPath = obj.OwnerProject.ProjectInfo.GetStrValue("ODAPhysicalPath");
                        package.Job.SonyODASettings.ODAServerIP = obj.OwnerProject.ProjectInfo.GetStrValue("ODAServerIP");
                        package.Job.SonyODASettings.ODAServerPort = obj.OwnerProject.ProjectInfo.GetStrValue("ODAServerPort");
                        package.Job.SonyODASettings.ODACatalogID = obj.Metadata.GetString((int)BuiltinFields.ODACatalogID);
                        package.Job.SonyODASettings.ODACartridgeID = obj.Metadata.GetString((int)BuiltinFields.ODACartridgeID);
                    }
                }
            }

            if (!string.IsNullOrEmpty(package.Job.DoubleCopyPath))
            {
                // A recorded double copy that no longer exists on disk needs the user's Yes to go
                // on. Any other answer aborts with a null-payload command.
                if (!File.Exists(package.Job.DoubleCopyPath))
                {
                    bool ch = ServiceLocator.GetService<IUserInterfaceService>().MessageBox.CheckValue;
                    DialogResult res = ServiceLocator.GetService<IUserInterfaceService>().MessageBox.Show((CasStatics.ApplicationName), string.Format(PredefinedLang.m_langMsgCannotDeleteDoubleCopy, obj.ObjectName), MessageBoxButtons.YesNo);
                    ServiceLocator.GetService<IUserInterfaceService>().MessageBox.CheckValue = ch;

                    if (res != DialogResult.Yes)
                    {
                        return new CasCommand(CasCommandTypes.JOB, null);
                    }
                }
            }

            package.Job.ParentDeleting = blnParentDeleting;

            package.Job.OwnerProjectGUID = obj.OwnerProject.GUID;
            package.Job.ObjectGUID = obj.GUID;
            package.Job.ObjectID = obj.ObjectID;
            package.Job.ObjectType = obj.ObjectType;

            package.Job.RequestGUID = (request != null ? request.GUID : null);

            string volumeId = obj.Metadata.GetString((int)BuiltinFields.ElnenorVolumeID);

            if (deleteMainParent != null)
            {
                package.Job.MainParentObjectID = deleteMainParent.ObjectID;
                package.Job.MainParentObjectGUID = deleteMainParent.GUID;
            }

            if (parentObj != null)
            {
                package.Job.ParentObjectID = parentObj.ObjectID;
                package.Job.ParentObjectGUID = parentObj.GUID;
            }

            int count = 0;
            string datetime = string.Empty;
            // The count is the number of records pointing at the source file plus its stored
            // versions on this disk. Only an exact count of 1 lets the file itself be deleted.
            Project.Database.IsObjectSourceFileArchived(package.Job.ArchiveSourcePath, ref datetime, ref count);

            int tempCount = Project.Database.VersionsCountSourceFileVersions(package.Job.ArchiveSourcePath, diskID: diskSerial);
            count += tempCount;

            // A shared file, count 2 or more, or an unfound file, count 0, is kept. Only the
            // database record and, when nothing else relates to it, its master are removed.
            if (count > 1 || count == 0)
            {
                DeleteObjectOnly(obj);
                CasObject.DeleteMasterIfNoRelated(obj);

                return null; //Zaten diskten silmeyecegiz.
            }

            // EXTRA QUALITY SELECTION BLOCK!
            string fileNameWithoutExt = System.IO.Path.GetFileNameWithoutExtension(package.Job.ArchiveSourcePath);
            // Source names of exactly 32 characters are counted again by file name alone, and the
            // same rule applies: any count other than 1 keeps the file.
            if (fileNameWithoutExt.Length == 32)
            {
                int countExt = 0;
                string dtExt = string.Empty;
                Project.Database.IsObjectSourceFileArchived(System.IO.Path.GetFileName(package.Job.ArchiveSourcePath), ref dtExt, ref countExt);

                if (countExt > 1 || countExt == 0)
                {
                    DeleteObjectOnly(obj);
                    CasObject.DeleteMasterIfNoRelated(obj);

                    return null; //Zaten diskten silmeyecegiz.
                }
            }
            // EXTRA QUALITY SELECTION BLOCK!

            // The paths are rebuilt here from the in-memory metadata and overwrite the database
            // values read above, before the share checks below clear the shared ones.
            SetUpdatedPath(obj, package);

            // A proxy that other records also reference has its path cleared so that the server
            // does not delete the shared file.
            count = 0;
            Project.Database.IsObjectProxyFileArchived(package.Job.ArchiveProxyPath, ref datetime, ref count);
            if (count > 1)
            {
                package.Job.ArchiveProxyPath = null;
                package.Job.LocalArchiveProxyPath = null;
            }

            count = 0;
            if (!string.IsNullOrEmpty(package.Job.DoubleCopyPath))
            {
                // The double copy count includes its versions on the tape serial. When shared,
                // only the double copy path is cleared, and the rest of the delete goes ahead.
                Project.Database.IsObjectDoubleCopyFileArchived(package.Job.DoubleCopyPath, ref datetime, ref count);

                tempCount = Project.Database.VersionsCountDoubleSourceFileVersions(package.Job.DoubleCopyPath, diskID: tapeSerial);
                count += tempCount;

                if (count > 1)
                {
                    package.Job.DoubleCopyPath = null;
                }
            }

            count = 0;
            Project.Database.IsObjectDoubleCopyProxyFileArchived(package.Job.DoubleCopyProxyPath, ref datetime, ref count);
            if (count > 1)
            {
                package.Job.DoubleCopyProxyPath = null;
            }

            // With no request, the user confirms the source file deletion. When the message box
            // check is set, the previous answer in m_deleteLastDialogResult is reused without
            // asking again.
            if (request == null)
            {
                if (!ServiceLocator.GetService<IUserInterfaceService>().MessageBox.CheckValue)
                {
                    if (blnColl)
                    {
                        m_deleteLastDialogResult = ServiceLocator.GetService<IApplicationInformer>().MsgBox(this,
                            string.Format(PredefinedLang.strDelSmth, PredefinedLang.strFile), string.Format(PredefinedLang.strDelSrcFile, package.Job.Name),
                            MessageBoxIcon.Warning, MessageBoxButtons.YesNo, PredefinedLang.strApplyAllItems);
                    }
                    else
                    {
                        m_deleteLastDialogResult = ServiceLocator.GetService<IApplicationInformer>().MsgBox(this,
                            string.Format(PredefinedLang.strDelSmth, PredefinedLang.strFile), string.Format(PredefinedLang.strDelSrcFile, package.Job.Name),
                            MessageBoxIcon.Warning, MessageBoxButtons.YesNo);
                    }
                }

                // Anything but Yes gives a null-payload command, so the caller sends nothing.
                if (m_deleteLastDialogResult != DialogResult.Yes)
                {
                    return new CasCommand(CasCommandTypes.JOB, null);
                }
            }

            package.Type = CasArchiveCommand.Delete;

            // The finished package is serialized into the command bytes, and Delete then sends
            // them over the owning server's connection.
            CasCommand command = new CasCommand(CasCommandTypes.JOB, MtsConverter.ToByteArray(package));

            return command;
        }

        private void SetUpdatedPath(CasObject obj, CasArchivePackage _package)
        {
            // Full paths are taken from the in-memory metadata and overwrite the database-read
            // values, so the share checks that follow act on these values.
            _package.Job.ArchiveSourcePath = obj.Metadata.GetFullPath();
            _package.Job.ArchiveProxyPath = obj.Metadata.GetString((int)BuiltinFields.ArchiveProxyPath);

            _package.Job.LocalArchiveSourcePath = obj.Metadata.GetFullLocalPath();
            _package.Job.LocalArchiveProxyPath = obj.Metadata.GetString((int)BuiltinFields.PreparedProxyPath);

            _package.Job.DoubleCopyPath = obj.Metadata.GetString((int)BuiltinFields.ArchiveDoubleCopyPath);
            _package.Job.DoubleCopyProxyPath = obj.Metadata.GetString((int)BuiltinFields.ArchiveDoubleCopyProxyPath);
        }
        /// <summary>
        /// returns true if obj is delete from db
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool DeleteObjectIfChildNotExist(CasObject obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Only assets and containers are counted, recursively. Other child types do not stop
            // the deletion.
            int numberofchild = obj.GetItemCount(true, CasObjectType.Asset, false);
            numberofchild += obj.GetItemCount(true, CasObjectType.Container, false);

            if (numberofchild == 0)
            {
                obj.IsDeleted = true;
                // The object leaves the area only when the database delete succeeds. The return
                // value still reports only whether no children were found.
                if (Project.Database.ObjectDelete(obj))
                {
                    Project.RemoveItemFromArea(obj);
                }
            }

            return numberofchild == 0;
        }

        private void DeleteObjectOnly(CasObject obj)
        {
            // An object with no owner project has no database to delete from and is left
            // untouched.
            if (obj.OwnerProject == null)
            {
                return;
            }

            // The storyboard and thumbnail are removed only after the database delete succeeds, so
            // a failed delete keeps the object fully intact.
            if (obj.OwnerProject.Database.ObjectDelete(obj))
            {
                obj.DeleteStoryboard();
                obj.DeleteThumbnail();

                obj.OwnerProject.RemoveItemFromArea(obj);
            }
        }

        #endregion // End of: Delete
    }
} // End of namespace
