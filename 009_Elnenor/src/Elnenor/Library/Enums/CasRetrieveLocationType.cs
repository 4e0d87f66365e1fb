/*
 * Byte retrieve destination; FormerPath is 0 and CustomPath is 2.
 */
namespace Elnenor.Library.Enums
{
	public enum CasRetrieveLocationType : byte
	{
		FormerPath = 0,
		DefaultPath = 1,
		CustomPath = 2
	}//CasRetrieveLocationType
}//namespace
