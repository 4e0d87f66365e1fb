/*
 * Explorer change kinds; Unknown is 0 and Move is 4.
 */
namespace Elnenor.Library.Enums
{
	public enum ExplorerAction
	{
		Unknown = 0,
		Add,
		Remove,
		Update,
		Move
	}
}
