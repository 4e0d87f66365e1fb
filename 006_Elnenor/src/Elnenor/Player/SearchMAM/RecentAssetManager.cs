using Elnenor.Library;
using Elnenor.Player.UI.MediaBrowser;

namespace Elnenor.Player.SearchMAM
{
    /// <summary>
    /// The MAM browser's view of recent assets: the objects it listed, listed again on a refresh.
    /// </summary>
    public class RecentAssetManager : MediaAccessManager
    {
        public RecentAssetManager(MLProject project, CtrlSearchResults results) : base(project, results)
        {
        }
    }
}
