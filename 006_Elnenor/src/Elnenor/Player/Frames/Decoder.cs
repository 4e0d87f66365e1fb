namespace Elnenor.Player.Frames
{
	/// <summary>
	/// How the frames of a source are laid out.
	/// </summary>
	internal enum Decoder
	{
		StColor
	}
}
