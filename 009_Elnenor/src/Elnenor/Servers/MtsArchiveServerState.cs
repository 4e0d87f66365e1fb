using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using Elnenor.Library;
using Elnenor.StorageManagement;

namespace Elnenor.Servers
{
    /// <summary>
    /// Warnings an archive server attaches to a job that went through with a loss.
    /// </summary>
    public enum MtsServerWarnings
    {
        None = 0,
        FileCopiedButNotDeleted = 1,
        ProxyNotCreated = 2,
        WebProxyNotCreated = 3
    }

    /// <summary>
    /// Size and counts of the files an archive server keeps under one folder.
    /// </summary>
    [Serializable]
    public class MtsProjectDirectoryInfo
    {
        /// <summary>The folder, lower case.</summary>
        public string Name { get; set; }
        public long Size { get; set; }
        public int FileCount { get; set; }
        public int FolderCount { get; set; }
        public DateTime Updated { get; set; }

        public override string ToString()
        {
            return Name + " (" + Size + ")";
        }
    }

    /// <summary>
    /// The folders an archive server writes to, with their last known sizes, kept in a file in
    /// the server's database folder so that the space other projects use on a disk is known.
    /// </summary>
    public class MtsArchiveDirectories
    {
        public const string DefaultFileName = "MtsArchiveDirectories.xml";

        private readonly object m_Sync = new object();
        private readonly string m_Folder;
        private string m_FilePath;

        public MtsArchiveDirectories(CasMultiArchiver owner, string databaseDirectory)
        {
            Owner = owner;
            m_Folder = string.IsNullOrEmpty(databaseDirectory) ? AppDomain.CurrentDomain.BaseDirectory : databaseDirectory;
            DirectoryList = new List<MtsProjectDirectoryInfo>();
        }

        public CasMultiArchiver Owner { get; private set; }

        public List<MtsProjectDirectoryInfo> DirectoryList { get; private set; }

        /// <summary>Loads the list; a null path means the default file in the database folder.</summary>
        public void LoadFromFile(string filePath)
        {
            m_FilePath = string.IsNullOrEmpty(filePath) ? Path.Combine(m_Folder, DefaultFileName) : filePath;
            lock (m_Sync)
            {
                DirectoryList = new List<MtsProjectDirectoryInfo>();
                if (!File.Exists(m_FilePath))
                    return;
                try
                {
                    XmlSerializer xs = new XmlSerializer(typeof(List<MtsProjectDirectoryInfo>));
                    using (FileStream fs = File.OpenRead(m_FilePath))
                        DirectoryList = (List<MtsProjectDirectoryInfo>)xs.Deserialize(fs) ?? new List<MtsProjectDirectoryInfo>();
                }
                catch (Exception ex)
                {
                    if (Owner != null)
                        Owner.WriteLog(this, "Archive directories could not be read: " + ex.Message, EventLogEntryType.Warning);
                }
            }
        }

        public void Save()
        {
            if (m_FilePath == null)
                m_FilePath = Path.Combine(m_Folder, DefaultFileName);
            lock (m_Sync)
            {
                try
                {
                    XmlSerializer xs = new XmlSerializer(typeof(List<MtsProjectDirectoryInfo>));
                    using (FileStream fs = File.Create(m_FilePath))
                        xs.Serialize(fs, DirectoryList);
                }
                catch (Exception ex)
                {
                    if (Owner != null)
                        Owner.WriteLog(this, "Archive directories could not be saved: " + ex.Message, EventLogEntryType.Warning);
                }
            }
        }

        private MtsProjectDirectoryInfo Find(string path)
        {
            string key = path.ToLowerInvariant();
            return DirectoryList.Find(d => d.Name == key);
        }

        public bool Contains(string path)
        {
            lock (m_Sync)
                return !string.IsNullOrEmpty(path) && Find(path) != null;
        }

        /// <summary>Registers a folder (size 0) and saves, unless it is listed already.</summary>
        public void AddAndSaveIfNotContains(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;
            lock (m_Sync)
            {
                if (Find(path) != null)
                    return;
                DirectoryList.Add(new MtsProjectDirectoryInfo { Name = path.ToLowerInvariant(), Updated = DateTime.Now });
            }
            Save();
        }

