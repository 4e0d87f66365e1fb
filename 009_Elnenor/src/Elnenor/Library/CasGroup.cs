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

        public override string ToString()
        {
            return GroupName;
        }
    }
}
