using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Base;
using Data;
using Elnenor.Player.Project;
using Elnenor.Player.Services;
using Elnenor.Player.UI;
using Elnenor.Player.UI.ClipInfo;
using Net;
using ProjectOutput;
using Xunit;
using static Elnenor.Player.Tests.WindowTests;

namespace Elnenor.Player.Tests
{
    /// <summary>
    /// What the main window shows of a clip: its media information in the CLIP tab, and its
    /// name and position in the playlist's status while it plays.
    /// </summary>
    [Collection("Player domain")]
    public class ClipInfoTests
    {
        /// <summary>
        /// Selecting a clip's row of the playlist shows, in the CLIP tab, the title, duration,
        /// path and data rate read from its file (2 s of 48 kHz 16-bit stereo: 384,044 bytes, header
        /// included).
        /// </summary>
        [Fact]
        public void TheClipTabShowsTheSelectedClipsMediaInfo()
        {
            string file = PlayerDomain.MakeClip("clip-info", 2, 0.5, 0.25);
            string[] seen = PlayerDomain.Run(clips =>
            {
                PlayerDomain.OpenFile(clips[0]);
                var window = Main();
                return OnUi(() =>
                {
                    Find<CtrlPlaylist>(window).SetSelectedIndex(0);
                    var grid = Find<DataGridView>(Find<CtrlGeneralInfo>(window));
                    return grid.Rows.Cast<DataGridViewRow>().Select(row => row.Cells[0].Value + "=" + row.Cells[1].Value).ToArray();
                });
            }, file);

            Assert.Equal(new[] { "Title=elnenor-player-clip-info", "Duration=00:00:02 (50 / 00:00:02:00)", "Path=" + file, "In=00:00:00:00", "Out=00:00:02:00", "Data Rate=1536176" },
                seen.Where(row => !row.StartsWith("Id=")));
        }

        /// <summary>
        /// A rundown played in place of a one-clip playlist whose row is selected: the row stays
        /// selected, and the CLIP tab shows the clip now at it.
        /// </summary>
        [Fact]
        public void TheClipTabFollowsTheClipASwappedPlaylistHoldsAtTheSelectedRow()
        {
            string channels = PlayerDomain.Run(clips =>
            {
                PlayerDomain.OpenFile(clips[0]);
                var window = Main();
                OnUi(() => Find<CtrlPlaylist>(window).SetSelectedIndex(0));
                var projects = ServiceLocator.GetService<IProjectManager>();
                var rundown = new ProjectOutputItem { Name = "Swapped" };
                rundown.AddSlot(projects.CreatePlaylistItem(new ProjectPlaylistItem { Name = "stereo", SourcePath = clips[1], InTime = new TimeCode(0L), OutTime = new TimeCode(5L) }));
                projects.SelectRundown(rundown);
                Func<string> shown = () => OnUi(() => Find<DataGridView>(Find<CtrlAudioInfo>(window)).Rows[3].Cells[1].Value + "");
                PlayerDomain.WaitFor(() => shown() == "2");
                return shown();
            }, PlayerDomain.MakeClip("clip-mono", 0.4, 0.5), PlayerDomain.MakeClip("clip-stereo", 0.4, 0.5, 0.25));

            Assert.Equal("2", channels);
        }

