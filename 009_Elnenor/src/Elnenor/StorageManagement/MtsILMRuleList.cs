/*
 * Holds lifecycle rules as a list and adds lookup by GUID, a case-insensitive name check, and
 * sorting by each rule's Order.
 */
using System;
using System.Collections.Generic;

namespace Elnenor.StorageManagement
{
    [Serializable()]
    public class MtsILMRuleList : List<MtsILMRule>
    {
        #region properties

        /// <summary>
        /// Linear scan that returns the first rule whose GUID is ordinally equal, or null when none
        /// matches.
        /// </summary>
        public MtsILMRule this[string GUID]
        {
            get
            {
                MtsILMRule rule = null;
                for (int i = 0; i < this.Count; i++)
                {
                    rule = this[i];
                    if (rule.GUID == GUID)
                    {
                        return rule;
                    }
                }
                return null;
            }
        }
        #endregion

        public bool ContainsName(string Name)
        {
            MtsILMRule rule = null;
            for (int i = 0; i < this.Count; i++)
            {
                rule = this[i];
                if (rule.Name.ToLower() == Name.ToLower())
                {
                    return true;
                }
            }
            return false;
        }

        public void Reorder()
        {
            // A new rule serves only as the comparer, so the list sorts ascending by Order;
            // List.Sort is unstable, so rules with equal Order keep no fixed relative order.
            MtsILMRule comparer = new MtsILMRule();
            Sort(comparer);
        }

    }
}
