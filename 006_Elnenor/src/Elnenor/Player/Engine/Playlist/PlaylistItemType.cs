/*
 * A playlist item is either a Clip or a Note.
 */
namespace Elnenor.Player.Engine.Playlist
{
	public enum PlaylistItemType
	{
		Clip,
		Note
	}
}
