/*
 * Declares a disposable audio channel that is fed frames from a renderer device and exposes
 * channel names, a label and an audio switch. It raises SignalChanged when its signal changes and
 * can be reset.
 */
using System;
using System.Collections.Generic;
using Elnenor.Player.Frames;
using Elnenor.Player.Renderers;

namespace Audio.Channels
{
    internal interface IAudioChannel : IDisposable
    {
        event EventHandler SignalChanged;

        IRendererDevice Source { get; }

        IList<string> ChannelNames { get; }

        bool EnableAudio { get; set; }

        string Label { get; set; }

        void ApplyResult(FrameSource frame);

        void Reset();
    }
}
