using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Base;
using Data;
using Elnenor.Player.Engine.Playlist;
using Elnenor.Player.Services;
using IComparerArchive;
using Net;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Elnenor.Player.Tests
{
    /// <summary>
    /// The Web API's device, project and clip commands of a Player started with the Web API on
    /// 127.0.0.1 (no tokens).
    /// </summary>
    [Collection("Player domain")]
    public class WebApiProjectCommandTests
    {
        /// <summary>
        /// The output devices are the program output's video and audio; its formats the one it
        /// plays in.
        /// </summary>
        [Fact]
        public void OutputDevicesAndFormatsAreListed()
        {
            string[] log = Run(args => new[] { Get(args[0] + "list-output-devices"), Get(args[0] + "list-output-formats") });

            Assert.StartsWith("200 ", log[0]);
            Assert.Contains("\"Data\":[{\"Name\":\"Program\",\"DeviceType\":\"Video\"},{\"Name\":\"Program\",\"DeviceType\":\"Audio\"}]", log[0]);
            Assert.Contains("\"Data\":[{\"Name\":\"PAL\"}]", log[1]);
        }

        /// <summary>
        /// The clip of the item id moves to the position given. A position past the playlist's
        /// end moves nothing and is answered as an error, not as done.
        /// </summary>
        [Fact]
        public void MoveClipMovesTheClipOfTheItemId()
        {
            string[] log = Run(args =>
            {
                PlayerDomain.OpenFile(args[1]);
                PlayerDomain.OpenFile(args[2]);
                var items = ServiceLocator.GetService<PlaybackController>().Items;
                string result = Get(args[0] + "move-clip?itemId=" + items[1].ID + "&position=0");
                string order = string.Join(",", items.ToList().Select(clip => clip.Name));
                string pastEnd = Get(args[0] + "move-clip?itemId=" + items[0].ID + "&position=2");
                return new[] { result, order, pastEnd, string.Join(",", items.ToList().Select(clip => clip.Name)) };
            }, PlayerDomain.MakeClip("move-a", 0.4, 0.5), PlayerDomain.MakeClip("move-b", 0.4, 0.5));

            Assert.StartsWith("200 ", log[0]);
            Assert.Equal("elnenor-player-move-b,elnenor-player-move-a", log[1]);
            Assert.False(log[2].StartsWith("200 "), log[2]);
            Assert.Contains("Error trying to move clip", log[2]);
            Assert.Equal("elnenor-player-move-b,elnenor-player-move-a", log[3]);
        }

        /// <summary>
        /// New project puts a project of its own in place of the open one.
        /// </summary>
        [Fact]
        public void NewProjectOpensANewProject()
        {
            string[] log = Run(args =>
            {
                var projects = ServiceLocator.GetService<IProjectManager>();
                string before = projects.GetCurrentProject().ID;
                return new[] { Get(args[0] + "new-project"), (projects.GetCurrentProject().ID != before).ToString() };
            });

            Assert.StartsWith("200 ", log[0]);
            Assert.Equal("True", log[1]);
        }

        /// <summary>
        /// An archive item's video, on the archive's shared file system, is loaded: it becomes a
        /// rundown of the project under the item id, whose clip is the playlist. The same item id
        /// again is refused, as already in the project. Loading from data is not implemented.
        /// </summary>
        [Fact]
        public void LoadProjectLoadsAnArchiveItemIntoThePlaylist()
        {
            string clip = PlayerDomain.MakeClip("archived", 0.4, 0.5);
            using (var archive = new ArchiveServer(PlayerDomain.FreePort(), "mam", "pa55"))
            {
                archive.AddObject("A-7", "Video", Path.GetFileName(clip));
                string load = LoadProject("IT-1", "A-7", archive.Port, Path.GetDirectoryName(clip));
                string[] log = Run(args =>
                {
                    var result = new List<string> { Get(args[0] + args[1]) };
                    var projects = ServiceLocator.GetService<IProjectManager>();
                    result.Add(string.Join(",", projects.RundownList.ToList().Select(rundown => rundown.ID + " " + rundown.Name)));
                    App.Current.Dispatcher.Invoke(() => { }); // the playlist is swapped on the windows' thread
                    result.Add(string.Join(",", ServiceLocator.GetService<PlaybackController>().Items.ToList().Select(item => item.SourcePath + " " + item.ItemID + " " + item.Duration.TotalFrames)));
                    result.Add(Get(args[0] + args[1]));
                    result.Add(Post(args[0] + "load-item", new Dictionary<string, string> { { "payload", "<ClipCloudObject/>" } }));
                    return result.ToArray();
                }, load);

                Assert.StartsWith("200 ", log[0]);
                Assert.Equal("IT-1 A-7", log[1]);
                Assert.Equal(clip + " IT-1 10", log[2]);
                Assert.StartsWith("400 ", log[3]);
                Assert.Contains("Playlist already in local database.", log[3]);
                Assert.StartsWith("403 ", log[4]);
                Assert.Contains("Not Implemented", log[4]);
            }
        }

        /// <summary>
        /// A loaded archive item, played, tells the newsroom nothing: it is no running order of it.
        /// </summary>
        [Fact]
        public void ALoadedProjectPlayedReportsNothingToTheNewsroom()
        {
            string clip = PlayerDomain.MakeClip("archived-played", 0.4, 0.5);
            using (var archive = new ArchiveServer(PlayerDomain.FreePort(), "mam", "pa55"))
            {
                archive.AddObject("A-8", "Video", Path.GetFileName(clip));
                string load = LoadProject("IT-8", "A-8", archive.Port, Path.GetDirectoryName(clip));
                string[] log = Run(args =>
                {
                    var mos = ServiceLocator.GetService<Elnenor.Player.MosRemote.IMosRemoteService>().GetControlSettings();
                    var controller = ServiceLocator.GetService<PlaybackController>();
                    using (var newsroom = new NewsroomClient(mos.HighPort))
                    {
                        newsroom.Request(mos.MosId, "<heartbeat/>");
                        Get(args[0] + args[1]);
                        App.Current.Dispatcher.Invoke(() => { }); // the playlist is swapped on the windows' thread
                        ServiceLocator.GetService<Elnenor.Player.Operations.Playback.IPlayoutOperationManager>().Play();
                        PlayerDomain.WaitFor(() => controller.PlaylistState == Elnenor.Player.Engine.Playlist.PlayerState.Playing);
                        PlayerDomain.WaitFor(() => controller.PlaylistState != Elnenor.Player.Engine.Playlist.PlayerState.Playing);
                        string first = newsroom.Request(mos.MosId, "<heartbeat/>").Elements().Last().Name.LocalName;
                        for (int i = 0; i < 3; i++) // statuses sent wait for the newsroom's answer
                            newsroom.Send(mos.MosId, "<roAck><roID>IT-8</roID><roStatus>ACK</roStatus></roAck>");
                        return new[] { controller.Items[0].ItemID, first };
                    }
                }, load);

                Assert.Equal(new[] { "IT-8", "heartbeat" }, log);
            }
        }

        /// <summary>
        /// Load project refuses a call without the item id, and one whose login the archive
        /// refuses, with its validation errors; nothing is loaded.
        /// </summary>
        [Fact]
        public void LoadProjectRefusesMissingIdsAndAWrongLogin()
        {
            using (var archive = new ArchiveServer(PlayerDomain.FreePort(), "mam", "pa55"))
            {
                string query = "archiveId=A-7&provider=IComparer&user=mam&password=wrong&serverName=127.0.0.1&port=" + archive.Port +
                    "&fileSystemPath=" + Uri.EscapeDataString(Path.GetTempPath());
                string[] log = Run(args => new[]
                {
                    Get(args[0] + "load-project?" + args[1]),
                    Get(args[0] + "load-project?itemId=IT-1&" + args[1]),
                    ServiceLocator.GetService<IProjectManager>().RundownList.Count.ToString()
                }, query);

                Assert.StartsWith("400 ", log[0]);
                Assert.Contains("Missing mandatory parameter 'itemId'", log[0]);
                Assert.StartsWith("400 ", log[1]);
                Assert.Contains("Credentials are invalid", log[1]);
                Assert.Contains("Archive does not exist in IComparer.", log[1]);
                Assert.Equal("0", log[2]);
            }
        }

        /// <summary>
        /// The Player started as a program: a client that stops waiting for load-project (its
        /// archive slow to answer) ends only its own request, and the Player answers the next.
        /// </summary>
        [Fact]
        public void AClientThatStopsWaitingEndsOnlyItsOwnRequest()
        {
            int port = PlayerDomain.FreePort();
            string api = "http://127.0.0.1:" + port + "/api/";
            PlayerDomain.WriteSettings("WebAPISettings.Enabled", "True", "WebAPISettings.Address", "127.0.0.1", "WebAPISettings.Port", port.ToString(),
                "MOSControlSettings.MOSClientPort", PlayerDomain.FreePort().ToString(), "MOSControlSettings.HighPort", PlayerDomain.FreePort().ToString());
            var archive = new TcpListener(IPAddress.Loopback, 0);
            archive.Start();
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Elnenor.Player.exe") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            };
            using (var player = Process.Start(start))
            {
                try
                {
                    Assert.True(SpinWait.SpinUntil(() => { try { return Get(api + "status").StartsWith("200 "); } catch (AggregateException) { return false; } }, 60000), "the Web API did not answer");
                    using (var client = new TcpClient("127.0.0.1", port))
                    {
                        byte[] request = Encoding.ASCII.GetBytes("GET /api/" + LoadProject("IT-1", "A-7", ((IPEndPoint)archive.LocalEndpoint).Port, Path.GetTempPath()) +
                            " HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n");
                        client.GetStream().Write(request, 0, request.Length);
                        using (archive.AcceptTcpClient())
                        {
                            client.Close();
                            Thread.Sleep(500);
                        }
                    }
                    Thread.Sleep(1000);
                    Assert.False(player.HasExited, "the Player ended: " + (player.HasExited ? player.StandardError.ReadToEnd() : ""));
                    Assert.StartsWith("200 ", Get(api + "status"));
                }
                finally
                {
                    if (!player.HasExited)
                        player.Kill();
                    archive.Stop();
                    File.Delete(PlayerDomain.SettingsFile);
                }
            }
        }

        /// <summary>
        /// Status tells what plays: the state and rate, the clip on air and its index, the
        /// playlist's and the clip's lengths and positions.
        /// </summary>
        [Fact]
        public void StatusTellsTheClipPlayingAndItsRate()
        {
            string[] log = Run(args =>
            {
                PlayerDomain.OpenFile(args[1]);
                PlayerDomain.OpenFile(args[2]);
                var controller = ServiceLocator.GetService<PlaybackController>();
                controller.Cue(1);
                controller.Play();
                controller.GradualSetCurrentMediaSpeedFactor(200, 0);
                PlayerDomain.WaitFor(() => controller.PlaylistState == PlayerState.Playing && controller.CurrentPosition.TotalFrames > 0);
                return new[] { Get(args[0] + "status") };
            }, PlayerDomain.MakeClip("status-a", 1, 0.5), PlayerDomain.MakeClip("status-b", 4, 0.5));

            var status = JObject.Parse(log[0].Substring(4))["Data"];
            Assert.Equal("Playing 2 elnenor-player-status-b 1", status["PlaybackStatus"] + " " + status["PlaybackRate"] + " " + status["CurrentClip"] + " " + status["CurrentClipIndex"]);
            Assert.Equal("125 100", status["PlaylistDuration"]["TotalFrames"] + " " + status["ClipDuration"]["TotalFrames"]);
            Assert.InRange((int)status["ClipPosition"]["TotalFrames"], 1, 99);
            Assert.InRange((int)status["PlaylistPosition"]["TotalFrames"], 26, 124);
        }

        /// <summary>
        /// set-rate plays at the rates the command takes: at 8 the clip moves on eight frames a
        /// tick, at -2 two frames back a tick until it halts, paused, at its in point; status
        /// tells each rate.
        /// </summary>
        [Fact]
        public void SetRatePlaysFastForwardAndBackToTheInPoint()
        {
            string[] log = Run(args =>
            {
                PlayerDomain.OpenFile(args[1]);
                var controller = ServiceLocator.GetService<PlaybackController>();
                var steps = new System.Collections.Concurrent.ConcurrentQueue<long>();
                long last = 0;
                controller.TimeCodeDisplayChanged += (sender, position) => steps.Enqueue(position.ToPayload() - Interlocked.Exchange(ref last, position.ToPayload()));
                controller.Play();
                var result = new List<string> { Post(args[0] + "playback/set-rate?rate=8") };
                PlayerDomain.WaitFor(() => controller.CurrentPosition.TotalFrames >= 100);
                result.Add(Get(args[0] + "status"));
                result.Add(Post(args[0] + "playback/set-rate?rate=-2"));
                result.Add(Get(args[0] + "status"));
                PlayerDomain.WaitFor(() => controller.PlaylistState == PlayerState.Paused);
                result.Add(controller.PlaylistState + " " + controller.CurrentPosition.TotalFrames + " " + string.Join(",", steps.Distinct().Where(step => step == 8 || step == -2)));
                return result.ToArray();
            }, PlayerDomain.MakeClip("rate", 20, 0.5));

            Assert.StartsWith("200 ", log[0]);
            var fast = JObject.Parse(log[1].Substring(4))["Data"];
            Assert.Equal("Playing 8", fast["PlaybackStatus"] + " " + fast["PlaybackRate"]);
            Assert.StartsWith("200 ", log[2]);
            Assert.Equal("-2", (string)JObject.Parse(log[3].Substring(4))["Data"]["PlaybackRate"]);
            Assert.Equal("Paused 0 8,-2", log[4]);
        }

        /// <summary>
        /// A Player under a culture that writes decimals with a comma takes a rate written with a
        /// dot: -0.25 plays back at a quarter of the speed.
        /// </summary>
        [Fact]
        public void SetRateTakesAFractionalRateUnderACommaCulture()
        {
            string[] log = Run(args =>
            {
                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("de-DE");
                PlayerDomain.OpenFile(args[1]);
                ServiceLocator.GetService<PlaybackController>().Play();
                return new[] { Post(args[0] + "playback/set-rate?rate=-0.25") };
            }, PlayerDomain.MakeClip("rate-culture", 2, 0.5));

            Assert.StartsWith("200 ", log[0]);
        }

        /// <summary>
        /// Runs the job in a Player with the Web API on a free port; the job's first argument is
        /// the API's address.
        /// </summary>
        private static string[] Run(Func<string[], string[]> job, params string[] arguments)
        {
            int port = PlayerDomain.FreePort();
            string[] settings = { "WebAPISettings.Enabled", "True", "WebAPISettings.Address", "127.0.0.1", "WebAPISettings.Port", port.ToString() };
            return PlayerDomain.Run(settings, job, new[] { "http://127.0.0.1:" + port + "/api/" }.Concat(arguments).ToArray());
        }

        /// <summary>
        /// The load-project path of an archive item, read as mam/pa55 from the archive at that
        /// port, its files under the folder.
        /// </summary>
        private static string LoadProject(string itemId, string archiveId, int archivePort, string folder)
        {
            return "load-project?itemId=" + itemId + "&archiveId=" + archiveId + "&provider=IComparer&user=mam&password=pa55&serverName=127.0.0.1&port=" +
                archivePort + "&fileSystemPath=" + Uri.EscapeDataString(folder);
        }

        /// <summary>
        /// Posts the form (none: an empty one) to the url.
        /// </summary>
        private static string Post(string url, Dictionary<string, string> form = null)
        {
            using (var client = new HttpClient())
            using (var response = client.PostAsync(url, new FormUrlEncodedContent(form ?? new Dictionary<string, string>())).Result)
                return (int)response.StatusCode + " " + response.Content.ReadAsStringAsync().Result;
        }

        private static string Get(string url)
        {
            using (var client = new HttpClient())
            using (var response = client.GetAsync(url).Result)
                return (int)response.StatusCode + " " + response.Content.ReadAsStringAsync().Result;
        }
    }
}
