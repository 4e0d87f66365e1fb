/*
 * Security contract: it registers secure operations and answers, per project and user, which
 * permission applies to an operation ID.
 */
namespace Elnenor.MAM.Security
{
    public interface ISecurityProvider
    {
        void AddOperation(SecureOperation op);

        OperationPermissionType GetPermissionForAction(object project, string userId, string operationId);

        bool CheckPermissionForActionAndPulishError(object project, string userId, string operationId);
    }

    public enum OperationPermissionType
    {
        /// <summary>
        /// NotSet is zero, so the default value of this enum means no permission was set.
        /// </summary>
        NotSet = 0
        , Allow = 1
        , Deny = 2
    };
}
