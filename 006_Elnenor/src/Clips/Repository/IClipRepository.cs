/*
 * Declares a lookup for renderer devices as all or selected tracks, for video formats (all, the
 * default, or one matched to media info) and for audio channels, per device or the default.
 */
using System.Collections.Generic;
using Audio.Channels;
using Elnenor.Player.Engine;
using Elnenor.Player.Renderers;
using Video.Formats;

namespace Clips.Repository
{
    internal interface IClipRepository
    {
        IList<IRendererDevice> GetTracks();

        IList<IRendererDevice> GetSelectedTracks();

        IList<IVideoFormat> GetVideoFormats();

        IVideoFormat GetDefaultVideoFormat();

        IVideoFormat GetVideoFormat(MediaInfo mediaInfo);

        IAudioChannel GetAudioChannel(IRendererDevice device);

        IAudioChannel GetDefaultAudioChannel();
    }
}
