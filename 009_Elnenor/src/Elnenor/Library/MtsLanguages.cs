using System;
using System.Collections.Generic;
using System.Data;

namespace Elnenor.Library
{
    /// <summary>
    /// The metadata languages of the open projects (by index) and the one metadata is read and
    /// searched in.
    /// </summary>
    public static class MtsLanguages
    {
        private static readonly List<MtsLanguageIndexPair> m_Languages = new List<MtsLanguageIndexPair>();

        /// <summary>The index of the language metadata is shown and searched in (0, the base, by default).</summary>
        public static int SelectedLanguage { get; set; }

        public static List<MtsLanguageIndexPair> Languages { get { return m_Languages; } }

        /// <summary>
        /// Takes the languages of a project's language table (Language, ID columns); a language
        /// already known by its index is kept once.
        /// </summary>
        public static void LoadLanguages(DataTable table)
        {
            lock (m_Languages)
            {
                foreach (DataRow row in table.Rows)
                {
                    int index = int.Parse(row["ID"].ToString());
                    if (!m_Languages.Exists(l => l.Index == index))
                        m_Languages.Add(new MtsLanguageIndexPair(row["Language"].ToString(), index));
                }
            }
        }
    }

    /// <summary>
    /// A "what was on air at" search: the objects whose start date field and duration field
    /// cover the given time (in ticks).
    /// </summary>
    public class MtsLocatorParam
    {
        public int StartDateFieldID { get; set; }
        public int DurationFieldID { get; set; }
        public long DateTicks { get; set; }
    }

    /// <summary>The words a date criterion may hold instead of a date.</summary>
    public static class MtsCalculatedWords
    {
        public const string Today = "today";
        public const string Time = "now";
    }

    /// <summary>
    /// The results of a search (in one project) the user may read: each result's bin is checked
    /// once, and its answer kept for the other results of the same bin.
    /// </summary>
    public class CachedSecurityCheck
    {
        private readonly CasSearch m_Search;
        private readonly MLProject m_Project;
        private readonly CasUser m_User;
        private readonly Dictionary<int, bool> m_BinResults = new Dictionary<int, bool>();

        public CachedSecurityCheck(CasSearch search, MLProject project, CasUser user)
        {
            m_Search = search;
            m_Project = project;
            m_User = user;
        }

        public CasObjectCollection GetAuthenticateds()
        {
            CasObjectCollection result = new CasObjectCollection();
            if (m_Search.ResultList == null)
                return result;
            foreach (CasObject obj in m_Search.ResultList)
            {
                if (obj.OwnerProject != m_Project)
                    continue;
                CasObject bin = obj.ParentObject;
                bool allowed;
                if (bin == null)
                    allowed = m_Project.Authenticate(new CasAuthenticateParam(obj, m_User, Enums.CasPermissionType.Read, true, false, false)) > 0;
                else if (!m_BinResults.TryGetValue(bin.ObjectID, out allowed))
                {
                    allowed = m_Project.Authenticate(new CasAuthenticateParam(bin, m_User, Enums.CasPermissionType.Read, true, false, false)) > 0;
                    m_BinResults[bin.ObjectID] = allowed;
                }
                if (allowed)
                    result.Add(obj);
            }
            return result;
        }
    }
}
