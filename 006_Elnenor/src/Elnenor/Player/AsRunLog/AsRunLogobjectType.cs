/*
 * Kinds of object an as-run log entry can refer to.
 */
namespace Elnenor.Player.AsRunLog
{
	public enum AsRunLogobjectType
	{
		APPLICATION,
		PLAYER,
		CLIP,
		PLAYLIST
	}
}
