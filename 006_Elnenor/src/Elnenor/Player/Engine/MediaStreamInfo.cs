/*
 * Property holders for a media stream: the base type holds format, bitrate, duration and length,
 * and the audio subtype adds channel and sample data.
 */
namespace Elnenor.Player.Engine
{
	public class AudioStreamInfo : MediaStreamInfo
	{
		public int ChannelCount { get; set; }
		public int Samplerate { get; set; }
		public int BitsPerSample { get; set; }
	}

	public class MediaStreamInfo
	{
		public string Format { get; set; }
		public string BitrateMode { get; set; }
		public int Bitrate { get; set; }
		public int BitDepth { get; set; }
		public int Duration { get; set; }
		public long Length { get; set; }
	}
}
