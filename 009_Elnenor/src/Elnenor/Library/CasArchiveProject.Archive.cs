/*
 * Archives project objects, and whole trees of their children, to the known archive servers.
 * ArchiveWithThread starts one background archiver thread that runs the collection-level Archive.
 * If that thread is still running, the request is queued instead, and a background worker started
 * on the first queued request replays it once the thread ends. The collection-level Archive sizes
 * the progress bar and calls the per-object Archive for each object. The per-object Archive copies
 * and prepares the object, checks security, gets a package from IArchiveHelper, maps the helper's
 * result code to messages, saves the archive object, sends the package to the server that owns the
 * chosen disk, and then recurses into the children. The per-object calls share
 * m_LastRequestResult, m_DontShowDiskNotFound and m_CancelArchiving, which the batch and its
 * recursive calls read and write.
 */
using System;
using Elnenor.Servers;
using System.IO;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Utility;
using System.Collections.Generic;
using Elnenor.StorageManagement;
using System.Threading;
using System.Xml.Linq;
using Elnenor.Servers.MPS;
using System.Windows.Forms;
using static Elnenor.Library.CasLang;
using static Elnenor.Library.CasStatics;
using static Elnenor.Library.CasServersStatics;
using static Elnenor.Library.ObmenoFileHasher;
using Elnenor.MAM.UI;
using Elnenor.MAM;
using Elnenor.MAM.Services;

namespace Elnenor.Library
{
	public partial class CasArchiveProject : IDisposable
	{
		#region Private Methods

		/// <summary>
		/// Cancels whatever archive job and index-creation job are recorded in this object's
		/// properties, then clears those entries. Each job is handled on its own, so an object with
		/// neither property stored causes no network traffic at all.
		/// </summary>
		private void sendDeleteCancelPackage(CasObject obj)
		{
			// This is the job ID that doAdditionalJob writes under the object's GUID when the
			// object is archived.
			var jobID = Project.Database.ObjectPropertiesGet(obj.GUID, MtsStorageManagementKeys.ObjectArchiveJobID);
			if (jobID != null)
			{
				CasArchivePackage package = new CasArchivePackage();
				package.Job.JobID = jobID.ToString();
				package.Job.MpsPackage = new MPSPackage();
				package.Job.MpsPackage.PackageID = package.Job.JobID;
				package.Type = CasArchiveCommand.Cancel;

				// The package is serialized once, and the same command goes to every online
				// archive server, not only to the one holding the job.
				CasCommand cmnd = new CasCommand(CasCommandTypes.PackageToArchive, MtsConverter.ToByteArray(package));

				foreach (var server in ArchiveServerList)
				{
					if (MtsArchiverServerInfo.IsNullOrOffline(server) == false)
					{
						Talker.Send(server.OwnerConnection, cmnd);
					}
				}
				// The command is disposed only after the loop has sent it to all servers.
				cmnd.Dispose();
				// Because the properties are removed here, a repeated call finds no job ID and
				// sends nothing.
				Project.Database.ObjectPropertiesDelete(obj.GUID, MtsStorageManagementKeys.ObjectArchiveJobID);
				Project.Database.ObjectPropertiesDelete(obj.GUID, MtsStorageManagementKeys.TargetArchiveServerName);
				// The same job is also cancelled as a push job through the archive helper.
				ServiceLocator.GetService<IArchiveHelper>().CancelPushJob(package.Job);

			}

			var inxCreationJobID = Project.Database.ObjectPropertiesGet(obj.GUID, MtsStorageManagementKeys.IndexCreationJobID);
			if (inxCreationJobID != null)
			{
				CasArchivePackage package = new CasArchivePackage();
				package.Job.JobID = inxCreationJobID.ToString();
				package.Job.MpsPackage = new MPSPackage();
				package.Job.MpsPackage.PackageID = package.Job.JobID;
				package.Type = CasArchiveCommand.Cancel;

				CasCommand cmnd = new CasCommand(CasCommandTypes.PackageToArchive, MtsConverter.ToByteArray(package));

				foreach (var server in ArchiveServerList)
				{
					if (MtsArchiverServerInfo.IsNullOrOffline(server) == false)
					{
						Talker.Send(server.OwnerConnection, cmnd);
					}
				}
				cmnd.Dispose();
				// For the index job only its own ID property is removed; there is no server-name
				// cleanup and no helper cancel.
				Project.Database.ObjectPropertiesDelete(obj.GUID, MtsStorageManagementKeys.IndexCreationJobID);
			}

		}
		#endregion

		#region Public Methods

		public bool ArchiveServerExists()
		{
			// Returns false when the list is null as well as when it is empty.
			return ArchiveServerList != null && ArchiveServerList.Count > 0;
		}

