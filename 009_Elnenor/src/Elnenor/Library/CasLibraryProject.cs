using System;
using System.Collections.Generic;
using System.IO;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;
using Elnenor.Utility;
using Elnenor.Win32.Network;

namespace Elnenor.Library
{
    /// <summary>
    /// A folder a library project keeps outputs in (transcodes, proxies, attachments): its
    /// ID (stored as the files' disk serial number), the directory (local or UNC) and the
    /// credentials of its share.
    /// </summary>
    [Serializable]
    public class MtsLibraryArchivePlace
    {
        public MtsLibraryArchivePlace()
        {
            ID = DateTime.Now.Ticks;
        }

        public long ID { get; set; }
        public string Name { get; set; }
        public string Directory { get; set; }
        public string ShareUser { get; set; }
        public string SharePassword { get; set; }
        public bool Enabled { get; set; } = true;

        /// <summary>Free bytes on the place's volume; -1 when it cannot be read.</summary>
        public long GetFreeSpace()
        {
            try
            {
                if (string.IsNullOrEmpty(Directory))
                    return -1;
                if (Directory.StartsWith(@"\\"))
                {
                    ulong free, total, totalFree;
                    if (NativeDisk.GetDiskFreeSpaceEx(Directory.EndsWith("\\") ? Directory : Directory + "\\", out free, out total, out totalFree))
                        return (long)free;
                    return -1;
                }
                return new DriveInfo(Path.GetPathRoot(Directory)).AvailableFreeSpace;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>The credentials of the place's share; null when none are set.</summary>
        public CasNetConnParam GetConnectionParam()
        {
            if (string.IsNullOrEmpty(ShareUser))
                return null;
            CasNetConnParam p = new CasNetConnParam();
            p.x = ShareUser;
            p.z = SharePassword;
            p.IsRemote = Directory != null && Directory.StartsWith(@"\\");
            if (p.IsRemote)
            {
                string[] parts = Directory.Substring(2).Split('\\');
                if (parts.Length >= 2)
                    p.k = @"\\" + parts[0] + @"\" + parts[1];
            }
            return p;
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Name) ? Directory : Name;
        }
    }

    internal static class NativeDisk
    {
        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        public static extern bool GetDiskFreeSpaceEx(string directoryName, out ulong freeBytesAvailable, out ulong totalNumberOfBytes, out ulong totalNumberOfFreeBytes);
    }

    /// <summary>
    /// The library side of a project: assets stay where they are; bins may name archive places
    /// (in their library options) where outputs and attachments are written.
    /// </summary>
    public class CasLibraryProject
    {
        public CasLibraryProject(MLProject project)
        {
            Project = project;
        }

        public MLProject Project { get; private set; }

        /// <summary>
        /// The enabled archive places of a bin, or of its nearest parent that has any; an empty
        /// list when none has.
        /// </summary>
        public List<MtsLibraryArchivePlace> GetArchivePlaces(CasObject bin)
        {
            List<MtsLibraryArchivePlace> places = new List<MtsLibraryArchivePlace>();
            for (CasObject o = bin; o != null; o = o.ParentObject)
            {
                o.LoadAllOptions(false);
                MtsLibraryOptions options = o.LibraryOptions;
                if (options != null && options.ArchivePlaces != null && options.ArchivePlaces.Count > 0)
                {
                    foreach (MtsLibraryArchivePlace p in options.ArchivePlaces)
                        if (p.Enabled && !string.IsNullOrEmpty(p.Directory))
                            places.Add(p);
                    break;
                }
            }
            return places;
        }

        /// <summary>
        /// The place with the most free space, if it has at least minFreeBytes; null otherwise.
        /// </summary>
        public MtsLibraryArchivePlace GetBestArchivePlace(List<MtsLibraryArchivePlace> places, long minFreeBytes)
        {
            MtsLibraryArchivePlace best = null;
            long bestFree = -1;
            if (places == null)
                return null;
            foreach (MtsLibraryArchivePlace p in places)
            {
                long free = p.GetFreeSpace();
                if (free >= minFreeBytes && free > bestFree)
                {
                    best = p;
                    bestFree = free;
                }
            }
            return best;
        }

