namespace Elnenor.Player.LTCOut
{
	/// <summary>
	/// Which duration is sent as LTC output, counted over the playlist or the current clip;
	/// UseFps sends the playing clip's own timecode at its frame rate.
	/// </summary>
	public enum LTCOutTimeType
	{
		PlaylistRemainingDuration,
		PlaylistPlayedDuration,
		ClipRemainingDuration,
		ClipPlayedDuration,
		UseFps
	}
}
