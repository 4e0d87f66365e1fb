namespace Elnenor.Player.LTCOut
{
	/// <summary>
	/// Which duration is sent as LTC output, counted over the playlist or the current clip.
	/// </summary>
	public enum LTCOutTimeType
	{
		PlaylistRemainingDuration,
		PlaylistPlayedDuration,
		ClipRemainingDuration,
		ClipPlayedDuration
	}
}
