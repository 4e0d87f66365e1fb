namespace Elnenor.Player.RemoteControl.MOS
{
    using System.Globalization;
    using Elnenor.Player.Services;
    using Elnenor.Player.UI.Options;

    /// <summary>
    /// Holds the MOS control configuration; IsTheSame compares every field so callers can tell
    /// whether a changed configuration needs applying.
    /// </summary>
    public class MOSControlSettings : Elnenor.Player.Settings.Setting
    {
        #region Fields

        #endregion

        /// <summary>
        /// MOS conventions: the lower port 10540 for media objects and the upper port 10541 for
        /// running orders; the repository is scanned every 15 minutes when scanned by hand.
        /// </summary>
        public MOSControlSettings()
        {
            Enabled = true;
            MosId = "elnenor.player.mos";
            LowPort = 10540;
            HighPort = 10541;
            FilterMsgByMOSId = true;
            ManualScanInterval = 15;
        }
        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether MOS protocol control interface is enabled
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// MOS server ID
        /// </summary>
        public string MosId { get; set; }

        /// <summary>
        /// Gets or sets a smaller value of the TCP port range that the MOS NCS can use
        /// </summary>
        public int LowPort { get; set; }

        /// <summary>
        /// Gets or sets a bigger value of the TCP port range that the MOS NCS can use
        /// </summary>
        public int HighPort { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether incoming MOS messages should be filtered by MOS ID
        /// Setting this property to false could potentially cause issues with running the same MOS ID
        /// over multiple play units and is not tested.
        /// </summary>
        public bool FilterMsgByMOSId { get; set; }

        /// <summary>
        /// Gets or sets currently set repository path
        /// </summary>
        public string RepositoryPath { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether MOS protocol control retrieves clips from sub-folders
        /// </summary>
        public bool IncludeSubFolders { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to use manual file system scans instead of
        /// FileSystemWatcher
        /// </summary>
        public bool UseManualWatcher { get; set; }

        /// <summary>
        /// Gets or sets the interval for manual file system scans in minutes, default is 15m
        /// </summary>
        public int ManualScanInterval { get; set; }

        #endregion

        /// <summary>
        /// The settings as saved in the settings store (the options page saves them there): each
        /// under its property's name, the lower port under the page's client port key; the
        /// defaults for those never saved.
        /// </summary>
        public static MOSControlSettings Load()
        {
            var settings = new MOSControlSettings();
            foreach (var property in typeof(MOSControlSettings).GetProperties())
            {
                var value = settings.Get<string>(property.Name == "LowPort" ? RegKeys.MOSClientPort : property.Name);
                if (value != null)
                {
                    property.SetValue(settings, System.Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture));
                }
            }

            return settings;
        }

        /// <summary>
        /// Writes the settings store to its file and tells the MOS service, through the event hub,
        /// that its settings changed.
        /// </summary>
        public new void Save()
        {
            base.Save();
            ServiceLocator.GetService<IEventHub>().Publish(this);
        }

        /// <summary>
        /// Compares all nine settings field by field; strings use ordinal equality, so two null
        /// MosId or RepositoryPath values count as equal. A null other throws
        /// NullReferenceException.
        /// </summary>
        public bool IsTheSame(MOSControlSettings other)
        {
            var isSame = false;

            // Any setting added to this class must also be added here, or a change to it alone
            // will report the settings as unchanged.
            if (Enabled == other.Enabled
                    && MosId == other.MosId
                    && LowPort == other.LowPort
                    && HighPort == other.HighPort
                    && FilterMsgByMOSId == other.FilterMsgByMOSId
                    && RepositoryPath == other.RepositoryPath
                    && IncludeSubFolders == other.IncludeSubFolders
                    && UseManualWatcher == other.UseManualWatcher
                    && ManualScanInterval == other.ManualScanInterval)
            {
                isSame = true;
            }

            return isSame;
        }
    }
}
