/*
 * Reads and writes groups, group memberships, users and supported file extensions in SQL Server
 * through SqlCommand objects built by SetCommand. A write method adds typed parameters and hands
 * the command to commandExecuteNonQuery, whose bool it returns. A read method fills a DataTable,
 * DataSet or reader and maps each row onto CasGroup, CasUser or CasExtension objects through
 * GroupSetMembers, UserSetMembers or inline code, then releases everything through
 * disposeDataItems. Loading a full group chains GetGroup, then GroupGetUsers, then one UserGet per
 * member. User writes must call setUserCmdParam before setUserCmdValues, because the second looks
 * parameters up by name. Several read methods catch SqlException and report it to an
 * IApplicationInformer if one is registered; the rest let exceptions reach the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Elnenor.Library.Enums;
using Elnenor.Library.Tasks;
using Elnenor.MAM.Services;
using static Elnenor.Library.CasLang;
using Elnenor.StorageManagement;

namespace Elnenor.Library.Database
{
    /// <summary>
    /// Groups, users and supported file extensions.
    /// </summary>
    public sealed partial class CasSQLDatabase
    {
        /// <summary> Adds new group and assigns its users to it</summary>
        /// <param name="newGroup">Group to add</param>
        /// <returns>bool - true - succeeded. false - failed </returns>
        public bool GroupAddWithUsers(CasGroup newGroup)
        {
            // AddGroup fills in a missing GroupID on newGroup itself, so the ID is already set
            // when the membership loop below uses it.
            if (AddGroup(newGroup) == false)
            {
                return false;
            }

            // The result of each GroupAddUser call is not checked, so true only means the group
            // row was added. With an empty GroupUsers list, only the group row is written.
            foreach (CasUser us in newGroup.GroupUsers)
            {
                GroupAddUser(us.UserID, newGroup.GroupID);
            }
            return true;
        }

        public bool AddGroup(CasGroup newGroup)
        {
            // The generated ID is written back into the caller's object so the caller can read it
            // after the call. A supplied ID is used as is, with no existence check, unlike
            // UserAdd.
            if (newGroup.GroupID == null)
            {
                newGroup.GroupID = Guid.NewGuid().ToString();
            }

            SqlCommand cmd = SetCommand("GroupAdd");
            cmd.Parameters.Add(new SqlParameter("@pID", SqlDbType.VarChar, 40)).Value = newGroup.GroupID;
            cmd.Parameters.Add(new SqlParameter("@pName", SqlDbType.NVarChar, 100)).Value = newGroup.GroupName;
            cmd.Parameters.Add(new SqlParameter("@pDescription", SqlDbType.NVarChar, 255)).Value = newGroup.Description;
            cmd.Parameters.Add(new SqlParameter("@pIsFromActiveDirectory", SqlDbType.Bit)).Value = newGroup.IsFromActiveDirectory;
            // When DomainName is null, @pDomainName is left out of the command entirely rather
            // than being sent as a null value.
            if (newGroup.DomainName != null)
            {
                cmd.Parameters.Add(new SqlParameter("@pDomainName", SqlDbType.NVarChar, 100)).Value = newGroup.DomainName;
            }

            return (commandExecuteNonQuery(cmd));
        }

        public bool AddGroup(DataRow dr)
        {
            SqlCommand cmd = SetCommand("GroupAdd");

            // The ID, Name and Description columns must exist in the row's table, or the DataRow
            // indexer throws. Their values, including DBNull, are passed through unchanged.
            cmd.Parameters.Add(new SqlParameter("@pID", SqlDbType.VarChar, 40)).Value = dr["ID"];
            cmd.Parameters.Add(new SqlParameter("@pName", SqlDbType.NVarChar, 100)).Value = dr["Name"];
            cmd.Parameters.Add(new SqlParameter("@pDescription", SqlDbType.NVarChar, 255)).Value = dr["Description"];
            // These defaults cover rows whose table has no IsFromActiveDirectory or DomainName
            // column. The steps below overwrite them only when the column exists.
            cmd.Parameters.Add(new SqlParameter("@pIsFromActiveDirectory", SqlDbType.Bit)).Value = false;
            cmd.Parameters.Add(new SqlParameter("@pDomainName", SqlDbType.NVarChar, 100)).Value = "";
            // Any exception here is swallowed. For example, if IsFromActiveDirectory holds DBNull,
            // Convert.ToBoolean throws, the DomainName step is skipped, and the command is sent
            // with false and an empty domain name.
            try
            {
                if (dr.Table.Columns.Contains("IsFromActiveDirectory"))
                {
                    cmd.Parameters["@pIsFromActiveDirectory"].Value = Convert.ToBoolean(dr["IsFromActiveDirectory"]);
                }
                if (dr.Table.Columns.Contains("DomainName"))
                {
                    cmd.Parameters["@pDomainName"].Value = dr["DomainName"];
                }
            }
            catch
            { }

            return (commandExecuteNonQuery(cmd));
        }

        /// <summary>
        /// True when the procedure runs without an error.
        /// </summary>
        public bool GroupDeleteAll()
        {
            // No parameters are sent, and the result of commandExecuteNonQuery is returned
            // directly.
            SqlCommand cmd = SetCommand("GroupDeleteAll");
            return (commandExecuteNonQuery(cmd));
        }

        public void GroupSetMembers(CasGroup _group, DataRow _data)
        {
            // ToString turns DBNull into an empty string, so a null Name or Description becomes ""
            // on the group. These three columns must exist in the row.
            _group.GroupID = _data["ID"].ToString();
            _group.GroupName = _data["Name"].ToString();
            _group.Description = _data["Description"].ToString();

            // The two optional columns are copied only when the column exists and holds a value.
            // Otherwise _group keeps whatever it already had. GetGroup, GetGroupByName,
            // GroupsGetAll and UserMemberOf all map rows through this method.
            if (_data.Table.Columns.Contains("IsFromActiveDirectory") && _data["IsFromActiveDirectory"] != DBNull.Value && _data["IsFromActiveDirectory"] != null)
                _group.IsFromActiveDirectory = Convert.ToBoolean(_data["IsFromActiveDirectory"]);

            if (_data.Table.Columns.Contains("DomainName") && _data["DomainName"] != DBNull.Value && _data["DomainName"] != null)
                _group.DomainName = _data["DomainName"].ToString();
        }

        /// <summary>
        /// Returns null both when no row matches the ID and when a SqlException is caught. If
        /// several rows come back, only the first is used. Members are loaded separately by
        /// GroupGetUsers.
        /// </summary>
        public CasGroup GetGroup(string ID)
        {
            SqlCommand m_Command = SetCommand("GroupGet");
            SqlDataAdapter m_DataAdapter = new SqlDataAdapter(m_Command);

            SqlParameter p1 = new SqlParameter("@pID", SqlDbType.VarChar, 40); p1.Value = ID;
            m_Command.Parameters.Add(p1);

            DataTable allRows = new DataTable();
            CasGroup group = null;
            try
            {
                m_DataAdapter.Fill(allRows);
                if (allRows.Rows.Count > 0)
                {
                    group = new CasGroup();
                    GroupSetMembers(group, allRows.Rows[0]);
                    // Loading members costs one membership query and then one UserGet per member.
                    // A group with 3 members therefore takes 5 queries in total, counting the
                    // GroupGet call.
                    GroupGetUsers(group);
                }
            }
            catch (SqlException sqlException)
            {
                // The informer is looked up through ServiceLocator on each call. If none is
                // registered, the error is dropped silently and the method returns null.
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("AddGroup: ", sqlException));
            }
            finally
            {
                // The finally block runs after both the success path and the catch, so the
                // command, table and adapter are released in every case.
                disposeDataItems(m_Command, allRows, m_DataAdapter);
            }
            return group;
        }

        /// <summary>
        /// Maps a group the same way GetGroup does, but finds it by name with an inline query. If
        /// several groups share the name, only the first returned row is used.
        /// </summary>
        public CasGroup GetGroupByName(string groupName)
        {
            SqlCommand m_Command = SetCommand("SELECT * FROM [GROUPS] WHERE [Name] = @Name");
            // The command type is set to Text so the string is executed as a query rather than
            // treated as a procedure name. The group name is bound as the @Name parameter, not
            // concatenated into the SQL.
            m_Command.CommandType = CommandType.Text;
            SqlDataAdapter m_DataAdapter = new SqlDataAdapter(m_Command);

            m_Command.Parameters.AddWithValue("@Name", groupName);
            DataTable allRows = new DataTable();
            CasGroup group = null;
            try
            {
                m_DataAdapter.Fill(allRows);
                if (allRows.Rows.Count > 0)
                {
                    group = new CasGroup();
                    GroupSetMembers(group, allRows.Rows[0]);
                    GroupGetUsers(group);
                }
            }
            catch (SqlException sqlException)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("AddGroup: ", sqlException));
            }
            finally
            {
                disposeDataItems(m_Command, allRows, m_DataAdapter);
            }
            return group;
        }

        /// <summary>
        /// Rebuilds _group.GroupUsers from the membership rows. It returns false on a SqlException,
        /// in which case the list holds only the members read before the failure.
        /// </summary>
        private bool GroupGetUsers(CasGroup _group)
        {
            SqlCommand m_Command = SetCommand("GroupGetUserList");
            SqlDataAdapter m_DataAdapter = new SqlDataAdapter(m_Command);

            SqlParameter p1 = new SqlParameter("@pGroupID", SqlDbType.VarChar, 40); p1.Value = _group.GroupID;
            m_Command.Parameters.Add(p1);

            DataTable allRows = new DataTable();
            // The list is cleared before the query runs, so repeated calls do not duplicate
            // members.
            _group.GroupUsers.Clear();
            try
            {
                m_DataAdapter.Fill(allRows);
                foreach (DataRow dr in allRows.Rows)
                {
                    // UserGet has no catch of its own, so a SqlException raised while loading one
                    // member ends up in this method's catch. When no user row exists for an ID,
                    // UserGet returns null, and that null is added to the list.
                    CasUser user = UserGet(dr["UserID"].ToString());
                    _group.GroupUsers.Add(user);
                }
            }
            catch (SqlException sqlException)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("GroupGetUsers ", sqlException));
                return false;
            }
            finally
            {
                disposeDataItems(m_Command, allRows, m_DataAdapter);
            }
            return true;
        }

        public void GroupsGetAll(CasGroupCollection allGroups)
        {
            // The one-argument form always loads each group's members.
            GroupsGetAll(allGroups, true);
        }

        /// <summary>
        /// With recursive true, each row is reloaded through GetGroup, which also loads its users.
        /// With false, the row is mapped directly and GroupUsers stays empty.
        /// </summary>
        public void GroupsGetAll(CasGroupCollection allGroups, bool recursive)
        {
            SqlCommand m_Command = SetCommand("GroupGetAll");
            SqlDataAdapter m_DataAdapter = new SqlDataAdapter(m_Command);

            DataTable allRows = new DataTable();

            // The collection is cleared before Fill. If a SqlException occurs, it is left holding
            // only the groups added before the failure, without Everyone.
            allGroups.Clear();

            try
            {
                m_DataAdapter.Fill(allRows);

                foreach (DataRow dr in allRows.Rows)
                {
                    CasGroup group;
                    if (recursive)
                    {
                        // This issues a second GroupGet query for a row that was already read;
                        // that is the path through which the group's users get attached.
                        group = GetGroup(dr["ID"].ToString());
                    }
                    else
                    {
                        group = new CasGroup();
                        GroupSetMembers(group, dr);
                    }
                    allGroups.Add(group);
                    // IsAdded is set to false only after the group is in the collection, for every
                    // group loaded here.
                    group.IsAdded = false;
                }
                // Everyone is appended once, after all database rows. On success, the collection
                // therefore holds the row count plus one; for example, 4 rows give 5 groups.
                allGroups.Add(CasStatics.Everyone);
                CasStatics.Everyone.IsAdded = false;
                allRows.Dispose();
            }
            catch (SqlException sqlException)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("GroupsGetAll: ", sqlException));
            }
            finally
            {
                disposeDataItems(m_Command, allRows, m_DataAdapter);
            }
        }

        /// <summary>
        /// Only GroupID is sent; the group's other fields are ignored.
        /// </summary>
        public bool DeleteGroup(CasGroup group)
        {
            SqlCommand m_Command = SetCommand("GroupDelete");

            SqlParameter p1 = new SqlParameter("@pID", SqlDbType.VarChar, 40); p1.Value = group.GroupID;
            m_Command.Parameters.Add(p1);

            return commandExecuteNonQuery(m_Command);
        }

        /// <summary>
        /// Only GroupID is sent. The GroupUsers list on the passed object is not changed by this
        /// call.
        /// </summary>
        public bool GroupDeleteAllUsers(CasGroup group)
        {
            SqlCommand m_Command = SetCommand("GroupDeleteAllUsers");

            SqlParameter p1 = new SqlParameter("@pGroupID", SqlDbType.VarChar, 40); p1.Value = group.GroupID;
            m_Command.Parameters.Add(p1);

            return commandExecuteNonQuery(m_Command);
        }

        /// <summary>
        /// Only ID, name and description are sent, so IsFromActiveDirectory and DomainName cannot
        /// be changed through this method.
        /// </summary>
        public bool UpdateGroup(CasGroup _group)
        {
            SqlCommand m_Command = SetCommand("GroupUpdate");

            SqlParameter p2 = new SqlParameter("@pID", SqlDbType.VarChar, 40); p2.Value = _group.GroupID;
            m_Command.Parameters.Add(p2);

            SqlParameter p3 = new SqlParameter("@pName", SqlDbType.NVarChar, 100); p3.Value = _group.GroupName;
            m_Command.Parameters.Add(p3);

            SqlParameter p4 = new SqlParameter("@pDescription", SqlDbType.NVarChar, 255); p4.Value = _group.Description;
            m_Command.Parameters.Add(p4);

            return commandExecuteNonQuery(m_Command);
        }

        /// <summary>
        /// The user ID comes first in the argument list, but the group ID is added first to the
        /// command. Parameters are bound by name, so the Add order does not matter, but callers
        /// must pass the user first, as GroupAddWithUsers does.
        /// </summary>
        public bool GroupAddUser(string _userID, string _groupID)
        {
            SqlCommand m_Command = SetCommand("GroupAddUser");

            SqlParameter p2 = new SqlParameter("@pGroupID", SqlDbType.VarChar, 40); p2.Value = _groupID;
            m_Command.Parameters.Add(p2);

            SqlParameter p3 = new SqlParameter("@pUserID", SqlDbType.VarChar, 40); p3.Value = _userID;
            m_Command.Parameters.Add(p3);

            return commandExecuteNonQuery(m_Command);
        }

        /// <summary>
        /// Takes the same argument order as GroupAddUser: user ID first, then group ID.
        /// </summary>
        public bool GroupRemoveUser(string _userID, string _groupID)
        {
            SqlCommand m_Command = SetCommand("GroupRemoveUser");

            SqlParameter p2 = new SqlParameter("@pGroupID", SqlDbType.VarChar, 40); p2.Value = _groupID;
            m_Command.Parameters.Add(p2);

            SqlParameter p3 = new SqlParameter("@pUserID", SqlDbType.VarChar, 40); p3.Value = _userID;
            m_Command.Parameters.Add(p3);

            return commandExecuteNonQuery(m_Command);
        }

        /// <summary>
        /// The procedure's scalar result must be an int. A null or differently typed result makes
        /// the cast throw. Exceptions reach the caller, and the finally block still releases the
        /// command.
        /// </summary>
        public bool GroupIsNameExists(string groupName)
        {
            SqlCommand m_Command = SetCommand("GroupIsNameExists");

            SqlParameter p1 = new SqlParameter("@pName", SqlDbType.NVarChar, 100); p1.Value = groupName;
            m_Command.Parameters.Add(p1);

            try
            {
                int count = (int)m_Command.ExecuteScalar();
                return count > 0;
            }
            finally
            {
                disposeDataItems(m_Command, null, null);
            }
        }

        /// <summary>
        /// Returns true when the count is above zero. No exception is caught here.
        /// </summary>
        public bool GroupIsIDExists(string groupID)
        {
            SqlCommand m_Command = SetCommand("GroupIsIDExists");

            SqlParameter p1 = new SqlParameter("@pID", SqlDbType.VarChar, 100); p1.Value = groupID;
            m_Command.Parameters.Add(p1);

            try
            {
                int count = (int)m_Command.ExecuteScalar();
                return count > 0;
            }
            finally
            {
                disposeDataItems(m_Command, null, null);
            }
        }

        /// <summary>
        /// Returns true when the procedure counts at least one membership row for this group and
        /// user pair.
        /// </summary>
        public bool GroupHasUser(string groupID, string userID)
        {
            SqlCommand m_Command = SetCommand("GroupHasUser");

            SqlParameter p1 = new SqlParameter("@pGroupID", SqlDbType.VarChar, 100); p1.Value = groupID;
            m_Command.Parameters.Add(p1);

            SqlParameter p2 = new SqlParameter("@pUserID", SqlDbType.VarChar, 100); p2.Value = userID;
            m_Command.Parameters.Add(p2);

            try
            {
                int count = (int)m_Command.ExecuteScalar();
                return count > 0;
            }
            finally
            {
                disposeDataItems(m_Command, null, null);
            }
        }

        /// <summary>
        /// Declares the 22 user parameters, without values, for UserAdd and UserUpdate. It must run
        /// before setUserCmdValues, which looks each one up by name. A new user column therefore
        /// has to be added here and in both setUserCmdValues overloads.
        /// </summary>
        private void setUserCmdParam(SqlCommand m_Command)
        {

            m_Command.Parameters.Add("@pID", SqlDbType.VarChar, 40);
            m_Command.Parameters.Add("@pUsername", SqlDbType.NVarChar, 100);
            m_Command.Parameters.Add("@pPassword", SqlDbType.NVarChar, 100);
            m_Command.Parameters.Add("@pDomainName", SqlDbType.NVarChar, 100);
            m_Command.Parameters.Add("@pSecurityLevel", SqlDbType.SmallInt, 1);
            m_Command.Parameters.Add("@pFullName", SqlDbType.NVarChar, 100);
            m_Command.Parameters.Add("@pDescription", SqlDbType.NVarChar, 255);
            m_Command.Parameters.Add("@pDepartment", SqlDbType.NVarChar, 100);
            m_Command.Parameters.Add("@pNotes", SqlDbType.NVarChar, 1000);
            m_Command.Parameters.Add("@pCreatedBy", SqlDbType.NVarChar, 40);
            m_Command.Parameters.Add("@pIsActive", SqlDbType.Bit, 1);
            m_Command.Parameters.Add("@pIsSystem", SqlDbType.Bit, 1);
            m_Command.Parameters.Add("@pEmail", SqlDbType.NVarChar, 100);
            m_Command.Parameters.Add("@pStatus", SqlDbType.TinyInt, 4);
            m_Command.Parameters.Add("@pCityID", SqlDbType.SmallInt);
            m_Command.Parameters.Add("@pAddress", SqlDbType.NVarChar, 200);
            m_Command.Parameters.Add("@pPhone", SqlDbType.NVarChar, 15);
            m_Command.Parameters.Add("@pBirthDate", SqlDbType.BigInt, 8);
            m_Command.Parameters.Add("@pIsFromActiveDirectory", SqlDbType.Bit);
            m_Command.Parameters.Add("@pGender", SqlDbType.SmallInt);
            m_Command.Parameters.Add("@pIsTwoFactorAuthenticationEnabled", SqlDbType.Bit);
            m_Command.Parameters.Add("@pTwoFactorAuthenticationRecoveryCode", SqlDbType.NVarChar, 100);
        }

        /// <summary>
        /// Maps a CasUser onto the parameters declared by setUserCmdParam.
        /// </summary>
        private void setUserCmdValues(SqlCommand m_Command, CasUser newUser)
        {
            m_Command.Parameters["@pID"].Value = newUser.UserID;
            m_Command.Parameters["@pUsername"].Value = newUser.Username;
            // The object holds the plain-text password, and it is encrypted here just before it is
            // stored.
            m_Command.Parameters["@pPassword"].Value = CasEncryption.EncryptString(newUser.Password);
            m_Command.Parameters["@pDomainName"].Value = newUser.DomainName;
            // Enum values are cast to their numbers: SecurityLevel to int and Gender below to
            // short, matching the SmallInt parameters.
            m_Command.Parameters["@pSecurityLevel"].Value = (int)newUser.SecurityLevel;
            m_Command.Parameters["@pFullName"].Value = newUser.FullName;
            m_Command.Parameters["@pDescription"].Value = newUser.Description;
            m_Command.Parameters["@pDepartment"].Value = newUser.Department;
            m_Command.Parameters["@pNotes"].Value = newUser.Notes;
            // A null CreatedBy falls back to the AnonymousUser's ID, so the creator column never
            // receives null from this overload.
            m_Command.Parameters["@pCreatedBy"].Value = (newUser.CreatedBy == null) ? CasStatics.AnonymousUser.UserID : newUser.CreatedBy.UserID;
            m_Command.Parameters["@pIsActive"].Value = newUser.Active;
            m_Command.Parameters["@pIsSystem"].Value = newUser.SystemUser;
            m_Command.Parameters["@pEmail"].Value = newUser.Email;
            m_Command.Parameters["@pStatus"].Value = newUser.Status;
            m_Command.Parameters["@pCityID"].Value = newUser.CityID;
            m_Command.Parameters["@pAddress"].Value = newUser.Address;
            m_Command.Parameters["@pPhone"].Value = newUser.Phone;
            m_Command.Parameters["@pBirthDate"].Value = newUser.BirthDate;
            m_Command.Parameters["@pIsFromActiveDirectory"].Value = newUser.IsFromActiveDirectory;
            m_Command.Parameters["@pGender"].Value = (short)newUser.Gender;
            m_Command.Parameters["@pIsTwoFactorAuthenticationEnabled"].Value = newUser.IsTwoFactorAuthenticationEnabled;
            m_Command.Parameters["@pTwoFactorAuthenticationRecoveryCode"].Value = newUser.TwoFactorAuthenticationRecoveryCode;
        }

        /// <summary>
        /// Set the user parameter values for stored procedures
        /// </summary>
        /// <param name="m_Command">SqlCommand object</param>
        /// <param name="dr">DataRow which holds the user values</param>
        private void setUserCmdValues(SqlCommand m_Command, DataRow dr)
        {
            // Every column read in this method must exist in the row. The Convert calls throw on
            // DBNull, so a row with a null SecurityLevel, IsActive, Status, CityID, BirthDate or
            // Gender fails before anything is sent.
            m_Command.Parameters["@pID"].Value = dr["ID"];
            m_Command.Parameters["@pUsername"].Value = dr["Username"];
            // The row's Password is encrypted here, so the row must carry plain text, as
            // UserSetMembers produces when decrypPwd is true. An already encrypted value would be
            // encrypted a second time.
            m_Command.Parameters["@pPassword"].Value = CasEncryption.EncryptString(dr["Password"].ToString());
            m_Command.Parameters["@pDomainName"].Value = dr["DomainName"];
            m_Command.Parameters["@pSecurityLevel"].Value = Convert.ToInt16(dr["SecurityLevel"]);
            m_Command.Parameters["@pFullName"].Value = dr["FullName"];
            m_Command.Parameters["@pDescription"].Value = dr["Description"];
            m_Command.Parameters["@pDepartment"].Value = dr["Department"];
            m_Command.Parameters["@pNotes"].Value = dr["Notes"];
            // CreatedBy is taken from the row as is, with no AnonymousUser fallback, unlike the
            // CasUser overload.
            m_Command.Parameters["@pCreatedBy"].Value = dr["CreatedBy"];
            m_Command.Parameters["@pIsActive"].Value = Convert.ToBoolean(dr["IsActive"]);
            m_Command.Parameters["@pIsSystem"].Value = Convert.ToBoolean(dr["IsSystem"]);
            m_Command.Parameters["@pEmail"].Value = dr["Email"];
            m_Command.Parameters["@pStatus"].Value = Convert.ToInt32(dr["Status"]);
            m_Command.Parameters["@pCityID"].Value = Convert.ToInt16(dr["CityID"]);
            m_Command.Parameters["@pAddress"].Value = dr["Address"];
            m_Command.Parameters["@pPhone"].Value = dr["Phone"];
            m_Command.Parameters["@pBirthDate"].Value = Convert.ToInt64(dr["BirthDate"]);
            m_Command.Parameters["@pIsFromActiveDirectory"].Value = Convert.ToBoolean(dr["IsFromActiveDirectory"]);
            m_Command.Parameters["@pGender"].Value = Convert.ToInt16(dr["Gender"]);
            m_Command.Parameters["@pIsTwoFactorAuthenticationEnabled"].Value = Convert.ToBoolean(dr["IsTwoFactorAuthenticationEnabled"]);
            m_Command.Parameters["@pTwoFactorAuthenticationRecoveryCode"].Value = dr["TwoFactorAuthenticationRecoveryCode"];
        }

        /// <summary>
        /// Sends the full parameter set, including a freshly encrypted user.Password. The user
        /// object must therefore hold the plain-text password, or the stored one is replaced.
        /// </summary>
        public bool UserUpdate(CasUser user)
        {
            SqlCommand m_Command = SetCommand("UserUpdate");
            setUserCmdParam(m_Command);
            setUserCmdValues(m_Command, user);
            return commandExecuteNonQuery(m_Command);
        }

        public bool UserAdd(CasUser newUser)
        {
            // A null ID is replaced with a new GUID, which skips the ID existence check. A
            // supplied ID is checked first, and a duplicate is reported and rejected.
            if (newUser.UserID == null)
            {
                newUser.UserID = Guid.NewGuid().ToString();
            }
            else if (UserIsIDExists(newUser.UserID))
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg(string.Format("User ID already exists. ID: {0}", newUser.UserID)));

                return false;
            }

            // The username check runs whether or not the ID was generated. For example, adding a
            // second user named "admin" reports "User Name already exists" and returns false
            // without inserting.
            if (UserIsNameExists(newUser.Username))
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg(string.Format("User Name already exists. ID: {0}", newUser.Username)));

                return false;
            }

            // This point is reached only after both checks pass. A call with a supplied ID costs
            // three round trips: ID check, name check and insert.
            SqlCommand m_Command = SetCommand("UserAdd");
            setUserCmdParam(m_Command);
            setUserCmdValues(m_Command, newUser);
            return commandExecuteNonQuery(m_Command);
        }

        public bool UserAdd(DataRow dr)
        {
            // Unlike the CasUser overload, no ID is generated and neither the ID nor the username
            // is checked before insertion.
            SqlCommand m_Command = SetCommand("UserAdd");
            setUserCmdParam(m_Command);
            setUserCmdValues(m_Command, dr);
            return commandExecuteNonQuery(m_Command);
        }

        /// <summary>
        /// Sends only the ID and the password, encrypted the same way UserAdd and UserUpdate
        /// encrypt it.
        /// </summary>
        public bool UserChangePassword(CasUser user)
        {
            SqlCommand m_Command = SetCommand("UserChangePassword");
            SqlParameter p1 = new SqlParameter("@pID", SqlDbType.VarChar, 40); p1.Value = user.UserID;
            m_Command.Parameters.Add(p1);

            SqlParameter p2 = new SqlParameter("@pPassword", SqlDbType.NVarChar, 100); p2.Value = CasEncryption.EncryptString(user.Password);
            m_Command.Parameters.Add(p2);

            return commandExecuteNonQuery(m_Command);
        }

        /// <summary>
        /// With decrypPwd true, the stored password is decrypted into user.Password. With false,
        /// the stored string is copied unchanged.
        /// </summary>
        public void UserSetMembers(CasUser user, DataRow dr, bool decrypPwd)
        {
            user.UserID = dr["ID"].ToString();
            user.Username = dr["Username"].ToString();
            string password = dr["Password"].ToString();
            if (decrypPwd)
            {
                // An empty stored password skips decryption, and a CryptographicException is
                // swallowed. In both cases user.Password keeps the value it had before the call.
                if (!string.IsNullOrEmpty(password))
                {
                    try
                    {
                        user.Password = CasEncryption.DecryptString(dr["Password"].ToString());
                    }
                    catch (System.Security.Cryptography.CryptographicException)
                    {
                    }
                }
            }
            else
            {
                user.Password = password;
            }
            user.DomainName = dr["DomainName"].ToString();
            user.FullName = dr["FullName"].ToString();
            user.Description = dr["Description"].ToString();
            user.Department = dr["Department"].ToString();
            user.Notes = dr["Notes"].ToString();
            // CreationDate, IsActive and IsSystem must be non-null, because Convert.ToDateTime and
            // Convert.ToBoolean throw on DBNull.
            user.CreationDate = Convert.ToDateTime(dr["CreationDate"]);
            user.Active = Convert.ToBoolean(dr["IsActive"]);
            user.SystemUser = Convert.ToBoolean(dr["IsSystem"]);
            user.Email = dr["Email"].ToString();
            // The Status and CityID columns must exist, but they may be null. A null value leaves
            // the user's current value in place.
            if (dr["Status"] != DBNull.Value)
                user.Status = Convert.ToInt32(dr["Status"]);

            // CreatedBy becomes a new CasUser with only UserID filled. The creator's other fields
            // are not loaded.
            user.CreatedBy = new CasUser();
            user.CreatedBy.UserID = dr["CreatedBy"].ToString();
            if (dr["CityID"] != DBNull.Value)
                user.CityID = (short)Convert.ToInt16(dr["CityID"]);
            user.Address = dr["Address"].ToString();
            user.Phone = dr["Phone"].ToString();
            // These columns are optional: each is read only when the table has it and the value is
            // not DBNull.
            if (dr.Table.Columns.Contains("BirthDate") && dr["BirthDate"] != DBNull.Value)
                user.BirthDate = Convert.ToInt64(dr["BirthDate"]);

            if (dr.Table.Columns.Contains("PasswordResetDate") && dr["PasswordResetDate"] != DBNull.Value)
                user.PasswordResetDate = Convert.ToDateTime(dr["PasswordResetDate"]);

            if (dr.Table.Columns.Contains("IsFromActiveDirectory") && dr["IsFromActiveDirectory"] != DBNull.Value)
                user.IsFromActiveDirectory = Convert.ToBoolean(dr["IsFromActiveDirectory"]);

            if (dr.Table.Columns.Contains("Gender") && dr["Gender"] != DBNull.Value)
                user.Gender = (Gender)Convert.ToInt32(dr["Gender"]);

            if (dr.Table.Columns.Contains("IsTwoFactorAuthenticationEnabled") && dr["IsTwoFactorAuthenticationEnabled"] != DBNull.Value)
                user.IsTwoFactorAuthenticationEnabled = Convert.ToBoolean(dr["IsTwoFactorAuthenticationEnabled"]);

            if (dr.Table.Columns.Contains("TwoFactorAuthenticationRecoveryCode") && dr["TwoFactorAuthenticationRecoveryCode"] != DBNull.Value)
                user.TwoFactorAuthenticationRecoveryCode = Convert.ToString(dr["TwoFactorAuthenticationRecoveryCode"]);
        }

        /// <summary>
        /// The password is encrypted before being sent, matching the form written by UserAdd.
        /// Returns null when no row matches or when a SqlException is caught and reported.
        /// </summary>
        public CasUser UserGet(string username, string passowrd)
        {
            CasUser user = null;
            SqlCommand m_Command = SetCommand("UserByNamePassGet");

            SqlDataAdapter m_DataAdapter = new SqlDataAdapter(m_Command);
            SqlParameter p1 = new SqlParameter("@pUsername", SqlDbType.NVarChar, 100); p1.Value = username;
            m_Command.Parameters.Add(p1);
            SqlParameter p2 = new SqlParameter("@pPassword", SqlDbType.NVarChar, 100); p2.Value = CasEncryption.EncryptString(passowrd);
            m_Command.Parameters.Add(p2);

            DataTable allRows = new DataTable();
            try
            {
                m_DataAdapter.Fill(allRows);
                // The early return inside the try block still runs the finally block, so disposal
                // happens on the no-match path too.
                if (allRows.Rows.Count == 0)
                    return null;
                else
                {
                    user = new CasUser();
                    // decrypPwd is true, so the returned user carries the plain-text password.
                    UserSetMembers(user, allRows.Rows[0], true);

                }
            }
            catch (SqlException sqlException)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("GetUser - UserByNamePassGet: ", sqlException));
            }
            finally
            {
                disposeDataItems(m_Command, allRows, m_DataAdapter);
            }

            return user;
        }

        /// <summary>
        /// Looks a user up by username alone. It follows the same null-on-no-row and
        /// report-on-SqlException pattern as the password lookup.
        /// </summary>
        public CasUser UserGetByUserName(string username)
        {
            CasUser user = null;
            SqlCommand m_Command = SetCommand("UserByNameGet");

            SqlDataAdapter m_DataAdapter = new SqlDataAdapter(m_Command);
            SqlParameter p1 = new SqlParameter("@pUsername", SqlDbType.NVarChar, 100); p1.Value = username;
            m_Command.Parameters.Add(p1);

            DataTable allRows = new DataTable();
            try
            {
                m_DataAdapter.Fill(allRows);
                if (allRows.Rows.Count == 0)
                    return null;
                else
                {
                    user = new CasUser();
                    UserSetMembers(user, allRows.Rows[0], true);

                }
            }
            catch (SqlException sqlException)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("GetUser - UserByNameGet: ", sqlException));
            }
            finally
            {
                disposeDataItems(m_Command, allRows, m_DataAdapter);
            }

            return user;
        }

        /// <summary>
        /// Matches on both email and group ID. Only the first returned row is mapped.
        /// </summary>
        public CasUser UserGetByEmailAndGroup(string email, string groupID)
        {
            CasUser user = null;
            SqlCommand m_Command = SetCommand("UserByEmailAndGroupGet");

            SqlDataAdapter m_DataAdapter = new SqlDataAdapter(m_Command);
            SqlParameter p1 = new SqlParameter("@pEmail", SqlDbType.NVarChar, 100); p1.Value = email;
            m_Command.Parameters.Add(p1);
            SqlParameter p2 = new SqlParameter("@pGroupID", SqlDbType.VarChar, 40); p2.Value = groupID;
            m_Command.Parameters.Add(p2);

            DataTable allRows = new DataTable();
            try
            {
                m_DataAdapter.Fill(allRows);
                if (allRows.Rows.Count == 0)
                    return null;
                else
                {
                    user = new CasUser();
                    UserSetMembers(user, allRows.Rows[0], true);

                }
            }
            catch (SqlException sqlException)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("GetUser - UserByEmailAndGroupGet: ", sqlException));
            }
            finally
            {
                disposeDataItems(m_Command, allRows, m_DataAdapter);
            }

            return user;
        }

        /// <summary>
        /// This overload has no catch, so a SqlException propagates to the caller. GroupGetUsers
        /// relies on this to catch member-loading failures in its own handler.
        /// </summary>
        public CasUser UserGet(string ID)
        {
            SqlCommand m_Command = SetCommand("UserByIDGet");

            SqlDataAdapter m_DataAdapter = new SqlDataAdapter(m_Command);
            SqlParameter p1 = new SqlParameter("@pID", SqlDbType.VarChar, 40); p1.Value = ID;
            m_Command.Parameters.Add(p1);

            DataTable allRows = new DataTable();
            CasUser user;
            try
            {
                m_DataAdapter.Fill(allRows);
                if (allRows.Rows.Count == 0)
                    return null;
                else
                {
                    user = new CasUser();
                    UserSetMembers(user, allRows.Rows[0], true);

                }
            }
            finally
            {
                disposeDataItems(m_Command, allRows, m_DataAdapter);
            }

            return user;
        }

        /// <summary>
        /// Runs the procedure with no parameters and returns commandExecuteNonQuery's result.
        /// </summary>
        public bool UserDeleteAll()
        {
            SqlCommand m_Command = SetCommand("UserDeleteAll");
            return commandExecuteNonQuery(m_Command);
        }

        /// <summary>
        /// Groups are mapped with GroupSetMembers only, so their GroupUsers are not loaded, unlike
        /// GetGroup. Any exception, including a null user, is swallowed, and the empty or partial
        /// collection is returned.
        /// </summary>
        public CasGroupCollection UserMemberOf(CasUser user)
        {
            CasGroupCollection groups = new CasGroupCollection();

            SqlCommand m_Command = SetCommand("UserMemberOf");
            DataTable allRows = new DataTable();
            SqlDataAdapter m_DataAdapter = null;
            try
            {
                SqlParameter p1 = new SqlParameter("@pUserID", SqlDbType.VarChar, 40); p1.Value = user.UserID;
                m_Command.Parameters.Add(p1);

                m_DataAdapter = new SqlDataAdapter(m_Command);
                m_DataAdapter.Fill(allRows);
                foreach (DataRow dr in allRows.Rows)
                {
                    CasGroup group = new CasGroup();
                    GroupSetMembers(group, dr);
                    groups.Add(group);
                    group.IsAdded = false;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                disposeDataItems(m_Command, allRows, m_DataAdapter);
            }
            return groups;
        }

        /// <summary>
        /// Fill runs before Clear, and there is no catch. If the query throws, the exception
        /// propagates and allUsers keeps its previous contents.
        /// </summary>
        public void UsersGetAll(CasUserCollection allUsers)
        {
            SqlCommand m_Command = SetCommand("UserGetAll");
            SqlDataAdapter m_DataAdapter = new SqlDataAdapter(m_Command);

            DataTable allRows = new DataTable();

            m_DataAdapter.Fill(allRows);

            allUsers.Clear();
            foreach (DataRow dr in allRows.Rows)
            {
                CasUser user = new CasUser();
                UserSetMembers(user, dr, true);
                allUsers.Add(user);
                user.IsAdded = false;
            }
            // AnonymousUser is appended after the database rows, so a successful load returns the
            // row count plus one.
            allUsers.Add(CasStatics.AnonymousUser);
            CasStatics.AnonymousUser.IsAdded = false;

            disposeDataItems(m_Command, allRows, m_DataAdapter);
        }

        /// <summary>
        /// Expects two result sets from the procedure: the users in Tables[0] and a single value in
        /// the first cell of Tables[1], which is returned. AnonymousUser is not appended in this
        /// overload.
        /// </summary>
        public int UsersGetAll(CasUserCollection allUsers, string groupID, int pageSize, int pageNo, string sortExpression)
        {
            SqlCommand m_Command = SetCommand("UserGetAllByParameters");
            m_Command.Parameters.Add("@pGroupID", SqlDbType.VarChar, 40);
            m_Command.Parameters["@pGroupID"].Value = groupID;
            m_Command.Parameters.Add("@pPageSize", SqlDbType.Int, 4);
            m_Command.Parameters["@pPageSize"].Value = pageSize;
            m_Command.Parameters.Add("@pPageNo", SqlDbType.Int, 4);
            m_Command.Parameters["@pPageNo"].Value = pageNo;
            m_Command.Parameters.Add("@pSortExpression", SqlDbType.NVarChar, 40);
            m_Command.Parameters["@pSortExpression"].Value = sortExpression;

            SqlDataAdapter sqlDa = new SqlDataAdapter(m_Command);
            DataSet ds = new DataSet();
            sqlDa.Fill(ds);

            allUsers.Clear();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                CasUser newUser = new CasUser();
                UserSetMembers(newUser, dr, true);
                allUsers.Add(newUser);
                newUser.IsAdded = false;
            }

            // The cell is converted through ToString and then Convert.ToInt32. If the second
            // result set or its row is missing, the indexer throws before disposal.
            int results = Convert.ToInt32(ds.Tables[1].Rows[0][0].ToString());
            disposeDataItems(m_Command, null, sqlDa);
            ds.Dispose();

            return results;
        }

        /// <summary>
        /// Extends the paged overload with a search expression and three bools. Each bool is sent
        /// as a bit parameter named after a user column. The result is read the same two-table way.
        /// </summary>
        public int UsersGetAll(CasUserCollection allUsers, string groupID, int pageSize, int pageNo, string sortExpression, string searchExpression, bool blnUserName, bool blnFullName, bool blnEmail)
        {
            SqlCommand m_Command = SetCommand("UserGetAllBySearchParameters");
            m_Command.Parameters.Add("@pGroupID", SqlDbType.VarChar, 40);
            m_Command.Parameters["@pGroupID"].Value = groupID;
            m_Command.Parameters.Add("@pPageSize", SqlDbType.Int, 4);
            m_Command.Parameters["@pPageSize"].Value = pageSize;
            m_Command.Parameters.Add("@pPageNo", SqlDbType.Int, 4);
            m_Command.Parameters["@pPageNo"].Value = pageNo;
            m_Command.Parameters.Add("@pSortExpression", SqlDbType.NVarChar, 40);
            m_Command.Parameters["@pSortExpression"].Value = sortExpression;

            m_Command.Parameters.Add("@pSearchExpression", SqlDbType.NVarChar, 40);
            m_Command.Parameters["@pSearchExpression"].Value = searchExpression;
            m_Command.Parameters.Add("@pUsername", SqlDbType.Bit, 1);
            m_Command.Parameters["@pUsername"].Value = blnUserName;
            m_Command.Parameters.Add("@pFullName", SqlDbType.Bit, 1);
            m_Command.Parameters["@pFullName"].Value = blnFullName;
            m_Command.Parameters.Add("@pEmail", SqlDbType.Bit, 1);
            m_Command.Parameters["@pEmail"].Value = blnEmail;

            SqlDataAdapter sqlDa = new SqlDataAdapter(m_Command);
            DataSet ds = new DataSet();
            sqlDa.Fill(ds);

            allUsers.Clear();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                CasUser newUser = new CasUser();
                UserSetMembers(newUser, dr, true);
                allUsers.Add(newUser);
                newUser.IsAdded = false;
            }

            int results = Convert.ToInt32(ds.Tables[1].Rows[0][0].ToString());
            disposeDataItems(m_Command, null, sqlDa);
            ds.Dispose();

            return results;
        }

        /// <summary>
        /// Returns true when the procedure's integer result is above zero. UserAdd calls this
        /// before inserting.
        /// </summary>
        public bool UserIsNameExists(string username)
        {
            SqlCommand m_Command = SetCommand("UserContainsUsername");
            m_Command.Parameters.Add(new SqlParameter("@pUsername", SqlDbType.NVarChar, 100) { Value = username });

            try
            {
                int result = (int)m_Command.ExecuteScalar();
                return result > 0;
            }
            finally
            {
                disposeDataItems(m_Command, null, null);
            }
        }

        public bool UserIsIDExists(string userID)
        {
            // Returns true when the procedure's integer result is above zero. UserAdd runs this
            // check only when the caller supplied an ID.
            SqlCommand m_Command = SetCommand("UserIsIDExists");
            m_Command.Parameters.Add(new SqlParameter("@pID", SqlDbType.VarChar, 100) { Value = userID });

            try
            {
                int result = (int)m_Command.ExecuteScalar();
                return result > 0;
            }
            finally
            {
                disposeDataItems(m_Command, null, null);
            }
        }

        /// <summary>
        /// Only UserID is sent; the user's other fields are ignored.
        /// </summary>
        public bool UserDelete(CasUser user)
        {
            SqlCommand m_Command = SetCommand("UserDelete");
            m_Command.Parameters.Add(new SqlParameter("@pID", SqlDbType.VarChar, 40) { Value = user.UserID });
            return commandExecuteNonQuery(m_Command); ;
        }

        /// <summary>
        /// Type and Format are converted to their numbers. Type goes into a TinyInt parameter, so
        /// its numeric value must lie between 0 and 255.
        /// </summary>
        public bool AddExtension(CasExtension extension)
        {
            SqlCommand m_Command = SetCommand("SupportedFilesAdd");
            m_Command.Parameters.Add(new SqlParameter("@pType", SqlDbType.TinyInt) { Value = Convert.ToInt32(extension.Type) });
            m_Command.Parameters.Add(new SqlParameter("@pFormat", SqlDbType.Int) { Value = Convert.ToInt32(extension.Format) });
            m_Command.Parameters.Add(new SqlParameter("@pExtension", SqlDbType.NVarChar, 10) { Value = extension.Extension });
            m_Command.Parameters.Add(new SqlParameter("@pDescription", SqlDbType.NVarChar, 255) { Value = extension.Description });
            m_Command.Parameters.Add(new SqlParameter("@pSystem", SqlDbType.Bit) { Value = extension.System });
            m_Command.Parameters.Add(new SqlParameter("@pOpenWithExternal", SqlDbType.Bit) { Value = extension.OpenWithExternal });

            return commandExecuteNonQuery(m_Command);
        }

        /// <summary>
        /// The Type, Format, Extension, Description and System columns must hold values.
        /// OpenWithExternal must exist as a column, but a null or DBNull value in it becomes false.
        /// </summary>
        public bool AddExtension(DataRow dr)
        {
            SqlCommand m_Command = SetCommand("SupportedFilesAdd");
            m_Command.Parameters.Add(new SqlParameter("@pType", SqlDbType.TinyInt) { Value = Convert.ToInt32(dr["Type"]) });
            m_Command.Parameters.Add(new SqlParameter("@pFormat", SqlDbType.Int) { Value = Convert.ToInt32(dr["Format"]) });
            m_Command.Parameters.Add(new SqlParameter("@pExtension", SqlDbType.NVarChar, 10) { Value = dr["Extension"] });
            m_Command.Parameters.Add(new SqlParameter("@pDescription", SqlDbType.NVarChar, 255) { Value = dr["Description"] });
            m_Command.Parameters.Add(new SqlParameter("@pSystem", SqlDbType.Bit) { Value = Convert.ToBoolean(dr["System"]) });
            m_Command.Parameters.Add(new SqlParameter("@pOpenWithExternal", SqlDbType.Bit)
            {
                Value = (dr["OpenWithExternal"] != null && dr["OpenWithExternal"] != DBNull.Value) ? Convert.ToBoolean(dr["OpenWithExternal"]) : false
            });

            return commandExecuteNonQuery(m_Command);
        }

        public bool AddExtension(DataTable dt)
        {
            // Each row's result is ignored, and true is returned once the loop finishes. An
            // exception stops the loop, and rows inserted before it stay inserted.
            foreach (DataRow dr in dt.Rows)
            {
                AddExtension(dr);
            }

            return true;
        }

        public bool DeleteExtension(CasExtension extension)
        {
            // The row to delete is identified by type, format and extension text together.
            // Description and the flags play no part.
            SqlCommand m_Command = SetCommand("SupportedFilesDelete");
            m_Command.Parameters.Add(new SqlParameter("@pType", SqlDbType.TinyInt) { Value = (int)extension.Type });
            m_Command.Parameters.Add(new SqlParameter("@pFormat", SqlDbType.Int) { Value = (int)extension.Format });
            m_Command.Parameters.Add(new SqlParameter("@pExtension", SqlDbType.NVarChar, 10) { Value = extension.Extension });

            return commandExecuteNonQuery(m_Command);
        }

        public bool UpdateExtension(CasExtension oldExtension, CasExtension extension)
        {
            // The old type, format and extension locate the row. Only the extension text,
            // description and OpenWithExternal are replaced, since the new Type and Format are not
            // sent.
            SqlCommand m_Command = SetCommand("SupportedFilesUpdate");
            m_Command.Parameters.Add(new SqlParameter("@pOldType", SqlDbType.Int) { Value = (int)oldExtension.Type });
            m_Command.Parameters.Add(new SqlParameter("@pOldFormat", SqlDbType.Int) { Value = (int)oldExtension.Format });
            m_Command.Parameters.Add(new SqlParameter("@pOldExtension", SqlDbType.NVarChar, 10) { Value = oldExtension.Extension });
            m_Command.Parameters.Add(new SqlParameter("@pNewExtension", SqlDbType.NVarChar, 10) { Value = extension.Extension });
            m_Command.Parameters.Add(new SqlParameter("@pNewDescription", SqlDbType.NVarChar, 255) { Value = extension.Description });
            m_Command.Parameters.Add(new SqlParameter("@pNewOpenWithExternal", SqlDbType.Bit) { Value = extension.OpenWithExternal });

            return commandExecuteNonQuery(m_Command);
        }

        public bool SupportedFilesDeleteAll()
        {
            SqlCommand m_Command = SetCommand("SupportedFilesDeleteAll");
            return commandExecuteNonQuery(m_Command);
        }

        public List<CasExtension> GetAllExtensions()
        {
            // The list is given a starting capacity; it still grows if more rows are read.
            List<CasExtension> tempReturn = new List<CasExtension>(192);
            SqlCommand m_Command = SetCommand("SupportedFilesGetAll");
            SqlDataReader reader = null;
            try
            {
                // There is no catch here, so reader or parse errors reach the caller, while the
                // finally block releases both the command and the reader.
                reader = m_Command.ExecuteReader();
                if (reader != null)
                {
                    while (reader.Read())
                    {
                        CasExtension newCasSupportedFile = new CasExtension();
                        newCasSupportedFile.Extension = reader["Extension"].ToString();
                        // Type and Format are read as text, parsed and cast to enums. A null or
                        // non-numeric value makes int.Parse throw.
                        newCasSupportedFile.Type = (CasObjectType)int.Parse(reader["Type"].ToString());
                        newCasSupportedFile.Format = (CasFormat)int.Parse(reader["Format"].ToString());
                        newCasSupportedFile.Description = reader["Description"].ToString();
                        // A direct cast to bool requires a non-null bit column. DBNull in System
                        // would throw an InvalidCastException.
                        newCasSupportedFile.System = (bool)reader["System"];

                        // OpenWithExternal is read only when the result has more than five
                        // columns. With exactly five, it keeps CasExtension's default value.
                        if (reader.FieldCount > 5)
                        {
                            newCasSupportedFile.OpenWithExternal = (bool)reader["OpenWithExternal"];
                        }

                        tempReturn.Add(newCasSupportedFile);
                    }
                }
            }
            finally
            {
                disposeDataItems(m_Command, null, null, reader);
            }

            return tempReturn;
        }
    }
}
