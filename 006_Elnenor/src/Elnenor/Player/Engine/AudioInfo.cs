using Elnenor.Player.Engine.Audio;

namespace Elnenor.Player.Engine
{
	/// <summary>
	/// The sound of a media file as its reader opened it, with the mix its clip starts with (none
	/// for a plain file).
	/// </summary>
	public class AudioInfo
	{
		public int Channels { get; set; }

		public int SampleRate { get; set; }

		public string Codec { get; set; }

		public AudioMixerSettings MixerSettings { get; set; }
	}
}
