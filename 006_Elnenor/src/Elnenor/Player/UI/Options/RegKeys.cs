/*
 * Names the keys the options pages read and save their settings under: the default clip action,
 * the MOS connection, mirror mode, the proxy and video padding and squeezing.
 */
namespace Elnenor.Player.UI.Options
{
    /// <summary>
    /// The keys the options pages read and save their settings under.
    /// </summary>
    public static class RegKeys
    {
        /// <summary>
        /// Each value is spelled the same as its constant, and stored settings are looked up by
        /// that string, so renaming a constant is harmless but changing its value leaves settings
        /// saved under the old key unread.
        /// </summary>
        public const string DefaultClipAction = "DefaultClipAction";
        public const string TimeToMOSPlaylistUpdate = "TimeToMOSPlaylistUpdate";
        public const string MOSClientPort = "MOSClientPort";
        public const string MOSFileName = "MOSFileName";
        public const string UseMOSFileName = "UseMOSFileName";
        public const string MOSIdleConnectionRetryInterval = "MOSIdleConnectionRetryInterval";
        public const string MOSClearItemsInDatabase = "MOSClearItemsInDatabase";
        public const string MOSSendUnknownItemsAsReplace = "MOSSendUnknownItemsAsReplace";
        public const string IsMirrorModeEnabled = "IsMirrorModeEnabled";
        public const string MirrorModeClientIP = "MirrorModeClientIP";
        public const string MirrorModeSignalPort = "MirrorModeSignalPort";
        public const string ClearEditedOrder = "ClearEditedOrder";
        public const string IsProxyTypeManual = "IsProxyTypeManual";
        public const string ProceedIfNoConnection = "ProceedIfNoConnection";
        public const string ProxyServer = "ProxyServer";
        public const string ProxyPort = "ProxyPort";
        public const string SqueezeNormalizedVideo = "SqueezeNormalizedVideo";
        public const string SrcPadding = "SrcPadding";
    }
}
