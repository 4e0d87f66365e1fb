/*
 * Groups a clip, a start time, a decoder and a player state captured together. They are public
 * mutable fields that the constructor assigns without checks.
 */
using Items;
using Elnenor.Player;
using Elnenor.Player.Engine.Playlist;
using Elnenor.Player.Frames;

internal class PlaybackSnapshot
{
	public PlaylistClip source;

	// Summary:
	//     The current time code.
	public TimeCode startTime;

	public Decoder details;

	public PlayerState state;

	public PlaybackSnapshot(PlaylistClip source, TimeCode startTime, Decoder details, PlayerState state)
	{
		this.source = source;
		this.details = details;
		this.state = state;
		this.startTime = startTime;
	}
}
