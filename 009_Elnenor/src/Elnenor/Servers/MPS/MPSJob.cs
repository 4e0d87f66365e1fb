/*
 * Defines a serializable base job for a media-processing server: it carries the job's identity,
 * status, priority, progress and error flags, and it holds the shared steps that subclasses use
 * around their own Start, Cancel and ReleaseResources overrides. Status changes go through
 * OnStatusChanged under the StatusSync lock, which updates the shared progress argument and then
 * raises StatusChanged. A typical run first calls SetSourceFilePath to connect any network folders
 * named in the package parameters and to pick the source file. DoAssetModeOperations then records
 * the produced target file as a new asset, a new source or an attachment, and Rollback removes
 * temporary, target and intermediate files if the job is undone. Fields marked NonSerialized hold
 * per-run state and come back as defaults after deserialization, so OnDeserialized rebuilds the
 * lock objects and lists.
 */
using System;
using System.IO;
using System.Threading;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using Elnenor.Library;
using Elnenor.Utility;
using System.Runtime.Serialization;
using Elnenor.Library.Enums;
using Elnenor.MAM;
using Elnenor.MAM.Services;
using Elnenor.MAM.QC;



namespace Elnenor.Servers.MPS
{
	/// <summary>
	/// Only fields without NonSerialized are persisted. The events use the field: target so that
	/// their subscriber lists stay out of the serialized data.
	/// </summary>
	[Serializable()]
    public class MPSJob
    {
        /// <summary>
        /// Not marked NonSerialized, so the owning connection is part of the serialized state,
        /// unlike the RegisteredConnections list.
        /// </summary>
        private ElnenorConnection m_OwnerConnection = null;
		private MPSJobType m_JobType;
		private bool m_ForWebProxy = false;
		private MPSPackage m_Package = null;
		/// <summary>
		/// Each constructor sets this to a new GUID string. GetPureMPSJob overwrites it afterwards
		/// so that the copy keeps the original identity.
		/// </summary>
		private string m_ID;
		/// <summary>
		/// Starts as Queued. It changes only through OnStatusChanged, except in GetPureMPSJob,
		/// which copies it directly without raising any event.
		/// </summary>
		private MPSJobStatus m_Status;
		/// <summary>
		/// Initial capacity is two. GetPureMPSJob hands the same list instance to the copy, so
		/// events added through either job appear in both.
		/// </summary>
		private List<MPSJobEvent> m_EventMessages = null;
		/// <summary>
		/// Null until assigned through ProgressArg. OnStatusChanged dereferences it, so it must be
		/// set before the first status change.
		/// </summary>
		private MtsProgressArg m_ProgressArg = null;
		private MPSJobPriority m_Priority = MPSJobPriority.Normal;
		private AssetCreationMode m_AssetCreation = AssetCreationMode.CreateNew;
		private bool m_DeleteSourceFile = false;

		/// <summary>
		/// IDs for project and files and user ID etc.
		/// </summary>
		public string ProjectID;
		public string ProjectName;
		public string AssetName;
		/// <summary>
		/// Public backing field of SourceFile, so callers can reach the path either directly or
		/// through the property.
		/// </summary>
		public string m_SourceFile;
		public string SourceFile { get { return m_SourceFile; } set { m_SourceFile = value; } }
		/// <summary>
		/// DeleteLocalCopy puts this value back into SourceFile after it deletes the local copy.
		/// </summary>
		public string OriginalSourceFile;
		/// <summary>
		/// When true, SourceFile names a local copy that DeleteLocalCopy should remove.
		/// DeleteLocalCopy clears it before deleting, so a second call does nothing.
		/// </summary>
		public bool DeleteLocalSourceFile = false;

		public string UserID;
		public string UserName;
		/// <summary>
		/// Not read anywhere in this class; GetPureMPSJob only carries it over to the copy.
		/// </summary>
		public int ErrorCount = 0;
		/// <summary>
		/// CheckJobExpired measures elapsed time from this value when the package gives
		/// JobExpireDuration. The constructors do not set it.
		/// </summary>
		public DateTime TimeAdded;
		public DateTime TimeStarted;
		public DateTime TimeCompleted;

		[NonSerialized]
		private string m_TempFolderPath = null;
		/// <summary>
		/// Lock object held by Rollback. Deserialization skips field initializers, so
		/// OnDeserialized has to create it again.
		/// </summary>
		[NonSerialized()]
		protected object SenkObj = new object();
		/// <summary>
		/// Not serialized, so it is always null after deserialization until OnDeserialized replaces
		/// it with an empty list.
		/// </summary>
		[NonSerialized()]
		private List<ElnenorConnection> m_RegisteredConnections = null;

		/// <summary>
		/// When set, Rollback checks for and deletes the target and intermediate files through this
		/// handler instead of the local file system.
		/// </summary>
		[NonSerialized()]
		protected IMtsExportStorageHandler m_TargetStorageHandler = null;
		[NonSerialized()]
		private MtsAttachment m_CreatedAttachment = null;
		/// <summary>
		/// Rollback deletes this path only when it differs from SourceFile. DoAssetModeOperations
		/// requires it to be non-null.
		/// </summary>
		[NonSerialized()]
		protected string m_TargetFilePath = null;
		[NonSerialized()]
		protected string m_TargetFilePathLocal = null;
		[NonSerialized()]
		protected string m_TargetFilePathUnc;
		/// <summary>
		/// Rollback removes this file whenever it is non-empty and exists, whatever the other flags
		/// say.
		/// </summary>
		[NonSerialized()]
		protected string m_IntermediateTargetFile;
		/// <summary>
		/// Rollback deletes this file only when m_Transcoding or m_TranscodeFinished is set.
		/// </summary>
		[NonSerialized()]
		protected string m_TempFilePath = null;

