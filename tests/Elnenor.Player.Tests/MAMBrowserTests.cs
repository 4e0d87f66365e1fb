/*
 * Builds a fresh PostgreSQL project database from the SQL script and fills it with a bin holding
 * one asset and one top-level asset. It writes a project file pointing at that database and starts
 * the Player with the file in the MAMBrowser.ProjectFile setting. The test then opens the MAM
 * Browser from the View menu and reads the tree, the grid, a bin selection and a search, all on
 * the window's UI thread. It then points the setting at a file that does not exist, reopens the
 * browser and reads the error message. The cleanup deletes the project file and drops the
 * database.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Clips;
using Elnenor.Library;
using Elnenor.Library.Database;
using Elnenor.Library.Enums;
using Elnenor.Player.Services;
using Elnenor.Player.UI;
using Elnenor.Player.UI.MAMBrowser;
using Npgsql;
using Playout;
using Xunit;

namespace Elnenor.Player.Tests
{
    [Collection("Player domain")]
    public class MAMBrowserTests
    {
        /// <summary>
        /// View/MAM Browser opens the project of the settings' project file (a new project database
        /// on PostgreSQL): the explorer shows its bin, the list the project's objects, then the
        /// bin's; Enter in the search box lists the hits. A project file that can't be opened is
        /// said so.
        /// </summary>
        [Fact]
        public void TheMAMBrowserListsAProjectsObjects()
        {
            // The environment variable overrides the default connection string; the default is
            // used only when the variable is unset.
            string server = Environment.GetEnvironmentVariable("ELNENOR_PG_CONNECTION") ?? "Host=127.0.0.1;Port=5432;Username=elnenor;Password=elnenor;Database=postgres";
            var builder = new NpgsqlConnectionStringBuilder(server);
            // The Guid suffix gives each run its own database and project file name.
            string name = "elnenor_mam_" + Guid.NewGuid().ToString("N");
            string file = Path.Combine(Path.GetTempPath(), name + ".mlp");
            var database = new CasPostgresqlDatabase();
            try
            {
                // A return of 0 is treated as success; the server is passed as "host:port".
                Assert.Equal(0, database.CreateSqlDatabase(AuthenticationMode.SQLServer, name, builder.Host + ":" + builder.Port, builder.Username, builder.Password,
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", "CreateDatabase.sql"), new MtsProgressArg()));
                // The project is disposed before the Player starts, so only the saved project file
                // connects the two.
                using (MLProject project = MLProject.LoadByConnectionString(database.ConnectionString, builder.Host, null))
                {
                    // Passing the project as the parent makes News and Market top-level; Harbour
                    // at night sits inside News.
                    CasObject bin = Add(project, project, "News", CasObjectType.Bin);
                    Add(project, bin, "Harbour at night", CasObjectType.Asset);
                    Add(project, project, "Market", CasObjectType.Asset);
                    var projectFile = new CasAppOptions(file);
                    projectFile.SetValue(MtsProjectPropertyKeys.DbConnStr, database.ConnectionString);
                    projectFile.SetValue(MtsProjectPropertyKeys.GUID, project.GUID);
                    Assert.True(projectFile.Save());
                }

                // The settings pair sets MAMBrowser.ProjectFile to the real file; args[0] inside
                // the lambda is the trailing file + ".missing" argument.
                string[] seen = PlayerDomain.Run(new[] { "MAMBrowser.ProjectFile", file }, args =>
                {
                    var window = Application.OpenForms.OfType<FrmMain>().First();
                    // Reads run through Invoke because the controls belong to the window's thread;
                    // Invoke blocks until the result is back.
                    Func<Func<string>, string> onUi = function => (string)window.Invoke(function);
                    // BeginInvoke doesn't wait for the click, so the test thread goes on to poll
                    // for the form.
                    Action<string> openBrowser = item => window.BeginInvoke((Action)(() =>
                        window.MainMenuStrip.Items.Cast<ToolStripMenuItem>().Single(entry => entry.Text == "View").DropDownItems.Cast<ToolStripItem>().Single(entry => entry.Text == item).PerformClick()));
                    openBrowser("MAM Browser");
                    PlayerDomain.WaitFor(() => Application.OpenForms.Cast<Form>().Any(form => form.Text == "MAM Browser"));
                    var browser = (CtrlMAMBrowser)Application.OpenForms.Cast<Form>().Single(form => form.Text == "MAM Browser").Controls[0];
                    var grid = browser.m_DataGridView;
                    // Rows are sorted before joining, so the text doesn't depend on grid order;
                    // the project level gives "Market,News".
                    Func<string> rows = () => string.Join(",", grid.Rows.Cast<DataGridViewRow>().Select(row => (string)row.Cells[0].Value).OrderBy(text => text));
                    var shown = new[]
                    {
                        onUi(() => string.Join(",", Find<TreeView>(browser).Single().Nodes[0].Nodes.Cast<TreeNode>().Select(node => node.Text))),
                        onUi(rows),
                        onUi(() =>
                        {
                            var tree = Find<TreeView>(browser).Single();
                            tree.SelectedNode = tree.Nodes[0].Nodes[0];
                            return rows();
                        }),
                        onUi(() =>
                        {
                            browser.txtMAMSearch.Text = "market";
                            // OnKeyPress is protected, so reflection calls it with '\r' to act as
                            // Enter in the search box.
                            typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(browser.txtMAMSearch, new object[] { new KeyPressEventArgs('\r') });
                            return rows();
                        }),
                        null
                    };
                    ServiceLocator.GetService<ISettingsStore>().Settings["MAMBrowser.ProjectFile"] = args[0];
                    openBrowser("MAM Browser");
                    // The second open fails on the missing file, and the test waits for the
                    // message form.
                    PlayerDomain.WaitFor(() => Application.OpenForms.OfType<MessageForm>().Any());
                    var message = Application.OpenForms.OfType<MessageForm>().Single();
                    shown[4] = onUi(() => Find<TextBox>(message).First().Text);
                    onUi(() => { message.Close(); return null; });
                    return shown;
                }, file + ".missing");

                Assert.Equal(new[] { "News", "Market,News", "Harbour at night", "Market", "The MAM project could not be opened: " + file + ".missing" }, seen);
            }
            finally
            {
                File.Delete(file);
                // Pooled connections are cleared and the drop runs from the server's default
                // database, because a database can't be dropped from a connection to itself; WITH
                // (FORCE) ends any sessions still open.
                NpgsqlConnection.ClearAllPools();
                using (var connection = new NpgsqlConnection(server))
                {
                    connection.Open();
                    new NpgsqlCommand("DROP DATABASE IF EXISTS \"" + name + "\" WITH (FORCE)", connection).ExecuteNonQuery();
                }
            }
        }

        private static CasObject Add(MLProject project, CasObject parent, string name, CasObjectType type)
        {
            var obj = new CasObject(name) { OwnerProject = project, ParentObject = parent, ObjectType = type };
            // Assets get the Video asset type; bins keep none.
            if (type == CasObjectType.Asset)
                obj.AssetType = CasObjectType.Video;
            Assert.True(obj.Save());
            return obj;
        }

        /// <summary>
        /// Yields every matching descendant depth-first, a parent before its children, and never
        /// the root itself.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<T> Find<T>(Control root) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                if (child is T)
                    yield return (T)child;
                foreach (var found in Find<T>(child))
                    yield return found;
            }
        }
    }
}
