/*
 * Running-order status values; each Description holds the upper-case text, spaces included (as in
 * NCS CTRL), that a C# member name cannot hold, and no XmlEnum is set here.
 */
using System.ComponentModel;

namespace Elnenor.Player.RemoteControl.MOS.Messages.Enums
{
	public enum RoStatus
	{
		[Description("NEW")]
		New,
		[Description("UPDATED")]
		Updated,
		[Description("MOVED")]
		Moved,
		[Description("BUSY")]
		Busy,
		[Description("DELETED")]
		Deleted,
		[Description("NCS CTRL")]
		Ncs_ctrl,
		[Description("MANUAL CTRL")]
		Manual_ctrl,
		[Description("READY")]
		Ready,
		[Description("NOT READY")]
		Not_ready,
		[Description("PLAY")]
		Play,
		[Description("STOP")]
		Stop
	}
}
