/*
 * Single sub-state, numbered 0 (None) to 5 (Retrieved).
 */
namespace Elnenor.Library.Enums
{
	public enum CasObjectSubStatus
	{
		None,
		Edited,
		Moved,
		NewAdded,
		Deleted,
		Retrieved
	}
}
