/*
 * Builds and runs metadata searches over one or more projects and gathers the matching objects
 * into a CasObjectCollection. Callers set the criteria, categories, input text, options and target
 * projects, then call Search. For each language index and each project, Search builds a SQL Server
 * or PostgreSQL query string, runs it through the project's database and turns the returned rows
 * into result objects. The query text is assembled by string concatenation in shared state
 * (strQuery, strFilterQuery, FieldCount), so the builders must run in the order buildQuery drives
 * them. The static members parse typed search text into criteria, render criteria as readable
 * text, and load and run saved filter bins.
 */
using Elnenor.Library.Enums;
using Elnenor.MAM;
using Elnenor.MAM.Services;
using Elnenor.MAM.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using PridaRex.Classes.Common;
using Npgsql;

namespace Elnenor.Library
{
    /// <summary>
    /// Only state without a NonSerialized mark survives serialization: the language list, the two
    /// flags below, and auto-properties such as CriteriaList, CategoryList, SearchType, SearchLogic
    /// and Options. Query text, results, projects and bins are dropped from a serialized copy.
    /// </summary>
    [Serializable]
    public class CasSearch
    {
        // Event
        public delegate void OnSearchHandler(CasSearch e);
        /// <summary>
        /// The event's field is marked NonSerialized, so subscribers are not serialized with the
        /// search. prepareSearch raises it at the very start of Search, before the project list is
        /// checked, so handlers run even when there is nothing to search.
        /// </summary>
        [field: NonSerialized]
        public event OnSearchHandler SearchStarted;
        /// <summary>
        /// Raised by finishSearch once SearchTime holds the elapsed span. This also happens on the
        /// early return when no projects are set.
        /// </summary>
        [field: NonSerialized]
        public event OnSearchHandler SearchFinished;

        #region Variables
        /// <summary>
        /// Object IDs that getSearchResultObjects leaves out of the results. The check uses
        /// ArrayList.Contains, so an entry matches only if it is a boxed int equal to the row's
        /// ObjectID.
        /// </summary>
        [NonSerialized]
        private ArrayList m_ExceptObjects;
        [NonSerialized]
        private string strInputText;
        [NonSerialized]
        private CasObjectCollection m_binsToSearch;
        [NonSerialized]
        private CasObjectCollection m_projectsToSearch;
        /// <summary>
        /// Backing field of QueryString. The builders write it directly and through the property
        /// interchangeably, and after buildQuery it holds the text that Search executes.
        /// </summary>
        [NonSerialized]
        private string strQuery;
        /// <summary>
        /// Type, deleted-object and bin filter clause built by buildFilterQueryFor*, on the OBJECTS
        /// alias O. It is String.Empty when no filter applies.
        /// </summary>
        [NonSerialized]
        private string strFilterQuery;
        /// <summary>
        /// Row cap, where zero means no TOP or LIMIT clause. Search raises it by one while each
        /// query is built and restores it afterwards.
        /// </summary>
        [NonSerialized]
        private int m_MaxRow;
        /// <summary>
        /// Holds the start time of day while a search runs, then the elapsed span once finishSearch
        /// has run.
        /// </summary>
        [NonSerialized]
        private TimeSpan m_searchTime;
        [NonSerialized]
        private CasObjectCollection m_resultList;
        /// <summary>
        /// Number of criteria an object must satisfy under AND logic. A value above one becomes
        /// GROUP BY ... HAVING Count &gt; FieldCount - 1, so an object needs one matching metadata
        /// row per criterion. OR logic resets it to one.
        /// </summary>
        [NonSerialized]
        private int m_FieldCount;
        /// <summary>
        /// Its runtime type selects extra query parts. An MtsLocatorParam adds the start and
        /// duration range joins; an MtsILMRule adds storage-rule conditions to Advanced searches.
        /// </summary>
        [NonSerialized]
        private object m_Tag;

        /// <summary>
        /// Language indexes to search; each index becomes the table name METADATA_&lt;index&gt;.
        /// Search unboxes the entries as int.
        /// </summary>
        private ArrayList m_Languages;
        private bool m_EnableLog;
        private bool m_ILMSearch;
        #endregion

        #region Properties
        /// <summary>
        /// Raw user text for Simple searches. ExtractKeywords splits it into keywords, and
        /// addAction logs it unchanged.
        /// </summary>
        public string InputText { get { return strInputText; } set { strInputText = value; } }
        /// <summary>
        /// When false, ShowErrorMessage returns without showing anything.
        /// </summary>
        public bool EnableShowPopup { get; set; }
        /// <summary>
        /// When true, duplicate rows are kept (no DISTINCT and no existence check), so
        /// SetMatchCount can count how often each object matched and order the results by that
        /// count.
        /// </summary>
        public bool ShowMatchCount { get; set; }
        /// <summary>
        /// Makes the category query select objects that have no row in CATEGORIED_OBJECTS, instead
        /// of filtering by CategoryList.
        /// </summary>
        public bool SearchForNonCategorizedObjects { get; set; }

        public bool EnableLog { get { return m_EnableLog; } set { m_EnableLog = value; } }
        /// <summary>
        /// Read by addAction: an Advanced search is then logged under storage management for
        /// projects that do not save search criteria.
        /// </summary>
        public bool ILMRunSearch { get { return m_ILMSearch; } set { m_ILMSearch = value; } }

        public ArrayList ExceptObjects { get { return m_ExceptObjects; } set { m_ExceptObjects = value; } }
        /// <summary>
        /// Category IDs held as boxed ints; buildCategoryWherePart* enumerates them as int.
        /// </summary>
        public ArrayList CategoryList { get; set; }
        /// <summary>
        /// CasCriteria items. The list is sorted in place, with CasCriteria as the comparer, each
        /// time a where part is built.
        /// </summary>
        public ArrayList CriteriaList { get; set; }

        /// <summary>
        /// Bins whose ObjectIDs become an IN or NOT IN list on ParentObjectID. The list is used
        /// only when SearchSpecificBins or ExcludeSpecificBins is set.
        /// </summary>
        public CasObjectCollection BinsToSearch { get { return m_binsToSearch; } set { m_binsToSearch = value; } }
        /// <summary>
        /// Entries are cast to MLProject. A null or empty collection makes Search finish without
        /// running any query.
        /// </summary>
        public CasObjectCollection ProjectsToSearch { get { return m_projectsToSearch; } set { m_projectsToSearch = value; } }

        /// <summary>
        /// Simple searches use InputText, Advanced searches use CriteriaList, and Category searches
        /// use CategoryList.
        /// </summary>
        public Elnenor.Library.Enums.CasSearchType SearchType { get; set; }
        public Elnenor.Library.Enums.CasSearchLocation SearchLocation { get; set; }
        /// <summary>
        /// Logic between criteria or keywords. Its enum name is written straight into the SQL text,
        /// and OR resets FieldCount to one.
        /// </summary>
        public Elnenor.Library.Enums.CasSearchLogic SearchLogic { get; set; }

        /// <summary>
        /// Zero skips sorting. Otherwise sortResults looks the field up in each project and sorts
        /// the whole accumulated result list.
        /// </summary>
        public int SortFieldID { get; set; }
        public Elnenor.Library.Enums.CasSearchSortDirection SortDirection { get; set; }
        public string QueryString { get { return strQuery; } set { strQuery = value; } }
        public string FilterQueryString { get { return strFilterQuery; } set { strFilterQuery = value; } }
        public int MaxRows { get { return m_MaxRow; } set { m_MaxRow = value; } }
        public TimeSpan SearchTime { get { return m_searchTime; } set { m_searchTime = value; } }
        public CasObjectCollection ResultList { get { return m_resultList; } set { m_resultList = value; } }
        public int FieldCount { get { return m_FieldCount; } set { m_FieldCount = value; } }
        public object Tag { get { return m_Tag; } set { m_Tag = value; } }
        /// <summary>
        /// Setting this list also turns EnableOtherLanguages on, and that flag is what makes Search
        /// use it. The constructor assigns the field directly, so a new search stays on index 0
        /// until this setter is used.
        /// </summary>
        public ArrayList Languages
        {
            get { return m_Languages; }
            set
            {
                m_Languages = value;
                EnableOtherLanguages = true;
            }
        }
        public bool EnableOtherLanguages { get; set; }
        public CasSearchOptipons Options { get; set; }
        #endregion

        #region Mixed

        /// <summary>
        /// Reads the row cap from application settings when they are loaded. When the settings or
        /// the entry are missing, it falls back to CasStatics.MAX_ROW_COUNT.
        /// </summary>
        public CasSearch()
        {
            ShowMatchCount = false;
            Options = new CasSearchOptipons();
            if (MLSettings.Options != null)
            {
                m_MaxRow = Convert.ToInt32(MLSettings.Options[MLSettings.View_MaxSearchResultCount] ?? CasStatics.MAX_ROW_COUNT);
            }
            else
            {
                m_MaxRow = CasStatics.MAX_ROW_COUNT;
            }
            // Six is only the initial capacity. The field is set directly rather than through
            // Languages, so EnableOtherLanguages stays false and Search queries index 0 only.
            m_Languages = new ArrayList(6) { MtsLanguages.SelectedLanguage };
            m_ExceptObjects = new ArrayList();
            CriteriaList = null;
            CategoryList = null;
            BinsToSearch = null;
            ProjectsToSearch = null;
            SearchType = CasSearchType.Simple;
            SearchLocation = CasSearchLocation.CurrentProject;
            strQuery = null;
            strFilterQuery = null;
            FieldCount = 0;
            SearchLogic = Enums.CasSearchLogic.AND;
            SearchTime = new TimeSpan();
            ResultList = null;
        }

