/*
 * Serializable 64-bit status flags with None as bit 1, so a plain 0 has no name; Online with
 * Archived combines to 0x24, which is 36.
 */
namespace Elnenor.Library.Enums
{
	[System.Serializable, System.Flags]
	public enum CasObjectStatus : long
	{
		None = 1L,
		AutoDeletion = 0x2L,
		Online = 0x4L,
		Offline = 0x8L,
		Nearline = 0x10L,
		Archived = 0x20L,
		Transcoded = 0x40L,
		ArchiveProxy = 0x80L,
		Retrieved = 0x100L,
		SourceMoved = 0x200L,
		ProxyMoved = 0x400L,
		Requested = 0x800L,
		DoubleCopy = 0x1000L,
		Restoring = 0x2000L,
		DeletedWithSource = 0x4000L,
		ArchiveAttachment = 0x8000L,
		Synchronizing = 0x10000L,
		SourceChanged = 0x20000L
	}
}
