/*
 * Byte choices numbered from None 0 to Archive 4.
 */
namespace Elnenor.Library.Enums
{
	public enum MtsDoubleCopyOfflineState : byte
	{
		None,
		AssignAsPrimary,
		AssignAsSencondary,
		Delete,
		Archive
	}//MtsDoubleCopyOfflineState
}
