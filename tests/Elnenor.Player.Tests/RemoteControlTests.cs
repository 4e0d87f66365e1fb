using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Base;
using Data;
using Elnenor.Player.Engine.Playlist;
using Elnenor.Player.Events;
using Elnenor.Player.RemoteControl.Mirror;
using Elnenor.Player.Services;
using Microsoft.AspNet.SignalR.Client;
using Net;
using ProjectOutput;
using Xunit;

namespace Elnenor.Player.Tests
{
    /// <summary>
    /// The remote control of a Player started with it enabled in its settings, on 127.0.0.1.
    /// </summary>
    [Collection("Player domain")]
    public class RemoteControlTests
    {
        /// <summary>
        /// With token validation on, a call with a client's token lists the playlist, plays, cues
        /// an item and stops; a call without a token is refused, and so is a cue to a position
        /// that is no number or outside the playlist, with the command's validation error.
        /// </summary>
        [Fact]
        public void WebApiCommandsRunWithAValidTokenAndRefuseCallsWithoutOneOrWithBadParameters()
        {
            int port = PlayerDomain.FreePort();
            string[] settings = { "WebAPISettings.Enabled", "True", "WebAPISettings.TokenValidationEnabled", "True",
                "WebAPISettings.Address", "127.0.0.1", "WebAPISettings.Port", port.ToString(), "RemoteControlClients", "{\"wall\":\"s3cret\"}" };
            string[] log = PlayerDomain.Run(settings, args =>
            {
                PlayerDomain.OpenFile(args[1]);
                PlayerDomain.OpenFile(args[2]);
                var controller = ServiceLocator.GetService<PlaybackController>();
                string api = "http://127.0.0.1:" + args[0] + "/api/";
                var result = new List<string>();
                using (var client = new HttpClient())
                {
                    result.Add(Call(client, HttpMethod.Get, api + "list-iclips", null));
                    client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Token("wall", "s3cret"));
                    result.Add(Call(client, HttpMethod.Get, api + "list-iclips", null));
                    result.Add(Call(client, HttpMethod.Post, api + "playback/play", ""));
                    result.Add(PlayerDomain.WaitFor(() => controller.PlaylistState == PlayerState.Playing).ToString());
                    result.Add(Call(client, HttpMethod.Get, api + "jump?position=1", null));
                    result.Add(PlayerDomain.WaitFor(() => controller.CurrentIndex == 1).ToString());
                    result.Add(Call(client, HttpMethod.Post, api + "playback/stop", ""));
                    result.Add(controller.PlaylistState.ToString());
                    result.Add(Call(client, HttpMethod.Get, api + "jump?position=one", null));
                    result.Add(Call(client, HttpMethod.Get, api + "jump?position=3", null));
                }
                return result.ToArray();
            }, port.ToString(), PlayerDomain.MakeClip("remote-a", 2, 0.5), PlayerDomain.MakeClip("remote-b", 2, 0.5));

            Assert.Equal("403 ", log[0]);
            Assert.StartsWith("200 ", log[1]);
            Assert.Contains("\"Name\":\"elnenor-player-remote-a\"", log[1]);
            Assert.Contains("\"Name\":\"elnenor-player-remote-b\"", log[1]);
            Assert.StartsWith("200 ", log[2]);
            Assert.Equal("True", log[3]);
            Assert.StartsWith("200 ", log[4]);
            Assert.Equal("True", log[5]);
            Assert.StartsWith("200 ", log[6]);
            Assert.Equal("Stopped", log[7]);
            Assert.StartsWith("400 ", log[8]);
            Assert.Contains("Input string was not in a correct format. position: Wrong value one", log[8]);
            Assert.StartsWith("400 ", log[9]);
            Assert.Contains("outside the current playlists range", log[9]);
        }

