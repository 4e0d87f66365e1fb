/*
 * Applies a layout for a given playlist node.
 */
namespace Elnenor.Player.Layout
{
	internal interface ILayoutPresenter
	{
		void ApplyLayout(PlaylistNode node);
	}
}
