/*
 * Declares two ways to inspect a MediaInfo: one yields a playback transport, with a preview flag,
 * the other a FrameSource.
 */
using Elnenor.Player.Engine;
using Elnenor.Player.Frames;
using Playback.Transport;

namespace Media.Probing
{
    /// <summary>
    /// Represents a media prober.
    /// </summary>
    internal interface IMediaProber
    {
        IPlaybackTransport ProbeMedia(MediaInfo mediaInfo, bool preview);

        FrameSource AnalyzeMedia(MediaInfo mediaInfo);
    }
}
