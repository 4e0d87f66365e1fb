using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Base;
using Data;
using Elnenor.Player.Services;
using IComparerArchive;
using Net;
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
        /// The clip of the item id moves to the position given.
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
                return new[] { result, string.Join(",", items.ToList().Select(clip => clip.Name)) };
            }, PlayerDomain.MakeClip("move-a", 0.4, 0.5), PlayerDomain.MakeClip("move-b", 0.4, 0.5));

            Assert.StartsWith("200 ", log[0]);
            Assert.Equal("elnenor-player-move-b,elnenor-player-move-a", log[1]);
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
                string load = "load-project?itemId=IT-1&archiveId=A-7&provider=IComparer&user=mam&password=pa55&serverName=127.0.0.1&port=" +
                    archive.Port + "&fileSystemPath=" + Uri.EscapeDataString(Path.GetDirectoryName(clip));
                string[] log = Run(args =>
                {
                    var result = new List<string> { Get(args[0] + args[1]) };
                    var projects = ServiceLocator.GetService<IProjectManager>();
                    result.Add(string.Join(",", projects.RundownList.ToList().Select(rundown => rundown.ID + " " + rundown.Name)));
                    App.Current.Dispatcher.Invoke(() => { }); // the playlist is swapped on the windows' thread
                    result.Add(string.Join(",", ServiceLocator.GetService<PlaybackController>().Items.ToList().Select(item => item.SourcePath + " " + item.ItemID)));
                    result.Add(Get(args[0] + args[1]));
                    using (var client = new HttpClient())
                    using (var response = client.PostAsync(args[0] + "load-item", new FormUrlEncodedContent(new Dictionary<string, string> { { "payload", "<ClipCloudObject/>" } })).Result)
                        result.Add((int)response.StatusCode + " " + response.Content.ReadAsStringAsync().Result);
                    return result.ToArray();
                }, load);

                Assert.StartsWith("200 ", log[0]);
                Assert.Equal("IT-1 A-7", log[1]);
                Assert.Equal(clip + " IT-1", log[2]);
                Assert.StartsWith("400 ", log[3]);
                Assert.Contains("Playlist already in local database.", log[3]);
                Assert.StartsWith("403 ", log[4]);
                Assert.Contains("Not Implemented", log[4]);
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
        /// Runs the job in a Player with the Web API on a free port; the job's first argument is
        /// the API's address.
        /// </summary>
        private static string[] Run(Func<string[], string[]> job, params string[] arguments)
        {
            int port = PlayerDomain.FreePort();
            string[] settings = { "WebAPISettings.Enabled", "True", "WebAPISettings.Address", "127.0.0.1", "WebAPISettings.Port", port.ToString() };
            return PlayerDomain.Run(settings, job, new[] { "http://127.0.0.1:" + port + "/api/" }.Concat(arguments).ToArray());
        }

        private static string Get(string url)
        {
            using (var client = new HttpClient())
            using (var response = client.GetAsync(url).Result)
                return (int)response.StatusCode + " " + response.Content.ReadAsStringAsync().Result;
        }
    }
}
