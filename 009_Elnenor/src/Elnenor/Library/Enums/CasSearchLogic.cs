/*
 * How criteria combine; OR is 0 and so is the default.
 */
namespace Elnenor.Library.Enums
{
	public enum CasSearchLogic
	{
		OR,
		AND
	}
}
