using System;

namespace Elnenor.Player.Engine.Audio
{
    /// <summary>
    /// One input channel of the mixer: the outputs it goes to (bit 0 for output 1), its gain in dB
    /// and its delay.
    /// </summary>
    public class AudioMixerInput : ICloneable
    {
        public int OutputSwitch { get; set; }

        public double PostGainDB { get; set; }

        public int DelayMS { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
