/*
 * Links one operation id and one principal id to a permission type.
 */
using System.Security.Principal;

namespace Elnenor.MAM.Security
{
    public class OperationPermissionRecord
    {
        public string OperationID { get; set; }
        public string PrincipalID { get; set; }
        public OperationPermissionType PermissionType { get; set; }
    }
}
