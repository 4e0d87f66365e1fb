using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Elnenor.Library.Enums;
using Elnenor.MAM.Collections;
using Elnenor.MAM.Services;
using Elnenor.Utility;

namespace Elnenor.Library
{
    /// <summary>
    /// A file or folder removed from a dynamic bin's folder, waiting for its object to go.
    /// </summary>
    public struct DeleteJob
    {
        public string Path;
        public bool IsDirectory;
    }

    /// <summary>
    /// Watches a dynamic bin's folder on this machine: what is found by a scan or appears while
    /// watching is queued (QueuePaths) for the bin manager's worker, which makes each file an
    /// asset (AddAsset) and each folder a sub-bin (AddBin); removed files and folders are queued
    /// (DeletedFiles) for their objects to be deleted. Renames are kept (Renamelist) so a renamed
    /// file keeps its object's path current.
    /// </summary>
    public class CasDynamicBinWatcher : IDynamicBinWatcher
    {
        private readonly CasObject m_Owner;
        private readonly IDynamicBinWatcherManager m_Manager;
        private readonly SystemConcurrentQueue<string> m_QueuePaths = new SystemConcurrentQueue<string>();
        private readonly SystemConcurrentQueue<string> m_IndexFiles = new SystemConcurrentQueue<string>();
        private FileSystemWatcher m_Watcher;
        private Thread m_ScanThread;
        private volatile bool m_StopScan;
        private string m_Path;

        public CasDynamicBinWatcher(CasObject ownerObj, string path, IDynamicBinWatcherManager ownerManager)
        {
            m_Owner = ownerObj;
            m_Manager = ownerManager;
            m_Path = path;
            Renamelist = new List<RenamePair>();
            DeletedFiles = new ConcurrentQueue<DeleteJob>();
            WatchSubFolders = true;
        }

        public bool IsWatching { get { return m_Watcher != null && m_Watcher.EnableRaisingEvents; } }
        public bool IsScaning { get; private set; }
        public IConcurrentQueue<string> QueuePaths { get { return m_QueuePaths; } }
        public IConcurrentQueue<string> IndexFiles { get { return m_IndexFiles; } }
        public ConcurrentQueue<DeleteJob> DeletedFiles { get; private set; }
        public List<RenamePair> Renamelist { get; private set; }
        public bool DeleteAssets { get; set; }
        public bool WatchSubFolders { get; set; }
        public CasObject OwnerObject { get { return m_Owner; } }
        public string TargetFolderPath { get { return m_Path; } }

        public void SetPath(string path)
        {
            bool watching = IsWatching;
            StopWatching();
            m_Path = path;
            if (watching)
                StartWatching();
        }

        /// <summary>Queues every file and folder under the folder (in the background).</summary>
        public void Scan()
        {
            if (IsScaning || !Directory.Exists(m_Path))
                return;
            m_StopScan = false;
            IsScaning = true;
            m_ScanThread = new Thread(() =>
            {
                try
                {
                    scanFolder(m_Path);
                }
                finally
                {
                    IsScaning = false;
                }
            });
            m_ScanThread.IsBackground = true;
            m_ScanThread.Start();
        }

        private void scanFolder(string folder)
        {
            foreach (string file in Directory.GetFiles(folder))
            {
                if (m_StopScan) return;
                m_QueuePaths.Enqueue(file);
            }
            if (!WatchSubFolders)
                return;
            foreach (string sub in Directory.GetDirectories(folder))
            {
                if (m_StopScan) return;
                m_QueuePaths.Enqueue(sub);
                scanFolder(sub);
            }
        }

        public void StopScanning()
        {
            m_StopScan = true;
        }

        public void StartWatching()
        {
            if (IsWatching || !Directory.Exists(m_Path))
                return;
            m_Watcher = new FileSystemWatcher(m_Path);
            m_Watcher.IncludeSubdirectories = WatchSubFolders;
            m_Watcher.Created += (s, e) => m_QueuePaths.Enqueue(e.FullPath);
            m_Watcher.Deleted += (s, e) => DeletedFiles.Enqueue(new DeleteJob { Path = e.FullPath, IsDirectory = !Path.HasExtension(e.FullPath) });
            m_Watcher.Renamed += (s, e) =>
            {
                lock (Renamelist)
                    Renamelist.Add(new RenamePair { OldName = e.OldFullPath, NewName = e.FullPath, ExpireTime = DateTime.Now.AddMinutes(1) });
                renameObject(e.OldFullPath, e.FullPath);
            };
            m_Watcher.EnableRaisingEvents = true;
        }

