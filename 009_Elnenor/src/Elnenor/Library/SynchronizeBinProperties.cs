using System;

namespace Elnenor.Library
{
    /// <summary>
    /// What the remote project's web service is asked with: the key of the signed-in session and
    /// the remote project's GUID.
    /// </summary>
    [Serializable]
    public class SynchronizeBinParameters
    {
        public string KeyAssetWebService { get; set; }
        public string RemoteProjectGUID { get; set; }
    }

    /// <summary>
    /// A bin synchronization from a remote project: the remote web service and its user, the
    /// local project and bin the assets come into, the temporary folder of the downloads, and the
    /// keys of the web service and download sessions.
    /// </summary>
    [Serializable]
    public class SynchronizeBinProperties
    {
        public SynchronizeBinProperties()
        {
            Parameters = new SynchronizeBinParameters();
        }

        public string WebServiceURL { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string LocalProjectGUID { get; set; }
        public string TempDirectory { get; set; }
        public string WantedObjectGUID { get; set; }
        public string GUIDAssetWebService { get; set; }
        public string GUIDAssetDownload { get; set; }
        public string KeyAssetDownload { get; set; }
        public SynchronizeBinParameters Parameters { get; set; }

        [NonSerialized]
        private CasObject m_SelectedBin;
        public CasObject SelectedBin { get { return m_SelectedBin; } set { m_SelectedBin = value; } }
    }

    /// <summary>
    /// Synchronizes the assets of a remote bin into the selected local bin, one asset
    /// synchronizer for the whole bin.
    /// </summary>
    public class MtsBinSynchronizer : IDisposable
    {
        public MtsBinSynchronizer(SynchronizeBinProperties properties)
        {
            AssetSynchronizer = new ObmenoAssetSynchronizer(properties);
        }

        public ObmenoAssetSynchronizer AssetSynchronizer { get; private set; }

        /// <summary>Queues the given (remote) assets with the parts to bring.</summary>
        public void Synchronize(CasObjectCollection objects, Elnenor.Library.Enums.CasSynchParts parts)
        {
            foreach (CasObject obj in objects)
                AssetSynchronizer.SynchronizeAsset(obj, parts);
        }

        public void Dispose()
        {
            AssetSynchronizer.Dispose();
        }
    }
}
