/*
 * Declares a disposable video preview that attaches to a native window handle and renders
 * FrameSource frames, with mute, full-screen, volume, contrast, channel map, device name and alpha
 * display settings. Brightness can only be read, while contrast has both a getter and a setter.
 */
using System;
using Elnenor.Player.Frames;

namespace Video.Output
{
    /// <summary>
    /// Represents a video preview.
    /// </summary>
    internal interface IVideoPreview : IDisposable
    {
        bool GetIsMuted();

        void SetIsMuted(bool value);

        bool GetIsFullScreen();

        void SetIsFullScreen(bool value);

        int VolumeLevel { get; set; }

        int GetBrightness();

        int[] GetChannelMap();

        void SetChannelMap(int[] value);

        string GetDeviceName();

        void SetDeviceName(string value);

        bool ShowAlphaChannel { get; set; }

        int GetContrast();

        void SetContrast(int value);

        void AttachToWindow(IntPtr handle);

        void Render(FrameSource frame);

        void Reset();
    }
}
