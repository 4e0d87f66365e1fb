using Elnenor.Library;
using Elnenor.Player.UI.MediaBrowser;

namespace Elnenor.Player.SearchMAM
{
    /// <summary>
    /// The project explorer's view: the objects of the container selected in the project's tree
    /// (the project itself until one is).
    /// </summary>
    public class ProjectExplorerTreeManager : MediaAccessManager
    {
        public ProjectExplorerTreeManager(MLProject project, CtrlSearchResults results) : base(project, results)
        {
        }

        public CasObject SelectedContainer { get; set; }

        public override void RefreshClickHandle()
        {
            CasObject container = SelectedContainer ?? Project;
            container.LoadChildObjects(false);
            Show(container.ChildObjects);
        }
    }
}
