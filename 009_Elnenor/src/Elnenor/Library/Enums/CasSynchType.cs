/*
 * Sync mode; Disabled is 0 and so is the default.
 */
namespace Elnenor.Library.Enums
{
	public enum CasSynchType
	{
		Disabled,
		Manual,
		Automatic
	}
}
