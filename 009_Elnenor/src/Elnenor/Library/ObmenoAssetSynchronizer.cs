/*
 * Downloads selected remote assets into a local project through a web service and a separate
 * download page, on one background worker thread. SynchronizeAsset records which parts of each
 * object are wanted, queues the object and starts a worker when none is running. The worker logs
 * in once, then works through the queue one object at a time: SaveAsset fetches metadata,
 * categories, thumbnail and storyboard, and GetFile streams the proxy and source files into temp
 * files, resuming any partly downloaded file. Per-object progress lives in the shared
 * m_ProgressInfoCurrentChild, and its cancellation sets m_goPause, which stops the current
 * download and the later steps of SaveAsset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Web.Services.Protocols;
using PridaRex.ElnenorRemote;
using Elnenor.Media;
using Elnenor.Library.Enums;
using Elnenor.Servers;
using Elnenor.Utility;
using Elnenor.Win32.Network;
using Elnenor.MAM.UI;
using Elnenor.MAM.Services;

namespace Elnenor.Library
{
    /// <summary>
    /// Each instance keeps its own queue, its own map from GUID to wanted parts and at most one
    /// running worker thread. The queue is locked on itself and shared by the caller's thread and
    /// the worker.
    /// </summary>
    public class ObmenoAssetSynchronizer : IDisposable
    {
        #region Dialog Events
        public delegate void BinSynchronizerEventHandler(ObmenoAssetSynchronizer _synchronizer);
        public delegate void BinSynchronizerObjectChangedHandler(ObmenoAssetSynchronizer _synchronizer, CasObject _currentObject);
        public delegate void BinSynchronizerPercentChangedHandler(ObmenoAssetSynchronizer _synchronizer, int _newPercent);

        public event BinSynchronizerEventHandler SynchronizeStarted;
        public event BinSynchronizerEventHandler SynchronizeCompleted;
        public event BinSynchronizerObjectChangedHandler CurrentObjectChanged;

        private void OnSynchStarted()
        {
            if (SynchronizeStarted != null)
                SynchronizeStarted(this);
        }
        private void OnSynchCompleted()
        {
            if (SynchronizeCompleted != null)
                SynchronizeCompleted(this);
        }
        /// <summary>
        /// Puts the current child progress back at its start for a new object and clears m_goPause.
        /// SaveAsset and GetFile test that flag to stop early.
        /// </summary>
        private void OnChildProgressStarted()
        {
            m_ProgressInfoCurrentChild.Status = InfoMessage.Synchronizing;
            m_ProgressInfoCurrentChild.Message = new ObmenoInfoMessageArg("");
            m_ProgressInfoCurrentChild.Current = m_ProgressInfoCurrentChild.Min;
            m_ProgressInfoCurrentChild.IsCancelled = false;
            m_goPause = false;
        }
        /// <summary>
        /// Handler for the Cancelled event of each child progress, hooked up in
        /// CreateAndShowChildProgressForm. Setting m_goPause ends the GetFile read loop at its next
        /// check and makes SaveAsset return at its next pause check.
        /// </summary>
        private void OnChildProgressCancelled(MtsProgressArg arg)
        {
            m_ProgressInfoCurrentChild.IsCancelled = true;
            m_ProgressInfoCurrentChild.Current = m_ProgressInfoCurrentChild.MaxValue;
            m_ProgressInfoCurrentChild.Status = InfoMessage.Canceled;
            m_goPause = true;
        }
        /// <summary>
        /// A cancelled object keeps its Canceled status and its message; only an object that was
        /// not cancelled is marked Finished and filled to the maximum.
        /// </summary>
        private void OnChildProgressCompleted()
        {
            if (m_ProgressInfoCurrentChild.IsCancelled)
                return;

            m_ProgressInfoCurrentChild.Message = new ObmenoInfoMessageArg(CasLang.GetStatement("InfoMessage", "Finished"));
            m_ProgressInfoCurrentChild.Status = InfoMessage.Finished;
            m_ProgressInfoCurrentChild.Current = m_ProgressInfoCurrentChild.MaxValue;
            m_ProgressInfoCurrentChild.Finish();
        }
        /// <summary>
        /// Called after each chunk that GetFile writes. m_sizeCompletedChild counts from the resume
        /// offset, so the bytes already on disk are included in the share.
        /// </summary>
        private void OnChildChunkRetrieved(int bytesSize, bool isProxy)
        {
            if (bytesSize < 1)
                return;

            m_sizeCompletedChild += bytesSize;

            // The share of the file done, scaled to the progress range (a file smaller than the
            // range has no bytes per step to divide by).
            long size = isProxy ? m_CurrentProxySize : m_CurrentSourceSize;
            if (size < 1)
                return;
            // The product is computed in long so that large files do not overflow int. For
            // example, with a MaxValue of 100, 30,000 bytes done of 120,000 give 30,000 * 100 /
            // 120,000 = 25.
            int progress = (int)((long)m_sizeCompletedChild * (long)m_ProgressInfoCurrentChild.MaxValue / size);
            // The progress object is only written when the whole-step value changes, which holds
            // it to about one update per step rather than one per 20,000-byte buffer.
            if (progress != m_percentChildProgress)
                if (m_ProgressInfoCurrentChild != null)
                {
                    m_percentChildProgress = progress;
                    m_ProgressInfoCurrentChild.Current = m_percentChildProgress;
                }

        }
        private void OnCurrentObjectChanged(CasObject _obj)
        {
            if (CurrentObjectChanged != null)
                CurrentObjectChanged(this, _obj);

        }
        #endregion
        #region Declarations

        /// <summary>
        /// Work list of objects still to be processed. It also serves as the lock object for every
        /// access from either thread, and each object is removed once it has been handled.
        /// </summary>
        private CasObjectCollection m_toBeSynchronizedAssets;
        private System.Threading.Thread m_SynchThread;

        //Synchronizing Information
        private readonly MLProject m_Project;
        private long m_CurrentProxySize;
        private long m_CurrentSourceSize;
        private CasObject m_CurrentObject;
        private int m_PercentCompleted;
        /// <summary>
        /// Progress objects created for queued objects; each is found again through its Tag, which
        /// holds the object's GUID.
        /// </summary>
        private ArrayList m_ProgressInfoChildArray;
        /// <summary>
        /// Progress object of the object now being processed. SaveAsset, GetFile and the progress
        /// handlers all read it and write it.
        /// </summary>
        private MtsProgressArg m_ProgressInfoCurrentChild;
        private CasSynchStatus m_SynchStatus = CasSynchStatus.Undefined; // nothing started yet


        //To Stop
        private System.IO.Stream m_strResponse;
        private System.IO.Stream m_strLocal;
        private System.Net.HttpWebRequest m_webRequest;
        private System.Net.HttpWebResponse m_webResponse;
        /// <summary>
        /// Last progress step written by OnChildChunkRetrieved; it is used to skip updates when the
        /// step has not changed.
        /// </summary>
        private int m_percentChildProgress;
        /// <summary>
        /// Bytes of the current file counted so far, including any resume offset.
        /// </summary>
        private long m_sizeCompletedChild;
        /// <summary>
        /// Stop flag for the current object. OnChildProgressCancelled sets it;
        /// OnChildProgressStarted and SaveAsset clear it.
        /// </summary>
        private bool m_goPause;
        #endregion

        public PridaRex.ElnenorRemote.Service Service { get; set; }
        public SynchronizeBinProperties SynchronizerProperties { get; set; }
        public string ServerDate { get; set; }
        public Exception Error { get; set; }
        public CasObject CurrentObject => m_CurrentObject;

        public int PercentCompleted
        {
            get { return m_PercentCompleted; }
        }
        public CasSynchStatus SynchStatus
        {
            get { return m_SynchStatus; }
            set { m_SynchStatus = value; }
        }
        public object Tag { get; set; }

        /// <summary>
        /// One cookie container is shared by every call on Service, so cookies set by Ping and
        /// AuthenticateToProject go along with the later GetObject calls.
        /// </summary>
        private readonly System.Net.CookieContainer _container = new System.Net.CookieContainer();
        /// <summary>
        /// Maps an object GUID to the CasSynchParts requested for it. A key that is still present
        /// marks an object as queued or in progress and blocks a duplicate request.
        /// </summary>
        private readonly System.Collections.Hashtable m_htSynchParts = new Hashtable();

        /// <summary>
        /// Builds the web service client from the given properties and looks up the local project
        /// in CasStatics.OpenProjects by its GUID. The selected bin gets that project as its owner
        /// when it has none.
        /// </summary>
        public ObmenoAssetSynchronizer(SynchronizeBinProperties SynchronizerParam)
        {
            Service = new PridaRex.ElnenorRemote.Service();
            SynchronizerProperties = SynchronizerParam;
            Service.CookieContainer = _container;
            Service.Url = SynchronizerProperties.WebServiceURL;

            // The cast makes this expect an MLProject under that GUID.
            m_Project = (MLProject)CasStatics.OpenProjects[SynchronizerParam.LocalProjectGUID];

            if (SynchronizerParam.SelectedBin.OwnerProject == null)
                SynchronizerParam.SelectedBin.OwnerProject = m_Project;
        }

        /// <summary>
        /// Queues one object with the parts to fetch for it. A new worker is started only when no
        /// run is active, which means the status is Undefined, Cancelled or Finished; while a run
        /// is in progress, the running worker picks up the added object from the shared list.
        /// </summary>
        public void SynchronizeAsset(CasObject obj, CasSynchParts synchParts)
        {
            // An object already queued or in progress is refused with a message, and its first
            // request is kept.
            if (m_htSynchParts.ContainsKey(obj.GUID))
            {
                ServiceLocator.GetService<IUserInterfaceService>().MessageBox.Show(String.Format(CasLang.GetStatement("SynchronizeWizard", "ErrAssetExists"), obj.ObjectName));
                return;
            }

            m_htSynchParts.Add(obj.GUID, synchParts);

            #region Init Arrays
            // These lists are created once, on the first request, and reused by later runs.
            if (m_toBeSynchronizedAssets == null)
            {
                m_toBeSynchronizedAssets = new CasObjectCollection();
                m_ProgressInfoChildArray = new ArrayList();
            }
            #endregion

            lock (m_toBeSynchronizedAssets)
            {
                m_toBeSynchronizedAssets.Add(obj);

                // A run that is still synching leaves the status as Synching, so a second thread
                // is never started for it.
                if (m_SynchStatus == CasSynchStatus.Undefined || m_SynchStatus == CasSynchStatus.Cancelled || m_SynchStatus == CasSynchStatus.Finished)
                {
                    m_SynchStatus = CasSynchStatus.Synching;
                    StartSynchronizing();
                }
            }
        }

        /// <summary>
        /// Returns 0 when the server cannot be reached or an exception is thrown; otherwise it
        /// returns the status from AuthenticateToProject. SynchronizeAssetThread treats 1 as
        /// success, 2 as a project error, 3 as a changed IP and 4 as an authentication failure.
        /// Ping also stores ServerDate, which becomes part of the hashed key.
        /// </summary>
        private int Login()
        {
            try
            {
                ServerDate = Service.Ping();
            }
            catch (Exception)
            {
                return 0; //Error Cannot Connect Server
            }

            try
            {
                int status;
                // A new key is built only when either the session GUID or the key is missing;
                // otherwise the stored key is sent as it is.
                if (string.IsNullOrEmpty(SynchronizerProperties.GUIDAssetWebService) || string.IsNullOrEmpty(SynchronizerProperties.Parameters.KeyAssetWebService))
                {
                    // A new GUID is written as 32 hex characters, with its dashes removed.
                    SynchronizerProperties.GUIDAssetWebService = Guid.NewGuid().ToString().Replace("-", "");
                    string ToHash = SynchronizerProperties.UserName.ToUpper() + "|" + SynchronizerProperties.Password + "|" + SynchronizerProperties.GUIDAssetWebService + "|" + ServerDate;
                    // The key has the form "user|guid|hash", where the hash is the MD5 of
                    // "USER|password|guid|serverdate" with the user name in upper case. Because
                    // ServerDate is part of it, two logins at different server times give
                    // different keys.
                    SynchronizerProperties.Parameters.KeyAssetWebService = SynchronizerProperties.UserName + "|" + SynchronizerProperties.GUIDAssetWebService + "|" + Hash(ToHash);

                    status = Service.AuthenticateToProject(SynchronizerProperties.Parameters.KeyAssetWebService, SynchronizerProperties.Parameters.RemoteProjectGUID);
                    // With a newly built key, status 3 is reported as 4, so the caller shows an
                    // authentication error instead of resetting the key and logging in again.
                    if (status == 3)
                        return 4; //Error Authentication                    

                    return status;
                }
                status = Service.AuthenticateToProject(SynchronizerProperties.Parameters.KeyAssetWebService, SynchronizerProperties.Parameters.RemoteProjectGUID);
                return status;
            }
            catch (Exception ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("Login: ", ex));
                }
            }
            return 0; //Error Cannot Connect Server
        }

        private CasObject ObjectGetFromWebService(string objGUID, CasSynchParts flag)
        {
            // The key sent here is only the user name and session GUID, without the hash part, and
            // it replaces the stored key.
            SynchronizerProperties.Parameters.KeyAssetWebService = SynchronizerProperties.UserName + "|" + SynchronizerProperties.GUIDAssetWebService;
            byte[] objToSend;
            SynchronizerProperties.WantedObjectGUID = objGUID;
            // The requested parts flags are serialized and sent along, so the server can return
            // only those parts.
            objToSend = MtsConverter.ToByteArray(flag);
            byte[] responseStream = null;
            try
            {
                responseStream = Service.GetObject(SynchronizerProperties.Parameters.KeyAssetWebService, SynchronizerProperties.Parameters.RemoteProjectGUID, SynchronizerProperties.WantedObjectGUID, objToSend);
            }
            catch
            {
                m_ProgressInfoCurrentChild.Message = new ObmenoInfoMessageArg(CasLang.GetStatement("RemoteSynchronize", "ErrConnectServer"));
                return null;
            }

            //Check for any errors
            if (responseStream.Length == 1)
            {
                ObmenoInfoMessageArg message = null;
                // A response of exactly one byte is an error code rather than an object. Each
                // known code sets a localized message; a code that is not listed leaves the
                // message null. In every one-byte case the method returns null.
                char errorNumber = (char)responseStream[0];
                switch ((CasSynchErr)errorNumber)
                {
                    case CasSynchErr.ObjectNotFound:
                        message = new ObmenoInfoMessageArg(CasLang.GetStatement("RemoteSynchronize", "ErrLoadAsset"));
                        break;
                    case CasSynchErr.Permission:
                        message = new ObmenoInfoMessageArg(CasLang.GetStatement("RemoteSynchronize", "ErrPermission"));
                        break;
                    case CasSynchErr.Authentication:
                        message = new ObmenoInfoMessageArg(CasLang.GetStatement("RemoteSynchronize", "ErrAuthentication"));
                        break;
                    case CasSynchErr.MASNotFound:
                    case CasSynchErr.FileNotFound:
                        message = new ObmenoInfoMessageArg(CasLang.GetStatement("RemoteSynchronize", "ErrLoadFile"));
                        break;
                    case CasSynchErr.ErrorIsLoggedIn:
                    case CasSynchErr.ErrorGetChildrenObjects:
                    case CasSynchErr.ErrorGetObjects:
                    case CasSynchErr.Other:
                        message = new ObmenoInfoMessageArg(CasLang.GetStatement("RemoteSynchronize", "ErrOther"));
                        break;
                }
                m_ProgressInfoCurrentChild.Message = message;
                return null;
            }

            // Any longer response is compressed serialized data. The "as" cast gives null when the
            // result is not a CasObject, and SaveAsset then cancels this object.
            byte[] objectsSerializedDecompressed = MtsCompressor.Decompress(responseStream);
            CasObject newobject = MtsConverter.ToObject(objectsSerializedDecompressed) as CasObject;
            objectsSerializedDecompressed = null;
            responseStream = null;
            return newobject;
        }

        /// <summary>
        /// Creates one progress entry per processed object, tagged with its GUID so that the worker
        /// can find it again. The entry is handed to the application informer for display and is
        /// removed in the worker's finally block.
        /// </summary>
        private void CreateAndShowChildProgressForm(CasObject obj)
        {
            #region Progress info
            // The entry runs from 0 to 100, so the file progress in OnChildChunkRetrieved is
            // scaled to that range.
            MtsProgressArg progressInfo = new MtsProgressArg(0, 100);
            progressInfo.Message = new ObmenoInfoMessageArg();
            progressInfo.ObjectName = obj.ObjectName;
            progressInfo.Tag = obj.GUID;
            progressInfo.Task = InfoMessage.SynchronizingAsset;
            progressInfo.Status = InfoMessage.Waiting;
            progressInfo.Current = progressInfo.Min;
            // Cancelling this entry sets m_goPause through OnChildProgressCancelled.
            progressInfo.Cancelled += OnChildProgressCancelled;
            m_ProgressInfoChildArray.Add(progressInfo);
            ServiceLocator.GetService<IApplicationInformer>().CatchProgressEvent(this, progressInfo);

            #endregion
        }

        /// <summary>
        /// Returns without a thread when no bin is selected or nothing is queued; in that case
        /// SynchStatus stays at the Synching value set by the caller. The thread is a background
        /// thread, so it does not keep the process alive.
        /// </summary>
        private void StartSynchronizing()
        {
            if (SynchronizerProperties.SelectedBin == null)
                return;

            if (m_toBeSynchronizedAssets == null || m_toBeSynchronizedAssets.Count == 0)
                return;

            m_PercentCompleted = 0;
            m_CurrentObject = null;
            m_SynchThread = new System.Threading.Thread(SynchronizeAssetThread);
            m_SynchThread.Name = "SynchronizeAssetThread";
            m_SynchThread.IsBackground = true;
            m_SynchThread.Start();
        }
        /// <summary>
        /// Worker body: one login for the run, then each queued object in order. After a failed
        /// login the whole queue is dropped and the status becomes Cancelled.
        /// </summary>
        private void SynchronizeAssetThread(object obj)
        {
            int loginStatus = 0;
            try
            {
                loginStatus = Login();
                // For status 3 the session GUID and key are cleared, so the second Login builds a
                // fresh hashed key; its result then decides the run in the same way as a first
                // login.
                switch (loginStatus)
                {
                    //Error Cannot Connect Server
                    case 0:
                        ServiceLocator.GetService<IUserInterfaceService>().MessageBox.Show(CasLang.GetStatement("RemoteSynchronize", "ErrConnectServer"));
                        m_SynchThread.Abort();
                        return;
                    //Error Open Project
                    case 2:
                        ServiceLocator.GetService<IUserInterfaceService>().MessageBox.Show(CasLang.GetStatement("RemoteSynchronize", "ErrOpenProject"));
                        m_SynchThread.Abort();
                        return;
                    //Different IP Address
                    case 3:
                        SynchronizerProperties.GUIDAssetWebService = null;
                        SynchronizerProperties.Parameters.KeyAssetWebService = null;
                        loginStatus = Login();
                        break;
                    //Error Authentication
                    case 4:
                        ServiceLocator.GetService<IUserInterfaceService>().MessageBox.Show(CasLang.GetStatement("RemoteSynchronize", "ErrAuthentication"));
                        m_SynchThread.Abort();
                        return;
                }
            }
            catch
            { }
            finally
            {
                // Whenever login did not end in 1, whichever way the block above was left, every
                // queued object and its parts entry are dropped, so the same objects can be
                // requested again later.
                if (loginStatus != 1)
                {
                    lock (m_toBeSynchronizedAssets)
                    {
                        for (int i = 0; i < m_toBeSynchronizedAssets.Count; i++)
                        {
                            CasObject pendingObject = (CasObject)m_toBeSynchronizedAssets[i];

                            if (m_htSynchParts.ContainsKey(pendingObject.GUID))
                                m_htSynchParts.Remove(pendingObject.GUID);

                            if (m_toBeSynchronizedAssets.Contains(pendingObject))
                                m_toBeSynchronizedAssets.Remove(pendingObject);

                            // Because the item at index i was just removed, stepping i back keeps
                            // the loop at index 0 until the list is empty.
                            i--;
                        }
                        m_SynchStatus = CasSynchStatus.Cancelled;
                    }
                }
            }


            // This point is only reached after a successful login.
            if (loginStatus != 1)
                return;

            // The current object is always taken from index 0: each pass removes it in the finally
            // block and steps i back to -1, and the loop's i++ brings it to 0 again. For example,
            // with [A, B] queued, A is processed and removed, then B. Objects queued during the
            // run are picked up the same way.
            for (int i = 0; HasPendingAsset(i); i++)
            {
                try
                {
                    lock (m_toBeSynchronizedAssets)
                        m_CurrentObject = (CasObject)m_toBeSynchronizedAssets[i];
                    CreateAndShowChildProgressForm(m_CurrentObject);
                    // Makes sure that something is in the metadata collection
                    m_CurrentObject.LoadMetadata();

                    // The entry created just above is found by comparing its Tag with the object's
                    // GUID, and it becomes the progress that every later step writes to.
                    for (int j = 0; j < m_ProgressInfoChildArray.Count; j++)
                    {
                        if ((string)((MtsProgressArg)m_ProgressInfoChildArray[j]).Tag == m_CurrentObject.GUID)
                        {
                            m_ProgressInfoCurrentChild = (MtsProgressArg)m_ProgressInfoChildArray[j];
                            break;
                        }
                    }

                    // Start, save and complete must come in this order: the start call resets the
                    // progress and m_goPause that SaveAsset checks, and the completion call leaves
                    // a cancelled object as Canceled.
                    OnChildProgressStarted();
                    SaveAsset(m_CurrentObject);
                    OnChildProgressCompleted();

                    OnCurrentObjectChanged(m_CurrentObject);
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("SynchronizeBinThread: ", ex));
                }
                finally
                {
                    // Cleanup runs even after an exception, so a failed object leaves the queue
                    // and can be requested again instead of being retried forever.
                    if (m_ProgressInfoChildArray.Contains(m_ProgressInfoCurrentChild))
                        m_ProgressInfoChildArray.Remove(m_ProgressInfoCurrentChild);

                    if (m_htSynchParts.ContainsKey(m_CurrentObject.GUID))
                        m_htSynchParts.Remove(m_CurrentObject.GUID);

                    lock (m_toBeSynchronizedAssets)
                    {
                        if (m_toBeSynchronizedAssets.Contains(m_CurrentObject))
                            m_toBeSynchronizedAssets.Remove(m_CurrentObject);
                    }

                    i--;
                }
            }
        }

        /// <summary>
        /// Besides testing the index, this sets the status to Finished when the queue is empty. The
        /// test and the status change happen under the same lock that SynchronizeAsset takes, so a
        /// request that arrives afterwards starts a new worker.
        /// </summary>
        private bool HasPendingAsset(int index)
        {
            lock (m_toBeSynchronizedAssets)
            {
                if (index < m_toBeSynchronizedAssets.Count)
                    return true;
                m_SynchStatus = CasSynchStatus.Finished;
                return false;
            }
        }

        /// <summary>
        /// Does the whole job for one object: it fetches and stores the requested non-file parts,
        /// downloads the requested files, archives or records the temp paths, and sets the object
        /// online. The SYNCH_STATUS bits of the object record each part that was finished, so a
        /// later run can see what it already has. Exceptions are reported and are not rethrown.
        /// </summary>
        private void SaveAsset(CasObject curObj)
        {
            try
            {
                if (curObj.Metadata == null || (curObj.Metadata.Items.Count == 0))
                {
                    curObj.LoadMetadata();
                }

                m_goPause = false;
                // The parts requested in SynchronizeAsset for this GUID.
                CasSynchParts flag = (CasSynchParts)m_htSynchParts[curObj.GUID];
                // The parts already finished by earlier runs, as stored in the database; each
                // finished step below ORs in its bit.
                CasSynchParts currentStatus = this.GetObjectStatus(curObj);

                #region Get Metadata, Categories and Storyboard

                // The web service is only called when at least one of the metadata, storyboard and
                // category parts is requested.
                if (((flag & CasSynchParts.Metadata) == CasSynchParts.Metadata) ||
                     ((flag & CasSynchParts.Storyboard) == CasSynchParts.Storyboard) ||
                     ((flag & CasSynchParts.Categories) == CasSynchParts.Categories))
                {
                    m_ProgressInfoCurrentChild.Status = InfoMessage.SynchronizingAsset;

                    // Get the info from Web Service
                    CasObject obj = ObjectGetFromWebService(curObj.GUID, flag);
                    // A failed fetch cancels the object, so no files are downloaded for it.
                    if (obj == null)
                    {
                        m_ProgressInfoCurrentChild.Cancel();
                        return;
                    }

                    //Set object's Parent
                    if (curObj.ParentObject == null)
                    {
                        curObj.LoadParent();
                    }

                    if (obj.Metadata != null)
                    {
                        m_ProgressInfoCurrentChild.Status = InfoMessage.SavingMetadata;
                        // Received items whose field is NotSaveable are skipped; all the others
                        // are added to the local metadata.
                        foreach (CasMetadataItem item in obj.Metadata.Items)
                        {
                            if (!item.Field.NotSaveable)
                                curObj.Metadata.AddItem(item);
                        }
                        curObj.Metadata.AddModificationMetadata();
                        curObj.Metadata.Save(false);
                        // The database is written only when the bit is new. For example, a stored
                        // Metadata value that gains Categories is written as Metadata |
                        // Categories.
                        if ((currentStatus & CasSynchParts.Metadata) != CasSynchParts.Metadata)
                        {
                            currentStatus |= CasSynchParts.Metadata;
                            m_Project.Database.ObjectPropertiesSet(curObj.ObjectID.ToString(), CasStatics.SYNCH_STATUS, (int)currentStatus);
                        }

                    }
                    if (obj.Categories != null)
                    {
                        m_ProgressInfoCurrentChild.Status = InfoMessage.SavingCategories;
                        // The local object gets a clone of the received category list, so
                        // disposing obj does not touch it.
                        curObj.Categories = (ArrayList)obj.Categories.Clone();
                        m_Project.Database.CategoriedObjectsAddCategories(curObj);
                        if ((currentStatus & CasSynchParts.Categories) != CasSynchParts.Categories)
                        {
                            currentStatus |= CasSynchParts.Categories;
                            m_Project.Database.ObjectPropertiesSet(curObj.ObjectID.ToString(), CasStatics.SYNCH_STATUS, (int)currentStatus);
                        }
                    }
                    if (!ReferenceEquals(obj.Thumbnail, null))
                    {
                        m_ProgressInfoCurrentChild.Status = InfoMessage.SavingThumbnail;
                        curObj.Thumbnail = obj.Thumbnail.Clone();
                        curObj.SaveThumbnail();
                    }
                    if (obj.Storyboard != null)
                    {
                        m_ProgressInfoCurrentChild.Status = InfoMessage.SavingStoryboard;
                        curObj.Storyboard = obj.Storyboard.Copy();
                        curObj.SaveStoryboard(CasStoryboardType.Shot);
                        if ((currentStatus & CasSynchParts.Storyboard) != CasSynchParts.Storyboard)
                        {
                            currentStatus |= CasSynchParts.Storyboard;
                            m_Project.Database.ObjectPropertiesSet(curObj.ObjectID.ToString(), CasStatics.SYNCH_STATUS, (int)currentStatus);
                        }
                    }
                    // The received metadata items were added to curObj: disposing them with obj
                    // would empty their values, and the next save would delete them.
                    obj.Metadata = null;
                    obj.Dispose();
                    obj = null;
                }

                #endregion

                #region Get File's Size to Synchronize

                // -1 marks a size as not known before this object's download.
                m_CurrentProxySize = -1;
                m_CurrentSourceSize = -1;
                bool shouldSynchProxy = false;
                bool shouldSynchSource = false;
                // When item 4109 is missing, the proxy is not downloaded. A requested proxy is
                // then marked as synchronized straight away, so it does not hold back the archive
                // step.
                long proxySizeToBeSync = curObj.Metadata.GetLong(4109);
                if (proxySizeToBeSync != long.MinValue)
                {
                    if ((flag & CasSynchParts.ProxyFile) == CasSynchParts.ProxyFile)
                    {
                        shouldSynchProxy = true;
                        m_CurrentProxySize = proxySizeToBeSync;

                    }
                }
                else if ((flag & CasSynchParts.ProxyFile) == CasSynchParts.ProxyFile)
                {
                    currentStatus |= CasSynchParts.ProxyFile;
                    m_Project.Database.ObjectPropertiesSet(curObj.ObjectID.ToString(),
                                                            CasStatics.SYNCH_STATUS,
                                                            (int)currentStatus);
                }

                if ((flag & CasSynchParts.SourceFile) == CasSynchParts.SourceFile)
                {
                    // The source is downloaded whenever it is requested, even when item 4107 is
                    // missing. In that case GetFile takes the size from the response length.
                    m_CurrentSourceSize = curObj.Metadata.GetLong(4107);
                    shouldSynchSource = true;
                }

                // The synchronization is not needed
                if (!shouldSynchProxy && !shouldSynchSource)
                {
                    // Nothing is to be downloaded, so the progress bar is filled at once.
                    m_ProgressInfoCurrentChild.Current = m_ProgressInfoCurrentChild.MaxValue;
                }

                #endregion

                #region Set Temp File Names

                // m_CurrentObject is the same object as curObj when called from the worker. A
                // format with no default extension yields an empty suffix.
                string ext = MtsMediaFileOperations.GetDefaultExtension(m_CurrentObject.AssetFormat);

                if (string.IsNullOrEmpty(ext))
                    ext = "";

                // Temp names have the form GUID_value-of-item-1009 plus extension, after a proxy
                // or source prefix. Every run for the same object therefore lands on the same
                // name, which the resume search below depends on.
                string fileName = m_CurrentObject.GUID + "_" +
                                   m_CurrentObject.Metadata.GetString(1009) + ext;

                // To temp proxy file
                string localPathSampleSolo = System.IO.Path.Combine(SynchronizerProperties.TempDirectory, CasStatics.SYNCH_PROXY_FILE_HEADER + fileName);
                // A temp folder in no share has no UNC path: its local path is kept.
                string remotePathSampleSolo = CASUNC.GetUNC(localPathSampleSolo) ?? localPathSampleSolo;

                // To temp source file
                string localPathSource = System.IO.Path.Combine(SynchronizerProperties.TempDirectory, CasStatics.SYNCH_SOURCE_FILE_HEADER + fileName);
                string remotePathSource = CASUNC.GetUNC(localPathSource) ?? localPathSource;

                #endregion



                // A cancellation during the metadata step stops here, before any file is
                // downloaded.
                if (m_goPause)
                    return;

                if (curObj.ParentObject == null)
                {
                    curObj.LoadParent();
                }
                #region Get Proxy

                if (shouldSynchProxy)
                {
                    m_ProgressInfoCurrentChild.Status = InfoMessage.SynchronizingProxy;

                    int startingPoint = 0;
                    // We check what we have 
                    long sizeToSync = curObj.Metadata.GetLong(4109);

                    System.IO.FileInfo proxyOrigInfo = new System.IO.FileInfo(remotePathSampleSolo);
                    // A temp file for this GUID that already exists is taken as a partial
                    // download: its length becomes the resume offset and its path is used. For
                    // example, a 20,000-byte proxy file of a 50,000-byte proxy resumes at byte
                    // 20,000.
                    System.IO.FileInfo[] fileList = proxyOrigInfo.Directory.GetFiles(CasStatics.SYNCH_PROXY_FILE_HEADER + curObj.GUID + "*");

                    if (fileList.Length != 0)
                    {
                        startingPoint = Convert.ToInt32(fileList[0].Length);
                        remotePathSampleSolo = fileList[0].FullName;
                    }

                    // Do the synchronization
                    if (sizeToSync != long.MinValue && sizeToSync > startingPoint)
                        this.GetFile(curObj.GUID, startingPoint, true, remotePathSampleSolo);

                    // The part is marked done when nothing stopped it, including the case where
                    // the file already had at least the expected size and no download was needed.
                    // Item 1072 is set to true only for the proxy.
                    if (!m_goPause && !m_ProgressInfoCurrentChild.IsCancelled)
                    {
                        currentStatus |= CasSynchParts.ProxyFile;
                        m_Project.Database.ObjectPropertiesSet(curObj.ObjectID.ToString(),
                                                                CasStatics.SYNCH_STATUS,
                                                                (int)currentStatus);
                        curObj.Metadata.EnsureAddItem(1072, true);
                    }

                }

                #endregion

                if (m_goPause)
                    return;

                #region Get Source File

                if (shouldSynchSource)
                {
                    m_ProgressInfoCurrentChild.Status = InfoMessage.SynchronizingSource;

                    int startingPoint = 0;
                    // We check what we have
                    long sizeToSync = curObj.Metadata.GetLong(4107);
                    System.IO.FileInfo sourceOrigInfo = new System.IO.FileInfo(remotePathSource);
                    // The source search pattern also includes the "_" after the GUID.
                    System.IO.FileInfo[] fileList = sourceOrigInfo.Directory.GetFiles(CasStatics.SYNCH_SOURCE_FILE_HEADER + curObj.GUID + "_*");
                    if (fileList.Length != 0)
                    {
                        startingPoint = Convert.ToInt32(fileList[0].Length);
                        remotePathSource = fileList[0].FullName;
                    }

                    if (sizeToSync != long.MinValue && sizeToSync > startingPoint)
                        // Do the synchronization
                        this.GetFile(curObj.GUID, startingPoint, false, remotePathSource);

                    if (!m_goPause && !m_ProgressInfoCurrentChild.IsCancelled)
                    {
                        currentStatus |= CasSynchParts.SourceFile;
                        m_Project.Database.ObjectPropertiesSet(curObj.ObjectID.ToString(),
                                                                CasStatics.SYNCH_STATUS,
                                                                (int)currentStatus);
                    }
                }

                #endregion

                #region Archive/Save Asset
                // In an archive project, Archive is called only when every requested file is
                // marked done. The bin's archive settings are cloned, so the flags set here do not
                // change the bin.
                if (m_Project.ProjectType == CasProjectType.ARCHIVE)
                {

                    if (curObj.Metadata == null)
                        curObj.Metadata = new CasMetadata(curObj);

                    SynchronizerProperties.SelectedBin.LoadAllOptions(true);

                    // Both files were requested and both are marked done: the source and proxy
                    // paths go into metadata and both are archived together.
                    if ((shouldSynchProxy & shouldSynchSource) && ((currentStatus & CasSynchParts.SourceFile) == CasSynchParts.SourceFile)
                                                               && ((currentStatus & CasSynchParts.ProxyFile) == CasSynchParts.ProxyFile))
                    {
                        MtsArchiveParams archiveParams = SynchronizerProperties.SelectedBin.ArchiveSettings;
                        archiveParams = (MtsArchiveParams)archiveParams.Clone();
                        archiveParams.DeleteSourceFile = true;
                        archiveParams.IsFromSynch = true;
                        curObj.Metadata.EnsureAddItem(1034, localPathSource);
                        curObj.Metadata.EnsureAddItem(1033, remotePathSource);
                        archiveParams.SaveFile = true;

                        curObj.Metadata.EnsureAddItem(1092, remotePathSampleSolo);
                        curObj.Metadata.EnsureAddItem(1093, localPathSampleSolo);
                        archiveParams.SaveProxy = true;

                        archiveParams.EnableMandatoryMetadata = false;
                        m_Project.ArchiveProject.Archive(curObj, curObj.ParentObject, archiveParams, false, false, null, null);
                    }
                    else if (shouldSynchSource && !shouldSynchProxy && ((currentStatus & CasSynchParts.SourceFile) == CasSynchParts.SourceFile))
                    {
                        MtsArchiveParams archiveParams = SynchronizerProperties.SelectedBin.ArchiveSettings;
                        archiveParams = (MtsArchiveParams)archiveParams.Clone();
                        archiveParams.DeleteSourceFile = true;
                        archiveParams.IsFromSynch = true;
                        curObj.Metadata.EnsureAddItem(1034, localPathSource);
                        curObj.Metadata.EnsureAddItem(1033, remotePathSource);
                        archiveParams.SaveFile = true;
                        archiveParams.EnableMandatoryMetadata = false;
                        m_Project.ArchiveProject.Archive(curObj, curObj.ParentObject, archiveParams, false, false, null, null);
                    }
                    else if (shouldSynchProxy && !shouldSynchSource && ((currentStatus & CasSynchParts.ProxyFile) == CasSynchParts.ProxyFile))
                    {
                        // With only a proxy, it is attached to the object through SetProxy and is
                        // not archived.
                        curObj.Metadata.EnsureAddItem(1092, remotePathSampleSolo);
                        curObj.Metadata.EnsureAddItem(1093, localPathSampleSolo);
                        m_Project.ArchiveProject.SetProxy(curObj, remotePathSampleSolo, false);
                    }
                }
                else
                {
                    // In other project types the temp paths are only recorded in the metadata.
                    if (curObj.Metadata == null)
                        curObj.Metadata = new CasMetadata(curObj);

                    if (shouldSynchSource)
                    {
                        curObj.Metadata.EnsureAddItem(1034, localPathSource);
                        curObj.Metadata.EnsureAddItem(1033, remotePathSource);
                    }

                    if (shouldSynchProxy)
                    {
                        curObj.Metadata.EnsureAddItem(1093, localPathSampleSolo);
                        curObj.Metadata.EnsureAddItem(1092, remotePathSampleSolo);
                    }
                }

                // Only an object that was not cancelled loses its Synchronizing status, becomes
                // Online and gets the server time in item 4106.
                if (!m_ProgressInfoCurrentChild.IsCancelled)
                {
                    curObj.StatusRemove(CasObjectStatus.Synchronizing);
                    m_Project.Database.ObjectUpdateStatus(curObj, (int)CasObjectStatus.Online);
                    DateTime date = m_Project.Database.GetServerDateTime();
                    curObj.Metadata.EnsureAddItem(4106, date);
                }

                // Metadata is saved only when it holds items, and the project item is refreshed
                // even for a cancelled object.
                if ((curObj.Metadata != null) && (curObj.Metadata.Items.Count > 0))
                {
                    curObj.Metadata.Save(false);
                }
                #endregion

                m_Project.UpdateItem(curObj);
            }
            catch (Exception ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("saveAsset: ", ex));
                }
            }
        }

        /// <summary>
        /// Streams one file from the download page into strFilePath, starting at startPoint, in
        /// 20,000-byte reads until the response ends or m_goPause is set. Each download uses a new
        /// session GUID and a hashed key built like the one in Login. Failures set a message and
        /// cancel the current progress; the finally block closes the streams and the response.
        /// </summary>
        private void GetFile(string strObjectGUID, int startPoint, bool isProxy, string strFilePath)
        {
            try
            {
                // Sent as the proxy query parameter: "1" asks for the proxy file and "0" for the
                // source file.
                string assetSize = "0";
                if (isProxy)
                {
                    assetSize = "1";
                }

                // Pinging first refreshes ServerDate, which goes into the hash; when the server
                // cannot be reached, the object is cancelled before any request is made.
                SynchronizerProperties.GUIDAssetDownload = System.Guid.NewGuid().ToString().Replace("-", "");
                try
                {
                    ServerDate = Service.Ping();
                }
                catch (Exception)
                {
                    m_ProgressInfoCurrentChild.Message = new ObmenoInfoMessageArg(CasLang.GetStatement("RemoteSynchronize", "ErrConnectServer"));
                    m_ProgressInfoCurrentChild.Cancel();
                    return;
                }
                string ToHash = SynchronizerProperties.UserName.ToUpper() + "|" + SynchronizerProperties.Password + "|" + SynchronizerProperties.GUIDAssetDownload + "|" + ServerDate;
                SynchronizerProperties.KeyAssetDownload = SynchronizerProperties.UserName + "|" + SynchronizerProperties.GUIDAssetDownload + "|" + Hash(ToHash);

                // Create the new web request.
                m_webRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(Service.Url.ToLower().Replace("service.asmx", "download.aspx") +
                        "?guid=" + SynchronizerProperties.Parameters.RemoteProjectGUID +
                        "&objectguid=" + strObjectGUID +
                        "&key=" + SynchronizerProperties.KeyAssetDownload +
                        "&ofset=" + startPoint.ToString() +
                        "&proxy=" + assetSize);
                // The download URL is the service URL in lower case with "service.asmx" replaced
                // by "download.aspx". The resume offset is passed both as the "ofset" query value
                // and as an HTTP Range header from startPoint to the end.
                m_webRequest.AddRange(startPoint);
                m_webRequest.Credentials = System.Net.CredentialCache.DefaultCredentials;

                m_webResponse = (System.Net.HttpWebResponse)m_webRequest.GetResponse();
                if (m_webResponse == null)
                {
                    m_ProgressInfoCurrentChild.Status = InfoMessage.Canceled;
                    m_ProgressInfoCurrentChild.Finish();
                    return;
                }

                //Check for any errors
                if (m_webResponse.ContentLength == 1)
                {
                    // A body of exactly one byte is read as an error code from the server rather
                    // than as file data.
                    m_strResponse = m_webResponse.GetResponseStream();

                    byte[] errorStream = new byte[1];
                    m_strResponse.Read(errorStream, 0, errorStream.Length);

                    // The byte's value is turned into a number through its decimal text; for
                    // example, the byte 3 gives "3" and then 3.
                    char errorNumber = (char)Convert.ToInt32(errorStream[0].ToString());
                    ObmenoInfoMessageArg message = null;

                    switch ((CasSynchErr)errorNumber)
                    {
                        case CasSynchErr.ObjectNotFound:
                            message = new ObmenoInfoMessageArg(CasLang.GetStatement("RemoteSynchronize", "ErrLoadAsset"));
                            break;
                        case CasSynchErr.Permission:
                            message = new ObmenoInfoMessageArg(CasLang.GetStatement("RemoteSynchronize", "ErrPermission"));
                            break;
                        case CasSynchErr.MASNotFound:
                            message = new ObmenoInfoMessageArg(CasLang.GetStatement("RemoteSynchronize", "ErrLoadFile"));
                            break;
                        case CasSynchErr.Authentication:
                            message = new ObmenoInfoMessageArg(CasLang.GetStatement("RemoteSynchronize", "ErrAuthentication"));
                            break;
                        case CasSynchErr.FileNotFound:
                            message = new ObmenoInfoMessageArg(CasLang.GetStatement("RemoteSynchronize", "ErrLoadFile"));
                            break;
                        case CasSynchErr.Other:
                            message = new ObmenoInfoMessageArg(CasLang.GetStatement("RemoteSynchronize", "ErrOther"));
                            break;
                    }

                    // A listed code cancels the object. A code that is not listed leaves message
                    // null and the download goes on.
                    if (message != null)
                    {
                        m_ProgressInfoCurrentChild.Message = message;
                        m_ProgressInfoCurrentChild.Cancel();
                        return;
                    }
                }

                //Get File Length
                long fileSize = m_webResponse.ContentLength;
                // A size missing from the metadata, which GetLong reports as long.MinValue, is
                // replaced by the response length so that the end-of-data check has a value to
                // compare with.
                if (!isProxy)
                {
                    if (m_CurrentSourceSize == long.MinValue)
                        m_CurrentSourceSize = fileSize;
                }
                else
                {
                    if (m_CurrentProxySize == long.MinValue)
                        m_CurrentProxySize = fileSize;
                }

                // Get the response stream.
                m_strResponse = m_webResponse.GetResponseStream();

                // Open a file for writing
                try
                {
                    // Offset 0 truncates or creates the file; a resume appends, so the new bytes
                    // follow the ones already on disk.
                    if (startPoint == 0)
                        m_strLocal = new System.IO.FileStream(strFilePath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
                    else
                        m_strLocal = new System.IO.FileStream(strFilePath, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.None);
                }
                catch (Exception)
                {
                }

                // Get the data.
                byte[] buffer = new byte[20000];

                // Loop so long as there is stuff to download and no stop request.
                m_sizeCompletedChild = 0;

                // Progress and the final length check count the resumed bytes as already done.
                if (startPoint != 0)
                    m_sizeCompletedChild = startPoint;

                // Each pass reads a chunk, writes it and updates the progress. A read or write
                // error reports the exception, cancels the object and leaves the loop.
                while (!m_goPause)
                {
                    int bytesSize = 0;
                    try
                    {
                        // Read the bytes.
                        bytesSize = m_strResponse.Read(buffer, 0, buffer.Length);

                        // Write data to the temp file.
                        m_strLocal.Write(buffer, 0, bytesSize);

                        // A read of 0 bytes is passed on too, but OnChildChunkRetrieved ignores
                        // it.
                        OnChildChunkRetrieved(bytesSize, isProxy);
                    }
                    catch (Exception ex)
                    {
                        if (ServiceLocator.GetService<IApplicationInformer>() != null)
                        {
                            ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("Download: ", ex));
                        }
                        m_ProgressInfoCurrentChild.Message = new ObmenoInfoMessageArg(CasLang.GetStatement("RemoteSynchronize", "ErrOther"));
                        m_ProgressInfoCurrentChild.Cancel();
                        break;
                    }

                    // When no data is available, stop asking!
                    if (bytesSize < 1)
                    {
                        // At the end of the stream, the total must equal the expected proxy or
                        // source size. For example, a resume at 20,000 plus 30,000 bytes read
                        // gives 50,000, which matches a 50,000-byte proxy; any other total cancels
                        // with ErrOther.
                        if ((m_sizeCompletedChild != m_CurrentSourceSize) && (m_sizeCompletedChild != m_CurrentProxySize))
                        {
                            m_ProgressInfoCurrentChild.Message = new ObmenoInfoMessageArg(CasLang.GetStatement("RemoteSynchronize", "ErrOther"));
                            m_ProgressInfoCurrentChild.Cancel();
                        }
                        break;
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("Download: ", ex));
                }
                m_ProgressInfoCurrentChild.Message = new ObmenoInfoMessageArg(CasLang.GetStatement("RemoteSynchronize", "ErrOther"));
                m_ProgressInfoCurrentChild.Cancel();
                return;
            }
            finally
            {
                // Close the response and local file streams streams.
                if (m_strResponse != null)
                {
                    // The streams are closed even on early returns and errors; these fields are
                    // only reassigned by the next GetFile call.
                    m_strResponse.Close();
                }
                if (m_strLocal != null)
                {
                    m_strLocal.Close();
                }
                if (m_webResponse != null)
                {
                    m_webResponse.Close();
                }
            }
        }

        /// <summary>
        /// Reads the finished-parts flags stored under SYNCH_STATUS. A missing property gives 0 (no
        /// parts). Enum.Parse accepts both the stored integer text and flag names, ignoring case.
        /// </summary>
        private CasSynchParts GetObjectStatus(CasObject curObj)
        {
            object tempSynchStatus = m_Project.Database.ObjectPropertiesGet(curObj.ObjectID.ToString(), CasStatics.SYNCH_STATUS);
            CasSynchParts result;

            if (tempSynchStatus == null)
                result = 0;
            else
                result = (CasSynchParts)Enum.Parse(typeof(CasSynchParts), tempSynchStatus.ToString(), true);

            return result;
        }

        /// <summary>
        /// Returns the MD5 of the ASCII bytes of the input as lowercase hex without separators: 16
        /// bytes, so 32 characters.
        /// </summary>
        private string Hash(string ToHash)
        {
            System.Text.Encoder ToByte = System.Text.Encoding.ASCII.GetEncoder();
            // One byte per character, because the ASCII encoder writes one byte for each char.
            byte[] toHashArray = new byte[ToHash.Length];
            ToByte.GetBytes(ToHash.ToCharArray(), 0, ToHash.Length, toHashArray, 0, true);
            System.Security.Cryptography.MD5 MD5CSPContainer = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] Base64HashResult = MD5CSPContainer.ComputeHash(toHashArray);
            // BitConverter writes the bytes as "AB-CD-…"; removing the dashes and lowering the
            // case gives "abcd…".
            string strHex = BitConverter.ToString(Base64HashResult).Replace("-", "").ToLower();
            return strHex;
        }

        /// <summary>
        /// Stops the worker thread if one was ever started. No other resources are released here.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (m_SynchThread != null)
                m_SynchThread.Abort();
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
