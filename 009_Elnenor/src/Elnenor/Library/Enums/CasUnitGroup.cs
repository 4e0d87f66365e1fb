/*
 * Byte unit families; None is 0 and Angle is 5.
 */
namespace Elnenor.Library.Enums
{
	public enum CasUnitGroup : byte
	{
		None = 0,
		Computer = 1,
		Time = 2,
		Distance = 3,
		Mass = 4,
		Angle = 5
	}//CasUnitGroup
}//namespace
