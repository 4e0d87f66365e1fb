/*
 * Exposes the selected project and objects, open-project lookup by GUID, the active explorer
 * manager, and four project events, all typed MtsInvokerProjectHandler.
 */
using Elnenor.Utility;

namespace Elnenor.Library
{
    public interface IMLManagerBasic
    {
        MLProject SelectedProject { get; set; }

        CasObjectCollection SelectedObjects { get; set; }

        bool IsProjectOpen(string projectGUID);
        IMtsExplorerManager ActiveExplorerManagerBasic { get; }

        event MtsInvokerProjectHandler ProjectClosed;

        event MtsInvokerProjectHandler ProjectClosing;

        event MtsInvokerProjectHandler ProjectOpened;

        event MtsInvokerProjectHandler SelectedProjectChanged;

        MLProject GetOpenProject(string projectGUID);
    }
}
