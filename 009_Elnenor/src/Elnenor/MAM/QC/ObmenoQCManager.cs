/*
 * Runs quality-control checks for project files by handing them to QC libraries that registered
 * extensions create. A caller registers extensions and then calls AddTask. AddTask finds the open
 * project, reads its JSON settings, reuses or builds a library for that project, and passes it the
 * file path, keeping the returned task in a list. When a library raises TaskCompleted, the manager
 * removes the matching task, writes the report onto the asset's metadata and raises its own
 * TaskCompleted. One lock object guards the library cache and the task list, and most failures are
 * reported through IApplicationInformer and become null or false results instead of exceptions.
 */
using System;
using System.Collections.Generic;
using Elnenor.Library;
using Elnenor.MAM.Services;
using Elnenor.MAM.Plugins;
using Elnenor.MAM.Enums;
using System.Threading;
using System.Linq;
using Newtonsoft.Json;

namespace Elnenor.MAM.QC
{
    public class ObmenoQCManager : IQCManager
    {
        /// <summary>
        /// Property key under which the raw report data is stored on the asset, and only when the
        /// project's SaveReportData setting is on.
        /// </summary>
        public const string QCRawResultKey = "QCRawReportData";

        #region [ Private Fields ]
        /// <summary>
        /// No lock and no duplicate check guard this list; if two extensions share a Name,
        /// prepareLibraryForProject picks the first one registered.
        /// </summary>
        private List<IQCLibraryExtension> m_RegisteredExtensions;
        private IPluginHost               m_PluginHost;
        /// <summary>
        /// Cache of one library per project, keyed by project GUID; a library is added only after
        /// it is created and subscribed, and removed again if Initialize or Start throws.
        /// </summary>
        private Dictionary<string, IQCLibrary>     m_QCLibraries;
        /// <summary>
        /// Tasks the libraries have accepted but not yet reported as complete; completion handling
        /// removes them, and CancelTask leaves them in place.
        /// </summary>
        private List<QCTask>              m_Tasks;
        /// <summary>
        /// Guards m_QCLibraries and m_Tasks; Monitor locks are reentrant, so a thread that already
        /// holds it can call GetSettings or getProject again without blocking.
        /// </summary>
        private readonly object           m_SyncObj;
        #endregion

        #region [ Public Properties ]
        public IList<IQCLibraryExtension> RegisteredExtensions { get; private set; }
        #endregion

        #region [ Protected Properties ]
        protected  object SyncRoot
        {
            get
            {
                return m_SyncObj;
            }
        }
        #endregion

        #region [ Constructor ]
        public ObmenoQCManager(IPluginHost host)
        {
            m_PluginHost = host;
            m_RegisteredExtensions = new List<IQCLibraryExtension>();
            // The read-only wrapper is a view over m_RegisteredExtensions, so later
            // RegisterExtension calls show up through this property.
            RegisteredExtensions = m_RegisteredExtensions.AsReadOnly();
            m_SyncObj = new object();
            m_QCLibraries = new Dictionary<string, IQCLibrary>();
            m_Tasks = new List<QCTask>();
        }
        #endregion

        #region [ Public Methods ]

        public void RegisterExtension(IQCLibraryExtension ext)
        {
            m_RegisteredExtensions.Add(ext);
        }

        /// <summary>
        /// This never returns null. A missing or DBNull property, JSON that deserializes to null,
        /// or any exception all yield a default ObmenoQCSettings instance.
        /// </summary>
        public ObmenoQCSettings GetSettings(object project)
        {
            try
            {
                var proj = (MLProject)project;
                // Settings are stored as a JSON string under the same property key that
                // SaveSettings writes.
                var projSetting = proj.Database.ObjectPropertiesGet(proj.GUID, "QCProjectSettings");

                if (projSetting != null && projSetting != DBNull.Value)
                {
                    // A stored value that is not a string makes this cast throw, which the catch
                    // below turns into default settings.
                    var settings = JsonConvert.DeserializeObject<ObmenoQCSettings>((string)projSetting);
                    if (settings != null)
                        return settings;
                }
            }
            catch (Exception ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage("ObmenoQCManager", new ObmenoExceptionArg("An exception occured in GetSettings.", ex));
            }

            return new ObmenoQCSettings();
        }

