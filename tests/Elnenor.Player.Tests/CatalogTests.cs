/*
 * Runs the player in its own domain with CatalogFolders set to a temporary folder, opens the
 * Folder Browser from the View menu and reads back what its tree, path box and grid show. The work
 * inside runs on the player's UI thread through BeginInvoke and Invoke, and the test thread waits
 * between them until the browser form exists. The strings read are returned out of the domain and
 * compared once it ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Elnenor.Player.UI;
using Elnenor.Player.UI.FolderBrowser;
using Xunit;

namespace Elnenor.Player.Tests
{
    [Collection("Player domain")]
    public class CatalogTests
    {
        /// <summary>
        /// View/Folder Browser shows the catalog's sources (the setting CatalogFolders) in a tree
        /// of folders only; a source opened there lists its subfolders, and selected, its folders
        /// and files in the grid, which sorts by name when that header is clicked.
        /// </summary>
        [Fact]
        public void TheFolderBrowserBrowsesFiltersAndSortsTheCatalog()
        {
            string source = Path.Combine(Path.GetTempPath(), "elnenor-player-catalog");
            // The folder is rebuilt from scratch so files left by an earlier run can't show up.
            if (Directory.Exists(source))
                Directory.Delete(source, true);
            foreach (string file in new[] { "News/story.wav", "Sport/goal.wav", "intro.wav" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(source, file)));
                File.WriteAllText(Path.Combine(source, file), "");
            }

            string[] seen = PlayerDomain.Run(new[] { "CatalogFolders", source }, args =>
            {
                var window = Application.OpenForms.OfType<FrmMain>().First();
                // BeginInvoke queues the click on the UI thread and returns, so this thread can go
                // on to wait for the form.
                window.BeginInvoke((Action)(() => window.MainMenuStrip.Items.Cast<ToolStripMenuItem>().Single(entry => entry.Text == "View")
                    .DropDownItems.Cast<ToolStripItem>().Single(entry => entry.Text == "Folder Browser").PerformClick()));
                PlayerDomain.WaitFor(() => Application.OpenForms.Cast<Form>().Any(form => form.Text == "Folder Browser"));
                return (string[])window.Invoke((Func<string[]>)(() =>
                {
                    var browser = (CtrlFolderBrowser)Application.OpenForms.Cast<Form>().Single(form => form.Text == "Folder Browser").Controls[0];
                    var controls = browser.Controls.Cast<Control>().SelectMany(panel => panel.Controls.Cast<Control>()).ToList();
                    var tree = controls.OfType<TreeView>().Single();
                    var grid = controls.OfType<DataGridView>().Single();
                    Func<string> rows = () => string.Join(",", grid.Rows.Cast<DataGridViewRow>().Select(row => row.Cells[1].Value + ":" + row.Cells[2].Value));
                    var sourceNode = tree.Nodes[0].Nodes.Cast<TreeNode>().Single();
                    sourceNode.Expand();
                    tree.SelectedNode = sourceNode;
                    // Subfolders and the first grid listing are sorted here so the file system's
                    // order doesn't matter; ordinal order puts News and Sport before intro.wav.
                    var listed = new[] { sourceNode.Text, string.Join(",", sourceNode.Nodes.Cast<TreeNode>().Select(node => node.Text).OrderBy(name => name)),
                        controls.OfType<TextBox>().Single().Text, string.Join(",", rows().Split(',').OrderBy(row => row, StringComparer.Ordinal)) };
                    // The handler is protected, so reflection calls it with a click on the header
                    // of column 1, which is row -1.
                    typeof(DataGridView).GetMethod("OnColumnHeaderMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(grid, new object[] { new DataGridViewCellMouseEventArgs(1, -1, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)) });
                    return listed.Concat(new[] { rows() }).ToArray();
                }));
            });

            // After the header click, intro.wav comes before News and Sport, the reverse of the
            // ordinal listing above.
            Assert.Equal(new[]
            {
                "elnenor-player-catalog",
                "News,Sport",
                "Catalog\\elnenor-player-catalog",
                "News:Folder,Sport:Folder,intro.wav:Clip",
                "intro.wav:Clip,News:Folder,Sport:Folder"
            }, seen);
        }
    }
}