        /// <summary>
        /// Copies criteria, categories, bins, projects, search type, location, logic, both query
        /// strings and FieldCount. Options, InputText, sort settings, flags and languages start
        /// fresh, and ResultList and SearchTime are reset. ArrayList.Clone is shallow, so the
        /// copied criteria list shares its CasCriteria objects with the source.
        /// </summary>
        public CasSearch(CasSearch search)
        {
            Options = new CasSearchOptipons();
            m_MaxRow = Convert.ToInt32(MLSettings.Options[MLSettings.View_MaxSearchResultCount] ?? CasStatics.MAX_ROW_COUNT);
            m_Languages = new ArrayList(6) { MtsLanguages.SelectedLanguage };
            CriteriaList = search.CriteriaList == null ? null : search.CriteriaList.Clone() as ArrayList;
            CategoryList = search.CategoryList == null ? null : search.CategoryList.Clone() as ArrayList;
            BinsToSearch = search.BinsToSearch == null ? null : search.BinsToSearch.Clone();
            ProjectsToSearch = search.ProjectsToSearch == null ? null : search.ProjectsToSearch.Clone();
            SearchType = search.SearchType;
            SearchLocation = search.SearchLocation;
            strQuery = search.QueryString;
            strFilterQuery = search.FilterQueryString;
            FieldCount = search.FieldCount;
            SearchLogic = search.SearchLogic;
            SearchTime = new TimeSpan();
            ResultList = null;
        }
        /// <summary>
        /// Replaces placeholder tokens in criterion values just before a search, writing the
        /// results back into the criteria. After one call the tokens are gone, so a second call
        /// changes nothing. It requires ProjectsToSearch[0] to be an MLProject and CriteriaList to
        /// be non-null.
        /// </summary>
        public void UpdateCriteriaParameters()
        {
            MLProject proj = ProjectsToSearch[0] as MLProject;
            CasCriteria crit = null;
            for (int i = 0; i < CriteriaList.Count; i++)
            {
                crit = CriteriaList[i] as CasCriteria;
                if (crit.Field != null)
                {
                    if (crit.Field.Type == CasFieldType.String || crit.Field.Type == CasFieldType.Text)
                    {
                        if (crit.FirstValue != null)
                        {
                            string val = crit.FirstValue.ToString();
                            // For domain D and user U, the value 'owner [OsUser]' becomes 'owner
                            // D\U'. [ElnenorUser] is left untouched when the project has no
                            // logged-in user.
                            val = val.Replace("[OsUser]", Environment.UserDomainName + "\\" + Environment.UserName);
                            if (proj.CurrentUser != null)
                            {
                                val = val.Replace("[ElnenorUser]", proj.CurrentUser.Username);
                            }
                            val = val.Replace("[ComputerName]", CasStatics.PC_FULLNAME);
                            crit.FirstValue = val;
                        }
                        if (crit.SecondValue != null)
                        {
                            string val = crit.SecondValue.ToString();
                            val = val.Replace("[OsUser]", Environment.UserDomainName + "\\" + Environment.UserName);
                            if (proj.CurrentUser != null)
                            {
                                val = val.Replace("[ElnenorUser]", proj.CurrentUser.Username);
                            }
                            val = val.Replace("[ComputerName]", CasStatics.PC_FULLNAME);
                            crit.SecondValue = val;
                        }
                    }
                    else if (crit.Field.Type == CasFieldType.Date)
                    {
                        if (crit.FirstValue != null)
                        {
                            string val = crit.FirstValue.ToString();
                            // Only a value that is exactly [Now] is replaced, with the current
                            // DateTime. Text that merely contains the token stays a string.
                            if (val == "[Now]")
                            {
                                crit.FirstValue = DateTime.Now;
                            }
                        }
                        if (crit.SecondValue != null)
                        {
                            string val = crit.SecondValue.ToString();
                            if (val == "[Now]")
                            {
                                crit.SecondValue = DateTime.Now;
                            }
                        }
                    }
                    else if (crit.Field.Type == CasFieldType.Time)
                    {
                        if (crit.FirstValue != null)
                        {
                            string val = crit.FirstValue.ToString();
                            if (val == "[Now]")
                            {
                                // Time fields receive a TimeSpan rather than a DateTime, the same
                                // type that getTime produces for typed times.
                                crit.FirstValue = DateTime.Now.TimeOfDay;
                            }
                        }
                        if (crit.SecondValue != null)
                        {
                            string val = crit.SecondValue.ToString();
                            if (val == "[Now]")
                            {
                                crit.SecondValue = DateTime.Now.TimeOfDay;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// True only when some criterion matches both the field ID and the subfield ID. Criteria
        /// without a subfield never match, and field must not be null.
        /// </summary>
        public bool ContainsCriteriaField(CasField field, CasField subField)
        {
            if (CriteriaList == null) { return false; }
            foreach (CasCriteria criteria in CriteriaList)
            {
                if (criteria.Field != null && criteria.Field.ID == field.ID)
                {
                    if (criteria.SubField != null && criteria.SubField.ID == subField.ID)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Matches on the main field ID only, ignores subfields, and stops at the first hit.
        /// </summary>
        public bool ContainsCriteriaField(CasField field)
        {
            if (CriteriaList == null) { return false; }
            foreach (CasCriteria criteria in CriteriaList)
            {
                if (criteria.Field.ID == field.ID)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// A fresh CasCriteria serves as the IComparer, so the order comes from CasCriteria's
        /// comparison. The list passed in is reordered in place.
        /// </summary>
        public void Sort(ArrayList source)
        {
            IComparer comparer = new CasCriteria();
            source.Sort(comparer);
        }
        /// <summary>
        /// Adds a criterion or updates an existing one. With subField set, the key is a criterion
        /// whose SubField has that ID; with only field set, the key is one whose Field has that ID.
        /// An update keeps the existing Field and SubField and replaces only the type and the two
        /// values.
        /// </summary>
        public void AddCriteria(CasField field, CasField subField, CasCriteriaType criteriaType, object firstItem, object secondItem)
        {
            // The first call creates the list and adds without any lookup.
            if (CriteriaList == null)
            {
                CriteriaList = new ArrayList();
                CriteriaList.Add(new CasCriteria(field, subField, criteriaType, firstItem, secondItem));
                return;
            }

            CasField temp = null;
            bool isLookField = false;
            if (subField != null)
            {
                temp = subField;
            }
            else if (field != null)
            {
                temp = field;
                isLookField = true;
            }
            CasCriteria existCriteria = GetCriteria(temp.ID, isLookField);
            if (existCriteria == null)
            {
                existCriteria = new CasCriteria(field, subField, criteriaType, firstItem, secondItem);
                CriteriaList.Add(existCriteria);
            }
            else
            {
                existCriteria.CriteriaType = criteriaType;
                existCriteria.FirstValue = firstItem;
                existCriteria.SecondValue = secondItem;
            }
        }
        /// <summary>
        /// Writes a search entry to each project's action log. Simple searches log the input text,
        /// Advanced searches log a readable criteria summary, and Category searches log nothing.
        /// Projects whose SaveSearchCriterias setting is false (default true) are skipped, except
        /// that an ILM Advanced search is then logged under storage management.
        /// </summary>
        private void addAction()
        {
            string actionDetail;
            switch (SearchType)
            {
                case CasSearchType.Simple:
                    foreach (MLProject proj in ProjectsToSearch)
                    {
                        if (proj.ProjectInfo.GetBooleanValue("SaveSearchCriterias", true))
                        {
                            proj.Database.AddAction(CasActionGroup.Search, proj.ObjectName, CasActionType.SearchSimple, InputText);
                        }
                    }
                    break;
                case CasSearchType.Advanced:
                    actionDetail = "";
                    foreach (CasCriteria criteria in CriteriaList)
                    {
                        actionDetail += ", " + criteria.Field.Name;
                        actionDetail += " " + criteria.CriteriaType.ToString() + " '" + criteria.FirstValue?.ToString();
                        if (criteria.SecondValue != null)
                        {
                            actionDetail += " - " + criteria.SecondValue?.ToString();
                        }
                        actionDetail += "' ";
                    }
                    // Each criterion adds ", Name Type 'v1 - v2' ", so dropping the first
                    // character removes the leading comma. Two criteria give " Title Contains
                    // 'news' , Year Between '2000 - 2010' ".
                    if (actionDetail.Length > 0)
                    {
                        actionDetail = actionDetail.Remove(0, 1);
                    }

                    foreach (MLProject proj in ProjectsToSearch)
                    {
                        if (proj.ProjectInfo.GetBooleanValue("SaveSearchCriterias", true))
                        {
                            proj.Database.AddAction(CasActionGroup.Search, proj.ObjectName, CasActionType.SearchAdvanced, actionDetail);
                        }
                        else if (ILMRunSearch)
                        {
                            proj.Database.AddAction(CasActionGroup.StorageManagement, proj.ObjectName, CasActionType.ILMRuleSearch, actionDetail);
                        }
                    }
                    break;
            }
        }

        #endregion


        /// <summary>
        /// Cancels the command that Search is executing, if any. m_Command is non-null only during
        /// ExecuteSelectQuery, so a call at any other time does nothing. Any exception from the
        /// cancel attempt is swallowed.
        /// </summary>
        public void Cancel()
        {
            try
            {
                if (m_Command != null)
                {
                    m_Command.Cancel();
                }
            }
            catch (Exception) { }
        }

        #region Search & GetResult operations
        /// <summary>
        /// Runs the whole search. It raises SearchStarted and resets ResultList. For each language
        /// index and each project it builds a query, executes it and appends the objects found.
        /// Finally it records the elapsed time, raises SearchFinished and reports a full-text error
        /// if one was captured. Results from every language and project accumulate in one
        /// ResultList.
        /// </summary>
        public void Search()
        {
            // ResultList is replaced first, so even the early return below leaves an empty
            // collection rather than the previous results.
            ResultList = new CasObjectCollection();
            prepareSearch();
            if (ProjectsToSearch == null || ProjectsToSearch.Count == 0)
            {
                finishSearch();
                return;
            }

            startSearch();

            addAction();

            DataTable dtSearchResult;
            ArrayList languageList = new ArrayList();
            // The Languages list is used only when EnableOtherLanguages has been turned on.
            // Otherwise, or when the list is empty, index 0 alone is searched, which means
            // METADATA_0.
            if (EnableOtherLanguages)
            {
                languageList.AddRange(Languages);
            }
            if (languageList.Count == 0)
            {
                languageList.Add(0);
            }

            // The same variable is passed by ref to every query. Whatever the database layer
            // leaves in it after the loop reaches ShowErrorMessage.
            DbException exception = null;
            foreach (int languageIndex in languageList)
            {
                for (int i = 0; i < ProjectsToSearch.Count; i++)
                {
                    MLProject project = ProjectsToSearch[i] as MLProject;
                    // The query is built for one row more than MaxRows, and the cap is restored
                    // afterwards. With MaxRows 100 the SQL Server query reads Top 101 and the
                    // PostgreSQL one LIMIT 101. Zero stays zero, which means no cap.
                    if (MaxRows != 0)
                    {
                        MaxRows++;
                    }
                    buildQuery(languageIndex, project);
                    if (MaxRows != 0)
                    {
                        MaxRows--;
                    }
                    // An empty query string skips the project without touching the results.
                    if (!String.IsNullOrEmpty(QueryString))
                    {
                        // Appends a SQL Server query hint when the project enables parallel search
                        // plans. The hint goes at the very end of the text, after ORDER BY.
                        if (project.ProjectInfo.GetBooleanValue("EnableParallelSearchPlan", false))
                        {
                            strQuery += "\r\nOPTION(USE HINT('ENABLE_PARALLEL_PLAN_PREFERENCE'))";
                        }

                        // m_Command is set for the duration of the call so Cancel can reach it,
                        // and is cleared right after.
                        m_Command = project.Database.CreateDbCommand();
                        dtSearchResult = project.Database.ExecuteSelectQuery(QueryString, ref m_Command, ref exception);
                        m_Command = null;

                        // A null table or a table with no rows leaves the results unchanged and
                        // moves on. Any failure is surfaced only through exception.
                        if (dtSearchResult == null)
                        {
                            continue;
                        }
                        if (dtSearchResult.Rows.Count == 0)
                        {
                            continue;
                        }

                        // Duplicates are filtered out only when match counting is off, because
                        // SetMatchCount needs every repeated row.
                        getSearchResultObjects(dtSearchResult, project, !ShowMatchCount);
                        // Sorting and match counting run on the whole accumulated ResultList after
                        // each project, not only on the rows just added.
                        if (SortFieldID != 0)
                        {
                            sortResults(project);
                        }
                        if (ShowMatchCount)
                        {
                            ResultList = SetMatchCount(ResultList);
                        }
                    }
                }
            }
            finishSearch();
            ShowErrorMessage(exception);
        }

        /// <summary>
        /// Tags each object with how many entries share its ObjectID, then keeps the first entry
        /// per ObjectID and owner project and sorts by the tag. Example: IDs [5, 7, 5, 5] from one
        /// project give tags 3, 1, 3, 3, and the result holds 5 (tag 3) and 7 (tag 1) in SortByTag
        /// order. The count ignores the project, while the de-duplication uses it. The nested loop
        /// grows with the square of the collection size.
        /// </summary>
        private CasObjectCollection SetMatchCount(CasObjectCollection coll)
        {
            for (int i = 0; i < coll.Count; i++)
            {
                CasObject obj = coll[i];
                int tmpCount = 0;
                for (int j = 0; j < coll.Count; j++)
                {
                    if (coll[j].ObjectID == obj.ObjectID)
                    {
                        tmpCount++;
                    }
                }
                obj.Tag = tmpCount;
            }
            CasObjectCollection retColl = new CasObjectCollection();
            for (int k = 0; k < coll.Count; k++)
            {
                CasObject tmpObj = coll[k];
                if (retColl.GetItem(tmpObj.ObjectID, tmpObj.OwnerProject) == null)
                {
                    retColl.Add(tmpObj);
                }
            }

            retColl.SortByTag();
            return retColl;
        }

        /// <summary>
        /// Returns without sorting when the sort field is not defined in the given project. Objects
        /// without metadata get a CasMetadata attached before SortByField runs. Only
        /// CasSearchSortDirection.Descending requests descending order.
        /// </summary>
        private void sortResults(MLProject project)
        {
            CasField field = project.FindField(SortFieldID);
            if (field == null)
            {
                return;
            }
            IComparer sortComparer = field.GetComparer();

            foreach (CasObject cobj in ResultList)
            {
                if (cobj.Metadata == null)
                {
                    cobj.Metadata = new CasMetadata(cobj);
                }
            }
            ResultList.SortByField(field, SortDirection == CasSearchSortDirection.Descending);

            ResultList.IsSorted = true;
        }

        /// <summary>
        /// Shows a localized full-text error only when all three hold: popups are enabled, the
        /// exception is a SqlException, and one of its errors has number 7601. Any other exception
        /// is dropped silently. At most one message box is shown, even if several errors match.
        /// </summary>
        private void ShowErrorMessage(Exception exception)
        {
            if (!EnableShowPopup)
            {
                return;
            }
            if (exception == null) return;
            SqlException ex = exception as SqlException;
            if (ex == null)
            {
                return;
            }
            for (int i = 0; i < ex.Errors.Count; i++)
            {
                if (ex.Errors[i].Number == 7601)
                {
                    IUserInterfaceService service = ServiceLocator.GetService<IUserInterfaceService>();
                    service.MessageBox.Show(CasLang.GetStatement("Search", "FullTextError"));
                    break;
                }
            }
        }
        /// <summary>
        /// Handlers run before ProjectsToSearch is checked in Search.
        /// </summary>
        private void prepareSearch()
        {
            if (SearchStarted != null)
                SearchStarted(this);
        }
        /// <summary>
        /// Stores the start as a time of day. finishSearch subtracts it from the time of day at
        /// finish, which turns SearchTime into the elapsed span.
        /// </summary>
        private void startSearch()
        {
            SearchTime = DateTime.Now.TimeOfDay;
        }
        private void finishSearch()
        {
            SearchTime = DateTime.Now.TimeOfDay.Subtract(SearchTime);
            if (SearchFinished != null)
                SearchFinished(this);
        }

        /// <summary>
        /// Turns query rows into lightweight CasObject entries owned by the project. Only the
        /// ObjectID column is required. When their columns are absent, as in grouped queries that
        /// select ObjectID alone, ObjectType defaults to Asset and SubType, AssetFormat and
        /// AssetType default to None. Rows whose ObjectID equals the project's own ObjectID, or
        /// that appear in ExceptObjects, are skipped.
        /// </summary>
        private void getSearchResultObjects(DataTable dtResult, MLProject project, bool checkExist)
        {
            if (dtResult == null) return;
            if (dtResult.Rows.Count == 0) return;

            int myObjectID = project.ObjectID;
            if (ResultList == null) this.ResultList = new CasObjectCollection();
            // The queries that select ParentObjectID also select HasSecurity and SecurityTFU.
            // Those two columns are therefore read without a check, and a parent stub carries the
            // security flags.
            bool containsParentID = dtResult.Columns.Contains("ParentObjectID");
            foreach (DataRow dr in dtResult.Rows)
            {
                int objectID = Convert.ToInt32(dr["ObjectID"]);
                if (objectID == myObjectID) continue;
                if (ExceptObjects != null && ExceptObjects.Contains(objectID)) continue;
                CasObject obj = new CasObject
                {
                    ObjectID = objectID,
                    OwnerProject = project,
                    GUID = null,
                    ObjectType = !dtResult.Columns.Contains("ObjectType") ? CasObjectType.Asset : (CasObjectType)Convert.ToInt16(dr["ObjectType"]),
                    ObjectSubType = !dtResult.Columns.Contains("SubType") ? CasObjectType.None : (CasObjectType)Convert.ToInt16(dr["SubType"]),
                    AssetFormat = !dtResult.Columns.Contains("AssetFormat") ? CasFormat.None : (CasFormat)Convert.ToInt16(dr["AssetFormat"]),
                    AssetType = !dtResult.Columns.Contains("AssetType") ? CasObjectType.None : (CasObjectType)Convert.ToInt16(dr["AssetType"])
                };
                if (containsParentID)
                {
                    CasObject parent = new CasObject(Convert.ToInt32(dr["ParentObjectID"]))
                    {
                        OwnerProject = project,
                        HasSecurity = Convert.ToBoolean(dr["HasSecurity"]),
                        SecurityTFU = Convert.ToBoolean(dr["SecurityTFU"])
                    };
                    obj.ParentObject = parent;
                }
                // With checkExist, an object already in ResultList for the same project is not
                // added again, for example when another language finds it a second time.
                if (checkExist)
                {
                    if (ResultList.GetItem(obj.ObjectID, obj.OwnerProject) == null)
                    {
                        ResultList.Add(obj);
                    }
                }
                else
                {
                    ResultList.Add(obj);
                }
            }
        }
        #endregion

        #region Build Search Quary
        /// <summary>
        /// Criteria already turned into SQL during the current where-part build. The initializer
        /// does not run when an object is deserialized, so the field can be null then, and the
        /// builders check for that before clearing it.
        /// </summary>
        [NonSerialized]
        private ArrayList m_ProceededCriteria = new ArrayList();
        /// <summary>
        /// Command of the query currently executing, kept only so Cancel can reach it.
        /// </summary>
        [NonSerialized]
        private DbCommand m_Command;

        /// <summary>
        /// Linear scan that returns the first list item CasCriteria.Equals considers equal to the
        /// probe. A null list yields null.
        /// </summary>
        private CasCriteria contains(CasCriteria criter, ArrayList list)
        {
            if (list == null) { return null; }
            foreach (CasCriteria item in list)
            {
                if (item.Equals(criter))
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Builds a probe criterion that holds only a field with the given ID, then checks
        /// CriteriaList with CasCriteria.Equals. The answer therefore depends on how Equals treats
        /// a criterion that has only a field.
        /// </summary>
        private bool ContainsCriteria(int fieldID)
        {
            CasField f = new CasField(fieldID);
            CasCriteria c = new CasCriteria(f);
            return contains(c, CriteriaList) != null;
        }
        private CasCriteria ContainsInProceededCriteria(CasCriteria criter)
        {
            return contains(criter, m_ProceededCriteria);
        }
        /// <summary>
        /// With lookField true, returns the first criterion whose main Field has the ID; with
        /// false, the first whose SubField has it. Requires CriteriaList to be non-null.
        /// </summary>
        public CasCriteria GetCriteria(int fieldID, bool lookField)
        {
            foreach (CasCriteria criteria in CriteriaList)
            {
                if (lookField)
                {
                    if (criteria.Field == null || criteria.Field.ID != fieldID) { continue; }
                    return criteria;
                }
                else
                {
                    if (criteria.SubField != null && criteria.SubField.ID == fieldID)
                    {
                        return criteria;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Picks the dialect builder by database type. SQL and NoSearch share the SQL Server
        /// builder, and PostgreSQL has its own. Oracle and any other type build nothing and leave
        /// QueryString as it was.
        /// </summary>
        private void buildQuery(int languageIndex, MLProject curProject)
        {
            switch (curProject.DatabaseType)
            {
                case CasDatabaseType.SQL:
                case CasDatabaseType.NoSearch:
                    buildQueryForSQL(languageIndex, curProject);
                    break;
                case CasDatabaseType.Oracle:
                    break;
                case CasDatabaseType.PostgreSQL:
                    buildQueryForPostgreSQL(languageIndex, curProject);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Builds the SQL Server query for one language and project into QueryString. Category
        /// searches use the category query alone. Other searches build the criteria where part and
        /// the filter, adjust them for dynamic fields and ILM rules, select from
        /// METADATA_&lt;language&gt; aliased M (joined to OBJECTS O when a filter exists), and
        /// append the locator, HAVING and category parts. A final pass rewrites multi-criteria AND
        /// queries as a grouped subquery and adds ORDER BY ObjectID DESC.
        /// </summary>
        private void buildQueryForSQL(int languageIndex, MLProject curProject)
        {
            string strPostOrder = " ORDER BY O.ObjectID ";
            // Free-text mode is switched off before the where part is built, so full-text Simple
            // searches take the CONTAINS form.
            Options.SearchFullTextAsFreeText = false;
            int tmpFieldCount = 0;

            // DISTINCT collapses an object that matched through several metadata rows. Match
            // counting needs those repeats, so it drops DISTINCT. A MaxRows above zero adds TOP n,
            // for example ' SELECT DISTINCT Top 101'.
            string strTop = " SELECT DISTINCT ";
            if (ShowMatchCount)
            {
                strTop = " SELECT ";
            }
            if (MaxRows > 0) { strTop += "Top " + MaxRows.ToString(); }

            if (SearchType == CasSearchType.Category)
            {
                strQuery = buildCategoryQueryForSQL(curProject);
            }
            else
            {

                buildWherePartQueryForSQL(languageIndex);
                setDynamicSearchMetadataForSQL(curProject);

                string strWhere = QueryString;
                string strFilterWhere = FilterQueryString;

                string metaTablename = null;
                string havingGroup = null;
                metaTablename = "METADATA_" + languageIndex;
                // Under AND logic with n criteria, an object needs more than n - 1 matching rows;
                // with 3 criteria the clause is HAVING Count(M.ObjectID) > 2. OR logic sets
                // FieldCount to 1, which gives HAVING > 0, and any matched object passes that.
                if (FieldCount > 1)
                {
                    if (SearchLogic == CasSearchLogic.OR)
                    {
                        FieldCount = 1;
                    }
                    havingGroup = " GROUP BY M.ObjectID HAVING Count(M.ObjectID) > " + (FieldCount - 1);
                }
                // The snapshot is taken before buildCategoryQueryForSQL runs below, because that
                // call resets FieldCount to the number of categories. The final rewrite must use
                // the criteria count.
                tmpFieldCount = FieldCount;
                MtsLocatorParam locatorParam = null;
                // A locator search cross-joins three aliases of the metadata table with OBJECTS.
                // The join conditions and the time-range test are appended further down, so the
                // WHERE keyword is written here.
                if (Tag != null && Tag is MtsLocatorParam)
                {
                    locatorParam = Tag as MtsLocatorParam;
                    strQuery = strTop + " M.ObjectID FROM " + metaTablename + " M, " + metaTablename + " M1, " + metaTablename + " M2,  OBJECTS O WHERE ";
                    if (!String.IsNullOrEmpty(strWhere))
                    {
                        strQuery += "( " + strWhere + " )  ";
                    }
                    strPostOrder = " ORDER BY M.ObjectID ";

                }
                else
                {
                    strPostOrder = " ORDER BY M.ObjectID ";

                    // A Simple search replaces the where part from buildWherePartQueryForSQL with
                    // its own keyword tests on [Value_String]. The tests use LIKE by default, or
                    // CONTAINS when thesaurus, inflectional, full-text or forced full-text
                    // applies, checked in that order.
                    if (SearchType == CasSearchType.Simple)
                    {
                        MtsSimpleSearchSettings simpleSettings = new MtsSimpleSearchSettings(curProject);
                        string filters = simpleSettings.GetFieldFilterForSQL();
                        string template = "M.ObjectID in (select ObjectID from METADATA_" + languageIndex + " where {0}) ";
                        string tmpValue = " [Value_String] LIKE N'%{0}%' ";
                        if (Options.SearchFullTextThesaurus && Options.SearchFullTextInflectional)
                        {
                            tmpValue = " CONTAINS([Value_String],'( FORMSOF ( Thesaurus, {0} )) OR (FORMSOF ( Inflectional, {0} )) ') "; ;
                        }
                        else if (Options.SearchFullTextThesaurus)
                        {
                            tmpValue = " CONTAINS([Value_String],'( FORMSOF ( Thesaurus, {0} )) ') ";
                        }
                        else if (Options.SearchFullTextInflectional)
                        {
                            tmpValue = " CONTAINS([Value_String],'( FORMSOF ( Inflectional, {0} )) ') ";
                        }
                        else if (Options.SearchFullTextEngine || simpleSettings.AlwaysForceFullTextSearch)
                        {
                            tmpValue = " CONTAINS([Value_String],'{0}') ";
                        }
                        // The project's field filters from the simple-search settings are ANDed
                        // inside the subquery template. The {0} placeholder is kept so the keyword
                        // condition can still be inserted.
                        if (filters.Length > 0)
                        {
                            template = string.Format(template, filters + " AND {0}");
                        }
                        var tempQuery = string.Format(template, tmpValue);
                        IList<string> searchKeywords = ExtractKeywords(InputText);
                        // A single keyword tests M directly without a subquery: 'red' gives "
                        // [Value_String] LIKE N'%red%' " plus any field filter. With several
                        // keywords, each becomes 'M.ObjectID in (select ObjectID from METADATA_n
                        // where ...)', so each may match a different row of the same object.
                        if (searchKeywords.Count == 1)
                        {
                            tempQuery = tmpValue;
                            if (filters.Length > 0)
                            {
                                tempQuery = tempQuery + " AND " + filters;
                            }
                        }
                        List<string> queryList = new List<string>();
                        if (!Options.SearchFullTextThesaurus)
                        {
                            if (Options.SearchFullTextEngine || simpleSettings.AlwaysForceFullTextSearch)
                            {
                                // For full-text without thesaurus, a multi-word phrase such as
                                // 'red car' becomes 'red ~ car', the NEAR shorthand in SQL Server
                                // CONTAINS.
                                searchKeywords = searchKeywords.Select(w => w.Contains(' ') ? w.Replace(" ", " ~ ") : w).ToList();
                            }
                        }
                        foreach (var inputWord in searchKeywords)
                        {
                            var inputQuery = string.Format(tempQuery, inputWord);
                            // When the project has RTF fields and GetRtfText changes the keyword,
                            // the condition ORs the plain and escaped forms inside the subquery
                            // template. A single keyword then also uses the subquery form.
                            if (simpleSettings.HasRTFFields)
                            {
                                var convertedWord = GetRtfText(inputWord);
                                if (String.Compare(inputWord, convertedWord) != 0)
                                {
                                    inputQuery = string.Format(template, string.Format(tmpValue, inputWord) + " OR " + string.Format(tmpValue, convertedWord));
                                }
                            }
                            queryList.Add(inputQuery);
                        }
                        // Keywords are joined with SearchLogic's name, for example ' AND '.
                        strWhere = string.Join(" " + SearchLogic + " ", queryList.ToArray());
                        // With two or more keywords, every test is a subquery, so the outer table
                        // becomes OBJECTS aliased M. The filter's O. prefixes are renamed to M.
                        // and moved into the WHERE, and strFilterWhere is cleared so no join is
                        // added.
                        if (queryList.Count > 1)
                        {
                            metaTablename = "OBJECTS";
                            strFilterWhere = strFilterWhere.Replace("O.", "M.");
                            strWhere = strFilterWhere + " AND " + strWhere;
                            strFilterWhere = String.Empty;
                        }
                    }

                    // Without a filter the query reads M alone; with one it joins OBJECTS O and
                    // takes the parent, security and type columns from O. When a HAVING clause
                    // follows, only ObjectID is selected so that grouping by M.ObjectID stays
                    // valid.
                    if (String.IsNullOrEmpty(strFilterWhere))
                    {
                        if (String.IsNullOrEmpty(havingGroup))
                        {
                            strQuery = strTop + " M.ObjectID, M.ParentObjectID, M.HasSecurity, M.SecurityTFU, M.ObjectType, M.SubType, M.AssetFormat, M.AssetType FROM " + metaTablename + " M WHERE " + strWhere;
                        }
                        else
                        {
                            strQuery = strTop + " M.ObjectID FROM " + metaTablename + " M WHERE " + strWhere;
                        }
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(havingGroup))
                        {
                            strQuery = strTop + " M.ObjectID, O.ParentObjectID, O.HasSecurity, O.SecurityTFU, O.ObjectType, O.SubType, O.AssetFormat, O.AssetType FROM " + metaTablename + " M INNER JOIN [OBJECTS] O ON M.ObjectID = O.ObjectID  WHERE ( " + strWhere + " )";
                        }
                        else
                        {
                            strQuery = strTop + " M.ObjectID FROM " + metaTablename + " M INNER JOIN [OBJECTS] O ON M.ObjectID = O.ObjectID  WHERE ( " + strWhere + " )";
                        }
                    }
                }
                // The filter is appended after the WHERE text. It gets an AND prefix only when a
                // where part exists, and an extra pair of parentheses.
                if (!String.IsNullOrEmpty(strFilterWhere))
                {
                    strFilterWhere = "(" + strFilterWhere + ")";
                    if (!String.IsNullOrEmpty(strWhere))
                    {
                        strFilterWhere = "AND " + strFilterWhere;
                    }
                    strQuery += strFilterWhere;
                }
                if (locatorParam != null)
                {
                    // Ties the three metadata aliases and OBJECTS to the same object, takes the
                    // start field on M1 and the duration field on M2, and keeps objects whose
                    // interval contains DateTicks. With start 1000, duration 500 and ticks 1200
                    // the row passes; with ticks 1600 it fails.
                    strQuery += " AND ( (O.ObjectID = M.ObjectID AND O.ObjectID = M1.ObjectID AND M1.ObjectID = M2.ObjectID)  " +
                        " AND  (M1.FieldID = " + locatorParam.StartDateFieldID + " AND M2.FieldID = " + locatorParam.DurationFieldID + ") " +
                        "AND ( M1.Value_Number <= " + locatorParam.DateTicks + ") AND ( (M1.Value_Number + M2.Value_Number) >= " + locatorParam.DateTicks + " ))";
                }
                // HAVING goes after the filter and locator parts. When nothing follows it, the
                // rewrite below finds it within the last 30 characters.
                strQuery += havingGroup;

                // A non-empty category query is added as an IN subquery. When HAVING was appended
                // just before, this AND becomes part of the HAVING condition, which the
                // CATEGORIED_OBJECTS branch below undoes.
                string categoryQuery = buildCategoryQueryForSQL(curProject);
                if (!String.IsNullOrEmpty(categoryQuery))
                {
                    strQuery += " AND M.ObjectID IN (" + categoryQuery + ") ";
                }
            }
            // Rewrite for AND searches over several criteria when HAVING ends the text. It cuts
            // HAVING off, drops DISTINCT, adds FieldID to the select and GROUP BY, and wraps the
            // result as SELECT ObjectID FROM (...) AS T1 GROUP BY ObjectID HAVING Count(ObjectID)
            // > n - 1. Each object-field pair then counts once, so several rows of one field
            // cannot make up the count for other criteria.
            if (tmpFieldCount > 1 && strQuery.Contains("HAVING Count(M.ObjectID)"))
            {
                if (strQuery.LastIndexOf("HAVING Count(M.ObjectID)") > strQuery.Length - 30)
                {
                    strQuery = strQuery.Remove(strQuery.LastIndexOf("HAVING Count(M.ObjectID)"));
                    strQuery = strQuery.Replace("DISTINCT", "").Replace("M.ObjectID FROM", "M.ObjectID, M.FieldID FROM").Replace
                        ("GROUP BY M.ObjectID", "GROUP BY M.ObjectID, M.FieldID");
                    string tempTop = "";
                    // The inner TOP is removed by keeping the text from the space after its number
                    // onward. The cap moves to the outer select, so it limits objects rather than
                    // object-field pairs.
                    if (MaxRows > 0)
                    {
                        int indexOfTop = strQuery.IndexOf("Top", StringComparison.InvariantCultureIgnoreCase);
                        strQuery = "SELECT" + strQuery.Substring(strQuery.IndexOf(' ', indexOfTop + 4));
                        tempTop = "Top " + MaxRows;
                    }
                    strQuery = "SELECT " + tempTop + " ObjectID FROM (" + strQuery + ") AS T1 GROUP BY ObjectID HAVING Count(ObjectID) > " + (tmpFieldCount - 1) + " ORDER BY ObjectID DESC";
                }
                else if (strQuery.Contains("CATEGORIED_OBJECTS"))
                {
                    strQuery = strQuery.Remove(strQuery.IndexOf("DISTINCT"), 9);
                    strQuery = strQuery.Replace("M.ObjectID FROM", "M.ObjectID, M.FieldID FROM").Replace
                        ("GROUP BY M.ObjectID", "GROUP BY M.ObjectID, M.FieldID");
                    int hstart = strQuery.IndexOf("HAVING");
                    int hend = strQuery.IndexOf("AND", hstart);
                    strQuery = strQuery.Remove(hstart + 6, hend - hstart - 3);
                    string tempTop = "";
                    if (MaxRows > 0)
                    {
                        int indexOfTop = strQuery.IndexOf("Top", StringComparison.InvariantCultureIgnoreCase);
                        strQuery = "SELECT" + strQuery.Substring(strQuery.IndexOf(' ', indexOfTop + 4));
                        tempTop = "Top " + MaxRows;
                    }
                    strQuery = "SELECT " + tempTop + " ObjectID FROM (" + strQuery + ") AS T1 GROUP BY ObjectID HAVING Count(ObjectID) > " + (tmpFieldCount - 1) + " ORDER BY ObjectID DESC";
                }
                else
                {
                    // Remaining cases (single criterion, OR logic, or no HAVING) are ordered by
                    // descending ObjectID.
                    if (!String.IsNullOrEmpty(strPostOrder)) { strQuery += strPostOrder + "DESC"; }
                }
            }
            else
            {
                if (!String.IsNullOrEmpty(strPostOrder)) { strQuery += strPostOrder + "DESC"; }
            }
            QueryString = strQuery;
        }

        /// <summary>
        /// PostgreSQL counterpart of buildQueryForSQL. Identifiers are double-quoted, keyword tests
        /// use ILIKE or fulltext_index @@ to_tsquery, and deleted objects are compared with false.
        /// Instead of TOP, the row cap is a single LIMIT appended to the finished query.
        /// </summary>
        private void buildQueryForPostgreSQL(int languageIndex, MLProject curProject)
        {

            string strPostOrder = " ORDER BY \"O\".\"ObjectID\" ";
            Options.SearchFullTextAsFreeText = false;
            int tmpFieldCount = 0;

            string strTop = " SELECT DISTINCT ";
            if (ShowMatchCount)
            {
                strTop = " SELECT ";
            }

            if (SearchType == CasSearchType.Category)
            {
                strQuery = buildCategoryQueryForPostgreSQL(curProject);
            }
            else
            {

                buildWherePartQueryForPostgreSQL(languageIndex);
                setDynamicSearchMetadataForPostgreSQL(curProject);

                string strWhere = QueryString;
                string strFilterWhere = FilterQueryString;

                string metaTablename = null;
                string havingGroup = null;
                metaTablename = "\"METADATA_" + languageIndex + "\"";
                if (FieldCount > 1)
                {
                    if (SearchLogic == CasSearchLogic.OR)
                    {
                        FieldCount = 1;
                    }
                    havingGroup = " GROUP BY \"M\".\"ObjectID\" HAVING Count(\"M\".\"ObjectID\") > " + (FieldCount - 1);
                }
                tmpFieldCount = FieldCount;
                MtsLocatorParam locatorParam = null;
                if (Tag != null && Tag is MtsLocatorParam)
                {
                    locatorParam = Tag as MtsLocatorParam;
                    strQuery = strTop + " \"M\".\"ObjectID\" FROM " + metaTablename + " \"M\", " + metaTablename + " \"M1\", " + metaTablename + " \"M2\",  \"OBJECTS\" \"O\" WHERE ";
                    if (!String.IsNullOrEmpty(strWhere))
                    {
                        strQuery += "( " + strWhere + " )  ";
                    }
                    strPostOrder = " ORDER BY \"M\".\"ObjectID\" ";

                }
                else
                {
                    strPostOrder = " ORDER BY \"M\".\"ObjectID\" ";

                    if (SearchType == CasSearchType.Simple)
                    {
                        MtsSimpleSearchSettings simpleSettings = new MtsSimpleSearchSettings(curProject);
                        string filters = simpleSettings.GetFieldFilterForPostgreSQL();
                        string template = "\"M\".\"ObjectID\" in (select \"ObjectID\" from \"METADATA_" + languageIndex + "\" where {0}) ";
                        // ILIKE makes the default keyword test case-insensitive.
                        string tmpValue = " \"Value_String\" ILIKE N'%{0}%' ";
                        if (Options.SearchFullTextThesaurus && Options.SearchFullTextInflectional)
                        {
                            tmpValue = " CONTAINS(\"Value_String\",'( FORMSOF ( Thesaurus, {0} )) OR (FORMSOF ( Inflectional, {0} )) ') "; ;
                        }
                        else if (Options.SearchFullTextThesaurus)
                        {
                            tmpValue = " CONTAINS(\"Value_String\",'( FORMSOF ( Thesaurus, {0} )) ') ";
                        }
                        else if (Options.SearchFullTextInflectional)
                        {
                            tmpValue = " CONTAINS(\"Value_String\",'( FORMSOF ( Inflectional, {0} )) ') ";
                        }
                        else if (Options.SearchFullTextEngine || simpleSettings.AlwaysForceFullTextSearch)
                        {
                            tmpValue = " fulltext_index @@ to_tsquery('simple', replace( '{0}', 'İ', 'i' )) ";
                        }
                        if (filters.Length > 0)
                        {
                            template = string.Format(template, filters + " AND {0}");
                        }
                        var tempQuery = string.Format(template, tmpValue);
                        IList<string> searchKeywords = ExtractKeywords(InputText);
                        if (searchKeywords.Count == 1)
                        {
                            tempQuery = tmpValue;
                            if (filters.Length > 0)
                            {
                                tempQuery = tempQuery + " AND " + filters;
                            }
                        }
                        List<string> queryList = new List<string>();
                        if (!Options.SearchFullTextThesaurus)
                        {
                            if (Options.SearchFullTextEngine || simpleSettings.AlwaysForceFullTextSearch)
                            {
                                searchKeywords = searchKeywords.Select(w => w.Contains(' ') ? w.Replace(" ", " ~ ") : w).ToList();
                            }
                        }
                        foreach (var inputWord in searchKeywords)
                        {
                            var inputQuery = string.Format(tempQuery, inputWord);
                            if (simpleSettings.HasRTFFields)
                            {
                                var convertedWord = GetRtfText(inputWord);
                                if (String.Compare(inputWord, convertedWord) != 0)
                                {
                                    inputQuery = string.Format(template, string.Format(tmpValue, inputWord) + " OR " + string.Format(tmpValue, convertedWord));
                                }
                            }
                            queryList.Add(inputQuery);
                        }
                        strWhere = string.Join(" " + SearchLogic + " ", queryList.ToArray());
                        if (queryList.Count > 1)
                        {
                            metaTablename = "\"OBJECTS\"";
                            // Same move of the filter into the WHERE as in the SQL Server builder,
                            // with the quoted "O". prefixes renamed to "M".
                            strFilterWhere = strFilterWhere.Replace("\"O\".", "\"M\".");
                            strWhere = strFilterWhere + " AND " + strWhere;
                            strFilterWhere = String.Empty;
                        }
                    }

                    if (String.IsNullOrEmpty(strFilterWhere))
                    {
                        if (String.IsNullOrEmpty(havingGroup))
                        {
                            strQuery = strTop + " \"M\".\"ObjectID\", \"M\".\"ParentObjectID\", \"M\".\"HasSecurity\", \"M\".\"SecurityTFU\", \"M\".\"ObjectType\", \"M\".\"SubType\", \"M\".\"AssetFormat\", \"M\".\"AssetType\" FROM " + metaTablename + " \"M\" WHERE " + strWhere;
                        }
                        else
                        {
                            strQuery = strTop + " \"M\".\"ObjectID\" FROM " + metaTablename + " \"M\" WHERE " + strWhere;
                        }
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(havingGroup))
                        {
                            strQuery = strTop + " \"M\".\"ObjectID\", \"O\".\"ParentObjectID\", \"O\".\"HasSecurity\", \"O\".\"SecurityTFU\", \"O\".\"ObjectType\", \"O\".\"SubType\", \"O\".\"AssetFormat\", \"O\".\"AssetType\" FROM " + metaTablename + " \"M\" INNER JOIN \"OBJECTS\" \"O\" ON \"M\".\"ObjectID\" = \"O\".\"ObjectID\"  WHERE ( " + strWhere + " )";
                        }
                        else
                        {
                            strQuery = strTop + " \"M\".\"ObjectID\" FROM " + metaTablename + " \"M\" INNER JOIN \"OBJECTS\" \"O\" ON \"M\".\"ObjectID\" = \"O\".\"ObjectID\"  WHERE ( " + strWhere + " )";
                        }
                    }
                }
                if (!String.IsNullOrEmpty(strFilterWhere))
                {
                    strFilterWhere = "(" + strFilterWhere + ")";
                    if (!String.IsNullOrEmpty(strWhere))
                    {
                        strFilterWhere = "AND " + strFilterWhere;
                    }
                    strQuery += strFilterWhere;
                }
                if (locatorParam != null)
                {
                    strQuery += " AND ( (\"O\".\"ObjectID\" = \"M\".\"ObjectID\" AND \"O\".\"ObjectID\" = \"M1\".\"ObjectID\" AND \"M1\".\"ObjectID\" = \"M2\".\"ObjectID\")  " +
                        " AND  (\"M1\".\"FieldID\" = " + locatorParam.StartDateFieldID + " AND \"M2\".\"FieldID\" = " + locatorParam.DurationFieldID + ") " +
                        "AND ( \"M1\".\"Value_Number\" <= " + locatorParam.DateTicks + ") AND ( (\"M1\".\"Value_Number\" + \"M2\".\"Value_Number\") >= " + locatorParam.DateTicks + " ))";
                }
                strQuery += havingGroup;

                string categoryQuery = buildCategoryQueryForPostgreSQL(curProject);
                if (!String.IsNullOrEmpty(categoryQuery))
                {
                    strQuery += " AND \"M\".\"ObjectID\" IN (" + categoryQuery + ") ";
                }
            }
            if (tmpFieldCount > 1 && strQuery.Contains("HAVING Count(\"M\".\"ObjectID\")"))
            {
                if (strQuery.LastIndexOf("HAVING Count(\"M\".\"ObjectID\")") > strQuery.Length - 30)
                {
                    strQuery = strQuery.Remove(strQuery.LastIndexOf("HAVING Count(\"M\".\"ObjectID\")"));
                    strQuery = strQuery.Replace("DISTINCT", "").Replace("\"M\".\"ObjectID\" FROM", "\"M\".\"ObjectID\", \"M\".\"FieldID\" FROM").Replace
                        ("GROUP BY \"M\".\"ObjectID\"", "GROUP BY \"M\".\"ObjectID\", \"M\".\"FieldID\"");
                    // There is no inner cap to remove here; the outer query is capped by the LIMIT
                    // added at the end.
                    string tempTop = "";
                    strQuery = "SELECT " + tempTop + " \"ObjectID\" FROM (" + strQuery + ") AS \"T1\" GROUP BY \"ObjectID\" HAVING Count(\"ObjectID\") > " + (tmpFieldCount - 1) + " ORDER BY \"ObjectID\" DESC";
                }
                else if (strQuery.Contains("\"CATEGORIED_OBJECTS\""))
                {
                    strQuery = strQuery.Remove(strQuery.IndexOf("DISTINCT"), 9);
                    strQuery = strQuery.Replace("\"M\".\"ObjectID\" FROM", "\"M\".\"ObjectID\", \"M\".\"FieldID\" FROM").Replace
                        ("GROUP BY \"M\".\"ObjectID\"", "GROUP BY \"M\".\"ObjectID\", \"M\".\"FieldID\"");
                    int hstart = strQuery.IndexOf("HAVING");
                    int hend = strQuery.IndexOf("AND", hstart);
                    strQuery = strQuery.Remove(hstart + 6, hend - hstart - 3);
                    string tempTop = "";
                    strQuery = "SELECT " + tempTop + " \"ObjectID\" FROM (" + strQuery + ") AS \"T1\" GROUP BY \"ObjectID\" HAVING Count(\"ObjectID\") > " + (tmpFieldCount - 1) + " ORDER BY \"ObjectID\" DESC";
                }
                else
                {
                    if (!String.IsNullOrEmpty(strPostOrder)) { strQuery += strPostOrder + "DESC"; }
                }
            }
            else
            {
                if (!String.IsNullOrEmpty(strPostOrder)) { strQuery += strPostOrder + "DESC"; }
            }
            // LIMIT comes last, after ORDER BY, and it also caps category queries, which carry no
            // limit of their own.
            if (MaxRows > 0)
            {
                strQuery = strQuery + " LIMIT " + MaxRows;
            }
            QueryString = strQuery;
        }


        /// <summary>
        /// Returns a query that selects ObjectIDs by category. When there are no categories and
        /// uncategorized search is off, it returns the null or empty where text unchanged, which
        /// callers treat as no category restriction. It also switches ShowMatchCount off. The query
        /// selects uncategorized objects from OBJECTS, categorized objects joined to OBJECTS when a
        /// filter exists, or CATEGORIED_OBJECTS alone aliased O.
        /// </summary>
        private string buildCategoryQueryForSQL(MLProject curProject)
        {
            string categWhere = buildCategoryWherePartQueryForSQL();

            // categWhere is null when CategoryList is null and empty when the list has no IDs.
            if (string.IsNullOrEmpty(categWhere) && !SearchForNonCategorizedObjects)
            {
                return categWhere;
            }
            ShowMatchCount = false;
            // This local copy shadows the field of the same name; the field itself is not changed
            // here.
            string strFilterQuery = FilterQueryString;
            string strTop = " SELECT DISTINCT ";
            if (MaxRows > 0) { strTop += string.Format(" Top {0} ", MaxRows); }
            string having = null;
            if (SearchForNonCategorizedObjects)
            {
                strTop += " (O.ObjectID) FROM [OBJECTS] O WHERE ";
                categWhere = "O.ObjectID NOT IN (SELECT CO.ObjectID FROM CATEGORIED_OBJECTS CO) ";
            }
            else if (!string.IsNullOrEmpty(strFilterQuery))
            {
                strTop += " (O.ObjectID) FROM CATEGORIED_OBJECTS CO  INNER JOIN  [OBJECTS] O ON CO.ObjectID = O.ObjectID WHERE ";
            }
            else
            {
                strTop += " (O.ObjectID) FROM CATEGORIED_OBJECTS O WHERE ";
            }
            strTop += categWhere;
            // Under AND logic each category needs its own CATEGORIED_OBJECTS row: with categories
            // 3, 8 and 9, only objects with at least 3 rows among those categories remain. OR
            // logic sets FieldCount to 1, and no HAVING is added.
            if (FieldCount > 1)
            {
                having = " GROUP BY O.ObjectID HAVING Count(O.ObjectID) >= " + FieldCount;
            }
            // The filter refers to alias O. That alias is OBJECTS in the first two shapes; the
            // third shape is used only when there is no filter.
            if (!string.IsNullOrEmpty(strFilterQuery))
            {
                strFilterQuery = "(" + strFilterQuery + ")";
                if (!string.IsNullOrEmpty(categWhere))
                {
                    strFilterQuery = "AND " + strFilterQuery;
                }
                strTop += strFilterQuery;
            }
            strTop += having;

            return strTop;
        }


        /// <summary>
        /// PostgreSQL counterpart of buildCategoryQueryForSQL with quoted identifiers and no row
        /// cap; the LIMIT in buildQueryForPostgreSQL covers it.
        /// </summary>
        private string buildCategoryQueryForPostgreSQL(MLProject curProject)
        {
            string categWhere = buildCategoryWherePartQueryForPostgreSQL();

            if (string.IsNullOrEmpty(categWhere) && !SearchForNonCategorizedObjects)
            {
                return categWhere;
            }
            ShowMatchCount = false;
            string strFilterQuery = FilterQueryString;
            string strTop = " SELECT DISTINCT ";
            string having = null;
            if (SearchForNonCategorizedObjects)
            {
                strTop += " (\"O\".\"ObjectID\") FROM \"OBJECTS\" \"O\" WHERE ";
                categWhere = "\"O\".\"ObjectID\" NOT IN (SELECT \"CO\".\"ObjectID\" FROM \"CATEGORIED_OBJECTS\" \"CO\") ";
            }
            else if (!string.IsNullOrEmpty(strFilterQuery))
            {
                strTop += " (\"O\".\"ObjectID\") FROM \"CATEGORIED_OBJECTS\" \"CO\"  INNER JOIN  \"OBJECTS\" \"O\" ON \"CO\".\"ObjectID\" = \"O\".\"ObjectID\" WHERE ";
            }
            else
            {
                strTop += " (\"O\".\"ObjectID\") FROM \"CATEGORIED_OBJECTS\" \"O\" WHERE ";
            }
            strTop += categWhere;
            if (FieldCount > 1)
            {
                having = " GROUP BY \"O\".\"ObjectID\" HAVING Count(\"O\".\"ObjectID\") >= " + FieldCount;
            }
            if (!string.IsNullOrEmpty(strFilterQuery))
            {
                strFilterQuery = "(" + strFilterQuery + ")";
                if (!string.IsNullOrEmpty(categWhere))
                {
                    strFilterQuery = "AND " + strFilterQuery;
                }
                strTop += strFilterQuery;
            }
            strTop += having;

            return strTop;
        }

        /// <summary>
        /// converts search language unicode string to rtf compatible string
        /// </summary>
        /// <param name="text"></param>
        private string GetRtfText(string text)
        {
            var resultString = string.Empty;
            Encoding unicode = Encoding.GetEncoding(1254);
            // Each byte above 128 becomes the characters \'' followed by its lowercase hex value,
            // so byte 0xE7 gives \''e7. Bytes up to 128 are appended as the char with the same
            // value.
            foreach (byte unicodeByte in unicode.GetBytes(text))
            {
                if (unicodeByte > 128)
                {
                    resultString += "\\''" + string.Format("{0:x}", unicodeByte);
                }
                else resultString += Convert.ToChar(unicodeByte);
            }
            return resultString;
        }

        /// <summary>
        /// Builds the criteria part of the WHERE clause into strQuery and recomputes FieldCount,
        /// after sorting CriteriaList and rebuilding the filter. Simple searches produce one
        /// keyword condition and return. Advanced searches OR together one parenthesized condition
        /// per criterion from CasCriteria.GetCriteriaTextForSQL. The HAVING count derived from
        /// FieldCount turns those ORed rows back into AND semantics.
        /// </summary>
        private void buildWherePartQueryForSQL(int languageIndex)
        {
            if (CriteriaList != null) { Sort(CriteriaList); }

            FieldCount = 0;

            buildFilterQueryForSQL();

            string criteria;
            if (SearchType == CasSearchType.Simple)
            {
                // A full-text Simple search uses CONTAINS on [VALUE] with the expression from
                // BuildFullTextQueryForSql. In free-text mode it uses FREETEXT on the raw input
                // with apostrophes doubled.
                if (Options.SearchFullTextEngine)
                {
                    criteria = BuildFullTextQueryForSql(InputText);
                    if (Options.SearchFullTextAsFreeText)
                    {
                        QueryString = "FREETEXT ([VALUE], '" + InputText?.Replace("'", "''") + "')";
                    }
                    else
                    {
                        QueryString = "CONTAINS ([VALUE], '" + criteria + "')";
                    }
                }
                else
                {
                    QueryString = BuildQueryCriteriaTextForSql(InputText, CasStatics.MetadataValueColumString,
                                    CasCriteriaType.Contains);
                }
                return;
            }
            // criteria StringBuilder        
            StringBuilder criteriaBuilder = new StringBuilder(128);
            if (SearchType == CasSearchType.Advanced)
            {
                // Reset on every build, so criteria from an earlier language or project pass are
                // not treated as already done.
                if (m_ProceededCriteria == null)
                {
                    m_ProceededCriteria = new ArrayList();
                }
                else
                {
                    m_ProceededCriteria.Clear();
                }
                foreach (CasCriteria mut_criteria in CriteriaList)
                {
                    if (mut_criteria == null) { continue; }
                    // An exact repeat (Equal and with the same ToString text) is skipped and not
                    // counted.
                    if (isProceededCriteria(mut_criteria)) { continue; }
                    CasCriteria proceeded = ContainsInProceededCriteria(mut_criteria);
                    // A criterion Equal to an earlier one but with different text is merged: every
                    // occurrence of the earlier value part in the built text is replaced by this
                    // criterion's value part. The count goes down here and up below, so the pair
                    // counts once.
                    if (proceeded != null)
                    {
                        string pval = proceeded.ValuePartString;
                        if (String.IsNullOrEmpty(pval)) { continue; }
                        criteria = mut_criteria.GetCriteriaTextForSQL(this, languageIndex, proceeded);
                        if (string.IsNullOrEmpty(criteria)) { continue; }
                        criteriaBuilder.Replace(pval, mut_criteria.ValuePartString);
                        FieldCount -= 1;
                    }
                    else
                    {
                        criteria = mut_criteria.GetCriteriaTextForSQL(this, languageIndex, null);
                        // A criterion that yields no SQL still counts toward FieldCount, but it
                        // adds no condition and is not recorded as processed.
                        if (string.IsNullOrEmpty(criteria))
                        {

                            FieldCount += 1;
                            continue;
                        }
                        criteriaBuilder.Append(" OR ").Append("(").Append(criteria).Append(")");
                    }
                    m_ProceededCriteria.Add(mut_criteria);
                    FieldCount += 1;
                }
                // Drops the leading ' OR ' (four characters), so ' OR (a) OR (b)' becomes '(a) OR
                // (b)'.
                if (criteriaBuilder.Length > 4)
                {
                    criteriaBuilder.Remove(0, 4);
                }
            }
            else if (SearchType == CasSearchType.Category)
            {
                strQuery = buildCategoryWherePartQueryForSQL();
            }
            // Under OR logic any single matching row is enough, so the HAVING threshold goes back
            // to one.
            if (SearchLogic == CasSearchLogic.OR)
            {
                FieldCount = 1;
            }

            strQuery = criteriaBuilder.ToString();
        }

        /// <summary>
        /// PostgreSQL counterpart of buildWherePartQueryForSQL. The full-text Simple search uses a
        /// fulltext_index @@ to_tsquery test, and criteria come from GetCriteriaTextForPostgreSQL.
        /// </summary>
        private void buildWherePartQueryForPostgreSQL(int languageIndex)
        {
            if (CriteriaList != null) { Sort(CriteriaList); }

            FieldCount = 0;

            buildFilterQueryForPostgreSQL();

            string criteria;
            if (SearchType == CasSearchType.Simple)
            {
                if (Options.SearchFullTextEngine)
                {
                    criteria = BuildFullTextQueryForPostgreSql(InputText);
                    if (Options.SearchFullTextAsFreeText)
                    {
                        QueryString = "FREETEXT (\"VALUE\", '" + InputText?.Replace("'", "''") + "')";
                    }
                    else
                    {
                        QueryString = "fulltext_index @@ to_tsquery('simple', replace( '" + criteria + "', 'İ', 'i' ))";
                    }
                }
                else
                {
                    QueryString = BuildQueryCriteriaTextForPostgreSql(InputText, CasStatics.MetadataValueColumStringForPostgreSQL,
                                    CasCriteriaType.Contains);
                }
                return;
            }
            // criteria StringBuilder        
            StringBuilder criteriaBuilder = new StringBuilder(128);
            if (SearchType == CasSearchType.Advanced)
            {
                if (m_ProceededCriteria == null)
                {
                    m_ProceededCriteria = new ArrayList();
                }
                else
                {
                    m_ProceededCriteria.Clear();
                }
                foreach (CasCriteria mut_criteria in CriteriaList)
                {
                    if (mut_criteria == null) { continue; }
                    if (isProceededCriteria(mut_criteria)) { continue; }
                    CasCriteria proceeded = ContainsInProceededCriteria(mut_criteria);
                    if (proceeded != null)
                    {
                        string pval = proceeded.ValuePartString;
                        if (String.IsNullOrEmpty(pval)) { continue; }
                        criteria = mut_criteria.GetCriteriaTextForPostgreSQL(this, languageIndex, proceeded);
                        if (string.IsNullOrEmpty(criteria)) { continue; }
                        criteriaBuilder.Replace(pval, mut_criteria.ValuePartString);
                        FieldCount -= 1;
                    }
                    else
                    {
                        criteria = mut_criteria.GetCriteriaTextForPostgreSQL(this, languageIndex, null);
                        if (string.IsNullOrEmpty(criteria))
                        {

                            FieldCount += 1;
                            continue;
                        }
                        criteriaBuilder.Append(" OR ").Append("(").Append(criteria).Append(")");
                    }
                    m_ProceededCriteria.Add(mut_criteria);
                    FieldCount += 1;
                }
                if (criteriaBuilder.Length > 4)
                {
                    criteriaBuilder.Remove(0, 4);
                }
            }
            else if (SearchType == CasSearchType.Category)
            {
                strQuery = buildCategoryWherePartQueryForSQL();
            }
            if (SearchLogic == CasSearchLogic.OR)
            {
                FieldCount = 1;
            }

            strQuery = criteriaBuilder.ToString();
        }
        /// <summary>
        /// ORs storage-rule conditions onto the where part. A row of field 2007 must not contain
        /// the rule's GUID, and a DoubleCopy or Shelve rule adds field 2010 or 2023 equal to 0.
        /// Each added field raises FieldCount so HAVING requires it, unless CriteriaList already
        /// has a criterion on that field. If the rule's own search logic is anything but AND,
        /// FieldCount resets to 1.
        /// </summary>
        private void addILMpartForSQL(Elnenor.StorageManagement.MtsILMRule rule)
        {
            CasSearch param = rule.SearchParam;
            // A where part that is empty or one character long counts as empty, so no leading OR
            // is written.
            if (String.IsNullOrEmpty(QueryString) || QueryString.Length < 2)
            {
                QueryString += "( M.FieldID = " + 2007 + " AND M.Value_String not like '%" + rule.GUID + "%' )";
            }
            else
            {
                QueryString += " OR  ( M.FieldID = " + 2007 + " AND M.Value_String not like '%" + rule.GUID + "%' )";
            }
            FieldCount += 1;

            if (rule.ActionType == Enums.MtsILMActionType.DoubleCopy)
            {
                QueryString += " OR  ( M.FieldID = " + 2010 + " AND M.Value_Number = 0 )";
                if (!ContainsCriteria(2010))
                {
                    FieldCount += 1;
                }
            }
            else if (rule.ActionType == Enums.MtsILMActionType.Shelve)
            {
                QueryString += " OR  ( M.FieldID = " + 2023 + " AND M.Value_Number = 0 )";
                if (!ContainsCriteria(2023))
                {
                    FieldCount += 1;
                }
            }

            if (param.SearchLogic != CasSearchLogic.AND) FieldCount = 1;
        }

        private void addILMpartForPostgreSQL(Elnenor.StorageManagement.MtsILMRule rule)
        {
            CasSearch param = rule.SearchParam;
            if (String.IsNullOrEmpty(QueryString) || QueryString.Length < 2)
            {
                QueryString += "( \"M\".\"FieldID\" = " + 2007 + " AND \"M\".\"Value_String\" not like '%" + rule.GUID + "%' )";
            }
            else
            {
                QueryString += " OR  ( \"M\".\"FieldID\" = " + 2007 + " AND \"M\".\"Value_String\" not like '%" + rule.GUID + "%' )";
            }
            FieldCount += 1;

            if (rule.ActionType == Enums.MtsILMActionType.DoubleCopy)
            {
                QueryString += " OR  ( \"M\".\"FieldID\" = " + 2010 + " AND \"M\".\"Value_Number\" = 0 )";
                if (!ContainsCriteria(2010))
                {
                    FieldCount += 1;
                }
            }
            else if (rule.ActionType == Enums.MtsILMActionType.Shelve)
            {
                QueryString += " OR  ( \"M\".\"FieldID\" = " + 2023 + " AND \"M\".\"Value_Number\" = 0 )";
                if (!ContainsCriteria(2023))
                {
                    FieldCount += 1;
                }
            }

            if (param.SearchLogic != CasSearchLogic.AND) FieldCount = 1;
        }

        /// <summary>
        /// For Advanced searches only, rewrites or extends the where part for three special fields
        /// chosen by OneOfFields.ID. It then appends storage-rule conditions when Tag holds an
        /// MtsILMRule. Other search types return before the rule step as well.
        /// </summary>
        private void setDynamicSearchMetadataForSQL( MLProject project)
        {
            if (SearchType != CasSearchType.Advanced)
            {
                return;
            }
            string searchText = QueryString;
            foreach (CasCriteria criteria in CriteriaList)
            {
                if (criteria.OneOfFields != null)
                {
                    // Criteria on field 2004 are redirected to field 1010 and compared through the
                    // gap between the server's current ticks and the stored value. Text containing
                    // '2004 AND M.Value_Number' becomes '1010 AND (<ticks> - M.Value_Number)'.
                    // Double spaces are collapsed first so the single-spaced pattern can match.
                    if (criteria.OneOfFields.ID == 2004)
                    {
                        searchText = searchText.Replace("  ", " ");
                        DateTime now = project.Database.GetServerDateTime();
                        string d1 = 2004 + " AND M.Value_Number";
                        string d2 = 1010 + " AND (" + now.Ticks + " - M.Value_Number)";
                        searchText = searchText.Replace(d1, d2);
                        // If a criterion on field 1010 already exists under AND logic, both
                        // conditions now match rows of field 1010, so each object needs one row
                        // fewer.
                        if (SearchLogic == CasSearchLogic.AND && ContainsCriteria(1010))
                        {
                            FieldCount--;
                        }
                    }
                    else if (criteria.OneOfFields.ID == 2008)
                    {
                        var disklist = project.ArchiveProject.DiskSetList.Search(criteria);
                        string p1 = "(M.FieldID = " + 2009 + " AND ( " + disklist.GetDiskSerialNumberForSearch() + " ) )";
                        if (string.IsNullOrEmpty(searchText) || searchText.Length < 2)
                        {
                            searchText = p1;
                        }
                        else
                        {
                            searchText += " OR " + p1;
                        }
                    }
                    else if (criteria.OneOfFields.ID == 2019)
                    {
                        var disklist = project.ArchiveProject.DiskSetList.Search(criteria);
                        string p1 = "(M.FieldID = " + 2018 + " AND ( " + disklist.GetDiskSerialNumberForSearch() + " ) )";
                        if (string.IsNullOrEmpty(searchText) || searchText.Length < 2)
                        {
                            searchText = p1;
                        }
                        else
                        {
                            searchText += " OR " + p1;
                        }
                    }
                }
            }
            QueryString = searchText;
            if (Tag != null && Tag is Elnenor.StorageManagement.MtsILMRule)
            {
                addILMpartForSQL(Tag as Elnenor.StorageManagement.MtsILMRule);
            }

        }

        /// <summary>
        /// PostgreSQL counterpart with quoted identifiers; it rewrites the same field IDs in the
        /// same way.
        /// </summary>
        private void setDynamicSearchMetadataForPostgreSQL(MLProject project)
        {
            if (SearchType != CasSearchType.Advanced)
            {
                return;
            }
            string searchText = QueryString;
            foreach (CasCriteria criteria in CriteriaList)
            {
                if (criteria.OneOfFields != null)
                {
                    if (criteria.OneOfFields.ID == 2004)
                    {
                        searchText = searchText.Replace("  ", " ");
                        DateTime now = project.Database.GetServerDateTime();
                        string d1 = 2004 + " AND \"M\".\"Value_Number\"";
                        string d2 = 1010 + " AND (" + now.Ticks + " - \"M\".\"Value_Number\")";
                        searchText = searchText.Replace(d1, d2);
                        if (SearchLogic == CasSearchLogic.AND && ContainsCriteria(1010))
                        {
                            FieldCount--;
                        }
                    }
                    else if (criteria.OneOfFields.ID == 2008)
                    {
                        var disklist = project.ArchiveProject.DiskSetList.Search(criteria);
                        string p1 = "(\"M\".\"FieldID\" = " + 2009 + " AND ( " + disklist.GetDiskSerialNumberForSearch() + " ) )";
                        if (string.IsNullOrEmpty(searchText) || searchText.Length < 2)
                        {
                            searchText = p1;
                        }
                        else
                        {
                            searchText += " OR " + p1;
                        }
                    }
                    else if (criteria.OneOfFields.ID == 2019)
                    {
                        var disklist = project.ArchiveProject.DiskSetList.Search(criteria);
                        string p1 = "(\"M\".\"FieldID\" = " + 2018 + " AND ( " + disklist.GetDiskSerialNumberForSearch() + " ) )";
                        if (string.IsNullOrEmpty(searchText) || searchText.Length < 2)
                        {
                            searchText = p1;
                        }
                        else
                        {
                            searchText += " OR " + p1;
                        }
                    }
                }
            }
            QueryString = searchText;
            if (Tag != null && Tag is Elnenor.StorageManagement.MtsILMRule)
            {
                addILMpartForPostgreSQL(Tag as Elnenor.StorageManagement.MtsILMRule);
            }

        }

        /// <summary>
        /// Builds strFilterQuery from Options on the OBJECTS alias O. The parts are an OR list of
        /// allowed object and asset types, an exclusion of deleted objects, an exclusion of master
        /// assets, and an IN or NOT IN list of parent bins. It resets NoFilter and
        /// SearchNullMetadata, and NoFilter ends true only when no clause at all was produced.
        /// </summary>
        private void buildFilterQueryForSQL()
        {
            CasSearchOptipons opt = Options;
            opt.NoFilter = false;
            opt.SearchNullMetadata = false;
            StringBuilder filter = new StringBuilder(64);
            if (opt.SearchBins) { filter.Append(" OR O.ObjectType = "); filter.Append((int)CasObjectType.Bin); }
            if (opt.SearchPlayList) { filter.Append(" OR O.ObjectType = "); filter.Append((int)CasObjectType.Playlist); }
            if (opt.SearchPlayoutServer) { filter.Append(" OR O.ObjectType = "); filter.Append((int)CasObjectType.PlayoutServer); }
            if (opt.SearchAudios) { filter.Append(" OR O.AssetType = "); filter.Append((int)CasObjectType.Audio); }
            if (opt.SearchVideos) { filter.Append(" OR O.AssetType = "); filter.Append((int)CasObjectType.Video); }
            if (opt.SearchImages) { filter.Append(" OR O.AssetType = "); filter.Append((int)CasObjectType.Image); }
            if (opt.SearchDocuments) { filter.Append(" OR O.AssetType = "); filter.Append((int)CasObjectType.Document); }
            if (opt.SearchData) { filter.Append(" OR O.AssetType = "); filter.Append((int)CasObjectType.Data); }
            if (opt.SearchSequence) { filter.Append(" OR O.AssetType = "); filter.Append((int)CasObjectType.Sequence); }
            // When every type option, master assets included, is on, the type list is dropped and
            // all types are allowed.
            if (opt.SearchPlayList && opt.SearchPlayoutServer && opt.SearchMasterAssets && opt.SearchBins && opt.SearchAudios &&
                opt.SearchVideos && opt.SearchImages && opt.SearchDocuments && opt.SearchData &&
                opt.SearchSequence) { filter.Remove(0, filter.Length); }
            opt.NoFilter = (filter.Length == 0);
            // Strips the leading ' OR ' from the first type test.
            if (!opt.NoFilter) { filter.Remove(0, 4); }
            if (!opt.SearchDeletedAssets)
            {
                // Wraps the filter as ' (' + filter + ') AND (O.IsDeleted = 0)'. With no type list
                // this gives ' () AND (O.IsDeleted = 0)', and removing the first eight characters,
                // ' () AND ', leaves '(O.IsDeleted = 0)'. NoFilter is then cleared so the next
                // wrap keeps its parentheses.
                filter.Insert(0, " (");
                filter.Append(") AND (O.IsDeleted = 0)");
                if (opt.NoFilter) { filter.Remove(0, 8); }
                opt.NoFilter = false;
            }
            if (!opt.SearchMasterAssets)
            {
                // Same wrapping for master assets. With Video and Image types and both exclusions
                // the result is ' ( (O.AssetType = <Video> OR O.AssetType = <Image>) AND
                // (O.IsDeleted = 0)) AND (O.ObjectType != <MasterAsset>)'.
                filter.Insert(0, " (");
                filter.Append(") AND (O.ObjectType != " + ((int)CasObjectType.MasterAsset) + ")");
                if (opt.NoFilter) { filter.Remove(0, 8); }
                opt.NoFilter = false;
            }
            // The bin clause applies only when BinsToSearch has entries. If both flags are set,
            // ExcludeSpecificBins wins.
            if (opt.SearchSpecificBins || opt.ExcludeSpecificBins)
            {
                string list = getBinList(BinsToSearch);
                if (list != null)
                {
                    if (filter.Length > 0)
                    {
                        filter.Append(" AND ");
                    }
                    if (opt.ExcludeSpecificBins)
                    {
                        filter.Append("O.ParentObjectID NOT IN (");
                    }
                    else
                    {
                        filter.Append("O.ParentObjectID IN (");
                    }
                    filter.Append(list);
                    filter.Append(") ");
                }
            }
            // The whole filter gets one more pair of parentheses. An empty filter stays empty so
            // callers can test it with IsNullOrEmpty.
            this.strFilterQuery = filter.Length == 0 ? String.Empty : "(" + filter.ToString() + ")";
        }

        /// <summary>
        /// PostgreSQL counterpart; deleted objects are excluded by comparing with false instead of
        /// 0.
        /// </summary>
        private void buildFilterQueryForPostgreSQL()
        {
            CasSearchOptipons opt = Options;
            opt.NoFilter = false;
            opt.SearchNullMetadata = false;
            StringBuilder filter = new StringBuilder(64);
            if (opt.SearchBins) { filter.Append(" OR \"O\".\"ObjectType\" = "); filter.Append((int)CasObjectType.Bin); }
            if (opt.SearchPlayList) { filter.Append(" OR \"O\".\"ObjectType\" = "); filter.Append((int)CasObjectType.Playlist); }
            if (opt.SearchPlayoutServer) { filter.Append(" OR \"O\".\"ObjectType\" = "); filter.Append((int)CasObjectType.PlayoutServer); }
            if (opt.SearchAudios) { filter.Append(" OR \"O\".\"AssetType\" = "); filter.Append((int)CasObjectType.Audio); }
            if (opt.SearchVideos) { filter.Append(" OR \"O\".\"AssetType\" = "); filter.Append((int)CasObjectType.Video); }
            if (opt.SearchImages) { filter.Append(" OR \"O\".\"AssetType\" = "); filter.Append((int)CasObjectType.Image); }
            if (opt.SearchDocuments) { filter.Append(" OR \"O\".\"AssetType\" = "); filter.Append((int)CasObjectType.Document); }
            if (opt.SearchData) { filter.Append(" OR \"O\".\"AssetType\" = "); filter.Append((int)CasObjectType.Data); }
            if (opt.SearchSequence) { filter.Append(" OR \"O\".\"AssetType\" = "); filter.Append((int)CasObjectType.Sequence); }
            if (opt.SearchPlayList && opt.SearchPlayoutServer && opt.SearchMasterAssets && opt.SearchBins && opt.SearchAudios &&
                opt.SearchVideos && opt.SearchImages && opt.SearchDocuments && opt.SearchData &&
                opt.SearchSequence) { filter.Remove(0, filter.Length); }
            opt.NoFilter = (filter.Length == 0);
            if (!opt.NoFilter) { filter.Remove(0, 4); }
            if (!opt.SearchDeletedAssets)
            {
                filter.Insert(0, " (");
                filter.Append(") AND (\"O\".\"IsDeleted\" = false)");
                if (opt.NoFilter) { filter.Remove(0, 8); }
                opt.NoFilter = false;
            }
            if (!opt.SearchMasterAssets)
            {
                filter.Insert(0, " (");
                filter.Append(") AND (\"O\".\"ObjectType\" != " + ((int)CasObjectType.MasterAsset) + ")");
                if (opt.NoFilter) { filter.Remove(0, 8); }
                opt.NoFilter = false;
            }
            if (opt.SearchSpecificBins || opt.ExcludeSpecificBins)
            {
                string list = getBinList(BinsToSearch);
                if (list != null)
                {
                    if (filter.Length > 0)
                    {
                        filter.Append(" AND ");
                    }
                    if (opt.ExcludeSpecificBins)
                    {
                        filter.Append("\"O\".\"ParentObjectID\" NOT IN (");
                    }
                    else
                    {
                        filter.Append("\"O\".\"ParentObjectID\" IN (");
                    }
                    filter.Append(list);
                    filter.Append(") ");
                }
            }
            this.strFilterQuery = filter.Length == 0 ? String.Empty : "(" + filter.ToString() + ")";
        }
        /// <summary>
        /// For CategoryList [3, 8] this returns 'CategoryID IN ( 3, 8 ) '; an empty list gives an
        /// empty string. A null list returns null with no side effects. Otherwise it also rebuilds
        /// the filter and sets FieldCount to the number of categories (duplicates counted), or to 1
        /// under OR logic.
        /// </summary>
        private string buildCategoryWherePartQueryForSQL()
        {
            if (CategoryList == null) { return null; }
            buildFilterQueryForSQL();
            StringBuilder categoryBuilder = new StringBuilder(128);
            FieldCount = 0;
            categoryBuilder.Length = 0;
            foreach (int categoryID in CategoryList)
            {
                FieldCount += 1;
                categoryBuilder.Append(", ");
                categoryBuilder.Append(categoryID);
            }
            if (categoryBuilder.Length > 1)
            {
                categoryBuilder.Remove(0, 2);
                categoryBuilder.Insert(0, "CategoryID IN ( ");
                categoryBuilder.Append(" ) ");
            }
            if (SearchLogic == CasSearchLogic.OR)
            {
                FieldCount = 1;
            }

            return categoryBuilder.ToString();

        }

        /// <summary>
        /// PostgreSQL counterpart with the CategoryID column quoted.
        /// </summary>
        private string buildCategoryWherePartQueryForPostgreSQL()
        {
            if (CategoryList == null) { return null; }
            buildFilterQueryForPostgreSQL();
            StringBuilder categoryBuilder = new StringBuilder(128);
            FieldCount = 0;
            categoryBuilder.Length = 0;
            foreach (int categoryID in CategoryList)
            {
                FieldCount += 1;
                categoryBuilder.Append(", ");
                categoryBuilder.Append(categoryID);
            }
            if (categoryBuilder.Length > 1)
            {
                categoryBuilder.Remove(0, 2);
                categoryBuilder.Insert(0, "\"CategoryID\" IN ( ");
                categoryBuilder.Append(" ) ");
            }
            if (SearchLogic == CasSearchLogic.OR)
            {
                FieldCount = 1;
            }

            return categoryBuilder.ToString();

        }
        /// <summary>
        /// Comma-separated ObjectIDs of the bins, for example '12,15'. It returns null for a null
        /// or empty collection, which makes the filter builders skip the bin clause.
        /// </summary>
        private string getBinList(CasObjectCollection binList)
        {
            if (binList == null || binList.Count == 0) { return null; }
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
            foreach (CasObject obj in binList)
            {
                strBuilder.Append(",");
                strBuilder.Append(obj.ObjectID);
            }
            if (strBuilder.Length > 0) { strBuilder.Remove(0, 1); }
            return strBuilder.ToString();
        }
        /// <summary>
        /// True only for an exact repeat: Equal to an already processed criterion and with the same
        /// ToString text.
        /// </summary>
        private bool isProceededCriteria(CasCriteria criteria)
        {
            foreach (CasCriteria proceeded in m_ProceededCriteria)
            {
                if (proceeded.Equals(criteria))
                {
                    if (proceeded.ToString() == criteria.ToString())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the options for storage-rule searches: all asset types and deleted assets are
        /// included, and bins are excluded. The playlist, playout server and master asset options
        /// keep their current values.
        /// </summary>
        public void SetILMFilter()
        {
            Options.SearchBins = false;
            Options.SearchVideos = true;
            Options.SearchImages = true;
            Options.SearchAudios = true;
            Options.SearchDocuments = true;
            Options.SearchData = true;
            Options.SearchSequence = true;
            Options.SearchDeletedAssets = true;
        }

        /// <summary>
        /// Turns text into one LIKE or comparison test on columnName per keyword from
        /// ExtractKeywords. Contains, ContainsAll and NotContain put % on both sides, StartWith and
        /// EndWith on one side, and Not compares each keyword with !=. EmptyOrNull returns at once
        /// and ignores the text. Words 'and' and 'or' in any case are skipped, double quotes are
        /// removed from words, and null is returned when no keyword is found.
        /// </summary>
        public string BuildQueryCriteriaTextForSql(string text, string columnName, CasCriteriaType criteriaType)
        {
            IList<string> wordList = ExtractKeywords(text);
            StringBuilder sb = new StringBuilder(64);

            string opType = " LIKE N'%";
            string end = "%'";
            switch (criteriaType)
            {
                case CasCriteriaType.Contains:
                case CasCriteriaType.ContainsAll:
                    break;
                case CasCriteriaType.NotContain:
                    opType = " NOT LIKE N'%"; end = "%'";
                    break;
                case CasCriteriaType.Exact:
                    opType = " = N'"; end = "'";
                    // Exact skips keyword splitting and uses the whole text, with apostrophes
                    // doubled, as one value.
                    wordList = new List<string> { text?.Replace("'", "''") };
                    break;
                case CasCriteriaType.EndWith: opType = " LIKE N'%"; end = "'";
                    break;
                case CasCriteriaType.StartWith: opType = " LIKE N'"; end = "%'";
                    break;
                case CasCriteriaType.Not:
                    opType = " != N'";
                    end = "'";
                    break;
                case CasCriteriaType.EmptyOrNull:
                    return string.Format("{0} = '' OR {0} is null", columnName);
            }
            if (wordList.Count == 0) { return null; }
            string logic = SearchLogic.ToString();
            // More than one keyword always joins with AND, whatever SearchLogic says. A single
            // keyword carries SearchLogic's name, which the trimming below removes.
            if (wordList.Count > 1) { logic = Enums.CasSearchLogic.AND.ToString(); }

            foreach (string itm in wordList)
            {
                var str = itm.ToLower();
                if (str != "and" && str != "or")
                {
                    sb.Append(columnName);
                    sb.Append(opType);
                    sb.Append(itm.Replace("\"",""));
                    sb.Append(end);
                    sb.Append(" ");
                    sb.Append(logic);
                    sb.Append("  ");
                }
            }
            // Each test ends with a space, the logic word and two spaces. Removing the last five
            // characters drops the trailing separator. Contains on 'red car' gives "(col LIKE
            // N'%red%' AND  col LIKE N'%car%' )".
            if (sb.Length > 4) { sb.Remove(sb.Length - 5, 5); }
            if (wordList.Count > 1)
            {
                sb.Insert(0, "(");
                sb.Append(")");
            }

            return sb.ToString();
        }
        /// <summary>
        /// PostgreSQL counterpart, using ILIKE where the SQL Server version uses LIKE.
        /// </summary>
        public string BuildQueryCriteriaTextForPostgreSql(string text, string columnName, CasCriteriaType criteriaType)
        {
            IList<string> wordList = ExtractKeywords(text);
            StringBuilder sb = new StringBuilder(64);

            string opType = " ILIKE N'%";
            string end = "%'";
            switch (criteriaType)
            {
                case CasCriteriaType.Contains:
                case CasCriteriaType.ContainsAll:
                    break;
                case CasCriteriaType.NotContain:
                    opType = " NOT ILIKE N'%"; end = "%'";
                    break;
                case CasCriteriaType.Exact:
                    opType = " = N'"; end = "'";
                    wordList = new List<string> { text?.Replace("'", "''") };
                    break;
                case CasCriteriaType.EndWith: opType = " ILIKE N'%"; end = "'";
                    break;
                case CasCriteriaType.StartWith: opType = " ILIKE N'"; end = "%'";
                    break;
                case CasCriteriaType.Not:
                    opType = " != N'";
                    end = "'";
                    break;
                case CasCriteriaType.EmptyOrNull:
                    return string.Format("{0} = '' OR {0} is null", columnName);
            }
            if (wordList.Count == 0) { return null; }
            string logic = SearchLogic.ToString();
            if (wordList.Count > 1) { logic = Enums.CasSearchLogic.AND.ToString(); }

            foreach (string itm in wordList)
            {
                var str = itm.ToLower();
                if (str != "and" && str != "or")
                {
                    sb.Append(columnName);
                    sb.Append(opType);
                    sb.Append(itm.Replace("\"", ""));
                    sb.Append(end);
                    sb.Append(" ");
                    sb.Append(logic);
                    sb.Append("  ");
                }
            }
            if (sb.Length > 4) { sb.Remove(sb.Length - 5, 5); }
            if (wordList.Count > 1)
            {
                sb.Insert(0, "(");
                sb.Append(")");
            }

            return sb.ToString();
        }
        /// <summary>
        /// Builds the SQL Server CONTAINS search condition. In free-text mode the text is returned
        /// unchanged. Otherwise apostrophes, hyphens and double quotes become spaces and keywords
        /// are extracted, so quoted phrases split into single words. The kept words are joined with
        /// the logic word, or with commas inside FORMSOF, then wrapped. Under AND, 'red-car' gives
        /// '(red AND car) '; with thesaurus on it gives '( FORMSOF ( Thesaurus, red , car) ) '.
        /// </summary>
        public string BuildFullTextQueryForSql(string text)
        {
            if (Options.SearchFullTextAsFreeText)
            {
                return text;
            }
            string sText = text.Replace("'", " ").Replace("-", " ").Replace("\"", " ").Trim();
            IList<string> wordList = ExtractKeywords(sText);
            StringBuilder sb = new StringBuilder(64);

            if (wordList.Count == 0) { return string.Empty; }

            string logic = SearchLogic.ToString();
            //AND logic will be used only for if at simple search one more word is typed
            //otherwise search logic will be searchLogic param
            if (SearchType != Enums.CasSearchType.Simple && wordList.Count > 1)
            {
                logic = Enums.CasSearchLogic.AND.ToString();
            }

            if (Options.SearchFullTextThesaurus || Options.SearchFullTextInflectional)
            {
                logic = ",";
            }
            // The ignore check is an exact, case-sensitive match, so 'the' is dropped but 'The' is
            // kept. If every word is ignored, the result is an empty string.
            var filteredWords = wordList.Where(word => !isIgnoredWords(word)).ToArray();
            sb.Append(string.Join(" " + logic + " ", filteredWords));

            sText = sb.ToString().TrimEnd();
            if (!string.IsNullOrEmpty(sText))
            {
                if (Options.SearchFullTextThesaurus && Options.SearchFullTextInflectional)
                {
                    sText = "( FORMSOF ( Thesaurus, " + sText + ") ) OR ( FORMSOF ( Inflectional, " + sText + ") )";
                }
                else if (Options.SearchFullTextThesaurus)
                {
                    sText = "( FORMSOF ( Thesaurus, " + sText + ") ) ";
                }
                else if (Options.SearchFullTextInflectional)
                {
                    sText = "( FORMSOF ( Inflectional, " + sText + ") ) ";
                }
                else
                {
                    sText = "(" + sText + ") ";
                }
            }
            return sText;
        }

        /// <summary>
        /// PostgreSQL version that produces a to_tsquery expression. OR joins with '|', AND and
        /// anything else with '&amp;', and non-simple multi-word searches always use '&amp;'. In a
        /// Simple search under OR, 'red car' gives 'red | car '. The FORMSOF wrapping follows the
        /// SQL Server version.
        /// </summary>
        public string BuildFullTextQueryForPostgreSql(string text)
        {
            if (Options.SearchFullTextAsFreeText)
            {
                return text;
            }
            string sText = text.Replace("'", " ").Replace("-", " ").Replace("\"", " ").Trim();
            IList<string> wordList = ExtractKeywords(sText);
            StringBuilder sb = new StringBuilder(64);

            if (wordList.Count == 0) { return string.Empty; }

            var logic = string.Empty;
            switch (SearchLogic)
            {
                case Enums.CasSearchLogic.OR:
                    logic = "|";
                    break;
                case Enums.CasSearchLogic.AND:
                    logic = "&";
                    break;
                default:
                    logic = "&";
                    break;
            }
            //AND logic will be used only for if at simple search one more word is typed
            //otherwise search logic will be searchLogic param
            if (SearchType != Enums.CasSearchType.Simple && wordList.Count > 1)
            {
                logic = "&";
            }

            if (Options.SearchFullTextThesaurus || Options.SearchFullTextInflectional)
            {
                logic = ",";
            }
            var filteredWords = wordList.Where(word => !isIgnoredWords(word)).ToArray();
            sb.Append(string.Join(" " + logic + " ", filteredWords));

            sText = sb.ToString().TrimEnd();
            if (!string.IsNullOrEmpty(sText))
            {
                if (Options.SearchFullTextThesaurus && Options.SearchFullTextInflectional)
                {
                    sText = "( FORMSOF ( Thesaurus, " + sText + ") ) OR ( FORMSOF ( Inflectional, " + sText + ") )";
                }
                else if (Options.SearchFullTextThesaurus)
                {
                    sText = "( FORMSOF ( Thesaurus, " + sText + ") ) ";
                }
                else if (Options.SearchFullTextInflectional)
                {
                    sText = "( FORMSOF ( Inflectional, " + sText + ") ) ";
                }
                else
                {
                    sText = sText + " ";
                }
            }
            return sText;
        }

        private bool isIgnoredWords(string word)
        {
            string[] ignore = new string[] { "and", "or", "of", "the" };
            int index = Array.IndexOf(ignore, word);
            return index >= 0;
        }

        /// <summary>
        /// Splits text into keywords on spaces and commas. Text between two quote characters
        /// (double or single, in any pairing) is kept as one phrase, but only if it is longer than
        /// two characters. 'ab "xy z" cd' gives ab, xy z and cd, while '"ab"' and an unclosed quote
        /// yield nothing. Each apostrophe in a keyword is then doubled for SQL literals, so O'Neil
        /// becomes O''Neil. An empty string yields an empty list.
        /// </summary>
        public static IList<string> ExtractKeywords(string text)
        {
            List<string> keywordList = new List<string>();
            var sb = new StringBuilder(text);
            StringBuilder keyword = new StringBuilder(50);
            int i = 0, length = sb.Length;
            char c;
            while (i < length)
            {
                keyword.Remove(0, keyword.Length);
                c = sb[i];
                i = i + 1;
                // Skips runs of separators. If the text ends in separators, c is left on one and
                // nothing is added.
                while ((c == ' ' || c == ',') && i < length)
                {
                    c = sb[i];
                    i = i + 1;
                }
                if (c == '"' || c == '\'')
                {
                    while (i < length)
                    {
                        c = sb[i];
                        i = i + 1;
                        if (c == '"' || c == '\'')
                        {
                            if (keyword.Length > 2)
                            {
                                keywordList.Add(keyword.ToString());
                            }
                            break;
                        }
                        else
                        {
                            keyword.Append(c);
                        }
                    }
                }
                else
                {
                    // Collects characters until a separator. At the end of the text, i runs one
                    // past length to stop the loop, and the check below adds the last word, which
                    // no separator followed.
                    while (true)
                    {
                        if (c == ' ' || c == ',')
                        {
                            if (keyword.Length > 0)
                            {
                                keywordList.Add(keyword.ToString());
                            }
                            break;
                        }
                        else
                        {
                            keyword.Append(c);
                            if (i < length) { c = sb[i]; }
                            i = i + 1;
                            if (i > length)
                            {
                                break;
                            }
                        }
                    }
                    if (c != ' ' && c != ',' && keyword.Length > 0)
                    {
                        keywordList.Add(keyword.ToString());
                    }
                }
            }

            if (keywordList.Count > 0)
            {
                for (int j = 0; j < keywordList.Count; j++)
                {
                    string firstKeyword = keywordList[j];
                    if (firstKeyword.IndexOf('\'') >= 0)
                    {
                        keywordList[j] = firstKeyword.Replace("'", "''");
                    }
                }
            }

            return keywordList;
        }

        /// <summary>
        /// Returns an array of exactly two entries: the first two non-blank, trimmed pieces of the
        /// string split on seperator. A missing piece stays null, so splitting 'a|b|c' on '|' gives
        /// [a, b] and 'a|' gives [a, null].
        /// </summary>
        private static string[] splitString(string strToBeSplitted, string seperator)
        {
            string[] splittedElements = new string[2];
            String[] _strLineArr = strToBeSplitted.Split(new String[] { seperator },
                                                              StringSplitOptions.RemoveEmptyEntries);
            Int32 _count = 0;
            foreach (var val in _strLineArr)
            {
                if (val.Trim() != "")
                {
                    splittedElements.SetValue(val.Trim(), _count);
                    _count++;
                    if (_count > 1)
                    {
                        break;
                    }
                }
            }
            return splittedElements;
        }

        #endregion
        /// <summary>
        /// Converts the values searched in form to internal object.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="refCriteria"></param>
        public static void ParseSearchText(string text, CasCriteria refCriteria)
        {
            // Null or blank text leaves the criterion unchanged. Otherwise the parser is chosen by
            // the type of OneOfFields, and every type not listed, such as String and Text, goes to
            // getStrValue.
            if (text == null) return;
            else if (text.Trim().Length == 0) return;

            switch (refCriteria.OneOfFields.Type)
            {
                case CasFieldType.Boolean:
                    getBoolValue(text, refCriteria);
                    break;
                case CasFieldType.Date:
                    getDateValue(text, refCriteria);
                    break;
                case CasFieldType.Number:
                case CasFieldType.Decimal:
                case CasFieldType.AutoNumber:
                    getNumValue(text, refCriteria);
                    break;
                case CasFieldType.Time:
                    getTimeValue(text, refCriteria);
                    break;
                default:
                    getStrValue(text, refCriteria);
                    break;
            }
        }

        #region Parsing Methods

        /// <summary>
        /// Reads an optional operator from the first character. Equal, GreaterThan and LessThan set
        /// the criterion type and take the rest as the value; the Between operator after the start
        /// splits the text into two values; a leading Not sets Not. Plain text keeps the current
        /// criterion type. An operator with no value returns without setting values, and a value
        /// that fails to parse leaves FirstValue as the string '&lt;Exception&gt;'.
        /// </summary>
        private static void getTimeValue(string strNodeValue, CasCriteria criteria)
        {
            strNodeValue = strNodeValue.Trim();
            string op = strNodeValue.Substring(0, 1);
            string first = strNodeValue.Substring(1).Trim();
            string second = null;

            if (op == MtsSearchOperators.Equal)
            {
                criteria.CriteriaType = CasCriteriaType.Exact;
                if (first.Length == 0) { return; }
            }
            else if (op == MtsSearchOperators.GreaterThan)
            {
                criteria.CriteriaType = CasCriteriaType.Greater;
                if (first.Length == 0) { return; }
            }
            else if (op == MtsSearchOperators.LessThan)
            {
                criteria.CriteriaType = CasCriteriaType.Less;
                if (first.Length == 0) { return; }
            }
            else if (strNodeValue.IndexOf(MtsSearchOperators.Between) > 0)
            {
                criteria.CriteriaType = CasCriteriaType.Between;
                string[] betweenStr =
                    strNodeValue.Split(new string[] { MtsSearchOperators.Between },
                                        StringSplitOptions.RemoveEmptyEntries);
                if (betweenStr.Length == 0) { return; }
                first = betweenStr[0];
                // Middle pieces are ignored: the first piece is the lower bound and the last one
                // the upper bound.
                if (betweenStr.Length > 1) { second = betweenStr[betweenStr.Length - 1]; }
            }
            else if (strNodeValue.StartsWith(MtsSearchOperators.Not))
            {
                criteria.CriteriaType = CasCriteriaType.Not;
                if (first.Length == 0) { return; }
                first = strNodeValue.Substring(MtsSearchOperators.Not.Length);
            }
            else
            {
                first = strNodeValue.Trim();
            }

            try
            {
                if (first != null) { criteria.FirstValue = getTime(first); }
                if (second != null) { criteria.SecondValue = getTime(second); }
            }
            catch { criteria.FirstValue = "<Exception>"; }
        }

        /// <summary>
        /// Quotes become spaces and are trimmed. 'now' in any case means the current time of day;
        /// anything else goes to TimeSpan.Parse, which throws on bad input, and getTimeValue
        /// catches that.
        /// </summary>
        private static TimeSpan getTime(string timeString)
        {
            timeString = timeString.Replace('\'', ' ').Trim();
            timeString = timeString.Replace('"', ' ').Trim();
            if (timeString.ToLower() == "now")
            {
                return DateTime.Now.TimeOfDay;
            }

            return TimeSpan.Parse(timeString);
        }

        /// <summary>
        /// Handles Equal, GreaterThan and LessThan as getTimeValue does. The other forms are
        /// detected by splitting the text on each character of the Between operator. Exactly six
        /// pieces are read as two values around the operator found at or after index 7. Fewer than
        /// three pieces try the Between split, a leading Not, or plain text; three to five pieces
        /// pass the whole text on as one value.
        /// </summary>
        private static void getDateValue(string strNodeValue, CasCriteria criteria)
        {
            strNodeValue = strNodeValue.Trim();
            string op = strNodeValue.Substring(0, 1);
            string first = strNodeValue.Substring(1).Trim();
            string second = null;
            bool addDay = false;
            if (op == MtsSearchOperators.Equal)
            {
                criteria.CriteriaType = CasCriteriaType.Exact;
                if (first.Length == 0) { return; }
            }
            else if (op == MtsSearchOperators.GreaterThan)
            {
                addDay = true;
                criteria.CriteriaType = CasCriteriaType.Greater;
                if (first.Length == 0) { return; }
            }
            else if (op == MtsSearchOperators.LessThan)
            {
                criteria.CriteriaType = CasCriteriaType.Less;
                if (first.Length == 0) { return; }
            }
            else
            {
                string[] parsedStr = strNodeValue.Split(MtsSearchOperators.Between.ToCharArray());
                if (parsedStr.Length == 6)
                {
                    criteria.CriteriaType = CasCriteriaType.Between;
                    // The first value is taken up to one character before the operator, and the
                    // second from the character after the operator's start.
                    int separator = strNodeValue.IndexOf(MtsSearchOperators.Between, 7);
                    first = strNodeValue.Substring(0, separator - 1).Trim();
                    second = strNodeValue.Substring(separator + 1, strNodeValue.Length - separator - 1).Trim();
                }
                else if (parsedStr.Length < 3)
                {
                    if (strNodeValue.IndexOf(MtsSearchOperators.Between) > 0)
                    {
                        criteria.CriteriaType = CasCriteriaType.Between;
                        string[] betweenStr =
                            strNodeValue.Split(new string[] { MtsSearchOperators.Between },
                                                StringSplitOptions.RemoveEmptyEntries);
                        if (betweenStr.Length == 0) { return; }
                        first = betweenStr[0];
                        if (betweenStr.Length > 1) { second = betweenStr[betweenStr.Length - 1]; }
                    }
                    else if (strNodeValue.LastIndexOf(MtsSearchOperators.Between) > 0)
                    {
                        criteria.CriteriaType = CasCriteriaType.Between;
                        string[] betweenStr =
                            splitString(strNodeValue, MtsSearchOperators.Between);
                        if (betweenStr.Length == 0) { return; }
                        first = betweenStr[0];
                        if (betweenStr.Length > 1) { second = betweenStr[betweenStr.Length - 1]; }
                    }
                    else if (strNodeValue.StartsWith(MtsSearchOperators.Not))
                    {
                        criteria.CriteriaType = CasCriteriaType.Not;
                        if (first.Length == 0) { return; }
                        first = strNodeValue.Substring(MtsSearchOperators.Not.Length);
                    }
                    else
                    {
                        first = strNodeValue.Trim();
                    }
                }
                else
                {
                    first = strNodeValue.Trim();
                }
            }

            try
            {
                if (first != null)
                {
                    DateTime firstFieldDate = getDate(first);
                    // query should not break for searches using the greater than operator with a specific date.
                    if (addDay && firstFieldDate.TimeOfDay == TimeSpan.Zero)
                    {
                        // A midnight date after '>' becomes the last instant of that day. 17 May
                        // 2020 is stored as 18 May 2020 00:00 minus 200 ticks (20 microseconds),
                        // so the rest of 17 May is not matched.
                        firstFieldDate = firstFieldDate.AddDays(1).Subtract(new TimeSpan(200));
                    }
                    criteria.FirstValue = firstFieldDate;
                }
                if (second != null) { criteria.SecondValue = getDate(second); }
            }
            catch { criteria.FirstValue = "<Exception>"; }
        }

        /// <summary>
        /// Recognizes now, today (midnight), yesterday and tomorrow (the current time shifted by
        /// one day) in any case. Text with no '.', '/', '-' or '\' is read as a packed integer
        /// year*600 + month*40 + day. Anything else goes to Convert.ToDateTime with the current
        /// culture.
        /// </summary>
        private static DateTime getDate(string dateString)
        {
            dateString = dateString.Replace('\'', ' ').Trim();
            dateString = dateString.Replace('"', ' ').Trim();

            if (dateString.ToLower() == "now")
            {
                return DateTime.Now;
            }
            if (dateString.ToLower() == "today")
            {
                return DateTime.Now.Date;
            }
            if (dateString.ToLower() == "yesterday")
            {
                return DateTime.Now.AddDays(-1.0);
            }
            if (dateString.ToLower() == "tomorrow")
            {
                return DateTime.Now.AddDays(1.0);
            }
            char[] delimeter = new char[] { '.', '/', '-', '\\' };
            if (dateString.IndexOfAny(delimeter) < 0)
            {
                int totaldate = Convert.ToInt32(dateString);

                // Example: 1212217 / 600 gives year 2020 with remainder 217; 217 / 40 gives month
                // 5 and 217 % 40 gives day 17, so the date is 17 May 2020.
                int year = totaldate / 600;
                int month = (totaldate % 600) / 40;
                int day = (totaldate % 600) % 40;
                DateTime serchDate = new DateTime(year, month, day);
                return serchDate;
            }

            return Convert.ToDateTime(dateString);
        }

        /// <summary>
        /// A leading Equal operator, after any whitespace, makes an Exact match on the rest of the
        /// trimmed text. A Not prefix on the untrimmed text makes a Not match. Anything else is a
        /// Contains match on the text exactly as given, spaces included.
        /// </summary>
        private static void getStrValue(string strNodeValue, CasCriteria criteria)
        {
            string op = strNodeValue.TrimStart(new char[] { }).Substring(0, 1);
            if (op == MtsSearchOperators.Equal)
            {
                criteria.CriteriaType = CasCriteriaType.Exact;
                criteria.FirstValue = strNodeValue.Trim().Substring(1);
            }
            else if (strNodeValue.StartsWith(MtsSearchOperators.Not))
            {
                criteria.CriteriaType = CasCriteriaType.Not;
                criteria.FirstValue = strNodeValue.Trim().Substring(MtsSearchOperators.Not.Length);
            }
            else
            {
                criteria.CriteriaType = CasCriteriaType.Contains;
                criteria.FirstValue = strNodeValue;
            }
        }

        /// <summary>
        /// Parses operator and values as getTimeValue does, but the Between operator is looked for
        /// from index 1 and split with splitString. For the object type and object format fields, a
        /// value that is a defined enum member name is stored as that member's int. Other values
        /// become doubles and go through the field's unit when they are not plain numbers. Failures
        /// set FirstValue to '&lt;Exception&gt;'.
        /// </summary>
        private static void getNumValue(string strNodeValue, CasCriteria criteria)
        {
            strNodeValue = strNodeValue.Trim();
            string op = strNodeValue.Substring(0, 1);
            string first = strNodeValue.Substring(1).Trim();
            string second = null;

            if (op == MtsSearchOperators.Equal)
            {
                criteria.CriteriaType = CasCriteriaType.Exact;
                if (first.Length == 0) { return; }
            }
            else if (op == MtsSearchOperators.GreaterThan)
            {
                criteria.CriteriaType = CasCriteriaType.Greater;
                if (first.Length == 0) { return; }
            }
            else if (op == MtsSearchOperators.LessThan)
            {
                criteria.CriteriaType = CasCriteriaType.Less;
                if (first.Length == 0) { return; }
            }
            else if (strNodeValue.IndexOf(MtsSearchOperators.Between, 1) > 0)
            {
                criteria.CriteriaType = CasCriteriaType.Between;
                string[] betweenStr = splitString(strNodeValue, MtsSearchOperators.Between);
                    
                if (betweenStr.Length == 0) { return; }
                first = betweenStr[0];
                // splitString always returns two entries, so second may be null when the text has
                // only one piece.
                if (betweenStr.Length > 1) { second = betweenStr[betweenStr.Length - 1]; }
            }
            else if (strNodeValue.StartsWith(MtsSearchOperators.Not))
            {
                criteria.CriteriaType = CasCriteriaType.Not;
                if (first.Length == 0) { return; }
                first = strNodeValue.Substring(MtsSearchOperators.Not.Length);
            }
            else
            {
                first = strNodeValue.Trim();
            }

            try
            {
                if (criteria.OneOfFields.ID == CasFieldID.ObjectType)
                {
                    //Any valid enum value should be accepted
                    if (Enum.IsDefined(typeof(CasObjectType), first))
                    {
                        criteria.FirstValue = (int)Enum.Parse(typeof(CasObjectType), first);
                        return;
                    }
                }
                else if (criteria.OneOfFields.ID == CasFieldID.ObjectFormat)
                {
                    //Any valid enum value should be accepted
                    if (Enum.IsDefined(typeof(CasFormat), first))
                    {
                        criteria.FirstValue = (int)Enum.Parse(typeof(CasFormat), first);
                        return;
                    }
                }

                //values that are not object type or object format
                if (first != null)
                {
                    if (CasRegEx.IsNumeric(first))
                    {
                        criteria.FirstValue = Convert.ToDouble(first);
                    }
                    else
                    {
                        first = criteria.OneOfFields.Unit.GetValueWithUnit(first);
                        criteria.FirstValue = Convert.ToDouble(first);
                    }
                }
                if (second != null)
                {
                    if (CasRegEx.IsNumeric(second))
                    {
                        criteria.SecondValue = Convert.ToDouble(second);
                    }
                    else
                    {
                        second = criteria.OneOfFields.Unit.GetValueWithUnit(second);
                        criteria.SecondValue = Convert.ToDouble(second);
                    }
                }
            }
            catch { criteria.FirstValue = "<Exception>"; }
        }

        /// <summary>
        /// Exactly 'None' (untrimmed) clears the value. Otherwise a leading one-character Equal
        /// operator is dropped. 1 or yes (any case) give true, 0 or no give false, and anything
        /// else must parse with Convert.ToBoolean; a failure stores '&lt;Exception&gt;'.
        /// </summary>
        private static void getBoolValue(string strNodeValue, CasCriteria criteria)
        {
            if (strNodeValue == "None")
            {
                criteria.FirstValue = null;
                return;
            }

            string value;

            if (strNodeValue.Trim().StartsWith(MtsSearchOperators.Equal))
            {
                value = strNodeValue.Trim().Substring(1);
            }
            else
            {
                value = strNodeValue.Trim();
            }
            try
            {
                if (value == "1" || value.ToLower() == "yes")
                {
                    criteria.FirstValue = true;
                }
                else if (value == "0" || value.ToLower() == "no")
                {
                    criteria.FirstValue = false;
                }
                else
                {
                    criteria.FirstValue = Convert.ToBoolean(value);
                }
            }
            catch { criteria.FirstValue = "<Exception>"; }
        }
        #endregion
        #region Static Metadatas

        /// <summary>
        /// Constructs a display string from the criteria of the advanced search.
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        public static string GetDisplayStringforDiscSet(MLProject project, CasSearch searchParam)
        {
            // Builds text such as '( Year BETWEEN 2000 AND 2010 ) AND ( Title Contains ' news '
            // )', joining groups with AND under AND logic and with OR otherwise. Criteria without
            // OneOfFields or FirstValue are skipped, and Boolean, Group and unlisted comparison
            // types add only the name. Any exception turns the whole result into '(Error)'.
            try
            {
                System.Text.StringBuilder str = new System.Text.StringBuilder(128);
                CasField fi;
                ArrayList list = searchParam.CriteriaList;

                foreach (CasCriteria criteria in list)
                {
                    if (criteria != null)
                    {
                        fi = criteria.OneOfFields;
                        if (fi != null && criteria.FirstValue != null)
                        {
                            // The separator is written only after something has been written, so
                            // the first group starts the text.
                            if (str.Length > 1)
                            {
                                if (searchParam.SearchLogic == CasSearchLogic.AND)
                                {
                                    str.Append(" AND ");
                                }
                                else
                                {
                                    str.Append(" OR ");
                                }
                            }

                            str.Append("(");
                            str.Append(" " + fi.Name);

                            switch (criteria.OneOfFields.Type)
                            {
                                case CasFieldType.Boolean:
                                    str.Append(" = " + (criteria.FirstValue?.ToString()));
                                    break;
                                case CasFieldType.Date:
                                    // Dates use the short date form, and a second value that is
                                    // null or DBNull shows as empty.
                                    string val1 = criteria.FirstValue is DateTime ? ((DateTime)criteria.FirstValue).ToShortDateString() : criteria.FirstValue.ToString();
                                    string val2 = criteria.SecondValue == null || criteria.SecondValue == DBNull.Value ? "" : criteria.SecondValue is DateTime ? ((DateTime)criteria.SecondValue).ToShortDateString() : criteria.SecondValue.ToString();
                                    switch (criteria.CriteriaType)
                                    {
                                        case CasCriteriaType.Less:
                                            str.Append(" < " + val1);
                                            break;
                                        case CasCriteriaType.Greater:
                                            str.Append(" > " + val1);
                                            break;
                                        case CasCriteriaType.Between:
                                            str.Append(" BETWEEN " + val1 + " AND " + val2);
                                            break;
                                        case CasCriteriaType.Exact:
                                            str.Append(" = " + val1);
                                            break;
                                        case CasCriteriaType.Not:
                                            str.Append(" <> " + val1);
                                            break;
                                    }
                                    break;
                                case CasFieldType.Number:
                                case CasFieldType.Time:
                                    string value1 = "";
                                    string value2 = "";
                                    if (criteria.OneOfFields.ID == CasFieldID.ObjectType)
                                    {
                                        value1 = ((CasObjectType)Convert.ToInt32(criteria.FirstValue)).ToString();
                                        if (criteria.SecondValue != null && criteria.SecondValue is int)
                                        {
                                            value2 = ((CasObjectType)criteria.SecondValue).ToString();
                                        }
                                    }
                                    else if (criteria.OneOfFields.ID == CasFieldID.ObjectFormat)
                                    {
                                        value1 = ((CasFormat)criteria.FirstValue).ToString();
                                        if (criteria.SecondValue != null && criteria.SecondValue is int)
                                        {
                                            value2 = ((CasFormat)criteria.SecondValue).ToString();
                                        }
                                    }
                                    else
                                    {
                                        // When the criterion's unit is set and differs from the
                                        // field's own unit, values are divided by the unit's
                                        // factor and shown with two decimals and the unit name.
                                        // For example, 2048 with factor 1024 shows as 2.00.
                                        CasUnit unit = project.Database.UnitGet(criteria.UnitID);
                                        if (unit.ID > 0 && unit.ID != criteria.Field.UnitID)
                                        {
                                            if (criteria.FirstValue != null)
                                                value1 = (Convert.ToDouble(criteria.FirstValue) / unit.Factor).ToString("0.00") + " " + unit.Name;
                                            if (criteria.SecondValue != null)
                                                value2 = (Convert.ToDouble(criteria.SecondValue) / unit.Factor).ToString("0.00") + " " + unit.Name;
                                        }
                                        else
                                        {
                                            value1 = (criteria.FirstValue?.ToString() ?? "");
                                            value2 = (criteria.SecondValue?.ToString() ?? "");
                                        }
                                    }
                                    switch (criteria.CriteriaType)
                                    {
                                        case CasCriteriaType.Less:
                                            str.Append(" < " + value1);
                                            break;
                                        case CasCriteriaType.Greater:
                                            str.Append(" > " + value1);
                                            break;
                                        case CasCriteriaType.Between:
                                            str.Append(" BETWEEN " + value1 + " AND " + value2);
                                            break;
                                        case CasCriteriaType.Exact:
                                            str.Append(" = " + value1);
                                            break;
                                        case CasCriteriaType.Not:
                                            str.Append(" <> " + value1);
                                            break;
                                    }
                                    break;
                                case CasFieldType.String:
                                case CasFieldType.Text:
                                    switch (criteria.CriteriaType)
                                    {
                                        case CasCriteriaType.Exact:
                                            str.Append("= ' " + (criteria.FirstValue?.ToString()) + " '");
                                            break;
                                        case CasCriteriaType.Contains:
                                            str.Append(" Contains ' " + (criteria.FirstValue?.ToString()) + " '");
                                            break;
                                        case CasCriteriaType.NotContain:
                                            str.Append(" Not Contain ' " + (criteria.FirstValue?.ToString()) + " '");
                                            break;
                                        case CasCriteriaType.ContainsAll:
                                            str.Append(" Contains All ' " + (criteria.FirstValue?.ToString()) + " '");
                                            break;
                                        case CasCriteriaType.Not:
                                            str.Append(" <> ' " + (criteria.FirstValue?.ToString()) + " '");
                                            break;
                                        case CasCriteriaType.StartWith:
                                            str.Append(" StartWith ' " + (criteria.FirstValue?.ToString()) + " '");
                                            break;
                                        case CasCriteriaType.EndWith:
                                            str.Append(" EndWith ' " + (criteria.FirstValue?.ToString()) + " '");
                                            break;
                                    }
                                    break;
                                case CasFieldType.Group:
                                    break;
                            }
                            str.Append(" )");
                        }
                    }

                }

                return str.ToString();
            }
            catch
            {
                return "(Error)";
            }
        }
        #endregion
        #region Filter Bins Methods
        /// <summary>
        /// Gets a list of bins selected for search in a filter bin.
        /// </summary>
        /// <param name="obj">A bin object.</param>
        /// <param name="project">An MLProject object.</param>
        /// <returns></returns>
        public static CasObjectCollection LoadSearchBins(CasObject obj, MLProject project)
        {
            // Reads the bin list and the sub-bin flag under the filter bin's own property keys.
            return loadBins(obj, project, FilterBinPropertyKeys.SearchBinsKey, FilterBinPropertyKeys.IncludeSubBins);
        }

        /// <summary>
        /// Builds the bin collection from obj.Properties. The binListKey value is a ';'-separated
        /// list of ObjectIDs, and pieces that are not integers are skipped, so '12;x;15' yields
        /// bins 12 and 15. Each bin is loaded with its name, its parent and, when present, its
        /// OriginExportGuid metadata as GUID. Throws ArgumentException when Properties is null; an
        /// empty list gives an empty collection.
        /// </summary>
        public static CasObjectCollection loadBins(CasObject obj, MLProject project,
            string binListKey, string includeKey)
        {
            if (obj.Properties == null)
            {
                throw new ArgumentException("obj.Properties");
            }

            CasObjectCollection binsList = new CasObjectCollection();
            string strBinList = Convert.ToString(obj.Properties[binListKey]);
            if (string.IsNullOrEmpty(strBinList))
            {
                return binsList;
            }
            // Convert.ToBoolean of a missing (null) value gives false, so sub-bins are added only
            // when includeKey is set.
            bool includeSubBins = Convert.ToBoolean(obj.Properties[includeKey]);

            string[] array = strBinList.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in array)
            {
                int tempobjectid;
                if (int.TryParse(s, out tempobjectid))
                {

                    CasObject filterObj = new CasObject();
                    filterObj.OwnerProject = project;
                    filterObj.ObjectID = tempobjectid;
                    filterObj.Metadata = new CasMetadata(filterObj);
                    CasMetadataItem item = filterObj.OwnerProject.Database.MetadataGet(filterObj.ObjectID, CasFieldID.OriginExportGuid);
                    if (item != null)
                    {
                        filterObj.Metadata.AddItem(item);
                        filterObj.GUID = Convert.ToString(item.Value);
                    }
                    filterObj.LoadName();
                    filterObj.LoadParent();

                    if (includeSubBins)
                    {
                        //Queue algorithm for finding all sub-bins and adding sub-bins to correct position in sorted by name list
                        Queue<CasObject> queue = new Queue<CasObject>();
                        // Breadth-first walk: each dequeued bin is added, then its child bins are
                        // loaded from the database and queued. A bin is therefore listed before
                        // its children, and each level before the next.
                        queue.Enqueue(filterObj);

                        while (queue.Count > 0)
                        {
                            CasObject binObject = queue.Dequeue();
                            binsList.Add(binObject);

                            filterObj.OwnerProject.Database.ObjectGetChildObjects(binObject, CasObjectType.Bin);

                            foreach (CasObject bin in binObject.ChildObjects)
                            {
                                queue.Enqueue(bin);
                                bin.LoadName();
                                bin.ParentObject = binObject;
                            }
                        }
                    }
                    else
                    {
                        binsList.Add(filterObj);
                    }

                }
            }

            return binsList;
        }

        /// <summary>
        /// Loads filtered objects from a filter bin.
        /// </summary>
        /// <param name="obj">A bin object.</param>
        public static void LoadFilterBin(CasObject obj, CasUser user = null)
        {

            // Runs a filter bin's saved search and replaces the bin's ChildObjects with the
            // visible results. Properties are reloaded by GUID, and a bin without properties or
            // without a Criteria entry is left unchanged. The saved criteria become an Advanced
            // search over the bin's own project, or a Category search when no criteria are stored.
            // Bins, sort order, row cap, logic and categories come from the properties.
            obj.Properties = obj.OwnerProject.Database.ObjectPropertiesGetAll(obj.GUID);
            if (obj.Properties == null)
                return;
            object val = obj.Properties[FilterBinPropertyKeys.Criteria];
            if (val == null)
                return;

            object valSearchLogic = obj.Properties[FilterBinPropertyKeys.FilterBinSearchLogic];
            object valShowDeletedAssets = obj.Properties[FilterBinPropertyKeys.ShowDeletedAssets];
            object valUseFullText = obj.Properties[FilterBinPropertyKeys.UseFull_Text];
            object valSearchBins = obj.Properties[FilterBinPropertyKeys.SearchBinsKey];
            object valCategoryList = obj.Properties[FilterBinPropertyKeys.FilterObjectCategories];

            bool showDeletedItems = valShowDeletedAssets == null ? false : Convert.ToBoolean(valShowDeletedAssets);
            bool useFullText = valUseFullText == null ? false : Convert.ToBoolean(valUseFullText);


            // The criteria are stored as serialized bytes and converted back into an ArrayList of
            // CasCriteria.
            ArrayList listCriteria = Elnenor.Utility.MtsConverter.ToArrayList((byte[])val);

            CasSearch search = new CasSearch();
            search.SearchType = CasSearchType.Advanced;
            search.ProjectsToSearch = new CasObjectCollection(); search.ProjectsToSearch.Add(obj.OwnerProject);
            search.SearchLocation = CasSearchLocation.CurrentProject;
            // Initial value only; the where-part builder recomputes FieldCount from the criteria.
            search.FieldCount = listCriteria.Count;
            search.CriteriaList = listCriteria;

            search.Options.SearchDeletedAssets = showDeletedItems;
            search.Options.SearchFullTextEngine = useFullText;
            // Zero means no cap unless the bin's MaxRows property sets one.
            search.MaxRows = 0;
            val = obj.Properties[FilterBinPropertyKeys.MaxRows];
            if (val != null)
            {
                search.MaxRows = Convert.ToInt32(val);
            }
            val = obj.Properties[FilterBinPropertyKeys.SortFieldID];
            if (val != null)
            {
                search.SortFieldID = Convert.ToInt32(val);
            }
            val = obj.Properties[FilterBinPropertyKeys.SortDirection];
            if (val != null)
            {
                search.SortDirection = (Elnenor.Library.Enums.CasSearchSortDirection)(Convert.ToInt32(val));
            }
            if (valSearchLogic != null)
            {
                search.SearchLogic = (Elnenor.Library.Enums.CasSearchLogic)(Convert.ToInt32(valSearchLogic));
            }
            if (search.CriteriaList.Count == 0)
            {
                // Categoryye göre arama yapılmalı 
                search.SearchType = CasSearchType.Category;

            }
            search.BinsToSearch = LoadSearchBins(obj, obj.OwnerProject);
            // Bins restrict the search only when the list is non-empty. SearchSpecificBins is set
            // to the opposite of ExcludeSpecificBins, so exactly one of the two is on.
            if (search.BinsToSearch.Count > 0)
            {
                val = obj.Properties[FilterBinPropertyKeys.ExcludeSelectedBins];
                if (val != null)
                {
                    search.Options.ExcludeSpecificBins = Convert.ToBoolean(val);
                }
                search.Options.SearchSpecificBins = !search.Options.ExcludeSpecificBins;
            }

            // Going through the Languages setter enables other languages, so METADATA_0 and
            // METADATA_1 are both queried for each project and their results merged.
            search.Languages = new ArrayList(new object[] { 0, 1 });

            // Add object type criteria check
            var formatSearchControl = search.CriteriaList.OfType<CasCriteria>().FirstOrDefault(c => c.Field.ID == CasFieldID.ObjectType);
            if (formatSearchControl != null)
            {
                var value = (CasObjectType)Convert.ToInt32(formatSearchControl.FirstValue);
                search.Options.SearchAudios = value == CasObjectType.Audio;
                search.Options.SearchVideos = value == CasObjectType.Video;
                search.Options.SearchData = value == CasObjectType.Data;
                search.Options.SearchSequence = value == CasObjectType.Sequence;
                search.Options.SearchDocuments = value == CasObjectType.Document;
                search.Options.SearchPlayList = value == CasObjectType.Playlist;
                search.Options.SearchImages = value == CasObjectType.Image;
            }


            if (valCategoryList != null)
            {
                string catList = Convert.ToString(valCategoryList);
                // Category IDs are stored joined by CasStatics.STRING_SEPERATOR_CHAR. int.Parse
                // throws on any piece that is not a number, including an empty piece.
                int[] categoryIDs = Array.ConvertAll(catList.Split(new char[] { CasStatics.STRING_SEPERATOR_CHAR }), int.Parse);
                search.CategoryList = new System.Collections.ArrayList();
                search.CategoryList.AddRange(categoryIDs);
            }
            // Placeholders such as [Now] are resolved right before the search runs.
            search.UpdateCriteriaParameters();
            search.Search();

            // Each query was built for MaxRows + 1 rows and the two languages can add more, so the
            // list is cut back to MaxRows by removing entries from the end.
            if (search.MaxRows > 0 && search.ResultList.Count > search.MaxRows)
            {
                while (search.ResultList.Count > search.MaxRows)
                {
                    search.ResultList.RemoveAt(search.ResultList.Count - 1);
                }
            }

            obj.ChildObjects = search.ResultList;

            if (obj.ChildObjects != null)
            {
                CasAuthenticateParam param = new CasAuthenticateParam(null, CasPermissionType.Read, true, false, true);
                for (int i = 0; i < obj.ChildObjects.Count; i++)
                {
                    var assetObj = obj.ChildObjects[i];
                    // Each result is reloaded from the database. Container types are removed, and
                    // the index steps back so the next item is not skipped.
                    assetObj.OwnerProject.Database.ObjectGet(assetObj);
                    if (CasObject.CheckIfContainerType(assetObj.ObjectType))
                    {
                        obj.ChildObjects.Remove(assetObj);
                        i--;
                    }
                }
            }


            // Burada bin security kontrolü öncelik sırasına göre tetikleniyor.
            var temp = new CasObjectCollection();
            foreach (MLProject proj in search.ProjectsToSearch)
            {
                // Security is checked per project with the project's logged-in user, or with the
                // user argument when none is logged in. Only the objects GetAuthenticateds returns
                // become the bin's children.
                var cachedSecurityCheck = new CachedSecurityCheck(search, proj, proj.CurrentUser == null ? user : proj.CurrentUser);
                temp.AddRange(cachedSecurityCheck.GetAuthenticateds());
            }
            obj.ChildObjects = temp;

            obj.ChildObjects.IsSorted = true;
        }

        #endregion
    }

}
