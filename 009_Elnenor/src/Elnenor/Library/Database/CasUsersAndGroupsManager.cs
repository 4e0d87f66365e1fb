/*
 * Keeps users and groups in a DataSet read from an encrypted XML file, and writes the whole
 * DataSet back to that file after every change. The constructor and ReLoadDataset decrypt the file
 * with CasEncryption and read it into m_dsUsrGrp. Each changing method edits rows in memory, calls
 * AcceptChanges, then calls SaveDocument to encrypt and overwrite the source file. After a
 * successful save, the user add, edit and delete methods log an action on the owner project's
 * database. Groups are stored flat, as one GROUP row per member sharing GroupID, GroupName and
 * Description. ContainsUserID, ContainsGroup and ContainsGroupID read the file on disk again
 * rather than the in-memory DataSet.
 */
#region Using Directives

using System;
using System.Xml;
using System.Data;
using System.IO;

using Elnenor.Library.Enums;
using Elnenor.Library;

#endregion Using Directives


namespace Elnenor.Library.Database
{
    /// <summary>
    /// This class manages the XML based authentication model.
    /// </summary>
    public class CasUsersAndGroupsManager
    {
        #region Data Members

        /// <summary>
        /// Path of the encrypted XML file. It is read by the constructor, ReLoadDataset(), the
        /// XPath lookups and AddExistingGroup, and it is overwritten by every SaveDocument call.
        /// </summary>
        private string m_strSource;
        /// <summary>
        /// In-memory copy of the file with the USER and GROUP tables; AddUser and AddGroup create a
        /// table on first use if it is absent. It stays null when the file did not exist at
        /// construction.
        /// </summary>
        private DataSet m_dsUsrGrp;

        /// <summary>
        /// The Database of this project receives an AddAction entry after a successful user add,
        /// edit or soft delete; the group methods log nothing.
        /// </summary>
        private MLProject m_Project;

        //The value is only temporary and its true when the method
        //UpdateGroup is called
        private bool isBeingUpdated;
        /// <summary>
        /// Localized texts filled once by LoadLanguageText in the constructor; the user texts are
        /// passed as the description of the matching logged action.
        /// </summary>
        private string strLangUserDeleted;
        private string strLangUserAdded;
        private string strLangUserEdited;
        private string strLangGroupAdded;
        private string strLangGroupDeleted;
        private string strLangGroupEdited;
        #endregion


        #region Constructor
        /// <summary>
        /// The language texts are loaded before the file is read. The path is stored even when no
        /// file exists at it; in that case m_dsUsrGrp stays null until ReLoadDataset finds a file.
        /// </summary>
        public CasUsersAndGroupsManager(string _filePath, MLProject ownerProject)
        {

            m_Project = ownerProject;
            LoadLanguageText();

            m_strSource = _filePath;
            if (File.Exists(m_strSource))
            {
                // WriteXml in SaveDocument uses this name as the root element, and the XPath
                // lookups start from /UsersAndGroups.
                m_dsUsrGrp = new DataSet("UsersAndGroups");
                // DecryptXMLFile yields an XML node, which XmlNodeReader hands to ReadXml; a
                // schema saved by SaveDocument is read back with the data.
                m_dsUsrGrp.ReadXml(new System.Xml.XmlNodeReader(CasEncryption.DecryptXMLFile(m_strSource)));
            }


        }

        #endregion


        #region Properties

        /// <summary>
        /// Setting the path does not reload anything. The next save writes to the new path, and the
        /// XPath lookups read from it.
        /// </summary>
        public string Source
        {
            get
            {
                return m_strSource;
            }
            set
            {
                m_strSource = value;
            }
        }

        public MLProject OwnerProject
        {
            get
            {
                return m_Project;
            }
            set
            {
                m_Project = value;
            }
        }


        #endregion


