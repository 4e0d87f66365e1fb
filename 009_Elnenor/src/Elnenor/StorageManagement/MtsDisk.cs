/*
 * Describes one disk's identity, capacity and sharing details, and works out how much of its free
 * space can be used. Usable free space is free space minus two reserves, the temp size and the
 * unusable size, each read either as bytes or as a percent of total size. The class also acts as
 * an IComparer whose sort mode comes from the comparer instance's own SortBy, so callers set
 * SortBy on the instance they pass to a sort. The links to the owning disk set and server, the
 * buffers and the move lists are NonSerialized and are not carried through binary serialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Elnenor.Win32.Network;
using Elnenor.Library.Enums;

namespace Elnenor.StorageManagement
{
    /// <summary>
    /// The MtsDisk class discribe the data structure of one independent disk
    /// </summary>
    [Serializable()]
    public class MtsDisk : IComparer<MtsDisk>
    {
        /// <summary>
        /// The class's default constructor
        /// </summary>
        public MtsDisk()
        {
            // The move lists start empty rather than null so they can be filled at once; binary
            // deserialization does not run this constructor, so after it these NonSerialized lists
            // are null.
            GUID = Guid.NewGuid().ToString();
            this.MoveSourceList = new ArrayList();
            this.MoveProxyList = new ArrayList();
            this.MoveDoubleCopySourceList = new ArrayList();
            this.MoveDoubleCopyProxyList = new ArrayList();
        }

        /// <summary>
        /// Indicate if the disk is control by the tape library
        /// </summary>
        public bool ControlByTapeLibrary { get; set; }

        public bool ReplicationEnabled { get; set; }

        #region property members

        string m_Name;                                  // The disk drive letter
        string m_Alias;                                 // The alias you added to the disk. It can be NULL
        string m_VolumeName;                            // Volume name of the disk        
        long m_FreeSpace;                               // The disk free space
        long m_TotalSize;                               // The disk total size
        long m_ElnenorFilesSize;                          // The size of elnenor files on the disk
        long m_ElnenorFileSizeForThisProject = 0;         // The size of elnenor files on the disk which belong to one project             
        long m_UsedSpace;                               // The disk used space
        /// <summary>
        /// This and m_TempSize both start at 1 with their percent flags true, so a new disk holds
        /// back 1% of TotalSize for each, 2% in all.
        /// </summary>
        long m_UnusableSize = 1;                        // The size of system reserved space. It can be a absolutive size of disk space or percent value of disk space. 
        long m_TempSize = 1;                            // Reserved. It can be a absolutive size of disk space or percent value of disk space. 
        MtsDiskState m_DiskState;                       // The disk's state
        bool m_blnTemSizePercent = true;                // Indicate the TempSize is the absolutive size or percent value of disk space
        bool m_blnUnsablePercent = true;                // Indicate the UnusableSize is the absolutive size or percent value of disk space
        /// <summary>
        /// The owner links below are left null after binary deserialization.
        /// </summary>
        [NonSerialized]
        MtsDiskSet m_OwnerDiskSet;                      // The disk set the disk belong to
        [NonSerialized]
        MtsArchiverServerInfo m_OwnerServer;            // The disk's computer
        string m_GUID;                                  // Indifier
        long m_SerialNumber;                            // The volume serial number
        long m_OSSerialNumber;                          // serial number of the operating system
        int m_Order;                                    // reserved
        ShareType m_Share;                              // reserved
        string m_ShareName;                             // reserved
        string m_driveFormat;                           // reserved
        MtsDiskType m_Type;                             // reserved
        MtsSortBy m_SortBy;                             // reserved

        [NonSerialized]
        long m_ArchiveBuffer;                       // reserved
        [NonSerialized]
        long m_MoveBuffer;                          // reserved
        [NonSerialized]
        ArrayList m_MoveSourceList;                 // reserved
        [NonSerialized]
        ArrayList m_MoveProxyList;                  // reserved
        [NonSerialized]
        ArrayList m_MoveDoubleCopySourceList;       // reserved
        [NonSerialized]
        ArrayList m_MoveDoubleCopyProxyList;        // reserved
        bool m_projectFolderExists;                 // reserved
        string m_IP;                                // reserved
        string m_SecurityUser;                      // reserved
        string m_ShareUser;                         // reserved
        string m_SharedUserPWD;                     // reserved
        string m_ProjectShareName;                  // reserved
        #endregion

        #region properties
        public string ProjectShareName
        {
            get
            {
                return m_ProjectShareName;
            }
            set
            {
                m_ProjectShareName = value;
            }
        }

        public string SecurityUser
        {
            get
            {
                return m_SecurityUser;
            }
            set
            {
                m_SecurityUser = value;
            }
        }

        public string ShareUser
        {
            get
            {
                return m_ShareUser;
            }
            set
            {
                m_ShareUser = value;
            }
        }

        public string ShareUserPWD
        {
            get
            {
                return m_SharedUserPWD;
            }
            set
            {
                m_SharedUserPWD = value;
            }
        }

        public string OnwerIP
        {
            get
            {
                return m_IP;
            }
            set
            {
                m_IP = value;
            }
        }

        public MtsDiskType Type
        {
            get
            {
                return m_Type;
            }
            set
            {
                m_Type = value;
            }
        }

        /// <summary>
        /// The kind of storage behind the disk: a plain disk, or a pool (SmartPool) whose projects
        /// each get a folder named by the project GUID.
        /// </summary>
        public CasArchiveDiskSubType SubType { get; set; }

        /// <summary>
        /// With no share name set, one is built from the volume name and the drive name without
        /// colons: VolumeName "Data" and Name "E:" give "Data (E)". Setting null or empty brings
        /// this fallback back.
        /// </summary>
        public string ShareName
        {
            get
            {
                if (string.IsNullOrEmpty(m_ShareName))
                {
                    return VolumeName + " (" + Name.Replace(":", "") + ")";
                }
                return m_ShareName;
            }
            set
            {
                m_ShareName = value;
            }
        }

        public string DriveFormat
        {
            get
            {
                return m_driveFormat;
            }
            set
            {
                m_driveFormat = value;
            }
        }

        public long ArchiveBuffer
        {
            get
            {
                return m_ArchiveBuffer;
            }
            set
            {
                m_ArchiveBuffer = value;
            }
        }

        public long MoveBuffer
        {
            get
            {
                return m_MoveBuffer;
            }
            set
            {
                m_MoveBuffer = value;
            }
        }

        public ArrayList MoveSourceList
        {
            get
            {
                return m_MoveSourceList;
            }
            set
            {
                m_MoveSourceList = value;
            }
        }

        public ArrayList MoveDoubleCopySourceList
        {
            get
            {
                return m_MoveDoubleCopySourceList;
            }
            set
            {
                m_MoveDoubleCopySourceList = value;
            }
        }

        public ArrayList MoveProxyList
        {
            get
            {
                return m_MoveProxyList;
            }
            set
            {
                m_MoveProxyList = value;
            }
        }

        public ArrayList MoveDoubleCopyProxyList
        {
            get
            {
                return m_MoveDoubleCopyProxyList;
            }
            set
            {
                m_MoveDoubleCopyProxyList = value;
            }
        }

        public long SerialNumber
        {
            get
            {
                return m_SerialNumber;
            }
            set
            {
                m_SerialNumber = value;
            }
        }

        public long OSSerialNumber
        {
            get
            {
                return m_OSSerialNumber;
            }
            set
            {
                m_OSSerialNumber = value;
            }
        }

        public bool ProjectFolderExists
        {
            get
            {
                return m_projectFolderExists;
            }
            set
            {
                m_projectFolderExists = value;
            }
        }

        public MtsSortBy SortBy
        {
            get
            {
                return m_SortBy;
            }
            set
            {
                m_SortBy = value;
            }
        }

        /// <summary>
        /// Chooses how UnusableSizeShowVal reads UnusableSize; true by default.
        /// </summary>
        public bool UnusableIsPercent
        {
            get
            {
                return m_blnUnsablePercent;
            }
            set
            {
                m_blnUnsablePercent = value;
            }
        }

        public bool TempSizeIsPercent
        {
            get
            {
                return m_blnTemSizePercent;
            }
            set
            {
                m_blnTemSizePercent = value;
            }
        }

        public ShareType Share
        {
            get
            {
                return m_Share;
            }
            set
            {
                m_Share = value;
            }
        }

        public int Order
        {
            get
            {
                return m_Order;
            }
            set
            {
                m_Order = value;
            }
        }

        public string GUID
        {
            get
            {
                return m_GUID;
            }
            set
            {
                m_GUID = value;
            }
        }

        public MtsArchiverServerInfo OwnerServer
        {
            get
            {
                return m_OwnerServer;
            }
            set
            {
                m_OwnerServer = value;
            }
        }

        public MtsDiskSet OwnerDiskSet
        {
            get
            {
                return m_OwnerDiskSet;
            }
            set
            {
                m_OwnerDiskSet = value;
            }
        }

        public MtsDiskState State
        {
            get
            {
                return m_DiskState;
            }
            set
            {
                m_DiskState = value;
            }
        }

        /// <summary>
        /// FreeSpace minus both reserves in bytes, floored at zero. Example: TotalSize 1000,
        /// FreeSpace 300 and both reserves at 1% give 300 − 10 − 10 = 280; with FreeSpace 15 the
        /// difference is −5, so 0 is returned.
        /// </summary>
        public long UsableFreeSpace
        {
            get
            {
                long ufs = FreeSpace;
                ufs -= TempSizeShowVal;
                ufs -= UnusableSizeShowVal;
                if (ufs >= 0)
                    return ufs;
                return 0;
            }
        }

        public string VolumeName
        {
            get
            {
                return m_VolumeName;
            }
            set
            {
                m_VolumeName = value;
            }
        }

        /// <summary>
        /// The getter derives the value from TotalSize minus FreeSpace.
        /// </summary>
        public long UsedSpace
        {
            get
            {
                return m_TotalSize - m_FreeSpace;
            }
            set
            {
                m_UsedSpace = value;
            }
        }

        /// <summary>
        /// Can go negative if ElnenorFileSize exceeds the derived used space.
        /// </summary>
        public long UsedSpaceWithoutElnenorFiles
        {
            get
            {
                return UsedSpace - ElnenorFileSize;
            }
        }

        public string Alias
        {
            get
            {
                return m_Alias;
            }
            set
            {
                m_Alias = value;
            }
        }

        public long ElnenorFileSize
        {
            get
            {
                return m_ElnenorFilesSize;
            }
            set
            {
                m_ElnenorFilesSize = value;
            }
        }

        public long ElnenorFileSizeForThisProject
        {
            get
            {
                return m_ElnenorFileSizeForThisProject;
            }
            set
            {
                m_ElnenorFileSizeForThisProject = value;
            }
        }

        public long TempSize
        {
            get
            {
                return m_TempSize;
            }
            set
            {
                m_TempSize = value;
            }
        }

        /// <summary>
        /// TempSize in bytes: returned as given when it is not a percent, otherwise TempSize ×
        /// TotalSize / 100 with integer division, so 5 and 2,050 give 102.
        /// </summary>
        public long TempSizeShowVal
        {
            get
            {
                if (!TempSizeIsPercent)
                    return TempSize;
                return (TempSize * TotalSize / 100);
            }
        }

        public long UnusableSize
        {
            get
            {
                return m_UnusableSize;
            }
            set
            {
                m_UnusableSize = value;
            }
        }

        /// <summary>
        /// Same rule as TempSizeShowVal, driven by UnusableIsPercent: 1% of 999 gives 9 after
        /// truncation.
        /// </summary>
        public long UnusableSizeShowVal
        {
            get
            {
                if (!UnusableIsPercent)
                    return UnusableSize;
                return (UnusableSize * TotalSize / 100);
            }
        }

        public long TotalSize
        {
            get
            {
                return m_TotalSize;
            }
            set
            {
                m_TotalSize = value;
            }
        }

        public long FreeSpace
        {
            get
            {
                return m_FreeSpace;
            }
            set
            {
                m_FreeSpace = value;
            }
        }

        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }
        #endregion

        /// <summary>
        /// Difine the total order of disk on the media server
        /// </summary>
        /// <returns>The disk uniform order</returns>
        private int getTotalOrder()
        {
            // Each server takes a block of 100: a server Order of 2 and a disk Order of 5 give
            // 305, and a disk with no server sorts as if its server's Order were 0, giving 105.
            if (OwnerServer != null)
                return ((OwnerServer.Order + 1) * 100) + Order;
            else
                return 100 + Order;
        }

        #region IComparer<MtsDisk> Members

        /// <summary>
        /// The sort mode is this comparer's own m_SortBy, not x's or y's. Order and TotalOrder sort
        /// ascending; Total and FreeSize swap the operands so larger disks come first. Any other
        /// mode returns 0 and treats all disks as equal.
        /// </summary>
        public int Compare(MtsDisk x, MtsDisk y)
        {
            switch (m_SortBy)
            {
                case MtsSortBy.Order:
                    return x.Order.CompareTo(y.Order);
                case MtsSortBy.Total:
                    return y.TotalSize.CompareTo(x.TotalSize);
                case MtsSortBy.FreeSize:
                    return y.UsableFreeSpace.CompareTo(x.UsableFreeSpace);
                case MtsSortBy.TotalOrder:
                    return x.getTotalOrder().CompareTo(y.getTotalOrder());
            }
            return 0;
        }

        #endregion

        /// <summary>
        /// Uses the drive name, or the type name when that is null or empty.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(m_Name))
            {
                return base.ToString();
            }

            return m_Name;
        }
        /// <summary>
        /// Check whether the disk is formatted by XenData
        /// </summary>
        /// <returns></returns>
        public bool IsXenDataDisk()
        {
            // Looks for a fixed marker in DriveFormat, case-sensitive, and failing that for the
            // same marker in the lower-cased VolumeName.
            bool isXen = DriveFormat != null && DriveFormat.Contains("XenData");

            if (!isXen && VolumeName != null && VolumeName.ToLowerInvariant().Contains("xendata"))
                isXen = true;
            return isXen;
        }

        /// <summary>
        /// Check whether the drive is above to a RDX drive
        /// </summary>
        /// <returns></returns>
        public bool IsRDX()
        {
            // True only when SerialNumber holds long.MaxValue; every other serial, including 0,
            // gives false.
            return SerialNumber == long.MaxValue;
        }
    }
}
