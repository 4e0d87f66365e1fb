using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Data;
using Elnenor.Player.Engine.Playlist;
using Elnenor.Player.GPIO;
using Elnenor.Player.Proxy;
using Elnenor.Player.Services;
using Elnenor.Player.UI;
using Base;
using PCI7230Driver;
using Xunit;

namespace Elnenor.Player.Tests
{
    /// <summary>
    /// The Player's devices, logs and proxy watch, run from its start: GPI/O on the PCI-7230 card
    /// (card 0 of the driver stand-in), the as-run log, the proxy folder.
    /// </summary>
    [Collection("Player domain")]
    public class DeviceTests
    {
        /// <summary>
        /// Input line 0 is set to play and line 1 to stop: raising them plays and stops the
        /// playlist, and the output line of the same number is on while the playlist is in that
        /// state.
        /// </summary>
        [Fact]
        public void GpioInputsPlayAndStopAndTheStateSetsTheOutputLine()
        {
            string[] seen = WithGpioSettings(() => PlayerDomain.Run(clips =>
            {
                PlayerDomain.OpenFile(clips[0]);
                var controller = ServiceLocator.GetService<PlaybackController>();
                var result = new System.Collections.Generic.List<string>();
                Pci7230Card.SetInput(0, 1);
                PlayerDomain.WaitFor(() => Pci7230Card.ReadOutput(0) == 1);
                result.Add(controller.PlaylistState + " " + Pci7230Card.ReadOutput(0));
                Pci7230Card.SetInput(0, 2);
                PlayerDomain.WaitFor(() => Pci7230Card.ReadOutput(0) == 2);
                result.Add(controller.PlaylistState + " " + Pci7230Card.ReadOutput(0));
                return result.ToArray();
            }, PlayerDomain.MakeClip("gpio", 4, 0.5)));

            Assert.Equal(new[] { "Playing 1", "Stopped 2" }, seen);
        }

        /// <summary>
        /// The GPI/O test window, opened from the Tools menu, lists each input line that changes.
        /// </summary>
        [Fact]
        public void GpioTestWindowListsTheInputLines()
        {
            string[] lines = WithGpioSettings(() => PlayerDomain.Run(args =>
            {
                var window = Application.OpenForms.OfType<FrmMain>().First();
                window.BeginInvoke((Action)(() =>
                {
                    var tools = window.MainMenuStrip.Items.Cast<ToolStripMenuItem>().Single(entry => entry.Text == "Tools");
                    tools.DropDownItems.Cast<ToolStripItem>().Single(entry => entry.Text == "GPI/O Test...").PerformClick();
                }));
                PlayerDomain.WaitFor(() => Application.OpenForms.OfType<frm_GpioTestFrame>().Any(form => form.Visible));
                var frame = Application.OpenForms.OfType<frm_GpioTestFrame>().Single();
                var list = (ListBox)frame.Controls[0];
                Pci7230Card.SetInput(0, 4);
                Pci7230Card.SetInput(0, 0);
                PlayerDomain.WaitFor(() => (int)frame.Invoke((Func<int>)(() => list.Items.Count)) == 2);
                return (string[])frame.Invoke((Func<string[]>)(() => list.Items.Cast<string>().ToArray()));
            }));

            Assert.Equal(new[] { "Input 2", "Input 2" }, lines);
        }