        public void StopWatching()
        {
            if (m_Watcher == null)
                return;
            m_Watcher.EnableRaisingEvents = false;
            m_Watcher.Dispose();
            m_Watcher = null;
        }

        /// <summary>
        /// Makes the file an asset of the bin (of the sub-bin of its folder). False while the file
        /// is still being written (it can't be opened alone yet); true when it is an asset, new or
        /// already there.
        /// </summary>
        public bool AddAsset(string path)
        {
            if (!File.Exists(path))
                return true;
            try
            {
                using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                }
            }
            catch (IOException)
            {
                return false;
            }
            MLProject project = m_Owner.OwnerProject;
            if (project.Database.ObjectGetByPath(path) != null)
                return true;
            CasObject parent = getBin(Path.GetDirectoryName(path));
            CasObject asset = new CasObject(path, true, project, parent);
            if (!asset.Save())
                return false;
            m_IndexFiles.Enqueue(path);
            return true;
        }

        /// <summary>Makes the folder a sub-bin (under the bin of its parent folder).</summary>
        public void AddBin(string path)
        {
            getBin(path);
        }

        /// <summary>The object of a removed file goes too (to the recycle bin).</summary>
        public void DeleteObject(string path)
        {
            CasObject obj = m_Owner.OwnerProject.Database.ObjectGetByPath(path);
            if (obj != null)
                obj.Delete(DeleteAssets);
        }

        /// <summary>The sub-bin of a removed folder goes, with what is in it.</summary>
        public void DeleteFolder(string path)
        {
            CasObject bin = findBin(path, false);
            if (bin != null && bin != m_Owner)
                bin.Delete(false);
        }

        public bool IndexFileExists(string FileSignature)
        {
            foreach (string path in m_IndexFiles.ToArray())
            {
                if (File.Exists(path) && ObmenoFileHasher.ComputeMD5Hash(path) == FileSignature)
                    return true;
            }
            return false;
        }

        private void renameObject(string oldPath, string newPath)
        {
            try
            {
                CasObject obj = m_Owner.OwnerProject.Database.ObjectGetByPath(oldPath);
                if (obj == null)
                    return;
                obj.LoadMetadata();
                obj.Metadata.AddItem(CFields.Elnenor_File_Path, newPath);
                obj.Metadata.AddItem(CFields.Elnenor_File_LocalPath, newPath);
                obj.Metadata.AddItem(CFields.Elnenor_File_Name, Path.GetFileName(newPath));
                obj.Metadata.Save(false);
            }
            catch (Exception e)
            {
                CasDynamicBinWatcherManager manager = m_Manager as CasDynamicBinWatcherManager;
                if (manager != null)
                    manager.Log(m_Owner.ObjectName, "Rename failed: " + oldPath + " " + e.Message);
            }
        }

        /// <summary>The bin of a folder under the watched one (made on the way when missing).</summary>
        private CasObject getBin(string folder)
        {
            return findBin(folder, true) ?? m_Owner;
        }

        private CasObject findBin(string folder, bool create)
        {
            string root = Path.GetFullPath(m_Path).TrimEnd(Path.DirectorySeparatorChar);
            string full = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
            if (full == root)
                return m_Owner;
            if (!full.StartsWith(root + Path.DirectorySeparatorChar))
                return null;
            CasObject bin = m_Owner;
            foreach (string name in full.Substring(root.Length + 1).Split(Path.DirectorySeparatorChar))
            {
                if (bin.ChildObjects == null)
                    bin.LoadChildObjects(false);
                CasObject child = null;
                foreach (CasObject c in bin.ChildObjects)
                    if (c.ObjectType == CasObjectType.Bin && c.ObjectName == name)
                        child = c;
                if (child == null)
                {
                    if (!create)
                        return null;
                    child = new CasObject(bin.OwnerProject);
                    child.ObjectType = CasObjectType.Bin;
                    child.ObjectName = name;
                    child.ParentObject = bin;
                    if (!child.Save())
                        return null;
                }
                bin = child;
            }
            return bin;
        }

        public void Dispose()
        {
            StopScanning();
            StopWatching();
        }
    }
}
