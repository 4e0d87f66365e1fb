using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;
using Elnenor.MAM.Media.Transcode;
using Elnenor.Media.Transcode;
using MI2Settings;
using Elnenor.Utility;

namespace Elnenor.Servers.MPS
{
    /// <summary>
    /// 
    /// </summary>
    [Serializable]
    public class ImageTranscodeJob : MPSJob
    {
        #region Members

        [NonSerializedAttribute]
        private IMtsImageTranscoder m_Transcoder;
        [NonSerializedAttribute]
        private FileCopyClass m_FileCopier;
        [NonSerializedAttribute]
        private MtsImageTranscodeProfile m_TranscodeProfile;
        [NonSerializedAttribute]
        private MtsOverlaySettings m_OverlayPreset;
        #endregion Members

        #region Events

        #endregion Events

        #region Ctor 

        public ImageTranscodeJob(MPSPackage pack) : base(pack)
        {
            JobType = MPSJobType.ImageTranscode;            
        }

        #endregion Ctor

        #region Public Methods

        protected virtual void OnTranscodeCompleted()
        {
            
        }

        #endregion Public Methods

        #region Properties

        public string TargetFilePathLocal
        {
            get { return m_TargetFilePathLocal; }
        }

        public string TargetFilePathUnc
        {
            get { return m_TargetFilePathUnc; }
        }

        public string IntermediateTargetFile
        {
            get { return m_IntermediateTargetFile; }
        }

        #endregion Properties

        #region Overrides

        public override void Start()
        {
            lock (SenkObj)
            {
                if (Status != MPSJobStatus.Queued)
                {
                    return;
                }
            }


            try
            {
                lock (SenkObj)
                {
                    if (CheckJobExpired())
                    {
                        Error = CasMasError.JobExpired;
                        throw new Exception("Job expired.");
                    }

                    TimeStarted = DateTime.Now;
                
                    OnStatusChanged(MPSJobStatus.Running);

                setTranscodeParameters();
                m_ParametersSet = true;

                OnInitProgressValues();
                m_Transcoding = true;
                
                    m_Transcoder.StartTranscode(false);
                }
            }
            catch (Exception ex)
            {
                OnLogMessage("(Start) Exception:" + ex.Message, EventLogEntryType.Error);
                if (Error == CasMasError.None)
                {
                    SetErrorCode(CasMasError.UnknownError);
                }
                Result = MPSJobResult.ErrorOccured;

                destroyTranscoder();
                doAfterErrorOperations();
            }
        }

        public override void ReleaseResources()
        {
            // dont call base release mpsresources method, it will destroy it in time
            // mpsresources owned by other thread
            destroyTranscoder();
        }

        public override bool Cancel()
        {            
            try
            {
                lock (SenkObj)
                {
                    if (IsCancelled)
                    {
                        return false;
                    }

                    if (Status == MPSJobStatus.Finished)
                    {
                        return false;
                    }
                    IsCancelled = true;
                    Result = MPSJobResult.CancelledByUser;
                    SetErrorCode(CasMasError.OperationCanceled);

                    if (m_Transcoding && m_Transcoder != null)
                    {
                        m_Transcoder.Cancel();
                    }

                    if (m_MovingFile && m_FileCopier != null)
                    {
                        m_FileCopier.Cancel();
                    }

                    doAfterCancelOperations();
                }

                return true;


            }
            catch (Exception)
            {
            }

            return false;
        }

        #endregion Overrides

        #region Private Methods


        private void createTranscoder()
        {
            lock (SenkObj)
            {
                if (m_Transcoder != null)
                {
                    return;
                }

                IImageTranscoderFactory factory = ServiceLocator.GetService<IImageTranscoderFactory>();
                m_Transcoder = factory.GetTranscoder((int)m_TranscodeProfile.DestinationFormatElnenor);

                if (m_Transcoder == null)
                {
                    SetErrorCode(CasMasError.NotSupportedFormat);
                    throw new Exception("Format not supported. Format: " + m_TranscodeProfile.DestinationFormatElnenor.ToString());
                }

                m_Transcoder.StatusChanged += new ImgTranscodeStatusHandler(Transcoder_StatusChanged);
                m_Transcoder.ProgresChanged += new ImgTranscodeProgressedHandler(Transcoder_ProgresChanged);
            }
        }

