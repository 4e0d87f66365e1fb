using System.Collections.Generic;
using System.Linq;

namespace Elnenor.Player.Engine.Audio
{
    /// <summary>
    /// The audio buffers of one frame, each with its sample rate; their channels follow one
    /// another in the order they were added.
    /// </summary>
    internal class AudioBufferCollection
    {
        private readonly List<AudioBuffer> buffers = new List<AudioBuffer>();

        public int Count
        {
            get { return buffers.Count; }
        }

        public uint SampleRate { get; private set; }

        public void Add(AudioBuffer buffer, uint sampleRate)
        {
            buffers.Add(buffer);
            SampleRate = sampleRate;
        }

        public float[][] GetChannels()
        {
            return buffers.SelectMany(buffer => buffer.Samples).ToArray();
        }
    }
}