        #region User and Groups Description Functions
        /// <summary>
        /// Replaces the DataSet with the contents of another file but leaves m_strSource unchanged,
        /// so later saves still go to the old source. If the file is missing, the current DataSet
        /// is kept.
        /// </summary>
        public void ReLoadDataset(string strFilePath)
        {

            if (File.Exists(strFilePath))
            {
                m_dsUsrGrp = new DataSet("UsersAndGroups");
                m_dsUsrGrp.ReadXml(new System.Xml.XmlNodeReader(CasEncryption.DecryptXMLFile(strFilePath)));

            }

        }

        /// <summary>
        /// Re-reads the source file; AddExistingGroup calls this after saving its own separate
        /// DataSet so the two stay in step.
        /// </summary>
        public void ReLoadDataset()
        {
            if (File.Exists(m_strSource))
            {
                m_dsUsrGrp = new DataSet("UsersAndGroups");
                m_dsUsrGrp.ReadXml(new System.Xml.XmlNodeReader(CasEncryption.DecryptXMLFile(m_strSource)));

            }

        }




        /// <summary>
        /// Every text is taken from the "AddAction" section of CasLang.
        /// </summary>
        void LoadLanguageText()
        {
            strLangUserAdded = CasLang.GetStatement("AddAction", "UserAdded");
            strLangUserDeleted = CasLang.GetStatement("AddAction", "UserDeleted");
            strLangUserEdited = CasLang.GetStatement("AddAction", "UserEdited");
            strLangGroupAdded = CasLang.GetStatement("AddAction", "GroupAdded");
            strLangGroupDeleted = CasLang.GetStatement("AddAction", "GroupDeleted");
            strLangGroupEdited = CasLang.GetStatement("AddAction", "GroupEdited");

        }



        //Saves DataSet, with its schema: a column that is empty in every row still reads back
        private bool SaveDocument(DataSet dsDocument)
        {
            // EncryptXMLFile takes an XmlDocument, so the DataSet is serialized to a string and
            // parsed back into one.
            XmlDocument doc = new XmlDocument();
            StringWriter writer = new StringWriter();
            dsDocument.WriteXml(writer, XmlWriteMode.WriteSchema);
            doc.LoadXml(writer.ToString());

            // The result decides in each caller whether an action is logged and whether true is
            // returned.
            return CasEncryption.EncryptXMLFile(doc, m_strSource);
        }

        //Escapes a value used inside a quoted filter expression
        private static string EscapeFilterValue(string value)
        {
            // DataTable.Select expressions end a quoted string at a single quote, so doubling it
            // keeps it literal: it's becomes it''s. Null passes through, and "UserID='" + null +
            // "'" gives UserID='', which matches only empty values.
            return value == null ? null : value.Replace("'", "''");
        }


        #region User Functions
        /// <summary>
        /// Returns every USER row, including users whose Deleted value is true. An empty collection
        /// is returned when there is no USER table.
        /// </summary>
        public CasUserCollection ListAllUsers()
        {
            CasUserCollection users = new CasUserCollection();



            if (m_dsUsrGrp.Tables["USER"] != null)
            {

                foreach (DataRow dr in m_dsUsrGrp.Tables["USER"].Rows)
                {
                    CasUser user = new CasUser();

                    user.UserID = dr["UserID"].ToString();
                    user.Username = dr["UserName"].ToString();

                    user.Password = dr["Password"].ToString();
                    // Columns created by AddUser are strings, so the number is parsed back from
                    // text; an empty value makes Convert.ToInt32 throw FormatException.
                    user.SecurityLevel = (CasSecurityLevel)Convert.ToInt32(dr["SecurityLevel"].ToString());
                    user.FullName = dr["FullName"].ToString();

                    user.DomainName = dr["DomainName"].ToString();
                    user.Description = dr["Description"].ToString();
                    user.Department = dr["Department"].ToString();

                    user.Notes = dr["Notes"].ToString();
                    // Booleans are stored as the text "True" or "False" and parsed back here.
                    user.Active = Convert.ToBoolean(dr["Active"].ToString());
                    user.SystemUser = Convert.ToBoolean(dr["System"].ToString());

                    users.Add(user);
                    // Cleared after the user is put in the collection, so every user returned here
                    // has IsAdded false.
                    user.IsAdded = false;
                }
            }


            return users;

        }