		/// <summary>
		/// If reading the thread state throws, the catch reports no running archiver, and callers
		/// then start a new thread.
		/// </summary>
		public bool IsArchivePrepaperThreadAlive()
		{
			try
			{
				return m_thArchiver != null && m_thArchiver.IsAlive;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Loops forever on a background thread. Every 500 ms it checks the queue, then polls every
		/// 100 ms until the archiver thread has ended before dequeuing. It hands each request back
		/// to ArchiveWithThread, which re-checks the thread and normally starts a new archiver
		/// thread.
		/// </summary>
		private void archiveQueueWorker()
		{
			while (true)
			{
				Thread.Sleep(500);
				while (m_Queue.Count > 0)
				{
					Thread.Sleep(100);
					if (!IsArchivePrepaperThreadAlive())
					{
						var param = m_Queue.Dequeue();
						ArchiveWithThread(param.objList, param.targetArchiveParent, param.archParams);
					}
				}
			}
		}

		/// <summary>
		/// Returns true when an archiver thread was started now, and false when the request was
		/// queued behind a running one. The two don't-show flags are reset on each call, so
		/// warnings suppressed during an earlier request appear again. The queue worker is created
		/// only once, on the first request that has to wait.
		/// </summary>
		public bool ArchiveWithThread(CasObjectCollection objCollTobeArchived, CasObject targetArchiveParent, MtsArchiveParams archParams)
		{
			m_DontShowDiskNotFound = false;
			m_DontShowUpdateArchiving = false;

			if (IsArchivePrepaperThreadAlive())
			{
				MtsArchiveQueueParam param = new MtsArchiveQueueParam();
				param.objList = objCollTobeArchived;
				param.targetArchiveParent = targetArchiveParent;
				param.archParams = archParams;
				m_Queue.Enqueue(param);
				if (m_threadQueueWorker == null)
				{
					m_threadQueueWorker = new Thread(archiveQueueWorker);
					m_threadQueueWorker.Name = "ArchiveQueueThread";
					m_threadQueueWorker.IsBackground = true;
					m_threadQueueWorker.Start();
				}

				return false;
			}

			m_thArchiver = new Thread(Archive);
			m_thArchiver.IsBackground = true;
			// The apartment state has to be set before Start; setting it on a thread that is
			// already running throws.
			m_thArchiver.SetApartmentState(ApartmentState.STA);
			m_thArchiver.Name = "Archiver Thread";
			// A parameterized thread start takes a single object, so the three arguments travel in
			// an array that Archive(object) unpacks by position.
			m_thArchiver.Start(new object[] { objCollTobeArchived, targetArchiveParent, archParams });
			return true;
		}

		/// <summary>
		/// Thread entry point. It gives the run a fresh m_reqParam and logs any exception, because
		/// an unhandled exception on a worker thread would end the process.
		/// </summary>
		private void Archive(object objs)
		{
			m_reqParam = new MtsRequestQuestionParams();
			object[] objects = (object[])objs;
			try
			{
				Archive(objects[0] as CasObjectCollection, objects[1] as CasObject, (MtsArchiveParams)objects[2]);
			}
			catch (Exception ex)
			{
				ServiceLocator.GetService<IApplicationInformer>().WriteLog("Archiver Thread: " + ex);
			}
		}

		/// <summary>
		/// Shows a message and stops when no archive server is known. It stops without a message
		/// when the target does not belong to an ARCHIVE project.
		/// </summary>
		public void Archive(CasObjectCollection objCollTobeArchived, CasObject targetArchiveParent, MtsArchiveParams archParams)
		{
			if (!ArchiveServerExists())
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
				{
					ServiceLocator.GetService<IApplicationInformer>().MsgBox(this, new MtsInfoMessageArg(InfoMessage.NoArchiveServer));
				}
				return;
			}

			if (targetArchiveParent.OwnerProject.ProjectType != CasProjectType.ARCHIVE)
			{
				return;
			}

			MtsProgressArg allProgress = new MtsProgressArg();
			allProgress.Current = 0;
			allProgress.MaxValue = 0;
			allProgress.Task = InfoMessage.PreparingToArchive;
			allProgress.Status = InfoMessage.SendingObjectsToArchiveServer;
			allProgress.ServerName = PC_FULLNAME;

			CasObject temp = null;
			bool selectDynamicBin = false;
			m_blnRequestApplyToAll = false;
			for (int i = 0; i < objCollTobeArchived.Count; i++)
			{
				temp = objCollTobeArchived[i];
				// Objects that already have a database ID count their items with
				// GetItemCount(true), and new ones with false. For example, objects counting 3 and
				// 5 give a MaxValue of 8, and the per-object Archive adds 1 to Current for each
				// object or child it visits.
				if (temp.ObjectID > 0)
				{
					allProgress.MaxValue += temp.GetItemCount(true);
				}
				else
				{
					allProgress.MaxValue += temp.GetItemCount(false);
				}
				// A container-type object makes the progress event fire even when the summed count
				// is 0.
				if (CasObject.CheckIfContainerType(temp.ObjectType))
				{
					selectDynamicBin = true;
				}
			}

			if ((allProgress.MaxValue > 0 | selectDynamicBin) && ServiceLocator.GetService<IApplicationInformer>() != null)
			{
				ServiceLocator.GetService<IApplicationInformer>().CatchProgressEvent(this, allProgress);
			}

			// Apply-to-all answers left from an earlier batch are cleared before this one starts.
			ServiceLocator.GetService<IArchiveHelper>().ResetApplyToAllItems();

			// Without "archive as" parameters, the target's own options are loaded. A target known
			// only by its ObjectID, with a null GUID, is first reloaded from its project's
			// database.
			if (!archParams.ArchiveAs)
			{
				if (targetArchiveParent.GUID == null)
					targetArchiveParent = targetArchiveParent.OwnerProject.Database.ObjectGet(targetArchiveParent.ObjectID);
				targetArchiveParent.LoadAllOptions(true);
			}

			for (int i = 0; i < objCollTobeArchived.Count; i++)
			{
				temp = objCollTobeArchived[i];
				// Dialogs offer apply-to-all when this batch has several objects or more requests
				// are waiting in the queue. A return of 2 ends the remaining objects of the batch.
				int retVal = Archive(temp, targetArchiveParent, archParams, objCollTobeArchived.Count > 1 | m_Queue.Count > 0, true, allProgress);
				if (retVal == 2)
				{
					break;
				}
			}
			// Progress is forced to completion even when the loop ended early through a cancel.
			allProgress.Current = allProgress.MaxValue;
			allProgress.Status = InfoMessage.Finished;
			if (ServiceLocator.GetService<IApplicationInformer>() != null)
			{
				ServiceLocator.GetService<IApplicationInformer>().SetStatusBarMessage(Project, PredefinedLang.m_langMsgReadyToArchive);
			}
		}

		/// <summary>
		/// Returns 0 on success. It returns 1 when the object is skipped (not archivable,
		/// insufficient permission, or the helper's code 1), and 2 when the whole batch must stop.
		/// Codes 3 to 6 pass through from the helper, and 3 is also returned when saving fails.
		/// Children are archived by recursion with blnCreateRequest false, so only the top-level
		/// call runs the security check.
		/// </summary>
		public int Archive(CasObject objTobeArchived, CasObject targetArchiveParent, MtsArchiveParams archParams, bool blnShowApplyToAll, bool blnCreateRequest, MtsProgressArg allProgress, CasUser user = null)
		{
			if (allProgress != null)
			{
				// A cancel set by a child call or by the user stops here at once, with progress
				// shown as complete.
				if (allProgress.IsCancelled)
				{
					allProgress.Status = InfoMessage.Canceled;
					allProgress.Current = allProgress.MaxValue;
					return 2;
				}
				allProgress.Current += 1;
				allProgress.ObjectName = objTobeArchived.ObjectName;
			}

			if (!IsArchivable(objTobeArchived)) return 1;
			//---------------------------------------------------------------
			// Yeni arsive edilecek nesne olusuyor
			bool objIdIsZero = objTobeArchived.ObjectID == -1;
			// An ObjectID of -1 marks an object that is not yet in a database; such an object is
			// analyzed once before anything is read from it.
			if (objIdIsZero && !objTobeArchived.IsAnalyzed)
			{
				objTobeArchived.Analyze();
			}

			if (objTobeArchived.Metadata == null || !objTobeArchived.Metadata.IsMetadataLoaded())
			{
				objTobeArchived.LoadMetadata();
			}

			if (objTobeArchived.Thumbnail == null)
			{
				objTobeArchived.LoadThumbnail();
			}

			CasServersStatics.Refresh();

			CasObject tobeWritten = null;
			CasArchivePackage package = new CasArchivePackage();
			// New objects and sync runs write the object itself, except that File objects are
			// copied. Objects that already have an ID are always written as a copy.
			if (objIdIsZero || archParams.IsFromSynch)
			{
				if (objTobeArchived.ObjectType != CasObjectType.File)
					tobeWritten = objTobeArchived;
				else
					tobeWritten = objTobeArchived.Copy(false, true);
			}
			else
			{
				tobeWritten = objTobeArchived.Copy(false, true);
			}

			// FolderDate is read from DateTimeOriginal before the old metadata is removed on the
			// next lines.
			if (tobeWritten.Metadata != null)
				package.Job.FolderDate = tobeWritten.Metadata.GetDateTime((int)MtsObjectFields.DateTimeOriginal);

			CasObject.RemoveOldMetadata(tobeWritten.Metadata);
			tobeWritten.Metadata.AddCreationMetadata();

			MtsRequest request = new MtsRequest(this.Project.RequestManager);
			MtsArchiveSecurityResult securityResult = MtsArchiveSecurityResult.Secure;
			// Sync runs and recursive child calls skip the check and keep the default Secure. The
			// result is stored in m_LastRequestResult, which the child calls read.
			if (!archParams.IsFromSynch && blnCreateRequest)
			{
				securityResult = checkArchiveSecurity(targetArchiveParent, tobeWritten, ref request, CasPermissionType.Add, true, user);
				m_LastRequestResult = securityResult;
			}

			// With insufficient permission, a progress event naming the parent path and the object
			// is raised, and nothing is written.
			if (securityResult == MtsArchiveSecurityResult.InSecure)
			{
				MtsProgressArg progressArg = new MtsProgressArg();
				progressArg.ObjectName = targetArchiveParent.ObjectName + "\\" + tobeWritten.ObjectName;
				ServiceLocator.GetService<IApplicationInformer>().CatchProgressEvent(this, progressArg);
				progressArg.Status = InfoMessage.Canceled;
				progressArg.Task = InfoMessage.Archive;
				progressArg.Message = new MtsInfoMessageArg(InfoMessage.InSufficientPermissions);
				progressArg.ServerName = CasStatics.PC_FULLNAME;
				return 1;
			}
			if (securityResult == MtsArchiveSecurityResult.Requested)
			{
				package.Job.IsArchiveRequested = true;
				tobeWritten.StatusAdd(CasObjectStatus.Requested);
				tobeWritten.SubStatus = CasObjectSubStatus.NewAdded;
			}
			// Checking the stored field as well means children of a requested parent, whose own
			// check was skipped, are also packaged as requested jobs.
			if (m_LastRequestResult == MtsArchiveSecurityResult.Requested)
			{
				package.Job.IsArchiveRequested = true;
			}

			package.Job.RefObjectID = objTobeArchived.ObjectID;
			package.Job.RefProjectGUID = objTobeArchived.OwnerProject.GUID;
			package.Job.ObjectType = objTobeArchived.ObjectType;
			package.Job.AssetType = objTobeArchived.AssetType;

			tobeWritten.ParentObject = targetArchiveParent;
			// Tag is copied only when it holds a bool; any other value becomes false.
			tobeWritten.Tag = objTobeArchived.Tag is bool ? (objTobeArchived.Tag) : false;
			MtsDisk disk = null;
			int exceptionCode = 0;
			bool isReferenced = false;
			// Only Asset and File objects get a package from the helper. Folders and bins go
			// straight on to saving and to the child recursion.
			if ((objTobeArchived.ObjectType == CasObjectType.Asset || objTobeArchived.ObjectType == CasObjectType.File))
			{
				// A source held in a different archive project counts as referenced. Referenced
				// sources, like dynamic-bin runs, log errors instead of showing dialogs.
				isReferenced = (objTobeArchived.OwnerProject.ProjectType == CasProjectType.ARCHIVE && objTobeArchived.OwnerProject.GUID != tobeWritten.OwnerProject.GUID);

				if (!IsElnenorOnline)
				{
					tobeWritten.OwnerProject.SetDynamicAttributes(tobeWritten);
				}

				exceptionCode = ServiceLocator.GetService<IArchiveHelper>().GetPackage(tobeWritten, objTobeArchived, package, archParams, blnShowApplyToAll);
				// A cancel flag raised while GetPackage runs overrides whatever code the helper
				// returned.
				if (m_CancelArchiving)
				{
					exceptionCode = 2;
				}

				if (exceptionCode == 1) // Source file not exists
				{
					if (!archParams.FromDynamicBin && !isReferenced)
					{
						ServiceLocator.GetService<IApplicationInformer>().MsgBox(this, ApplicationName, string.Format(CasLang.PredefinedLang.m_langMsgSourceFileCannotbeAccessed, objTobeArchived.ObjectName), MessageBoxButtons.OK);
					}
					else
					{
						ServiceLocator.GetService<IApplicationInformer>().WriteLog(string.Format(CasLang.PredefinedLang.m_langMsgSourceFileCannotbeAccessed, objTobeArchived.ObjectName));
					}

					if (request != null)
						request.Delete();

					return exceptionCode;
				}
				else if (exceptionCode == 2 || exceptionCode == 5)
				{
					if (request != null)
						request.Delete();
					return exceptionCode;
				}
				else if (exceptionCode == 3) // No Archive Server disk
				{
					if (!m_DontShowDiskNotFound)
					{
						if (!archParams.FromDynamicBin && !isReferenced)
						{
							ServiceLocator.GetService<IApplicationInformer>().MsgBox(this, ApplicationName, String.Format(CasLang.PredefinedLang.m_langMsgNoDisk, objTobeArchived.ObjectName), MessageBoxIcon.Warning, MessageBoxButtons.OK, blnShowApplyToAll ? CasLang.PredefinedLang.strApplyAllItems : null);
						}
						else
						{
							ServiceLocator.GetService<IApplicationInformer>().WriteLog(String.Format(CasLang.PredefinedLang.m_langMsgNoDisk, objTobeArchived.ObjectName));
						}
					}
					if (request != null)
						request.Delete();
					// A ticked apply-to-all box stops the rest of this request: later disk
					// warnings stay hidden and the returned 2 ends the batch.
					if (ServiceLocator.GetService<IUserInterfaceService>().MessageBox.CheckValue)
					{
						m_DontShowDiskNotFound = true;
						return 2;
					}
					return exceptionCode;
				}
				else if (exceptionCode == 4) // Old file not avaliable
				{
					if (!archParams.FromDynamicBin && !isReferenced)
					{
						ServiceLocator.GetService<IApplicationInformer>().MsgBox(this, ApplicationName, string.Format(CasLang.PredefinedLang.m_langMsgOldDiskNotAvaliable, objTobeArchived.ObjectName), MessageBoxButtons.OK);
					}
					else
					{
						ServiceLocator.GetService<IApplicationInformer>().WriteLog(String.Format(CasLang.PredefinedLang.m_langMsgOldDiskNotAvaliable, objTobeArchived.ObjectName));
					}
					if (request != null)
						request.Delete();
					return exceptionCode;
				}
				else if (exceptionCode == 6) // MPS_NOT_FOUND
				{
					if (!archParams.FromDynamicBin && !isReferenced)
					{
						ServiceLocator.GetService<IApplicationInformer>().MsgBox(this, ApplicationName, CasLang.PredefinedLang.m_langMsgMPSNotFound, MessageBoxIcon.Warning, MessageBoxButtons.OK, blnShowApplyToAll ? CasLang.PredefinedLang.strApplyAllItems : null);
					}
					else
					{
						ServiceLocator.GetService<IApplicationInformer>().WriteLog(CasLang.PredefinedLang.m_langMsgMPSNotFound);
					}

					if (request != null)
						request.Delete();

					// A ticked apply-to-all box returns 2, which ends the batch.
					if (ServiceLocator.GetService<IUserInterfaceService>() != null && ServiceLocator.GetService<IUserInterfaceService>().MessageBox.CheckValue)
					{
						return 2;
					}
					return exceptionCode;
				}
				if (m_LastRequestResult == MtsArchiveSecurityResult.Requested)
				{
					doRequestWorks(request, exceptionCode, package, tobeWritten);
				}

			}

			// This runs for every object type while a request is pending, with no object argument.
			// Asset and File objects have already had the call with their object just above.
			if (m_LastRequestResult == MtsArchiveSecurityResult.Requested)
			{
				doRequestWorks(request, exceptionCode, package, null);
			}

			addFileUniqueID(tobeWritten, package.Job);
			// A disk is looked up only when the helper put a positive serial number in the job.
			// Without a disk, nothing is sent to any server.
			if (package.Job.DiskSerialNumber > 0)
				disk = this.ArchiveServerList.GetDiskBySerialNumber(package.Job.DiskSerialNumber);

			// With a disk, the object gets storyboard metadata and the Archived status, unless the
			// package is a Cancel. It is then saved, or on sync only its target server name is
			// recorded, and the MPS parameters are updated with the saved GUID and name.
			if (disk != null)
			{
				CasObject.PutStoryboardMetadata(tobeWritten);
				if (package.FileCreationType != CasFileCreationType.Cancel)
					tobeWritten.StatusAdd(CasObjectStatus.Archived);
				if (!archParams.IsFromSynch)
				{
					// saveArchiveObject also returns false for OnlyNewAsset packages, so that path
					// returns 3 here as well.
					if (!saveArchiveObject(tobeWritten, objTobeArchived, package))
					{
						return 3;
					}
				}
				else
				{
					this.Project.Database.ObjectPropertiesSet(tobeWritten.GUID, MtsStorageManagementKeys.TargetArchiveServerName, disk.OwnerServer.Name);
				}
				updatePackage(tobeWritten, package.Job);
			}
			else if (exceptionCode == 7)//EMPTY ASSET
			{
				package.FileCreationType = CasFileCreationType.EmptyAsset;
				if (!saveArchiveObject(tobeWritten, objTobeArchived, package))
				{
					return 3;
				}
			}
			else
			{
				// Folders, bins, and Assets or Files with no disk and no empty-asset code are
				// saved directly.
				tobeWritten.Save();
			}

			package.Job.ObjectID = tobeWritten.ObjectID;

			// The package goes to the server that owns the disk, and then proxy creation is
			// requested through sendHalfArchiving.
			if (disk != null && package.FileCreationType != CasFileCreationType.Cancel)
			{
				SendPackage(package, disk.OwnerServer);
				this.sendHalfArchiving(tobeWritten, package.Job);
			}

			// Sources that already have an ID load their children from the database. New objects
			// keep whatever child list they already have.
			if (!objIdIsZero)
			{
				loadChilds(objTobeArchived);
			}

			if (objTobeArchived.ChildObjects != null)
			{
				for (int i = 0; i < objTobeArchived.ChildObjects.Count; i++)
				{
					CasObject temp = objTobeArchived.ChildObjects[i];
					// Children the current user cannot read are skipped without any message.
					if (checkSecurity(temp, CasPermissionType.Read, true) == MtsArchiveSecurityResult.InSecure)
						continue;

					if (!archParams.ArchiveAs)
					{
						tobeWritten.LoadAllOptions(true);
					}

					// Each child uses the caller's parameters under "archive as", and otherwise
					// the settings of the folder it is being archived into, loaded just above. The
					// dynamic-bin flags below are copied onto whichever parameter object is
					// chosen.
					MtsArchiveParams newParams = archParams.ArchiveAs ? archParams : tobeWritten.ArchiveSettings;

					if (archParams.FromDynamicBin)
					{
						newParams.FromDynamicBin = true;
						newParams.ContinueOnDuplicateArchiving = archParams.ContinueOnDuplicateArchiving;
						newParams.DeleteSourceFile = archParams.DeleteSourceFile;
					}

					var retVal = Archive(temp, tobeWritten, newParams, (objTobeArchived.ChildObjects.Count > 1), false, allProgress);
					// A 2 from any child marks the shared progress as cancelled, so sibling calls
					// and the batch loop stop too.
					if (retVal == 2)
					{
						allProgress.IsCancelled = true;
						allProgress.Status = InfoMessage.Canceled;
						allProgress.Current = allProgress.MaxValue;
						return retVal;
					}
				}
				if (m_LastRequestResult == MtsArchiveSecurityResult.Requested)
				{
					// Once all children are done, the requested status is applied to the whole new
					// subtree.
					this.Project.RequestManager.SetAllChildrenStatus(tobeWritten, CasObjectStatus.Requested, CasObjectSubStatus.NewAdded, true, true);
				}
			}
			else
			{
				// Objects without children are disposed. Their source is disposed too, except when
				// it is a File object.
				tobeWritten.Dispose();
				if (objTobeArchived.ObjectType != CasObjectType.File)
					objTobeArchived.Dispose();
			}
			return 0;
		}

		/// <summary>
		/// Stores a unique ID for one of the object's paths, computed with the job's trim
		/// parameters, under OriginalOYPath. The path stays null if GetOneOfPath finds none.
		/// </summary>
		public void addFileUniqueID(CasObject obj, CasArchiveJob job)
		{
			string path = null;

			obj.Metadata.GetOneOfPath(ref path);
			obj.Metadata.AddItem((int)MtsObjectFields.OriginalOYPath, MtsArchiveHelper.GetPathUniqueID(path, job.TrimParam));
		}

		/// <summary>
		/// Verilen job bilgilerinden bu kaydin daha once olup olmadigi kontrol edilir.
		/// </summary>
		/// <param name="Job"></param>
		/// <returns></returns>
		public List<FileSignatureSearchResultItem> AlreadyArchived(CasArchiveJob Job, CasTrimParamater trimparam, MtsArchiveParams arcParams = null)
		{
			if (trimparam == null)
			{
				string transcodeProfile = Convert.ToString(Job.TranscodeProfile);
			}

			// Returns the records that already match this job. It may return null or an empty list
			// when nothing matches, and it returns an empty list after an exception.
			try
			{
				List<FileSignatureSearchResultItem> list = null;
				if (arcParams != null && arcParams.UseFilePathtoDetectExistingFiles)
				{
					// Path mode looks the source path up in the owner project's database. A match
					// with bit 32 set in Status is disposed and ignored.
					CasObject objectByPath = Project.OwnerProject.Database.ObjectGetByPath(Job.ArchiveSourcePath);
					if (objectByPath != null)
					{
						if ((objectByPath.Status & 32) == 32)
						{
							objectByPath.Dispose();
							objectByPath = null;
						}
						else
						{
							objectByPath.LoadMetadata();
							list = new List<FileSignatureSearchResultItem>(1);
							// The single result is built from the object's ID and two metadata
							// values read by their numeric keys.
							list.Add(new FileSignatureSearchResultItem(objectByPath.ObjectID, objectByPath.Metadata.GetString(1034), objectByPath.Metadata.GetLong(2009)));
						}
					}
				}
				else
				{
					string signature = null;
					string fullSignature = null;
					// For trimmed jobs, the signature comes from the stored signature of the
					// source object. That source is chosen by TrimSourceObjectID first, and by the
					// job's ObjectID otherwise.
					if (Job.TrimParam != null)
					{
						CasObject sourceObject = null;
						if (!string.IsNullOrEmpty(Job.TrimParam.TrimSourceObjectID))
						{
							sourceObject = Project.Database.ObjectGet(Job.TrimParam.TrimSourceObjectID);
						}
						else if (Job.ObjectID > 0)
						{
							sourceObject = Project.Database.ObjectGet(Job.ObjectID);
						}

						// A 56-character stored signature is split up: characters 0 to 31 form the
						// base signature, 33 to 43 parse as the start timecode, and 45 to the end
						// as the end timecode. MarkIn and MarkOut are added to the start timecode,
						// giving "base markIn markOut".
						if (sourceObject != null && !string.IsNullOrEmpty(sourceObject.FileSignature) && sourceObject.FileSignature.Length == 56)
						{
							signature = sourceObject.FileSignature.Substring(0, 32);
							fullSignature = signature;
							String startText = sourceObject.FileSignature.Substring(33, 11);
							String endText = sourceObject.FileSignature.Substring(45);
							CasTimeCode startTimeCode = new CasTimeCode(startText);
							CasTimeCode endTimeCode = new CasTimeCode(endText);
							CasTimeCode markIn = startTimeCode + trimparam.MarkIn;
							CasTimeCode markOut = startTimeCode + trimparam.MarkOut;
							fullSignature = signature + " " + markIn + " " + markOut;
						}
					}
					// Without a stored signature, the file at ArchiveSourcePath is hashed (with
					// the Sequence flag passed), and trim marks are appended when present.
					if (signature == null)
					{
						signature = ComputeMD5Hash(Job.ArchiveSourcePath, Job.AssetType == CasObjectType.Sequence);
						fullSignature = signature;
						if (trimparam != null)
						{
							fullSignature = fullSignature + " " + trimparam.MarkIn + " " + trimparam.MarkOut;
						}
					}
					// The job keeps the full signature, so the record saved later carries it.
					Job.FileSignature = fullSignature;
					list = Project.Database.ObjectFileSignatureExists(fullSignature);
					// Untrimmed jobs with no exact match get a second lookup by original
					// signature. Matches with status bit 32 set are ignored in the same way.
					if ((list == null || list.Count == 0) && trimparam == null)
					{
						CasObject existingObject = Project.Database.ObjectOriginalFileSignatureExistsWithoutMetadata(signature);
						if (existingObject != null)
						{
							if ((existingObject.Status & 32) == 32)
							{
								existingObject.Dispose();
								existingObject = null;
							}
							else
							{
								existingObject.LoadMetadata();
								list = new List<FileSignatureSearchResultItem>(1);
								list.Add(new FileSignatureSearchResultItem(existingObject.ObjectID, existingObject.Metadata.GetString(1034), existingObject.Metadata.GetLong(2009)));
							}
						}
					}
				}
				return list;
			}
			catch (Exception ex)
			{
				// The error is reported and an empty list is returned, which callers read as "no
				// existing copy".
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
				{
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("AlreadyArchived: ", ex));
				}
				return new List<FileSignatureSearchResultItem>(0);
			}
		}

