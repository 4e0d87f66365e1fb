/*
 * Decides whether a user may perform a named secure operation in a project, and stores the
 * permission records and settings behind that decision as JSON in project object properties.
 * GetPermissionForAction uses the selected project when none is given and lets a project admin
 * through for itself. Otherwise it gathers the user's own records, then those of each group the
 * user belongs to, then Everyone's, and reduces them using the project's precedence and default
 * settings. CheckPermissionForActionAndPulishError wraps that decision and publishes a
 * SecurityCheckError event whenever the answer is not Allow.
 */
using System.Collections.Generic;
using System.Linq;
using Elnenor.Library;
using Elnenor.MAM.Security;
using Elnenor.MAM.Plugins;
using Newtonsoft.Json;
using Elnenor.MAM.Services;
using Elnenor.MAM.Events;

namespace Elnenor.MAM.Services
{
    public class ObmenoSecurityProvider : ISecurityProvider
    {
        /// <summary>
        /// Known operations, used for the display text in error events and for the
        /// HighSecurityOperation fallback.
        /// </summary>
        private List<SecureOperation> m_Operations;
        private object m_SyncObj;
        /// <summary>
        /// Supplies the service locator that is used to find the selected project and the event
        /// hub.
        /// </summary>
        private IPluginHost m_PluginHost;

        public ObmenoSecurityProvider(IPluginHost host)
        {
            m_PluginHost = host;
            m_Operations = new List<SecureOperation>();        
            m_SyncObj = new object();

            addDefaultOperations();
        }
       

        /// <summary>
        /// This runs from the constructor, so these built-in operations are in place before any
        /// AddOperation call.
        /// </summary>
        private void addDefaultOperations()
        {
            m_Operations.Add(new PlayoutSecureOperationGroup());
            m_Operations.Add(new ProjectSecureOperationGroup());
            m_Operations.Add(new ArchiveSecureOperationGroup());
            m_Operations.Add(new ElnenorOnlineOperationGroup());
            m_Operations.Add(new MedicalOperationGroup());
            m_Operations.Add(new EditUsersAndGroupsSecureOperation());
            m_Operations.Add(new EditFieldsSecureOperation());
            m_Operations.Add(new EditCategoriesSecureOperation());
            m_Operations.Add(new ObmenoRestoreFromTapeSecureOperation());
            

            m_Operations.Add(new MedicalSendToNurseOperation());
            m_Operations.Add(new MedicalSendToDoctorOperation());
            m_Operations.Add(new MedicalSendToArchiveOperation());
            m_Operations.Add(new MedicalShareWithEMR());
            m_Operations.Add(new MedicalSendToPACS());
            m_Operations.Add(new MedicalApproveAsset());
            m_Operations.Add(new MedicalUpdatePatient());
            m_Operations.Add(new MedicalUpdateFromWorklist());
            m_Operations.Add(new ElnenorOnlineCutandPaste());
            m_Operations.Add(new MAMCopyAndPaste());
        }

        public void AddOperation(SecureOperation op)
        {
            // Adding an operation whose ID is already present keeps both entries, and lookups by
            // ID take the first one.
            lock (m_SyncObj)
            {
                m_Operations.Add(op);
            }
        }

        public bool CheckPermissionForActionAndPulishError(object project, string userId, string operationId)
        {
            // The cast throws for a non-null object that is not an MLProject. A null project falls
            // back to the manager's selected project at call time, and when neither exists the
            // result is false.
            MLProject proj = (MLProject) project;
            if (proj == null)
            {
                IMLManagerBasic mgr = m_PluginHost.ServiceLocator.GetService<IMLManagerBasic>();
                proj = mgr.SelectedProject;
                if (proj == null) return false;
            }
            // A blank user ID means the current user, or the anonymous user when no user is logged
            // in.
            if (string.IsNullOrWhiteSpace(userId))
            {
                if (proj.CurrentUser != null)
                    userId = proj.CurrentUser.UserID;
                else
                {
                    userId = CasStatics.AnonymousUser.UserID;
                }
            }

            OperationPermissionType res = this.GetPermissionForAction(proj, userId, operationId);
            // Any result other than Allow publishes an error event and returns false.
            if (res == OperationPermissionType.Allow) return true;
            else
            {
                // An operation ID that is not in m_Operations still raises the event, with empty
                // text.
                var operation = m_Operations.FirstOrDefault(x => x.ID == operationId);

                CasUser user;
                // The anonymous user comes from CasStatics instead of the database. For any other
                // ID, if the lookup returns null, the event uses the raw ID as the username.
                if (userId == CasStatics.AnonymousUser.UserID)
                {
                    user = CasStatics.AnonymousUser;
                }
                else
                {
                    user = proj.Database.UserGet(userId);
                }

                m_PluginHost.ServiceLocator.GetService<IEventHub>().Publish(new SecurityCheckError(operation != null ? operation.Text : "", operationId, proj.ObjectName, user != null ? user.Username : userId, userId, null));
            }
            return false;
        }

