using Elnenor.Library;
using Elnenor.Player.UI.MediaBrowser;

namespace Elnenor.Player.SearchMAM
{
    /// <summary>
    /// The MAM browser's search view: the hits of the last search run on the project.
    /// </summary>
    public class SearchMAMManager : MediaAccessManager
    {
        private ElnenorSearch search;

        public SearchMAMManager(MLProject project, CtrlSearchResults results) : base(project, results)
        {
        }

        /// <summary>
        /// Runs the search on the project and lists its hits.
        /// </summary>
        public void Run(ElnenorSearch request)
        {
            search = request;
            request.Search();
            request.resultsCount = request.ResultList.Count;
            Show(request.ResultList);
        }

        public override void RefreshClickHandle()
        {
            if (search != null)
                Run(search);
        }
    }
}
