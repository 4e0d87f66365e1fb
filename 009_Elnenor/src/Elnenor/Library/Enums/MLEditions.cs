/*
 * Edition codes set explicitly from 9 to 14.
 */
namespace Elnenor.Library.Enums
{
	public enum MLEditions : int
	{
		ML_Stand_alone = 9,
		MLClient = 10,
		MAS = 11,
		MPS = 12,
		MOLServer = 13,
		MIRS = 14
	}//MLEditions
}
