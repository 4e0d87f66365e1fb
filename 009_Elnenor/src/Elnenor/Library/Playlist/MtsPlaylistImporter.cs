using Elnenor.Library.Persistence;

using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Library.BusinessLogic;

namespace Elnenor.Library.Playlist
{
    public class MtsPlaylistImporter
    {}
}
