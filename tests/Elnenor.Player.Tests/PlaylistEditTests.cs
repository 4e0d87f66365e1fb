using System;
using System.Linq;
using System.Windows.Forms;
using Elnenor.Player.Project;
using Elnenor.Player.Services;
using Elnenor.Player.UI;
using Xunit;

namespace Elnenor.Player.Tests
{
    [Collection("Player domain")]
    public class PlaylistEditTests
    {
        /// <summary>
        /// Items inserted (at the end, at a position, from the project), moved and removed through
        /// the playlist view model show in that order in the main window's playlist view. A move
        /// or removal out of the playlist and a file that is not there change nothing.
        /// </summary>
        [Fact]
        public void PlaylistEditsShowInThePlaylistView()
        {
            string[] log = PlayerDomain.Run(clips =>
            {
                var playlist = ServiceLocator.GetService<IPlaylistViewModel>();
                playlist.AddFile(clips[0]);
                playlist.AddFile(clips[1]);
                playlist.AddFile(clips[2], "inserted", 1);
                playlist.AddProjectItemToPlaylist(new ProjectPlaylistItem { Name = "from project", SourcePath = clips[0], InTime = new TimeCode(0L), OutTime = new TimeCode(4L) }, 0);
                bool moved = playlist.MoveItem(0, 3);
                bool removed = playlist.RemoveItem(0);
                string refused = playlist.MoveItem(0, 3) + " " + playlist.RemoveItem(3) + " " + playlist.AddFile(clips[0] + ".missing");

                var window = Application.OpenForms.OfType<FrmMain>().First();
                string rows = (string)window.Invoke((Func<string>)(() =>
                {
                    var grid = (DataGridView)window.Controls.Find("dataGridView", true).Single();
                    return string.Join(",", Enumerable.Range(0, grid.RowCount).Select(row => grid.Rows[row].Cells["nameColumn"].Value + " " + grid.Rows[row].Cells["outColumn"].Value));
                }));
                return new[] { moved + " " + removed, refused, rows };
            }, PlayerDomain.MakeClip("edit-a", 0.4, 0.5), PlayerDomain.MakeClip("edit-b", 0.4, 0.5), PlayerDomain.MakeClip("edit-c", 0.4, 0.5));

            Assert.Equal("True True", log[0]);
            Assert.Equal("False False False", log[1]);
            Assert.Equal("inserted 00:00:00:10,elnenor-player-edit-b 00:00:00:10,from project 00:00:00:04", log[2]);
        }
    }
}
