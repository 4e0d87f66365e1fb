/*
 * Tests that the field, category and users-and-groups managers load XML files, save their changes
 * and give a new manager the same data. Each test instance works in its own temporary folder.
 * WriteTable builds the starting files with their schema. EmptyUsersFile creates an encrypted
 * users file with an empty root. The project carries a mocked database, so actions a manager logs
 * can be verified. Every test makes its changes through one manager, then builds a second manager
 * on the same path and reads the result back through it.
 */
using System;
using System.Data;
using System.IO;
using Elnenor.Library;
using Elnenor.Library.Database;
using Elnenor.Library.Enums;
using Moq;
using Xunit;

namespace Elnenor.Tests
{
    /// <summary>
    /// The managers that keep fields, categories and users in XML files of their own (projects
    /// with no database server): each loads its file, saves a change and a new manager reads it.
    /// </summary>
    public class XmlFileManagerTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps each test's files apart; Dispose removes the folder with
        /// everything in it.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "elnenor_xml_" + Guid.NewGuid().ToString("N"));
        private readonly Mock<ICasProjectDatabase> m_Database = new Mock<ICasProjectDatabase>();
        /// <summary>
        /// Shared with the managers that take a project: the field manager and the users-and-groups
        /// manager.
        /// </summary>
        private readonly MLProject m_Project = new MLProject();

