/*
 * Runs a maintenance pass over the assets under one selected bin on a background thread, applying
 * whichever per-asset operations the parameters switch on: deletion, metadata regeneration or
 * reload, thumbnail and storyboard rebuilding, transcript and AI task queuing, transcoding, proxy
 * and web proxy creation or linking, checksum and file signature computation. StartAnalyzing
 * resolves the project and root object, stops and joins any earlier run, counts the assets up
 * front, resets the shared counters and stop flag, and then starts AnalyzeBinThread. That thread
 * walks the tree through the recursive AnalyzeChilds and reports progress through events and a
 * progress object registered with the application informer. Cancellation goes through one shared
 * flag, m_blnStopAnalyzing, which CancelAnalyzing or the progress object's Cancelled event sets
 * and the walk checks before each child. The percentage is the number of assets reached so far
 * divided by the precounted total.
 */
using System;
using System.IO;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Collections.Generic;

using Elnenor.Utility;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;
using Elnenor.Media;
using Elnenor.Media.Transcode;
using Elnenor.Servers;
using Elnenor.Servers.MPS;

using PridaRex.Utilities;


namespace Elnenor.Library
{
	/// <summary>
	/// Holds at most one run at a time; the fields below are written by the calling thread in
	/// StartAnalyzing and then read and updated by the analysis thread.
	/// </summary>
	public class CasBinAnalyzer : IDisposable
	{
		#region Constructors
		//=====================================================
		public CasBinAnalyzer()
		{
		}

		/// <summary>
		/// The parameters must be set, here or through the Parameters property, before
		/// StartAnalyzing, which dereferences them at once.
		/// </summary>
		public CasBinAnalyzer(AnalyzeBinParameters _parameters)
		{
			m_Parameters = _parameters;
		}
		#endregion

		#region Members
		/// <summary>
		/// Used only by WriteToLog, whose calls exist only when ENABLE_LOG is defined.
		/// </summary>
		StreamWriter m_Writer = null;
        Thread m_AnalyzeThread = null;
        AnalyzeBinParameters m_Parameters = null;
        MLProject m_Project = null;
        /// <summary>
        /// Created in StartAnalyzing only when storyboard or thumbnail reset is requested, and
        /// disposed in the analysis thread's finally block; ResetStoryboard relies on it being
        /// present.
        /// </summary>
        CasStoryboardCreater m_SbCreater = null;
        /// <summary>
        /// Filled by ChildAssetCount before the thread starts and used as the divisor in
        /// CalculatePercent.
        /// </summary>
        int m_TotalAssets = 0;
        /// <summary>
        /// Advanced once for every asset reached, including assets that are filtered out, archived
        /// or deleted, so those still move the percentage.
        /// </summary>
        int m_CurrentAssetIndex = 0;
        CasObjectCollection m_SelectedObjects = null;
        /// <summary>
        /// Shared stop flag: set by CancelAnalyzing and ProgressInfo_Cancelled, cleared by
        /// StartAnalyzing, and polled by the walk between children.
        /// </summary>
        bool m_blnStopAnalyzing = false;
        CasObject m_CurrentObject;
		int m_PercentCompleted = 0;
		/// <summary>
		/// Exists only while a run is in progress: it is created on the analysis thread and set
		/// back to null in RemoveProgress, which is why the On* helpers check for null.
		/// </summary>
		MtsProgressArg m_ProgressInfo = null;
		/// <summary>
		/// Created in StartAnalyzing only when the project returns an AI server configuration, and
		/// passed to the AIUtility calls in AnalyzeChilds.
		/// </summary>
		AIClient m_AIClient;
        #endregion

        #region Properties
        //=====================================================
        //
        // Summary:
        // 	Analyze options.
        public AnalyzeBinParameters Parameters
		{
			get
			{ return m_Parameters; }

			set
			{ m_Parameters = value; }
		}

        public CasObject CurrentObject
        {
            get
            { return m_CurrentObject; }
        }

        public int TotalAssets
        {
            get
            { return m_TotalAssets; }
        }

		public int PercentCompleted
		{
			get
			{ return m_PercentCompleted; }
		}

		public object Tag { get; set; }
		#endregion // Properties

		#region Events
		//=====================================================
		public delegate void BinAnalyzerEventHandler(CasBinAnalyzer _analyzer);
		public delegate void BinAnalyzerObjectChangedHandler(CasBinAnalyzer _analyzer, CasObject _currentObject);
		public delegate void BinAnalyzerPercentChangedHandler(CasBinAnalyzer _analyzer, int _newPercent);

        //
        // Summary:
        //      Event that will be raised when analyzing starts.
        public event BinAnalyzerEventHandler AnalyzeStarted;
		/// <summary>
		/// These events are raised from inside AnalyzeBinThread, so their handlers run on the
		/// analysis thread, not on the thread that called StartAnalyzing.
		/// </summary>
		public event BinAnalyzerEventHandler AnalyzeCompleted;
        public event BinAnalyzerEventHandler AnalyzeCancelled;
        public event BinAnalyzerObjectChangedHandler CurrentObjectChanged;
		public event BinAnalyzerPercentChangedHandler PercentChanged;
		//=====================================================
		private void OnAnalyzeStarted()
        {
			// AnalyzeBinThread calls this before CreateAndShowProgress, so Start is reached only
			// if a progress object already exists at that moment.
			if (m_ProgressInfo != null)
			{
				m_ProgressInfo.Start();
			}
            if (AnalyzeStarted != null)
            {
                AnalyzeStarted(this);
            }
        }//OnAnalyzeStarted

        private void OnAnalyzeCompleted()
        {
			if (m_ProgressInfo != null)
			{
				m_ProgressInfo.Finish();
			}
			if (AnalyzeCompleted != null)
            {
                AnalyzeCompleted(this);
            }
        }// OnAnalyzeCompleted
        

