/*
 * Checks whether a stored object meets a lifecycle rule's search criteria, and holds the rule's
 * settings: target disks and disk sets, action type, order and action options. CheckRule walks the
 * rule's criteria and looks up each field in the object's metadata by the field's GUID. It passes
 * the value to a comparer chosen by field type (string, number, date, time or boolean), then
 * combines the results by the search's AND or other logic, returning early where it can. An
 * instance also serves as an IComparer that orders rules by Order, which is how the rule list
 * sorts them.
 */
using System;
using Elnenor.Utility;
using System.Collections;
using System.Collections.Generic;
using Elnenor.Library;
using Elnenor.Library.Enums;
using System.Xml.Serialization;

namespace Elnenor.StorageManagement
{
    /// <summary>
    /// Information about lifecycle management
    /// </summary>
    [Serializable()]
    public class MtsILMRule : IComparer<MtsILMRule>
    {
        string m_GUID;                      // The application uses this GUID to put the condition into the database. 
        string m_ConditionString;           // One condition string which can be translate to one condition
        /// <summary>
        /// New rules start with DiscSet as their parameter type unless it is set.
        /// </summary>
        MtsILMParamType m_ParamType = MtsILMParamType.DiscSet;
        MtsILMActionType m_ActionType;      // The action to apply when the rule matches

        MtsDiskList m_DiscList;             // disks you want to move it to
        MtsDiskSetList m_DiscSetList;       // disk set You want to move the object to. One disk set include number of disks.
        MtsArchiverServerInfoList m_ServerList;  // reserved
        CasSearch m_Search;                 // the search criteria the object should match 
        string m_Name;                      // The rule's name
        int m_Order;                        // The execution sequence
        bool m_Disable;                     // Enable or disable the action
        bool m_UpdateOtherObjectsOnMove = true; // reserved
        bool m_AutoDoubleCopy;
        bool m_ApplyMultipleTimes;
        MtsDeleteActionOptions m_DeleteOptions; // reserved
        MtsDoubleCopyOfflineState m_doublecopyOfflineState;// reseved
        MtsSharedArhiving m_proxyOffline;// reserved
        /// <summary>
        /// Excluded from binary serialization, and the ActionSettings property is XmlIgnore, so
        /// this object is written by neither serializer; only SerializedActionSettings carries it.
        /// </summary>
        [NonSerialized]
        object m_ActionSettings;            // In the application, it's store the additional settings for different action, such as Duplicate, Offline etc. 
        string m_SerializedActionSettings;   // The serialized settings used to store in the database. 
        MtsILMExportParams m_ILMExportParams;// Export setting for offline action. 

        /// <summary>
        /// Default Constructor
        /// </summary>
        public MtsILMRule()
        {
            // Each new rule gets a fresh GUID, which MtsILMRuleList's string indexer matches on.
            GUID = Guid.NewGuid().ToString();

            // The three lists start empty rather than null, so callers can add to them at once.
            m_DiscList = new MtsDiskList();
            m_DiscSetList = new MtsDiskSetList();
            m_ServerList = new MtsArchiverServerInfoList();
        }

