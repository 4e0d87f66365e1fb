/*
 * Interface kind: None 0, desktop 1, web 2.
 */
namespace Elnenor.Library.Enums
{
	public enum MLInterface
	{
		None = 0,
		DesktopApplication = 1,
		WebApplication = 2
	}
}