        /// <summary>
        /// A null exception means a user cancellation and sets the Canceled status; a non-null one
        /// sets the error status and carries its message into the progress display.
        /// </summary>
        private void OnAnalyzeCancelled(Exception ex)
        {
			if (m_ProgressInfo!=null)
			{
				m_ProgressInfo.IsCancelled = true;
				if (ex != null)
				{
					m_ProgressInfo.Status = InfoMessage.ErrorOccured;
					m_ProgressInfo.Message = new MtsInfoMessageArg(ex.Message);
				}
				else
				{
					m_ProgressInfo.Status = InfoMessage.Canceled;
				}
			}
            if (AnalyzeCancelled != null)
            {
                AnalyzeCancelled(this);
            }
        }//OnAnalyzeCancelled


        /// <summary>
        /// The field is stored before the event is raised, so a handler that reads CurrentObject
        /// sees the new object.
        /// </summary>
        private void OnCurrentObjectChanged(CasObject _obj)
        {
            m_CurrentObject = _obj;
            if (CurrentObjectChanged != null)
            {
                CurrentObjectChanged(this, _obj);
            }
        }

        /// <summary>
        /// Recording the value lets CalculatePercent raise the event only when the whole-number
        /// percentage actually changes.
        /// </summary>
        private void OnPercentChanged(int _percent)
        {
            m_PercentCompleted = _percent;
			if(m_ProgressInfo!=null)
				m_ProgressInfo.Current = _percent;
            if (PercentChanged != null)
            {
                PercentChanged(this, _percent);
            }
        }
		#endregion


		#region Public Methods

		//=====================================================
		public void StartAnalyzing()
		{
			try
			{
				// If the project or the selected object cannot be found, the method returns
				// without starting a thread or raising any event.
				MLProject project = (MLProject)CasStatics.OpenProjects[m_Parameters.ProjectID];
				if (project == null)
					return;
				m_Project = project;

                CasObject analyzingObj = m_Project.Database.ObjectGet(m_Parameters.SelectedObjectID);
				if (analyzingObj == null)
					return;

				// Stops any earlier run first and waits until its thread has ended, so the shared
				// state below is not touched by two runs at once.
				Thread oldThread = m_AnalyzeThread;
				// CancelAnalyzing clears m_AnalyzeThread, which is why the old reference is taken
				// first.
				CancelAnalyzing();
				// The current-thread check stops a thread from joining itself, which would block
				// forever; unlike CancelAnalyzing, this Join has no timeout.
				if (oldThread != null && oldThread != Thread.CurrentThread)
					oldThread.Join();

				m_TotalAssets = 0;
				// Example: a bin holding 3 assets and one generic sub-bin holding 2, with
				// ApplyToSubBins on, gives a total of 5; with it off, the total is 3.
				ChildAssetCount(analyzingObj, ref m_TotalAssets, m_Parameters.ApplyToSubBins);

				GC.Collect(); // To retrieve disposed objects from memory before scanning, or this would lead to unneccessary thumbnail creation process

                // The walk always starts from this one-element collection, so AnalyzeBinThread's
                // loop runs once.
                m_SelectedObjects = new CasObjectCollection();
                m_SelectedObjects.Add(analyzingObj);
				if (m_Parameters.ResetStoryboard || m_Parameters.ResetThumbnail)
				{
					m_SbCreater = new CasStoryboardCreater(); 
				}
                // CancelAnalyzing above left the flag set, so it must be cleared here before the
                // new thread starts, or the walk would stop at its first child.
                m_blnStopAnalyzing = false;
				m_PercentCompleted = 0;
                m_CurrentAssetIndex = 0;
                m_CurrentObject = null;
				AIClient.APIConfiguration apiConfiguration;
				// Any exception while reading the AI configuration or fetching a token is caught
				// here, so the run still starts without it.
				try
				{
					apiConfiguration = project.GetAIServer();
					if (apiConfiguration != null)
					{
						m_AIClient = new AIClient(apiConfiguration);
						String token = m_AIClient.GetToken(apiConfiguration.UserName, apiConfiguration.Password);
					}
				}
				catch (Exception)
				{

				}
				
				
				// As a background thread it does not keep the process alive when the application
				// exits.
				m_AnalyzeThread = new Thread(new ThreadStart(AnalyzeBinThread));
				m_AnalyzeThread.Name = "AnalyzeThread";
				m_AnalyzeThread.IsBackground = true;
				m_AnalyzeThread.Start();
				
				String summary =m_Parameters.GetSummary();
				// The summary is cut to 255 characters before it is written to the action log; for
				// example, a 300-character summary keeps only its first 255.
				if (summary.Length > 255)
					summary = summary.Substring(0, 255);
				analyzingObj.OwnerProject.Database.AddAction(CasActionGroup.System, analyzingObj.ObjectName, CasActionType.BinAnalyzeStarted, summary, analyzingObj.ObjectID, analyzingObj.OwnerProject.CurrentUser.UserID);
			}
			catch (Exception)
			{
			}

		}//StartAnalyzing


		/// <summary>
		/// Waits at most two seconds for the thread and then drops the reference even if the thread
		/// is still running; StartAnalyzing makes up for this by joining the old thread without a
		/// timeout.
		/// </summary>
		public void CancelAnalyzing()
		{
			m_blnStopAnalyzing = true;
			if (m_AnalyzeThread != null)
			{
				try
				{
					m_blnStopAnalyzing = true;
					if (m_AnalyzeThread.IsAlive)
						m_AnalyzeThread.Join(2000);
				}
				catch
				{
				}
				finally
				{
					m_AnalyzeThread = null;
				}
			}
		}//CancelAnalyzing
		#endregion //public Methods


		#region Private Methods

		/// <summary>
		/// Example: 7 of 20 assets gives 700 / 20 = 35; 1 of 3 gives 33 because of integer
		/// division. A total of zero returns early and so avoids a division by zero.
		/// </summary>
		private void CalculatePercent()
		{
			if (m_TotalAssets == 0)
				return;

			int percent = (m_CurrentAssetIndex * 100) / m_TotalAssets;
			if (m_ProgressInfo!=null)
				m_ProgressInfo.Current = percent;
			// The event fires only on a change, so each percent value is reported at most once in
			// a row.
			if (percent != m_PercentCompleted)
				OnPercentChanged(percent);
		}//CalculatePercent