        /// <summary>
        /// Tests every criterion of rule against obj's metadata. Under AND the first failing
        /// criterion returns false; under any other logic the first passing one returns true. If
        /// the loop finishes, the last result is returned: true when all AND criteria passed, false
        /// when no criterion matched otherwise. Example: AND with Number Greater 10 then String
        /// Contains "x", value 5 fails the first and returns false without checking the second.
        /// </summary>
        public static bool CheckRule(CasObject obj, MtsILMRule rule)
        {
            // A rule with a null or empty criteria list matches every object.
            if (rule.SearchParam.CriteriaList == null || rule.SearchParam.CriteriaList.Count == 0)
            {
                return true;
            }

            CasMetadataItem metadataItem = null;
            // LoadMetadata is called when Metadata is null or holds fewer than five items;
            // otherwise the loaded items are used as they are.
            if (obj.Metadata == null || obj.Metadata.Items.Count < 5)
            {
                obj.LoadMetadata();
            }

            bool check = false;
            foreach (CasCriteria criter in rule.SearchParam.CriteriaList)
            {
                // Items are found by the criterion field's GUID; a missing item or a null or
                // DBNull value makes this criterion fail in the else branch.
                metadataItem = obj.Metadata.Items[criter.Field.GUID];
                if (metadataItem != null && !metadataItem.IsMetadataValueNullOrDbNull())
                {
                    // Each field type goes to its own comparer; Boolean converts the value and
                    // compares it with the criterion's first value, and is skipped when that value
                    // is null or DBNull.
                    switch (criter.Field.Type)
                    {
                        case CasFieldType.Boolean:
                            if (criter.IsFirstValueNullOrDbNull())
                            {
                                break;
                            }

                            check = (Convert.ToBoolean(metadataItem.Value) == (bool)criter.FirstValue);
                            break;
                        case CasFieldType.Date:
                            check = compareDate(metadataItem, criter);
                            break;
                        case CasFieldType.Number:
                            check = compareInt(metadataItem, criter);
                            break;
                        case CasFieldType.String:
                        case CasFieldType.Text:
                            check = compareString(metadataItem, criter);
                            break;
                        case CasFieldType.Time:
                            check = compareTime(metadataItem, criter);
                            break;
                    }
                }
                else
                {
                    check = false;
                }
                if (rule.SearchParam.SearchLogic == CasSearchLogic.AND)
                {
                    if (!check)
                    {
                        return false;
                    }
                }
                else
                {
                    if (check)
                    {
                        return check;
                    }
                }
            }

            return check;
        }

        /// <summary>
        /// Without wordBase the criterion is split on spaces and matches when any single keyword
        /// matches under type. Example: criter "red blue", Contains, val "Dark Blue": "red" fails,
        /// "blue" matches after lowering, so true. With wordBase the whole criterion is matched as
        /// one phrase. An empty or all-space criterion yields no keywords and returns false.
        /// </summary>
        public static bool CompareString(string val, string criter, CasCriteriaType type, bool wordBase)
        {
            if (!wordBase)
            {
                string[] keywords = criter.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string keyword in keywords)
                {
                    if (compareString(val, keyword, type, wordBase))
                    {
                        return true;
                    }
                }
            }
            else
            {
                return compareString(val, criter, type, wordBase);
            }

            return false;
        }

        /// <summary>
        /// Compares one value with one criterion. With wordBase the type is ignored and the
        /// criterion must appear as a whole word: only the first occurrence is checked, and the
        /// characters just before and after it must be non-alphanumeric or a string edge. Example:
        /// "big cat" vs "cat" has index 4, a space before and the end after, so true; "concat" vs
        /// "cat" has 'n' before, so false.
        /// </summary>
        static bool compareString(string val, string criter, CasCriteriaType type, bool wordBase)
        {
            string thevalue = val;
            string thecriteria = criter;
            // An equal value matches at once, except for the negated types, which the checks below
            // decide.
            if (type != CasCriteriaType.Not && type != CasCriteriaType.NotContain && string.Compare(thevalue, thecriteria, true) == 0)
            {
                return true;
            }
            // Both sides are lowered here, so the Contains, StartsWith and EndsWith checks below
            // ignore case.
            thevalue = ObmenoStringModifier.ToLower(thevalue);
            thecriteria = ObmenoStringModifier.ToLower(thecriteria);
            if (wordBase)
            {
                int index = thevalue.IndexOf(thecriteria, StringComparison.CurrentCultureIgnoreCase);
                if (index >= 0)
                {
                    string charB = "X";
                    string charE = "Y";
                    // The start or end of the string counts as a space, so a word at either edge
                    // still qualifies.
                    if (index - 1 >= 0)
                    {
                        charB = thevalue[index -1].ToString();
                    }
                    else
                    {
                        charB = " ";
                    }
                    if (index + thecriteria.Length < thevalue.Length )
                    {
                        charE = thevalue[index + thecriteria.Length].ToString();
                    }
                    else
                    {
                        charE = " ";
                    }

                    bool b = false;
                    if (!CasRegEx.IsAlphaNumeric(charB))
                    {
                        b = true;
                    }
                    if (b && !CasRegEx.IsAlphaNumeric(charE))
                    {
                        return true;
                    }
                }
            }
            else
            {
                // Not and NotContain reach this switch even for equal strings, where Not then
                // returns false.
                switch (type)
                {
                    case CasCriteriaType.Exact:
                        return string.Compare(thevalue, thecriteria, true) == 0;

                    case CasCriteriaType.Contains:
                        return thevalue.Contains(thecriteria);

                    case CasCriteriaType.NotContain:
                        return !thevalue.Contains(thecriteria);

                    case CasCriteriaType.ContainsAll:
                        return thevalue.Contains(thecriteria);

                    case CasCriteriaType.StartWith:
                        return thevalue.StartsWith(thecriteria);

                    case CasCriteriaType.EndWith:
                        return thevalue.EndsWith(thecriteria);

                    case CasCriteriaType.Not:
                        return string.Compare(thevalue, thecriteria, true) != 0;
                }
            }
            // Reached when the word test fails or the type has no string meaning, such as Less or
            // Between.
            return false;
        }
        #region compare methods

