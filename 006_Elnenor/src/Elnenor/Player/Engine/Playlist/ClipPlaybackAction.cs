/*
 * Actions for a playlist clip's playback, such as Loop or Black.
 */
namespace Elnenor.Player.Engine.Playlist
{
	public enum ClipPlaybackAction
	{
		Play,
		Loop,
		PauseAtFirstFrame,
		PauseAtLastFrame,
		BackToThumbnail,
		Black
	}
}