		/// <summary>
		/// Filled lazily by LoadObject. The asset operations call LoadObject when it is still null.
		/// </summary>
		[NonSerialized()]
		protected CasObject m_CurrentObject = null;
		[NonSerialized()]
		protected double Duration = 0;
		[NonSerialized()]
		public MLProject SourceProject = null;
		[NonSerialized()]
		public MLProject TargetProject = null;
		/// <summary>
		/// Flags for the operations
		/// </summary>
		[NonSerialized()]
		protected bool m_FromArchiveServer = false;
		/// <summary>
		/// SetSourceFilePath sets this to true only for an archive Retrieve task. A SetProxy task
		/// sets it to false.
		/// </summary>
		[NonSerialized()]
		protected bool m_CanRenameFile = false;
		/// <summary>
		/// Together with m_Transcoding, decides whether Rollback tries to delete m_TempFilePath.
		/// </summary>
		[NonSerialized()]
		protected bool m_TranscodeFinished = false;
		/// <summary>
		/// Rollback deletes the target file while a move is in progress, or after a move when
		/// DeleteSourceFile is false.
		/// </summary>
		[NonSerialized()]
		protected bool m_MovingFile = false;
		[NonSerialized()]
		protected bool m_FileMoved = false;
		[NonSerialized()]
		protected bool m_TranscoderCreated = false;
		[NonSerialized()]
		protected bool m_ParametersSet = false;
		[NonSerialized()]
		protected bool m_Transcoding = false;
		[NonSerialized()]
		protected bool m_StopEventHandled = false;
		[NonSerialized()]
		protected bool m_IsCancelled = false;
		/// <summary>
		/// Makes LoadObject return at once on any call after the first successful load.
		/// </summary>
		[NonSerialized()]
		protected bool m_ObjectLoaded = false;

        /// <summary>
        /// Defaults to Successful. OnStatusChanged reads it through Result on entering Finished to
        /// choose between finishing and cancelling the progress.
        /// </summary>
        private MPSJobResult m_JobResult = MPSJobResult.Successful;
		/// <summary>
		/// Bit flags that accumulate through SetErrorCode rather than being replaced.
		/// </summary>
		private CasMasError m_Error = CasMasError.None;
        [NonSerialized()]
        protected bool m_ToP2 = false;
        /// <summary>
        /// When true, Rollback leaves the target file in place because it existed before this job.
        /// </summary>
        [NonSerialized()]
        protected bool m_TargetFileAlreadyExist = false;

        [NonSerialized()]
        protected FileCopyClass m_LocalCopyClass;

        #region Events
        /// <summary>
        /// Subscribers are dropped on serialization, so a deserialized job raises no events until
        /// handlers are attached again.
        /// </summary>
        [field: NonSerialized()]
        public event MPSJobStatusHandler StatusChanged;
		[field: NonSerialized()]
		public event MPSJobProgressHandler JobProgress;
		[field: NonSerialized()]
		public event LogMessageHandler LogMessage;

		/// <summary>
		/// Applies a status change and raises StatusChanged for it. Setting the status it already
		/// has returns early and raises nothing.
		/// </summary>
		protected void OnStatusChanged(MPSJobStatus newStatus)
		{
			// The whole update, including the StatusChanged handlers, runs while StatusSync is
			// held, so concurrent callers apply their changes one after another.
			lock (StatusSync)
			{
				if (m_Status == newStatus)
					return;

				m_Status = newStatus;

				// The progress message is created lazily with Waiting, so the case branches below
				// can always set InfoMsg on it.
				if (m_ProgressArg.Message == null)
					m_ProgressArg.Message = new MtsInfoMessageArg(InfoMessage.Waiting);
				// Only Running, CopyingToMPSLocal and Finished touch the progress argument. Any
				// other status is stored and raised without any progress update.
				switch (m_Status)
				{
					case MPSJobStatus.Running:
						m_ProgressArg.Status = InfoMessage.Running;
						m_ProgressArg.Message.InfoMsg = InfoMessage.Running;
						m_ProgressArg.Start();
						break;
					case MPSJobStatus.CopyingToMPSLocal:
						m_ProgressArg.Status = InfoMessage.CopyingToMPSLocal;
						m_ProgressArg.Message.InfoMsg = InfoMessage.CopyingToMPSLocal;
						m_ProgressArg.Start();
						break;

					case MPSJobStatus.Finished:
						// A successful finish moves Current to MaxValue when Percent is not
						// already 100, so listeners see a full bar. Any other result marks the
						// progress as Canceled.
						if (Result == MPSJobResult.Successful)
						{
							m_ProgressArg.Message.InfoMsg = InfoMessage.Finished;
							m_ProgressArg.Status = InfoMessage.Finished;
							if (m_ProgressArg.Percent != 100)
								m_ProgressArg.Current = m_ProgressArg.MaxValue;
							m_ProgressArg.Finish();
						}
						else
						{
							m_ProgressArg.Status = InfoMessage.Canceled;
							m_ProgressArg.Message.InfoMsg = InfoMessage.Canceled;
							m_ProgressArg.Cancel();
						}
						break;
				}

				if (StatusChanged != null)
					StatusChanged(this, newStatus);
			}
		}
		/// <summary>
		/// Hands listeners the shared progress argument itself, not a snapshot, so they see its
		/// later changes as well.
		/// </summary>
		protected void OnJobProgress()
		{
			if (JobProgress != null)
				JobProgress(this, m_ProgressArg);
		}
		protected void OnLogMessage(string msg, System.Diagnostics.EventLogEntryType msgType)
		{
			if (LogMessage != null)
				LogMessage(this, msg, msgType);
		}

		/// <summary>
		/// Recreated in OnDeserialized. Without that, the lock in OnStatusChanged would receive
		/// null and throw after deserialization.
		/// </summary>
		[NonSerialized]
		protected object StatusSync = new object();

		#region PriorityChanged
		[field: NonSerialized()]
		public event System.Action<MPSJob> PriorityChanged;

		/// <summary>
		/// Raised only from the Priority setter, and only when the value actually changes.
		/// </summary>
		protected void OnPriorityChanged()
		{
			if (this.PriorityChanged != null)
				this.PriorityChanged(this);
		}

		#endregion
		#endregion

		#region CTor
		/// <summary>
		/// Sets a fresh ID, the Queued status and empty lists. Package, ProgressArg and TimeAdded
		/// remain unset until the caller assigns them.
		/// </summary>
		public MPSJob()
        {
			m_ID = Guid.NewGuid().ToString();
			m_Status = MPSJobStatus.Queued;
			m_EventMessages = new List<MPSJobEvent>(2);
			m_RegisteredConnections = new List<ElnenorConnection>(1);
        }
		/// <summary>
		/// Reads ForWebProxy from the package straight away. ReadPackage dereferences the package,
		/// so pack must not be null.
		/// </summary>
		public MPSJob(MPSPackage pack) : this()
		{
			m_Package = pack;
			ReadPackage();
		}
		#endregion

		/// <summary>
		/// Runs after deserialization to restore what field initializers would have done. The lock
		/// objects and m_RegisteredConnections are NonSerialized and therefore null.
		/// m_EventMessages is rebuilt only if it was stored as null.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		internal void OnDeserialized(StreamingContext context)
		{
			SenkObj = new object();
			StatusSync = new object();
			if (m_EventMessages == null)
				m_EventMessages = new List<MPSJobEvent>(2);
			if (m_RegisteredConnections == null)
				m_RegisteredConnections = new List<ElnenorConnection>(1);
		}

