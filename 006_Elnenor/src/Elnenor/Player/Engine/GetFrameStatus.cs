namespace Elnenor.Player.Engine
{
	/// <summary>
	/// What a native source read last for a frame.
	/// </summary>
	internal enum GetFrameStatus
	{
		READ_VIDEO,
		READ_AUDIO,
		END_OF_STREAM
	}
}
