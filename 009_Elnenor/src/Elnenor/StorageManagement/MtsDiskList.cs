/*
 * A serializable list of MtsDisk that finds disks by GUID, serial number or name prefix, picks a
 * disk by free space or availability, and inserts disks in order. It also builds joined strings
 * and sums space figures over its disks. Several members call ReOrder, which sorts this list in
 * place, so calling them changes the order every other holder of the list sees. MoveUp and
 * MoveDown swap Order values with a neighbour and then re-sort by Order. IsAllDiskRemoved also
 * asks the project's database whether files remain on each disk.
 */
using System;
using System.Collections.Generic;
using Elnenor.Library.Enums;
using Elnenor.Library;

namespace Elnenor.StorageManagement
{
    [Serializable()]
    public class MtsDiskList : List<MtsDisk>
    {
        /// <summary>
        /// Starts from a new MtsDisk whose FreeSpace is -1, but compares UsableFreeSpace, so a
        /// listed disk replaces it only when its UsableFreeSpace is larger than the seed's. If none
        /// qualifies, including on an empty list, that seed disk is returned, never null. The
        /// strict &gt; keeps the earlier disk on a tie.
        /// </summary>
        public MtsDisk GetDiskByFreeSpace()
        {
            MtsDisk res = new MtsDisk();
            res.FreeSpace = -1;
            MtsDisk current = null;
            for (int i = 0; i < this.Count; i++)
            {
                current = this[i];
                if (current.UsableFreeSpace > res.UsableFreeSpace)
                    res = current;
            }
            return res;
        }

        /// <summary>
        /// Same seed-and-scan as GetDiskByFreeSpace, except that only disks in the Active state can
        /// replace the seed.
        /// </summary>
        public MtsDisk GetDiskByFreeSpaceFromActives()
        {
            MtsDisk res = new MtsDisk();
            res.FreeSpace = -1;
            MtsDisk current = null;
            for (int i = 0; i < this.Count; i++)
            {
                current = this[i];
                if (current.State == MtsDiskState.Active && current.UsableFreeSpace > res.UsableFreeSpace)
                    res = current;
            }
            return res;
        }

        /// <summary>
        /// Uses a case-sensitive string comparison on GUID and stops at the first match.
        /// </summary>
        public MtsDisk this[string GUID]
        {
            get
            {
                MtsDisk disk = null;
                for (int i = 0; i < this.Count; i++)
                {
                    disk = this[i];
                    if (disk.GUID == GUID)
                        return disk;
                }
                // No disk has this GUID.
                return null;
            }
            set
            {
                // Only replaces an existing entry: an unknown GUID leaves the list unchanged and
                // never adds the value.
                int index = this.FindIndex(d => d.GUID == GUID);
                if (index >= 0)
                    this[index] = value;
            }
        }


