/*
 * Event origin: Viewer 0, MetadataWindow 1, FV 2.
 */
namespace Elnenor.Library.Enums
{
	public enum MtsEventSource
	{
		Viewer,
		MetadataWindow,
		FV
	}
}
