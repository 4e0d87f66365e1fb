/*
 * Flags for parts to synchronize; SourceFile with Metadata is 9.
 */
namespace Elnenor.Library.Enums
{
	[System.Flags]
	public enum CasSynchParts
	{
		SourceFile = 0x1,
		ProxyFile = 0x2,
		Storyboard = 0x4,
		Metadata = 0x8,
		Categories = 0x10
	}
}
