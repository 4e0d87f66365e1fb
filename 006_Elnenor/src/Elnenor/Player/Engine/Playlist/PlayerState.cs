namespace Elnenor.Player.Engine.Playlist
{
	/// <summary>
	/// NotReady is separate from Stopped.
	/// </summary>
	public enum PlayerState
	{
		NotReady,
		Stopped,
		Playing,
		Paused
	}
}
