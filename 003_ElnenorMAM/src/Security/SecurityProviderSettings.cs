/*
 * Holds the security provider's default permission and which permission wins when rules conflict.
 */
using Elnenor.MAM.Enums;

namespace Elnenor.MAM.Security
{
    public class SecurityProviderSettings
    {
        #region Ctor
        public SecurityProviderSettings()
        {
            // By default operations are allowed, and a deny takes precedence over an allow.
            DefaultBehaviour = OperationPermissionType.Allow;
            BehaviourPresedence = OperationPermissionType.Deny;
        }
        #endregion
        #region Public Methods
        public SecurityProviderSettings Clone()
        {
           // Both properties are enum values, so the copy is fully independent of the original.
           return (SecurityProviderSettings)MemberwiseClone();
        }
        #endregion
        #region Properties
        public OperationPermissionType DefaultBehaviour { get; set; }
        public OperationPermissionType BehaviourPresedence { get; set; }
        #endregion
    }
}
