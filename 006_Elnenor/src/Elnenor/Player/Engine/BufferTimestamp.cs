namespace Elnenor.Player.Engine
{
	/// <summary>
	/// The time of a buffer read from the Matrox source, in the source's time units.
	/// </summary>
	internal struct BufferTimestamp
	{
		public ulong Time;

		public ulong Duration;
	}
}
