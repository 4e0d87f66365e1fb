/*
 * Byte origin of a drag, with Unknown as 0 and the rest numbered 1 to 12.
 */
namespace Elnenor.Library.Enums
{
	public enum CasDragSource : byte
	{
		Unknown = 0,
		Properties,
		FieldViewer,
		Fields,
		ProjectExplorer,
		FileExplorer,
		Library,
		Archive,
		Template,
		File,
		SearchResult,
		PlaylistEditor,
		ExternalApplication
	}
}
