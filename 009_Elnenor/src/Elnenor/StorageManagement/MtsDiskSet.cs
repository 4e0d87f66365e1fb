/*
 * A named, ordered group of disks with an optional ILM rule. Each new set starts with a random
 * GUID and an empty MtsDiskList. System sets are recognised by comparing that GUID with fixed keys
 * from MtsStorageManagementKeys. The class is also its own IComparer by Order, so any instance can
 * sort a list of sets.
 */
using System;
using System.Collections.Generic;
using Elnenor.Library.Enums;
using System.Collections;
using Elnenor.Library;
using System.Windows.Forms;

namespace Elnenor.StorageManagement
{
    [Serializable()]
    public class MtsDiskSet : IComparer<MtsDiskSet>
    {
        private int     m_Order;
        private string  m_GUID;
        private string  m_Name;
        private MtsILMRule m_Condition;
        private MtsDiskList m_DiskList;
        private bool m_IsSystem;

        public MtsDiskSet()
        {
            m_DiskList = new MtsDiskList();
            // A random GUID. Callers such as CreateSystemDiskSets overwrite it with a fixed key.
            this.GUID = Guid.NewGuid().ToString();
        }

        public MtsStorageStatusInfo GetStatusInfo()
        {
            // Returns null when DiskList has been set to null.
            if (this.DiskList == null) return null;
            return this.DiskList.GetStatusInfo();
        }

        public override string ToString()
        {
            // Throws NullReferenceException when Name is null.
            return this.Name.ToString();
        }

        public bool IsOfflineSet
        {
            // Case-sensitive equality with the fixed key, so a GUID that differs only in letter
            // case does not count.
            get { return this.GUID == MtsStorageManagementKeys.OfflineDiskSetGUID; }
        }


        public bool IsProxySet
        {
            get { return this.GUID == MtsStorageManagementKeys.ProxyDiskSetGUID; }
        }

        #region Propriedades
        public bool IsSystem
        {
            get { return this.m_IsSystem; }
            set { this.m_IsSystem = value; }
        }
        /// <summary>
        /// Lista de Discos no DiskSet
        /// </summary>
        public MtsDiskList DiskList
        {
            get { return this.m_DiskList; }
            set { this.m_DiskList = value; }
        }
        /// <summary>
        /// Regra de ILM do DiskSet
        /// </summary>
        public MtsILMRule Condition
        {
            get { return m_Condition; }
            set { m_Condition = value; }
        }
        /// <summary>
        /// Ordem do DiskSet
        /// </summary>
        public int Order
        {
            get { return this.m_Order; }
            set { this.m_Order = value; }
        }
        /// <summary>
        /// GUID do DiskSet
        /// </summary>
        public string GUID
        {
            get { return this.m_GUID; }
            set { this.m_GUID = value; }
        }
        /// <summary>
        /// Nome do DiskSet
        /// </summary>
        public string Name
        {
            get { return this.m_Name; }
            set { this.m_Name = value; }
        }
        
        #endregion

        #region IComparer Members

        public int Compare(MtsDiskSet x, MtsDiskSet y)
        {
            // Sorts ascending by Order and ignores the comparer instance's own fields.
            return x.Order.CompareTo(y.Order);
        }

        #endregion
    }
}
