using System;
using System.Collections.Generic;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Servers;
using Elnenor.Utility;

namespace Elnenor.StorageManagement
{
    /// <summary>
    /// Space figures of a disk, a disk set or all of them, in bytes. As a comparer it puts the
    /// largest Total first.
    /// </summary>
    [Serializable]
    public class MtsStorageStatusInfo : IComparer<MtsStorageStatusInfo>
    {
        public long Total;
        public long UsedSpace;
        public long UsableFreeSpace;
        public long TempSpace;
        public long UnusableArea;
        public long ElnenorFiles;
        public long ElnenorFilesForThisProject;

        public int Compare(MtsStorageStatusInfo x, MtsStorageStatusInfo y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (x == null) return 1;
            if (y == null) return -1;
            return y.Total.CompareTo(x.Total);
        }

        public override string ToString()
        {
            return UsedSpace + " / " + Total;
        }
    }

    /// <summary>
    /// An archive server (MAS) of a project: its name and address, the credentials its shares
    /// are reached with, its disks, and how many clients it serves at once. It is stored with the
    /// project; the live connection to it is looked up in the application's talker.
    /// </summary>
    [Serializable]
    public class MtsArchiverServerInfo
    {
        /// <summary>The port archive servers listen on.</summary>
        public const int MASPort = 6212;

        private MtsDiskList m_DiskList = new MtsDiskList();

        public MtsArchiverServerInfo()
        {
            GUID = Guid.NewGuid().ToString();
            ClientLimit = 0;
        }

        public MtsArchiverServerInfo(string name, string ip)
            : this()
        {
            Name = name;
            IP = ip;
        }

        public string GUID { get; set; }

        /// <summary>The server's full computer name.</summary>
        public string Name { get; set; }

        public string IP { get; set; }

        public int Order { get; set; }

        /// <summary>Most clients served at once; 0 for no limit.</summary>
        public int ClientLimit { get; set; }

        public CasNetConnParam ConnParam { get; set; }

        /// <summary>The server's disks; each disk's OwnerServer points back here.</summary>
        public MtsDiskList DiskList
        {
            get { return m_DiskList; }
            set
            {
                m_DiskList = value;
                LinkDisks();
            }
        }

        /// <summary>Points every disk's OwnerServer at this server (after loading or copying).</summary>
        public void LinkDisks()
        {
            if (m_DiskList == null)
                return;
            foreach (MtsDisk d in m_DiskList)
                d.OwnerServer = this;
        }

        /// <summary>
        /// The application's live connection to this server (by name, then by address, on the
        /// archive server port), or null when it is not connected.
        /// </summary>
        public ElnenorConnection OwnerConnection
        {
            get
            {
                IApplicationInformer informer = Elnenor.MAM.Services.ServiceLocator.GetService<IApplicationInformer>();
                CasTalker talker = informer == null ? null : informer.Talker;
                if (talker == null)
                    return null;
                ElnenorConnection c = null;
                if (!string.IsNullOrEmpty(Name))
                    c = talker.Contains(Name, MASPort);
                if (c == null && !string.IsNullOrEmpty(IP))
                    c = talker.Contains(IP, MASPort);
                return c;
            }
        }