        private void destroyTranscoder()
        {
            lock (SenkObj)
            {
                try
                {
                    if (m_Transcoder == null)
                    {
                        return;
                    }

                    m_Transcoder.StatusChanged -= new ImgTranscodeStatusHandler(Transcoder_StatusChanged);
                    m_Transcoder.ProgresChanged -= new ImgTranscodeProgressedHandler(Transcoder_ProgresChanged);

                    try
                    {
                        if (m_Transcoder.Status == MtsTranscodeStatus.Transcoding || m_Transcoder.Status == MtsTranscodeStatus.Preparing)
                        {
                            m_Transcoder.Cancel();
                        }
                    }
                    catch 
                    { }
                    ((IDisposable)m_Transcoder).Dispose();
                    m_Transcoder = null;
                }
                catch (Exception)
                {
                }
            }
        }

        private void setTranscodeParameters()
        {
            try
            {
                //determine acccessible path
                SetSourceFilePath();

                string strTranscodeProfile = (string)Package.ParameterCollection["TranscodeProfile"];
                MtsTranscodeProfile profile = MtsTranscodeProfile.FromXML(strTranscodeProfile);

                MtsOverlaySettings overlayPreset = null;

                if (profile == null || profile.Profile == null)
                {
                    SetErrorCode(CasMasError.MissingParameter);
                    throw new ArgumentNullException("TranscodeProfile cannot be found or corrupt!");
                }
                if (profile.Category != MtsTranscodeProfileCategory.Image)
                {
                    SetErrorCode(CasMasError.ErrorGettingParameters);
                    throw new ArgumentNullException("Invalid profile type!");
                }

                m_TranscodeProfile = (MtsImageTranscodeProfile)profile.Profile;
                if (m_TranscodeProfile == null)
                {
                    SetErrorCode(CasMasError.MissingParameter);
                    throw new ArgumentNullException("TranscodeProfile cannot be found or corrupt!");
                }

                if (Package.ParameterCollection.ContainsKey("OverlayPreset"))
                {
                    string overlayPresetStr = (string)Package.ParameterCollection["OverlayPreset"];
                    overlayPreset = MtsOverlaySettings.FromXML(overlayPresetStr);

                    if (overlayPreset == null)
                    {
                        throw new Exception("Overlay filter could not be deserialized.");
                    }

                    if (overlayPreset.ContainsFieldBoundItem())
                    {
                        if (m_CurrentObject == null)
                        {
                            LoadObject();
                        }
                        MtsOverlayPresetsHelper.FillBoundPresetItems(SourceProject, m_CurrentObject, overlayPreset, 0, 0);
                    }
                }

                m_OverlayPreset = overlayPreset;
                selectAccesiblePath();

                m_TempFilePath = TempFolderPath + JobID + Path.GetExtension(TargetFilePath);

                //transcode needs the frame size...                
                LoadObject();

                createTranscoder();
                m_TranscoderCreated = true;

                Dictionary<string, object> param = new Dictionary<string, object>();
                param.Add("Asset", m_CurrentObject);

                m_Transcoder.SetParameters(SourceFile, m_TempFilePath, m_TranscodeProfile, m_OverlayPreset, param);

                if (Package.ParameterCollection.ContainsKey("AssetCreationMode"))
                {
                    this.AssetCreation = (AssetCreationMode)Package.ParameterCollection["AssetCreationMode"];
                }

                if (Package.ParameterCollection.ContainsKey("DeleteSourceFile"))
                {
                    DeleteSourceFile = (bool)Package.ParameterCollection["DeleteSourceFile"];
                }

                
            }
            catch (Exception ex)
            {
                SetErrorCode(CasMasError.ErrorGettingParameters);
                OnLogMessage("Error setting transcode parameters. Err:" + ex.Message, EventLogEntryType.Error);
                throw ex;
            }
        }