        /// <summary>
        /// A username held by a user that is not soft-deleted is refused with a message box and
        /// false; a name that only belongs to deleted users may be reused. The USER table must
        /// exist or be creatable, which needs m_dsUsrGrp to be loaded.
        /// </summary>
        public bool AddUser(CasUser newUser)
        {
            if (ContainsUser(newUser.Username))
            {
                Elnenor.MAM.Services.ServiceLocator.GetService<Elnenor.MAM.UI.IUserInterfaceService>().MessageBox.Show(CasLang.GetStatement("General", "AlertUserExists"));
                return false;
            }
            if (m_dsUsrGrp.Tables["USER"] == null)
            {
                // Columns.Add with only a name creates string columns, so every value assigned
                // below is stored as text.
                m_dsUsrGrp.Tables.Add(new DataTable("USER"));
                m_dsUsrGrp.Tables["USER"].Columns.Add("UserID");
                m_dsUsrGrp.Tables["USER"].Columns.Add("UserName");
                m_dsUsrGrp.Tables["USER"].Columns.Add("Password");
                m_dsUsrGrp.Tables["USER"].Columns.Add("SecurityLevel");
                m_dsUsrGrp.Tables["USER"].Columns.Add("FullName");
                m_dsUsrGrp.Tables["USER"].Columns.Add("DomainName");
                m_dsUsrGrp.Tables["USER"].Columns.Add("Description");
                m_dsUsrGrp.Tables["USER"].Columns.Add("Department");
                m_dsUsrGrp.Tables["USER"].Columns.Add("Notes");
                m_dsUsrGrp.Tables["USER"].Columns.Add("Active");
                m_dsUsrGrp.Tables["USER"].Columns.Add("System");
                m_dsUsrGrp.Tables["USER"].Columns.Add("Deleted");
                m_dsUsrGrp.Tables["USER"].Columns.Add("CreationDate");
                m_dsUsrGrp.Tables["USER"].Columns.Add("CreatedBy");

            }

            DataRow drNew = m_dsUsrGrp.Tables["USER"].NewRow();
            // The new GUID is written into the caller's object as well, so the caller can see the
            // ID that was assigned.
            newUser.UserID = Guid.NewGuid().ToString();
            drNew["UserID"] = newUser.UserID;
            drNew["UserName"] = newUser.Username;
            drNew["Password"] = newUser.Password;
            drNew["SecurityLevel"] = (int)newUser.SecurityLevel;
            drNew["FullName"] = newUser.FullName;
            drNew["DomainName"] = newUser.DomainName;
            drNew["Description"] = newUser.Description;
            drNew["Department"] = newUser.Department;
            drNew["Notes"] = newUser.Notes;
            // A bool stored in a string column becomes "True" or "False", the text that
            // GetUser(username, password) filters on.
            drNew["Active"] = newUser.Active;
            drNew["System"] = newUser.SystemUser;
            drNew["Deleted"] = newUser.Deleted;
            drNew["CreationDate"] = newUser.CreationDate;
            // CreatedBy must be set, because its UserID is read here.
            drNew["CreatedBy"] = newUser.CreatedBy.UserID;

            m_dsUsrGrp.Tables["USER"].Rows.Add(drNew);
            // If SaveDocument then fails, the row stays in memory and false is returned, with
            // nothing logged.
            m_dsUsrGrp.AcceptChanges();
            if (SaveDocument(m_dsUsrGrp))
            {
                //Add action
                OwnerProject.Database.AddAction(CasActionGroup.Users, newUser.Username, CasActionType.UserAdd,strLangUserAdded);
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Finds the user by UserID and changes only the first matching row. Deleted, CreationDate
        /// and CreatedBy are left as they were. The USER table must exist.
        /// </summary>
        public bool UpdateUser(CasUser user)
        {
            DataRow[] drs = m_dsUsrGrp.Tables["USER"].Select("UserID='" + EscapeFilterValue(user.UserID) + "'");

            if (drs.Length == 0)
            {
                return false;
            }

            drs[0]["UserName"] = user.Username;
            drs[0]["Password"] = user.Password;
            drs[0]["SecurityLevel"] = (int)user.SecurityLevel;
            drs[0]["FullName"] = user.FullName;
            drs[0]["DomainName"] = user.DomainName;
            drs[0]["Description"] = user.Description;
            drs[0]["Department"] = user.Department;
            drs[0]["Notes"] = user.Notes;
            drs[0]["Active"] = user.Active;
            drs[0]["System"] = user.SystemUser;

            m_dsUsrGrp.AcceptChanges();


            if (SaveDocument(m_dsUsrGrp))
            {
                OwnerProject.Database.AddAction(CasActionGroup.Users, user.Username, CasActionType.UserEdit, strLangUserEdited);
                return true;
            }
            else
            {
                return false;
            }
        }

        //Actually this function removes the user datarows from the dataset
        public bool RemoveUser(CasUser user)
        {
            //Delete user
            DataRow[] drs = m_dsUsrGrp.Tables["USER"].Select("UserID='" + EscapeFilterValue(user.UserID) + "'");

            if (drs.Length == 0)
            {
                return false;
            }

            // Removes the row for good, unlike DeleteUser, and logs no action.
            drs[0].Delete();

            //Delete user groups
            if (m_dsUsrGrp.Tables["GROUP"] != null)
            {
                // Every GROUP row that links this user.
                DataRow[] drGroups = m_dsUsrGrp.Tables["GROUP"].Select("UserID='" + EscapeFilterValue(user.UserID) + "'");

                // A group the user was the last member of stays, as a group with no members.
                for (int i = 0, j = drGroups.Length; i < j; i++)
                {
                    // Select skips rows already marked deleted, so the count drops as the loop
                    // deletes. Example: group G has rows for users A and B; removing A counts 2
                    // and deletes A's row. Removing B later counts 1, so B's row keeps the group
                    // with an empty UserID.
                    if (m_dsUsrGrp.Tables["GROUP"].Select("GroupID='" + EscapeFilterValue(drGroups[i]["GroupID"].ToString()) + "'").Length > 1)
                        drGroups[i].Delete();
                    else
                        drGroups[i]["UserID"] = "";
                }
            }

            m_dsUsrGrp.AcceptChanges();

            return SaveDocument(m_dsUsrGrp);
        }

        //Marks the user as deleted
        public bool DeleteUser(CasUser user)
        {
            DataRow[] drs = m_dsUsrGrp.Tables["USER"].Select("UserID='" + EscapeFilterValue(user.UserID) + "'");

            if (drs.Length == 0)
            {
                return false;
            }

            drs[0]["Deleted"] = true;


            m_dsUsrGrp.AcceptChanges();


            if (SaveDocument(m_dsUsrGrp))
            {
                OwnerProject.Database.AddAction(CasActionGroup.Users, user.Username, CasActionType.UserDelete, strLangUserDeleted);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the given value as it is. Returns false if the ID is unknown, and logs no action.
        /// </summary>
        public bool ChangeUserPassword(string strUserID, string strNewPassword)
        {
            DataRow[] drs = m_dsUsrGrp.Tables["USER"].Select("UserID='" + EscapeFilterValue(strUserID) + "'");

            if (drs.Length == 0)
            {
                return false;
            }


            drs[0]["Password"] = strNewPassword;

            m_dsUsrGrp.AcceptChanges();

            return SaveDocument(m_dsUsrGrp);

        }

        /// <summary>
        /// Returns true when at least one row with this name is not marked deleted. Example: two
        /// "ann" rows, one deleted and one not, give true. No USER table gives false.
        /// </summary>
        public bool ContainsUser(string strUsername)
        {


            if (m_dsUsrGrp.Tables["USER"] == null)
            {
                return false;
            }

            DataRow[] drs = m_dsUsrGrp.Tables["USER"].Select("Username='" + EscapeFilterValue(strUsername) + "'");
            //Check Deleted Is True
            if (drs.Length == 0)
            {
                return false;
            }
            else
            {
                foreach (DataRow dr in drs)
                {
                    if (!(Convert.ToBoolean(dr["Deleted"])))
                    {
                        return true;
                    }
                }


                return false;
            }

        }

        /// <summary>
        /// Reads the saved file, not the DataSet, and compares each UserID with exact string
        /// equality. Soft-deleted users count as present.
        /// </summary>
        public bool ContainsUserID(string strUserID)
        {
            System.Xml.XPath.XPathDocument myXPathDoc = new System.Xml.XPath.XPathDocument(new System.Xml.XmlNodeReader(CasEncryption.DecryptXMLFile(m_strSource)));
            System.Xml.XPath.XPathNavigator myNavigator = myXPathDoc.CreateNavigator();

            System.Xml.XPath.XPathNodeIterator myNodeIterator = myNavigator.Select("/UsersAndGroups/USER/UserID");
            while (myNodeIterator.MoveNext())
            {
                if (myNodeIterator.Current.Value.Equals(strUserID))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Matches name and password exactly, and only on rows whose text is Deleted='False' and
        /// Active='True'. It returns null when there is no match.
        /// </summary>
        public CasUser GetUser(string strUsername, string strPassword)
        {

            DataRow[] drs = m_dsUsrGrp.Tables["USER"].Select("UserName='" + EscapeFilterValue(strUsername) + "' AND Password='" + EscapeFilterValue(strPassword) + "' AND Deleted='False' AND Active='True'");

            if (drs.Length == 0)
            {
                return null;
            }

            CasUser user = new CasUser();

            user.UserID = drs[0]["UserID"].ToString();
            // Name and password come from the arguments. Department, Notes, Active and the other
            // fields not copied here keep their CasUser defaults.
            user.Username = strUsername;
            user.Password = strPassword;
            user.FullName = drs[0]["FullName"].ToString();
            user.DomainName = drs[0]["DomainName"].ToString();
            user.Description = drs[0]["Description"].ToString();
            user.SecurityLevel = (CasSecurityLevel)Convert.ToInt32(drs[0]["SecurityLevel"].ToString());

            return user;

        }

        /// <summary>
        /// Looks the user up by ID whatever its Deleted or Active value, and returns null for an
        /// unknown ID.
        /// </summary>
        public CasUser GetUser(string strUserID)
        {

            DataRow[] drs = m_dsUsrGrp.Tables["USER"].Select("UserID='" + EscapeFilterValue(strUserID) + "'");

            if (drs.Length == 0)
            {
                return null;
            }

            CasUser user = new CasUser();

            user.UserID = drs[0]["UserID"].ToString();
            user.Username = drs[0]["UserName"].ToString();
            user.Password = drs[0]["Password"].ToString();
            user.SecurityLevel = (CasSecurityLevel)Convert.ToInt32(drs[0]["SecurityLevel"].ToString());
            user.FullName = drs[0]["FullName"].ToString();

            user.DomainName = drs[0]["DomainName"].ToString();
            user.Description = drs[0]["Description"].ToString();
            user.Department = drs[0]["Department"].ToString();

            user.Notes = drs[0]["Notes"].ToString();
            // The stored date text is parsed with Convert.ToDateTime; an empty value throws
            // FormatException.
            user.CreationDate = Convert.ToDateTime(drs[0]["CreationDate"].ToString());
            user.Active = Convert.ToBoolean(drs[0]["Active"].ToString());
            user.SystemUser = Convert.ToBoolean(drs[0]["System"].ToString());

            return user;

        }
        #endregion


        #region Group Functions
        /// <summary>
        /// Builds one CasGroup per distinct GroupID, each filled by GetGroup, in the order the IDs
        /// first appear.
        /// </summary>
        public CasGroupCollection ListAllGroups()
        {
            CasGroupCollection groups = new CasGroupCollection();



            if (m_dsUsrGrp.Tables["GROUP"] != null)
            {
                CasGroup group = new CasGroup();
                string currentID = null;

                foreach (DataRow dr in m_dsUsrGrp.Tables["GROUP"].Rows)
                {

                    // currentID skips rows that follow a row of the same group; the collection
                    // lookup skips an ID seen earlier. Example: rows G1, G1, G2, G1 add G1 and G2,
                    // skipping the second G1 by currentID and the last G1 by the lookup.
                    if (!dr["GroupID"].ToString().Equals(currentID))
                        if (groups[dr["GroupID"].ToString()] == null)
                        {

                            currentID = dr["GroupID"].ToString();

                            CasGroup tmpGrp = new CasGroup();
                            tmpGrp = GetGroup(currentID);

                            groups.Add(tmpGrp);
                            tmpGrp.IsAdded = false;
                        }
                }

            }

            return groups;
        }

        /// <summary>
        /// A name already in the saved file throws an Exception rather than returning false. The
        /// new GUID is written back into the caller's object. No action is logged.
        /// </summary>
        public bool AddGroup(CasGroup newGroup)
        {

            if (ContainsGroup(newGroup.GroupName))
            {

                throw new Exception("This Group Name Already exits");
            }
            else
            {
                newGroup.GroupID = Guid.NewGuid().ToString();

            }

            if (m_dsUsrGrp.Tables["GROUP"] == null)
            {
                m_dsUsrGrp.Tables.Add(new DataTable("GROUP"));
                m_dsUsrGrp.Tables["GROUP"].Columns.Add("GroupID");
                m_dsUsrGrp.Tables["GROUP"].Columns.Add("GroupName");
                m_dsUsrGrp.Tables["GROUP"].Columns.Add("Description");
                m_dsUsrGrp.Tables["GROUP"].Columns.Add("UserID");



            }

            // A group with no members is kept as one row with an empty UserID.
            for (int i = 0; i < Math.Max(1, newGroup.GroupUsers.Count); i++)
            {
                DataRow drNew = m_dsUsrGrp.Tables["GROUP"].NewRow();
                drNew["GroupID"] = newGroup.GroupID;
                drNew["GroupName"] = newGroup.GroupName;
                // A null description is stored as an empty string.
                drNew["Description"] = (newGroup.Description == null ? "" : newGroup.Description);
                // Example: two members give two rows, one per UserID; no members gives one row
                // with UserID "".
                drNew["UserID"] = i < newGroup.GroupUsers.Count ? newGroup.GroupUsers[i].UserID : "";

                m_dsUsrGrp.Tables["GROUP"].Rows.Add(drNew);
            }


            m_dsUsrGrp.AcceptChanges();

            if (SaveDocument(m_dsUsrGrp))
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        //This method copy the wanted group from an existing one.
        public bool AddExistingGroup(CasGroup newGroup)
        {


            // Without a source file there is nothing to add to, so false is returned.
            if (!File.Exists(m_strSource))
            {
                return false;
            }



            //Loads the dataset
            DataSet dsGroup = new DataSet();
            dsGroup.ReadXml(new System.Xml.XmlNodeReader(CasEncryption.DecryptXMLFile(m_strSource)));

            //Creates tables if there is no any
            if (dsGroup.Tables["GROUP"] == null)
            {
                dsGroup.Tables.Add(new DataTable("GROUP"));
                dsGroup.Tables["GROUP"].Columns.Add("GroupID");
                dsGroup.Tables["GROUP"].Columns.Add("GroupName");
                dsGroup.Tables["GROUP"].Columns.Add("Description");
                dsGroup.Tables["GROUP"].Columns.Add("UserID");
            }

            for (int i = 0; i < Math.Max(1, newGroup.GroupUsers.Count); i++)
            {
                DataRow drNew = dsGroup.Tables["GROUP"].NewRow();
                drNew["GroupID"] = newGroup.GroupID;
                drNew["GroupName"] = newGroup.GroupName;
                drNew["Description"] = newGroup.Description;
                drNew["UserID"] = i < newGroup.GroupUsers.Count ? newGroup.GroupUsers[i].UserID : "";

                dsGroup.Tables["GROUP"].Rows.Add(drNew);
            }

            dsGroup.AcceptChanges();

            // The manager's own DataSet reads the file again, so that it holds the group and a
            // later save does not write it without.
            bool saved = SaveDocument(dsGroup);
            ReLoadDataset();
            return saved;

        }


        /// <summary>
        /// Deletes every row of the group, members and placeholder alike. Returns false when there
        /// is no GROUP table or no row with that ID.
        /// </summary>
        public bool RemoveGroup(CasGroup group)
        {
            if (m_dsUsrGrp.Tables["GROUP"] == null)
            {
                return false;
            }

            DataRow[] drs = m_dsUsrGrp.Tables["GROUP"].Select("GroupID='" + EscapeFilterValue(group.GroupID) + "'");
            int count = drs.Length;

            if (count == 0)
            {
                return false;
            }

            for (int i = 0; i < count; i++)
            {
                drs[i].Delete();
            }

            m_dsUsrGrp.AcceptChanges();

            if (SaveDocument(m_dsUsrGrp))
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Replaces the group by removing all its rows and adding them again from the given object,
        /// keeping its GroupID.
        /// </summary>
        public bool UpdateGroup(CasGroup group)
        {
            isBeingUpdated = true;
            bool dummy = RemoveGroup(group);
            isBeingUpdated = false;

            // If RemoveGroup fails, the && stops AddExistingGroup from running. If
            // AddExistingGroup fails, the removal already saved to the file stays.
            if (dummy && AddExistingGroup(group))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Checks the saved file with exact, case-sensitive string equality against every GROUP
        /// row's name. AddGroup uses this check to refuse duplicates.
        /// </summary>
        public bool ContainsGroup(string strGroupName)
        {
            System.Xml.XPath.XPathDocument myXPathDoc = new System.Xml.XPath.XPathDocument(new System.Xml.XmlNodeReader(CasEncryption.DecryptXMLFile(m_strSource)));
            System.Xml.XPath.XPathNavigator myNavigator = myXPathDoc.CreateNavigator();

            System.Xml.XPath.XPathNodeIterator myNodeIterator = myNavigator.Select("/UsersAndGroups/GROUP/GroupName");
            while (myNodeIterator.MoveNext())
            {
                if (myNodeIterator.Current.Value.Equals(strGroupName))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same saved-file check as ContainsGroup, but on GroupID.
        /// </summary>
        public bool ContainsGroupID(string strGroupID)
        {
            System.Xml.XPath.XPathDocument myXPathDoc = new System.Xml.XPath.XPathDocument(new System.Xml.XmlNodeReader(CasEncryption.DecryptXMLFile(m_strSource)));
            System.Xml.XPath.XPathNavigator myNavigator = myXPathDoc.CreateNavigator();

            System.Xml.XPath.XPathNodeIterator myNodeIterator = myNavigator.Select("/UsersAndGroups/GROUP/GroupID");
            while (myNodeIterator.MoveNext())
            {
                if (myNodeIterator.Current.Value.Equals(strGroupID))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Name and description come from the first row; members come from all the rows with the
        /// group's ID. The GROUP table must exist. An unknown ID gives null.
        /// </summary>
        public CasGroup GetGroup(string strGroupID)
        {
            DataRow[] drs = m_dsUsrGrp.Tables["GROUP"].Select("GroupID='" + EscapeFilterValue(strGroupID) + "'");

            if (drs.Length == 0)
            {
                return null;
            }

            CasGroup group = new CasGroup();

            group.GroupID = drs[0]["GroupID"].ToString();
            group.GroupName = drs[0]["GroupName"].ToString();
            group.Description = drs[0]["Description"].ToString();



            CasUserCollection groupUsers = new CasUserCollection();
            foreach (DataRow dr in drs)
            {
                // Rows with an empty UserID are placeholders that keep a group with no members, so
                // they add no user.
                if (dr["UserID"].ToString().Length == 0)
                    continue;
                CasUser user = new CasUser();
                // GetUser by ID also returns soft-deleted users, so such users still show as
                // members.
                user = GetUser(dr["UserID"].ToString());
                groupUsers.Add(user);
            }
            group.GroupUsers = groupUsers;

            return group;

        }

        #endregion

        #endregion

    }

}
