using Elnenor.Player.SearchMAM;

namespace Elnenor.Player.UI.MediaBrowser
{
    /// <summary>
    /// A view of a MAM project listed in the browser's results: the manager that lists it, and
    /// the results control it is shown in, which serves its commands.
    /// </summary>
    public class ProjectView
    {
        private readonly CtrlSearchResults results;

        public ProjectView(MediaAccessManager manager, CtrlSearchResults results)
        {
            Manager = manager;
            this.results = results;
        }

        public MediaAccessManager Manager { get; }

        public CtrlSearchResults GetProjectService()
        {
            return results;
        }
    }
}
