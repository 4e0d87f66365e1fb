/*
 * Keeps mosObj instances in two dictionaries keyed by objID and mirrors each one to a text file in
 * a proxy repository folder. The constructor rewrites every repository path to its
 * Repository_Proxy subfolder and selects the first. Configure starts a startup thread that merges
 * the two dictionaries, rewrites a file for every object, starts the removal worker and then
 * raises the state-changed event. RemoveObject only enqueues; the worker drains the queue every 2
 * seconds until Stop sets the flag, while QueuePath removes at once. _lookupSync guards both
 * dictionaries and _queueSync orders enqueueing against draining.
 */
#region Using Directives

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4;
#endregion


namespace MosFileSync
{
    internal class MosTimer
    {
        #region Vars
        /// <summary>
        /// Objects served by FindObject and GetAllObjects; after SyncDiskAndMemory it holds the
        /// same keys as _hardDiskLookup.
        /// </summary>
        private Dictionary<String, mosObj> _memoryLookup = new Dictionary<String, mosObj>();
        private Dictionary<String, mosObj> _hardDiskLookup = new Dictionary<String, mosObj>();
        /// <summary>
        /// Filled by RemoveObject and drained only by RemoveEventMessagesThread, so a dequeue
        /// inside the drain loop always finds an item.
        /// </summary>
        private ConcurrentQueue<PendingFile> _removeMosObjQueue = new ConcurrentQueue<PendingFile>();
        private String _newSelectedRepository;
        private Boolean _autoChangeEnabled;
        private Boolean _autoChangeInSyncEnabled;
        private int _secondsBetween;
        private IList<String> _newProxyRepositories;
        private object _queueSync = new object();
        private object _lookupSync = new object();
        private Boolean _stopService;

        private EventHandler _stateChanged;
        private FileEventHandler _fileCreated;
        private FileEventHandler _fileDeleted;
        private FileEventHandler _fileRenamed;

        public String RepositoryPath { get { return _newSelectedRepository; } }
        public Boolean UseManualWatcher { get { return true; } }
        #endregion


        #region Methods
        public Boolean IsActive()
        {
            return false;
        }

        public Boolean IsInitialized()
        {
            return true;
        }

        public void AddStateChanged(EventHandler handler)
        {
            _stateChanged += handler;
        }

        public void RemoveStateChanged(EventHandler handler)
        {
            _stateChanged -= handler;
        }

        public void AddFileCreated(FileEventHandler handler)
        {
            _fileCreated += handler;
        }

        public void RemoveFileCreated(FileEventHandler handler)
        {
            _fileCreated -= handler;
        }

        public void AddFileDeleted(FileEventHandler handler)
        {
            _fileDeleted += handler;
        }

        public void RemoveFileDeleted(FileEventHandler handler)
        {
            _fileDeleted -= handler;
        }

        public void AddFileRenamed(FileEventHandler handler)
        {
            _fileRenamed += handler;
        }

        public void RemoveFileRenamed(FileEventHandler handler)
        {
            _fileRenamed -= handler;
        }

        /// <summary>
        /// The caller's list is changed in place: "C:\Repo\" becomes "C:\Repo\Repository_Proxy".
        /// Every trailing backslash is trimmed first, so no double separator appears. An empty list
        /// makes the [0] access fail.
        /// </summary>
        public MosTimer(IList<String> repositoryPaths)
        {
            // update directories
            _newProxyRepositories = repositoryPaths;

            // convert list of repos directories to list of proxy directories
            for(int i=0; i<_newProxyRepositories.Count; i++)
            {
                String rDir = _newProxyRepositories[i].TrimEnd(new char[] { '\\' });
                String pDir = String.Format(@"{0}\Repository_Proxy", rDir);
                _newProxyRepositories[i] = pDir;
            }
            _newSelectedRepository = _newProxyRepositories[0];
        }

        /// <summary>Start the proxy repository service.</summary>
        public void Configure(String autoChangeRepoList, Boolean autoChangeFromForeignStart, Boolean autoChangeInSync, int delayBetweenChecksInSeconds)
        {
            // Clearing the flag lets a worker started by this call run again after an earlier
            // Stop.
            _stopService = false;

            _secondsBetween = delayBetweenChecksInSeconds;

            this._autoChangeEnabled = autoChangeFromForeignStart;
            this._autoChangeInSyncEnabled = autoChangeInSync;

            Thread startThread = new Thread(() =>
            {
                Thread.CurrentThread.IsBackground = true;

                // Add objects from disk into memory lookup
                SyncDiskAndMemory();

                // create disk files for dictionary objects
                UpdateRepositoryFileSystem();

                // start deletion worker thread
                Thread removeMessagesThread = new Thread(this.RemoveEventMessagesThread);
                removeMessagesThread.IsBackground = true;
                removeMessagesThread.Start();

                // fire repos changed events so front end can update the status
                this._stateChanged?.Invoke(this, EventArgs.Empty);
            });
            startThread.Start();
        }

        public void Stop()
        {
            _stopService = true;
        }

        #region API Methods
        /// <summary>
        /// An existing objID is overwritten in both dictionaries. The file is named from
        /// Obj_Id_Escaped, not from the objID key, and is written outside the lock.
        /// </summary>
        public void AddObject(mosObj mosObject)
        {
            lock (_lookupSync)
            {
                _memoryLookup[mosObject.objID] = mosObject;
                _hardDiskLookup[mosObject.objID] = mosObject;
            }
            Directory.CreateDirectory(this.RepositoryPath);
            File.WriteAllText(this.ResolveFilePath(mosObject.Obj_Id_Escaped), mosObject.SerializeMSXML());
        }

