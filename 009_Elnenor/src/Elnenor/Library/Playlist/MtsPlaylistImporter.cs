
/*
 * Declares a public class with no fields, properties or methods.
 */
using Elnenor.Library;
using Elnenor.Library.Enums;

namespace Elnenor.Library.Playlist
{
    public class MtsPlaylistImporter
    {}
}
