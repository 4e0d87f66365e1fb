using System;

namespace PridaRex.Servers.MIRS
{
	/// <summary>
	/// A media-indexing (MIRS) job as CasTalker passes it on to OnMIRSCommand.
	/// </summary>
	[Serializable]
	public class MIRSJob
	{
	}
}