        /// <summary>True when there is no server or it has no live connection.</summary>
        public static bool IsNullOrOffline(MtsArchiverServerInfo server)
        {
            if (server == null)
                return true;
            ElnenorConnection c = server.OwnerConnection;
            if (c == null || c.ConnInfoEx == null)
                return true;
            try
            {
                return !c.Online;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>A deep copy (disks included), with the disks pointing at the copy.</summary>
        public MtsArchiverServerInfo Clone()
        {
            MtsArchiverServerInfo copy = (MtsArchiverServerInfo)MtsConverter.ToObject(MtsConverter.ToByteArray(this));
            copy.LinkDisks();
            return copy;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The archive servers of a project.
    /// </summary>
    [Serializable]
    public class MtsArchiverServerInfoList : List<MtsArchiverServerInfo>
    {
        public MtsArchiverServerInfo this[string name]
        {
            get
            {
                foreach (MtsArchiverServerInfo s in this)
                    if (string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(s.GUID, name, StringComparison.OrdinalIgnoreCase))
                        return s;
                return null;
            }
        }

        /// <summary>
        /// The entry of the machine this runs on (by full name, then address), added when the
        /// machine is not listed yet.
        /// </summary>
        public MtsArchiverServerInfo OwnServerInfo
        {
            get
            {
                foreach (MtsArchiverServerInfo s in this)
                    if (string.Equals(s.Name, CasServersStatics.FULL_COMPUTER_NAME, StringComparison.OrdinalIgnoreCase))
                        return s;
                foreach (MtsArchiverServerInfo s in this)
                    if (!string.IsNullOrEmpty(s.IP) && s.IP == CasServersStatics.IP)
                        return s;
                MtsArchiverServerInfo own = new MtsArchiverServerInfo(CasServersStatics.FULL_COMPUTER_NAME, CasServersStatics.IP);
                own.Order = Count;
                Add(own);
                return own;
            }
        }

        /// <summary>The disks of all servers.</summary>
        public MtsDiskList GetAllDisk()
        {
            MtsDiskList all = new MtsDiskList();
            foreach (MtsArchiverServerInfo s in this)
                if (s.DiskList != null)
                    all.AddRange(s.DiskList);
            return all;
        }

        public MtsDisk GetDiskBySerialNumber(long serialNumber)
        {
            foreach (MtsArchiverServerInfo s in this)
            {
                if (s.DiskList == null)
                    continue;
                MtsDisk d = s.DiskList.GetDiskBySerialNumber(serialNumber);
                if (d != null)
                    return d;
            }
            return null;
        }

        public MtsDisk GetDiskByGUID(string guid)
        {
            foreach (MtsArchiverServerInfo s in this)
            {
                if (s.DiskList == null)
                    continue;
                MtsDisk d = s.DiskList[guid];
                if (d != null)
                    return d;
            }
            return null;
        }

        /// <summary>
        /// The active disk with the most usable free space that can take the object's files (and
        /// its proxy, with withProxy), on a server that is online; null when none fits.
        /// </summary>
        public MtsDisk GetDiskByFreeSpace(CasObject obj, bool withProxy)
        {
            long need = 0;
            if (obj != null && obj.Metadata != null)
            {
                need = obj.Metadata.GetLong((int)CasMetadataEnum.FileSize);
                if (withProxy)
                    need += obj.Metadata.GetLong((int)FieldID.ArchiveProxyByteSize);
            }
            MtsDisk best = null;
            foreach (MtsArchiverServerInfo s in this)
            {
                if (s.DiskList == null || MtsArchiverServerInfo.IsNullOrOffline(s))
                    continue;
                foreach (MtsDisk d in s.DiskList)
                {
                    if (d.State != MtsDiskState.Active || d.UsableFreeSpace < need)
                        continue;
                    if (best == null || d.UsableFreeSpace > best.UsableFreeSpace)
                        best = d;
                }
            }
            return best;
        }

        /// <summary>The disk for the object's proxies, with the object's project's disk sets.</summary>
        public MtsDisk GetProxyDisk(CasObject obj)
        {
            MtsDiskSetList sets = obj == null || obj.OwnerProject == null ? null : obj.OwnerProject.ArchiveProject.DiskSetList;
            return GetProxyDisk(obj, sets);
        }

        /// <summary>
        /// The disk for proxies: the proxy set's best disk when the project has one, else the disk
        /// with most free space.
        /// </summary>
        public MtsDisk GetProxyDisk(CasObject obj, MtsDiskSetList sets)
        {
            MtsDiskSet proxySet = sets == null ? null : sets[MtsStorageManagementKeys.ProxyDiskSetGUID];
            if (proxySet != null && proxySet.DiskList != null && proxySet.DiskList.Count > 0)
            {
                MtsDisk d = proxySet.DiskList.GetDiskByFreeSpaceFromActives();
                if (d != null && d.OwnerServer != null)
                    return d;
            }
            return GetDiskByFreeSpace(obj, false);
        }
    }
}
