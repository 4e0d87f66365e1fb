/*
 * Toolbar manager contract: it adds, removes and registers toolbars by object or ID, shows, hides
 * or toggles them, and reports visibility changes by toolbar ID through an event.
 */
using System.Collections.Generic;

namespace Elnenor.MAM.UI
{
    public delegate void ToolBarEventHandler(object sender, string toolBarId);

    public interface IToolBarManager
    {


        event ToolBarEventHandler ToolBarVisibilityChanged;


        IList<IToolBar> ToolBars { get; }

        void AddToolBar(IToolBar item);
        void RemoveToolBar(IToolBar item);
        void RemoveToolBar(string id);

        void RegisterToolBar(string id, object toolStripBar, IToolBar bar = null);

        bool IsToolBarVisible(string id);
        void ShowHideToolBar(string id, bool show);

        void ToogleToolBarVisibility(string id);
    }

}
