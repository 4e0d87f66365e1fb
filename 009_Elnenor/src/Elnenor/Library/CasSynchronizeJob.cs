using System;

namespace Elnenor.Library
{
    /// <summary>
    /// A synchronize job record. Only the ID, status, parameters and progress go through
    /// serialization.
    /// </summary>
    [Serializable]
    public class CasSynchronizeJob
    {
        public string JobID;                                // unique identifier for the job in CDS

        public CasSynchronizeJobStatus Status;             // status of the job
        public SynchronizeBinProperties SynchronizerParam;

        public int PercentCompleted;                        // for internal use, not persisted in CDS

        /// <summary>
        /// The synchronizer references are NonSerialized, so they are null after deserialization
        /// and must be set again at runtime.
        /// </summary>
        [NonSerialized]
        public MtsBinSynchronizer BinSynchronizer;                    // runtime-only, not serialized or persisted in CDS

        [NonSerialized]
        public ObmenoAssetSynchronizer AssetSynchronizer;                    // runtime-only, not serialized or persisted in CDS



        [NonSerialized]
        public object Tag;                                  // runtime-only, not serialized or persisted in CDS
    }
}