        public OperationPermissionType GetPermissionForAction(object project, string userId, string operationId)
        {
            MLProject proj = (MLProject) project;
            if (proj == null)
            {
                IMLManagerBasic mgr = m_PluginHost.ServiceLocator.GetService<IMLManagerBasic>();
                proj = mgr.SelectedProject;
                if (proj == null) return OperationPermissionType.Deny;
            }
            OperationPermissionType result;

            // A project admin is allowed everything for itself (a blank userId is the current
            // user); a check for another user goes on to that user's own records.
            if (proj.CurrentUserIsProjectAdmin && (string.IsNullOrWhiteSpace(userId) || userId == proj.CurrentUser.UserID))
            {
                // Example: an admin asking about itself for any operation returns Allow here,
                // before any stored record is read.
                return OperationPermissionType.Allow;
            }

            // A blank ID reaches this point only for a non-admin, and it is resolved the same way
            // as in CheckPermissionForActionAndPulishError.
            if (string.IsNullOrWhiteSpace(userId))
            {
                if (proj.CurrentUser != null)
                    userId = proj.CurrentUser.UserID;
                else
                {
                    userId = CasStatics.AnonymousUser.UserID;
                }
            }

            // When nothing is stored, the helper returns an empty list. That list misses the
            // single-record case, runs an empty loop and ends in the high-security or default
            // fallback.
            var operationPermissions = getUserPermissionsForOperation(proj, userId, operationId);

            if (operationPermissions != null)
            {
                // A single defined record is returned as is; the high-security and default
                // fallbacks below apply when no record is defined.
                if (operationPermissions.Count == 1 && operationPermissions[0].PermissionType != OperationPermissionType.NotSet)
                {
                    // Example: a single user record of Deny returns Deny at once, without reading
                    // the project settings.
                    return operationPermissions[0].PermissionType;
                }
                else
                {
                    //get project-level settings and determine behaviour using settings 
                    var sett = GetSettings(proj);

                    // Records are scanned in collection order: the user's own, then each group's,
                    // then Everyone's. The first record equal to BehaviourPresedence wins at once;
                    // otherwise the last record that is not NotSet is kept.
                    result = OperationPermissionType.NotSet;
                    for (int i = 0; i < operationPermissions.Count; i++)
                    {
                        OperationPermissionRecord rec = operationPermissions[i];
                        if (rec.PermissionType == OperationPermissionType.NotSet) continue;
                        else if (rec.PermissionType == sett.BehaviourPresedence)
                        {
                            // Example: with precedence Deny, records [Allow, Deny] return Deny
                            // here, while records [Allow, Allow] finish the loop with Allow.
                            return rec.PermissionType;
                        }
                        else
                        {
                            result = rec.PermissionType;
                        }
                    }
                    // This fallback runs only when every record is NotSet or there are none.
                    if (result == OperationPermissionType.NotSet)
                    {
                        var op = m_Operations.FirstOrDefault(x => x.ID == operationId);
                        // An operation marked as high security is denied when no record decides
                        // it, whatever the project default is.
                        if (op != null && op.HighSecurityOperation)
                        {
                            return OperationPermissionType.Deny;
                        }
                        result = sett.DefaultBehaviour;
                    }

                    return result;
                }
            }
            else
            {
                var sett = GetSettings(proj);
                return sett.DefaultBehaviour;
            }
        }
                

        /// <summary>
        /// Collects the records for one operation: the user's own, then those of each group the
        /// user belongs to, then Everyone's, in that order. Only the user ID is set on the CasUser
        /// passed to UserMemberOf.
        /// </summary>
        private List<OperationPermissionRecord> getUserPermissionsForOperation(Library.MLProject proj, string userId, string operationId)
        {
            List<OperationPermissionRecord> permissionsMix = new List<OperationPermissionRecord>();
            Library.CasUser user = new Library.CasUser();
            user.UserID = userId;

            // When the user has no stored records, GetUserPermissions returns null and this step
            // adds nothing.
            var list = GetUserPermissions(proj, user.UserID);
            if (list != null && list.Count > 0)
                permissionsMix.AddRange(list.Where(x => x.OperationID == operationId));

            var groups = proj.Database.UserMemberOf(user);
            // A null group collection is replaced so that Everyone is still checked.
            if (groups == null)
                groups = new Library.CasGroupCollection();

            // Everyone is appended after the user's groups, so its records come last in the mix
            // and, without a precedence match, the last decided record wins.
            groups.Add(Library.CasStatics.Everyone);
            for (int i = 0; i < groups.Count; i++)
            {
                var groupPermissionList = getGroupPermissionsForOperation(proj, groups[i].GroupID, operationId);
                if (groupPermissionList != null && groupPermissionList.Count > 0)
                    permissionsMix.AddRange(groupPermissionList);
            }

            return permissionsMix;
        }

