/*
 * Flags for metadata kinds to save; Audio with Exif is 0x11.
 */
namespace Elnenor.Library.Enums
{
	[System.Flags]
	public enum MetadataSaveOptions
	{
		None = 0,
		Audio = 1,
		Video = 2,
		MP3 = 4,
		IPTC = 8,
		Exif = 0x10,
		FileSummary = 0x20
	}
}
