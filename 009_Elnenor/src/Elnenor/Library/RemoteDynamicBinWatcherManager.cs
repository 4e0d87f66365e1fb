/*
 * Keeps one project's dynamic bins in step with a remote service, holding a local watcher for each
 * registered bin. Construction reads the project's JSON settings, builds the service communicator
 * and subscribes to object-creation events. For archive projects it also starts a background
 * thread that keeps calling ConnectToMAS. Most project-level calls post the project GUID and
 * details to the service and throw after logging when it reports failure. Bin-level calls register
 * or unregister a bin with the service first, and only then create or dispose its watcher in
 * AllWatchers; their failures are logged rather than thrown. Dispose stops the thread's loop,
 * unsubscribes and disposes every watcher.
 */
using System;
using System.Collections;
using System.Linq;
using System.DirectoryServices;
using System.Threading;
using Elnenor.MAM.Events;
using Elnenor.MAM.Services;
using Elnenor.Library.Enums;
using Elnenor.Utility;
using Elnenor.Library;
using Newtonsoft.Json;
using DynamicBinService.Common;
using System.IO;

namespace Elnenor.Library
{
    public class RemoteDynamicBinWatcherManager : IDynamicBinWatcherManager, IDisposable
    {
        /// <summary>
        /// Project that supplies the GUID sent in every request, the database read for settings and
        /// bin properties, and the type that decides whether the worker thread runs.
        /// </summary>
        private MLProject _project;
        private MtsProjectDynamicBinSettings _settings;
        /// <summary>
        /// Watchers keyed by bin ObjectID. Each single call on the synchronized wrapper is locked
        /// on its own; Dispose locks SyncRoot to take a snapshot and clear the table in one step.
        /// </summary>
        private Hashtable _allWatchers;
        /// <summary>
        /// Returns the live table itself, so callers see and can change the same entries this class
        /// uses.
        /// </summary>
        public Hashtable AllWatchers { get { return _allWatchers; } }
        /// <summary>
        /// Created once by loadSettings and used for every service call.
        /// </summary>
        internal DynamicBinServiceCommunicator ServiceCommunicator { get; private set; }

        public RemoteDynamicBinWatcherManager(MLProject project)
        {
            _project = project;
            _allWatchers = Hashtable.Synchronized(new Hashtable());
            // Settings and the communicator are built before subscribing, so an ObjectCreatedEvent
            // that leads to Add already finds ServiceCommunicator set.
            loadSettings();
            ServiceLocator.GetService<IEventHub>().Subscribe<ObjectCreatedEvent>(OnObjectCreated);

            // Only archive projects get the reconnect thread; for other project types m_thWorker
            // stays null.
            if (_project.ProjectType == CasProjectType.ARCHIVE)
            {
                m_thWorker = new Thread(dynamicBinWorker);
                // Marked as a background thread so it does not keep the process alive on exit.
                m_thWorker.SetApartmentState(ApartmentState.STA);
                m_thWorker.IsBackground = true;
                m_thWorker.Name = "DynaminBin_WorkerThread";
                m_thWorker.Start();
            }
        }

        #region IDisposable implementation
        /// <summary>
        /// Checked by the worker loop on each pass; once it is set, the loop ends after at most one
        /// more pass of sleeps and reconnecting.
        /// </summary>
        bool m_IsDisposed = false;
        private Thread m_thWorker;

        public void Dispose()
        {
            // Set first so the worker stops reconnecting while the watchers are torn down.
            m_IsDisposed = true;
            ServiceLocator.GetService<IEventHub>().Unsubscribe<ObjectCreatedEvent>(OnObjectCreated);
            IDynamicBinWatcher[] watchers;
            // The watchers are copied and the table cleared under the lock, then disposed outside
            // it, so watcher shutdown code never runs while the table is locked.
            lock (_allWatchers.SyncRoot)
            {
                watchers = _allWatchers.Values.OfType<IDynamicBinWatcher>().ToArray();
                _allWatchers.Clear();
            }
            foreach (IDynamicBinWatcher watcher in watchers)
            {
                watcher.Dispose();
            }
        }
        #endregion

