/*
 * MOS remote service that combines application lifecycle, start/stop and MOS message handling, and
 * adds readiness, current MOS objects and control settings.
 */
using System.Collections.Generic;
using Elnenor.Player;
using Elnenor.Player.Core;
using Elnenor.Player.RemoteControl.MOS;
using Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4;

namespace Elnenor.Player.MosRemote
{
	internal interface IMosRemoteService : IApplicationService, ISupportsStartStop, IMosProtocolAdapter
	{
		bool IsReady();

		List<mosObj> GetMosObjects();

		MOSControlSettings GetControlSettings();
	}
}