		/// <summary>
		/// Adds the number of assets directly under the container; when sub-bins are included, it
		/// loads the child bins and recurses only into generic bins, disposing each one after
		/// counting it.
		/// </summary>
		private void ChildAssetCount(CasObject _containerObj, ref int _assetCount, bool _applyToSubBins)
		{
			_assetCount += _containerObj.OwnerProject.Database.ObjectGetChildCount(_containerObj.ObjectID, CasObjectType.Asset);

			if (_applyToSubBins)
			{
				// This call fills _containerObj.ChildObjects, which the loop below reads.
				_containerObj.OwnerProject.Database.ObjectGetChildObjects(_containerObj, CasObjectType.Bin);
				for (int i = 0; i < _containerObj.ChildObjects.Count; i++)
				{
					CasObject childBin = _containerObj.ChildObjects[i];

					if (childBin.ObjectSubType == CasObjectType.GenericBin)
					{
						ChildAssetCount(childBin, ref _assetCount, true);
						childBin.Dispose(true);
					}
				}
			}

		}//ChildAssetCount

		
		
		/// <summary>
		/// Builds storyboard settings from the options of the asset's container, or of the object
		/// itself if it is a container type, and fits the frame size to the source.
		/// </summary>
		private CasStoryboardParam PrepareStoryboardParam(CasObject obj)
		{
			CasStoryboardParam param = new CasStoryboardParam();
			CasObject containerObj;
			if (CasObject.CheckIfContainerType(obj.ObjectType))
				containerObj = obj;
			else
				containerObj = obj.ParentObject;

			containerObj.LoadStoryboardOptions();
			CasStoryboardOptions sbOptions = containerObj.StoryboardOptions;
			param.Type = sbOptions.SnapshotType;
			param.SampleCount = sbOptions.TotalFramesCount;
			param.Width = sbOptions.Width;
			param.Height = sbOptions.Height;
			param.Interval = sbOptions.Interval;
			// The two metadata integers read here are passed to BestSize as the source dimensions
			// against the configured width and height.
			int videoWidth = obj.Metadata.GetInt(1133);
			int videoHeight = obj.Metadata.GetInt(1134);
			Size s = CasObject.BestSize(new Size(sbOptions.Width, sbOptions.Height), new Size(videoWidth, videoHeight));
			param.Width = s.Width; param.Height = s.Height;
			// Each mode keeps only the setting it uses: automatic count clears the interval, and
			// one-frame-per-interval clears the sample count.
			if (param.Type == CasStoryboardType.AutomaticCount)
			{
				param.Interval = 0.0;
			}
			if (param.Type == CasStoryboardType.OneFramePerInterval)
			{
				param.SampleCount = 0;
			}
			param.FileSignature = obj.FileSignature;
			param.Tag = obj;
			param.m_Project = obj.OwnerProject;

			return param;
		}//PrepareStoryboardParam



		/// <summary>
		/// Archive projects take their profiles from the archive settings; every other project type
		/// uses the library options.
		/// </summary>
		private MtsTrancodeProfilesHolder getTranscodeProfiles(CasObject obj)
		{
			if (obj.OwnerProject.ProjectType == CasProjectType.ARCHIVE)
				return obj.ArchiveSettings.TranscodeProfiles;
			else
			return obj.LibraryOptions.TranscodeProfiles;
		}


		/// <summary>
		/// Loads and returns the profile for video, image or audio; any other asset type, including
		/// sequences, yields null, which PrepareTranscodeParams turns into a
		/// MissingSettingException.
		/// </summary>
		private MtsTranscodeProfile getTranscodeProfile(MLProject project, MtsTrancodeProfilesHolder profiles, CasObjectType assetType)
		{
			
			if (assetType == CasObjectType.Video)
			{
				MtsTranscodeProfileHelper.LoadProfile(project, profiles.VideoProfile);
				return profiles.VideoProfile;
			}
			if (assetType == CasObjectType.Image)
			{
				MtsTranscodeProfileHelper.LoadProfile(project, profiles.ImageProfile);
				return profiles.ImageProfile;
			}
			if (assetType == CasObjectType.Audio)
			{
				MtsTranscodeProfileHelper.LoadProfile(project, profiles.AudioProfile);
				return profiles.AudioProfile;
			}


			return null;
		}//


		/// <summary>
		/// Uses the same container rule as PrepareStoryboardParam and loads either the web or the
		/// normal proxy settings before reading them.
		/// </summary>
		private MtsProxyOptions GetProxyOptions(CasObject obj, bool isForWeb)
		{
			CasObject containerObj;
			if (CasObject.CheckIfContainerType(obj.ObjectType))
				containerObj = obj;
			else
				containerObj = obj.ParentObject;

			if (isForWeb)
				containerObj.LoadWebProxySettings();
			else
				containerObj.LoadProxySettings();
			MtsProxyOptions proxyOptions = (isForWeb) ? containerObj.WebProxySettings : containerObj.ProxySettings;
			return proxyOptions;
		}


		/// <summary>
		/// Same as getTranscodeProfile but also covers sequences; the isForWeb argument does not
		/// change which profile is chosen.
		/// </summary>
		private MtsTranscodeProfile GetProxyProfile(MLProject project, MtsProxyOptions proxyOptions, bool isForWeb, CasObjectType assetType)
		{


			if (assetType == CasObjectType.Video)
			{
				MtsTranscodeProfileHelper.LoadProfile(project, proxyOptions.Profiles.VideoProfile);
				return proxyOptions.Profiles.VideoProfile;
			}
			if (assetType == CasObjectType.Image)
			{
				MtsTranscodeProfileHelper.LoadProfile(project, proxyOptions.Profiles.ImageProfile);
				return proxyOptions.Profiles.ImageProfile;
			}
			if (assetType == CasObjectType.Audio)
			{
				MtsTranscodeProfileHelper.LoadProfile(project, proxyOptions.Profiles.AudioProfile);
				return proxyOptions.Profiles.AudioProfile;
			}
			if (assetType == CasObjectType.Sequence)
			{
				MtsTranscodeProfileHelper.LoadProfile(project, proxyOptions.Profiles.SequenceProfile);
				return proxyOptions.Profiles.SequenceProfile;
			}

			return null;
		}//