        /// <summary>
        /// Reads the ProjectDynamicBinSettings property as JSON. A missing value, a non-string
        /// value or bad JSON all leave the default settings in place, since both the cast and the
        /// deserialization sit inside an empty catch.
        /// </summary>
        private void loadSettings()
        {
            // Loading settings
            object obj = _project.Database.ObjectPropertiesGet(_project.GUID, "ProjectDynamicBinSettings");
            if (obj != null && obj != DBNull.Value)
            {
                try
                {
                    _settings = JsonConvert.DeserializeObject<MtsProjectDynamicBinSettings>(((string)obj));
                }
                catch {}
            }
            if (_settings == null)
            {
                _settings = new MtsProjectDynamicBinSettings();
            }
            // Add "/" to the end
            if (_settings.DynamicBinServiceAddress != null && !_settings.DynamicBinServiceAddress.EndsWith("/"))
            {
                _settings.DynamicBinServiceAddress += "/";
            }
            // Example: an address "svc" becomes "svc/" and the communicator URI becomes
            // "svc/api/". A null address stays null, and the URI is then just "api/".
            string address = _settings.DynamicBinServiceAddress + "api/";
            ServiceCommunicator = new DynamicBinServiceCommunicator
            {
                ServiceUri = address,
                UserName = _settings.DynamicBinServiceUser,
                Password = _settings.DynamicBinServicePassword,
            };
        }

        /// <summary>
        /// Loops until disposed. Each pass sleeps one second and, once the project has an
        /// ArchiveProject, sleeps two more seconds and calls ConnectToMAS(true). Any exception ends
        /// the thread for good, after it is passed to IApplicationInformer if one is registered.
        /// </summary>
        private void dynamicBinWorker()
        {
            try
            {
                while (!m_IsDisposed)
                {
                    if (m_IsDisposed)
                    {
                        return;
                    }
                    Thread.Sleep(1000);

                    if (_project != null && _project.ArchiveProject != null)
                    {
                        Thread.Sleep(2000);
                        if (_project != null)
                        {
                            _project.ConnectToMAS(true);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ObmenoExceptionArg arg = new ObmenoExceptionArg(exc);
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, arg);
                }
            }
        }

        /// <summary>
        /// Adds the project to dynamic bin task
        /// </summary>
        public void AddProject(CasUser projectUser)
        {
            // Sends the project identity, the chosen user and the database settings. The full
            // connection string and the database type name are always sent; only for SQL databases
            // are the server, database, app name, authentication mode and login fields also split
            // out.
            MAMProjectItem request = new MAMProjectItem
            {
                ProjectGUID = _project.GUID,
                ProjectName = _project.ObjectName,
                ProjectType = (int)_project.ProjectType,
                ProjectUserId = projectUser.UserID,
                ProjectUserName = projectUser.Username,
            };
            request.DbSettings = new DbConnectionSettings();
            request.DbSettings.FullConnectionString = _project.ConnectionString;
            CasDatabaseType dbType = _project.GetDbType();
            request.DbSettings.DbType = dbType.ToString();
            if (dbType == CasDatabaseType.SQL)
            {
                // SqlConnectionStringBuilder parses the stored string. IntegratedSecurity true
                // maps to WindowsAuthentication, and UserID and Password carry whatever the string
                // holds.
                System.Data.SqlClient.SqlConnectionStringBuilder csb = new System.Data.SqlClient.SqlConnectionStringBuilder(_project.ConnectionString);
                request.DbSettings.Server = csb.DataSource;
                request.DbSettings.Database = csb.InitialCatalog;
                request.DbSettings.AppName = csb.ApplicationName;
                request.DbSettings.WindowsAuthentication = csb.IntegratedSecurity;
                request.DbSettings.UserID = csb.UserID;
                request.DbSettings.Password = csb.Password;
            }

            APIResponseMessage response = ServiceCommunicator.Post<APIResponseMessage>("AddProject", request);

            // A failure is logged with the project name and then raised as a plain Exception
            // carrying the service message, so callers must catch it.
            if (!response.IsSuccess)
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog("Failed to add project to service. Project:" + _project.ObjectName + ", Message:" + response.Message);
                throw new Exception(response.Message);
            }
        }