        public XmlFileManagerTests()
        {
            Directory.CreateDirectory(m_Folder);
            // The mock stands in for the database, so calls such as AddAction succeed without a
            // server and can be checked later.
            m_Project.Database = m_Database.Object;
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        /// <summary>A file holding one table with its schema, as the managers write it.</summary>
        private string WriteTable(string file, string table, string[] columns, params object[][] rows)
        {
            // Columns are added without a type, so they hold strings. Each row must give its
            // values in column order and no more of them than there are columns. WriteSchema
            // stores the schema in the file, so a reader gets the same table and columns.
            DataSet ds = new DataSet();
            DataTable t = ds.Tables.Add(table);
            foreach (string column in columns)
                t.Columns.Add(column);
            foreach (object[] row in rows)
                t.Rows.Add(row);
            string path = Path.Combine(m_Folder, file);
            ds.WriteXml(path, XmlWriteMode.WriteSchema);
            return path;
        }

        [Fact]
        public void FieldManagerLoadsAndSavesItsFile()
        {
            string[] columns = { "ID", "GUID", "ParentID", "Name", "DisplayName", "Description", "Type", "ControlType", "IsDefault", "Visible", "ReadOnly", "DefaultValues", "ObjectsApplied" };
            // The root has ParentID 0 and the group hangs under it; the root row is the only one
            // marked IsDefault.
            string path = WriteTable("fields.xml", CasStatics.FIELDS_EXPORT_NAME, columns,
                new object[] { 1000, "root", 0, "Root", "Root", "", (int)CasFieldType.Group, 0, true, true, false, null, null },
                new object[] { 1001, "group", 1000, "Group", "Group", "", (int)CasFieldType.Group, 0, false, true, false, null, null });
            // An empty table with the same schema serves as the history file.
            string history = WriteTable("history.xml", CasStatics.FIELDS_EXPORT_NAME, columns);

            CasFieldManager manager = new CasFieldManager(m_Project, path, history);
            CasField root = manager.GetRootField();
            // Title is created as a child of the root (1000) and moved under the group (1001)
            // below.
            CasField title = new CasField { ID = 1002, ParentFieldID = 1000, Name = "Title", DisplayName = "Title", Type = CasFieldType.String };
            Assert.True(manager.AddField(title));
            // Adding a field must log a FieldAdd action named after the field on the project's
            // database.
            m_Database.Verify(d => d.AddAction(CasActionGroup.MediaLogic, "Title", CasActionType.FieldAdd, It.IsAny<string>()));
            manager.AddFieldToHistory(title);
            // Only the target's ID is set, so the move is expected to locate the parent by ID.
            Assert.True(manager.MoveField(title, new CasField { ID = 1001 }));

            CasFieldManager reread = new CasFieldManager(m_Project, path, history);
            // Fills the root read through the first manager with the tree from the second
            // manager's file, which proves the move was saved.
            reread.GetAllFields(root);
            Assert.Equal("Group", root.ChildFields[0].Name);
            Assert.Equal("Title", root.ChildFields[0].ChildFields[0].Name);
            Assert.Equal("Title", reread.GetFieldFromHistory("1002").Name);
        }

        [Fact]
        public void CategoryManagerLoadsAndSavesItsFile()
        {
            // Left and Right nest: Sport's 3–4 lies inside News's 2–5, which lies inside All's
            // 1–6.
            string path = WriteTable("categories.xml", CasStatics.CATEGORIES_EXPORT_NAME, new[] { "ID", "GUID", "ParentID", "Name", "Description", "IsImported", "Left", "Right" },
                new object[] { 1, "root", 0, "All", "", false, 1, 6 },
                new object[] { 2, "news", 1, "News", "", false, 2, 5 },
                new object[] { 3, "sport", 2, "Sport", "", false, 3, 4 });

            CasCategoryManager manager = new CasCategoryManager(path);
            CasCategory root = manager.GetRootCategory();
            Assert.True(manager.AddCategory(new CasCategory { ID = 4, Name = "Weather", ParentCategory = root }));
            CasCategory news = manager.GetCategory("2");
            news.Name = "Headlines";
            Assert.True(manager.UpdateCategory(news));
            // Sport is News's only child, so News ends up with no children.
            Assert.True(manager.DeleteCategory(manager.GetCategory("3")));

            CasCategoryManager reread = new CasCategoryManager(path);
            root = reread.GetRootCategory();
            reread.GetAllCategories(root);
            // The renamed News keeps its place before the newly added Weather.
            Assert.Equal(new[] { "Headlines", "Weather" }, new[] { root.ChildCategories[0].Name, root.ChildCategories[1].Name });
            Assert.Empty(root.ChildCategories[0].ChildCategories);
            // Three categories are still in the table (All, Headlines, Weather) and the root's
            // Right stays 6, two numbers per category.
            Assert.Equal(6, Convert.ToInt32(reread.CategoriesTable.Select("ID='1'")[0]["Right"]));
        }

        [Fact]
        public void UsersAndGroupsManagerKeepsAnEncryptedFile()
        {
            string path = EmptyUsersFile();
            CasUsersAndGroupsManager manager = new CasUsersAndGroupsManager(path, m_Project);
            // An empty CasUser stands as the creator of the first user.
            CasUser admin = new CasUser { Username = "admin", Password = "secret", CreatedBy = new CasUser() };
            CasUser editor = new CasUser { Username = "editor", Password = "pw", CreatedBy = admin };
            Assert.True(manager.AddUser(admin));
            Assert.True(manager.AddUser(editor));
            CasGroup group = new CasGroup { GroupName = "Editors" };
            group.GroupUsers.Add(admin);
            Assert.True(manager.AddGroup(group));
            // The same group object gains a second member after it has been added, so UpdateGroup
            // must store the new membership.
            group.GroupUsers.Add(editor);
            Assert.True(manager.UpdateGroup(group));
            Assert.Equal(2, manager.GetGroup(group.GroupID).GroupUsers.Count);
            editor.FullName = "An Editor";
            Assert.True(manager.UpdateUser(editor));
            CasUser leaver = new CasUser { Username = "leaver", Password = "pw", CreatedBy = admin };
            // && makes DeleteUser run only if AddUser succeeded.
            Assert.True(manager.AddUser(leaver) && manager.DeleteUser(leaver));
            admin.Active = false;
            Assert.True(manager.UpdateUser(admin));

            // The username must not appear in plain text, which shows the file is stored
            // encrypted. The check is case-sensitive, so the group name "Editors" does not trip
            // it.
            Assert.DoesNotContain("editor", File.ReadAllText(path));
            CasUsersAndGroupsManager reread = new CasUsersAndGroupsManager(path, m_Project);
            Assert.Equal("An Editor", reread.GetUser("editor", "pw").FullName);
            // a deleted or an inactive user does not log in
            Assert.Null(reread.GetUser("leaver", "pw"));
            // The right password still yields null because admin was set inactive.
            Assert.Null(reread.GetUser("admin", "secret"));
            Assert.True(reread.ContainsGroup("Editors"));
            // Deleting a user and deactivating admin do not change the group's two members.
            Assert.Equal(2, reread.ListAllGroups()[0].GroupUsers.Count);
        }

        [Fact]
        public void UsersAndGroupsManagerKeepsAGroupWithNoMembers()
        {
            string path = EmptyUsersFile();
            CasUsersAndGroupsManager manager = new CasUsersAndGroupsManager(path, m_Project);
            CasUser admin = new CasUser { Username = "admin", Password = "secret", CreatedBy = new CasUser() };
            Assert.True(manager.AddUser(admin));

            CasGroup newcomers = new CasGroup { GroupName = "Newcomers" };
            Assert.True(manager.AddGroup(newcomers));
            // a group whose last member is taken off stays as well
            CasGroup editors = new CasGroup { GroupName = "Editors" };
            editors.GroupUsers.Add(admin);
            Assert.True(manager.AddGroup(editors));
            // Clearing every member and updating must keep the group itself.
            editors.GroupUsers.Clear();
            Assert.True(manager.UpdateGroup(editors));
            // and one whose last member is removed
            CasUser guest = new CasUser { Username = "guest", Password = "pw", CreatedBy = admin };
            CasGroup guests = new CasGroup { GroupName = "Guests" };
            guests.GroupUsers.Add(guest);
            // RemoveUser takes out guest, the only member of Guests, and the group is still
            // expected to be kept.
            Assert.True(manager.AddUser(guest) && manager.AddGroup(guests) && manager.RemoveUser(guest));

            CasUsersAndGroupsManager reread = new CasUsersAndGroupsManager(path, m_Project);
            Assert.True(reread.ContainsGroup("Newcomers"));
            Assert.Empty(reread.GetGroup(newcomers.GroupID).GroupUsers);
            Assert.Empty(reread.GetGroup(editors.GroupID).GroupUsers);
            Assert.Empty(reread.GetGroup(guests.GroupID).GroupUsers);
            // All three groups, none with members, survive the reload.
            Assert.Equal(3, reread.ListAllGroups().Count);
        }

        /// <summary>An encrypted users and groups file with no users or groups, in the test folder.</summary>
        private string EmptyUsersFile()
        {
            string path = Path.Combine(m_Folder, "users.xml");
            System.Xml.XmlDocument empty = new System.Xml.XmlDocument();
            // A root element with no users or groups inside gives the manager an empty file to
            // start from.
            empty.LoadXml("<UsersAndGroups />");
            Assert.True(CasEncryption.EncryptXMLFile(empty, path));
            return path;
        }
    }
}
