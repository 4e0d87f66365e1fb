/*
 * Byte file-creation choices numbered 0 to 5, with Default as 0.
 */
namespace Elnenor.Library.Enums
{
	public enum CasFileCreationType : byte
	{
		Default,
		Overwrite,
		New,
		OnlyNewAsset,
		Cancel,
		EmptyAsset
	}//CasFileCreationType
}