        /// <summary>Records a folder's figures (adding the folder when new) and saves.</summary>
        public void SetAndSave(string path, long size, int fileCount, int folderCount)
        {
            if (string.IsNullOrEmpty(path))
                return;
            lock (m_Sync)
            {
                MtsProjectDirectoryInfo d = Find(path);
                if (d == null)
                {
                    d = new MtsProjectDirectoryInfo { Name = path.ToLowerInvariant() };
                    DirectoryList.Add(d);
                }
                d.Size = size;
                d.FileCount = fileCount;
                d.FolderCount = folderCount;
                d.Updated = DateTime.Now;
            }
            Save();
        }
    }

    /// <summary>
    /// The archive server's own settings file.
    /// </summary>
    [Serializable]
    public class MtsArchiveServerSettings
    {
        public MtsArchiveServerSettings()
        {
            ClientLimitCount = 64;
        }

        /// <summary>Most client projects served at once.</summary>
        public int ClientLimitCount { get; set; }

        public void LoadFromFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                return;
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(MtsArchiveServerSettings));
                using (FileStream fs = File.OpenRead(filePath))
                {
                    MtsArchiveServerSettings s = (MtsArchiveServerSettings)xs.Deserialize(fs);
                    ClientLimitCount = s.ClientLimitCount;
                }
            }
            catch (Exception)
            {
                // a damaged file leaves the defaults
            }
        }

        public void Save(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return;
            XmlSerializer xs = new XmlSerializer(typeof(MtsArchiveServerSettings));
            using (FileStream fs = File.Create(filePath))
                xs.Serialize(fs, this);
        }
    }


    /// <summary>
    /// Totals of a project's files on the archive disks.
    /// </summary>
    [Serializable]
    public class CasProjectStatistics
    {
        public string ProjectID { get; set; }
        public double TotalSize { get; set; }
        public int FileCount { get; set; }
        public int FolderCount { get; set; }
    }

    /// <summary>
    /// Adds up the files and folders under a set of folders (a project's folders on a disk) on
    /// a worker thread, then raises OnDirInfoFound with
    /// { ProjectID, Disk, total bytes, file count, folder count }.
    /// </summary>
    public class CasDirectoryInfo : IDisposable
    {
        public delegate void CasDirectoryEventHandler(CasDirectoryInfo sender, object args);

        private Thread m_Worker;
        private volatile bool m_Cancel;

        public CasDirectoryInfo()
        {
            PathList = new List<string>();
        }

        public event CasDirectoryEventHandler OnDirInfoFound;

        public MtsDisk Disk { get; set; }

        public string ProjectID { get; set; }

        public List<string> PathList { get; private set; }

        public void Clear()
        {
            PathList.Clear();
            ProjectID = null;
        }

        /// <summary>Starts counting; the result comes through OnDirInfoFound.</summary>
        public void GetFolderInfo()
        {
            List<string> paths = new List<string>(PathList);
            m_Cancel = false;
            m_Worker = new Thread(() => Count(paths));
            m_Worker.IsBackground = true;
            m_Worker.Name = "CasDirectoryInfo";
            m_Worker.Start();
        }

        /// <summary>Counts now, on the calling thread; returns { ProjectID, Disk, bytes, files, folders }.</summary>
        public object[] GetFolderInfoNow()
        {
            long size = 0;
            int files = 0, folders = 0;
            foreach (string p in PathList)
                Walk(p, ref size, ref files, ref folders);
            return new object[] { ProjectID, Disk, size, files, folders };
        }

        private void Count(List<string> paths)
        {
            long size = 0;
            int files = 0, folders = 0;
            foreach (string p in paths)
            {
                if (m_Cancel) return;
                Walk(p, ref size, ref files, ref folders);
            }
            CasDirectoryEventHandler h = OnDirInfoFound;
            if (h != null && !m_Cancel)
                h(this, new object[] { ProjectID, Disk, size, files, folders });
        }

        private void Walk(string dir, ref long size, ref int files, ref int folders)
        {
            if (m_Cancel || string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
                return;
            try
            {
                foreach (string f in Directory.GetFiles(dir))
                {
                    try { size += new FileInfo(f).Length; files++; }
                    catch (Exception) { }
                }
                foreach (string d in Directory.GetDirectories(dir))
                {
                    folders++;
                    Walk(d, ref size, ref files, ref folders);
                }
            }
            catch (Exception)
            {
                // folders we may not read are left out
            }
        }

        public void Dispose()
        {
            m_Cancel = true;
            OnDirInfoFound = null;
        }
    }
}