        /// <summary>
        /// The credentials the object's file is reached with: those of the archive place it lies
        /// in, else none (the current user's).
        /// </summary>
        public CasNetConnParam GetConnectionParam(CasObject obj)
        {
            if (obj == null || obj.Metadata == null)
                return null;
            string path = obj.Metadata.GetFullPath();
            if (string.IsNullOrEmpty(path))
                return null;
            foreach (MtsLibraryArchivePlace p in GetArchivePlaces(obj.ParentObject))
                if (path.StartsWith(p.Directory, StringComparison.OrdinalIgnoreCase))
                    return p.GetConnectionParam();
            return null;
        }

        /// <summary>
        /// Library files are read where they are; a path on this machine's share is read through
        /// its local path instead of the network.
        /// </summary>
        public void ReplacePathsWithIP(CasObject obj)
        {
            if (obj == null || obj.Metadata == null)
                return;
            string path = obj.Metadata.GetString((int)CasMetadataEnum.ProxyPath);
            if (!string.IsNullOrEmpty(path) && path.StartsWith(@"\\"))
            {
                string local = CASUNC.GetLocalPath(path, Environment.MachineName);
                if (!string.IsNullOrEmpty(local))
                    obj.Metadata.AddItem((int)CasMetadataEnum.ProxyPathLocal, local);
            }
        }

        /// <summary>
        /// Adds files to an asset as attachments (they stay where they are); name gives the
        /// attachment's name when one file is added, diskSerialNumber the archive place it is on.
        /// </summary>
        public void AddAttachment(CasObject obj, string[] files, string name, long diskSerialNumber)
        {
            if (obj == null || files == null || Project == null || Project.Database == null)
                return;
            MtsAttachmentList list = new MtsAttachmentList(obj);
            foreach (string file in files)
            {
                if (string.IsNullOrEmpty(file) || !File.Exists(file))
                {
                    CasObject.NotifyApp(file, InfoMessage.Attach, InfoMessage.SourceFileCannotbeAccessed);
                    continue;
                }
                CasExtension ext = Project.ExtensionManager == null ? null : Project.ExtensionManager.FindExtension(Path.GetExtension(file));
                MtsAttachment a = new MtsAttachment();
                a.ObjectID = obj.ObjectID;
                a.Name = files.Length == 1 && !string.IsNullOrEmpty(name) ? name : Path.GetFileNameWithoutExtension(file);
                a.Tag = Path.GetExtension(file);
                a.FileLocalPath = file;
                a.FileUNCPath = CASUNC.GetUNC(file) ?? file;
                a.DiskSerialNumber = diskSerialNumber;
                a.CreationDateTime = DateTime.Now;
                a.FileSize = new FileInfo(file).Length;
                if (ext != null)
                {
                    a.Type = ext.Type;
                    a.Format = ext.Format;
                }
                list.Add(a);
            }
            if (list.Count > 0)
                list.Save();
        }

        /// <summary>
        /// Deletes assets and (with deleteFiles) their source files; with silent no question is
        /// asked.
        /// </summary>
        public static void DeleteAssetWithSource(CasObjectCollection assets, bool deleteFiles, bool ask)
        {
            if (assets == null)
                return;
            IApplicationInformer informer = ServiceLocator.GetService<IApplicationInformer>();
            foreach (CasObject obj in assets.ToArray())
            {
                if (obj == null || obj.ObjectType != CasObjectType.Asset)
                    continue;
                string path = null;
                if (deleteFiles)
                {
                    if (obj.Metadata == null)
                        obj.LoadMetadata();
                    path = obj.Metadata == null ? null : obj.Metadata.GetFullPath();
                }
                if (ask && informer != null
                    && informer.MsgBox(null, CasStatics.ApplicationName, string.Format(CasLang.PredefinedLang.strDelSmth, obj.ObjectName), System.Windows.Forms.MessageBoxButtons.YesNo) != System.Windows.Forms.DialogResult.Yes)
                    continue;
                obj.Delete(false);
                if (!string.IsNullOrEmpty(path))
                    MtsFileHelper.DeleteFile(path);
            }
        }
    }
}
