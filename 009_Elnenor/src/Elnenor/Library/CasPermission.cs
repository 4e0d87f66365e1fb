/*
 * Holds one user's or group's access rights on one object as seven boolean rights, each with an
 * expiry date and an enable flag, plus change-tracking state. The IsAdded, IsModified and
 * IsDeleted setters keep at most one of the three true, and CasPermissionCollection reads them to
 * find pending changes. Clone copies a permission, Combine merges rights from another, and
 * FromXElement builds one from an XML element's attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;

namespace Elnenor.Library
{
    [Serializable]
    public class CasPermission
    {
        public string UserID;
        /// <summary>
        /// Not read by FromXElement and not copied by Clone(CasPermission); only the constructor
        /// with arguments and Clone() set it.
        /// </summary>
        public int ObjectID;

        public bool Read;
        public bool Add;
        public bool Edit;
        public bool Delete;

        public bool Retrieve;
        public bool Request;
        public bool Admin;

        public bool IsGroup;
        /// <summary>
        /// Copied by both Clone methods but not set by either constructor or by FromXElement.
        /// </summary>
        public bool IsFromUp;

        /// <summary>
        /// Within this class, only FromXElement fills this field, and neither Clone method copies
        /// it.
        /// </summary>
        internal string UserName;

        bool m_blnIsAdded = false;
        bool m_blnIsModified = false;
        bool m_blnIsDeleted = false;

        /// <summary>
        /// Each ValidUntil date matches by name an EnableValidUntil flag of the same right. Both
        /// Clone methods copy them, but Combine and FromXElement leave them alone.
        /// </summary>
        public DateTime ValidUntilAdd;
        public DateTime ValidUntilEdit;
        public DateTime ValidUntilDelete;
        public DateTime ValidUntilRead;

        public DateTime ValidUntilRequest;
        public DateTime ValidUntilRetrieve;
        public DateTime ValidUntilAdmin;

        public bool EnableValidUntilAdd;
        public bool EnableValidUntilEdit;
        public bool EnableValidUntilDelete;
        public bool EnableValidUntilRead;

        public bool EnableValidUntilRequest;
        public bool EnableValidUntilRetrieve;
        public bool EnableValidUntilAdmin;

        /// <summary>
        /// Setting true clears the modified and deleted flags; setting false clears only this one.
        /// </summary>
        public bool IsAdded
        {
            get { return m_blnIsAdded; }
            set
            {
                m_blnIsAdded = value;
                if (value == true)
                {
                    m_blnIsModified = false;
                    m_blnIsDeleted = false;
                }
            }
        }

        /// <summary>
        /// Ignored entirely while the entry is marked added, so editing a new entry keeps it as
        /// added; otherwise, setting true clears the other two flags.
        /// </summary>
        public bool IsModified
        {
            get { return m_blnIsModified; }
            set
            {
                if (m_blnIsAdded == false)
                {
                    m_blnIsModified = value;
                    if (value == true)
                    {
                        m_blnIsAdded = false;
                        m_blnIsDeleted = false;
                    }
                }
            }
        }

        /// <summary>
        /// Setting true clears added and modified; setting false clears only this flag, leaving the
        /// entry with no pending state.
        /// </summary>
        public bool IsDeleted
        {
            get { return m_blnIsDeleted; }
            set
            {
                m_blnIsDeleted = value;
                if (value == true)
                {
                    m_blnIsAdded = false;
                    m_blnIsModified = false;
                }
            }
        }

        /// <summary>
        /// Sets all seven expiry dates to DateTime.MinValue. The other constructor leaves them at
        /// default(DateTime), which is the same value, and all EnableValidUntil flags start false
        /// in both.
        /// </summary>
        public CasPermission()
        {
            ValidUntilAdd = DateTime.MinValue;
            ValidUntilEdit = DateTime.MinValue;
            ValidUntilDelete = DateTime.MinValue;
            ValidUntilRead = DateTime.MinValue;
            ValidUntilRequest = DateTime.MinValue;
            ValidUntilRetrieve = DateTime.MinValue;
            ValidUntilAdmin = DateTime.MinValue;
        }

        /// <summary>
        /// Parameters named like the right fields are assigned through this. to tell them apart
        /// from the fields.
        /// </summary>
        public CasPermission(int objID, string userID, bool isGroup, bool Read, bool Add, bool Edit, bool Delete, bool Retrieve, bool Request, bool Admin)
        {
            this.ObjectID = objID;
            this.UserID = userID;
            this.IsGroup = isGroup;
            this.Read = Read;
            this.Add = Add;
            this.Edit = Edit;
            this.Delete = Delete;
            this.Retrieve = Retrieve;
            this.Request = Request;
            this.Admin = Admin;
        }

        /// <summary>
        /// Copies identity, rights, dates and enable flags into an existing instance; the target's
        /// ObjectID, UserName and change-tracking flags are left as they were.
        /// </summary>
        public void Clone(CasPermission targetPermission)
        {
            if (targetPermission == null) 
            {
                targetPermission = new CasPermission();
            }

            targetPermission.UserID = this.UserID;
            targetPermission.IsFromUp = this.IsFromUp;
            targetPermission.IsGroup = this.IsGroup;
            targetPermission.Add = this.Add;
            targetPermission.Admin = this.Admin;
            targetPermission.Delete = this.Delete;
            targetPermission.Edit = this.Edit;
            targetPermission.Read = this.Read;
            targetPermission.Request = this.Request;
            targetPermission.Retrieve = this.Retrieve;

            targetPermission.ValidUntilAdd = this.ValidUntilAdd;
            targetPermission.ValidUntilEdit = this.ValidUntilEdit;
            targetPermission.ValidUntilDelete = this.ValidUntilDelete;
            targetPermission.ValidUntilRead = this.ValidUntilRead;
            targetPermission.ValidUntilRequest = this.ValidUntilRequest;
            targetPermission.ValidUntilRetrieve = this.ValidUntilRetrieve;
            targetPermission.ValidUntilAdmin = this.ValidUntilAdmin;

            targetPermission.EnableValidUntilAdd = this.EnableValidUntilAdd;
            targetPermission.EnableValidUntilEdit = this.EnableValidUntilEdit;
            targetPermission.EnableValidUntilDelete = this.EnableValidUntilDelete;
            targetPermission.EnableValidUntilRead = this.EnableValidUntilRead;
            targetPermission.EnableValidUntilRequest = this.EnableValidUntilRequest;
            targetPermission.EnableValidUntilRetrieve = this.EnableValidUntilRetrieve;
            targetPermission.EnableValidUntilAdmin = this.EnableValidUntilAdmin;
        }


        /// <summary>
        /// Combines this permission with another. Keeps in this instance all permissions set to true and discards the rest
        /// </summary>
        /// <param name="otherPermission"></param>
        public void Combine(CasPermission otherPermission)
        {
            // A null argument leaves this instance unchanged.
            if (otherPermission == null)
            {
                return;
            }
            // Each right becomes the OR of both. For example, Read true here and Edit true in the
            // other gives both true, and a right true here stays true even if false there. Dates,
            // enable flags and identity are not merged.
            Add |= otherPermission.Add;
            Admin |= otherPermission.Admin;
            Delete |= otherPermission.Delete;
            Edit |= otherPermission.Edit;
            Read |= otherPermission.Read;
            Request |= otherPermission.Request;
            Retrieve |= otherPermission.Retrieve;
        }

        /// <summary>
        /// Unlike Clone(CasPermission), this copies ObjectID and the change-tracking state, but it
        /// still does not copy UserName.
        /// </summary>
        public CasPermission Clone()
        {
            CasPermission NewCasPermission = new CasPermission();

            NewCasPermission.UserID = this.UserID;
            NewCasPermission.IsFromUp = this.IsFromUp;
            NewCasPermission.IsGroup = this.IsGroup;

            NewCasPermission.ObjectID = this.ObjectID;

            NewCasPermission.Add = this.Add;
            NewCasPermission.Admin = this.Admin;
            NewCasPermission.Delete = this.Delete;
            NewCasPermission.Edit = this.Edit;
            NewCasPermission.Read = this.Read;
            NewCasPermission.Request = this.Request;
            NewCasPermission.Retrieve = this.Retrieve;

            // The order works with the setters: for an added source, IsAdded true is set first, so
            // the IsModified copy that follows is ignored and IsDeleted false changes nothing. The
            // copy ends in the same state as the source.
            NewCasPermission.IsAdded = this.IsAdded;
            NewCasPermission.IsModified = this.IsModified;
            NewCasPermission.IsDeleted = this.IsDeleted;

            NewCasPermission.ValidUntilAdd = this.ValidUntilAdd;
            NewCasPermission.ValidUntilEdit = this.ValidUntilEdit;
            NewCasPermission.ValidUntilDelete = this.ValidUntilDelete;
            NewCasPermission.ValidUntilRead = this.ValidUntilRead;
            NewCasPermission.ValidUntilRequest = this.ValidUntilRequest;
            NewCasPermission.ValidUntilRetrieve = this.ValidUntilRetrieve;
            NewCasPermission.ValidUntilAdmin = this.ValidUntilAdmin;

            NewCasPermission.EnableValidUntilAdd = this.EnableValidUntilAdd;
            NewCasPermission.EnableValidUntilEdit = this.EnableValidUntilEdit;
            NewCasPermission.EnableValidUntilDelete = this.EnableValidUntilDelete;
            NewCasPermission.EnableValidUntilRead = this.EnableValidUntilRead;
            NewCasPermission.EnableValidUntilRequest = this.EnableValidUntilRequest;
            NewCasPermission.EnableValidUntilRetrieve = this.EnableValidUntilRetrieve;
            NewCasPermission.EnableValidUntilAdmin = this.EnableValidUntilAdmin;

            return NewCasPermission;
        }

        /// <summary>
        /// Sets only the dates; the EnableValidUntil flags keep their values.
        /// </summary>
        public void AddDates(DateTime dtAdd, DateTime dtEdit, DateTime dtDelete, DateTime dtRead, DateTime dtRequest, DateTime dtRetrieve, DateTime dtAdmin)
        {
            ValidUntilAdd = dtAdd;
            ValidUntilEdit = dtEdit;
            ValidUntilDelete = dtDelete;
            ValidUntilRead = dtRead;
            ValidUntilRequest = dtRequest;
            ValidUntilRetrieve = dtRetrieve;
            ValidUntilAdmin = dtAdmin;
        }


        /// <summary>
        /// Reads a permissin from its Xml representation
        /// </summary>
        /// <param name="permissionElement"></param>
        /// <example>  Tag ex.
        /// &lt;Permission 
        /// Add="false" 
        /// Admin="false" 
        /// Delete="false" 
        /// Edit="false" 
        /// IsGroup="false" 
        /// Read="true" 
        /// Request="false" 
        /// Retrieve="false" 
        /// UserId="MAM3Admin" 
        /// UserName="MAM3Admin"
        /// />
        /// </example>
        /// <returns></returns>
        public static CasPermission FromXElement(XElement permissionElement)
        {
            // An element without attributes yields a permission with null user fields and every
            // right false.
            var obj = new CasPermission();

            if (!permissionElement.HasAttributes)
            {
                return obj;
            }

            var attributes = permissionElement.Attributes();

            // Missing attributes give null strings here and false for the booleans below; ObjectID
            // and the expiry dates are never read from XML.
            obj.UserID = readAtrributeValue(attributes, "UserId");
            obj.UserName = readAtrributeValue(attributes, "UserName");

            obj.IsGroup = readBoolAtrributeValue(attributes, "IsGroup");
            obj.Admin = readBoolAtrributeValue(attributes, "Admin");
            obj.Add = readBoolAtrributeValue(attributes, "Add");
            obj.Edit = readBoolAtrributeValue(attributes, "Edit");
            obj.Delete = readBoolAtrributeValue(attributes, "Delete");
            obj.Read = readBoolAtrributeValue(attributes, "Read");
            obj.Request = readBoolAtrributeValue(attributes, "Request");
            obj.Retrieve = readBoolAtrributeValue(attributes, "Retrieve");
            return obj;
        }

        #region Helper methods

        private static string readAtrributeValue(IEnumerable<XAttribute> attributeList, string name)
        {
           // The string converts to an XName with no namespace, so only an unqualified attribute
           // with exactly this case-sensitive name matches, and the first match wins.
           var attribute = attributeList.FirstOrDefault(x => x.Name == name);
            if (attribute==null)
            {
                return null;
            }
            return attribute.Value;
        }

        private static bool readBoolAtrributeValue(IEnumerable<XAttribute> attributeList, string name)
        {
            var value = readAtrributeValue(attributeList, name);
            // Absent, empty or whitespace-only values count as false. Anything else goes to
            // bool.Parse, which accepts true or false in any letter case and throws
            // FormatException otherwise, so one bad attribute fails the whole FromXElement call.
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }
            return bool.Parse(value);
        }

        #endregion
    }
}
