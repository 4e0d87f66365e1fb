/*
 * Asset-kind flags with None as bit 1, plus a three-way creation mode.
 */
namespace Elnenor.Library.Enums
{
	[System.Flags]
	public enum CasStoryboardCreationAssetType
	{
		None = 0x1,
		Video = 0x2,
		Interactive = 0x4,
		Document = 0x8
	}

	public enum CasStoryboardCreationType
	{
		Avaliable,
		Always,
		IfNotExist
	}
}
