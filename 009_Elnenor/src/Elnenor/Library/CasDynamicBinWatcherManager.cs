/*
 * Runs a background STA worker thread that repeatedly asks the owner project to reconnect, then
 * drains each registered watcher's pending-path and deleted-file queues, handling at most ten
 * items per queue on each pass. Watchers live in a synchronized Hashtable keyed by bin ObjectID.
 * Add, Remove, StartWatching and Scan look watchers up there. The worker copies the table's values
 * under SyncRoot before it works on them. Queued paths are first resolved through the watcher's
 * rename list, then added as assets or bins, and an asset whose add returns false goes back into
 * the queue. Per-bin trace lines are appended to dated text files under the working path. Dispose
 * sets a flag that the worker checks between items, then stops and disposes the watchers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Elnenor.MAM.Services;
using Elnenor.MAM.UI;
using Elnenor.Utility;
using Elnenor.MAM;
using Elnenor.MAM.Collections;

namespace Elnenor.Library
{
    public sealed class CasDynamicBinWatcherManager : IDynamicBinWatcherManager
    {
        /// <summary>
        /// Keyed by bin ObjectID. Single calls are synchronized by the wrapper, but enumerating the
        /// table still needs a lock on SyncRoot, as the worker and Dispose take.
        /// </summary>
        private Hashtable m_htWatchers;
        private Thread m_thWorker;
        /// <summary>
        /// Set only by Dispose and read by the worker between steps, so the worker ends at its next
        /// check rather than at once.
        /// </summary>
        private bool m_IsDisposing;
        private MLProject m_OwnerProject;
        /// <summary>
        /// Serializes Log calls so that two threads never append to the same trace file at the same
        /// time.
        /// </summary>
        private object m_synchForLog = new object();

        public CasDynamicBinWatcherManager(MLProject project)
        {
            m_htWatchers = Hashtable.Synchronized(new Hashtable());
            m_OwnerProject = project;
            // The thread starts here, so the worker loop is already running before any watcher is
            // added. Because IsBackground is set, it does not keep the process alive.
            m_thWorker = new Thread(dynamicBinWorker);
            m_thWorker.SetApartmentState(ApartmentState.STA);              // STA olmazsa, ADODB.Recordset nesnesi ile asenkron calismasi sonucu Database.Connection nesnesi geciklerek cevirdigi icin in Recordset nesnesine referanse edilir ve uygulama patlar. (Kendisine ait dispatcher ile senkron hualde calisacagi icin sorun cikmamis olacaktir)
            m_thWorker.IsBackground = true;
            m_thWorker.Name = "DynaminBin_WorkerThread";
            m_thWorker.Start();
        }

        /// <summary>
        /// Finds a rename whose OldName matches oldName ignoring case, removes it and returns its
        /// NewName, or returns null. Expired pairs passed before the match are pruned on the way.
        /// Example: with the list [A-&gt;B expired, C-&gt;D] and oldName "c", A-&gt;B is removed,
        /// C-&gt;D is then matched and removed, and "D" is returned.
        /// </summary>
        private string checkRename(IList<RenamePair> list, string oldName)
        {
            try
            {
                DateTime now = DateTime.Now;

                for (int i = 0; i < list.Count; i++)
                {
                    RenamePair item = list[i];

                    if (string.Compare(item.OldName, oldName, true) == 0)
                    {
                        list.RemoveAt(i);
                        return item.NewName;
                    }

                    // if list item expired, remove it
                    if (item.ExpireTime < now)
                    {
                        list.RemoveAt(i);
                        // Steps back so that the element shifted into slot i is not skipped.
                        i--;
                    }
                }

            }
            catch (Exception e)
            {
                
                // On an exception the method falls through and returns null, so the caller keeps
                // the path under its original name.
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                {
                    ServiceLocator.GetService<IApplicationInformer>().WriteLog("Dynamic Bin Rename for " + oldName);
                    ServiceLocator.GetService<IApplicationInformer>().WriteLog("Dynamic Bin Rename Exception "+ e.ToString());
                }
             }
            return null;
        }

        private void dynamicBinWorker()
        {
            try
            {
                while (true)
                {
                    if (m_IsDisposing)
                        return;

                    Thread.Sleep(1000);

                    // Check if archive server is connected
                    if (m_OwnerProject != null && m_OwnerProject.ArchiveProject != null )
                    {
                        // When there is an archive project, this adds a two-second wait, making
                        // the pass at least three seconds long.
                        Thread.Sleep(2000);
                        if (m_OwnerProject != null)
                        {
                            m_OwnerProject.ConnectToMAS(true);
                        }
                        if (m_IsDisposing)
                            return;
                    }
                    
                    // Check if MIRS server is connected
                    if (!CasStatics.IsElnenorOnline && m_OwnerProject != null)
                    {
                        m_OwnerProject.ConnectToMIRS(true);
                        DeleteOldLogFiles();
                    }
                    
                    Array array;
                    // Takes a snapshot under SyncRoot so that Add and Remove on other threads
                    // cannot break the enumeration while items are processed outside the lock.
                    lock (AllWatchers.SyncRoot)
                    {
                        array = Array.CreateInstance(typeof(CasDynamicBinWatcher), AllWatchers.Values.Count);
                        AllWatchers.Values.CopyTo(array, 0);
                    }

                    for (int i = 0; i < array.Length; i++)
                    {
                        CasDynamicBinWatcher w = (CasDynamicBinWatcher)array.GetValue(i);

                        if (m_IsDisposing)
                            return;

                        var count = w.QueuePaths.Count;

                        //while stopped program shuts down at top of the list
                        if (count > 10)
                            count = 10;

                        if (count > 0)
                        {
                            Log(w.OwnerObject.ObjectName, "Queue Count for '"+w.OwnerObject.ObjectName+"' is " + count.ToString());
                        }

                        for (int queueIdex = 0; queueIdex < count; queueIdex++)
                        {
                            if (m_IsDisposing)
                                return;

                            string path = null;
                            try
                            {
                                // Stops early if the queue emptied after its Count was read.
                                if( ! w.QueuePaths.TryDequeue(out path ) )
                                {
                                    break;
                                }

                                Thread.Sleep(50);

                                // Check rename
                                string newname = checkRename(w.Renamelist, path);
                                if (newname != null)
                                {
                                    Log(w.OwnerObject.ObjectName, string.Format("Rename detected: Old Path: {0}, New Path: {1} ", path, newname));
                                    path = newname;
                                }
                                
                                Log(w.OwnerObject.ObjectName, "Current File: " + path);
                                
                                // A path with an extension is treated as a file and added as an
                                // asset. A path without one is added as a bin.
                                if (Path.HasExtension(path))
                                {
                                    if (!w.AddAsset(path))
                                    {
                                        Log(w.OwnerObject.ObjectName, "Not Finished: " + path);
                                        // The path goes to the back of the queue. Because count
                                        // was fixed before the loop, it is retried on a later
                                        // pass, not this one.
                                        w.QueuePaths.Enqueue(path);
                                    }
                                    else
                                    {
                                        Log(w.OwnerObject.ObjectName, "Finished: " + path);
                                    }
                                }
                                else
                                {
                                    w.AddBin(path);
                                }

                                // Runs after each item, including ones that were not finished.
                                m_OwnerProject.UpdateItem(w.OwnerObject);
                            }
                            catch (Exception e)
                            {
                                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                                    ServiceLocator.GetService<IApplicationInformer>().WriteLog("Dynamic Bins: " + e.ToString() );
                            }
                        }

                        count = w.DeletedFiles.Count;

                        //while stopped program shuts down at top of the list
                        if (count > 10)
                            count = 10;

                        for (int deleteIndex = 0; deleteIndex < count; deleteIndex++)
                        {
                            if (m_IsDisposing)
                                return;

                            Thread.Sleep(25);
                            DeleteJob job = default(DeleteJob);

                            try
                            {
                                if (!w.DeletedFiles.TryDequeue(out job))
                                {
                                    break;
                                }

                                // IsDirectory chooses between DeleteFolder and DeleteObject.
                                if (job.IsDirectory)
                                {
                                    w.DeleteFolder(job.Path);
                                }
                                else
                                {
                                    w.DeleteObject(job.Path);
                                }
                            }
                            catch (System.Exception ex)
                            {
                                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("Delete Asset:" + job.Path, ex));

                                // A failed delete goes back to the end of the queue and is tried
                                // again on a later pass, with no limit on retries.
                                w.DeletedFiles.Enqueue(job);
                            }
                        }
                    }

                }
            }
            catch( ThreadAbortException )
            {}
            catch (System.Exception x)
            {
                // Any other exception is reported and ends the worker, because the loop is not
                // restarted.
                MtsExceptionArg ex = new MtsExceptionArg(x);
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, ex);

            }

        }

        /// <summary>
        /// With checkPath set, the folder must be confirmed to exist within 4000 ms, or the bin is
        /// skipped. An existing watcher for the bin only gets the new path. Otherwise the
        /// registered factory creates one, which is stored under bin.ObjectID.
        /// </summary>
        public void Add( CasObject bin, string path, bool checkPath)
        {
            if( checkPath &&  !MtsTimeOutHelper.IOExists(path, 4000, false) )
            {
                ServiceLocator.GetService<IApplicationInformer>().WriteLog(string.Format("Dynamic Bin  did not start because the folder does not exist: '{0}'", path ));
                return;
            }

            IDynamicBinWatcher dbWatcher = AllWatchers[bin.ObjectID] as IDynamicBinWatcher;

            if (dbWatcher != null)
            {
                dbWatcher.SetPath(path);
                return;
            }

            dbWatcher = ServiceLocator.GetService<IDynamicBinWatcherFactory>().CreateWatcher(bin, path, this);

            AllWatchers.Add(bin.ObjectID, dbWatcher);
        }

        /// <summary>
        /// Only entries that are CasDynamicBinWatcher instances are removed and disposed here.
        /// </summary>
        public void Remove(CasObject bin)
        {
            if (!AllWatchers.ContainsKey(bin.ObjectID))
                return;

            var dbWatcher = AllWatchers[bin.ObjectID] as CasDynamicBinWatcher;
            if (dbWatcher == null)
                return;

            AllWatchers.Remove(bin.ObjectID);
            dbWatcher.Dispose();
        }

        /// <summary>
        /// Requires a registered watcher and a DynamicBinPath property in the properties reloaded
        /// from the database. When ScanOnProjectLoaded is true, the bin is scanned through the
        /// project's DynamicBinMngr before watching starts.
        /// </summary>
        public void StartWatching(CasObject obj)
        {
            //Dynamic Bin - Start Watching...
            var dbWatcher = AllWatchers[obj.ObjectID];

            if (dbWatcher == null)
                return;

            obj.Properties = obj.OwnerProject.Database.ObjectPropertiesGetAll(obj.GUID);
            if (obj.Properties == null)
                return;
            object target = obj.Properties["DynamicBinPath"];
            if (target == null)
                return;
            // Get scan option from DB
            object scanOption = obj.Properties["ScanOnProjectLoaded"];
            bool scanFlag = false;
            if (scanOption != null)
                scanFlag = Convert.ToBoolean(scanOption);
            if (scanFlag)
                obj.OwnerProject.DynamicBinMngr.Scan(obj);
            
            ((CasDynamicBinWatcher)dbWatcher).StartWatching();
        }

        /// <summary>
        /// Does nothing when no watcher is registered for the bin.
        /// </summary>
        public void Scan( CasObject bin )
        {
            IDynamicBinWatcher dbWatcher = AllWatchers[bin.ObjectID] as IDynamicBinWatcher;
            if(dbWatcher == null )
                return;

            dbWatcher.Scan();
        }

        /// <summary>
        /// Deletes trace files created more than 15 days ago. Example: a file created at 10:00 is
        /// deleted on the first call after 10:00 fifteen days later. Every error is ignored,
        /// including a missing folder.
        /// </summary>
        public void DeleteOldLogFiles()
        {
            try
            {
                foreach (string file in Directory.GetFiles(CasServersStatics.WORKING_PATH + "DynamicBinTracer", "*.txt"))
                {
                    var info = new FileInfo(file);

                    // The extension check drops names that the "*.txt" pattern also matches, such
                    // as ".txtx".
                    if (info.Exists && info.Extension.ToLowerInvariant() == ".txt")
                    {
                        try
                        {
                            if (info.CreationTime.AddDays(15) < DateTime.Now)
                            {
                                info.Delete();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Appends a timestamped line and a blank line to one file per bin per day. Characters in
        /// the bin name that are invalid for a file name become '_', and slashes, backslashes and
        /// colons in the short date become '_'. Failures are reported to the informer, not thrown.
        /// </summary>
        public void Log( string binName, string logMsg)
        {
            lock (m_synchForLog)
            {
                try
                {
                    binName = MtsFileHelper.ReplaceInvalidChars(binName, '_');

                    if (!Directory.Exists(CasServersStatics.WORKING_PATH + "DynamicBinTracer"))
                        Directory.CreateDirectory(CasServersStatics.WORKING_PATH + "DynamicBinTracer");

                    string filePath = CasServersStatics.WORKING_PATH + "DynamicBinTracer\\" + binName + "_" + DateTime.Now.ToShortDateString().ToString().Replace(":", "_").Replace("/", "_").Replace("\\", "_") + ".txt";
                    var streamWriter = new StreamWriter(filePath, true);

                    streamWriter.WriteLine(DateTime.Now + ": " + logMsg);
                    streamWriter.WriteLine();

                    streamWriter.Flush();
                    streamWriter.Close();
                }
                catch (Exception x)
                {
                    if (ServiceLocator.GetService<IApplicationInformer>() != null)
                        ServiceLocator.GetService<IApplicationInformer>().WriteLog("Dynamic Bin Tracer Write Failed: " + x.ToString() );
                }
            }

        }
        #region IDynamicBinManager Members

        /// <summary>
        /// Callers get the same synchronized table the worker uses, not a copy.
        /// </summary>
        public Hashtable AllWatchers
        {
            get { return m_htWatchers; }
        }


        /// <summary>
        /// Returns true as soon as any watcher reports the signature, and false when none does or
        /// the table is empty.
        /// </summary>
        public bool IndexFileExists(string FileSignature)
        {
            foreach (IDynamicBinWatcher watcher in AllWatchers.Values)
            {
                if (watcher.IndexFileExists(FileSignature))
                    return true;
            }
            return false;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// The flag is set first so the worker stops taking new items. Each watcher stops scanning
        /// and watching before it is disposed, and all watchers stay in the table.
        /// </summary>
        public void Dispose()
        {
            m_IsDisposing = true;

            if (AllWatchers == null || AllWatchers.Count == 0)
                return;

            lock (AllWatchers.SyncRoot)
            {
                foreach (CasDynamicBinWatcher db in AllWatchers.Values)
                {
                    if (db.IsScaning)
                        db.StopScanning();

                    if (db.IsWatching)
                        db.StopWatching();

                    db.Dispose();
                }
            }

        }
        #endregion
    }



}