        private void selectAccesiblePath()
        {
            TargetFilePath = null;
            object pathRaw = null;

            if (Package.ParameterCollection.ContainsKey("TargetFilePath"))
            {
                pathRaw = Package.ParameterCollection["TargetFilePath"];
            }

            if (pathRaw != null)
            {
                m_TargetFilePathLocal = (string)pathRaw;
            }

            if (Package.ParameterCollection.ContainsKey("TargetFilePathUnc"))
            {
                pathRaw = Package.ParameterCollection["TargetFilePathUnc"];

                if (pathRaw != null)
                {
                    m_TargetFilePathUnc = (string)pathRaw;
                }
            }

            // user may not have enough permissions, so accesible path selection must be done
            // according to existing path for directory and non-protected path

            //first try can access to the local path
            //if local path could not be accesed, try the unc path
            if (m_TargetFilePathLocal != null && m_TargetFilePathLocal.Length > 0)
            {
                string localPath = Path.GetDirectoryName(m_TargetFilePathLocal);

                if (!string.IsNullOrEmpty(localPath) && localPath.Length >= 2)
                {
                    if (Directory.Exists(localPath))
                    {
                        TargetFilePath = m_TargetFilePathLocal;
                    }
                }
            }

            // if still, we could not found an accessible path, try unc paths
            if (TargetFilePath == null && m_TargetFilePathUnc != null && m_TargetFilePathUnc.Length > 0)
            {
                if (Directory.Exists(Path.GetDirectoryName(m_TargetFilePathUnc)))
                {
                    TargetFilePath = m_TargetFilePathUnc;
                }
                else
                {
                    // doesnt exist, try to create
                    try
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(m_TargetFilePathUnc));
                        TargetFilePath = m_TargetFilePathUnc;
                    }
                    catch
                    {
                        // could not create defined path
                        OnLogMessage("Directory could not be found and could not be created. User may not have the required permissions. '" + Path.GetDirectoryName(m_TargetFilePathUnc) + "'",EventLogEntryType.Error);
                    }
                }
            }


            if (TargetFilePath == null)
            {
                SetErrorCode(CasMasError.TargetFolderCannotBeFound);
                throw new DirectoryNotFoundException("Cannot access to the target folders. User may not have the required permissions. '" + m_TargetFilePathLocal + "' , '" + m_TargetFilePathUnc + "'");
            }

