/*
 * Variable kinds numbered 0 (AssetName) to 5 (OSUser).
 */
namespace Elnenor.Library.Enums
{
	public enum MtsCalculatedVariable
	{
		AssetName,
		CurrentDate,
		CurrentTime,
		CurrentUser,
		ComputerName,
		OSUser
	}
}
