using System;
using System.Collections.Generic;

namespace Elnenor.Library
{
    [Serializable]
    public class CasUserCollection : List<CasUser>
    {
        /// <summary>
        /// True when a user with this ID is in the collection.
        /// </summary>
        public bool IsIDExists(string userID)
        {
            return Exists(u => u.UserID == userID);
        }

        /// <summary>The user with this ID, or null.</summary>
        public CasUser this[string userID]
        {
            get { return Find(u => u.UserID == userID); }
        }

        /// <summary>True when a user has this name (letter case ignored).</summary>
        public bool IsUsernameExists(string username)
        {
            return Exists(u => string.Equals(u.Username, username, StringComparison.OrdinalIgnoreCase));
        }
    }
}
