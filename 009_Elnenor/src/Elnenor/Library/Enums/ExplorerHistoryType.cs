/*
 * Direction through history: Backward 0, Forward 1.
 */
namespace Elnenor.Library.Enums
{
	public enum ExplorerHistoryType
	{
		Backward,
		Forward
	}
}
