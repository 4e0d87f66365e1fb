/*
 * Maps groups and users between PostgreSQL and the CasGroup and CasUser objects, mostly by calling
 * the database routines whose names are passed to SetCommand, with parameters built through
 * Npgsql. Reads fill a DataTable through an NpgsqlDataAdapter, then copy the first row, or each
 * row, into objects with GroupSetMembers or UserSetMembers. Loading a group's members chains
 * GetGroup into GroupGetUsers into UserGet, so each member costs one more query. Writes treat an
 * integer result above zero from commandExecuteIntScalar as success. User writes need
 * setUserCmdParam to declare the parameters before a setUserCmdValues overload fills them by name,
 * and passwords pass through CasEncryption on the way in and back out.
 */
using System;
using System.Linq;
using System.Data;
using System.EnterpriseServices;
using System.ComponentModel;
using System.Windows.Forms;
using System.Web;
using System.Xml.Serialization;

using Elnenor.MAM.Services;
using Elnenor.Library;

using NpgsqlTypes;
using Npgsql;

namespace Elnenor.Library.Database
{
    public sealed partial class CasPostgresqlDatabase : ICasProjectDatabase, IThumbnailDatabase, IDisposable
    {
        #region Group

        /// <summary>
        /// Copies one group row into the object. ID, Name and Description must exist as columns.
        /// The two Active Directory fields are optional, so rows from the groupget routine, the
        /// SELECT * query and usermemberof can all be passed here even if their column sets differ;
        /// a missing or DBNull column leaves the property as it was.
        /// </summary>
        public void GroupSetMembers(CasGroup _group, DataRow _data)
        {
            _group.GroupID = _data["ID"].ToString();
            _group.GroupName = _data["Name"].ToString();
            _group.Description = _data["Description"].ToString();

            // Columns.Contains is checked first because indexing a DataRow by a column name that
            // does not exist throws ArgumentException.
            if (_data.Table.Columns.Contains("IsFromActiveDirectory") && _data["IsFromActiveDirectory"] != DBNull.Value && _data["IsFromActiveDirectory"] != null)
                _group.IsFromActiveDirectory = Convert.ToBoolean(_data["IsFromActiveDirectory"]);

            if (_data.Table.Columns.Contains("DomainName") && _data["DomainName"] != DBNull.Value && _data["DomainName"] != null)
                _group.DomainName = _data["DomainName"].ToString();
        }

        /// <summary>
        /// Returns the group with its member list loaded, or null when no row matches or when an
        /// NpgsqlException is raised while filling or loading members.
        /// </summary>
        public CasGroup GetGroup(string ID)
        {
            NpgsqlCommand m_Command = SetCommand("groupget");
            NpgsqlDataAdapter m_DataAdapter = new NpgsqlDataAdapter(m_Command);

            // The ID is sent as a varchar of size 40, the same size used for group and user IDs
            // across this class.
            NpgsqlParameter p1 = new NpgsqlParameter("p_pid", NpgsqlDbType.Varchar, 40); p1.Value = ID;
            m_Command.Parameters.Add(p1);

            DataTable allRows = new DataTable();
            CasGroup group = null;
            try
            {
                nullsToDBNull(m_Command);
                m_DataAdapter.Fill(allRows);
                // Only the first row is used; if the routine returns several rows, the rest are
                // ignored.
                if (allRows.Rows.Count > 0)
                {
                    group = new CasGroup();
                    GroupSetMembers(group, allRows.Rows[0]);
                    // Member loading runs after the group fields are set, because GroupGetUsers
                    // queries by _group.GroupID. Its boolean result is not checked here, so a
                    // group can come back with a partly filled GroupUsers list.
                    GroupGetUsers(group);
                }
            }
            catch (NpgsqlException postgresqlException)
            {
                // The informer is optional; when no IApplicationInformer is registered, the
                // exception is dropped silently and null is returned.
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("AddGroup: ", postgresqlException));
            }
            finally
            {
                // Runs on success, on the early exit and after a caught exception alike, so the
                // command, table and adapter are always handed back to disposeDataItems.
                disposeDataItems(m_Command, allRows, m_DataAdapter);
            }
            return group;
        }