		/// <summary>
		/// Only the first object in the collection is read. Example: prefix "px_", source
		/// "clip01.mov" and suffix "_lo" give the target name "px_clip01_lo".
		/// </summary>
		private MtsTranscodeSettings PrepareCreateProxyParams(CasObjectCollection coll, bool isForWeb, string mpsName)
		{
			CasObject obj = coll[0];
			MtsProxyOptions proxyOptions = GetProxyOptions(obj, isForWeb);
			MtsTranscodeProfile transcodeProfile = GetProxyProfile(obj.OwnerProject, proxyOptions, isForWeb, obj.AssetType);

			// The missing profile is reported to the informer and then thrown; CreateProxy
			// rethrows it, so it ends the whole run through AnalyzeBinThread's catch block.
			if (transcodeProfile == null)
			{
				Elnenor.MAM.Services.ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("<BinAnalyzer> Proxy profile not set. Asset="
																																	+ obj.ObjectName + "; Asset Type=" + obj.AssetType.ToString()));
				throw new MissingSettingException(CasLang.GetStatement
															("General", "MissingSettingEx"));
			}

			string filePath = obj.Metadata.GetFullPath();
			string targetName = proxyOptions.Prefix + Path.GetFileNameWithoutExtension(filePath) + proxyOptions.Suffix;

			MtsTranscodeSettings param = prepareTranscodeSettings(coll, targetName, proxyOptions.Profiles, transcodeProfile, true, isForWeb, mpsName);
			
			return param;
		}//PrepareCreateProxyParams



		/// <summary>
		/// The transcoded file keeps the source's base name and lands in the source folder, and
		/// prepareTranscodeSettings marks it for overwriting.
		/// </summary>
		private MtsTranscodeSettings PrepareTranscodeParams(CasObjectCollection coll, string mpsName)
		{
			CasObject obj = coll[0];
			MtsTrancodeProfilesHolder profiles = getTranscodeProfiles(obj);
			MtsTranscodeProfile transcodeProfile = getTranscodeProfile(obj.OwnerProject, profiles, obj.AssetType);

			if (transcodeProfile == null)
			{
				Elnenor.MAM.Services.ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("<BinAnalyzer> Transcode profile not set. Asset="
																									+ obj.ObjectName +  "; Asset Type=" + obj.AssetType.ToString()));

				throw new MissingSettingException(CasLang.GetStatement
															("General", "MissingSettingEx"));
			}


			string filePath = obj.Metadata.GetFullPath();
			string targetName = Path.GetFileNameWithoutExtension(filePath);

