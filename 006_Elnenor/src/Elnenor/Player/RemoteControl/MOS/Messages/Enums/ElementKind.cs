/*
 * MOS element kinds; XmlEnum makes XML serialization write the upper-case names, such as RO,
 * instead of the lower-case member names.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace Elnenor.Player.RemoteControl.MOS.Messages.Enums
{
	public enum ElementKind
	{
		[Description("RO"), XmlEnum("RO")]
		ro,
		[Description("STORY"), XmlEnum("STORY")]
		story,
		[Description("ITEM"), XmlEnum("ITEM")]
		item
	}
}