        /// <summary>
        /// Removal is deferred, so FindObject still returns the object until the worker's next
        /// pass, up to about 2 seconds later. The queued key is objID.
        /// </summary>
        public void RemoveObject(mosObj mosObject)
        {
            // queue item so the thread can delete memory and disk files later
            lock (_queueSync)
                _removeMosObjQueue.Enqueue(new PendingFile(mosObject.objID, true));
        }

        /// <summary>
        /// Unlike RemoveObject, this removes immediately. If the object is in neither dictionary,
        /// the raw objID names the file. Delete failures are ignored, and the event fires even when
        /// nothing was removed.
        /// </summary>
        public void QueuePath(string objID)
        { 
            // remove from dictionaries
            mosObj removed = this.TakeObject(objID);

            // delete disk file
            String path = this.ResolveFilePath(removed != null ? removed.Obj_Id_Escaped : objID);
            if (File.Exists(path))
            {
                try
                {
                    File.Delete(path);
                }
                catch (Exception)
                {
                }
            }

            // fire repos update event
            this._stateChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only the memory dictionary is read; a missing key returns null.
        /// </summary>
        public mosObj FindObject(string objID)
        {
            mosObj foundMsg = null;

            lock (_lookupSync)
                _memoryLookup.TryGetValue(objID, out foundMsg);

            return foundMsg;
        }

        /// <summary>
        /// Returns a copy, so callers can enumerate it without holding the lock.
        /// </summary>
        public List<mosObj> GetAllObjects()
        {
            lock (_lookupSync)
                return _memoryLookup.Values.ToList<mosObj>();
        }

        /// <summary>
        /// For example, RepositoryPath "C:\Repo\Repository_Proxy" and "abc" give
        /// "C:\Repo\Repository_Proxy\abc.txt".
        /// </summary>
        public String ResolveFilePath(String objID)
        {
            return String.Format(@"{0}\{1}.txt", this.RepositoryPath, objID);
        }
        #endregion

        /// <summary>This method will copy any files from the memory cache that are not in the repository folder already.</summary>
        private void SyncDiskAndMemory()
        {
            // Leaves both dictionaries holding the union of keys. On a shared key, each keeps its
            // own value.
            lock (_lookupSync)
            {
                // in disk lookup but not in memory lookup
                foreach (KeyValuePair<string, mosObj> kvp in _hardDiskLookup)
                {
                    if(!_memoryLookup.ContainsKey(kvp.Key))
                    {
                        _memoryLookup.Add(kvp.Key, kvp.Value);
                    }
                }

                // in memory lookup but not is disk lookup
                foreach (KeyValuePair<string, mosObj> kvp in _memoryLookup)
                {
                    if (!_hardDiskLookup.ContainsKey(kvp.Key))
                    {
                        _hardDiskLookup.Add(kvp.Key, kvp.Value);
                    }
                }
            }
        }

        private void UpdateRepositoryFileSystem()
        {
            List<mosObj> snapshot;
            // A snapshot is taken so AddObject, which writes to this dictionary under the same
            // lock, never runs while it is being enumerated.
            lock (_lookupSync)
                snapshot = _memoryLookup.Values.ToList<mosObj>();
            foreach (mosObj mObj in snapshot)
            {
                this.AddObject(mObj);
            }
        }

        /// <summary>
        /// Prefers the memory value, then the disk value, else null. The key is removed from both
        /// dictionaries whether or not it was found.
        /// </summary>
        private mosObj TakeObject(String objID)
        {
            lock (_lookupSync)
            {
                mosObj found;
                if (!_memoryLookup.TryGetValue(objID, out found))
                    _hardDiskLookup.TryGetValue(objID, out found);
                _memoryLookup.Remove(objID);
                _hardDiskLookup.Remove(objID);
                return found;
            }
        }
        #endregion


        #region Background Threads
        private void RemoveEventMessagesThread()
        {
            // The stop flag is checked once per cycle, so items still queued when Stop is called
            // are never processed.
            while (true)
            {
                // check if we are shuting down the proxy service
                if(_stopService == true)
                {
                    return;
                }

                // queue is threadsafe but needs to wait if another thread is enqueing
                lock (_queueSync)
                {
                    // take items out of the queue
                    while(this._removeMosObjQueue.Count > 0)
                    {
                        this._removeMosObjQueue.TryDequeue(out PendingFile removeObj);

                        // delete from dictionaries
                        mosObj removed = this.TakeObject(removeObj.FileName);

                        // Objects already gone from both dictionaries fall back to the queued
                        // objID as the file name.
                        String path = this.ResolveFilePath(removed != null ? removed.Obj_Id_Escaped : removeObj.FileName);

                        // delete disk file
                        if(removeObj.IsLocal && File.Exists(path))
                            File.Delete(path);

                        // fire event that will force proxy to reset the repository selection properties
                        _stateChanged?.Invoke(this, EventArgs.Empty);
                    }
                }

                // wait before restaring message queue deletion watch
                Thread.Sleep(2000);
            }
        }
        #endregion


        /// <summary>
        /// FileName carries an objID, not a path. IsLocal decides whether the worker deletes the
        /// disk file.
        /// </summary>
        private class PendingFile
        {
            public readonly String FileName;
            public readonly Boolean IsLocal;

            public PendingFile(String fileName, Boolean isLocal)
            {
                FileName = fileName;
                IsLocal = isLocal;
            }
        }
    }
}