        /// <summary>
        /// Same result shape as GetGroup, but it looks the group up by its Name column with a
        /// literal query instead of a routine.
        /// </summary>
        public CasGroup GetGroupByName(string groupName)
        {
            // The table and column names are double-quoted, which makes PostgreSQL match them
            // case-sensitively. The name is bound as a parameter rather than spliced into the
            // text.
            NpgsqlCommand m_Command = SetCommand("SELECT * FROM \"GROUPS\" WHERE \"Name\"=(@p_name)");
            // Set to Text explicitly because this string is an SQL query, unlike the routine names
            // passed to SetCommand elsewhere.
            m_Command.CommandType = CommandType.Text;
            NpgsqlDataAdapter m_DataAdapter = new NpgsqlDataAdapter(m_Command);

            m_Command.Parameters.AddWithValue("p_name", groupName);
            DataTable allRows = new DataTable();
            CasGroup group = null;
            try
            {
                nullsToDBNull(m_Command);
                m_DataAdapter.Fill(allRows);
                if (allRows.Rows.Count > 0)
                {
                    group = new CasGroup();
                    GroupSetMembers(group, allRows.Rows[0]);
                    // As in GetGroup, this loads members with one extra query for the list plus
                    // one UserGet call per member.
                    GroupGetUsers(group);
                }
            }
            catch (NpgsqlException postgresqlException)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("AddGroup: ", postgresqlException));
            }
            finally
            {
                disposeDataItems(m_Command, allRows, m_DataAdapter);
            }
            return group;
        }

        /// <summary>
        /// Rebuilds _group.GroupUsers from the groupgetuserlist rows. Returns false only when an
        /// NpgsqlException is caught. Because UserGet does not catch its own NpgsqlException, a
        /// failure on any single member also lands in this catch.
        /// </summary>
        private bool GroupGetUsers(CasGroup _group)
        {
            NpgsqlCommand m_Command = SetCommand("groupgetuserlist");
            NpgsqlDataAdapter m_DataAdapter = new NpgsqlDataAdapter(m_Command);

            NpgsqlParameter p1 = new NpgsqlParameter("p_pgroupid", NpgsqlDbType.Varchar, 40); p1.Value = _group.GroupID;
            m_Command.Parameters.Add(p1);

            DataTable allRows = new DataTable();
            // The list is cleared before the query runs, so after a failure it holds only the
            // users added before the error, possibly none.
            _group.GroupUsers.Clear();
            try
            {
                nullsToDBNull(m_Command);
                m_DataAdapter.Fill(allRows);
                foreach (DataRow dr in allRows.Rows)
                {
                    // Each row supplies only a UserID, and UserGet then issues a separate query
                    // for it. UserGet returns null when that ID has no user row, and the result is
                    // added as is.
                    CasUser user = UserGet(dr["UserID"].ToString());
                    _group.GroupUsers.Add(user);
                }
            }
            catch (NpgsqlException postgresqlException)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("GroupGetUsers ", postgresqlException));
                // The false result tells the caller the member list may be incomplete; the finally
                // block still disposes the data items.
                return false;
            }
            finally
            {
                disposeDataItems(m_Command, allRows, m_DataAdapter);
            }
            return true;
        }

        /// <summary>
        /// Defaults to loading each group's members, which runs GetGroup once per group row.
        /// </summary>
        public void GroupsGetAll(CasGroupCollection allGroups)
        {
            GroupsGetAll(allGroups, true);
        }
        /// <summary>
        /// Fills allGroups with every group row, then appends CasStatics.Everyone. With getUsers
        /// true, each row triggers GetGroup, so N groups cost 1 + N group queries plus the member
        /// queries. With getUsers false, only the groupgetall row is copied and GroupUsers is left
        /// untouched.
        /// </summary>
        public void GroupsGetAll(CasGroupCollection allGroups, bool getUsers)
        {
            NpgsqlCommand m_Command = SetCommand("groupgetall");
            NpgsqlDataAdapter m_DataAdapter = new NpgsqlDataAdapter(m_Command);

            DataTable allRows = new DataTable();

            // Cleared before the try, so if the fill fails the caller gets an empty collection
            // rather than its previous contents.
            allGroups.Clear();

            try
            {
                m_DataAdapter.Fill(allRows);

                foreach (DataRow dr in allRows.Rows)
                {
                    CasGroup group;
                    if (getUsers)
                    {
                        // GetGroup reloads the group by ID instead of using dr, because that is
                        // the path that also fills GroupUsers.
                        group = GetGroup(dr["ID"].ToString());
                    }
                    else
                    {
                        group = new CasGroup();
                        GroupSetMembers(group, dr);
                    }
                    allGroups.Add(group);
                    // IsAdded is set to false after Add, so loaded groups end with the flag
                    // cleared whatever Add did to it.
                    group.IsAdded = false;
                }
                // Everyone is not a database row; it is appended last, after all database groups.
                // The same shared CasStatics instance is added on each call.
                allGroups.Add(CasStatics.Everyone);
                CasStatics.Everyone.IsAdded = false;
                allRows.Dispose();
            }
            catch (NpgsqlException postgresqlException)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("GroupsGetAll: ", postgresqlException));
            }
            finally
            {
                disposeDataItems(m_Command, allRows, m_DataAdapter);
            }
        }

        /// <summary>
        /// Returns true only when the integer from commandExecuteIntScalar is above zero. The
        /// update, delete and membership writes below share this pattern.
        /// </summary>
        public bool DeleteGroup(CasGroup group)
        {
            NpgsqlCommand m_Command = SetCommand("groupdelete");

            NpgsqlParameter p1 = new NpgsqlParameter("p_pid", NpgsqlDbType.Varchar, 40); p1.Value = group.GroupID;
            m_Command.Parameters.Add(p1);

            return commandExecuteIntScalar(m_Command) > 0;
        }

        /// <summary>
        /// Removes every membership row for the group while leaving the group itself in place; it
        /// uses the same above-zero success test.
        /// </summary>
        public bool GroupDeleteAllUsers(CasGroup group)
        {
            NpgsqlCommand m_Command = SetCommand("groupdeleteallusers");

            NpgsqlParameter p1 = new NpgsqlParameter("p_pgroupid", NpgsqlDbType.Varchar, 40); p1.Value = group.GroupID;
            m_Command.Parameters.Add(p1);

            return commandExecuteIntScalar(m_Command) > 0;
        }

        /// <summary>
        /// Sends ID, Name and Description only; the Active Directory fields read by GroupSetMembers
        /// are not written here.
        /// </summary>
        public bool UpdateGroup(CasGroup _group)
        {
            NpgsqlCommand m_Command = SetCommand("groupupdate");

            NpgsqlParameter p2 = new NpgsqlParameter("p_pid", NpgsqlDbType.Varchar, 40); p2.Value = _group.GroupID;
            m_Command.Parameters.Add(p2);

            NpgsqlParameter p3 = new NpgsqlParameter("p_pname", NpgsqlDbType.Varchar, 100); p3.Value = _group.GroupName;
            m_Command.Parameters.Add(p3);

            NpgsqlParameter p4 = new NpgsqlParameter("p_pdescription", NpgsqlDbType.Varchar, 255); p4.Value = _group.Description;
            m_Command.Parameters.Add(p4);

            return commandExecuteIntScalar(m_Command) > 0;
        }

        /// <summary>
        /// The argument order is user then group, while the parameters are added group first; the
        /// routine receives them by name.
        /// </summary>
        public bool GroupAddUser(string _userID, string _groupID)
        {
            NpgsqlCommand m_Command = SetCommand("groupadduser");

            NpgsqlParameter p2 = new NpgsqlParameter("p_pgroupid", NpgsqlDbType.Varchar, 40); p2.Value = _groupID;
            m_Command.Parameters.Add(p2);

            NpgsqlParameter p3 = new NpgsqlParameter("p_puserid", NpgsqlDbType.Varchar, 40); p3.Value = _userID;
            m_Command.Parameters.Add(p3);

            return commandExecuteIntScalar(m_Command) > 0;
        }

        public bool GroupRemoveUser(string _userID, string _groupID)
        {
            NpgsqlCommand m_Command = SetCommand("groupremoveuser");

            NpgsqlParameter p2 = new NpgsqlParameter("p_pgroupid", NpgsqlDbType.Varchar, 40); p2.Value = _groupID;
            m_Command.Parameters.Add(p2);

            NpgsqlParameter p3 = new NpgsqlParameter("p_puserid", NpgsqlDbType.Varchar, 40); p3.Value = _userID;
            m_Command.Parameters.Add(p3);

            return commandExecuteIntScalar(m_Command) > 0;
        }

        /// <summary>
        /// Returns whether the routine's count is above zero. No NpgsqlException is caught, so
        /// database errors reach the caller.
        /// </summary>
        public bool GroupIsNameExists(string groupName)
        {
            NpgsqlCommand m_Command = SetCommand("groupisnameexists");

            NpgsqlParameter p1 = new NpgsqlParameter("p_pname", NpgsqlDbType.Varchar, 100); p1.Value = groupName;
            m_Command.Parameters.Add(p1);

            try
            {
                nullsToDBNull(m_Command);
                // The unboxing cast needs the scalar to be exactly a boxed Int32. A bigint count,
                // or a null result, would throw here instead of returning false.
                int count = (int)m_Command.ExecuteScalar();
                return count > 0;
            }
            finally
            {
                // Only the command is passed; the null table and adapter arguments match the fact
                // that no DataTable or adapter is created for a scalar read.
                disposeDataItems(m_Command, null, null);
            }
        }

        /// <summary>
        /// Same scalar pattern as GroupIsNameExists, matched on the group ID.
        /// </summary>
        public bool GroupIsIDExists(string groupID)
        {
            NpgsqlCommand m_Command = SetCommand("groupisidexists");

            NpgsqlParameter p1 = new NpgsqlParameter("p_pid", NpgsqlDbType.Varchar, 100); p1.Value = groupID;
            m_Command.Parameters.Add(p1);

            try
            {
                nullsToDBNull(m_Command);
                int count = (int)m_Command.ExecuteScalar();
                return count > 0;
            }
            finally
            {
                disposeDataItems(m_Command, null, null);
            }
        }

        /// <summary>
        /// Returns true when the routine counts at least one membership row for this group and user
        /// pair. It needs the same Int32 scalar as the other existence checks.
        /// </summary>
        public bool GroupHasUser(string groupID, string userID)
        {
            NpgsqlCommand m_Command = SetCommand("grouphasuser");

            NpgsqlParameter p1 = new NpgsqlParameter("p_pgroupid", NpgsqlDbType.Varchar, 100); p1.Value = groupID;
            m_Command.Parameters.Add(p1);

            NpgsqlParameter p2 = new NpgsqlParameter("p_puserid", NpgsqlDbType.Varchar, 100); p2.Value = userID;
            m_Command.Parameters.Add(p2);

            try
            {
                nullsToDBNull(m_Command);
                int count = (int)m_Command.ExecuteScalar();
                return count > 0;
            }
            finally
            {
                disposeDataItems(m_Command, null, null);
            }
        }

        #endregion

        #region User

        /// <summary>
        /// Declares the 22 parameters shared by the useradd and userupdate routines, with types and
        /// sizes but no values. It must run before either setUserCmdValues overload, because those
        /// assign by name and the parameter indexer throws for a name that was never added.
        /// </summary>
        private void setUserCmdParam(NpgsqlCommand m_Command)
        {

            m_Command.Parameters.Add("p_pid", NpgsqlDbType.Varchar, 40);
            m_Command.Parameters.Add("p_pusername", NpgsqlDbType.Varchar, 100);
            m_Command.Parameters.Add("p_ppassword", NpgsqlDbType.Varchar, 100);
            m_Command.Parameters.Add("p_pdomainname", NpgsqlDbType.Varchar, 100);
            // SecurityLevel is declared smallint here, while the CasUser overload assigns it an
            // int and the DataRow overload an Int16.
            m_Command.Parameters.Add("p_psecuritylevel", NpgsqlDbType.Smallint, 1);
            m_Command.Parameters.Add("p_pfullname", NpgsqlDbType.Varchar, 100);
            m_Command.Parameters.Add("p_pdescription", NpgsqlDbType.Varchar, 255);
            m_Command.Parameters.Add("p_pdepartment", NpgsqlDbType.Varchar, 100);
            m_Command.Parameters.Add("p_pnotes", NpgsqlDbType.Varchar, 1000);
            m_Command.Parameters.Add("p_pcreatedby", NpgsqlDbType.Varchar, 40);
            m_Command.Parameters.Add("p_pisactive", NpgsqlDbType.Boolean, 1);
            m_Command.Parameters.Add("p_pissystem", NpgsqlDbType.Boolean, 1);
            m_Command.Parameters.Add("p_pemail", NpgsqlDbType.Varchar, 100);
            m_Command.Parameters.Add("p_pstatus", NpgsqlDbType.Integer, 4);
            m_Command.Parameters.Add("p_pcityid", NpgsqlDbType.Smallint);
            m_Command.Parameters.Add("p_paddress", NpgsqlDbType.Varchar, 200);
            m_Command.Parameters.Add("p_pphone", NpgsqlDbType.Varchar, 15);
            // The birth date travels as a bigint, matching the Int64 BirthDate property read back
            // in UserSetMembers.
            m_Command.Parameters.Add("p_pbirthdate", NpgsqlDbType.Bigint, 8);
            m_Command.Parameters.Add("p_pisfromactivedirectory", NpgsqlDbType.Boolean);
            m_Command.Parameters.Add("p_pgender", NpgsqlDbType.Smallint);
            m_Command.Parameters.Add("p_pistwofactorauthenticationenabled", NpgsqlDbType.Boolean);
            m_Command.Parameters.Add("p_ptwofactorauthenticationrecoverycode", NpgsqlDbType.Varchar, 100);
        }

        /// <summary>
        /// Fills all 22 parameters from a CasUser object. Null string properties are passed through
        /// as null rather than DBNull here; the execution helper receives them as they are.
        /// </summary>
        private void setUserCmdValues(NpgsqlCommand m_Command, CasUser newUser)
        {
            m_Command.Parameters["p_pid"].Value = newUser.UserID;
            m_Command.Parameters["p_pusername"].Value = newUser.Username;
            // The plain password from the object is stored encrypted. UserGet(username, password)
            // later looks users up by the same encrypted form.
            m_Command.Parameters["p_ppassword"].Value = CasEncryption.EncryptString(newUser.Password);
            m_Command.Parameters["p_pdomainname"].Value = newUser.DomainName;
            m_Command.Parameters["p_psecuritylevel"].Value = (int)newUser.SecurityLevel;
            m_Command.Parameters["p_pfullname"].Value = newUser.FullName;
            m_Command.Parameters["p_pdescription"].Value = newUser.Description;
            m_Command.Parameters["p_pdepartment"].Value = newUser.Department;
            m_Command.Parameters["p_pnotes"].Value = newUser.Notes;
            // A user with no CreatedBy is recorded as created by CasStatics.AnonymousUser, so the
            // column never receives a null from this overload.
            m_Command.Parameters["p_pcreatedby"].Value = (newUser.CreatedBy == null) ? CasStatics.AnonymousUser.UserID : newUser.CreatedBy.UserID;
            m_Command.Parameters["p_pisactive"].Value = newUser.Active;
            m_Command.Parameters["p_pissystem"].Value = newUser.SystemUser;
            m_Command.Parameters["p_pemail"].Value = newUser.Email;
            m_Command.Parameters["p_pstatus"].Value = newUser.Status;
            m_Command.Parameters["p_pcityid"].Value = newUser.CityID;
            m_Command.Parameters["p_paddress"].Value = newUser.Address;
            m_Command.Parameters["p_pphone"].Value = newUser.Phone;
            m_Command.Parameters["p_pbirthdate"].Value = newUser.BirthDate;
            m_Command.Parameters["p_pisfromactivedirectory"].Value = newUser.IsFromActiveDirectory;
            // Gender is an enum, cast to short to match the smallint parameter.
            m_Command.Parameters["p_pgender"].Value = (short)newUser.Gender;
            m_Command.Parameters["p_pistwofactorauthenticationenabled"].Value = newUser.IsTwoFactorAuthenticationEnabled;
            m_Command.Parameters["p_ptwofactorauthenticationrecoverycode"].Value = newUser.TwoFactorAuthenticationRecoveryCode;
        }
        /// <summary>
        /// Set the user parameter values for stored procedures
        /// </summary>
        /// <param name="m_Command">NpgsqlCommand object</param>
        /// <param name="dr">DataRow which holds the user values</param>
        private void setUserCmdValues(NpgsqlCommand m_Command, DataRow dr)
        {
            // Text-like columns are copied raw, so a DBNull in the row stays DBNull in the
            // parameter.
            m_Command.Parameters["p_pid"].Value = dr["ID"];
            m_Command.Parameters["p_pusername"].Value = dr["Username"];
            // DBNull.ToString() yields an empty string, so a row with no password stores the
            // encryption of an empty string.
            m_Command.Parameters["p_ppassword"].Value = CasEncryption.EncryptString(dr["Password"].ToString());
            m_Command.Parameters["p_pdomainname"].Value = dr["DomainName"];
            // Each Convert call in this overload throws InvalidCastException on DBNull, so the row
            // must have non-null SecurityLevel, IsActive, IsSystem, Status, CityID, BirthDate,
            // IsFromActiveDirectory, Gender and IsTwoFactorAuthenticationEnabled values.
            m_Command.Parameters["p_psecuritylevel"].Value = Convert.ToInt16(dr["SecurityLevel"]);
            m_Command.Parameters["p_pfullname"].Value = dr["FullName"];
            m_Command.Parameters["p_pdescription"].Value = dr["Description"];
            m_Command.Parameters["p_pdepartment"].Value = dr["Department"];
            m_Command.Parameters["p_pnotes"].Value = dr["Notes"];
            // CreatedBy is copied as an ID value without the AnonymousUser fallback that the
            // CasUser overload applies.
            m_Command.Parameters["p_pcreatedby"].Value = dr["CreatedBy"];
            m_Command.Parameters["p_pisactive"].Value = Convert.ToBoolean(dr["IsActive"]);
            m_Command.Parameters["p_pissystem"].Value = Convert.ToBoolean(dr["IsSystem"]);
            m_Command.Parameters["p_pemail"].Value = dr["Email"];
            m_Command.Parameters["p_pstatus"].Value = Convert.ToInt32(dr["Status"]);
            m_Command.Parameters["p_pcityid"].Value = Convert.ToInt16(dr["CityID"]);
            m_Command.Parameters["p_paddress"].Value = dr["Address"];
            m_Command.Parameters["p_pphone"].Value = dr["Phone"];
            m_Command.Parameters["p_pbirthdate"].Value = Convert.ToInt64(dr["BirthDate"]);
            m_Command.Parameters["p_pisfromactivedirectory"].Value = Convert.ToBoolean(dr["IsFromActiveDirectory"]);
            m_Command.Parameters["p_pgender"].Value = Convert.ToInt16(dr["Gender"]);
            m_Command.Parameters["p_pistwofactorauthenticationenabled"].Value = Convert.ToBoolean(dr["IsTwoFactorAuthenticationEnabled"]);
            m_Command.Parameters["p_ptwofactorauthenticationrecoverycode"].Value = dr["TwoFactorAuthenticationRecoveryCode"];
        }

        /// <summary>
        /// Sends every user field, including the password re-encrypted from user.Password. A user
        /// loaded with a failed decryption therefore writes back whatever Password held.
        /// </summary>
        public bool UserUpdate(CasUser user)
        {
            NpgsqlCommand m_Command = SetCommand("userupdate");
            setUserCmdParam(m_Command);
            setUserCmdValues(m_Command, user);
            return commandExecuteIntScalar(m_Command) > 0;
        }

        /// <summary>
        /// Adds a user only when its ID and Username are both unused. Each conflict is reported to
        /// the informer, when one is registered, and returns false before any insert is attempted.
        /// </summary>
        public bool UserAdd(CasUser newUser)
        {
            // Only null gets a generated GUID; an empty string is kept and goes to the ID check.
            // The GUID is written into the caller's object, even if the name check below then
            // rejects the user.
            if (newUser.UserID == null)
            {
                newUser.UserID = Guid.NewGuid().ToString();
            }
            else if (UserIsIDExists(newUser.UserID))
            {
                // The duplicate-ID message is built without an exception object, unlike the
                // database-error reports.
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg(string.Format("User ID already exists. ID: {0}", newUser.UserID)));

                return false;
            }

            // Checked after the ID, so a user with both a taken ID and a taken name reports only
            // the ID conflict.
            if (UserIsNameExists(newUser.Username))
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg(string.Format("User Name already exists. ID: {0}", newUser.Username)));

                return false;
            }

            NpgsqlCommand m_Command = SetCommand("useradd");
            setUserCmdParam(m_Command);
            setUserCmdValues(m_Command, newUser);
            return commandExecuteIntScalar(m_Command) > 0;
        }

        /// <summary>
        /// Inserts straight from a row with no ID or name checks and no GUID generation; the row
        /// must already carry its ID.
        /// </summary>
        public bool UserAdd(DataRow dr)
        {
            NpgsqlCommand m_Command = SetCommand("useradd");
            setUserCmdParam(m_Command);
            setUserCmdValues(m_Command, dr);
            return commandExecuteIntScalar(m_Command) > 0;
        }

        /// <summary>
        /// Writes only the ID and the newly encrypted password, leaving every other column
        /// unchanged.
        /// </summary>
        public bool UserChangePassword(CasUser user)
        {
            NpgsqlCommand m_Command = SetCommand("userchangepassword");
            NpgsqlParameter p1 = new NpgsqlParameter("p_pid", NpgsqlDbType.Varchar, 40); p1.Value = user.UserID;
            m_Command.Parameters.Add(p1);

            NpgsqlParameter p2 = new NpgsqlParameter("p_ppassword", NpgsqlDbType.Varchar, 100); p2.Value = CasEncryption.EncryptString(user.Password);
            m_Command.Parameters.Add(p2);

            return commandExecuteIntScalar(m_Command) > 0;
        }

        /// <summary>
        /// Copies a user row into the object. With decrypPwd true, a non-empty stored password is
        /// decrypted. If decryption throws CryptographicException, the exception is swallowed and
        /// Password keeps its prior value. An empty stored password leaves Password unset in that
        /// mode, while with decrypPwd false the raw stored text is copied as is.
        /// </summary>
        public void UserSetMembers(CasUser user, DataRow dr, bool decrypPwd)
        {
            user.UserID = dr["ID"].ToString();
            user.Username = dr["Username"].ToString();
            string password = dr["Password"].ToString();
            if (decrypPwd)
            {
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
            // CreationDate, IsActive and IsSystem are converted without a DBNull check, so a row
            // missing a value in any of them makes Convert throw.
            user.CreationDate = Convert.ToDateTime(dr["CreationDate"]);
            user.Active = Convert.ToBoolean(dr["IsActive"]);
            user.SystemUser = Convert.ToBoolean(dr["IsSystem"]);
            user.Email = dr["Email"].ToString();
            // Status and CityID are checked for DBNull but not for the column's existence, so
            // every source row must include both columns.
            if (dr["Status"] != DBNull.Value)
                user.Status = Convert.ToInt32(dr["Status"]);

            // CreatedBy becomes a new stub holding only the creator's ID; the creator's other
            // fields are not loaded.
            user.CreatedBy = new CasUser();
            user.CreatedBy.UserID = dr["CreatedBy"].ToString();
            if (dr["CityID"] != DBNull.Value)
                user.CityID = (short)Convert.ToInt16(dr["CityID"]);
            user.Address = dr["Address"].ToString();
            user.Phone = dr["Phone"].ToString();
            // These later columns are optional: a missing column or a DBNull value leaves the
            // property at its current value.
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
        /// Logs a user in by name and password. The password is encrypted first, so the routine
        /// gets the same form that UserAdd and UserChangePassword store. Returns null when no row
        /// matches or when an NpgsqlException is caught; otherwise the user comes back with the
        /// password decrypted.
        /// </summary>
        public CasUser UserGet(string username, string passowrd)
        {
            CasUser user = null;
            NpgsqlCommand m_Command = SetCommand("userbynamepassget");

            NpgsqlDataAdapter m_DataAdapter = new NpgsqlDataAdapter(m_Command);
            NpgsqlParameter p1 = new NpgsqlParameter("p_pusername", NpgsqlDbType.Varchar, 100); p1.Value = username;
            m_Command.Parameters.Add(p1);
            NpgsqlParameter p2 = new NpgsqlParameter("p_ppassword", NpgsqlDbType.Varchar, 100); p2.Value = CasEncryption.EncryptString(passowrd);
            m_Command.Parameters.Add(p2);

            DataTable allRows = new DataTable();
            try
            {
                nullsToDBNull(m_Command);
                m_DataAdapter.Fill(allRows);
                // The early return still runs the finally block, so the data items are disposed on
                // this path too.
                if (allRows.Rows.Count == 0)
                    return null;
                else
                {
                    user = new CasUser();
                    UserSetMembers(user, allRows.Rows[0], true);

                }
            }
            catch (NpgsqlException postgresqlException)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("GetUser - UserByNamePassGet: ", postgresqlException));
            }
            finally
            {
                disposeDataItems(m_Command, allRows, m_DataAdapter);
            }

            return user;
        }

        /// <summary>
        /// Same flow as the password lookup, but matched on the username alone.
        /// </summary>
        public CasUser UserGetByUserName(string username)
        {
            CasUser user = null;
            NpgsqlCommand m_Command = SetCommand("userbynameget");

            NpgsqlDataAdapter m_DataAdapter = new NpgsqlDataAdapter(m_Command);
            NpgsqlParameter p1 = new NpgsqlParameter("p_pusername", NpgsqlDbType.Varchar, 100); p1.Value = username;
            m_Command.Parameters.Add(p1);

            DataTable allRows = new DataTable();
            try
            {
                nullsToDBNull(m_Command);
                m_DataAdapter.Fill(allRows);
                if (allRows.Rows.Count == 0)
                    return null;
                else
                {
                    user = new CasUser();
                    UserSetMembers(user, allRows.Rows[0], true);

                }
            }
            catch (NpgsqlException postgresqlException)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("GetUser - UserByNameGet: ", postgresqlException));
            }
            finally
            {
                disposeDataItems(m_Command, allRows, m_DataAdapter);
            }

            return user;
        }

        /// <summary>
        /// Finds a user by email within one group and returns the first matching row. Null means
        /// either no match or a caught NpgsqlException.
        /// </summary>
        public CasUser UserGetByEmailAndGroup(string email, string groupID)
        {
            CasUser user = null;
            NpgsqlCommand m_Command = SetCommand("userbyemailandgroupget");

            NpgsqlDataAdapter m_DataAdapter = new NpgsqlDataAdapter(m_Command);
            NpgsqlParameter p1 = new NpgsqlParameter("p_pemail", NpgsqlDbType.Varchar, 100); p1.Value = email;
            m_Command.Parameters.Add(p1);
            NpgsqlParameter p2 = new NpgsqlParameter("p_pgroupid", NpgsqlDbType.Varchar, 40); p2.Value = groupID;
            m_Command.Parameters.Add(p2);

            DataTable allRows = new DataTable();
            try
            {
                nullsToDBNull(m_Command);
                m_DataAdapter.Fill(allRows);
                if (allRows.Rows.Count == 0)
                    return null;
                else
                {
                    user = new CasUser();
                    UserSetMembers(user, allRows.Rows[0], true);

                }
            }
            catch (NpgsqlException postgresqlException)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new ObmenoExceptionArg("GetUser - UserByEmailAndGroupGet: ", postgresqlException));
            }
            finally
            {
                disposeDataItems(m_Command, allRows, m_DataAdapter);
            }

            return user;
        }

        /// <summary>
        /// Loads one user by ID, or returns null when no row matches. NpgsqlException is not caught
        /// here and reaches the caller, as GroupGetUsers relies on.
        /// </summary>
        public CasUser UserGet(string ID)
        {
            NpgsqlCommand m_Command = SetCommand("userbyidget");

            NpgsqlDataAdapter m_DataAdapter = new NpgsqlDataAdapter(m_Command);
            NpgsqlParameter p1 = new NpgsqlParameter("p_pid", NpgsqlDbType.Varchar, 40); p1.Value = ID;
            m_Command.Parameters.Add(p1);

            DataTable allRows = new DataTable();
            CasUser user;
            try
            {
                nullsToDBNull(m_Command);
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
        /// Runs userdeleteall with no parameters and uses the same above-zero success test as the
        /// other writes.
        /// </summary>
        public bool UserDeleteAll()
        {
            NpgsqlCommand m_Command = SetCommand("userdeleteall");
            return commandExecuteIntScalar(m_Command) > 0;
        }

        /// <summary>
        /// Returns the groups the user belongs to, built from GroupSetMembers only, so their
        /// GroupUsers lists are not loaded. Any exception, including a null user, is swallowed, and
        /// the groups collected up to that point are returned.
        /// </summary>
        public CasGroupCollection UserMemberOf(CasUser user)
        {
            CasGroupCollection groups = new CasGroupCollection();

            NpgsqlCommand m_Command = SetCommand("usermemberof");
            DataTable allRows = new DataTable();
            // Starts as null so the finally block can run even if an exception is thrown before
            // the adapter is created.
            NpgsqlDataAdapter m_DataAdapter = null;
            try
            {
                NpgsqlParameter p1 = new NpgsqlParameter("p_puserid", NpgsqlDbType.Varchar, 40); p1.Value = user.UserID;
                m_Command.Parameters.Add(p1);

                m_DataAdapter = new NpgsqlDataAdapter(m_Command);
                nullsToDBNull(m_Command);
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

        #endregion

        #region Multiple Users

        /// <summary>
        /// Replaces allUsers with every user row, passwords decrypted, followed by
        /// CasStatics.AnonymousUser. No exception is caught here.
        /// </summary>
        public void UsersGetAll(CasUserCollection allUsers)
        {
            NpgsqlCommand m_Command = SetCommand("usergetall");
            NpgsqlDataAdapter m_DataAdapter = new NpgsqlDataAdapter(m_Command);

            DataTable allRows = new DataTable();

            m_DataAdapter.Fill(allRows);

            // Clear runs only after Fill succeeds, so a failing query leaves the caller's
            // collection unchanged.
            allUsers.Clear();
            foreach (DataRow dr in allRows.Rows)
            {
                CasUser user = new CasUser();
                UserSetMembers(user, dr, true);
                allUsers.Add(user);
                user.IsAdded = false;
            }
            // The anonymous user is appended after all database users; the same shared instance is
            // added on each call, with its IsAdded flag cleared.
            allUsers.Add(CasStatics.AnonymousUser);
            CasStatics.AnonymousUser.IsAdded = false;

            disposeDataItems(m_Command, allRows, m_DataAdapter);
        }

        #endregion
    }
}
