/*
 * Byte search kinds numbered 0 (Simple) to 7 (Image).
 */
namespace Elnenor.Library.Enums
{
	public enum CasSearchType : byte
	{
		Simple,
		Advanced,
		Category,
		Rating,
		ID,
		Mixed,
		Object,
		Image
	}
}