            //finally try to write a file to target file path
            // if write access denied, do not proceed with the job
            try
            {
                // create and delete test file
                FileStream fs = File.Create(Path.GetDirectoryName(TargetFilePath) + "\\" + Guid.NewGuid().ToString() + ".tmp", 256, FileOptions.DeleteOnClose);
                fs.Close();
            }
            catch (Exception ex)
            {
                SetErrorCode(CasMasError.WriteTestFailed);
                OnLogMessage("Write test failed (access denied). User may not have the required permissions. TargetFilePath = " + TargetFilePath, EventLogEntryType.Error);
                throw ex;
            }
        }

        protected virtual void OnInitProgressValues()
        {
            this.ProgressArg.MaxValue = 100;
            this.ProgressArg.Current = 0;
            this.ProgressArg.Task = InfoMessage.Transcode;
        }

        private bool moveTempFile()
        {
            bool result = false;
            try
            {
                m_MovingFile = true;
                
                m_FileCopier = new FileCopyClass();
                m_FileCopier.OnProgress += new FileCopyClassEventHander(FileCopier_OnProgress);
                m_IntermediateTargetFile = Path.GetDirectoryName(TargetFilePath);
                if (!m_IntermediateTargetFile.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    m_IntermediateTargetFile += Path.DirectorySeparatorChar.ToString();
                }
                m_IntermediateTargetFile += Path.GetFileName(m_TempFilePath);

                if (m_FromArchiveServer)
                {
                    if (m_CanRenameFile)
                    {
                        TargetFilePath = CasArchiveServerManager.GetNewNameOfFileForRetrieveWithTranscode(TargetFilePath);
                    }
                    result = m_FileCopier.Copy(m_TempFilePath, TargetFilePath);
                }
                else
                {
                    result = m_FileCopier.Copy(m_TempFilePath, m_IntermediateTargetFile);
                }

                if (result)
                {
                    //keep previous error state if file could not deleted
                    CasMasError errorState = Error;
                    //can not delete temp transcoded file is not critical...
                    SetErrorCode(CasMasError.CannotDeleteTempFile);
                    File.Delete(m_TempFilePath);
                    Error = errorState;

                    if (this.DeleteSourceFile && String.Compare(SourceFile, TargetFilePath, true) != 0)
                    {
                        int i = 0;
                        bool fail;
                        Exception fileException = null;
                        do
                        {
                            fail = false;
                            try
                            {
                                File.Delete(SourceFile);
                            }
                            catch (Exception ex)
                            {
                                i++;
                                fail = true;
                                fileException = ex;
                                Thread.Sleep(100);
                            }
                        } while (fail && i < 10);

                        if (fail)
                        {
                            SetErrorCode(CasMasError.CannotDeleteSourceFile);
                            throw fileException;
                        }
                    }

                    if (!m_FromArchiveServer)
                    {
                        //generate data/ui object name internationally
                        TargetFilePath = MtsFileHelper.GenerateFileName(TargetFilePath);
                        File.Move(m_IntermediateTargetFile, TargetFilePath);
                    }
                }
                else
                {
                    SetErrorCode(CasMasError.CannotMoveTempFile);
                }
                m_MovingFile = false;
                m_FileMoved = true;
            }
            catch (Exception ex)
            {
                if (Error == CasMasError.None)
                {
                    SetErrorCode(CasMasError.CannotMoveTempFile);
                }

                OnLogMessage("(MoveTempFile) Failed. Exception:" + ex.Message, EventLogEntryType.Error);
                result = false;
            }
            finally
            {
                if (m_FileCopier != null)
                {
                    m_FileCopier.OnProgress -= new FileCopyClassEventHander(FileCopier_OnProgress);
                    m_FileCopier.Dispose();
                    m_FileCopier = null;
                }
            }

            return result;
        }

        private void doAfterSuccessOperations()
        {
            bool failed = false;
            //trancoder must be released so that mxf libraries can terminate themself
            destroyTranscoder();

            if (!moveTempFile())
            {
                failed = true;                
            }

            if (!failed)
            {
                if (!DoAssetModeOperations())
                {
                    failed = true;
                }
            }

            if (failed)
            {
                this.Result = MPSJobResult.ErrorOccured;
                Rollback();
            }
            else
            {
                this.Result = MPSJobResult.Successful;
                OnTranscodeCompleted();
            }

            OnStatusChanged(MPSJobStatus.Finished);
        }

        private void doAfterCancelOperations()
        {
            try
            {
                Rollback();
            }
            catch (Exception)
            { }
            finally
            {
                OnStatusChanged(MPSJobStatus.Finished);
            }
        }

        private void doAfterErrorOperations()
        {
            try
            {
                Rollback();
            }
            catch (Exception)
            { }
            finally
            {
                OnStatusChanged(MPSJobStatus.Finished);
            }
        }

        #endregion Private Methods

        #region Event Handlers

        void Transcoder_ProgresChanged(IMtsImageTranscoder transcoder, int percent)
        {
            try
            {
                if (Status != MPSJobStatus.Running)
                {
                    return;
                }

                int p = (int)((float)percent * 0.9f);

                if (p == 0)
                {
                    return;
                }

                if (p != ProgressArg.Percent)
                {
                    ProgressArg.Current = p;
                    OnJobProgress();
                }
            }
            catch (Exception)
            { }
        }

        void Transcoder_StatusChanged(IMtsImageTranscoder transcoder, MtsTranscodeStatus newStatus)
        {
            if (newStatus == MtsTranscodeStatus.Completed)
            {
                TimeCompleted = DateTime.Now;

                if (m_StopEventHandled || this.Status == MPSJobStatus.Finished || IsCancelled)
                {
                    return;
                }

                m_Transcoding = false;
                m_TranscodeFinished = true;

                m_StopEventHandled = true;

                doAfterSuccessOperations();
            }
            else if (newStatus == MtsTranscodeStatus.Cancelled)
            {
                doAfterCancelOperations();
            }
        }

        private void FileCopier_OnProgress(object sender, CasProgress progress)
        {
            Int32 previousValue = ProgressArg.Percent;
            previousValue += (int)(((double)progress.TransferredSize / (double)progress.TotalSize) * 10);

            if(previousValue != ProgressArg.Percent)
            {
                this.ProgressArg.Current = previousValue;
                OnJobProgress();
            }
        }
        #endregion Event Handlers
    }
}