        private List<OperationPermissionRecord> getGroupPermissionsForOperation(Library.MLProject proj, string groupId, string operationId)
        {
            // The as cast yields null for a result that is not a List; GetGroupPermissions
            // deserializes into a List, so stored records pass through.
            List<OperationPermissionRecord> list = GetGroupPermissions(proj, groupId) as List<OperationPermissionRecord>;
            if (list == null || list.Count == 0) return list;

            // The list is filtered in place, and i steps back after each removal so that the
            // element shifted into slot i is still checked. Example: IDs [A, B, A] for operation
            // A: at i=1 B is removed and i drops to 0, then i=1 finds A, so both A records stay.
            for (int i = 0; i < list.Count; i++)
            {
                OperationPermissionRecord rec = list[i];
                if (rec.OperationID != operationId)
                {
                    list.RemoveAt(i);
                    i--;
                }
            }

            return list;
        }

        public IList<OperationPermissionRecord> GetUserPermissions(object project, string userId)
        {
            MLProject proj = (MLProject)project;
            // User records are stored as a JSON array under the user ID as the object key and
            // OperationPermissions as the property name, the same layout that SetUserPermissions
            // writes.
            object list = proj.Database.ObjectPropertiesGet(userId, "OperationPermissions");

            // A missing value and a database null both mean no records, and both return null.
            if (list == null || list == System.DBNull.Value) return null;

            // The stored value is cast to string before it is deserialized.
            List<OperationPermissionRecord> res = JsonConvert.DeserializeObject<List<OperationPermissionRecord>>((string)list);

            return res;
        }

        public IList<OperationPermissionRecord> GetGroupPermissions(object project, string groupId)
        {
            MLProject proj = (MLProject)project;
            // Group records use the group ID as the object key, with the same property name and
            // JSON layout as user records.
            object list = proj.Database.ObjectPropertiesGet(groupId, "OperationPermissions");

            if (list == null || list == System.DBNull.Value) return null;

            List<OperationPermissionRecord> res = JsonConvert.DeserializeObject<List<OperationPermissionRecord>>((string)list);

            return res;
        }

        public void SetUserPermissions(object project, string userId, IList<OperationPermissionRecord> list)
        {
            // A null or empty list serializes to null, and that null is the value passed on to be
            // stored.
            string seria = getSerializedPermissions(list);
            MLProject proj = (MLProject)project;
            proj.Database.ObjectPropertiesSet(userId, "OperationPermissions", seria);
        }

        public void SetGroupPermissions(object project, string groupId, IList<OperationPermissionRecord> list)
        {
            // ToList throws on a null list here, whereas SetUserPermissions passes a null list on
            // as a null value.
            string seria = getSerializedPermissions( list.ToList() );
            MLProject proj = (MLProject)project;
            proj.Database.ObjectPropertiesSet(groupId, "OperationPermissions", seria);
        }

        public IList<SecureOperation> GetAllOperations(object project)
        {
            // A new list is returned on each call, so changes to it do not reach m_Operations.
            return m_Operations.ToList();
        }

        public SecurityProviderSettings GetSettings(object project)
        {
            MLProject proj = (MLProject)project;
            SecurityProviderSettings sett = null;
            // Settings are kept under one fixed object key and property name for the whole
            // project, separate from the user and group records.
            object str = proj.Database.ObjectPropertiesGet("OperationSecurityProvider", "Settings");
            if (str != null && str != System.DBNull.Value)
            {
                sett = JsonConvert.DeserializeObject<SecurityProviderSettings>((string)str);
            }

            // Missing settings, or settings that deserialize to null, fall back to a new
            // SecurityProviderSettings with that type's own defaults.
            if (sett == null) sett = new SecurityProviderSettings();
            return sett;
        }

        public bool SetSettings(object project, SecurityProviderSettings sett)
        {
            MLProject proj = (MLProject)project;
            string str = JsonConvert.SerializeObject(sett);
            // The result is whatever ObjectPropertiesSet reports for the store.
            return proj.Database.ObjectPropertiesSet("OperationSecurityProvider", "Settings", str);
        }

        private string getSerializedPermissions(IList<OperationPermissionRecord> list)
        {
            string str = null;
            // A null or empty list gives a null string instead of the JSON text for an empty
            // array.
            if (list != null && list.Count > 0)
            {
                str = JsonConvert.SerializeObject(list);
            }
            return str;
        }
    }
}
