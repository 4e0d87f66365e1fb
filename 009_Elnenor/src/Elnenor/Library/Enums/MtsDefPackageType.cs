/*
 * Package scope: Local 0 or Global 1.
 */
namespace Elnenor.Library.Enums
{
	public enum MtsDefPackageType
	{
		Local,
		Global
	}
}
