/*
 * A serializable list of MtsDiskSet. It can create the five system sets and look up sets by GUID,
 * directly or through shortcut properties. It also picks a target disk across sets for an object,
 * searches sets by name to gather their disks, and collects per-set status info. GetTopActiveDisc
 * mutates shared state: it re-sorts each set's disk list and lowers the chosen disk's
 * ArchiveBuffer.
 */
using System;
using System.Collections.Generic;
using Elnenor.Library;
using Elnenor.Library.Enums;
using System.Collections;

namespace Elnenor.StorageManagement
{
    [Serializable()]
    public class MtsDiskSetList : List<MtsDiskSet>
    {

        /// <summary>
        /// Creates Primary, Secondary, Archive, HSM and Proxy with Orders 0 to 4, all marked
        /// IsSystem. HSM takes the offline GUID, so its IsOfflineSet is true.
        /// </summary>
        public static MtsDiskSetList CreateSystemDiskSets()
        {
            MtsDiskSetList list = new MtsDiskSetList();
            MtsDiskSet primary = new MtsDiskSet();
            primary.Name = "Primary";
            primary.GUID = Elnenor.Library.MtsStorageManagementKeys.PrimaryDiskSetGUID;
            primary.IsSystem = true;
            primary.Order = 0;

            MtsDiskSet secondary = new MtsDiskSet();
            secondary.Name = "Secondary";
            secondary.GUID = Elnenor.Library.MtsStorageManagementKeys.SecondaryDiskSetGUID;
            secondary.IsSystem = true;
            secondary.Order = 1;

            MtsDiskSet archive = new MtsDiskSet();
            archive.Name = "Archive";
            archive.GUID = Elnenor.Library.MtsStorageManagementKeys.ArchiveDiskSetGUID;
            archive.IsSystem = true;
            archive.Order = 2;

            MtsDiskSet hsm = new MtsDiskSet();
            hsm.Name = "HSM";
            hsm.GUID = Elnenor.Library.MtsStorageManagementKeys.OfflineDiskSetGUID;
            hsm.IsSystem = true;
            hsm.Order = 3;

            MtsDiskSet proxy = new MtsDiskSet();
            proxy.Name = "Proxy";
            proxy.GUID = Elnenor.Library.MtsStorageManagementKeys.ProxyDiskSetGUID;
            proxy.IsSystem = true;
            proxy.Order = 4;

            list.Add(primary);
            list.Add(secondary);
            list.Add(archive);
            list.Add(hsm);
            list.Add(proxy);

            return list;
        }

        /// <summary>
        /// Recupera um disco ativo de forma ordenada
        /// </summary>
        /// <returns></returns>
        public MtsDisk GetTopActiveDisc(CasObject obj, bool checkRule)
        {
            // Visits sets in list order, skipping offline and proxy sets and, when checkRule is
            // true, sets whose Condition rejects obj. A set with no Condition always passes.
            MtsDiskSet set = null;
            MtsDisk disk = null;
            //Primeiro por disc set
            for (int j = 0; j < this.Count; j++)
            {
                set = this[j];
                if (set.IsOfflineSet || set.IsProxySet) //offline e proxy?
                    continue;

                if (!checkRule || set.Condition == null || set.Condition.CheckRule(obj))
                {
                    // Each set's disks are sorted in place by TotalOrder, so the first fitting
                    // disk in that order is taken.
                    set.DiskList.ReOrder(MtsSortBy.TotalOrder);
                    for (int i = 0; i < set.DiskList.Count; i++)
                    {
                        disk = set.DiskList[i];
                        // ArchiveBuffer must be strictly larger than the object's size.
                        if (!MtsArchiverServerInfo.IsNullOrOffline(disk.OwnerServer) && disk.State == MtsDiskState.Active
                            && disk.ArchiveBuffer > obj.TotalFileLength)
                        {
                            // Reserves the space, so later calls see less room. With a buffer of
                            // 100, a 30-unit object leaves 70, and a 70-unit object would then be
                            // refused because 70 > 70 fails.
                            disk.ArchiveBuffer -= obj.TotalFileLength;
                            return disk;
                        }
                    }
                }
            }
            // No online, active disk with enough buffer in any eligible set.
            return null;
        }

        /// <summary>
        /// Case-sensitive GUID lookup. The setter only replaces an existing set and never adds one.
        /// </summary>
        public MtsDiskSet this[string GUID]
        {
            get
            {
                MtsDiskSet disk = null;
                for (int i = 0; i < this.Count; i++)
                {
                    disk = this[i];
                    if (disk.GUID == GUID)
                        return disk;
                }
                return null;
            }
            set
            {
                int index = this.FindIndex(ds => ds.GUID == GUID);
                if (index >= 0)
                    this[index] = value;
            }
        }

