/*
 * Check-out kinds: Metadata 0, Storyboard 1, Playlist 2.
 */
namespace Elnenor.Library.Enums
{
	public enum MtsCheckOutType
	{
		Metadata = 0,
		Storyboard,
		Playlist
	}
}
