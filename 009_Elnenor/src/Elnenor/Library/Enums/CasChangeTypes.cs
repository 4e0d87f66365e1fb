/*
 * Tells a file change (0) from a folder change (1).
 */
namespace Elnenor.Library.Enums
{
	public enum CasChangeTypes
	{
		File = 0,
		Folder = 1,
	}
}
