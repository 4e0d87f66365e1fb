using System;
using System.Collections.Generic;

namespace Elnenor.Library
{
    [Serializable]
    public class CasGroupCollection : List<CasGroup>
    {
        /// <summary>The group with this ID, or null.</summary>
        public CasGroup this[string groupID]
        {
            get { return Find(g => g.GroupID == groupID); }
        }

        /// <summary>The groups the user is a member of.</summary>
        public CasGroupCollection GroupsOf(string userID)
        {
            CasGroupCollection result = new CasGroupCollection();
            result.AddRange(FindAll(g => g.HasUser(userID)));
            return result;
        }
    }
}
