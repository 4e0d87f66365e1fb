using System.ComponentModel;
using Elnenor.Player.Engine.Audio;
using Elnenor.Player.VuMeter;

namespace VuMeters
{
    /// <summary>
    /// The latest meter levels of the program output: each update tells the change of every channel
    /// as "CH0n" (0-based), whose level reads as the media attribute "AUD_CH0n", in dB.
    /// </summary>
    internal class VuMeterViewModel : IVuMeterViewModel
    {
        private VumeterData values = new VumeterData(new float[0]);

        public event PropertyChangedEventHandler PropertyChanged;

        public VumeterData VUMeterValues
        {
            get { return values; }
        }

        public void UpdateVumeterValues(VumeterData values)
        {
            this.values = values;
            for (int channel = 0; channel < values.ChannelCount; channel++)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CH0" + channel));
        }

        /// <summary>
        /// False, with the level of silence, for a channel the levels do not hold.
        /// </summary>
        public bool TryGetMediaAttribute(string name, out double value)
        {
            value = VumeterData.MinimumLevel;
            int channel;
            if (!name.StartsWith("AUD_CH") || !int.TryParse(name.Substring(6), out channel) || channel >= values.ChannelCount)
                return false;
            value = values.Levels[channel];
            return true;
        }
    }
}