		#region Properties

		public MPSJobType JobType
		{
			get { return m_JobType; }
			protected set { m_JobType = value; }
		}
		public string JobID
		{
			get { return m_ID; }
			set { m_ID = value; }
		}
		/// <summary>
		/// Forwards to the package, so it throws when Package is null. Writing it also changes any
		/// other job that shares the same package.
		/// </summary>
		public MPSMessageType Command
		{
			get { return m_Package.Command; }
			set { m_Package.Command = value; }
		}
		public MPSPackage Package
		{
			get { return m_Package; }
			set { m_Package = value; }
		}
		/// <summary>
		/// Read-only, so that every change goes through OnStatusChanged and raises its event.
		/// </summary>
		public MPSJobStatus Status
		{
			get { return m_Status; }
		}
        public MPSJobResult Result
        {
            get { return m_JobResult; }
            protected set { m_JobResult = value; }
        }

		public CasMasError Error
		{
			get { return m_Error; }
			protected set { m_Error = value; }
		}

		/// <summary>
		/// Assigning the same value again raises nothing, so handlers can set Priority without
		/// looping.
		/// </summary>
		public MPSJobPriority Priority
		{
			get { return m_Priority; }
			set 
			{ 
				if (value != m_Priority)
				{
					m_Priority = value;
					this.OnPriorityChanged();
				}
			}
		}
		/// <summary>
		/// Returns the live list, so any caller can add or remove entries.
		/// </summary>
		public List<MPSJobEvent> EventMessages
		{
			get { return m_EventMessages; }
		}
		public MtsProgressArg ProgressArg
		{
			get { return m_ProgressArg; }
			set { m_ProgressArg = value; }
		}
		public bool IsCancelled
		{
			get { return m_IsCancelled; }
			protected set { m_IsCancelled = value; }
		}

		public AssetCreationMode AssetCreation 
		{
			get { return m_AssetCreation; }
			protected set { m_AssetCreation = value; }
		}
		public bool DeleteSourceFile
		{
			get { return m_DeleteSourceFile; }
			protected set { m_DeleteSourceFile = value; }
		}
		public List<ElnenorConnection> RegisteredConnections
		{
			get { return m_RegisteredConnections; }
		}

		public string TempFolderPath
		{
			get { return m_TempFolderPath; }
			set { m_TempFolderPath = value; }
		}

		public string TargetFilePath
		{
			get { return m_TargetFilePath; }
			protected set { m_TargetFilePath = value; }
		}
		protected bool FromArchiveServer
		{
			get { return m_FromArchiveServer; }
			set { m_FromArchiveServer = value; }
		}

		public bool ForWebProxy
		{
			get { return m_ForWebProxy; }
			private set { m_ForWebProxy = value; }
		}

		public CasObject CurrentObject
		{
			get { return m_CurrentObject; }
		}

        public ElnenorConnection OwnerConnection
        {
            get { return m_OwnerConnection; }
            set { this.m_OwnerConnection = value; }
        }

        public string TempFilePath
        {
            get { return m_TempFilePath; }
            protected set { m_TempFilePath = value; }
        }

        public bool ToP2
        {
            get { return m_ToP2; }
            set { this.m_ToP2 = value; }
        }

		#endregion

		#region Public Methods
		/// <summary>
		/// The base implementations do nothing, and Cancel reports false; job subclasses supply the
		/// real behaviour.
		/// </summary>
		public virtual void Start()
		{
		}
		public virtual void ReleaseResources()
		{
		}
		public virtual bool Cancel()
		{
			return false;
		}
        /// <summary>
        /// Restores SourceFile to OriginalSourceFile before the delete attempts, so SourceFile is
        /// restored even if the local copy cannot be removed.
        /// </summary>
        public void DeleteLocalCopy()
        {
            if (this.DeleteLocalSourceFile)
            {
                DeleteLocalSourceFile = false;

                String deletedLocalFile = SourceFile;
                SourceFile = OriginalSourceFile;

                int count = 0;
                bool error;
                Exception lastError = null;

                // Makes up to ten attempts with a 250 ms pause after each failure, about 2.5 s at
                // most. After ten failures count is 10, error is still true, and only a warning is
                // logged.
                do
                {
                    error = false;
                    try
                    {
                        MtsFileHelper.DeleteFile(deletedLocalFile);
                    }
                    catch (Exception ex)
                    {
                        count++;
                        error = true;
                        lastError = ex;
                        Thread.Sleep(250);
                    }
                } while (error && count < 10);

                if (error)
                {
                    OnLogMessage(String.Format("Local Copy could not be deleted! File Name is {0}", deletedLocalFile), System.Diagnostics.EventLogEntryType.Warning);
                }
            }
        }
        /// <summary>
        /// Undoes file side effects in a fixed order: the local copy, the temporary transcode file,
        /// the target file and then the intermediate file. An exception in any step skips the rest
        /// and is logged, never thrown.
        /// </summary>
        public virtual void Rollback()
		{
			try
			{
				lock (SenkObj)
				{
                    this.DeleteLocalCopy();

                    // The temporary file is only relevant once transcoding has started. Up to 30
                    // polls one second apart let a writer close the file; after that the delete is
                    // attempted anyway, and any failure is ignored.
                    if (m_Transcoding || m_TranscodeFinished)
					{
						if (File.Exists(m_TempFilePath))
						{
                            int count = 0;
                            while (count < 30 && MtsFileHelper.FileIsOpenInWriteMode(m_TempFilePath))
                            {
                                count++;
                                Thread.Sleep(1000);
                            }
							try
							{
								MtsFileHelper.DeleteFile(m_TempFilePath);
							}
							catch
							{ }
						}
					}
					// Comparing with SourceFile prevents the source itself from being deleted when
					// source and target are the same path.
					if (m_TargetFilePath != this.SourceFile)
					{
						if(m_MovingFile || (m_FileMoved && !this.DeleteSourceFile))
						{
							if (m_TargetFileAlreadyExist == false ) { 
								if (m_TargetStorageHandler != null)
								{
									if (m_TargetStorageHandler.Exists(m_TargetFilePath))
										m_TargetStorageHandler.Delete(m_TargetFilePath);
								}
								else if (File.Exists(m_TargetFilePath))
									MtsFileHelper.DeleteFile(m_TargetFilePath);
							}
						}
					}
					// The intermediate file goes through the storage handler when there is one.
					// Otherwise it is deleted from the file system, provided it exists.
					if (m_TargetStorageHandler != null)
					{
						if (!string.IsNullOrEmpty(m_IntermediateTargetFile) && m_TargetStorageHandler.Exists(m_IntermediateTargetFile))
							m_TargetStorageHandler.Delete(m_IntermediateTargetFile);
					}
					else if (!string.IsNullOrEmpty(m_IntermediateTargetFile) && File.Exists(m_IntermediateTargetFile))
						MtsFileHelper.DeleteFile(m_IntermediateTargetFile);
				}
			}
			catch (Exception ex)
			{
				OnLogMessage("Rollback failed. Exception:" + ex.Message + "\rSourceFile:" + this.SourceFile, System.Diagnostics.EventLogEntryType.Error);
			}
        }