        public void SaveSettings(ObmenoQCSettings sett, object project)
        {
            // The cast runs outside the try, so a project that is not an MLProject throws to the
            // caller instead of being reported.
            var proj = (MLProject)project;

            try
            {
                // Holding the manager lock keeps this write from running at the same time as
                // AddTask or completion handling.
                Monitor.Enter(m_SyncObj);

                proj.Database.ObjectPropertiesSet(proj.GUID, "QCProjectSettings", JsonConvert.SerializeObject(sett));
            }
            catch (Exception ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage("ObmenoQCManager", new ObmenoExceptionArg("CreateProject ImportSupportedFileExt: ", ex));
            }
            finally
            {
                Monitor.Exit(m_SyncObj);
            }
        }

        public bool Start()
        {
            lock (m_SyncObj)
            {
                // Each library is initialized and started in turn, and a failure in one is
                // reported without stopping the rest.
                foreach (var qcLib in m_QCLibraries.Values)
                {
                    try
                    {
                        qcLib.Initialize();
                        qcLib.Start();
                    }
                    catch (Exception ex)
                    {
                        if (ServiceLocator.GetService<IApplicationInformer>() != null)
                            ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage("ObmenoQCManager", new ObmenoExceptionArg("Start failed.", ex));
                    }
                }
            }

            return false;
        }

        public void Stop()
        {
            lock (m_SyncObj)
            {
                foreach (var qcLib in m_QCLibraries.Values)
                {
                    try
                    {
                        qcLib.Stop();
                    }
                    catch (Exception ex)
                    {
                        if (ServiceLocator.GetService<IApplicationInformer>() != null)
                            ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage("ObmenoQCManager", new ObmenoExceptionArg("Stop failed.", ex));
                    }
                }
            }
        }

        public virtual IQCTask AddTask(QCTaskParams qcParams)
        {
            lock (m_SyncObj)
            {
                // The whole method runs under the lock, so the cache lookup and insert in
                // prepareLibraryForProject cannot race with another AddTask. Example: a project
                // with EnableQC true and SelectedQCLibraryName "X", with an extension named "X"
                // registered: the first call creates, starts and caches a library under the
                // project GUID, and later calls for that project reuse it.
                var proj = getProject(qcParams.ProjectGUID);

                if (proj == null)
                {
                    if (ServiceLocator.GetService<IApplicationInformer>() != null)
                        ServiceLocator.GetService<IApplicationInformer>().WriteLog($"<QCManager> AddTask failed. Project could not be found.");

                    return null;
                }

                var projSettings = GetSettings(proj);

                // With QC turned off for the project, null is returned without writing to the log.
                if (projSettings.EnableQC == false)
                    return null;

                var qcLib = getLibraryForProject(proj);
                if (qcLib == null)
                    qcLib = prepareLibraryForProject(proj);

                if (qcLib == null)
                {
                    if (ServiceLocator.GetService<IApplicationInformer>() != null)
                        ServiceLocator.GetService<IApplicationInformer>().WriteLog($"<QCManager> AddTask failed. QC library could not be created for the project '{proj.ObjectName}'");

                    return null;
                }

                // The task is stored only after the library accepts the file and returns an ID, so
                // every entry in m_Tasks has the ID that CancelTask and completion handling look
                // up.
                var qcTsk = new QCTask
                {
                    TaskParams = qcParams
                };

                try
                {
                    qcTsk.TaskID = qcLib.AddTask(qcParams.FilePath);
                }
                catch(Exception ex)
                {
                    if (ServiceLocator.GetService<IApplicationInformer>() != null)
                        ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage("ObmenoQCManager", new ObmenoExceptionArg("AddTask failed.", ex));
                    return null;
                }

                qcTsk.OwnerLibrary = qcLib;
                m_Tasks.Add(qcTsk);
                return qcTsk;
            }
        }

