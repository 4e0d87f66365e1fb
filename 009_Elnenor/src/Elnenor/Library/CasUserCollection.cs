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
    }
}