		/// <summary>
		/// The first error is stored as is, and later errors are ORed into it. For example, with
		/// Error holding NoMXFLicense, adding CannotCreateAsset leaves both flags set.
		/// </summary>
		public void SetErrorCode(CasMasError error)
		{
			if (Error == CasMasError.None)
				Error = error;
			else
				Error = (CasMasError)((long)Error | (long)error);
		}

		/// <summary>
		/// An absolute JobExpireDate takes precedence over JobExpireDuration. For example, a
		/// one-hour duration on a job added 90 minutes ago gives taken = 1.5 h &gt; 1 h, so the job
		/// has expired. With neither key it never expires. Each value must be stored as the exact
		/// type it is cast to here.
		/// </summary>
		public bool CheckJobExpired()
		{
			if (Package.ParameterCollection.ContainsKey("JobExpireDate"))
			{
				DateTime date = (DateTime)Package.ParameterCollection["JobExpireDate"];
				if (date < DateTime.Now)
					return true;
			}
			else if (Package.ParameterCollection.ContainsKey("JobExpireDuration"))
			{
				TimeSpan duration = (TimeSpan)Package.ParameterCollection["JobExpireDuration"];
				TimeSpan taken = DateTime.Now - this.TimeAdded;
				if (duration < taken)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Builds a plain MPSJob that shares this job's package and copies its descriptive state,
		/// which serializes without any subclass. The event list and ProgressArg are shared
		/// references. Runtime flags, target paths, OwnerConnection, OriginalSourceFile and
		/// subscribers are not carried over.
		/// </summary>
		public MPSJob GetPureMPSJob()
		{
			MPSJob job = new MPSJob(this.Package);
			job.Command = this.Command;
			job.ErrorCount = this.ErrorCount;
			job.Error= this.Error;
			// The ID is set after the constructor has generated a new one, so the copy reports the
			// same JobID as this job.
			job.JobID = this.JobID;
			job.m_EventMessages = this.EventMessages;
			job.Priority = this.Priority;
			job.ProgressArg = this.ProgressArg;
			job.ProjectID = this.ProjectID;
			job.ProjectName = this.ProjectName;
			job.SourceFile = this.SourceFile;
            job.SourceProject = this.SourceProject;
            job.m_Status = this.Status;
			job.TargetProject = this.TargetProject;
			job.TimeAdded = this.TimeAdded;
			job.TimeCompleted = this.TimeCompleted;
			job.TimeStarted = this.TimeStarted;
			job.UserID = this.UserID;
			job.UserName = this.UserName;
			job.AssetCreation = this.AssetCreation;
			job.DeleteSourceFile = this.DeleteSourceFile;
            job.Result = this.Result;
            job.AssetName = this.AssetName;
            job.ForWebProxy = this.ForWebProxy;
            job.Priority = this.Priority;
			return job;
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// Checks only the first key present, in the order SourceFilePath, SourceFilePathUnc,
		/// SourceFilePathLocal. The extension is lowercased, so clip.MXF is checked as .mxf. With
		/// none of the keys present, nothing is checked.
		/// </summary>
		protected void CheckMXFLicense()
        {
            if (Package.ParameterCollection.ContainsKey("SourceFilePath"))
            {
                string path = Package.ParameterCollection["SourceFilePath"].ToString();
                string ext = Path.GetExtension(path).ToLower();
                if (MXFLicenseCheck.CanTranscodeMXF(ext) == false)
                {
                    SetErrorCode(CasMasError.NoMXFLicense);
                    throw new System.Exception("No MXF License!");
                }
            }
            else if (Package.ParameterCollection.ContainsKey("SourceFilePathUnc"))
            {
                string path = Package.ParameterCollection["SourceFilePathUnc"].ToString();
                string ext = Path.GetExtension(path).ToLower();
                if (MXFLicenseCheck.CanTranscodeMXF(ext) == false)
                {
                    SetErrorCode(CasMasError.NoMXFLicense);
                    throw new System.Exception("No MXF License!");
                }
            }
			else if (Package.ParameterCollection.ContainsKey("SourceFilePathLocal"))
			{
				string path = Package.ParameterCollection["SourceFilePathLocal"].ToString();
				string ext = Path.GetExtension(path).ToLower();
				if (MXFLicenseCheck.CanTranscodeMXF(ext) == false)
				{
					SetErrorCode(CasMasError.NoMXFLicense);
					throw new System.Exception("No MXF License!");
				}
			}
        }
		/// <summary>
		/// Works in two phases. It first connects the network folders that the package parameters
		/// require, choosing by archive task or job type, and throws if a connection fails. It then
		/// resolves SourceFile from the parameters or from the asset's metadata.
		/// </summary>
		protected void SetSourceFilePath()
		{
			// A non-empty ArchiverID marks an archive operation. The package's ArchiveJob must
			// then be a CasArchiveJob, because it is cast without a check.
			if (!string.IsNullOrEmpty(Package.ArchiverID))
			{
				m_FromArchiveServer = true;

				CasArchiveJob archiveJob = (CasArchiveJob)Package.ArchiveJob;
				// Each connection call overwrites error, so the check after this block sees only
				// the result of the last call made.
				int error = 0;
				// For Archive and Push, the target folder is connected with the remote parameters
				// when present and then with ConnectionParam. The source folder follows, ending
				// with ConnectionParam when SourceFilePath is given.
				if (archiveJob.Task == CasArchiveCommand.Archive || archiveJob.Task == CasArchiveCommand.Push)
				{
                    if (archiveJob.RemoteConnectionParam != null)
                    {
                        error = CasArchiveServerManager.ConnectArchiveServerFolder(Package.ParameterCollection["TargetFilePathUnc"].ToString(), archiveJob.RemoteConnectionParam);
                    }
					error = CasArchiveServerManager.ConnectArchiveServerFolder(Package.ParameterCollection["TargetFilePathUnc"].ToString(), archiveJob.ConnectionParam);
					if (Package.ParameterCollection.ContainsKey("SourceFilePath") && archiveJob.ConnectionParamForSourceArchive != null)
                    {
						error = CasArchiveServerManager.ConnectArchiveServerFolder(Package.ParameterCollection["SourceFilePath"].ToString(), archiveJob.ConnectionParamForSourceArchive);
                        if (archiveJob.RemoteConnectionParam != null)
                        {
                            error = CasArchiveServerManager.ConnectArchiveServerFolder(Package.ParameterCollection["SourceFilePath"].ToString(), archiveJob.RemoteConnectionParam);
                        }
                    }
                    if (Package.ParameterCollection.ContainsKey("SourceFilePath"))
					    error = CasArchiveServerManager.ConnectArchiveServerFolder(Package.ParameterCollection["SourceFilePath"].ToString(), archiveJob.ConnectionParam);
				}
                else if (archiveJob.Task == CasArchiveCommand.Retrieve || archiveJob.Task == CasArchiveCommand.SetProxy)
				{
					// For Retrieve and SetProxy, both TargetFilePathUnc and SourceFilePath must be
					// in the parameters. The last call is always the source folder with
					// ConnectionParam.
					error = CasArchiveServerManager.ConnectArchiveServerFolder(Package.ParameterCollection["TargetFilePathUnc"].ToString(), archiveJob.ConnectionParam);
					if (archiveJob.ConnectionParamForSourceArchive != null)
					{
						error = CasArchiveServerManager.ConnectArchiveServerFolder(Package.ParameterCollection["SourceFilePath"].ToString(), archiveJob.ConnectionParamForSourceArchive);
					}
                    if (archiveJob.RemoteConnectionParam != null)
                    {
                        error = CasArchiveServerManager.ConnectArchiveServerFolder(Package.ParameterCollection["TargetFilePathUnc"].ToString(), archiveJob.RemoteConnectionParam);
                        error = CasArchiveServerManager.ConnectArchiveServerFolder(Package.ParameterCollection["SourceFilePath"].ToString(), archiveJob.RemoteConnectionParam);
                    }
                    if (archiveJob.ConnectionParamForSource != null)
                    {
                        error = CasArchiveServerManager.ConnectArchiveServerFolder(Package.ParameterCollection["SourceFilePath"].ToString(), archiveJob.ConnectionParamForSource);
                    }
                    error = CasArchiveServerManager.ConnectArchiveServerFolder(Package.ParameterCollection["SourceFilePath"].ToString(), archiveJob.ConnectionParam);
                    m_CanRenameFile = archiveJob.Task == CasArchiveCommand.Retrieve;
				}
				// A positive result from the last connection attempt is logged, recorded as
				// CannotConnectToArchiveFolder and thrown. Other archive tasks leave error at 0.
				if (error > 0)
				{
					OnLogMessage("Cannot connect to the Archive folder. Error:" + CasWin32Error.GetError(error) + " Path: " + Package.ParameterCollection["TargetFilePathUnc"].ToString()+ ". User: " + archiveJob.ConnectionParam.x + " Error: " + CasWin32Error.GetError((int)error) + "\rSourceFile:" + this.SourceFile, System.Diagnostics.EventLogEntryType.Error);
					SetErrorCode(CasMasError.CannotConnectToArchiveFolder);
					throw new System.Exception("Cannot connect to the Arcihe folder.");
				}
			}
			else if (m_JobType == MPSJobType.CreateIndex || m_JobType == MPSJobType.ImageTranscode || m_JobType == MPSJobType.Copy || m_JobType == MPSJobType.AVCreateProxy || m_JobType == MPSJobType.ImageCreateProxy)
			{
				// For these job types the source UNC folder may need credentials. error starts at
				// 1, so only a successful connection call clears it.
				if (Package.ParameterCollection.ContainsKey("ArchiveConnectionParam"))
				{
					int error = 1;
					CasNetConnParam archiveConnParam = Package.ParameterCollection["ArchiveConnectionParam"] as CasNetConnParam;
					if (archiveConnParam != null)
						error = CasArchiveServerManager.ConnectArchiveServerFolder(Package.ParameterCollection["SourceFilePathUnc"].ToString(), archiveConnParam);
					if (error > 0)
					{
						OnLogMessage("Cannot connect to the folder. Error:" + CasWin32Error.GetError(error) + ". User: " + archiveConnParam.x + " Error: " + CasWin32Error.GetError(error) + "\rSourceFile:" + this.SourceFile, System.Diagnostics.EventLogEntryType.Error);
						SetErrorCode(CasMasError.SourceFileNotExist);
						throw new System.Exception("Cannot connect to the folder.");
					}
				}
				else if (Package.ParameterCollection.ContainsKey("ConnectionParamForTarget"))
				{
					// The target folder is connected first. If no source parameter is used
					// afterwards, the source check sees the target result, which is 0 after a
					// successful target connection.
					int error = 1;
					CasNetConnParam archiveConnParam = Package.ParameterCollection["ConnectionParamForTarget"] as CasNetConnParam;
					if (archiveConnParam != null)
						error = CasArchiveServerManager.ConnectArchiveServerFolder(Package.ParameterCollection["TargetFilePathUnc"].ToString(), archiveConnParam);
					if (error > 0)
					{
						OnLogMessage("Cannot connect to the Archive folder. Error:" + CasWin32Error.GetError(error) + ". User: " + archiveConnParam.x + " Error: " + CasWin32Error.GetError(error) + "\rSourceFile:" + this.SourceFile, System.Diagnostics.EventLogEntryType.Error);
						SetErrorCode(CasMasError.CannotConnectToArchiveFolder);
						throw new System.Exception("Cannot connect to the Arcihe folder.");
					}
					archiveConnParam = Package.ParameterCollection["ConnectionParamForSource"] as CasNetConnParam;
					if (archiveConnParam != null)
						error = CasArchiveServerManager.ConnectArchiveServerFolder(Package.ParameterCollection["SourceFilePathUnc"].ToString(), archiveConnParam);
					if (error > 0)
					{
						OnLogMessage("Cannot connect to the Archive folder. Error:" + CasWin32Error.GetError(error) + ". User: " + archiveConnParam.x + " Error: " + CasWin32Error.GetError(error) + "\rSourceFile:" + this.SourceFile, System.Diagnostics.EventLogEntryType.Error);
						SetErrorCode(CasMasError.CannotConnectToArchiveFolder);
						throw new System.Exception("Cannot connect to the Arcihe folder.");
					}
				}
			}
			else
			{
                // For all remaining non-archive job types, only the target UNC folder is
                // connected, and only when ArchiveConnectionParam is given.
                if (Package.ParameterCollection.ContainsKey("ArchiveConnectionParam"))
                {
                    int error = 1;
                    CasNetConnParam archiveConnParam = Package.ParameterCollection["ArchiveConnectionParam"] as CasNetConnParam;
                    if (archiveConnParam != null)
                        error = CasArchiveServerManager.ConnectArchiveServerFolder(Package.ParameterCollection["TargetFilePathUnc"].ToString(), archiveConnParam);
                    if (error > 0)
                    {
                        OnLogMessage("Cannot connect to the Archive folder. Error:" + CasWin32Error.GetError(error) + ". User: " + archiveConnParam.x + " Error: " + CasWin32Error.GetError(error) + "\rSourceFile:" + this.SourceFile, System.Diagnostics.EventLogEntryType.Error);
                        SetErrorCode(CasMasError.CannotConnectToArchiveFolder);
                        throw new System.Exception("Cannot connect to the Arcihe folder.");
                    }
                }
			}

            // An explicit SourceFilePath is taken without checking that it exists. Otherwise the
            // candidates are tried in order: the UNC path, the local path, the asset's localized
            // base file and then its base file.
            string path = null;
            bool exist = false;

            if (!Package.ParameterCollection.ContainsKey("SourceFilePath"))
            {
                if (Package.ParameterCollection.ContainsKey("SourceFilePathUnc"))
                    path = (string)Package.ParameterCollection["SourceFilePathUnc"];

                exist = !String.IsNullOrEmpty(path) && File.Exists(path);
                if (!exist && Package.ParameterCollection.ContainsKey("SourceFilePathLocal"))
                    path = (string)Package.ParameterCollection["SourceFilePathLocal"];
                if (!exist)
                    exist = !String.IsNullOrEmpty(path) && File.Exists(path);

                if (!exist)
                {
                    // May throw from LoadObject when SourceProject or ObjectID is missing. The
                    // last metadata fallback is used whether or not that file exists.
                    if (m_CurrentObject == null)
                        LoadObject();

                    path = m_CurrentObject.Metadata.GetString(CasMetadataConstants.BASE_FILE_LOCALIZED);
                    if (!File.Exists(path))
                        path = m_CurrentObject.Metadata.GetString(CasMetadataConstants.BASE_FILE);
                }
            }
			else
				path = (string)Package.ParameterCollection["SourceFilePath"];

            // Reading Length on a FileInfo for a missing file throws FileNotFoundException, so a
            // missing source ends the method with an exception after SourceFileNotExist has been
            // set.
            SourceFile = path;
			FileInfo fileInfo = new FileInfo(this.SourceFile);
			if (!fileInfo.Exists)
            {
                SetErrorCode(CasMasError.SourceFileNotExist);
				long sizeCheck = fileInfo.Length;
			}
		}
        /// <summary>
        /// Connects the folder that contains uncPath, not the file itself. A failure is logged,
        /// recorded as SourceFileNotExist and thrown.
        /// </summary>
        public void ConnectToArchiveFile(string uncPath, CasNetConnParam conParam)
        {
            string folderPathName = Path.GetDirectoryName(uncPath);
            int error = CasArchiveServerManager.ConnectArchiveServerFolder(folderPathName, conParam);
            if (error > 0)
            {
                OnLogMessage("(SetSourceFilePath) Cannot connect to the folder. Error:" + CasWin32Error.GetError(error) + ". User: " + conParam.x + " Error: " + CasWin32Error.GetError(error) + "\rSourceFile:" + uncPath, System.Diagnostics.EventLogEntryType.Error);
                SetErrorCode(CasMasError.SourceFileNotExist);
                throw new System.Exception("SetSourceFilePath) Cannot connect to the folder.");
            }
        }
		/// <summary>
		/// Loads the asset named by ObjectID from the source project's database at most once per
		/// job. It needs SourceProject and an ObjectID parameter, and it throws otherwise.
		/// </summary>
		public void LoadObject()
		{
			if (m_ObjectLoaded)
				return;

			if (SourceProject == null)
				throw new System.ArgumentNullException("(LoadObject) Source Project cannot be null!");

			if (!Package.ParameterCollection.ContainsKey("ObjectID"))
				throw new System.ArgumentNullException("(LoadObject) Object GUID cannot be empty!");

			string guid = Package.ParameterCollection["ObjectID"].ToString();
			m_CurrentObject = SourceProject.Database.ObjectGet(guid);
			if (m_CurrentObject == null)
			{
				// A failed first lookup is retried up to four times, 400 ms apart. That makes five
				// lookups and 1.6 s of waiting at most before the load is treated as failed.
				for (int i = 0; m_CurrentObject == null && i < 4; i++)
				{
					Thread.Sleep(400);
					m_CurrentObject = SourceProject.Database.ObjectGet(guid);
				}
			}

			if (m_CurrentObject == null)
			{
				SetErrorCode(CasMasError.CannotLoadAsset);
				string assetName = Package.ParameterCollection.ContainsKey("ObjectName") ? Package.ParameterCollection["ObjectName"] as string : String.Empty; 
				throw new System.ArgumentNullException("(LoadObject) Cannot load object from the project database! Project:" + SourceProject.GUID+ ", Asset GUID:" + guid + ", Asset Name:" + assetName);
			}
			// Metadata is loaded before the flag is set, so a throw here leaves the object to be
			// loaded again on the next call.
			m_CurrentObject.LoadMetadata();

			m_ObjectLoaded = true;
		}
		protected bool DoAssetModeOperations()
		{
			if (m_TargetFilePath.StartsWith("ftp://"))
				return true;
			bool result = true;
			if (this.AssetCreation == AssetCreationMode.CreateNew)
				result = CreateNewAsset();
			else if (this.AssetCreation == AssetCreationMode.ChangeSource)
				result = ChangeAssetSource();
			else if (this.AssetCreation == AssetCreationMode.Attach)
				result = CreateAttachment();
			return result;
		}
		/// <summary>
		/// Registers the target file as a new asset in the source project, then saves its metadata,
		/// a version and an MD5 signature, and queues quality control when configured. Any
		/// exception yields false with CannotCreateAsset recorded and logged, never a throw.
		/// </summary>
		protected bool CreateNewAsset()
		{
			bool result = true;
			try
			{
				if (m_CurrentObject == null)
					LoadObject();
				if (SourceProject.ExplorerManager == null)
					SourceProject.ExtensionManager.ReloadExtensions();
				CasObject newAssetObject = new CasObject(m_TargetFilePath, false, SourceProject);
				CasObject parentObject = null;
				if (Package.ParameterCollection.ContainsKey("ParentObjectGUID"))
				{
					string parentID = (string)Package.ParameterCollection["ParentObjectGUID"];
					parentObject = SourceProject.Database.ObjectGet(parentID);
				}
				// A parent counts only when it is found and has an ObjectID other than -1.
				// Otherwise the project itself becomes the parent.
				if (parentObject != null && parentObject.ObjectID != -1)
					newAssetObject.ParentObject = parentObject;
				else
					newAssetObject.ParentObject = this.SourceProject;
                if (parentObject != null)
                    parentObject.LoadAllOptions(true);
                // The source asset is also moved under the valid parent, so both objects point to
                // the same parent.
                if (parentObject != null && parentObject.ObjectID != -1)
                {
                    m_CurrentObject.ParentObject = parentObject;
                    newAssetObject.ParentObject = parentObject;
                }
				newAssetObject.OwnerProject = SourceProject;
				newAssetObject.Analyze();
				newAssetObject.Metadata.AddItem(CasMetadataConstants.CREATED_BY, this.UserName);
				newAssetObject.Metadata.AddItem(CasMetadataConstants.MODIFIED_BY, this.UserName);
                if (Package.ParameterCollection.ContainsKey("NewAssetName") && Package.ParameterCollection["NewAssetName"] != null)
                    newAssetObject.ObjectName = Package.ParameterCollection["NewAssetName"].ToString();
				string domainUser = null;
				if (Package.ParameterCollection.ContainsKey("DomainUser"))
				{
					domainUser = (string)Package.ParameterCollection["DomainUser"];
					newAssetObject.Metadata.AddItem(CasMetadataConstants.USER, domainUser);
				}
				// With a DiskSerialNumber, the number is stored and the project size grows by the
				// target's size, with 0 passed as the old size.
				long diskSerialNumber = 0;
				if (Package.ParameterCollection.ContainsKey("DiskSerialNumber"))
				{
					diskSerialNumber = (long)Package.ParameterCollection["DiskSerialNumber"];
					newAssetObject.Metadata.AddItem(CasMetadataConstants.FILE_SYSTEM_NUMBER, diskSerialNumber);
					long fileSize = MtsFileHelper.GetTotalFileSize(m_TargetFilePath);
					ServiceLocator.GetService<IApplicationInformer>().UpdateSize(fileSize, 0, newAssetObject.OwnerProject);
				}
				// The source's timecode is shifted by SourceIn seconds. For example, 10:00:00 with
				// SourceIn 12.5 becomes 10:00:12.5. DateTime.MinValue means there is no timecode,
				// and then none is written.
				DateTime timeCode = m_CurrentObject.Metadata.GetDateTime(CasMetadataConstants.TIMECODE);
				if (timeCode != DateTime.MinValue)
				{
					double sourceIn = 0d;
					if (Package.ParameterCollection.ContainsKey("SourceIn"))
						sourceIn = (double)Package.ParameterCollection["SourceIn"];
					timeCode = timeCode.Add(TimeSpan.FromSeconds(sourceIn));

					newAssetObject.Metadata.AddItem(CasMetadataConstants.TIMECODE, timeCode);
				}
				// The asset is saved first, then a version and the target file's MD5 signature are
				// stored. The signature is also used for a master asset in MEDIA projects.
				newAssetObject.Save();
				newAssetObject.Versions.CreateAssetVersion(-1).Save(UserName);
                newAssetObject.SaveFileSignature(ObmenoFileHasher.ComputeMD5Hash(m_TargetFilePath));
                if (newAssetObject.OwnerProject.ProjectType == CasProjectType.MEDIA)     
                {
                    MasterAssetHelper.CreateMasterAsset(newAssetObject.FileSignature, m_TargetFilePath, newAssetObject.OwnerProject, newAssetObject.ObjectName, UserID);
                }
				// The new asset's GUID goes back into the package parameters, where later readers
				// of the package can find it.
				Package.ParameterCollection.Add("NewObjectID", newAssetObject.GUID);
				//Add this file to QC Queue
				if ((newAssetObject.AssetType == CasObjectType.Video) || (newAssetObject.AssetType == CasObjectType.Audio))
				{
					IQCManager qcManager = ServiceLocator.GetService<IQCManager>();
					if (qcManager != null)
					{
						ObmenoQCSettings settings = qcManager.GetSettings(newAssetObject.OwnerProject);
						if (settings.EnableQC)
						{
							if ((newAssetObject.AssetType == CasObjectType.Video && settings.VerifyVideoFiles)
								|| (newAssetObject.AssetType == CasObjectType.Audio && settings.VerifyAudioFiles))
							{
								qcManager.AddTask(new QCTaskParams()
								{
									AssetID = newAssetObject.ObjectID,
									ProjectGUID = newAssetObject.OwnerProject.GUID,
									FilePath = newAssetObject.Metadata.GetFullPath()
								});
							}
						}
					}
				}
			}
            catch (Exception ex)
            {
                result = false;
                SetErrorCode(CasMasError.CannotCreateAsset);
                OnLogMessage("Cannot create asset. Project:" + this.ProjectName + " Asset:" + this.AssetName + " Exception:" + ex.Message + "\rSourceFile:" + this.SourceFile, System.Diagnostics.EventLogEntryType.Error);
            }
            return result;
		}
		/// <summary>
		/// Points the existing asset at the target file, optionally keeping the old source as a
		/// version, and updates size, timecode and modifier. Errors yield false with
		/// CannotChangeAssetSource recorded and logged.
		/// </summary>
		protected bool ChangeAssetSource()
		{
			bool result = true;
			try
			{
				if (m_CurrentObject == null)
					LoadObject();
				CasObject parentObject = SourceProject.Database.ObjectGetParent(m_CurrentObject.ObjectID);
                if (parentObject != null)
                    parentObject.LoadAllOptions(true);
                m_CurrentObject.ParentObject = parentObject;
				DateTime timecode = m_CurrentObject.Metadata.GetDateTime(CasMetadataConstants.TIMECODE);
                // A null ArchiveJob casts to null, which the size check below allows for.
                var archiveJob = (CasArchiveJob)Package.ArchiveJob;

                long oldFileSize = m_CurrentObject.Metadata.GetLong(CasMetadataConstants.FILE_SIZE);
                long newFileSize = MtsFileHelper.GetTotalFileSize(m_TargetFilePath);
                // The project size is adjusted by the difference between the old and new sizes
                // when UpdateFileSizeParam is 3. The DiskSerialNumber branch below calls the same
                // update again.
                if (archiveJob != null && archiveJob.UpdateFileSizeParam == 3)
                    ServiceLocator.GetService<IApplicationInformer>().UpdateSize(newFileSize, oldFileSize, m_CurrentObject.OwnerProject);

                // The version is created before the base-file metadata is changed.
                if (Package.ParameterCollection.ContainsKey("CreateVersion") && Convert.ToInt32(Package.ParameterCollection["CreateVersion"]) == 1)
                    m_CurrentObject.Versions.CreateSourceFileVersion().Save(UserName);

                double sourceIn = 0;
                if (Package.ParameterCollection.ContainsKey("SourceIn"))
                    sourceIn = (double)Package.ParameterCollection["SourceIn"];

                // A non-zero SourceIn also regenerates the thumbnail. The last argument is false
                // only for ARCHIVE projects.
                if (sourceIn != 0)
                    CasObject.ChangeThumbnailAndBaseFileMetadata(m_CurrentObject, m_TargetFilePath, UserID, UserName, null, m_CurrentObject.OwnerProject.ProjectType != CasProjectType.ARCHIVE);
                else
                    CasObject.ChangeFileBaseMetadata(m_CurrentObject, m_TargetFilePath, UserID, UserName, null, m_CurrentObject.OwnerProject.ProjectType != CasProjectType.ARCHIVE);
				long diskSerialNumber = 0;
				if (Package.ParameterCollection.ContainsKey("DiskSerialNumber"))
				{
					diskSerialNumber = (long)Package.ParameterCollection["DiskSerialNumber"];
					m_CurrentObject.Metadata.EnsureAddItem(CasMetadataConstants.FILE_SYSTEM_NUMBER, diskSerialNumber);
                    ServiceLocator.GetService<IApplicationInformer>().UpdateSize(newFileSize, oldFileSize, m_CurrentObject.OwnerProject);
				}
                if (timecode != DateTime.MinValue)
				{
					timecode = timecode.Add(TimeSpan.FromSeconds(sourceIn));
                    m_CurrentObject.Metadata.AddItem(CasMetadataConstants.TIMECODE, timecode);
				}
				// Only the MODIFIED_BY item is saved explicitly. The Transcoded status is then
				// removed and written to the database.
				m_CurrentObject.Metadata.EnsureAddItem(CasMetadataConstants.MODIFIED_BY, this.UserName);
				m_CurrentObject.Metadata.Save(m_CurrentObject.Metadata.Items.GetItem(CasMetadataConstants.MODIFIED_BY));
				m_CurrentObject.StatusRemove(CasObjectStatus.Transcoded);
				m_CurrentObject.OwnerProject.Database.ObjectUpdateStatus(m_CurrentObject);
				//Add this file to QC Queue
				if ((m_CurrentObject.AssetType == CasObjectType.Video) || (m_CurrentObject.AssetType == CasObjectType.Audio))
				{
					IQCManager qcManager = ServiceLocator.GetService<IQCManager>();
					if (qcManager != null)
					{
						ObmenoQCSettings settings = qcManager.GetSettings(m_CurrentObject.OwnerProject);
						if (settings.EnableQC)
						{
							if ((m_CurrentObject.AssetType == CasObjectType.Video && settings.VerifyVideoFiles)
								|| (m_CurrentObject.AssetType == CasObjectType.Audio && settings.VerifyAudioFiles))
							{
								qcManager.AddTask(new QCTaskParams()
								{
									AssetID = m_CurrentObject.ObjectID,
									ProjectGUID = m_CurrentObject.OwnerProject.GUID,
									FilePath = m_CurrentObject.Metadata.GetFullPath()
								});
							}
						}
					}
				}
            }
            catch (Exception ex)
            {
                result = false;
                SetErrorCode(CasMasError.CannotChangeAssetSource);
                OnLogMessage("Cannot change asset source file. Project:" + this.ProjectName + " Asset:" + this.AssetName + " Exception:" + ex.Message + "\rSourceFile:" + this.SourceFile, System.Diagnostics.EventLogEntryType.Error);
            }
            return result;
		}
		/// <summary>
		/// Adds the target file to the asset as an attachment, optionally making it the asset's
		/// default file. ARCHIVE projects skip this and report success. Errors yield false with
		/// CannotAttach recorded and logged.
		/// </summary>
		protected bool CreateAttachment()
		{
			bool result = true;
			try
			{
				if (m_CurrentObject == null)
					LoadObject();
				if (SourceProject.ProjectType == CasProjectType.ARCHIVE)
					return true;
				if (SourceProject.ExplorerManager == null)
					SourceProject.ExtensionManager.ReloadExtensions();
				string attachmentName = (string)Package.ParameterCollection["AttachmentName"];
				long diskSerialNumber = 0;
				if (Package.ParameterCollection.ContainsKey("DiskSerialNumber"))
				{
					diskSerialNumber = (long)Package.ParameterCollection["DiskSerialNumber"];
					long fileSize = MtsFileHelper.GetTotalFileSize(m_TargetFilePath);
					ServiceLocator.GetService<IApplicationInformer>().UpdateSize(fileSize, 0, SourceProject);
				}
				SourceProject.LibraryProject.AddAttachment(m_CurrentObject, new[] { m_TargetFilePath }, attachmentName, diskSerialNumber);

				// SetAsDefaultFile accepts anything Convert.ToBoolean understands. When true, it
				// switches the base file and thumbnail to the target and records the user in
				// LINKED_FROM.
				if (Package.ParameterCollection.ContainsKey("SetAsDefaultFile") && Convert.ToBoolean(Package.ParameterCollection["SetAsDefaultFile"]) == true)
				{
					CasObject.ChangeThumbnailAndBaseFileMetadata(m_CurrentObject, m_TargetFilePath, UserID);
					m_CurrentObject.Metadata.EnsureAddItem(CasMetadataConstants.LINKED_FROM, UserID);
					m_CurrentObject.Metadata.Save(false);
				}
			}
            catch (Exception ex)
            {
                result = false;
                SetErrorCode(CasMasError.CannotAttach);
                OnLogMessage("Attachment could not be created. Project:" + this.ProjectName + " Asset:" + this.AssetName + " Exception:" + ex.Message + "\rSourceFile:" + this.SourceFile, System.Diagnostics.EventLogEntryType.Error);
            }
			return result;
		}
		/// <summary>
		/// Only ForWebProxy is read here. Convert.ToBoolean accepts a bool or a string such as
		/// "True".
		/// </summary>
		protected void ReadPackage()
		{
			if (this.m_Package.ParameterCollection.ContainsKey("ForWebProxy"))
				ForWebProxy = Convert.ToBoolean(this.m_Package.ParameterCollection["ForWebProxy"]);
		}
		#endregion
    }
}