        /// <summary>
        /// A SignalR client of the Player's events hub is sent the playlist's and the player's
        /// events: a rundown added, and while the playlist plays its state, the clip played and
        /// the timecode shown.
        /// </summary>
        [Fact]
        public void ASignalRClientReceivesThePlayersEvents()
        {
            int port = PlayerDomain.FreePort();
            string[] settings = { "WebAPISettings.Enabled", "True", "WebAPISettings.Address", "127.0.0.1", "WebAPISettings.Port", port.ToString() };
            string[] log = PlayerDomain.Run(settings, args =>
            {
                PlayerDomain.OpenFile(args[1]);
                var controller = ServiceLocator.GetService<PlaybackController>();
                var events = new List<string>();
                using (var connection = new Microsoft.AspNet.SignalR.Client.HubConnection("http://127.0.0.1:" + args[0] + "/"))
                {
                    var hub = connection.CreateHubProxy("PlayerEventsHub");
                    hub.On<Newtonsoft.Json.Linq.JObject>("notifyNewEvent", e => { lock (events) events.Add((string)e["Name"] + ((string)e["Name"] == "PlaylistUpdated" ? " " + e["EventData"]["PlaylistID"] + " " + e["EventData"]["Name"] : "")); });
                    connection.Start().Wait();
                    ServiceLocator.GetService<IProjectManager>().AddRundown(new ProjectOutputItem { ID = "RO1", Name = "News" });
                    controller.Play();
                    PlayerDomain.WaitFor(() => { lock (events) return events.Contains("PositionPlayedClipChanged") && events.Contains("PositionTimeCodeDisplayChanged"); });
                    controller.Stop();
                    PlayerDomain.WaitFor(() => { lock (events) return events.Count(e => e == "PositionCounterStateChanged") > 1; });
                }
                lock (events)
                    return events.Distinct().OrderBy(e => e).ToArray();
            }, port.ToString(), PlayerDomain.MakeClip("events", 0.4, 0.5));

            Assert.Equal(new[] { "PlaylistUpdated RO1 News", "PositionCounterStateChanged", "PositionPlayedClipChanged", "PositionRemainingTimeChanged", "PositionTimeCodeDisplayChanged" }, log);
        }

