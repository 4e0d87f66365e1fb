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
	}
}