        /// <summary>
        /// Each shortcut returns null when no set with that fixed GUID is in the list.
        /// </summary>
        public MtsDiskSet PrimarySet { get { return this[Elnenor.Library.MtsStorageManagementKeys.PrimaryDiskSetGUID]; } }
        public MtsDiskSet SecondarySet { get { return this[Elnenor.Library.MtsStorageManagementKeys.SecondaryDiskSetGUID]; } }
        public MtsDiskSet ArchiveSet { get { return this[Elnenor.Library.MtsStorageManagementKeys.ArchiveDiskSetGUID]; } }
        public MtsDiskSet OfflineSet { get { return this[Elnenor.Library.MtsStorageManagementKeys.OfflineDiskSetGUID]; } }
        

        #region Search
        /// <summary>
        /// Matches by GUID, case-sensitive, unlike ContainsName.
        /// </summary>
        public bool Contains(string GUID)
        {
            MtsDiskSet ds = this[GUID];
            return (ds != null);
        }
        public bool ContainsName(string Name)
        {
            MtsDiskSet ds = null;
            for (int i = 0; i < this.Count; i++)
            {
                ds = this[i];
                // Case-insensitive through ToLower on both sides. A set with a null Name throws
                // here.
                if (ds.Name.ToLower() == Name.ToLower())
                    return true;
            }
            return false;
        }
        #endregion

        #region Outros
        /// <summary>
        /// Inserts before the first set with a larger Order, so sets with equal Order keep their
        /// insertion sequence.
        /// </summary>
        public void AddInOrder(MtsDiskSet discSet)
        {
            MtsDiskSet current = null;
            int Position = this.Count;
            for (int i = 0; i < this.Count; i++)
            {
                current = this[i];
                if (discSet.Order < current.Order)
                {
                    Position = i;
                    break;
                }
            }
            this.Insert(Position, discSet);
        }


        public void ReOrder()
        {
            // A throwaway MtsDiskSet is the comparer, so the list ends up ascending by Order.
            IComparer<MtsDiskSet> comp = new MtsDiskSet();
            this.Sort(comp);
        }

        /// <summary>
        /// Returns the entry that the MtsStorageStatusInfo comparer places first. An empty list
        /// throws ArgumentOutOfRangeException at list[0], and a set with a null DiskList puts a
        /// null entry into the sort.
        /// </summary>
        public MtsStorageStatusInfo GetMaxDiscSetSize()
        {
            List<MtsStorageStatusInfo> list = this.GetAllStorageStatusInfo();
            IComparer<MtsStorageStatusInfo> comp = new MtsStorageStatusInfo();
            list.Sort(comp);
            return list[0];
        }

        public List<MtsStorageStatusInfo> GetAllStorageStatusInfo()
        {
            // One entry per set in list order. An entry is null where that set's DiskList is null.
            List<MtsStorageStatusInfo> stat = new List<MtsStorageStatusInfo>(this.Count);
            MtsDiskSet ds = null;
            for (int i = 0; i < this.Count; i++)
            {
                ds = this[i];
                stat.Add(ds.GetStatusInfo());
            }
            return stat;
        }

        /// <summary>
        /// Matches set names against criteria.FirstValue ignoring case, then returns the disks of
        /// every matching set, appended in set order, in a new list. Contains and ContainsAll
        /// behave the same here. Not takes every set whose name differs. Any other criteria type
        /// matches no set. With StartWith and "arch", the Archive set's disks are returned.
        /// </summary>
        public MtsDiskList Search(CasCriteria criteria)
        {
            MtsDiskList _return = new MtsDiskList();
            bool valid = false;

            foreach (MtsDiskSet c in this)
            {
                valid = false;
                switch (criteria.CriteriaType)
                {
                    case CasCriteriaType.Exact:
                        valid = (string.Compare(c.Name, criteria.FirstValue.ToString(), true) == 0);
                        break;
                    case CasCriteriaType.Contains:
                        valid = (c.Name.ToLower().Contains(criteria.FirstValue.ToString().ToLower()));
                        break;
                    case CasCriteriaType.ContainsAll:
                        valid = (c.Name.ToLower().Contains(criteria.FirstValue.ToString().ToLower()));
                        break;
                    case CasCriteriaType.StartWith:
                        valid = (c.Name.ToLower().StartsWith(criteria.FirstValue.ToString().ToLower()));
                        break;
                    case CasCriteriaType.EndWith:
                        valid = (c.Name.ToLower().EndsWith(criteria.FirstValue.ToString().ToLower()));
                        break;
                    case CasCriteriaType.Not:
                        valid = (string.Compare(c.Name, criteria.FirstValue.ToString(), true) != 0);
                        break;
                }
                if (valid)
                    _return.AddRange(c.DiskList);
            }
            return _return;
        }


        #endregion

    }
}
