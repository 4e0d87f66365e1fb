/*
 * Byte target formats; Original, 0, is the default.
 */
namespace Elnenor.Library.Enums
{
	public enum CasSupportedTranscodeFormat : byte
	{
		Original = 0,
		DV = 1,
		MPEG = 2,
		QuickTime = 3,
		WindowsMedia = 4,
		Uncompressed = 5
	}
}
