/*
 * Byte kind of dragged item, numbered 0 (CasObject) to 5.
 */
namespace Elnenor.Library.Enums
{
	public enum CasDraggedObject : byte
	{
		CasObject = 0,
		CasField,
		CasMetadataItem,
		TreeListNode,
		CasListItem,
		PlaylistItem
	}
}
