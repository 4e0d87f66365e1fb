/*
 * Byte task progress from 1 to 3; the default 0 has no name.
 */
namespace Elnenor.Library.Enums
{
	public enum CasTaskStatus : byte
	{
		NotStarted = 1,
		InProgress = 2,
		Completed = 3
	}//CasTaskStatus
}
