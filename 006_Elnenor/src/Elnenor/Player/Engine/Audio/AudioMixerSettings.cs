using System;

namespace Elnenor.Player.Engine.Audio
{
    /// <summary>
    /// How a clip's audio channels are mixed to the output: each input channel is routed to the
    /// output channels set in its OutputSwitch (bit 0 for output 1) after its PostGainDB; outputs
    /// sum what is routed to them. Without an input array the channels pass through unchanged;
    /// MuteAllChannel silences every output. DelayMS is kept for the settings page; the mix does not
    /// delay.
    /// </summary>
    public class AudioMixerSettings : ICloneable
    {
        public bool MuteAllChannel { get; set; }

        /// <summary>
        /// The number of output channels.
        /// </summary>
        public int ConfigChannelCount { get; set; } = 8;

        public AudioMixerInput[] MixerInputArray { get; set; }

        /// <summary>
        /// Inputs by outputs, 1 where the input is routed to the output; null without inputs.
        /// </summary>
        public byte[,] ChannelMatrix
        {
            get
            {
                if (MixerInputArray == null)
                    return null;
                var matrix = new byte[MixerInputArray.Length, ConfigChannelCount];
                for (int i = 0; i < MixerInputArray.Length; i++)
                    for (int o = 0; o < ConfigChannelCount; o++)
                        matrix[i, o] = (byte)((MixerInputArray[i].OutputSwitch >> o) & 1);
                return matrix;
            }
        }

        /// <summary>
        /// Mixes the samples of the input channels (one array a channel, full scale 1.0) to the
        /// output channels.
        /// </summary>
        public float[][] Mix(float[][] input)
        {
            int samples = input.Length > 0 ? input[0].Length : 0;
            int outputs = MixerInputArray == null ? input.Length : ConfigChannelCount;
            var output = new float[outputs][];
            for (int o = 0; o < outputs; o++)
                output[o] = new float[samples];
            if (MuteAllChannel)
                return output;
            for (int i = 0; i < input.Length; i++)
            {
                if (MixerInputArray == null)
                {
                    Array.Copy(input[i], output[i], samples);
                    continue;
                }
                if (i >= MixerInputArray.Length)
                    break;
                float gain = (float)Math.Pow(10, MixerInputArray[i].PostGainDB / 20);
                for (int o = 0; o < outputs; o++)
                {
                    if (((MixerInputArray[i].OutputSwitch >> o) & 1) == 0)
                        continue;
                    for (int s = 0; s < samples; s++)
                        output[o][s] += input[i][s] * gain;
                }
            }
            return output;
        }

        public object Clone()
        {
            var copy = (AudioMixerSettings)MemberwiseClone();
            if (MixerInputArray != null)
                copy.MixerInputArray = Array.ConvertAll(MixerInputArray, input => (AudioMixerInput)input.Clone());
            return copy;
        }
    }
}
