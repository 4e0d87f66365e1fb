/*
 * Three places, numbered implicitly: Item 0, Area 1, Explorer 2.
 */
namespace Elnenor.Library.Enums
{
	public enum CasMnPlace
	{
		Item,
		Area,
		Explorer
	}
}