        public MtsDisk GetAvalaibleOfflineDisk(CasObject obj, bool checkRule, bool checkOnlineState)
        {
            MtsDisk disk = null;
            // Sorts the whole list in place by FreeSize first, so the first disk that passes the
            // checks below wins.
            this.ReOrder(MtsSortBy.FreeSize);
            for (int i = 0; i < this.Count; i++)
            {
                disk = this[i];
                if (disk.State == MtsDiskState.Active)
                {
                    // When checkOnlineState is false, the owner server's state is ignored.
                    if (!checkOnlineState || !MtsArchiverServerInfo.IsNullOrOffline(disk.OwnerServer))
                    {
                        if (checkRule)
                        {
                            // A disk set with no Condition accepts every object, and OwnerDiskSet
                            // must be set when checkRule is true.
                            if (disk.OwnerDiskSet.Condition == null || disk.OwnerDiskSet.Condition.CheckRule(obj))
                                return disk;
                        }
                        else
                            return disk;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matches when the given Name starts with the disk's name, ignoring case. The first disk
        /// in list order wins, so a disk named "Disk1" matches "Disk10" if it comes before
        /// "Disk10".
        /// </summary>
        [Obsolete()]
        public MtsDisk GetDiskByName(string Name)
        {
            MtsDisk disk = null;
            for (int i = 0; i < this.Count; i++)
            {
                disk = this[i];
                if (Name.ToLower().StartsWith(disk.Name.ToLower()))
                    return disk;
            }
            return null;

        }

        public MtsDisk GetDiskBySerialNumber(long serialNumber)
        {
            MtsDisk disk = null;
            for (int i = 0; i < this.Count; i++)
            {
                disk = this[i];
                if (disk.SerialNumber == serialNumber)
                    return disk;
            }
            return null;

        }

        /// <summary>
        /// Inserts before the first disk with a larger Order and appends when none is larger. Equal
        /// orders go after the existing ones: with orders [0,2,2,5], a new disk of Order 2 lands at
        /// index 3. The list stays sorted only if it was sorted by Order beforehand.
        /// </summary>
        public void AddInOrder(MtsDisk disc)
        {
            int numero = this.Count;
            MtsDisk current = null;
            for (int i = 0; i < this.Count; i++)
            {
                current = this[i];
                if (disc.Order < current.Order)
                {
                    numero = i;
                    break;
                }
            }
            this.Insert(numero, disc);
        }

        public void AddInServerOrder(MtsDisk disc)
        {
            int numero = this.Count;
            MtsDisk current = null;
            for (int i = 0; i < this.Count; i++)
            {
                current = this[i];
                // Any comparison involving a null owner server is skipped, so a disk with no owner
                // server is appended at the end.
                if (current.OwnerServer != null && disc.OwnerServer != null && disc.OwnerServer.Order < current.OwnerServer.Order)
                {
                    numero = i;
                    break;
                }
            }
            this.Insert(numero, disc);
        }

        public string GetDiskAllGUID()
        {
            MtsDisk disk;
            string str = string.Empty;
            for (int i = 0; i < this.Count; i++)
            {
                disk = this[i];
                // Each GUID is preceded by ";" and the leading separator is kept, giving ";a;b".
                // An empty list gives an empty string.
                str = str + ";" + disk.GUID;
            }
            return str;

        }

        /// <summary>
        /// Builds an OR expression on M.Value_Number, one term per disk's serial number, such as
        /// "M.Value_Number = 7 OR M.Value_Number = 9".
        /// </summary>
        public string GetDiskSerialNumberForSearch()
        {
            MtsDisk disk;
            string str = string.Empty;
            for (int i = 0; i < this.Count; i++)
            {
                disk = this[i];
                str = str + " OR M.Value_Number = " + disk.SerialNumber.ToString();
            }
            // Removes the 4-character " OR " prefix of the first term. For an empty list,
            // long.MinValue stands as the value so the expression still has one condition.
            if (str.Length > 3)
                str = str.Remove(0, 4);
            else
                str = string.Concat("M.Value_Number = " + long.MinValue.ToString());

            return str;
        }


        /// <summary>
        /// Joins every disk name with "-" and drops the leading dash, so disks "A" and "B" give
        /// "A-B".
        /// </summary>
        public string GetDiskAllDiskName()
        {
            MtsDisk disk;
            string str = string.Empty;
            for (int i = 0; i < this.Count; i++)
            {
                disk = this[i];
                str = str + "-" + disk.Name;
            }
            if (str.Length > 0)
                str = str.Remove(0, 1);

            return str;
        }

        public string GetDiskAllActiveDiskName()
        {
            MtsDisk disk = null;
            string str = string.Empty;
            for (int i = 0; i < this.Count; i++)
            {
                disk = this[i];
                // Only Active disks are included. The leading-dash removal works as in
                // GetDiskAllDiskName.
                if (disk.State == MtsDiskState.Active)
                    str = str + "-" + disk.Name;
            }
            if (str.Length > 0)
                str = str.Remove(0, 1);

            return str;
        }

        public string GetDiskAllActiveOrSuspendDiskName()
        {
            MtsDisk disk = null;
            string str = string.Empty;
            for (int i = 0; i < this.Count; i++)
            {
                disk = this[i];
                // Suspend disks are included alongside Active ones.
                if (disk.State == MtsDiskState.Active || disk.State == MtsDiskState.Suspend)
                    str = str + "-" + disk.Name;
            }
            if (str.Length > 0)
                str = str.Remove(0, 1);

            return str;
        }

        /// <summary>
        /// Returns the first disk whose Order equals order, or null if none does.
        /// </summary>
        private MtsDisk getDiskByOrder(int order)
        {
            MtsDisk disk = null;
            for (int i = 0; i < this.Count; i++)
            {
                disk = this[i];
                if (disk.Order == order)
                    return disk;
            }
            return null;
        }

        public bool MoveUp(MtsDisk disc)
        {
            // Order 0 is already the top position.
            if (disc.Order == 0)
                return false;

            // Swapping needs a disk holding exactly Order-1. A gap in the Order values makes this
            // return false without changing anything.
            MtsDisk other = this.getDiskByOrder(disc.Order - 1);
            if (other != null)
            {
                other.Order = other.Order + 1;
                disc.Order = disc.Order - 1;
                this.ReOrder(MtsSortBy.Order);
                return true;
            }
            return false;
        }

        public bool MoveDown(MtsDisk disc)
        {
            // With Orders 0..Count-1, the last disk passes this guard, but getDiskByOrder(Count)
            // then finds nothing and false is returned.
            if (disc.Order == this.Count)
                return false;

            MtsDisk other = this.getDiskByOrder(disc.Order + 1);
            if (other != null)
            {
                other.Order = other.Order - 1;
                disc.Order = disc.Order + 1;
                this.ReOrder(MtsSortBy.Order);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sums space figures only over disks that are neither Removing nor Removed.
        /// </summary>
        public MtsStorageStatusInfo GetStatusInfo()
        {
            MtsStorageStatusInfo Info = new MtsStorageStatusInfo();
            MtsDisk disk;
            for (int i = 0; i < this.Count; i++)
            {
                disk = this[i];
                if ((disk.State != MtsDiskState.Removing) && (disk.State != MtsDiskState.Removed))
                {
                    // A percentage is taken of TotalSize: TempSize 10 with TotalSize 500 adds 50.
                    // UnusableSize below follows the same rule.
                    Info.TempSpace += disk.TempSizeIsPercent ? disk.TempSize * disk.TotalSize / 100 : disk.TempSize;
                    Info.ElnenorFiles += disk.ElnenorFileSize;
                    Info.ElnenorFilesForThisProject += disk.ElnenorFileSizeForThisProject;
                    Info.UsedSpace += disk.UsedSpace;
                    Info.UsableFreeSpace += disk.UsableFreeSpace;
                    Info.UnusableArea += disk.UnusableIsPercent ? disk.UnusableSize * disk.TotalSize / 100 : disk.UnusableSize;
                    Info.Total += disk.TotalSize;
                }
            }
            return Info;
        }

        /// <summary>
        /// Returns true on an empty list, or when every disk not in the Removed state shows no
        /// files for this project. The database query runs only when ElnenorFileSizeForThisProject
        /// is 0.
        /// </summary>
        public bool IsAllDiskRemoved(MLProject project)
        {
            MtsDisk disk = null;
            for (int i = 0; i < this.Count; i++)
            {
                disk = this[i];
                if (disk.State != MtsDiskState.Removed)
                {
                    //disco ainda tem arquivos? verificar elnenor
                    if (disk.ElnenorFileSizeForThisProject > 0)
                        return false;
                    if (project.Database.HasFilesOnArchiveDisk(disk.SerialNumber))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A null list is ignored. The foreach casts each element to MtsDisk, so an element of
        /// another type throws InvalidCastException part way through.
        /// </summary>
        public void AddRange(System.Collections.ArrayList list)
        {
            if (list == null)
                return;
            foreach (MtsDisk disk in list)
                this.Add(disk);
        }

        public void ReOrder(MtsSortBy sortby)
        {
            // A fresh MtsDisk serves only as the comparer, with SortBy choosing the key. List.Sort
            // is not stable, so disks with equal keys may change places.
            MtsDisk comp = new MtsDisk();
            comp.SortBy = sortby;
            this.Sort(comp);
        }


    }
}