        public bool CancelTask(string taskId)
        {
            lock(m_SyncObj)
            {
                // Tasks are matched by ID alone, so if two libraries return the same ID, the one
                // added first is found.
                var qcTask = m_Tasks.FirstOrDefault(x => x.TaskID == taskId);

                if (qcTask == null)
                    return false;

                try
                {
                    // The library's answer is passed straight back; the task stays in m_Tasks
                    // until its library reports completion.
                    return qcTask.OwnerLibrary.CancelTask(qcTask.TaskID);
                }
                catch(Exception ex)
                {
                    if (ServiceLocator.GetService<IApplicationInformer>() != null)
                        ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage("ObmenoQCManager", new ObmenoExceptionArg("CancelTask failed.", ex));
                }
            }

            return false;
        }
        #endregion

        #region [ Protected Methods ]

        protected  IQCTask GetTask(string taskId)
        {
            lock (this.m_SyncObj)
            {
                return this.m_Tasks.FirstOrDefault(x => x.TaskID == taskId);
            }
        }

        protected virtual MLProject getProject(string projectGUID)
        {
            // Returns null for a project that is not open, which callers treat as a failure to be
            // logged.
            var lib = ServiceLocator.GetService<IMLManagerBasic>();

            if (lib.IsProjectOpen(projectGUID) == false)
                return null;

            return lib.GetOpenProject(projectGUID);
        }
        #endregion

        #region [ Private Methods ]

        private IQCLibrary getLibraryForProject(MLProject proj)
        {
            if (m_QCLibraries.ContainsKey(proj.GUID))
                return m_QCLibraries[proj.GUID];

            // A cache miss builds, starts and caches a new library, so this returns null only when
            // that fails.
            return prepareLibraryForProject(proj);
        }

        private IQCLibrary prepareLibraryForProject(MLProject proj)
        {
            var _settings = GetSettings(proj);

            if (string.IsNullOrWhiteSpace(_settings.SelectedQCLibraryName))
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().WriteLog($"<QCManager> prepareLibraryForProject failed. QC library settings is empty for project '{proj.ObjectName}'");

                return null;
            }

            // Extensions are matched by exact Name against the value saved in the project
            // settings.
            var selectedExt = m_RegisteredExtensions.FirstOrDefault(x => x.Name == _settings.SelectedQCLibraryName);

            if (selectedExt == null)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().WriteLog($"<QCManager> prepareLibraryForProject failed. QC library plugin could not be found for project '{proj.ObjectName}'");

                return null;
            }

            IQCLibrary lib = null;
            try
            {
                lib = selectedExt.CreateLibrary(proj);
            }
            catch (Exception ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage("ObmenoQCManager", new ObmenoExceptionArg("prepareLibraryForProject failed.", ex));
            }

            if (lib == null)
                return null;

            // Subscribing before Initialize and Start means a completion raised while the library
            // starts still reaches the manager.
            lib.TaskCompleted += OnLibraryTaskCompleted;
            m_QCLibraries.Add(proj.GUID, lib);

            // As in the loop in Start, exceptions from Initialize or Start are reported here, and
            // the library is then dropped from the cache.
            try
            {
                lib.Initialize();
                lib.Start();
            }
            catch (Exception ex)
            {
                lib.TaskCompleted -= OnLibraryTaskCompleted;
                m_QCLibraries.Remove(proj.GUID);

                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage("ObmenoQCManager", new ObmenoExceptionArg("prepareLibraryForProject failed.", ex));

                return null;
            }

