/*
 * Event kinds an as-run log entry can record, SELECT through CLOSE.
 */
namespace Elnenor.Player.AsRunLog
{
	public enum AsRunLogEventType
	{
		SELECT,
		START,
		PAUSE,
		END,
		CLOSE
	}
}