        /// <summary>
        /// A telnet client with the wrong password is turned away; with the right one it runs the
        /// Player's operations by name (New Project makes a project of its own) and hears of a name
        /// that is none.
        /// </summary>
        [Fact]
        public void ATelnetClientLogsInWithThePasswordAndRunsOperations()
        {
            int port = PlayerDomain.FreePort();
            string[] settings = { "TelnetControlSettings.Enabled", "True", "TelnetControlSettings.LocalIPAddress", "127.0.0.1",
                "TelnetControlSettings.PortNumber", port.ToString(), "TelnetControlSettings.PasswordIsEnabled", "True", "TelnetControlSettings.Password", "pa55" };
            string[] log = PlayerDomain.Run(settings, args =>
            {
                var projects = ServiceLocator.GetService<IProjectManager>();
                string project = projects.GetCurrentProject().ID;
                var result = new List<string>();
                foreach (string password in new[] { "wrong", "pa55" })
                {
                    using (var client = new TcpClient("127.0.0.1", int.Parse(args[0])))
                    using (var reader = new StreamReader(client.GetStream()))
                    using (var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
                    {
                        var prompt = new char[10];
                        reader.ReadBlock(prompt, 0, prompt.Length);
                        writer.WriteLine(password);
                        result.Add(new string(prompt) + reader.ReadLine());
                        if (password == "wrong")
                            continue;
                        writer.WriteLine("New Project");
                        result.Add(reader.ReadLine());
                        result.Add((projects.GetCurrentProject().ID != project).ToString());
                        writer.WriteLine("Play");
                        result.Add(reader.ReadLine());
                    }
                }
                return result.ToArray();
            }, port.ToString());

            Assert.Equal(new[] { "Password: Access denied", "Password: OK", "OK", "True", "ERROR Play" }, log);
        }

        /// <summary>
        /// Text sent to the UDP text server ("name<LINE>text") reaches the Player, which sends the
        /// text on to the reply port of the sender's address; so does the next message. The menu
        /// plug-in's Text Server entry shows the server on.
        /// </summary>
        [Fact]
        public void AUdpTextMessageReachesThePlayer()
        {
            int port = PlayerDomain.FreePort(), replyPort = PlayerDomain.FreePort();
            string[] settings = { "TelnetControlSettings.Enabled", "True", "TelnetControlSettings.LocalIPAddress", "127.0.0.1",
                "TelnetControlSettings.PortNumber", PlayerDomain.FreePort().ToString(), "TelnetControlSettings.UdpTextPort", port.ToString(),
                "TelnetControlSettings.UdpTextReplyPort", replyPort.ToString() };
            string[] log = PlayerDomain.Run(settings, args =>
            {
                var window = System.Windows.Forms.Application.OpenForms.OfType<Elnenor.Player.UI.FrmMain>().First();
                var result = new List<string> { (string)window.Invoke((Func<string>)(() =>
                    window.MainMenuStrip.Items.Cast<System.Windows.Forms.ToolStripMenuItem>().Single(item => item.Text == "Text Server").Checked.ToString())) };
                using (var replies = new UdpClient(new IPEndPoint(IPAddress.Loopback, int.Parse(args[1]))))
                using (var sender = new UdpClient())
                {
                    replies.Client.ReceiveTimeout = 10000;
                    foreach (string text in new[] { "first", "second" })
                    {
                        byte[] message = Encoding.UTF8.GetBytes("GENERIC_TEXT_PDK<LINE>" + text);
                        sender.Send(message, message.Length, new IPEndPoint(IPAddress.Loopback, int.Parse(args[0])));
                        var from = new IPEndPoint(IPAddress.Any, 0);
                        result.Add(Encoding.UTF8.GetString(replies.Receive(ref from)));
                    }
                }
                return result.ToArray();
            }, port.ToString(), replyPort.ToString());

            Assert.Equal(new[] { "True", "first", "second" }, log);
        }

        /// <summary>
        /// A UDP text server that stops sends the text it holds once more to the reply port of
        /// the sender's address, then lets go of its port: text sent there has no answer.
        /// </summary>
        [Fact]
        public void AStoppedUdpTextServerSendsItsTextOnceMoreAndAnswersNoMore()
        {
            int port = PlayerDomain.FreePort(), replyPort = PlayerDomain.FreePort();
            string[] log = PlayerDomain.Run(args =>
            {
                var result = new List<string>();
                var server = new Network.Server.TelnetConnection();
                server.SetLocalPort(int.Parse(args[0]));
                server.SetRemotePort(int.Parse(args[1]));
                server.Start(new IPEndPoint(IPAddress.Loopback, int.Parse(args[0])));
                using (var replies = new UdpClient(new IPEndPoint(IPAddress.Loopback, int.Parse(args[1]))))
                using (var sender = new UdpClient())
                {
                    replies.Client.ReceiveTimeout = 5000;
                    Func<string> receive = () =>
                    {
                        var from = new IPEndPoint(IPAddress.Any, 0);
                        try { return Encoding.UTF8.GetString(replies.Receive(ref from)); }
                        catch (SocketException) { return "no answer"; }
                    };
                    Action<string> send = text =>
                    {
                        byte[] message = Encoding.UTF8.GetBytes("GENERIC_TEXT_PDK<LINE>" + text);
                        sender.Send(message, message.Length, new IPEndPoint(IPAddress.Loopback, int.Parse(args[0])));
                    };
                    send("first");
                    result.Add(receive());
                    server.Stop();
                    result.Add(receive());
                    send("after the stop");
                    result.Add(receive());
                }
                return result.ToArray();
            }, port.ToString(), replyPort.ToString());

            Assert.Equal(new[] { "first", "first", "no answer" }, log);
        }

        /// <summary>
        /// A UDP text server started on an address and port listens there, whatever local port it
        /// held before (here none): text sent to them is answered.
        /// </summary>
        [Fact]
        public void AUdpTextServerListensOnTheEndPointItIsStartedOn()
        {
            int port = PlayerDomain.FreePort(), replyPort = PlayerDomain.FreePort();
            string[] log = PlayerDomain.Run(args => new[] { UdpTextReply(0, int.Parse(args[0]), int.Parse(args[1]), false) }, port.ToString(), replyPort.ToString());

            Assert.Equal(new[] { "text" }, log);
        }

        /// <summary>
        /// An empty datagram sent to the UDP text server is passed over: text sent after it is
        /// answered.
        /// </summary>
        [Fact]
        public void AUdpTextServerAnswersTextSentAfterAnEmptyDatagram()
        {
            int port = PlayerDomain.FreePort(), replyPort = PlayerDomain.FreePort();
            string[] log = PlayerDomain.Run(args => new[] { UdpTextReply(int.Parse(args[0]), int.Parse(args[0]), int.Parse(args[1]), true) }, port.ToString(), replyPort.ToString());

            Assert.Equal(new[] { "text" }, log);
        }

        /// <summary>
        /// A browser's CORS pre-flight, which carries the page's origin, is answered with the
        /// CORS headers.
        /// </summary>
        [Fact]
        public void AWebApiPreFlightWithAnOriginIsAnsweredWithTheCorsHeaders()
        {
            int port = PlayerDomain.FreePort();
            string[] settings = { "WebAPISettings.Enabled", "True", "WebAPISettings.Address", "127.0.0.1", "WebAPISettings.Port", port.ToString() };
            string[] log = PlayerDomain.Run(settings, args =>
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                using (var request = new HttpRequestMessage(HttpMethod.Options, "http://127.0.0.1:" + args[0] + "/api/list-iclips"))
                {
                    request.Headers.Add("Origin", "http://wall.example");
                    request.Headers.Add("Access-Control-Request-Method", "GET");
                    using (var response = client.SendAsync(request).Result)
                        return new[] { (int)response.StatusCode + " " + (response.Headers.Contains("Access-Control-Allow-Origin") ? string.Join(",", response.Headers.GetValues("Access-Control-Allow-Origin")) : "none") };
                }
            }, port.ToString());

            Assert.Equal(new[] { "200 *" }, log);
        }

