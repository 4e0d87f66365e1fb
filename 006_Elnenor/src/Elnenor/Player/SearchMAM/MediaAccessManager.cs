using System;
using System.Collections.Generic;
using System.Linq;
using Elnenor.Library;
using Elnenor.Player.UI.MediaBrowser;

namespace Elnenor.Player.SearchMAM
{
    /// <summary>
    /// A view of a MAM project in the MAM browser: it reads the project's objects it shows and
    /// lists them in the browser's results, as the view shown.
    /// </summary>
    public abstract class MediaAccessManager
    {
        private readonly CtrlSearchResults results;
        private List<CasObject> shown = new List<CasObject>();

        protected MediaAccessManager(MLProject project, CtrlSearchResults results)
        {
            Project = project;
            this.results = results;
        }

        public MLProject Project { get; }

        /// <summary>
        /// Reads the view's objects again and lists them.
        /// </summary>
        public virtual void RefreshClickHandle()
        {
            Show(shown);
        }

        /// <summary>
        /// A command of the browser's menus sent to the view: the views have no command of their
        /// own but Refresh, so it reads their objects again.
        /// </summary>
        public void MenuCommandHandler(object sender, EventArgs e)
        {
            RefreshClickHandle();
        }

        /// <summary>
        /// Lists the objects by name, read for those that come without.
        /// </summary>
        protected void Show(IEnumerable<CasObject> objects)
        {
            shown = objects.ToList();
            foreach (CasObject obj in shown.Where(obj => obj.ObjectName == null))
                obj.LoadName();
            results.Show(new ProjectView(this, results), shown);
        }
    }
}
