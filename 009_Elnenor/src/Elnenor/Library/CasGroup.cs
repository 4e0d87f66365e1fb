using System;

namespace Elnenor.Library
{
    /// <summary>
    /// A user group of a project with its members.
    /// </summary>
    [Serializable]
    public class CasGroup
    {
        public CasGroup()
        {
            IsAdded = true;
            GroupUsers = new CasUserCollection();
        }

        public string GroupID { get; set; }

        public string GroupName { get; set; }

        public string Description { get; set; }

        public string DomainName { get; set; }

        public bool IsFromActiveDirectory { get; set; }

        public bool IsAdded { get; set; }

        public CasUserCollection GroupUsers { get; set; }

        /// <summary>True when the user is a member.</summary>
        public bool HasUser(string userID)
        {
            return GroupUsers != null && GroupUsers.IsIDExists(userID);
        }

        /// <summary>Adds a member once; false when the user already was one.</summary>
        public bool AddUser(CasUser user)
        {
            if (user == null || HasUser(user.UserID))
                return false;
            if (GroupUsers == null)
                GroupUsers = new CasUserCollection();
            GroupUsers.Add(user);
            return true;
        }

        /// <summary>Removes a member; false when the user was none.</summary>
        public bool RemoveUser(string userID)
        {
            return GroupUsers != null && GroupUsers.RemoveAll(u => u.UserID == userID) > 0;
        }

        public override string ToString()
        {
            return GroupName;
        }
    }
}