        /// <summary>
        /// Matches a metadata item against a string criterion: both values become lower-case
        /// strings, and one double quote is stripped from each end of the key. Example: key
        /// "Report" in quotes becomes report, so Exact matches a value of REPORT. A null or DBNull
        /// value on either side, or an unhandled criteria type, gives false.
        /// </summary>
        public static bool compareString(CasMetadataItem metadataItem, CasCriteria criter)
        {
            if (metadataItem.IsMetadataValueNullOrDbNull())
            {
                return false;
            }
            if (criter.IsFirstValueNullOrDbNull())
            {
                return false;
            }
            string val = Convert.ToString(metadataItem.Value);
            string key = Convert.ToString(criter.FirstValue);

            val = ObmenoStringModifier.ToLower(val);
            key = ObmenoStringModifier.ToLower(key);

            // Each end is stripped on its own, so a lone leading or trailing quote is removed too.
            if (key.StartsWith("\""))
            {
                key = key.Remove(0, 1);
            }
            if (key.EndsWith("\""))
            {
                key = key.Remove(key.Length - 1, 1);
            }

            switch (criter.CriteriaType)
            {
                case CasCriteriaType.Exact:
                    return val == key;

                case CasCriteriaType.Contains:
                    return val.Contains(key);

                case CasCriteriaType.NotContain:
                    return !val.Contains(key);

                case CasCriteriaType.ContainsAll:
                    return val.Contains(key);

                case CasCriteriaType.StartWith:
                    return val.StartsWith(key);

                case CasCriteriaType.EndWith:
                    return val.EndsWith(key);

                case CasCriteriaType.Not:
                    return val != key;
            }
            return false;
        }

        /// <summary>
        /// Numeric comparison after converting both values with Convert.ToInt64, which throws on
        /// text that is not an integer. Less, Greater, Exact and Not use the first value only. A
        /// null or DBNull value on either side, or an unhandled type, gives false.
        /// </summary>
        public static bool compareInt(CasMetadataItem metadataItem, CasCriteria criter)
        {
            if (metadataItem.IsMetadataValueNullOrDbNull())
            {
                return false;
            }
            if (criter.IsFirstValueNullOrDbNull())
            {
                return false;
            }
            long val = Convert.ToInt64(metadataItem.Value);
            long key = Convert.ToInt64(criter.FirstValue);
            switch (criter.CriteriaType)
            {
                case CasCriteriaType.Less:
                    {
                        return val.CompareTo(key) < 0;
                    }
                case CasCriteriaType.Greater:
                    {
                        return val.CompareTo(key) > 0;
                    }
                case CasCriteriaType.Between:
                    {
                        if (criter.IsSecondValueNullOrDbNull())
                        {
                            return false;
                        }
                        long key2 = Convert.ToInt64(criter.SecondValue);
                        // Between is inclusive and accepts the bounds in either order: with key
                        // 10, key2 5 and val 7 the first clause fails (7 < 10), but the second
                        // holds (7 >= 5 and 7 is not above 10), so it matches. A missing second
                        // value gives false.
                        return val.CompareTo(key) >= 0 && val.CompareTo(key2) <= 0 || val.CompareTo(key2) >= 0 && !(val.CompareTo(key) > 0);
                    }
                case CasCriteriaType.Exact:
                    return 0 == val.CompareTo(key);
                case CasCriteriaType.Not:
                    return val.CompareTo(key) != 0;
            }
            return false;
        }