			return prepareTranscodeSettings(coll, targetName, profiles, transcodeProfile, false, false, mpsName);
		}//PrepareTranscodeParams


		/// <summary>
		/// Places the profile in the slot for the asset's type, with sequences handled only for
		/// proxies, and writes the output next to the source in both its local and UNC folders.
		/// </summary>
		private MtsTranscodeSettings prepareTranscodeSettings(CasObjectCollection coll, string targetName, 
																	MtsTrancodeProfilesHolder _profiles, MtsTranscodeProfile _transcodeProfile, 
																	bool forProxy, bool forWebProxy, string mpsName)
		{
			CasObject obj = coll[0];
			MtsTranscodeSettings param = new MtsTranscodeSettings();
			string filePath = obj.Metadata.GetFullPath();
			string filePathLocal = obj.Metadata.GetFullLocalPath();

			if (obj.AssetType == CasObjectType.Video)
			{
				param.VideoProfile = _transcodeProfile;
				param.OverlayPreset = MtsOverlayPresetsHelper.GetProfile(obj.OwnerProject, _profiles.VideoOverlay);
			}
			else if (obj.AssetType == CasObjectType.Image)
			{
				param.ImageProfile = _transcodeProfile;
				param.ImageOverlayPreset = MtsOverlayPresetsHelper.GetProfile(obj.OwnerProject, _profiles.ImageOverlay);
			}
			else if (obj.AssetType == CasObjectType.Audio)
			{
				param.AudioProfile = _transcodeProfile;
			}
			else if ((forProxy | forWebProxy) && obj.AssetType == CasObjectType.Sequence)
			{
				// A plain transcode of a sequence never reaches here, because getTranscodeProfile
				// already returned null and an exception was thrown.
				param.SequenceProfile = _transcodeProfile;
				param.SequenceOverlayPreset = MtsOverlayPresetsHelper.GetProfile(obj.OwnerProject, _profiles.SequenceOverlay);
			}

            param.Objects = coll;
            param.SingleAsset = true;
			param.ForProxy = forProxy;
			param.ForWebProxy = forWebProxy;
            // Proxies update the asset's proxy, while plain transcodes overwrite the asset.
            param.AssetCreation = forProxy ? AssetCreationMode.UpdatingProxy : AssetCreationMode.Overwriting;
            param.TargetFolderLocal = Path.GetDirectoryName(filePathLocal);
			param.TargetFolderUnc = Path.GetDirectoryName(filePath);
			param.MPSName = mpsName;
            param.ExistingAssetTypes = new List<CasObjectType>(new CasObjectType[] { obj.AssetType });
            param.TargetFileName = targetName;
			// Proxy jobs are marked silent; plain transcodes are not.
			param.Silent = forProxy;
			// For archive projects the settings ask for the source file to be deleted.
			if (obj.OwnerProject.ProjectType == CasProjectType.ARCHIVE)
				param.DeleteSourceFile = true;


			param.FromBatchTranscode = true;
			// The MPS job expiry comes from the run's parameters, so every job queued in one run
			// shares it.
			param.MPSJobExpirationType = m_Parameters.MPSJobExpirationType;
			param.MPSJobExpireDate = m_Parameters.MPSJobExpireDate;
			param.MPSJobExpireDuration = m_Parameters.MPSJobExpireDuration;

			return param;
		}//prepareTranscodeSettings 



		/// <summary>
		/// Calling this a second time does nothing; registering with the informer lets the
		/// application show the progress and cancel it, which sets the stop flag through
		/// ProgressInfo_Cancelled.
		/// </summary>
		private void CreateAndShowProgress()
		{
			if (m_ProgressInfo != null)
				return;

			m_ProgressInfo = new MtsProgressArg(0, 100);
			m_ProgressInfo.Message = new MtsInfoMessageArg();
			m_ProgressInfo.Cancelled += new ProgressArgHandler(ProgressInfo_Cancelled);
			Elnenor.MAM.Services.ServiceLocator.GetService<IApplicationInformer>().CatchProgressEvent(this, m_ProgressInfo);
		}//CreateAndShowProgress



		private void RemoveProgress()
		{
			if (m_ProgressInfo == null)
				return;

			m_ProgressInfo.Finish();
			// A newly built delegate for the same target and method compares equal, so this
			// removes the handler added in CreateAndShowProgress.
			m_ProgressInfo.Cancelled -= new ProgressArgHandler(ProgressInfo_Cancelled);
			m_ProgressInfo = null;
		}//RemoveProgress



		/// <summary>
		/// Thread body: raises the started event, sets up progress, walks the root's children, then
		/// logs a finished or canceled action and raises the matching event; cleanup runs in
		/// finally.
		/// </summary>
		private void AnalyzeBinThread()
		{
			CasObject analyzingObj = null;
			try
			{
				OnAnalyzeStarted();
				CreateAndShowProgress();
				// CreateAndShowProgress has just guaranteed m_ProgressInfo is not null;
				// AnalyzeChilds depends on it.
				m_ProgressInfo.Task = InfoMessage.BinAnalyze;

				m_ProgressInfo.ServerName = CasStatics.PC_FULLNAME;
				analyzingObj = null;
				for (int i = 0; i < m_SelectedObjects.Count; i++)
				{
					analyzingObj = m_SelectedObjects[i];
					analyzingObj.LoadAllOptions(true);
					// Loads the root's children into ChildObjects before handing them to the
					// recursive walk.
					m_Project.Database.ObjectGetChildObjects(analyzingObj);
					AnalyzeChilds(analyzingObj.ChildObjects);
					if (m_blnStopAnalyzing)
						break;
				}
				String summary = m_Parameters.GetSummary();
				if (summary.Length > 255)
					summary = summary.Substring(0, 255);

				if (!m_blnStopAnalyzing)
				{
					// With zero assets CalculatePercent never moves the bar, so it is set to 100
					// directly before completion is reported.
					if (m_TotalAssets == 0)
						m_ProgressInfo.Current = 100;
					m_ProgressInfo.Status = InfoMessage.Finished;
					OnAnalyzeCompleted();
					analyzingObj.OwnerProject.Database.AddAction(CasActionGroup.System, analyzingObj.ObjectName, CasActionType.BinAnalyzeFinished, summary, analyzingObj.ObjectID, analyzingObj.OwnerProject.CurrentUser.UserID);

				}
				else
				{
					m_ProgressInfo.Status = InfoMessage.Canceled;
					analyzingObj.OwnerProject.Database.AddAction(CasActionGroup.System, analyzingObj.ObjectName, CasActionType.BinAnalyzeCanceled, summary, analyzingObj.ObjectID, analyzingObj.OwnerProject.CurrentUser.UserID);
					OnAnalyzeCancelled(null);
				}
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				// Any other exception, including ones rethrown by CreateProxy or TranscodeAsset,
				// is reported and turned into a cancellation carrying that exception.
				Elnenor.MAM.Services.ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,new MtsExceptionArg("AnalyzeBinThread: ", ex));
				OnAnalyzeCancelled(ex);
			}
			finally
			{
				// Runs on every exit path: progress is removed, the storyboard creator and the
				// root object are disposed, and a collection is forced.
				RemoveProgress();
				if (m_SbCreater != null)
					m_SbCreater.Dispose();

				if (analyzingObj != null)
					analyzingObj.Dispose(true);
				GC.Collect(); // To retrieve disposed objects from memory after scanning
			}
		}//AnalyzeBinThread



		/// <summary>
		/// A null filter returns false, so with EnableFilter on and no filter set, every asset is
		/// skipped.
		/// </summary>
		private bool CheckFilter(CasObject obj)
		{
			if (m_Parameters.Filter == null)
				return false;

			MtsCustomIconRule rule = new MtsCustomIconRule();
			rule.SearchParam = m_Parameters.Filter;
			return rule.IsMatch(obj);
		}//


		/// <summary>
		/// Processes one level of children, recursing into sub-bins; each child is disposed once it
		/// has been handled.
		/// </summary>
		private void AnalyzeChilds(CasObjectCollection _childCol)
		{
			if (_childCol == null || _childCol.Count == 0)
				return;


			int childCount = _childCol.Count;

			// The children are sorted by order and then by type before the loop runs.
			_childCol.SortByOrder();
			_childCol.SortByType(true);

			CasObject childObj = null;
			for (int i = 0; i < childCount; i++)
			{
				// Every operation below ORs its result into this flag, so the metadata is saved at
				// most once per asset, at the end.
				bool dirtyMetadata = false;
				// The previous child is disposed here at the top of the loop because several
				// branches leave the body with continue.
				if (childObj != null)
				{
					childObj.Dispose(true);
					childObj = null;
				}

				// The flag is checked once per child, so cancellation takes effect between
				// children and not during a long operation on one asset.
				if (m_blnStopAnalyzing)
				{
					return;
				}
				// Every child adds a message pump and at least 5 ms; for example, 1000 children
				// add at least 5 seconds.
				System.Windows.Forms.Application.DoEvents();
				Thread.Sleep(5);
				childObj = _childCol[i];
                m_ProgressInfo.ObjectName = childObj.ObjectName;
				childObj.LoadMetadata();
				// Non-asset children do not advance the asset index; they are entered only with
				// ApplyToSubBins on, and only if they are any container, a generic bin or a
				// dynamic bin.
				if (childObj.ObjectType != CasObjectType.Asset)
				{
					if (m_Parameters.ApplyToSubBins)
					{
						bool enter2 = false;
						if (childObj.ObjectType == CasObjectType.Container)
							enter2 = true;
						else if ((childObj.ObjectType == CasObjectType.Bin && childObj.ObjectSubType == CasObjectType.GenericBin) ||
									(childObj.ObjectType == CasObjectType.Bin && childObj.ObjectSubType == CasObjectType.DynamicBin) ||
									(childObj.ObjectType == CasObjectType.Container && childObj.ObjectSubType == CasObjectType.GenericContainer))
							enter2 = true;


						if (enter2)
						{
							childObj.LoadAllOptions(true);
							childObj.OwnerProject.Database.ObjectGetChildObjects(childObj);
							CasObjectCollection dummy = childObj.ChildObjects;
							AnalyzeChilds(childObj.ChildObjects);
							// The child is set to null after being disposed so the top-of-loop
							// disposal does not run on it again.
							childObj.Dispose(true);
							childObj = null;
						}
					}
				}
				else
				{
					// Filtered-out assets still count toward progress and raise
					// CurrentObjectChanged before being skipped.
					if (m_Parameters.EnableFilter && CheckFilter(childObj)==false)
					{
						m_CurrentAssetIndex++;
						CalculatePercent();
						OnCurrentObjectChanged(childObj);
						childObj.Dispose(false);
						childObj = null;
						continue;
					}

					m_CurrentAssetIndex++;
					CalculatePercent();
					OnCurrentObjectChanged(childObj);
					if (childObj.StatusContains(CasObjectStatus.Archived))
					{
						childObj.Dispose(false);
						continue;
					}

					// Deletion skips every other operation for that asset.
					if (m_Parameters.DeleteAsset)
					{
						if (m_Parameters.DeleteAssetWithSource)
						{
							CasObjectCollection coll = new CasObjectCollection();
							coll.Add(childObj);
							CasLibraryProject.DeleteAssetWithSource(coll, true, false);
						}
						else
							childObj.Delete(true);
						childObj.Dispose(false);
						continue;
					}
						

					// For each asset the operations run in a fixed order: metadata reset, reload,
					// thumbnail, transcript, AI, storyboard, transcode, proxy, web proxy,
					// checksum, file signature, then the save.
					if (m_Parameters.ResetMetadata)
						dirtyMetadata |= ResetMetadata(childObj, null);

					if (m_Parameters.ReloadMetadatafromMetadataFile)
                    {
						dirtyMetadata |= ReloadMetadatafromMetadataFile(childObj, null);
                    }

                    if (m_Parameters.ResetThumbnail)
					{
						if (childObj.AssetType == CasObjectType.Video || childObj.AssetType == CasObjectType.Image || childObj.AssetType == CasObjectType.Sequence)
						{
							m_ProgressInfo.Status = InfoMessage.CreatingThumbnail;

							// Option 0 rebuilds every thumbnail, option 1 only those that fail to
							// load, and any other value does nothing.
							switch (m_Parameters.ResetThumbnailOption)
							{
								case 0: //m_rbThumbnailAll
									ResetThumbnail(childObj);
									break;
								case 1: //m_rbThumbnailOnlyMissing
									childObj.LoadThumbnail();
									if (childObj.Thumbnail == null)
										ResetThumbnail(childObj);
									break;
							}
						}
					}

					if (m_Parameters.CreateTranscript)
					{
						// A transcript task is queued only when this boolean metadata item reads
						// false and the asset has speech-to-text options.
						if (childObj.Metadata.GetBool(3928) == false)
						{
							var speechToTextOptions = childObj.SpeechToTextOptions;
							if (speechToTextOptions != null)
							{
								childObj.OwnerProject.AddSpeechToTextTask(childObj.ObjectID, speechToTextOptions.DefaultLanguage, speechToTextOptions.OutputFormats);
							}
						}
					}

					// There are two independent passes, each with its own boolean item: each pass
					// that runs clones the asset's AI settings and enables only one analysis,
					// writes its item, marks the metadata dirty, deletes the matching embeddings
					// and queues a task.
					if (m_Parameters.AnalyzeForAI)
					{
						if (!childObj.Metadata.GetBool(3950))
						{
							// Working on a clone leaves the asset's own AI settings untouched.
							var clonedAISettings = childObj.AISettings.Clone();
							if (clonedAISettings != null)
							{
								clonedAISettings.AnalyzeForOCR = false;
								clonedAISettings.AnalyzeForFace = false;
								clonedAISettings.AnalyzeForAudioSimilarity = false;
								clonedAISettings.AnalyzeForVisualConcepts = true;
								childObj.Metadata.EnsureAddItem(3950, false);
								dirtyMetadata = true;

								Console.WriteLine("Start Delete Bin Analyzer Clip:" + childObj.ObjectID.ToString());
								AIUtility.DeleteAIData(m_AIClient, childObj, AIClient.CollectionType.OPEN_CLIP_EMBEDDINGS);
								AIUtility.AddAITask(m_AIClient, childObj, clonedAISettings);

							}
						}
						

						if (!childObj.Metadata.GetBool(3951))
						{
							var clonedAISettings = childObj.AISettings.Clone();
							if (clonedAISettings != null)
							{
								clonedAISettings.AnalyzeForOCR = false;
								clonedAISettings.AnalyzeForFace = true;
								clonedAISettings.AnalyzeForAudioSimilarity = false;
								clonedAISettings.AnalyzeForVisualConcepts = false;
								childObj.Metadata.EnsureAddItem(3951, false);
								dirtyMetadata = true;

								Console.WriteLine("Start Delete Bin Analyzer Face:" + childObj.ObjectID.ToString());
								AIUtility.DeleteAIData(m_AIClient, childObj, AIClient.CollectionType.FACE_EMBEDDINGS);
								AIUtility.AddAITask(m_AIClient, childObj, clonedAISettings);

							}
						}
					}

					bool storyboardCreated = false;
					CasStoryboardParam storyboardPrm = new CasStoryboardParam();
					if (m_Parameters.ResetStoryboard)
					{
						if (childObj.AssetType == CasObjectType.Video || childObj.AssetType == CasObjectType.Sequence)
						{
							m_ProgressInfo.Status = InfoMessage.CreatingStoryboard;

							switch (m_Parameters.ResetStoryboardOption)
							{
								case 0: //m_rbStoryBoardAll
									storyboardCreated = ResetStoryboard(childObj, ref storyboardPrm);
									dirtyMetadata |= storyboardCreated;
									break;
								case 1: //m_rbStoryboardOnlyMissing
									// Option 1 builds a storyboard only when this boolean metadata
									// item reads false.
									if (childObj.Metadata.GetBool(1073) == false)
									{
										storyboardCreated = ResetStoryboard(childObj, ref storyboardPrm);
										dirtyMetadata |= storyboardCreated;
									}
									break;
							}
						}
					}

					if (m_Parameters.Transcode)
					{
						// Exceptions from transcoding propagate out of AnalyzeChilds and end the
						// run.
						if (childObj.AssetType == CasObjectType.Video || childObj.AssetType == CasObjectType.Audio || childObj.AssetType == CasObjectType.Image)
						{
							TranscodeAsset(childObj);
						}
					}

					if (m_Parameters.ResetProxy)
					{
						if (childObj.AssetType == CasObjectType.Video || childObj.AssetType == CasObjectType.Audio || 
								childObj.AssetType == CasObjectType.Image || childObj.AssetType == CasObjectType.Sequence)
						{
							bool createProxy = false;
							bool copyFromSource = false;

							// Options 0 and 1 create a proxy, always or only when the item reads
							// false; options 2 and 3 link an existing proxy file, always or only
							// when it reads false.
							switch (m_Parameters.ResetProxyOption)
							{
								case 0: //m_rbProxyAll
									createProxy = true;
									break;
								case 1: //m_rbProxyOnlyMissing
									if (childObj.Metadata.GetBool(1072) == false)
										createProxy = true;
									break;
								case 2: //m_rbProxyCopySourceAll
									copyFromSource = true;
									break;
								case 3: //m_rbProxyCopySourceMissing
									if (childObj.Metadata.GetBool(1072) == false)
										copyFromSource = true;
									break;
							}
							if(copyFromSource)
								dirtyMetadata |= ResetProxy(childObj, false, false);
							else if(createProxy)
								dirtyMetadata |= ResetProxy(childObj, true, false);
						}
					}

					// Unlike the normal proxy, the web proxy does not handle sequences.
					if (m_Parameters.ResetWebProxy)
					{
						if (childObj.AssetType == CasObjectType.Video || childObj.AssetType == CasObjectType.Audio ||
								childObj.AssetType == CasObjectType.Image)
						{
							bool createProxy = false;
							bool copyFromSource = false;

							switch (m_Parameters.ResetWebProxyOption)
							{
								case 0: //m_rbProxyAll
									createProxy = true;
									break;
								case 1: //m_rbProxyOnlyMissing
									if (childObj.Metadata.GetBool(2200) == false)
										createProxy = true;
									break;
								case 2: //m_rbProxyCopySourceAll
									copyFromSource = true;
									break;
								case 3: //m_rbProxyCopySourceMissing
									if (childObj.Metadata.GetBool(2200) == false)
										copyFromSource = true;
									break;
							}
							if (copyFromSource)
								dirtyMetadata |= ResetProxy(childObj, false, true);
							else if (createProxy)
								dirtyMetadata |= ResetProxy(childObj, true, true);
						}
					}

					if (m_Parameters.ResetChecksum)
					{
						// Option 1 recomputes the checksum only when the stored string is empty or
						// missing.
						switch (m_Parameters.ResetChecksumOption)
						{
							case 0: //m_rbChecksumAll
								ResetChecksum(childObj);
								break;
							case 1: //m_rbChecksumOnlyMissing
								if (string.IsNullOrEmpty(childObj.Metadata.GetString(2042)))
									ResetChecksum(childObj);
								break;
						}
					}
					if (m_Parameters.CreateFileSignature)
					{
						CreateFileSignature(childObj);
					}
					// Nothing is saved when every operation reported no change.
					if (dirtyMetadata)
					{
						m_ProgressInfo.Status = InfoMessage.SavingMetadata;
						childObj.Metadata.Save(false);
					}
				}
			}

			// Disposes the last child; the early return above happens after the top-of-loop
			// disposal, so that path leaves nothing to dispose here.
			if (childObj != null)
			{
				childObj.Dispose(true);
				childObj = null;
			}
		}//AnalyzeChilds


		private void ResetChecksum(CasObject _obj)
		{
			_obj.ResetChecksum(false);
		}//ResetChecksum



		/// <summary>
		/// When no path is given, GetOneOfPath must supply one, or the method returns false and
		/// nothing is regenerated; true tells the caller to save.
		/// </summary>
		private bool ResetMetadata(CasObject _obj, string _newPath)
		{
			if (_newPath == null)
			{
				if (_obj.Metadata.GetOneOfPath(ref _newPath) == false)
					return false;
			}

			_obj.RegenerateMetadata(false);
			return true;
		}//ResetMetadata


        /// <summary>
        /// Uses the same path guard as ResetMetadata, then reloads the adjacent file contents and
        /// any speech data, returning true so the caller saves.
        /// </summary>
        private bool ReloadMetadatafromMetadataFile(CasObject _obj, string _newPath)
        {
            if (_newPath == null)
            {
                if (_obj.Metadata.GetOneOfPath(ref _newPath) == false)
                    return false;
            }
			// Reload the metadata file and proccess information if File Exist
			CasObject.GetAdjacentFileContents(_obj);
			CasObject.GetSpeechesFromJSON(_obj);

            return true;
        }//ReloadMetadatafromMetadataFile


		/// <summary>
		/// Recreating queues a transcode; otherwise an existing proxy file is looked up and linked.
		/// </summary>
		private bool ResetProxy(CasObject _obj, bool _reCreate, bool isForWeb)
		{
			if (_reCreate)
			{
				CreateProxy(_obj, isForWeb);

				return false;// thread will do the metadata operations
			}
			else
			{
				string proxyPath = CasObject.ConstructProxyPath(_obj, true,  isForWeb);
				// A null path means no proxy file was found, so nothing is linked and false is
				// returned.
				if (proxyPath != null)
				{
					_obj.OwnerProject.SetProxyOfObj(_obj, proxyPath, isForWeb);
					return true;
				}
				else
					return false;
			}
		}//ResetProxy


		private void CreateProxy(CasObject _obj, bool isForWeb)
		{
			try
			{
				CasObjectCollection coll = new CasObjectCollection() { _obj };
				string mpsName;
				// The check decides whether a transcode job should be created and supplies the MPS
				// name; if it returns false, no proxy is made.
				bool createOperation = MtsMediaFileOperations.CheckTranscodeOperation(coll, true, out mpsName, false, false);
				if (!createOperation)
				{
					return;
				}
				MtsTranscodeSettings param = PrepareCreateProxyParams(coll, isForWeb, mpsName);
				param.OfflineProxy = false;
				Elnenor.Media.Transcode.TranscodeHelper.Transcode(_obj, param, false);

			}
			catch (Exception ex)
			{
				// The error is reported and then rethrown, which aborts the whole analysis run.
				Elnenor.MAM.Services.ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,new MtsExceptionArg(ex));
				throw;
			}
		}//CreateProxy



		private void TranscodeAsset(CasObject _obj)
        {
			try
			{
				CasObjectCollection coll = new CasObjectCollection() { _obj };
				string mpsName;
				// This is the same check as in CreateProxy but with false in the proxy position,
				// so the job is handled as a plain transcode.
				bool createOperation = MtsMediaFileOperations.CheckTranscodeOperation(coll, false, out mpsName, false, false);
				if (!createOperation)
				{
					return;
				}
				MtsTranscodeSettings param = PrepareTranscodeParams(coll, mpsName);
				TranscodeHelper.Transcode(_obj, param, false);

			}
			catch (Exception ex)
			{
				Elnenor.MAM.Services.ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,new MtsExceptionArg(ex));
				throw;
			}
		}//TranscodeAsset


		/// <summary>
		/// Disposes the in-memory thumbnail, deletes the stored one and rebuilds it from the source
		/// file; the thumbnail is saved and an action logged only if one was produced. The method
		/// returns true on every path.
		/// </summary>
		private bool ResetThumbnail(CasObject _obj)
		{
			if (_obj.Thumbnail != null)
			{
				try
				{
					_obj.Thumbnail.Dispose();
					_obj.Thumbnail = null;
				}
				catch { }
			}
			_obj.DeleteThumbnail();
			_obj.SetThumbnail(_obj.Metadata.GetFullPath());
			if (_obj.Thumbnail != null)
			{
				_obj.SaveThumbnail();

				Library.Enums.CasActionType actionType = Library.Enums.CasActionType.ThumbnailRegenerate;
				string userID = (_obj.OwnerProject.CurrentUser != null) ? _obj.OwnerProject.CurrentUser.UserID : null;
				_obj.OwnerProject.Database.AddAction(Library.Enums.CasActionGroup.User, _obj.ObjectName, actionType, string.Empty, _obj.ObjectID, userID);

			}
			return true;
		}//ResetThumbnail


		
		/// <summary>
		/// Depends on m_SbCreater, which StartAnalyzing creates when ResetStoryboard is set. The
		/// method returns true on every path, so the caller marks the metadata dirty whenever it
		/// runs.
		/// </summary>
		private bool ResetStoryboard(CasObject _obj, ref CasStoryboardParam param)
		{
			if (_obj.Storyboard != null)
			{
				try
				{
					_obj.Storyboard.Dispose();
					_obj.Storyboard= null;
				}
				catch { }
			}

			_obj.DeleteStoryboard();
			param = PrepareStoryboardParam(_obj);
			param.FilePath = _obj.Metadata.GetFullPath();
			_obj.Storyboard = m_SbCreater.CreateStoryboard(param);

			if (_obj.Storyboard != null)
			{
				_obj.SaveStoryboard(param.Type);
				_obj.Storyboard.SetProperties(param);

				Library.Enums.CasActionType actionType = Library.Enums.CasActionType.StoryboardCreate;
				string userID = (_obj.OwnerProject.CurrentUser != null) ? _obj.OwnerProject.CurrentUser.UserID : null;
				_obj.OwnerProject.Database.AddAction(Library.Enums.CasActionGroup.User, _obj.ObjectName, actionType, string.Empty, _obj.ObjectID, userID);

			}
			else
				CasObject.PutStoryboardMetadata(_obj);
			
			return true;
		}//ResetStoryboard
		


		private bool CreateFileSignature(CasObject obj)
		{
			// An existing signature is kept and not recomputed.
			if (string.IsNullOrEmpty(obj.FileSignature) == false)
				return true;

			// The signature is the MD5 hash of the source file; an empty result saves nothing and
			// returns false.
			string md5 = ObmenoFileHasher.ComputeMD5Hash(obj.Metadata.GetFullPath());
			if (string.IsNullOrEmpty(md5))
				return false;

			obj.SaveFileSignature(md5);
			return true;
		}//CreateFileSignature

		
		private void ProgressInfo_Cancelled(MtsProgressArg arg)
		{
			// Runs on whichever thread raises Cancelled; the walk sees the flag at its next child.
			m_blnStopAnalyzing = true;
		}//ProgressInfo_Cancelled
		#endregion //private Methods

		#region IDisposable Members
		//=====================================================
		private void Dispose(bool disposing)
		{
		}//Dispose


		/// <summary>
		/// Does not stop a running analysis; CancelAnalyzing does that.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}//Dispose
		
		#endregion IDisposable Members


		#region Log
		// temporarily only, for debug purposes
		[System.Diagnostics.Conditional("ENABLE_LOG")]
		void WriteToLog(string log)
		{
			// Writes and flushes one line per call while holding the writer's lock.
			lock (m_Writer)
			{
				m_Writer.WriteLine("#" + log);
				m_Writer.Flush();
			}
		}//
		#endregion // Log funcs

	}//class CasBinAnalyzer
}//namespace Elnenor.Library
