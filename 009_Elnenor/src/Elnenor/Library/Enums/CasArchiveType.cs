/*
 * Bit flags for archive kinds; Online combined with Nearline is 5.
 */
namespace Elnenor.Library.Enums
{
	[System.Serializable, System.Flags]
	public enum CasArchiveType
	{
		Online = 1,
		Offline = 2,
		Nearline = 4
	}
}
