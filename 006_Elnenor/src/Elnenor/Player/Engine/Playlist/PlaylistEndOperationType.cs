/*
 * Choices for what happens when a playlist reaches its end.
 */
namespace Elnenor.Player.Engine.Playlist
{
	public enum PlaylistEndOperationType
	{
		None,
		Loop,
		PauseAtFirstClip,
		PauseAtTheLastFrame
	}
}
