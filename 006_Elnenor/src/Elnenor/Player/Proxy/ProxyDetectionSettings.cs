using System;

namespace Elnenor.Player.Proxy
{
    /// <summary>
    /// Holds the folder-watch options; IsTheSame compares two instances field by field.
    /// </summary>
    public class ProxyDetectionSettings : Elnenor.Player.Settings.Setting
    {
        private bool _enabled;

        private string _proxyFolder;

        //include subfolder or not
        private bool _includeSubFolders;

        private bool _useManualWatcher;

        private int _manualScanInterval;

        public bool Enabled
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _enabled; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _enabled = value; }
        }

        public string ProxyFolder
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _proxyFolder; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _proxyFolder = value; }
        }

        public bool IncludeSubFolders
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _includeSubFolders; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _includeSubFolders = value; }
        }

        public bool UseManualWatcher
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _useManualWatcher; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _useManualWatcher = value; }
        }

        public int ManualScanInterval
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _manualScanInterval; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _manualScanInterval = value; }
        }

        /// <summary>
        /// Any new field added to this class must also be compared here, or a changed setting will
        /// look unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsTheSame(ProxyDetectionSettings other)
        {
            // A null argument never counts as the same, even when this instance holds only default
            // values.
            if (other == null)
                return false;

            // String.Equals is ordinal and case-sensitive, so "D:\Proxy" and "d:\proxy" count as
            // different folders; two null folders count as equal.
            return _enabled == other._enabled
                && String.Equals(_proxyFolder, other._proxyFolder)
                && _includeSubFolders == other._includeSubFolders
                && _useManualWatcher == other._useManualWatcher
                && _manualScanInterval == other._manualScanInterval;
        }
    }
}
