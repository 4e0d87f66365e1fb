/*
 * Byte LFM command codes; None is 0, the default value.
 */
namespace Elnenor.Library.Enums
{
	public enum CasLFMCommand : byte
	{
		None = 0,
		LFMQueueCount = 1,
		GetError = 2
	}
}
