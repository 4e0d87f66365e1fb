/*
 * Flags choosing which project sections to import; None is 0, and Fields with Categories gives
 * 0x12.
 */
namespace Elnenor.Library.Enums
{
	[System.Flags]
	public enum ImportableProjectSections
	{
		None = 0x0,
		UsersAndGroups = 0x1,
		Fields = 0x2,
		SearchCriteriaFields = 0x4,
		FieldViewerProperties = 0x8,
		Categories = 0x10,
		SupportedFiles = 0x20,
		Properties = 0x40,
		ProjectItems = 0x80,
		TranscodeProfiles = 0x100
	}
}