        /// <summary>
        /// The CLIP tab's General page shows each of the selected clip's rows within the part of
        /// the page that the window shows.
        /// </summary>
        [Fact]
        public void TheClipTabsGeneralPageShowsTheSelectedClipsRows()
        {
            string[] seen = PlayerDomain.Run(clips =>
            {
                PlayerDomain.OpenFile(clips[0]);
                var window = Main();
                return OnUi(() =>
                {
                    Find<CtrlPlaylist>(window).SetSelectedIndex(0);
                    Find<TabControl>(Find<CtrlProperties>(window)).SelectedIndex = 2;
                    var page = Find<CtrlGeneralInfo>(window).Parent;
                    var shown = page.RectangleToScreen(page.ClientRectangle);
                    for (var parent = page.Parent; parent != null; parent = parent.Parent)
                        shown.Intersect(parent.RectangleToScreen(parent.ClientRectangle));
                    var grid = Find<DataGridView>(page);
                    return grid.Rows.Cast<DataGridViewRow>().Select(row => grid.RectangleToScreen(grid.GetRowDisplayRectangle(row.Index, false)))
                        .Select((row, index) => shown.Contains(row) && row.Height > 0 ? (string)grid.Rows[index].Cells[0].Value : "-")
                        .Concat(new[] { "Video rows=" + Find<DataGridView>(Find<CtrlVideoInfo>(window)).Rows.Count,
                            Find<DataGridView>(Find<CtrlAudioInfo>(window)).Rows[3].Cells[0].Value + "=" + Find<DataGridView>(Find<CtrlAudioInfo>(window)).Rows[3].Cells[1].Value }).ToArray();
                });
            }, PlayerDomain.MakeClip("clip-page", 1, 0.5));

            Assert.Equal(new[] { "Title", "Id", "Duration", "Path", "In", "Out", "Data Rate", "Video rows=8", "Channels=1" }, seen);
        }

        /// <summary>
        /// Releasing the mouse on the status's range bar with its start half way along a 2 s clip
        /// seeks the clip to 1 s: frame 25.
        /// </summary>
        [Fact]
        public void ReleasingTheRangeBarSeeksToItsStart()
        {
            int seen = PlayerDomain.Run(clips =>
            {
                PlayerDomain.OpenFile(clips[0]);
                var window = Main();
                var controller = ServiceLocator.GetService<PlaybackController>();
                controller.Play();
                controller.Pause();
                return OnUi(() =>
                {
                    var bar = Find<Elnenor.Forms.Controls.MtsRangeTrackBar>(window, "rangeTrackBar1");
                    bar.Value = new Elnenor.Player.UI.Controls.TrackBarRange(bar.Maximum / 2, bar.Maximum);
                    typeof(Control).GetMethod("OnMouseUp", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                        .Invoke(bar, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
                    return controller.CurrentPosition.TotalFrames;
                });
            }, PlayerDomain.MakeClip("range-seek", 2, 0.5));

            Assert.Equal(25, seen);
        }

        /// <summary>
        /// The status names the clip cued in the preview; played, the playlist's position shows,
        /// and once the second clip plays the position counts from that clip's start.
        /// </summary>
        [Fact]
        public void TheStatusShowsTheClipsNameAndPositionAsItPlays()
        {
            string[] seen = PlayerDomain.Run(clips =>
            {
                foreach (string clip in clips)
                    PlayerDomain.OpenFile(clip);
                var window = Main();
                var shown = new List<string>();
                OnUi(() =>
                {
                    var playlist = Find<CtrlPlaylist>(window);
                    playlist.SetSelectedIndex(1);
                    playlist.EditSelectedItem();
                });
                var status = OnUi(() => Find<CtrlPlaylistStatus>(window));
                PlayerDomain.WaitFor(() => OnUi(() => Find<Label>(status, "lblCueInOutName").Text) != "-");
                shown.Add(OnUi(() => Find<Label>(status, "lblCueInOutName").Text));
                OnUi(() => Find<Button>(status, "btnPlay").PerformClick());
                PlayerDomain.WaitFor(() => OnUi(() => Find<Label>(status, "lblPlaylistTime").Text) == "02:.");
                shown.Add(OnUi(() => Find<Label>(status, "lblPlaylistTime").Text + " " + Find<Label>(status, "lblPlayingPosSeconds").Text));
                ServiceLocator.GetService<PlaybackController>().Stop();
                return shown.ToArray();
            }, PlayerDomain.MakeClip("status-one", 1.5, 0.5), PlayerDomain.MakeClip("status-two", 1.5, 0.5));

            Assert.Equal(new[] { "elnenor-player-status-two", "02:. 00.5:" }, seen);
        }
    }
}