        /// <summary>
        /// Each item played goes into the day's as-run log file as its START at the time code it
        /// starts from and its END at the last one played, each with the time of day.
        /// </summary>
        [Fact]
        public void EachPlayedItemIsWrittenToTheAsRunLogWithItsTimes()
        {
            string[] lines = PlayerDomain.Run(clips =>
            {
                foreach (string clip in clips)
                    PlayerDomain.OpenFile(clip);
                var controller = ServiceLocator.GetService<PlaybackController>();
                controller.Play();
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AsRunLogs");
                var names = clips.Select(Path.GetFileNameWithoutExtension).ToArray();
                Func<string[]> logged = () => Directory.GetFiles(folder, "AsRun_1_*.log")
                    .SelectMany(file => { using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))) return reader.ReadToEnd().Split('\n'); })
                    .Where(line => names.Any(line.Contains)).ToArray();
                PlayerDomain.WaitFor(() => Directory.Exists(folder) && logged().Length >= 4);
                return logged();
            }, PlayerDomain.MakeClip("asrun-a-" + Guid.NewGuid().ToString("N"), 0.2, 0.5), PlayerDomain.MakeClip("asrun-b-" + Guid.NewGuid().ToString("N"), 0.2, 0.5));

            Assert.Equal(4, lines.Length);
            var fields = lines.Select(line => line.TrimEnd('\r').Split('\t')).ToArray();
            Assert.Equal(new[] { "START 00:00:00:00", "END 00:00:00:04", "START 00:00:00:00", "END 00:00:00:04" }, fields.Select(f => f[2] + " " + f[4]));
            Assert.Equal(new[] { "a", "a", "b", "b" }, fields.Select(f => f[3].Substring("elnenor-player-asrun-".Length, 1)));
            Assert.All(fields, f => Assert.Equal("CLIP", f[1]));
            var times = fields.Select(f => DateTime.ParseExact(f[0], "yyyy-MM-dd HH:mm:ss.fff", null)).ToArray();
            Assert.Equal(times.OrderBy(t => t), times);
            Assert.True(DateTime.Now - times[0] < TimeSpan.FromMinutes(1));
        }

        /// <summary>
        /// The playout tells the event hub which item is on air: a pause keeps it there, so
        /// playing on starts nothing new; a stop ends it at the last time code played, with the
        /// item left and the item now cued.
        /// </summary>
        [Fact]
        public void APauseKeepsTheItemOnAirAndAStopEndsIt()
        {
            string[] heard = PlayerDomain.Run(clips =>
            {
                PlayerDomain.OpenFile(clips[0]);
                var controller = ServiceLocator.GetService<PlaybackController>();
                var hub = ServiceLocator.GetService<IEventHub>();
                var events = new System.Collections.Generic.List<string>();
                Action<LabeledValue> onAir = e => { lock (events) events.Add("on air"); };
                Action<StartCue> start = e => { lock (events) events.Add("start " + e.Time); };
                Action<EndCue> end = e => { lock (events) events.Add("end " + (e.Time.TotalFrames >= 3)); };
                Action<PlaylistNavigator> moved = e => { lock (events) events.Add("left " + (e.GetPreviousItem() == controller.Items[0]) + " cued " + (e.GetNextItem() == controller.Items[0])); };
                hub.Subscribe(onAir);
                hub.Subscribe(start);
                hub.Subscribe(end);
                hub.Subscribe(moved);
                controller.Play();
                PlayerDomain.WaitFor(() => controller.CurrentPosition.TotalFrames >= 3);
                controller.Pause();
                controller.Play();
                controller.Stop();
                GC.KeepAlive(new object[] { onAir, start, end, moved });
                lock (events)
                    return events.ToArray();
            }, PlayerDomain.MakeClip("on-air", 2, 0.5));

            Assert.Equal(new[] { "on air", "start 00:00:00:00", "end True", "left True cued True" }, heard);
        }

        /// <summary>
        /// With the proxy folder saved in the settings, a proxy file that appears there is attached
        /// to the playlist's clip of the same name, with its format.
        /// </summary>
        [Fact]
        public void ANewProxyFileInTheWatchedFolderIsAttachedToItsClip()
        {
            string folder = Path.Combine(Path.GetTempPath(), "elnenor-player-proxies-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string[] attached = PlayerDomain.Run(args =>
                {
                    PlayerDomain.OpenFile(args[0]);
                    var settings = new ProxyDetectionSettings();
                    settings.Set("Enabled", true);
                    settings.Set("ProxyFolder", args[1]);
                    settings.Save();
                    try
                    {
                        // Written beside the folder, then moved in whole.
                        string proxy = Path.Combine(args[1], Path.GetFileNameWithoutExtension(args[0]) + ".mp4");
                        File.Copy(args[0], args[1] + ".tmp", true);
                        File.Move(args[1] + ".tmp", proxy);
                        var clip = ServiceLocator.GetService<PlaybackController>().Items[0];
                        PlayerDomain.WaitFor(() => clip.ProxyPath != null);
                        return new[] { clip.ProxyPath == proxy ? "attached" : clip.ProxyPath, clip.ProxyFormat };
                    }
                    finally
                    {
                        settings.Set("Enabled", false);
                        settings.Save();
                    }
                }, PlayerDomain.MakeClip("proxy-clip", 0.2, 0.5), folder);

                Assert.Equal(new[] { "attached", "Wave" }, attached);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Runs the Player with GPIOSettings.xml beside it: input line 0 plays, line 1 stops, line
        /// 2 pauses (each on its rising edge).
        /// </summary>
        private static T WithGpioSettings<T>(Func<T> run)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GPIOSettings.xml");
            var settings = new GPIOSettings
            {
                IsActive = true,
                InputSettings = new[]
                {
                    new InputConfiguration { No = 0, ON_Action = InputStateActionType.Play },
                    new InputConfiguration { No = 1, ON_Action = InputStateActionType.Stop },
                    new InputConfiguration { No = 2, ON_Action = InputStateActionType.Pause }
                }
            };
            using (var stream = File.Create(path))
                new XmlSerializer(typeof(GPIOSettings)).Serialize(stream, settings);
            try
            {
                return run();
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}

namespace Elnenor.Player.Tests
{
    /// <summary>
    /// The rules under the GPI/O and proxy jobs: the card's words as lines, and a watched file
    /// reported only once written.
    /// </summary>
    public class DeviceRuleTests
    {
        /// <summary>
        /// Only the input lines that changed are reported, each with its new state; an output
        /// line set as it already is changes nothing; the card is opened by one user at a time.
        /// </summary>
        [Fact]
        public void TheCardsWordsAreReportedLineByLine()
        {
            var lines = new System.Collections.Generic.List<string>();
            using (var device = new Pci7230Gpio.Pci7230GpioDevice())
            {
                device.InputStateChanged += (sender, no, on) => lines.Add(no + (on ? " on" : " off"));
                Pci7230Card.SetInput(0, 5);
                Pci7230Card.SetInput(0, 4);
                Assert.Equal(new[] { "0 on", "2 on", "0 off" }, lines);
                Assert.Equal(1, device.GetInState(2));

                Assert.True(device.SetOutState(3, true));
                Assert.False(device.SetOutState(3, true));
                Assert.True(device.SetOutState(0, true));
                Assert.True(device.SetOutState(3, false));
                Assert.Equal(1, Pci7230Card.ReadOutput(0));

                using (var otherUser = new Elnenor.Utility.PCI7230())
                    Assert.False(otherUser.InitCard(0));
            }
            Pci7230Card.SetInput(0, 0);
            using (var reopened = new Pci7230Gpio.Pci7230GpioDevice())
                Assert.Equal(0, reopened.GetInState(2));
        }

        /// <summary>
        /// A file still open for writing in the watched folder is reported once its writer closes
        /// it; an ignored extension is not reported.
        /// </summary>
        [Fact]
        public void AWatchedFileIsReportedOnceWritten()
        {
            string folder = Path.Combine(Path.GetTempPath(), "elnenor-player-watch-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var reported = new System.Collections.Concurrent.ConcurrentQueue<string>();
            try
            {
                using (var watcher = new FileWatching.FileWatcher(folder, true, new[] { ".tmp" }))
                {
                    watcher.AddCreated((sender, file) => reported.Enqueue(Path.GetFileName(file)));
                    watcher.Start();
                    File.WriteAllText(Path.Combine(folder, "skip.tmp"), "x");
                    using (var writer = new FileStream(Path.Combine(folder, "proxy.mp4"), FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        writer.WriteByte(1);
                        System.Threading.Thread.Sleep(1000);
                        Assert.Empty(reported);
                    }
                    Assert.True(PlayerDomain.WaitFor(() => reported.Count > 0));
                    System.Threading.Thread.Sleep(300);
                    Assert.Equal(new[] { "proxy.mp4" }, reported);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
