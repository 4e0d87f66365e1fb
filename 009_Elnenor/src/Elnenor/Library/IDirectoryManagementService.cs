/*
 * Plain data holders for directory-service records: a user with its user name, description, full
 * name, email and folder, and a group with its name and distinguished name.
 */
using Elnenor.Library.Enums;

namespace Elnenor.Library
{
    #region AD related objects
    /// <summary>
    /// Domain User Object
    /// </summary>
    public class DomainUserInfo
    {
        public string UserName { get; set; }
        public string Description { get; set; }
        public string FullName { get; set; }
        public string Email { get; set; }
        public string Folder { get; set; }
    }
    /// <summary>
    /// Domain Group Object
    /// </summary>
    public class DomainGroupInfo
    {
        public string Name { get; set; }
        public string DistinguishedName { get; set; }
    }
    #endregion
}
