/*
 * Sort order; Ascending is 0 and so is the default.
 */
namespace Elnenor.Library.Enums
{
	public enum CasSearchSortDirection
	{
		Ascending,
		Descending
	}
}
