namespace Elnenor.Player.Engine
{
	/// <summary>
	/// The picture of a media file as its reader opened it.
	/// </summary>
	public class VideoInfo
	{
		public int Width { get; set; }

		public int Height { get; set; }

		public string Format { get; set; }

		public string Codec { get; set; }

		public FieldOrdering FieldOrdering { get; set; }
	}
}
