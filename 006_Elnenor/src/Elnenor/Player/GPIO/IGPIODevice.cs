/*
 * GPIO device with counted inputs and outputs, per-line int state reads, bool output writes and
 * change events; it is disposable.
 */
using System;

namespace Elnenor.Player.GPIO
{
	public interface IGPIODevice : IDisposable
	{
		event Action<IGPIODevice, int, bool> InputStateChanged;

		event Action<IGPIODevice, int, bool> OutputStateChanged;

		string DeviceID { get; }

		int InputCount { get; }

		int OutputCount { get; }

		int GetInState(int no);

		int GetOutState(int no);

		bool SetOutState(int outNo, bool isSet);
	}
}
