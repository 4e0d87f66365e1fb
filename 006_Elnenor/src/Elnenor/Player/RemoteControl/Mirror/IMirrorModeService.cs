/*
 * Mirror mode service with lifecycle and start/stop, plus enabled and connected flags.
 */
using Elnenor.Player.Core;

namespace Elnenor.Player.RemoteControl.Mirror
{
	public interface IMirrorModeService : IApplicationService, ISupportsStartStop
	{
		bool IsEnabled { get; }

		bool IsConnected { get; }
	}
}