        /// <summary>
        /// Date comparison in which only the metadata value is cut to midnight; a fixed criterion
        /// value is compared as given, so Exact matches only when that value is itself at midnight.
        /// The Today type instead reads FirstValue as a string of day offsets from today's local
        /// date.
        /// </summary>
        public static bool compareDate(CasMetadataItem metadataItem, CasCriteria criter)
        {
            if (metadataItem.IsMetadataValueNullOrDbNull())
            {
                return false;
            }
            if (criter.IsFirstValueNullOrDbNull())
            {
                return false;
            }
            DateTime val = Convert.ToDateTime(metadataItem.Value);
            val = val.Date;
            if (criter.CriteriaType != CasCriteriaType.Today)
            {
                DateTime key = Convert.ToDateTime(criter.FirstValue);
                switch (criter.CriteriaType)
                {
                    case CasCriteriaType.Less:
                        {
                            return val.CompareTo(key) < 0;
                        }
                    case CasCriteriaType.Greater:
                        {
                            return val.CompareTo(key) > 0;
                        }
                    case CasCriteriaType.Between:
                        {
                            if (criter.IsSecondValueNullOrDbNull())
                            {
                                return false;
                            }
                            DateTime key2 = Convert.ToDateTime(criter.SecondValue);
                            // Inclusive and order-independent, as in compareInt.
                            return val.CompareTo(key) >= 0 && val.CompareTo(key2) <= 0 || val.CompareTo(key2) >= 0 && !(val.CompareTo(key) > 0);
                        }
                    case CasCriteriaType.Exact:
                        return 0 == val.CompareTo(key);
                    case CasCriteriaType.Not:
                        return val.CompareTo(key) != 0;
                }
            }
            else
            {
                // Under Today, a FirstValue that is not a string falls through to false.
                if (criter.FirstValue is string)
                {
                    string keyString = (string)criter.FirstValue;



                    // Both ">N" and ">=N" require a date strictly after today plus N days.
                    // Example: today D and key ">=3" give days 3, so only dates after D+3 match. A
                    // non-numeric offset makes Convert.ToInt32 throw.
                    if (keyString.StartsWith(">"))
                    {
                        int days = 0;
                        if (keyString.StartsWith(">="))
                        {
                            days = Convert.ToInt32(keyString.Remove(0, 2));
                        }
                        else
                        {
                            days = Convert.ToInt32(keyString.Remove(0, 1));
                        }
                        DateTime today = DateTime.Now.Date;
                        DateTime tempDate = today.AddDays(days);
                        DateTime tempDate2 = tempDate.Date;
                        return val.CompareTo(tempDate2) > 0;
                    }
                    else if (keyString.StartsWith("<"))
                    {
                        int days = 0;
                        if (keyString.StartsWith("<="))
                        {
                            days = Convert.ToInt32(keyString.Remove(0, 2));
                        }
                        else
                        {
                            days = Convert.ToInt32(keyString.Remove(0, 1));
                        }
                        DateTime today = DateTime.Now.Date;
                        DateTime tempDate = today.AddDays(days);
                        DateTime tempDate2 = tempDate.Date;
                        return val.CompareTo(tempDate2) < 0;
                    }
                    else if (keyString.Contains("|"))
                    {
                        // "a|b" is an inclusive range from today+a to today+b in either order.
                        // Example: "-7|0" matches dates from seven days ago through today.
                        string[] dayStrings = keyString.Split("|".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        int days1 = Convert.ToInt32(dayStrings[0]);
                        int days2 = Convert.ToInt32(dayStrings[1]);
                        DateTime today = DateTime.Now.Date;
                        DateTime tempDate1 = today.AddDays(days1);
                        DateTime tempDate2 = today.AddDays(days2);

                        DateTime tempDate1_ = tempDate1.Date;
                        DateTime tempDate2_ = tempDate2.Date;

                        return val.CompareTo(tempDate1_) >= 0 && val.CompareTo(tempDate2_) <= 0 || val.CompareTo(tempDate2_) >= 0 && !(val.CompareTo(tempDate1_) > 0);
                    }
                    else
                    {
                        // Any other text is an exact day offset, with or without a leading "=":
                        // "0" matches today and "-1" yesterday.
                        int days = 0;
                        if (keyString.StartsWith("="))
                        {
                            days = Convert.ToInt32(keyString.Remove(0, 1));
                        }
                        else
                        {
                            days = Convert.ToInt32(keyString);
                        }
                        DateTime today = DateTime.Now.Date;
                        DateTime tempDate = DateTime.Now;
                        tempDate = today.AddDays(days);
                        return val.CompareTo(tempDate) == 0;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Time comparison on total seconds. The metadata value and the first criterion value must
        /// both be CasTimeCode, or the result is false. Between also needs a CasTimeCode second
        /// value and, like the other comparers, is inclusive in either bound order.
        /// </summary>
        public static bool compareTime(CasMetadataItem metadataItem, CasCriteria criter)
        {
            if (metadataItem.IsMetadataValueNullOrDbNull())
            {
                return false;
            }
            if (criter.IsFirstValueNullOrDbNull())
            {
                return false;
            }
            if(!(metadataItem.Value is CasTimeCode))
            {
                return false;
            }
            if (!(criter.FirstValue is CasTimeCode))
            {
                return false;
            }
            double val = (metadataItem.Value as CasTimeCode).TotalSeconds;
            double key = (criter.FirstValue as CasTimeCode).TotalSeconds;
            switch (criter.CriteriaType)
            {
                case CasCriteriaType.Less:
                    {
                        return val.CompareTo(key) < 0;
                    }
                case CasCriteriaType.Greater:
                    {
                        return val.CompareTo(key) > 0;
                    }
                case CasCriteriaType.Between:
                    {
                        if (criter.IsSecondValueNullOrDbNull())
                        {
                            return false;
                        }
                        if (!(criter.SecondValue is CasTimeCode))
                        {
                            return false;
                        }
                        double key2 = (criter.SecondValue as CasTimeCode).TotalSeconds;
                        return val.CompareTo(key) >= 0 && val.CompareTo(key2) <= 0 || val.CompareTo(key2) >= 0 && !(val.CompareTo(key) > 0);
                    }
                case CasCriteriaType.Exact:
                    return 0 == val.CompareTo(key);
                case CasCriteriaType.Not:
                    return val.CompareTo(key) != 0;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Instance form of the static check, testing obj against this rule.
        /// </summary>
        public bool CheckRule(CasObject obj)
        {
            return CheckRule(obj, this);
        }

        #region properties


        /// <summary>
        /// String form of the action settings, kept by serialization. Nothing in this class
        /// converts it to or from ActionSettings, so the two stay in step only if whoever sets one
        /// also sets the other.
        /// </summary>
        public string SerializedActionSettings
        {
            get { return m_SerializedActionSettings; }
            set { m_SerializedActionSettings = value; }
        }

        [XmlIgnore()]
        public object ActionSettings
        {
            get
            {
                return m_ActionSettings;
            }
            set
            {
                m_ActionSettings = value;
            }
        }
        public MtsILMExportParams ExportParams
        {
            get
            {
                return m_ILMExportParams;
            }
            set
            {
                m_ILMExportParams = value;
            }
        }
        public MtsSharedArhiving ProxyOffline
        {
            get
            {
                return m_proxyOffline;
            }
            set
            {
                m_proxyOffline = value;
            }
        }
        public MtsDoubleCopyOfflineState DoubleOfflineState
        {
            get
            {
                return m_doublecopyOfflineState;
            }
            set
            {
                m_doublecopyOfflineState = value;
            }
        }
        public MtsDeleteActionOptions DeleteOptions
        {
            get
            {
                return m_DeleteOptions;
            }
            set
            {
                m_DeleteOptions = value;
            }
        }
        /// <summary>
        /// Defaults to true through the field initialiser.
        /// </summary>
        public bool UpdateOtherObjectOnMove
        {
            get
            {
                return m_UpdateOtherObjectsOnMove;
            }
            set
            {
                m_UpdateOtherObjectsOnMove = value;
            }
        }
        public bool AutoDoubleCopy
        {
            get
            {
                return m_AutoDoubleCopy;
            }
            set
            {
                m_AutoDoubleCopy = value;
            }
        }
        public bool Disable
        {
            get
            {
                return m_Disable;
            }
            set
            {
                m_Disable = value;
            }
        }

        /// <summary>
        /// Sort key for rules: Compare orders rules ascending by this value.
        /// </summary>
        public int Order
        {
            get
            {
                return m_Order;
            }
            set
            {
                m_Order = value;
            }
        }

        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }

        /// <summary>
        /// CheckRule reads CriteriaList from this value without a null check, so a search must be
        /// set before a rule is checked.
        /// </summary>
        public CasSearch SearchParam
        {
            get
            {
                return m_Search;
            }
            set
            {
                m_Search = value;
            }
        }

        public MtsDiskSetList DiskSetList
        {
            get
            {
                return m_DiscSetList;
            }
            set
            {
                m_DiscSetList = value;
            }
        }

        public MtsArchiverServerInfoList ServerList
        {
            get
            {
                return m_ServerList;
            }
            set
            {
                m_ServerList = value;
            }
        }

        public MtsDiskList DiskList
        {
            get
            {
                return m_DiscList;
            }
            set
            {
                m_DiscList = value;
            }
        }

        public MtsILMParamType ParamType
        {
            get
            {
                return m_ParamType;
            }
            set
            {
                m_ParamType = value;
            }
        }

        public MtsILMActionType ActionType
        {
            get
            {
                return m_ActionType;
            }
            set
            {
                m_ActionType = value;
            }
        }

        public string ConditionString
        {
            get
            {
                return m_ConditionString;
            }
            set
            {
                m_ConditionString = value;
            }
        }

        /// <summary>
        /// Set to a new GUID by the constructor; MtsILMRuleList's indexer compares it with ordinal
        /// string equality.
        /// </summary>
        public string GUID
        {
            get
            {
                return m_GUID;
            }
            set
            {
                m_GUID = value;
            }
        }
        public bool ApplyMultipleTimes
        {
            get
            {
                return m_ApplyMultipleTimes;
            }
            set
            {
                m_ApplyMultipleTimes = value;
            }
        }

        #endregion

        #region IComparer<MtsILMRule> Members

        /// <summary>
        /// Ascending by Order using only x and y, so any instance works as the comparer; equal
        /// orders compare as 0.
        /// </summary>
        public int Compare(MtsILMRule x, MtsILMRule y)
        {
            return x.Order.CompareTo(y.Order);
        }

        #endregion

        /// <summary>
        /// Falls back to the type name when no name is set; an empty name is returned as is.
        /// </summary>
        public override string ToString()
        {
            if (m_Name != null)
            {
                return m_Name;
            }
            return base.ToString();
        }

    }
}