		/// <summary>
		/// Tasinmasina izin verilen tum nesneleri kontrol eder.
		/// Ve asset, filem veya bin tipindeyse arsivlemeye musaittir
		/// dondurur.
		/// </summary>		
		/// <param name="objTobeArchived">Kaynak Nesne</param>
		public static bool IsArchivable(CasObject objTobeArchived)
		{
			// Only Bin, Asset, Folder and File objects can be archived. For anything else the
			// per-object Archive returns 1.
			if (objTobeArchived.ObjectType != CasObjectType.Bin && objTobeArchived.ObjectType != CasObjectType.Asset
				&& objTobeArchived.ObjectType != CasObjectType.Folder && objTobeArchived.ObjectType != CasObjectType.File)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Olusturulma tipine gore ilgili asset hazir bir sekilde
		/// saklanir.
		/// * Overwrite: Paket dagitimi basladiktan sonra database'e kayit.
		/// * New: Ilk evvela database'e kayit edilmesi gerekir.
		/// </summary>
		/// <param name="newObj">Olusturulacak Nesne</param>
		/// <param name="sourceObj">Arsivlenen Nesne</param>
		/// <param name="package"></param>
		/// <returns></returns>
		public bool saveArchiveObject(CasObject newObj, CasObject sourceObj, CasArchivePackage package)
		{
			// Returns true for Cancel, for Overwrite and for a successful save. It returns false
			// for OnlyNewAsset and for a failed save. Progress is added for every type except
			// OnlyNewAsset and EmptyAsset, and category and field definitions are imported before
			// any save.
			if (package.FileCreationType == CasFileCreationType.Cancel)
				return true;

			if (package.FileCreationType != CasFileCreationType.OnlyNewAsset && package.FileCreationType != CasFileCreationType.EmptyAsset)
			{
				addProgress(newObj, package.Job, InfoMessage.Archive);
			}

			if (sourceObj != null)
			{
				saveObjAndImportCategoriesAndFields(newObj, sourceObj);
			}

			if (package.FileCreationType == CasFileCreationType.New)
			{
				newObj.ObjectName = package.Job.Name;
				// An object that already has a database ID gets a fresh GUID, and the job records
				// whichever GUID the object ends up with.
				if (newObj.ObjectID > 0)
				{
					newObj.GUID = Guid.NewGuid().ToString();
				}
				package.Job.ObjectGUID = newObj.GUID;
			}

			if (package.FileCreationType == CasFileCreationType.OnlyNewAsset)
			{
				// Existing assetteki son halini save;
				saveOnlyNewAsset(sourceObj, package.Job, newObj.ParentObject);
				return false;
			}
			else if (package.FileCreationType == CasFileCreationType.Overwrite)
			{
				// The owner project is taken from the parent before overwriting, so the record
				// goes into the archive project.
				newObj.OwnerProject = newObj.ParentObject.OwnerProject;
				newObj.Overwrite();
			}
			else if (package.FileCreationType != CasFileCreationType.Cancel)
			{
				// All remaining creation types are saved as an Asset. doAdditionalJob first stores
				// the job ID and target server under the GUID, which sendDeleteCancelPackage reads
				// later.
				newObj.ObjectType = CasObjectType.Asset;

				doAdditionalJob(newObj, package.Job);

				// Here dynamic attributes are set only when online, while the per-object Archive
				// sets them for Assets and Files only when offline.
				if (IsElnenorOnline)
				{
					newObj.OwnerProject.SetDynamicAttributes(newObj);
				}

				//metadatayi DB'ye kaydetmeden once proxy metadatalarini temizle
				CasObject.RemoveProxyMetadata(newObj, false);

				bool isSaved = newObj.Save();

				return isSaved;
			}
			return true;

		}

		/// <summary>
		/// Varolan bir assetin Only New package'i geldiyse
		/// varolan assetin son versiyonu acilir, metadatalar
		/// packageden alinan verilerle set'lenir
		/// assetin guncel olan son haline version olarak set'lenir.
		/// EKLENEN tum tettikleyiciler buraya eklenmeli RMF yardimiysa...(!!!)
		/// </summary>
		/// <param name="sourceObject"></param>
		/// <param name="job"></param>
		/// <param name="parentObj"></param>
		private void saveOnlyNewAsset(CasObject sourceObject, CasArchiveJob job, CasObject parentObj)
		{
			// Archive edildigi halde projede gorunmeyen bu nesne
			// hangi asset'e ait bir versiyon ise o asset acilir.
			// Daha Sonra update edilir, versiyoni dusurulur.
			CasObject target = Project.Database.ObjectGet(job.ExistingObjectID);
			// Without the existing object, nothing is saved and no version is created.
			if (target == null)
			{
				return;
			}

			// A fully loaded copy of the existing asset is saved under the new parent. It takes
			// the source's GUID when the source has no ID yet, and it takes its custom metadata
			// and name from the source and the job.
			target.LoadWithAllParts(true);
			CasObject newTarget = target.Copy(false, true);

			if (sourceObject.ObjectID < 1)
				newTarget.GUID = sourceObject.GUID;
			newTarget.ParentObject = parentObj;
			CasObject.TransferRealCustomMetadata(sourceObject, newTarget, false);
			newTarget.ObjectName = job.Name;
			newTarget.Save();

			// An unsaved source takes the new object's ID, so callers holding it see the saved
			// record.
			if (sourceObject.ObjectID < 1)
				sourceObject.ObjectID = newTarget.ObjectID;
			if (job.ExistingObjectID < 1)
				return;

			// The existing asset is then recorded as a version of the new object and saved under
			// the job's user name.
			newTarget.Versions.CreateAssetVersion(job.ExistingObjectID).Save(job.CurrentUserName);
		}

		public CasNetConnParam GetServerConnection(CasObject obj)
		{
			// The disk is found by the card serial stored in metadata. The method returns null
			// when that serial is not positive or no known disk matches it.
			long serialNumber = obj.Metadata.GetLong((int)MtsObjectFields.FlashMemoryCardSerial);
			if (serialNumber < 1)
				return null;
			MtsDisk disk = ArchiveServerList.GetDiskBySerialNumber(serialNumber);
			if (disk == null)
				return null;
			return disk.OwnerServer.ConnParam;
		}

		private void doAdditionalJob(CasObject obj, CasArchiveJob Job)
		{
			//arsive edilirken db ye yaziliyor
			this.Project.Database.ObjectPropertiesSet(obj.GUID, MtsStorageManagementKeys.ObjectArchiveJobID, Job.JobID);
			MtsDisk disk = this.ArchiveServerList.GetDiskBySerialNumber(Job.DiskSerialNumber);
			if (disk != null)
			{
				this.Project.Database.ObjectPropertiesSet(obj.GUID, MtsStorageManagementKeys.TargetArchiveServerName, disk.OwnerServer.Name);
			}
			// The current file path and original date are copied into the archive-specific fields.
			obj.Metadata.AddItem((int)MtsObjectFields.ArchiveServerPath, obj.Metadata.GetString((int)MtsObjectFields.FilePath));
			DateTime tcTempDate = obj.Metadata.GetDateTime((int)MtsObjectFields.DateTimeOriginal);
			obj.Metadata.AddItem((int)MtsObjectFields.OriginalCreationDate, tcTempDate);
		}

		private void saveObjAndImportCategoriesAndFields(CasObject newObj, CasObject sourceObj)
		{
			// The new object's category links are deleted in its own database first. The
			// categories, and for objects moved between projects also the metadata fields, are
			// then checked against the target project.
			newObj.OwnerProject.Database.CategoriedObjectDeleteCategories(newObj);
			if (newObj.Categories != null && newObj.Categories.Count > 0)
			{
				CasFCHelper.CategoryCheckForImport(sourceObj.OwnerProject, newObj.OwnerProject, newObj.Categories);
			}

			if (newObj.Metadata != null && sourceObj.OwnerProject.GUID != newObj.OwnerProject.GUID)
			{
				CasFCHelper.FieldCheckForImport(sourceObj.OwnerProject, newObj.OwnerProject, newObj.Metadata.Items);
			}
		}

		/// <summary>
		/// Acts only when the job asks for a proxy. For offline archives a proxy package is sent
		/// unless the proxy is archived offline as well: with a proxy profile it is sent with the
		/// package and the delete-source flag, otherwise with the existing proxy path.
		/// </summary>
		private void sendHalfArchiving(CasObject objTobeArchived, CasArchiveJob Job)
		{
			if (Job.ArcProxy)
			{
				if (Job.IsOfflineArchive)
				{
					if (!Job.IsProxyOfflineArchive)
					{
						Job.ArcProxy = true;
						CasArchivePackage package = new CasArchivePackage();
						package.Job = Job;
						bool blnDeleteSourceFiles = Job.DeleteSourceAfterCreateProxy;
						if (Job.ProxyProfile != null)
						{
							objTobeArchived.OwnerProject.ArchiveProject.SendProxyPackage(objTobeArchived, null, package, true, blnDeleteSourceFiles);
						}
						else
						{
							objTobeArchived.OwnerProject.ArchiveProject.SendProxyPackage(objTobeArchived, objTobeArchived.Metadata.GetString((int)MtsObjectFields.ProxyPath), null, true);
						}
					}
				}
				else
				{
					// Online archives need a proxy disk and never delete source files. A proxy
					// path is built when metadata holds none.
					bool blnDeleteSourceFiles = false;
					CasArchivePackage package = new CasArchivePackage();
					package.Job = Job;
					MtsDisk disk = objTobeArchived.OwnerProject.ArchiveProject.ArchiveServerList.GetProxyDisk(objTobeArchived);
					if (disk != null)
					{
						if (Job.ProxyProfile != null)
						{
							objTobeArchived.OwnerProject.ArchiveProject.SendProxyPackage(objTobeArchived, null, package, true, blnDeleteSourceFiles);
						}
						else
						{
							string strProxyPath = objTobeArchived.Metadata.GetString((int)MtsObjectFields.ProxyPath);
							if (string.IsNullOrEmpty(strProxyPath))
							{
								strProxyPath = CasObject.ConstructProxyPath(objTobeArchived, false, false, false);
							}
							objTobeArchived.OwnerProject.ArchiveProject.SendProxyPackage(objTobeArchived, strProxyPath, null, true);
						}
					}
				}
			}
		}


		private void updatePackage(CasObject obj, CasArchiveJob Job)
		{
			// Jobs without MPS parameters are left untouched.
			if (Job.MpsPackage == null || Job.MpsPackage.ParameterCollection == null)
			{
				return;
			}

			// Each key is removed before it is added, so only one entry remains per key. AssetID
			// is removed and not replaced, while ObjectID now holds the saved object's GUID.
			Job.MpsPackage.ParameterCollection.Remove("ObjectID");
			Job.MpsPackage.ParameterCollection.Remove("AssetID");
			Job.MpsPackage.ParameterCollection.Remove("ObjectName");
			Job.MpsPackage.ParameterCollection.Add("ObjectID", obj.GUID);
			Job.MpsPackage.ParameterCollection.Add("ObjectName", obj.ObjectName);
		}
		#endregion
	}
}
