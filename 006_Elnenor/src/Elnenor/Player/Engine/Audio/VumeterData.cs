using System;

namespace Elnenor.Player.Engine.Audio
{
    /// <summary>
    /// The audio levels of one frame, for the VU meters: the peak of each channel in dB below full
    /// scale, MinimumLevel for silence.
    /// </summary>
    public class VumeterData
    {
        public const float MinimumLevel = -100;

        public VumeterData(float[] levels)
        {
            Levels = levels;
        }

        public float[] Levels { get; }

        public int ChannelCount
        {
            get { return Levels.Length; }
        }

        /// <summary>
        /// Peak levels of samples at full scale 1.0, one array a channel.
        /// </summary>
        public static VumeterData FromSamples(float[][] channels)
        {
            var levels = new float[channels.Length];
            for (int c = 0; c < channels.Length; c++)
            {
                float peak = 0;
                foreach (float sample in channels[c])
                    peak = Math.Max(peak, Math.Abs(sample));
                levels[c] = peak > 0 ? Math.Max(MinimumLevel, (float)(20 * Math.Log10(peak))) : MinimumLevel;
            }
            return new VumeterData(levels);
        }
    }
}
