using System.ComponentModel;

namespace Elnenor.Player.VuMeter
{
	/// <summary>
	/// Exposes the latest meter levels to bound views; UpdateVumeterValues is the single entry
	/// point for new data.
	/// </summary>
	internal interface IVuMeterViewModel : INotifyPropertyChanged
	{
		Elnenor.Player.Engine.Audio.VumeterData VUMeterValues { get; }

		void UpdateVumeterValues(Elnenor.Player.Engine.Audio.VumeterData values);

		/// <summary>
		/// The value of a media attribute, such as a channel's level "AUD_CH01"; false when there is
		/// no such attribute.
		/// </summary>
		bool TryGetMediaAttribute(string name, out double value);
	}
}
