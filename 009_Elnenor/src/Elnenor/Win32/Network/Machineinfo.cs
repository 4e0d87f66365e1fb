/*
 * Holds two settings objects: connection details for a directory domain, and a mapped network
 * drive with its credentials. DomainInfo starts with port 389 (the standard LDAP port), a page
 * size of 500 and group-member lookup through the group's domain. From its DomainName it derives a
 * short name, a two-part full name and an LDAP distinguished name. MappedDriveInfo can be written
 * to one separator-joined line with the password encrypted, and DeserializeFromString reads such a
 * line back in the same field order.
 */
using System;

namespace Elnenor.Win32.Network
{
    public class DomainInfo
    {
        public string DomainName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool UseSSL { get; set; }
        public string Server { get; set; }
        public int PortNo { get; set; }
        public string ServerCertificateName { get; set; }
        public string ServerCertificateData { get; set; }
        public bool UsePagedSearch { get; set; }
        public int PageSize { get; set; }
        public DomainGetGroupMembersMethod GetGroupMembersMethod { get; set; }

        public DomainInfo()
        {
            PortNo = 389;
            PageSize = 500;
            GetGroupMembersMethod = DomainGetGroupMembersMethod.SearchGroupDomain;
        }

        public override string ToString()
        {
            return DomainName;
        }

        /// <summary>
        /// Drops only the last dot-separated label, so "a.b.c" gives "a.b", and a name with no dot
        /// comes back unchanged; DomainName must not be null.
        /// </summary>
        public string GetDomainNameWithoutExtension()
        {
            if (DomainName.IndexOf('.') > -1)
            {
                return DomainName.Substring(0, DomainName.LastIndexOf('.'));
            }
            else
            {
                return DomainName;
            }
        }

        /// <summary>
        /// Splitting at the last dot and rejoining returns a dotted name unchanged ("a.b" stays
        /// "a.b"); only a name without a dot changes, for example "corp" becomes "corp.local".
        /// </summary>
        public string GetFullDomainName()
        {
            string domain;
            string ext;
            if (DomainName.IndexOf('.') > -1)
            {
                domain = DomainName.Substring(0, DomainName.LastIndexOf('.'));
                ext = DomainName.Substring(DomainName.LastIndexOf('.') + 1);
            }
            else
            {
                domain = DomainName;
                ext = "local";
            }
            return domain + "." + ext;
        }

        private static char[] NameSeparatorChar = { '.' };
        /// <summary>
        /// Each non-empty label of the full name becomes one DC component, joined by commas:
        /// "a.b.c" gives "DC=a,DC=b,DC=c", and "corp" gives "DC=corp,DC=local".
        /// </summary>
        public string GetDistinguishedName()
        {
            string fullDomain = GetFullDomainName();
            string[] strList = fullDomain.Split(NameSeparatorChar, StringSplitOptions.RemoveEmptyEntries);
            string s = "";
            for (int i=0;i<strList.Length;i++)
            {
                s += i > 0 ? ",DC=" + strList[i] : "DC=" + strList[i];
            }
            return s;
        }

        /// <summary>
        /// Shallow copy: every property value is copied as is, references included.
        /// </summary>
        internal DomainInfo Clone()
        {
            return (DomainInfo)MemberwiseClone();
        }
    }

    public class MappedDriveInfo
    {
        public string Drive { get; set; }
        public string MapPath { get; set; }
        public string UserName { get; set; }
        public string Pass { get; set; }

        public override string ToString()
        {
            // MapPath is added in parentheses only when it has visible characters, for example
            // "Z:, user1, (\\srv\share)".
            return Drive + ", " + UserName + (String.IsNullOrWhiteSpace(MapPath) ? "" :  (String.Format(", ({0})", MapPath)));
        }

        /// <summary>
        /// The field order is user name, encrypted password, drive, map path. DeserializeFromString
        /// reads the items by these positions, so both methods must change together. A null MapPath
        /// is written as an empty trailing field.
        /// </summary>
        public string SerializeToString()
        {
            return UserName + Elnenor.Library.CasStatics.TAB_STRING_SEPERATOR_CHAR +
                Elnenor.Library.CasEncryption.EncryptString(Pass) + Elnenor.Library.CasStatics.TAB_STRING_SEPERATOR_CHAR +
                Drive + Elnenor.Library.CasStatics.TAB_STRING_SEPERATOR_CHAR +
                MapPath;
        }

        public static MappedDriveInfo DeserializeFromString(string serializedValue)
        {
            if (string.IsNullOrWhiteSpace(serializedValue))
                return null;
            // Empty fields are kept by the split, so an empty user name or password keeps its
            // position. Fewer than three items throws IndexOutOfRangeException.
            string[] items = serializedValue.Split(new char[] { Library.CasStatics.TAB_STRING_SEPERATOR_CHAR }, 
                StringSplitOptions.None);
            MappedDriveInfo newDrive = new MappedDriveInfo();
            newDrive.UserName = items[0];
            newDrive.Pass = Library.CasEncryption.DecryptString(items[1]);
            newDrive.Drive =  items[2];
            // An empty MapPath serializes as an empty trailing field, which the split keeps, so
            // MapPath is read back as an empty string.
            if (items.Length > 3)
                newDrive.MapPath = items[3]; 
            return newDrive;
        }
    }
}
