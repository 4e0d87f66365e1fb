using System;
using System.Collections;
using Elnenor.Library;

namespace Elnenor.Player.SearchMAM
{
    /// <summary>
    /// A text search of the project of its search manager, for all kinds of media. Whoever runs
    /// it listens to ExpressionChanged; the hits are in results, their number in resultsCount.
    /// </summary>
    public class ElnenorSearch : CasSearch
    {
        public int resultsCount;

        public ElnenorSearch(SearchMAMManager accessManager)
        {
            AccessManager = accessManager;
            ProjectsToSearch = new CasObjectCollection { accessManager.Project };
            CriteriaList = new ArrayList();
            ResultList = new CasObjectCollection();
        }

        public event EventHandler ExpressionChanged;

        public SearchMAMManager AccessManager { get; }

        public string Expression
        {
            get { return InputText; }
            set
            {
                InputText = value;
                ExpressionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public CasObjectCollection results
        {
            get { return ResultList; }
        }
    }
}
