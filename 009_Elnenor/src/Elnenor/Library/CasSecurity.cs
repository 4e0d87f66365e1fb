using System;
using System.Xml.Linq;
using Elnenor.Library.Enums;

namespace Elnenor.Library
{
    /// <summary>
    /// The permissions set on an object and the rules that decide what a user may do with it:
    /// an administrator may do everything; an object without permissions is open to everyone;
    /// otherwise a right is given by the user's own permission or by one of a group the user is
    /// a member of (Everyone included), as long as the right has not expired. The Admin right
    /// gives every right.
    /// </summary>
    [Serializable]
    public class CasSecurity
    {
        public CasSecurity(CasObject owner)
        {
            OwnerObject = owner;
            Permissions = new CasPermissionCollection(this);
        }

        [NonSerialized]
        private CasObject m_OwnerObject;

        public CasObject OwnerObject
        {
            get { return m_OwnerObject; }
            set { m_OwnerObject = value; }
        }

        public CasPermissionCollection Permissions { get; set; }

        public bool HasPermission(CasUser user, CasPermissionType type)
        {
            if (user == null)
                return false;
            if (user.SecurityLevel == CasSecurityLevel.Administrator)
                return true;
            if (Permissions == null || Permissions.Count == 0)
                return true;
            foreach (CasPermission permission in Permissions)
            {
                if (permission.IsDeleted || !appliesTo(permission, user))
                    continue;
                if (grants(permission, CasPermissionType.Admin) || grants(permission, type))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Adds the permissions of an exported object (Permission elements of a Security
        /// element); a permission for a user or group the object already has replaces its rights.
        /// </summary>
        public void ImportPermissionsFromXSecurity(XElement xSecurity)
        {
            foreach (XElement element in xSecurity.Elements("Permission"))
            {
                CasPermission imported = CasPermission.FromXElement(element);
                if (string.IsNullOrEmpty(imported.UserID))
                    continue;
                imported.ObjectID = OwnerObject == null ? 0 : OwnerObject.ObjectID;
                CasPermission existing = Permissions[imported.UserID];
                if (existing == null)
                {
                    Permissions.Add(imported);
                }
                else
                {
                    imported.Clone(existing);
                    existing.IsModified = true;
                }
            }
        }

        private bool appliesTo(CasPermission permission, CasUser user)
        {
            if (!permission.IsGroup)
                return permission.UserID == user.UserID;
            if (permission.UserID == CasStatics.Everyone.GroupID)
                return true;
            MLProject project = OwnerObject == null ? null : OwnerObject.OwnerProject;
            if (project == null)
                return false;
            CasGroup group = project.Groups == null ? null : project.Groups[permission.UserID];
            if (group != null && group.GroupUsers != null)
                return group.HasUser(user.UserID);
            return project.Database != null && project.Database.GroupHasUser(permission.UserID, user.UserID);
        }

        private static bool grants(CasPermission permission, CasPermissionType type)
        {
            switch (type)
            {
                case CasPermissionType.Read:
                case CasPermissionType.ReadAccess:
                    return permission.Read && valid(permission.EnableValidUntilRead, permission.ValidUntilRead);
                case CasPermissionType.Edit:
                    return permission.Edit && valid(permission.EnableValidUntilEdit, permission.ValidUntilEdit);
                case CasPermissionType.Retrieve:
                    return permission.Retrieve && valid(permission.EnableValidUntilRetrieve, permission.ValidUntilRetrieve);
                case CasPermissionType.Delete:
                    return permission.Delete && valid(permission.EnableValidUntilDelete, permission.ValidUntilDelete);
                case CasPermissionType.Add:
                case CasPermissionType.Creation:
                case CasPermissionType.Archive:
                    return permission.Add && valid(permission.EnableValidUntilAdd, permission.ValidUntilAdd);
                case CasPermissionType.Admin:
                    return permission.Admin && valid(permission.EnableValidUntilAdmin, permission.ValidUntilAdmin);
                case CasPermissionType.Request:
                    return permission.Request && valid(permission.EnableValidUntilRequest, permission.ValidUntilRequest);
                default:
                    return false;
            }
        }

        private static bool valid(bool limited, DateTime validUntil)
        {
            return !limited || validUntil >= DateTime.Now;
        }
    }
}
