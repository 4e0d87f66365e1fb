/*
 * Sets tooltip text on an object control, with an Active switch.
 */
namespace Elnenor.Player.UI.Common
{
	public interface IToolTipProvider
	{
		bool Active { get; set; }

		void SetToolTip(object control, string caption);
	}
}
