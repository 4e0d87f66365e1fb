/*
 * Layout choices numbered 0 (SameAsFolders) to 4.
 */
namespace Elnenor.Library.Enums
{
	public enum MtsDynamicBinStructure
	{
		SameAsFolders,
		UnderRoot,
		UnderCurrentDay,
		UnderFileCreationDate,
		UnderFileModificationDate
	}
}