            return lib;
        }

        /// <summary>
        /// This handler is called on whatever thread the library raises its event from; it takes
        /// the lock only for the bookkeeping.
        /// </summary>
        protected virtual void OnLibraryTaskCompleted(IQCLibrary qcLibrary, string taskId)
        {
            QCTask qcTask = null;
            lock (m_SyncObj)
            {
                qcTask = proccessTaskCompletedEvent(qcLibrary, taskId);
            }

            // The manager's event is raised after the lock is released, so its handlers run
            // without holding m_SyncObj, and other threads calling AddTask or CancelTask are not
            // blocked while they run.
            if (qcTask != null)
                OnTaskCompleted(qcTask);
        }

        protected virtual void OnTaskCompleted(IQCTask qcTask)
        {
            // Copying the delegate first keeps a handler that unsubscribes on another thread from
            // causing a null call.
            var evt = TaskCompleted;
            if (evt != null)
                evt(this, qcTask);
        }

        /// <summary>
        /// Always called with m_SyncObj held (from OnLibraryTaskCompleted); a non-null return tells
        /// the caller to raise TaskCompleted.
        /// </summary>
        private QCTask proccessTaskCompletedEvent(IQCLibrary qcLibrary, string taskId)
        {
            var qcTask = m_Tasks.FirstOrDefault(x => x.TaskID == taskId);
            if (qcTask == null)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().WriteLog($"<QCManager> QCLibrary_TaskCompleted operations is aborted, because the the task with Id '{taskId}' could not be found.");

                return null;
            }

            // The task is removed before any further step, so a missing project or a failure
            // writing the report still does not leave it in the list.
            m_Tasks.Remove(qcTask);

            var proj = getProject(qcTask.TaskParams.ProjectGUID);
            if (proj == null)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().WriteLog($"<QCManager> QCLibrary_TaskCompleted operations is aborted, because the the project with Id '{qcTask.TaskParams.ProjectGUID}' could not be found.");

                // The task is still returned so subscribers are told it finished, even though
                // nothing could be written to the asset.
                return qcTask;
            }

            try
            {
                var settings = GetSettings(proj);

                var report = qcLibrary.GetReport(taskId);

                var asset = proj.Database.ObjectGet(qcTask.TaskParams.AssetID);

                // A new metadata object built from the asset replaces what the asset held, then
                // the pass/fail text and the error and warning counts are written under three
                // numeric field IDs and saved.
                asset.Metadata = new CasMetadata(asset);
                asset.Metadata.EnsureAddItem(2801, report.IsPassed ? "Passed" : "Failed");
                asset.Metadata.EnsureAddItem(2802, report.ErrorCount);
                asset.Metadata.EnsureAddItem(2803, report.WarningCount);
                asset.Metadata.Save(false);

                // Raw report data is stored only when the project asks for it; any exception here
                // is reported, and the task is still returned.
                if (settings.SaveReportData)
                    proj.Database.ObjectPropertiesSet(asset.GUID, QCRawResultKey, report.RawData);
            }
            catch(Exception ex)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage("ObmenoQCManager", new ObmenoExceptionArg("QCLibrary_TaskCompleted failed.", ex));
            }

            return qcTask;
        }
        #endregion
        
        #region [ QCTask ]
        /// <summary>
        /// Manager-side record of one submitted file; OwnerLibrary links the task to the library
        /// that issued its TaskID, which CancelTask calls.
        /// </summary>
        class QCTask : IQCTask
        {
            public string TaskID
            {
                get;
                set;
            }

            public MtsOperationStatus TaskStatus
            {
                get;
                set;
            }
            
            public MtsOperationResult TaskResult
            {
                get;
                set;
            }
            
            public QCTaskParams TaskParams
            {
                get;
                set;
            }
            
            public QCReport Report
            {
                get;
                set;
            }

            public IQCLibrary OwnerLibrary
            {
                get;
                set;
            }
        }
        #endregion

        #region [ Public Events ]
        /// <summary>
        /// Raised once for each task the manager finds when a library reports completion, with the
        /// manager as sender.
        /// </summary>
        public event QCTaskHandler TaskCompleted;
        #endregion
    }
}