        /// <summary>
        /// Is removes the project from dynamic bin task
        /// </summary>
        public void RemoveProject()
        {
            // The service identifies the project by its GUID alone here.
            MAMProjectItem request = new MAMProjectItem
            {
                ProjectGUID = _project.GUID,
            };

            APIResponseMessage response = ServiceCommunicator.Post<APIResponseMessage>("RemoveProject", request);

            if (!response.IsSuccess)
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog("Failed to remove project from service. Project:" + _project.ObjectName + ", Message:" + response.Message);
                throw new Exception(response.Message);
            }
        }

        /// <summary>
        /// Changes dynamic bin task user
        /// </summary>
        /// <param name="projectUser">new user</param>
        public void ChangeProjectUser(CasUser projectUser)
        {
            // Uses the same identity fields as AddProject but no database settings; only the user
            // changes on the service side.
            MAMProjectItem request = new MAMProjectItem
            {
                ProjectGUID = _project.GUID,
                ProjectName = _project.ObjectName,
                ProjectType = (int)_project.ProjectType,
                ProjectUserId = projectUser.UserID,
                ProjectUserName = projectUser.Username,
            };
            
            APIResponseMessage response = ServiceCommunicator.Post<APIResponseMessage>("ChangeProjectUser", request);

            if (!response.IsSuccess)
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog("Failed to change project user. Project:" + _project.ObjectName + ", Message:" + response.Message);
                throw new Exception(response.Message);
            }
        }

        /// <summary>
        /// Reloads service data for given project
        /// </summary>
        public void ReloadProject()
        {
            MAMProjectItem request = new MAMProjectItem
            {
                ProjectGUID = _project.GUID,
            };
            // ReloadProject and ReloadProjectSettings send the same GUID-only request and differ
            // only in the endpoint name.
            APIResponseMessage response = ServiceCommunicator.Post<APIResponseMessage>("ReloadProject", request);

            if (!response.IsSuccess)
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog("Failed to reload project. Project:" + _project.ObjectName + ", Message:" + response.Message);
                throw new Exception(response.Message);
            }
        }

        /// <summary>
        /// Reloads the project settings only
        /// </summary>
        public void ReloadProjectSettings()
        {
            MAMProjectItem request = new MAMProjectItem
            {
                ProjectGUID = _project.GUID,
            };
            APIResponseMessage response = ServiceCommunicator.Post<APIResponseMessage>("ReloadProjectSettings", request);
            if (!response.IsSuccess)
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog("Failed to refresh project settings. Project:" + _project.ObjectName + ", Message:" + response.Message);
                throw new Exception(response.Message);
            }
        }

        /// <summary>
        /// Checks if project is registered or not
        /// </summary>
        /// <returns></returns>
        public bool IsProjectRegistered()
        {
            // Call method
            MAMProjectItem request = new MAMProjectItem
            {
                ProjectGUID = _project.GUID,
            };
            // Unlike the other project calls, a failed response is logged and treated as not
            // registered instead of throwing.
            APIResponseMessage<bool> response = ServiceCommunicator.Post<APIResponseMessage<bool>>("IsProjectRegistered", request);

            // Return result
            if (!response.IsSuccess)
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog("Failed get project registration status from service. Project:" + _project.ObjectName + ", Message:" + response.Message);
                return false;
            }
            return response.Data;
        }

        /// <summary>
        /// Adds a Bin to Watch list
        /// </summary>
        /// <param name="bin">bin</param>
        /// <param name="path">path</param>
        /// <param name="checkPath">flag to indicate if path should be checked for existance</param>
        public void Add(CasObject bin, string path, bool checkPath)
        {
            // A bin that already has a watcher only gets its path updated locally, with no service
            // call, and checkPath is not used.
            IDynamicBinWatcher binWatcher = AllWatchers[bin.ObjectID] as IDynamicBinWatcher;
            if (binWatcher == null)
            {
                // Initialize new bin service request
                AddBinRequest request = new AddBinRequest
                {
                    ProjectGUID = _project.GUID,
                    BinId = bin.ObjectID,
                    DirectoryPath = path,
                    CheckPath = checkPath,
                };

                // Call the service method
                try
                {
                    // The service is told first, and the watcher is created and stored only on
                    // success, so AllWatchers holds only bins the service accepted.
                    APIResponseMessage response = ServiceCommunicator.Post<APIResponseMessage>("ManagerAddBin", request);

                    // add watcher if called is success
                    if (response.IsSuccess)
                    {
                        binWatcher = ServiceLocator.GetService<IDynamicBinWatcherFactory>().CreateWatcher(bin, path, this);
                        (AllWatchers).Add(bin.ObjectID, binWatcher);
                    }
                    else
                    {
                        ServiceLocator.GetService<IApplicationInformer>().WriteLog(string.Format("Failed to add bin to service. Bin:{0}/{1}, Message:{2}", bin.ObjectID, bin.ObjectName, response.Message));
                    }
                }
                catch(Exception exc)
                {
                    // Exceptions from the service call, the factory or the table insert all end
                    // here and are logged, not rethrown.
                    ServiceLocator.GetService<IApplicationInformer>().WriteLog(string.Format("Failed to add bin to service. Bin:{0}/{1}, Message:{2}", bin.ObjectID, bin.ObjectName, exc.Message));
                }
            }
            else
            {
                binWatcher.SetPath(path);
            }
        }

        /// <summary>
        /// Removes a bin 
        /// </summary>
        /// <param name="bin">bin to remove</param>
        public void Remove(CasObject bin)
        {
            // Initialize new bin service request
            RemoveBinRequest request = new RemoveBinRequest
            {
                ProjectGUID = _project.GUID,
                BinId = bin.ObjectID,
            };

            // Call the service method
            try
            {
                // The service call is made even when no local watcher exists. A local watcher is
                // dropped only when the service confirms removal; on failure it stays in place.
                APIResponseMessage response = ServiceCommunicator.Post<APIResponseMessage>("ManagerRemoveBin", request);

                // remove watcher if call is success
                if (response.IsSuccess)
                {
                    IDynamicBinWatcher binWatcher = AllWatchers[bin.ObjectID] as IDynamicBinWatcher;
                    if (binWatcher != null)
                    {
                        // The entry leaves the table before Dispose, so later lookups never return
                        // a watcher that is being shut down.
                        AllWatchers.Remove(bin.ObjectID);
                        binWatcher.Dispose();
                    }
                }
                else
                {
                    ServiceLocator.GetService<IApplicationInformer>().WriteLog(string.Format("Failed to remove bin to service. Bin:{0}/{1}, Message:{2}", bin.ObjectID, bin.ObjectName, response.Message));
                }
            }
            catch (Exception exc)
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog(string.Format("Failed to add bin to service. Bin:{0}/{1}, Message:{2}", bin.ObjectID, bin.ObjectName, exc.Message));
            }
        }

        /// <summary>
        /// Starts scanning files of Bin
        /// </summary>
        /// <param name="bin">bin</param>
        public void Scan(CasObject bin)
        {
            // Scanning needs a watcher created by Add; without one the request is logged and
            // ignored.
            IDynamicBinWatcher binWatcher = AllWatchers[bin.ObjectID] as IDynamicBinWatcher;
            if (binWatcher == null)
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog(string.Format("Failed to start scanning bin. There is no watcher for it. Bin:{0}/{1}", bin.ObjectID, bin.ObjectName));
                return;
            }
            binWatcher.Scan();
        }

        /// <summary>
        /// Starts watching files
        /// </summary>
        /// <param name="obj">File or Bin</param>
        public void StartWatching(CasObject obj)
        {
            // Get the watcher
            object watcher = AllWatchers[obj.ObjectID];
            // A bin needs a watcher first. Its properties are then reloaded from the database,
            // replacing obj.Properties, and a missing property set or missing DynamicBinPath ends
            // the call quietly without watching.
            if (watcher == null)
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog(string.Format("Failed to start watching bin. There is no watcher for it. Bin:{0}/{1}", obj.ObjectID, obj.ObjectName));
                return;
            }

            // Get properties
            obj.Properties = obj.OwnerProject.Database.ObjectPropertiesGetAll(obj.GUID);
            if (obj.Properties == null)
            {
                return;
            }
            // Get path
            object binPath = obj.Properties["DynamicBinPath"];
            if (binPath == null)
            {
                return;
            }
            // Check if scanning is requested
            object scanReqVal = obj.Properties["ScanOnProjectLoaded"];
            bool scanReq = false;
            if (scanReqVal != null)
            {
                // Convert.ToBoolean accepts values such as true or the string "True"; a missing
                // ScanOnProjectLoaded property means no scan.
                scanReq = Convert.ToBoolean(scanReqVal);
            }
            // The scan goes through the object's own project manager, not necessarily this
            // instance, and happens before watching starts.
            if (scanReq)
            {
                // Scan it
                obj.OwnerProject.DynamicBinMngr.Scan(obj);
            }
            // Start watching
            ((IDynamicBinWatcher)watcher).StartWatching();
        }

        /// <summary>
        /// Call the service method ManagerIndexFileExists
        /// </summary>
        /// <param name="FileSignature"></param>
        /// <returns></returns>
        public bool IndexFileExists(string FileSignature)
        {
            // Asks the service whether a file with this signature is already indexed for the
            // project. A failed call is logged and answered false, the same as not found.
            IsIndexFileExistsRequest request = new IsIndexFileExistsRequest
            {
                ProjectGUID = _project.GUID,
                FileSignature = FileSignature,
            };

            APIResponseMessage<bool> response = ServiceCommunicator.Post<APIResponseMessage<bool>>("ManagerIndexFileExists", request);

            if (response.IsSuccess)
            {
                return response.Data;
            }
            else
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog("IndexFileExists failed. Project:" + _project.ObjectName);
                return false;
            }
        }

        #region Object Created Event Handler
        /// <summary>
        /// Handles event of ObjectCreated, If new bin is has DynamicBin property then add to the dynamic bins Watchers.
        /// Published and subscribed using EventHub
        /// </summary>
        ///<param name="e"></param>
        private void OnObjectCreated(ObjectCreatedEvent e)
        {
            // Only handle events for the owner project
            if (e.ProjectGUID != _project.GUID)
            {
                // Events from other projects, non-bin objects and bins without the DynamicBin
                // subtype are ignored, checked in that order.
                return;
            }
            // Check the type
            CasObjectType type = (CasObjectType)e.ObjectType;
            if (type != CasObjectType.Bin)
            {
                return;
            }

            // Check subtype
            CasObjectType subType = (CasObjectType)e.ObjectSubType;
            if (subType != CasObjectType.DynamicBin)
            {
                return;
            }

            // Load object
            CasObject obj = _project.Database.ObjectGet(e.ObjectId);

            // Get properties
            obj.Properties = _project.Database.ObjectPropertiesGetAll(obj.GUID);
            // The new object's properties are fetched fresh; without them, or without
            // DynamicBinPath, no watcher is added.
            if (obj.Properties == null)
            {
                return;
            }
            // Get path
            object binPath = obj.Properties["DynamicBinPath"];
            if (binPath == null)
            {
                return;
            }
            // New bins are registered with CheckPath true in the service request. If a watcher
            // already exists, Add only updates its path.
            Add(obj, binPath.ToString(), true);
        }
        #endregion

        /// <summary>
        /// Writes logMsg unchanged to the application log. binName is not added, so any bin detail
        /// must already be in the message.
        /// </summary>
        public void Log(string binName, string logMsg)
        {
            ServiceLocator.GetService<IApplicationInformer>().WriteLog(logMsg);
        }
    }
}
