/*
 * Holds the preview output configuration exposed as IOutputConfiguration: video renderer device
 * and format, full-screen monitor, preview audio device and channels, LTC output settings and
 * preview display options. Every value lives in an auto-property, separate from the private fields
 * declared at the top. Lists and channel counts are get-only, so only a constructor or initializer
 * can set them, and the selection-enabled flags have private setters. No setter raises
 * PropertyChanged.
 */
using Contracts;
using Data;
using Ltc.Output;
using Elnenor.Player.Renderers;
using Elnenor.Player.Engine.Preview;
using Elnenor.Player.LTCOut;
using Elnenor.Player.Settings;
using System.Collections.Generic;
using Video.Formats;
using System.ComponentModel;

namespace PreviewOutputUi
{
    class PreviewOutputSettings : ObservableModel, IOutputConfiguration, INotifyPropertyChanged
    {
        private PlaybackController playbackController;
        private bool outputDeviceSelectionEnabled;
        private bool outputFormatSelectionEnabled;
        private bool previewAudioDeviceSelectionEnabled;
        private bool ltcOutputSettingsEnabled;
        private bool ltcOutEnabled;
        private bool showAlphaChannel;
        private ILtcOutput ltcOutput;
        private List<MonitorInfo> monitors;
        private MonitorInfo fullScreenMonitor;
        private string selectedLtcOutput;
        private int[] ltcOutputSelectedChannels;

        #region Profile Video settings
        public IList<IRendererDevice> VideoDevices { get; }
        public IList<IVideoFormat> OutputFormats { get; }
        /// <summary>
        /// Callers can read whether device selection is allowed but cannot change it. The
        /// outputDeviceSelectionEnabled field is not this property's storage.
        /// </summary>
        public bool IsOutputVideoDeviceSelectionEnabled
        {
            get;
            private set;
        }

        public bool IsOutputFormatSelectionEnabled
        {
            get;
            private set;
        }
        public IRendererDevice RendererDeviceInfo { get; set; }

        public IVideoFormat OutputVideoFormat { get; set; }

        public List<MonitorInfo> Monitors { get; }
        public MonitorInfo FullScreenMonitor
        {
            get;
            set;
        }
        #endregion

        #region Preview Audio settings
        public IList<string> AudioRendererDevices { get; }

        public string SelectedAudioPreviewDevice
        {
            get;
            set;
        }

        public bool IsPreviewAudioDeviceSelectionEnabled
        {
            get;
            private set;
        }
        public int AudioPreviewChannelCount { get; }
        /// <summary>
        /// Stores the array reference as given, so changing its elements afterwards changes the
        /// stored selection.
        /// </summary>
        public int[] AudioPreviewSelectedChannels { get; set; }
        #endregion

        #region LTC Out settings
        /// <summary>
        /// Independent of IsLTCOutEnabled; setting one leaves the other unchanged.
        /// </summary>
        public bool IsLTCOutputSettingsEnabled
        {
            get;
            set;
        }

        public bool IsLTCOutEnabled
        {
            get;
            set;
        }

        public LTCOutTimeType LTCTimeType { get; set; }

        public string[] AvailableLTCOutputs { get; }
        /// <summary>
        /// Holds a name as a plain string, and nothing here ties it to an entry in
        /// AvailableLTCOutputs.
        /// </summary>
        public string SelectedLTCOutput { get; set; }
        public int LTCOutputChannelCount { get; }

        public int[] LTCOutputSelectedChannels { get; set; }

        #endregion

        #region Preview options
        public bool ShowCC
        {
            get;
            set;
        }

        public bool ShowAlphaChannel
        {
            get;
            set;
        }
        #endregion
    }
}
