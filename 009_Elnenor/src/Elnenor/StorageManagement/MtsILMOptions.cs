/*
 * Holds the lifecycle settings as plain fields behind properties. Several of these properties
 * enforce lower bounds or fall back to defaults. Some setters ignore values below a minimum, and
 * some getters correct the stored value on read. So the value read back can differ from the value
 * last assigned.
 */
using System;
using Elnenor.Library;
using Elnenor.Library.Enums;

namespace Elnenor.StorageManagement
{
    /// <summary>
    /// All settings of <see cref="MtsILMProject"/> object.
    /// </summary>
    public class MtsILMOptions
    {
        /// <summary>
        /// Starting values: one unit for the request lifetime, period and lifecycle time, and seven
        /// for the temporary lifetime.
        /// </summary>
        private int m_intRequestLifeTime = 1;
        private int m_ILMPeriod = 1;

        private bool m_blnAutoDeletion = false;
        private bool m_blnRequestForAutoDel = false;
        private MtsRequestDefaultActions m_intRequestDefaultAction;

        private int m_ILMLifeTime = 1;
        private int m_TempLifeTime = 7;

        /// <summary>
        /// These defaults start with min above max; the DeleteOldAssetsMinPercent getter corrects
        /// that on first read.
        /// </summary>
        private int m_DeleteOldAssetMaxPercent = 85;
        private int m_DeleteOldAssetMinPercent = 90;

        private string m_ILMLifeTimeString;

        private bool m_DeleteOldAssets = false;
        private MtsOldAssetsDeletionType m_DeleteOldAssetsType;
        #region Properties

        public MtsOldAssetsDeletionType DeleteOldAssetsType
        {
            get { return m_DeleteOldAssetsType; }
            set { m_DeleteOldAssetsType = value; }
        }

        public int DeleteOldAssetsMaxPercent
        {
            get
            {
                // Any stored value below 1, such as 0 or -5, reads as 99; unlike the min getter,
                // the field itself is left unchanged.
                if (this.m_DeleteOldAssetMaxPercent < 1) return 99;
                else return this.m_DeleteOldAssetMaxPercent;
            }
            set { this.m_DeleteOldAssetMaxPercent = value; }
        }

        public int DeleteOldAssetsMinPercent
        {
            get
            {
                // The comparison uses the corrected DeleteOldAssetsMaxPercent, and the getter
                // writes the clamped value back. For
                // example, max 85 and min 90 read as 80.
                if (this.m_DeleteOldAssetMinPercent > this.DeleteOldAssetsMaxPercent)
                { this.m_DeleteOldAssetMinPercent = this.DeleteOldAssetsMaxPercent - 5; }
                return this.m_DeleteOldAssetMinPercent;
            }
            set { this.m_DeleteOldAssetMinPercent = value; }
        }

        public bool DeleteOldAssets
        {
            get
            {
                return m_DeleteOldAssets;
            }
            set
            {
                m_DeleteOldAssets = value;
            }
        }

        public int TempLifeTime
        {
            get 
            { 
                return this.m_TempLifeTime;
            }
            set
            {
                // Values below 7 are dropped silently, so assigning 3 leaves the previous value, 7
                // by default, in place.
                if (value >= 7)
                    this.m_TempLifeTime = value;
            }
        }

        public string ILMLifeTimeString
        {
            get
            {
                return m_ILMLifeTimeString;
            }
            set
            {
                m_ILMLifeTimeString = value;
            }
        }

        public int ILMLifeTime
        {
            get
            {
                return m_ILMLifeTime;
            }
            set
            {
                // Zero or negative input is ignored and the previous value kept, so the property
                // never drops below 1.
                if (value >= 1)
                    m_ILMLifeTime = value;
            }
        }

        /// <summary>
        /// If this value is true, items  will be deleted automatically.
        /// </summary>
        public bool AutoDeletion
        {
            get
            {
                return m_blnAutoDeletion;
            }
            set
            {
                m_blnAutoDeletion = value;
            }
        }

        public MtsRequestDefaultActions RequestDefaultAction
        {
            get
            {
                return m_intRequestDefaultAction;
            }
            set
            {
                m_intRequestDefaultAction = value;
            }
        }

        public bool RequestForAutoDel
        {
            get
            {
                return m_blnRequestForAutoDel;
            }
            set
            {
                m_blnRequestForAutoDel = value;
            }
        }
        /// <summary>
        /// Request lifetime. Request deadline. Task that performed by the user and have a lifetime can be countable as request.
        /// Minimum value is one day.
        /// </summary>
        public int RequestLifeTime
        {
            get
            {
                // The setter accepts any number; the first read after storing 0 or less rewrites
                // the field to 1 and returns 1.
                if (m_intRequestLifeTime < 1)
                    m_intRequestLifeTime = 1;
                return m_intRequestLifeTime;
            }
            set
            {
                m_intRequestLifeTime = value;
            }
        }
		/// <summary>
        /// Check period. Period of monitoring [as minute or hour].
        /// </summary>
        public int ILMPeriod
        {
            get
            {
                return m_ILMPeriod;
            }
            set
            {
                // Like ILMLifeTime, values below 1 are ignored rather than clamped.
                if (value >= 1)
                    m_ILMPeriod = value;
            }
        }
		/// <summary>
		/// The shown code does not connect this flag to ILMPeriod; callers read both together.
		/// </summary>
		public bool ILMPeriodIsMinute { get; set; }

        public int ILMRunMode { get; set; }
        public TimeSpan ILMRunTime { get; set; }

        public bool SynchronizeAdGroupMembers { get; set; }
        public bool SyncSubgroupMembers { get; set; }
        #endregion
    }
}
