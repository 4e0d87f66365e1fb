/*
 * Byte user levels rising from Guest 0 to Administrator 4.
 */
namespace Elnenor.Library.Enums
{
	public enum CasSecurityLevel : byte
	{
		Guest,
		User,
		Operator,
		Editor,
		Administrator
	}//CasSecurityLevel
}
