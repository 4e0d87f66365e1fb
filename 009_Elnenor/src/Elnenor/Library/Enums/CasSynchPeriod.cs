/*
 * Period unit: Minutes 0, Hours 1, Days 2.
 */
namespace Elnenor.Library.Enums
{
	public enum CasSynchPeriod
	{
		Minutes,
		Hours,
		Days
	}
}
