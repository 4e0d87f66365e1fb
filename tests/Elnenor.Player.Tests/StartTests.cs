using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Base;
using Elnenor.Player.Services;
using Elnenor.Player.UI;
using Plugins.Host;
using Xunit;

namespace Elnenor.Player.Tests
{
    public class StartTests
    {
        private static readonly string PlayerExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Elnenor.Player.exe");

        /// <summary>
        /// Runs Program.Main without arguments on a UI thread, closes the main window once it is
        /// shown and lets the shutdown steps run.
        /// </summary>
        [Fact]
        public void StartWithoutArgumentsOpensTheMainWindowAndShutsDownCleanly()
        {
            // Settings of its own, MOS on free ports, written long ago: the Player saves them again at its end.
            PlayerDomain.WriteSettings("MOSControlSettings.MOSClientPort", PlayerDomain.FreePort().ToString(), "MOSControlSettings.HighPort", PlayerDomain.FreePort().ToString());
            var written = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            File.SetLastWriteTimeUtc(PlayerDomain.SettingsFile, written);
            var clip = Path.Combine(Path.GetTempPath(), "start-test-clip.mxf");
            File.WriteAllText(clip, "");

            string[] menu = null;
            int playlistCount = -1;
            Exception failure = null;
            var ui = new Thread(() =>
            {
                Application.Idle += (sender, e) =>
                {
                    var window = Application.OpenForms.OfType<FrmMain>().FirstOrDefault();
                    if (window == null || !window.Visible || menu != null)
                        return;
                    menu = window.MainMenuStrip.Items.Cast<ToolStripMenuItem>()
                        .SelectMany(group => group.DropDownItems.Cast<ToolStripItem>().Select(item => group.Text + "/" + item.Text)).ToArray();
                    ServiceLocator.GetService<IShellServices>().OpenFile(clip);
                    playlistCount = window.Playlist.Count;
                    window.Close();
                };
                try
                {
                    typeof(FrmMain).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
                }
                catch (TargetInvocationException ex)
                {
                    failure = ex.InnerException;
                }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ui.Join(TimeSpan.FromSeconds(60)), "the main window did not close");

            Assert.Null(failure);
            Assert.Equal(new[] { "File/New Project", "File/Open Project...", "File/Save Project", "File/Open...", "File/Exit", "View/MAM Browser", "View/Folder Browser", "Tools/Options...", "Help/About..." }, menu);
            Assert.Equal(1, playlistCount);
            var host = (CompositionHost)ServiceLocator.GetService<ICompositionHost>();
            Assert.False(host.IsActive);
            Assert.Equal(new[] { "GENERIC_TEXT_SERVER", "GENERIC_TEXT_PDK" }.OrderBy(s => s), host.Services.OrderBy(s => s));
            Assert.True(File.GetLastWriteTimeUtc(PlayerDomain.SettingsFile) > written, "settings were not saved at shutdown");
            File.Delete(PlayerDomain.SettingsFile);
        }

        /// <summary>
        /// With an argument and no licence level, Program hands the argument on and ends itself a
        /// second later, whatever the argument is; a log level that does not parse changes nothing.
        /// </summary>
        [Fact]
        public void StartWithAnArgumentEndsWithoutAWindow()
        {
            var start = new ProcessStartInfo("mono", "\"" + PlayerExe + "\" no-such-file.mxf not-a-level")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                WorkingDirectory = Path.GetDirectoryName(PlayerExe)
            };
            var watch = Stopwatch.StartNew();
            using (var player = Process.Start(start))
            {
                bool ended = player.WaitForExit(30000);
                if (!ended)
                    player.Kill();
                Assert.True(ended, "the Player kept running with an argument");
                // Killed by itself after the one second wait, not ended by an error.
                Assert.True(watch.ElapsedMilliseconds >= 1000, "ended after " + watch.ElapsedMilliseconds + " ms, code " + player.ExitCode + player.StandardError.ReadToEnd());
            }
        }
    }
}
