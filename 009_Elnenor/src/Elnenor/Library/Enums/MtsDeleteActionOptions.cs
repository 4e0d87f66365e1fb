/*
 * Delete choices from DoNotDelete 0 to DeleteAll 2.
 */
namespace Elnenor.Library.Enums
{
	public enum MtsDeleteActionOptions
	{
		DoNotDelete = 0,
		DeleteOnlyObject,
		DeleteAll
	}
}
