using System.ComponentModel;

namespace Elnenor.Player.RemoteControl.MOS.Messages.Enums
{
	/// <summary>
	/// Description gives the upper-case text shown for each value.
	/// </summary>
	public enum ElementKind
	{
		[Description("RO")]
		ro,
		[Description("STORY")]
		story,
		[Description("ITEM")]
		item
	}
}