        /// <summary>
        /// Mirror mode connects to the wall display at the Player's start, posts its location with
        /// the playlist and sends the playlist when the wall display asks; it follows the
        /// playlist's changes and the tab selected.
        /// </summary>
        [Fact]
        public void MirrorModePostsThePlaylistToTheWallDisplayAndFollowsItsChanges()
        {
            int port = PlayerDomain.FreePort();
            string[] settings = MirrorModeSettings(port);
            using (new WallDisplay.WallDisplayServer(port))
            {
                string connected = PlayerDomain.Run(settings, args =>
                {
                    var mirror = ServiceLocator.GetService<IMirrorModeService>();
                    bool up = PlayerDomain.WaitFor(() => mirror.IsConnected);
                    PlayerDomain.OpenFile(args[0]);
                    PlayerDomain.OpenFile(args[1]);
                    ServiceLocator.GetService<IEventHub>().Publish(new TabSelectedEvent { TabName = "Playlist" });
                    System.Threading.Thread.Sleep(1000);
                    return up.ToString();
                }, PlayerDomain.MakeClip("mirror-a", 0.4, 0.5), PlayerDomain.MakeClip("mirror-b", 0.4, 0.5));

                Assert.Equal("True", connected);
                var received = WallDisplay.WallDisplayServer.Received;
                Assert.Contains(received, r => r.StartsWith("POST /api/self location=wall-1 application=mirror {\"ID\":\"main\""));
                Assert.Contains(received, r => r.StartsWith("PlaylistChanged {\"ID\":\"main\"") && r.Contains("\"ClipCount\":1"));
                Assert.Contains(received, r => r.StartsWith("PlaylistChanged") && r.Contains("\"ClipCount\":2") && r.Contains("\"Name\":\"elnenor-player-mirror-b\""));
                Assert.Contains("TabActivated Playlist", received);
            }
        }

