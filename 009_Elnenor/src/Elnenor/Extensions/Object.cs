/*
 * Permission checks and parent traversal for CasObject instances. Every permission check builds a
 * CasAuthenticateParam and asks the owning project to authenticate it, counting any result of 1 or
 * more as granted. The two-argument overload always asks for security to be reloaded.
 * ForAllParents walks ParentObject links lazily, applying the retriever to the object and then to
 * each ancestor.
 */
using System;
using Elnenor.Library;
using Elnenor.Library.Enums;
using System.Collections.Generic;

namespace Elnenor.Extensions
{
    public static class Object
    {
        public static bool CheckEditAndAddPermissions(this CasObject obj)
        {
            return obj.HasPermission(CasPermissionType.Edit) && obj.HasPermission(CasPermissionType.Add);
        }

        public static bool HasPermission(this CasObject obj, CasPermissionType permissionType)
        {
            return HasPermission(obj, permissionType, true);
        }

        public static bool HasPermission(this CasObject obj, CasPermissionType permissionType, bool reloadSecurity)
        {
            CasAuthenticateParam param = new CasAuthenticateParam(obj, permissionType, true, false, reloadSecurity);
            return obj.OwnerProject.Authenticate(param) >= 1;
        }

        public static IEnumerable<T> ForAllParents<T>(this CasObject obj, Func<CasObject, T> retriever)
        {
            if (obj == null)
                yield break;

            CasObject current = obj;
            // The walk stops at a null parent or at the first project-type object, and that
            // project object is never passed to the retriever.
            while (current != null && current.ObjectType != CasObjectType.Project)
            {
                yield return retriever(current);
                current = current.ParentObject;
            }
        }
    }
}
