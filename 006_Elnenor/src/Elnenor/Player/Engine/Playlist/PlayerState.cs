namespace Elnenor.Player.Engine.Playlist
{
	/// <summary>
	/// NotReady is separate from Stopped. Playing forward is plain playing; PlayingBackward plays
	/// in reverse.
	/// </summary>
	public enum PlayerState
	{
		NotReady,
		Stopped,
		Playing,
		Paused,
		PlayingForward = Playing,
		PlayingBackward
	}
}