        /// <summary>
        /// A running order of the newsroom that becomes the played playlist reaches the wall display.
        /// </summary>
        [Fact]
        public void MirrorModeSendsARunningOrderThatBecomesThePlaylist()
        {
            int port = PlayerDomain.FreePort();
            string[] settings = MirrorModeSettings(port);
            using (new WallDisplay.WallDisplayServer(port))
            {
                PlayerDomain.Run(settings, args =>
                {
                    PlayerDomain.WaitFor(() => ServiceLocator.GetService<IMirrorModeService>().IsConnected);
                    var mos = ServiceLocator.GetService<Elnenor.Player.MosRemote.IMosRemoteService>().GetControlSettings();
                    using (var newsroom = new NewsroomClient(mos.HighPort))
                        newsroom.Request(mos.MosId, "<roCreate><roID>RO9</roID><story><storyID>S1</storyID><item><itemID>A</itemID><objID>" + args[0] + "</objID></item></story></roCreate>");
                    System.Threading.Thread.Sleep(1000);
                    return "";
                }, PlayerDomain.MakeClip("mirror-ro", 0.4, 0.5));

                Assert.Contains(WallDisplay.WallDisplayServer.Received, r => r.StartsWith("PlaylistChanged") && r.Contains("\"ItemID\":\"A\""));
            }
        }

        /// <summary>
        /// Starts a UDP text server holding the local port on 127.0.0.1 at the port, sends it a
        /// text (after an empty datagram, if asked) and returns the reply its reply port gets
        /// ("no answer" if none), then stops it.
        /// </summary>
        private static string UdpTextReply(int localPort, int port, int replyPort, bool emptyFirst)
        {
            var server = new Network.Server.TelnetConnection();
            server.SetLocalPort(localPort);
            server.SetRemotePort(replyPort);
            server.Start(new IPEndPoint(IPAddress.Loopback, port));
            try
            {
                using (var replies = new UdpClient(new IPEndPoint(IPAddress.Loopback, replyPort)))
                using (var sender = new UdpClient())
                {
                    replies.Client.ReceiveTimeout = 5000;
                    if (emptyFirst)
                        sender.Send(new byte[0], 0, new IPEndPoint(IPAddress.Loopback, port));
                    byte[] message = Encoding.UTF8.GetBytes("GENERIC_TEXT_PDK<LINE>text");
                    sender.Send(message, message.Length, new IPEndPoint(IPAddress.Loopback, port));
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    try { return Encoding.UTF8.GetString(replies.Receive(ref from)); }
                    catch (SocketException) { return "no answer"; }
                }
            }
            finally
            {
                server.Stop();
            }
        }

        /// <summary>Mirror mode on, to the wall display on this machine at that port.</summary>
        private static string[] MirrorModeSettings(int port)
        {
            return new[] { "MirrorModeSettings.IsMirrorModeEnabled", "True", "MirrorModeSettings.MirrorModeClientIP", "127.0.0.1",
                "MirrorModeSettings.MirrorModeSignalPort", port.ToString() };
        }

        /// <summary>
        /// The status code and body of a call; a body given is sent as an empty form.
        /// </summary>
        private static string Call(HttpClient client, HttpMethod method, string url, string form)
        {
            var request = new HttpRequestMessage(method, url);
            if (form != null)
                request.Content = new FormUrlEncodedContent(new Dictionary<string, string>());
            using (var response = client.SendAsync(request).Result)
                return (int)response.StatusCode + " " + response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// A client's token: its ticket, and the ticket's HMAC-SHA256 under the client's secret.
        /// </summary>
        private static string Token(string client, string secret)
        {
            string ticket = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"ClientName\":\"" + client + "\"}"));
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret)))
                return ticket + "." + Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(ticket)));
        }
    }
}
