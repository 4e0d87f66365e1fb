using System;
using System.Runtime.InteropServices;

namespace Elnenor.Player.Engine.Audio
{
    /// <summary>
    /// The sound of one frame, copied from a source's buffer of interleaved signed 16-bit samples:
    /// one array a channel, full scale 1.0. SourceIndex is the first source channel the buffer
    /// holds.
    /// </summary>
    internal class AudioBuffer
    {
        public AudioBuffer(uint channels, AudioBufferChannelMap channelMap, ulong size, IntPtr data)
            : this(0, channels, channelMap, size, data)
        {
        }

        public AudioBuffer(uint sourceIndex, uint channels, AudioBufferChannelMap channelMap, ulong size, IntPtr data)
        {
            SourceIndex = sourceIndex;
            ChannelMap = channelMap;
            int count = channels == 0 || data == IntPtr.Zero ? 0 : (int)(size / 2 / channels);
            var interleaved = new short[count * channels];
            if (interleaved.Length > 0)
                Marshal.Copy(data, interleaved, 0, interleaved.Length);
            Samples = new float[channels][];
            for (int c = 0; c < channels; c++)
            {
                Samples[c] = new float[count];
                for (int s = 0; s < count; s++)
                    Samples[c][s] = interleaved[s * channels + c] / 32768f;
            }
        }

        public uint SourceIndex { get; }

        public AudioBufferChannelMap ChannelMap { get; }

        public float[][] Samples { get; }
    }
}
