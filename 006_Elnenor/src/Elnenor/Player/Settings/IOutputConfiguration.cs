/*
 * Declares the output settings a view can bind to, with change notice through
 * INotifyPropertyChanged: the video renderer device and format, preview monitors, the audio
 * preview device and channels, LTC output, and caption and alpha display flags. Several choices
 * come as a list of options, a settable selected value and a read-only IsXxxEnabled flag.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Elnenor.Player.Renderers;
using Video.Formats;

namespace Elnenor.Player.Settings
{
    /// <summary>
    /// Represents the output configuration.
    /// </summary>
    internal interface IOutputConfiguration : INotifyPropertyChanged
    {
        IList<IRendererDevice> VideoDevices { get; }

        IList<IVideoFormat> OutputFormats { get; }

        bool IsOutputVideoDeviceSelectionEnabled { get; }

        bool IsOutputFormatSelectionEnabled { get; }

        IRendererDevice RendererDeviceInfo { get; set; }

        IVideoFormat OutputVideoFormat { get; set; }

        List<Elnenor.Player.Engine.Preview.MonitorInfo> Monitors { get; }

        Elnenor.Player.Engine.Preview.MonitorInfo FullScreenMonitor { get; set; }

        IList<string> AudioRendererDevices { get; }

        string SelectedAudioPreviewDevice { get; set; }

        bool IsPreviewAudioDeviceSelectionEnabled { get; }

        int AudioPreviewChannelCount { get; }

        /// <summary>
        /// Channel selections are int arrays, settable, paired with the read-only
        /// AudioPreviewChannelCount.
        /// </summary>
        int[] AudioPreviewSelectedChannels { get; set; }

        bool IsLTCOutputSettingsEnabled { get; }

        bool IsLTCOutEnabled { get; set; }

        Elnenor.Player.LTCOut.LTCOutTimeType LTCTimeType { get; set; }

        string[] AvailableLTCOutputs { get; }

        string SelectedLTCOutput { get; set; }

        int LTCOutputChannelCount { get; }

        /// <summary>
        /// Like the audio preview, the LTC channel selection is a settable int array paired with a
        /// read-only count.
        /// </summary>
        int[] LTCOutputSelectedChannels { get; set; }

        bool ShowCC { get; set; }

        bool ShowAlphaChannel { get; set; }
    }
}
