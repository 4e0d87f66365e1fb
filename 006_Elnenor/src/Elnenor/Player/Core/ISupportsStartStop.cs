/*
 * Start/stop contract: Start returns a bool, Stop returns nothing, and IsRunning reports state.
 */
namespace Elnenor.Player.Core
{
	public interface ISupportsStartStop
	{
		bool IsRunning { get; }

		bool Start();

		void Stop();
	}
}
