/*
 * Byte-sized choices numbered 0 to 3, with Default as 0.
 */
namespace Elnenor.Library.Enums
{
	public enum CasAssetCreationTypeEx : byte
	{
		Default,
		Overwrite,
		New,
		Cancel
	}
}
