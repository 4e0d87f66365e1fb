/*
 * List display modes; Details is 0 and so is the default.
 */
namespace Elnenor.Library.Enums
{
    public enum ElnenorListViewMode
    {
        Details,
        Icons,
        Thumbnails,
        Tiles
    }
}
