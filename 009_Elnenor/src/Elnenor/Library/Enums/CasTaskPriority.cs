/*
 * Byte priority from Low 1 to High 3; 0 has no name.
 */
namespace Elnenor.Library.Enums
{
	public enum CasTaskPriority : byte
	{
		Low = 1,
		Normal = 2,
		High = 3
	}//CasTaskPriority
}
