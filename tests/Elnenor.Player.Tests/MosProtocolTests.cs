/*
 * Tests the Player as a MOS device from the newsroom side. For each test the constructor registers
 * any missing services, saves a MOS id and two free loopback ports, and starts a
 * MosProtocolAdapter on them. The test then drives it through NewsroomClient, which sends UTF-16
 * big-endian MOS messages and cuts replies at each closing </mos>. Dispose closes the clients,
 * stops the adapter and deletes the settings file. Other tests build their own MosListener or
 * MosReceiver on the same adapter to check how connections are dropped or fail, and MosStartTests
 * does the same checks through a full Player start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using App.Configuration;
using App.Import.Projects;
using Base;
using Clips;
using Data;
using Elnenor.Player.Logging;
using Elnenor.Player.MosRemote;
using Elnenor.Player.Operations.Playback;
using Elnenor.Player.RemoteControl.MOS;
using Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4;
using Elnenor.Player.Services;
using Elnenor.Player.UI;
using Elnenor.Player.UI.Options;
using Elnenor.Player.Utils;
using Media.Thumbnails;
using MosProtocol;
using Net;
using ProjectManagement;
using ProjectOutput;
using Xunit;

namespace Elnenor.Player.Tests
{
    /// <summary>
    /// Runs after the tests that run in parallel, so the services a start of the Player registers
    /// are either there already or registered here, never twice.
    /// </summary>
    [CollectionDefinition("Player services", DisableParallelization = true)]
    public class PlayerServicesCollection
    {
    }

    /// <summary>
    /// The Player as a MOS device, driven over loopback by a newsroom client that speaks MOS XML
    /// (UTF-16 big-endian) on the ports the settings give.
    /// </summary>
    [Collection("Player services")]
    public class MosProtocolTests : IDisposable
    {
        /// <summary>
        /// Started by the constructor and stopped in Dispose; xUnit builds a new instance of this
        /// class for each test, so each test has its own adapter.
        /// </summary>
        private readonly MosProtocolAdapter adapter;
        /// <summary>
        /// Each connection opened through Connect, kept so Dispose can close it before the adapter
        /// stops.
        /// </summary>
        private readonly List<NewsroomClient> clients = new List<NewsroomClient>();
        /// <summary>
        /// The tests send heartbeat and machine-info requests to this port and running-order
        /// messages to highPort.
        /// </summary>
        private readonly int lowPort;
        private readonly int highPort;

        public MosProtocolTests()
        {
            Register<ILoggerFactory>(() => new Log4NetLoggerFactory(0));
            Register<IEventHub>(() => new DefaultEventHub());
            Register<ISettingsStore>(() => new ConfigurationStore(10));
            Register<IThumbnailProvider>(() => new MediaInfoMediaInfoReader());
            Register(() => new PlaybackController());
            // Must come after PlaybackController is registered, because this factory fetches the
            // controller from ServiceLocator when it runs.
            Register<IProjectManager>(() => new ProjectController(ServiceLocator.GetService<PlaybackController>(), new ProjectLoader()));
            // A Player started here before has ended its windows' thread: its edits run on the caller's.
            ServiceLocator.GetService<IEventHub>().SynchronizationContext = null;
            this.adapter = new MosProtocolAdapter();
            this.lowPort = PlayerDomain.FreePort();
            this.highPort = PlayerDomain.FreePort();
            // The ports and MOS id are written to the adapter's own control settings and saved
            // before Start, so the adapter listens where the tests connect.
            var settings = this.adapter.GetControlSettings();
            settings.Set(RegKeys.MOSClientPort, this.lowPort);
            settings.Set("HighPort", this.highPort);
            settings.Set("MosId", "player.mos");
            settings.Save();
            Assert.True(this.adapter.Start());
        }

        public void Dispose()
        {
            // Clients go first, then the adapter is stopped and deinitialized, and the saved
            // settings file is removed so this test's ports are not left behind.
            this.clients.ForEach(client => client.Dispose());
            this.adapter.Stop();
            this.adapter.Deinitalize();
            System.IO.File.Delete(PlayerDomain.SettingsFile);
        }

        [Fact]
        public void HeartbeatAndMachineInfoAreAnsweredOnTheLowerPort()
        {
            var client = this.Connect(this.lowPort);

            // Request returns the whole <mos> reply, so mosID and ncsID are read from its root and
            // the answer body is a child element.
            var heartbeat = client.Request("player.mos", "<heartbeat><time>2024-01-01T10:00:00</time></heartbeat>");
            Assert.Equal("player.mos", (string)heartbeat.Element("mosID"));
            Assert.Equal(NewsroomClient.NcsId, (string)heartbeat.Element("ncsID"));
            Assert.NotNull(heartbeat.Element("heartbeat").Element("time"));

            var info = client.Request("player.mos", "<reqMachInfo/>").Element("listMachInfo");
            Assert.Equal("Elnenor AB", (string)info.Element("manufacturer"));
            Assert.Equal("2.8.4", (string)info.Element("mosRev"));
            Assert.Equal("player.mos", (string)info.Element("ID"));
            // Only the first three profiles are compared: 0 YES, 1 NO, 2 YES.
            Assert.Equal(new[] { "YES", "NO", "YES" }, info.Element("supportedProfiles").Elements("mosProfile").Take(3).Select(p => p.Value));
        }

        [Fact]
        public void RunningOrderFromTheNewsroomBecomesThePlaylist()
        {
            var projects = ServiceLocator.GetService<IProjectManager>();
            var client = this.Connect(this.highPort);

            // Story gives each item the objID "O" plus its item id, so this running order holds
            // items A and B in S1 and C in S2.
            Assert.Equal("ACK", RoStatus(client.Request("player.mos", "<roCreate><roID>RO1</roID><roSlug>News</roSlug>" +
                Story("S1", "A", "B") + Story("S2", "C") + "</roCreate>")));
            var rundown = projects.RundownList.Single(r => r.ID == "RO1");
            Assert.Equal("RO1", rundown.ID);
            Assert.Equal("News", rundown.Name);
            Assert.Equal("A B C", Items(rundown));
            Assert.Equal("S1", rundown.GetSlots()[0].StoryID);

            // roReplace keeps the same rundown object and renames it; S2 gains item D.
            client.Request("player.mos", "<roReplace><roID>RO1</roID><roSlug>Late news</roSlug>" + Story("S1", "A", "B") + Story("S2", "C", "D") + "</roReplace>");
            Assert.Same(rundown, projects.RundownList.Single(r => r.ID == "RO1"));
            Assert.Equal("Late news A B C D", rundown.Name + " " + Items(rundown));

            // Cue(1) cues B in A B C D; X is inserted before B, so B moves to index 2 and
            // CurrentIndex must follow it there.
            ServiceLocator.GetService<PlaybackController>().Cue(1);
            client.Request("player.mos", "<roItemInsert><roID>RO1</roID><storyID>S1</storyID><itemID>B</itemID><item><itemID>X</itemID><objID>OX</objID><itemEdDur>250</itemEdDur></item></roItemInsert>");
            Assert.Equal("A X B C D", Items(rundown));
            Assert.Equal(2, ServiceLocator.GetService<PlaybackController>().CurrentIndex);
            // The new slot takes its source path from objID OX and its duration from itemEdDur,
            // 250 frames.
            Assert.Equal("OX", rundown.GetSlots()[1].SourcePath);
            Assert.Equal(250, rundown.GetSlots()[1].Duration.TotalFrames);

            // S2 is moved in front of S1, so C D A X B.
            client.Request("player.mos", "<roStoryMove><roID>RO1</roID><storyID>S2</storyID><storyID>S1</storyID></roStoryMove>");
            Assert.Equal("C D A X B", Items(rundown));
            // The last itemID (A) is the target and the ones before it (B) move in front of it:
            // within S1, A X B becomes B A X.
            client.Request("player.mos", "<roItemMoveMultiple><roID>RO1</roID><storyID>S1</storyID><itemID>B</itemID><itemID>A</itemID></roItemMoveMultiple>");
            Assert.Equal("C D B A X", Items(rundown));

            client.Request("player.mos", "<roItemDelete><roID>RO1</roID><storyID>S2</storyID><itemID>C</itemID></roItemDelete>");
            Assert.Equal("D B A X", Items(rundown));
            // An element action that names only a storyID deletes that whole story, so B A X go
            // and D is left.
            client.Request("player.mos", "<roElementAction operation=\"DELETE\"><roID>RO1</roID><element_source><storyID>S1</storyID></element_source></roElementAction>");
            Assert.Equal("D", Items(rundown));

            Assert.Equal("ACK", RoStatus(client.Request("player.mos", "<roDelete><roID>RO1</roID></roDelete>")));
            Assert.DoesNotContain(rundown, projects.RundownList);
            Assert.Empty(ServiceLocator.GetService<PlaybackController>().Items);
            // After roDelete there is no RO1 left, so a story delete on it is refused; StartsWith
            // allows text after NACK.
            Assert.StartsWith("NACK", RoStatus(client.Request("player.mos", "<roStoryDelete><roID>RO1</roID><storyID>S2</storyID></roStoryDelete>")));
        }

        [Fact]
        public void ReadyToAirStatusGoesBackToTheNewsroom()
        {
            var client = this.Connect(this.highPort);

            // The ACK comes first, then the adapter sends roElementStat on the same connection;
            // the roAck sent back answers it so the adapter stops waiting.
            Assert.Equal("ACK", RoStatus(client.Request("player.mos", "<roReadyToAir><roID>RO7</roID><roAir>READY</roAir></roReadyToAir>")));
            var roStatus = client.Receive().Element("roElementStat");
            Assert.Equal("RO", (string)roStatus.Attribute("element"));
            Assert.Equal("RO7", (string)roStatus.Element("roID"));
            Assert.Equal("READY", (string)roStatus.Element("status"));
            client.Send("player.mos", "<roAck><roID>RO7</roID><roStatus>ACK</roStatus></roAck>");
        }

        [Fact]
        public void TheOptionsPageMovesTheListenerToTheClientPortSetThere()
        {
            var oldPort = this.lowPort;
            var newPort = PlayerDomain.FreePort();
            // The page reads the saved settings, so the box must show the port this test's
            // constructor saved.
            using (var page = new CtrlMOSControlSettings())
            {
                page.LoadSettings();
                var portBox = (NumericUpDown)page.Controls.Find("numMOSClientPort", true)[0];
                Assert.Equal(oldPort, portBox.Value);
                portBox.Value = newPort;
                Assert.True(page.ApplyChanges());
            }

            // Once the page is applied, nothing listens on the old port, so TcpClient.Connect
            // fails there.
            Assert.Throws<SocketException>(() => this.Connect(oldPort));
            Assert.NotNull(this.Connect(newPort).Request("player.mos", "<heartbeat/>").Element("heartbeat"));
        }

        [Fact]
        public void MessagesForAnotherMosIdAreIgnored()
        {
            var client = this.Connect(this.lowPort);
            // The message names another MOS id and gets no reply; had it been answered, the next
            // Receive would return that reply instead of the heartbeat.
            client.Send("someone.else", "<reqMachInfo/>");

            Assert.NotNull(client.Request("player.mos", "<heartbeat/>").Element("heartbeat"));
        }

        [Fact]
        public void MessagesSplitAcrossReadsAndJoinedInOneAreEachAnswered()
        {
            var client = this.Connect(this.lowPort);
            var bytes = Encoding.BigEndianUnicode.GetBytes(NewsroomClient.Message("player.mos", "<heartbeat/>") + NewsroomClient.Message("player.mos", "<reqMachInfo/>"));
            // 41 bytes is 20 UTF-16 characters plus half of the 21st, so the break falls inside a
            // message and inside a character.
            client.Write(bytes.Take(41).ToArray());
            System.Threading.Thread.Sleep(100);
            // This second write carries the rest of the first message and all of the second, so
            // the reads split one message and join two.
            client.Write(bytes.Skip(41).ToArray());

            Assert.NotNull(client.Receive().Element("heartbeat"));
            Assert.NotNull(client.Receive().Element("listMachInfo"));
        }

        /// <summary>
        /// A newsroom system that goes away while a message to all waits for another's answer
        /// does not stop the sending, which goes on past it.
        /// </summary>
        [Fact]
        public void AClientLeavingWhileAMessageToAllWaitsForAnotherLetsTheSendingEnd()
        {
            int port = PlayerDomain.FreePort();
            // A listener of its own on a fresh port, so its clients and disconnect event are
            // separate from the adapter's.
            var listener = new MosListener(IPAddress.Loopback, port, this.adapter);
            var left = new System.Threading.ManualResetEventSlim();
            listener.ClientDisconnected += (sender, e) => left.Set();
            listener.Listen();
            var first = this.Connect(port);
            first.Request("player.mos", "<heartbeat/>");
            var second = this.Connect(port);
            second.Request("player.mos", "<heartbeat/>");

            // SendToAllClients runs on its own task because it blocks while waiting for answers;
            // first answers, and second leaves before it answers.
            var sending = System.Threading.Tasks.Task.Run(() => listener.SendToAllClients(new MosMessage { mosID = "player.mos", ncsID = NewsroomClient.NcsId, messageID = "2", Item = new roElementStat { roID = "RO7", status = "READY" } }));
            Assert.NotNull(first.Receive().Element("roElementStat"));
            second.Dispose();
            // Waits up to 2 seconds for the listener to notice that second has gone, then first's
            // roAck lets the sending go on.
            left.Wait(2000);
            first.Send("player.mos", "<roAck><roID>RO7</roID><roStatus>ACK</roStatus></roAck>");

            Assert.True(sending.Wait(5000));
            listener.Dispose();
        }

        /// <summary>
        /// A message sent to a newsroom system that has reset its connection (its receiver not yet
        /// told) lets that client go as disconnected instead of failing the sender, so a message to
        /// all goes on to the next client.
        /// </summary>
        [Fact]
        public void AMessageToAClientThatResetItsConnectionLetsTheClientGo()
        {
            // Port 0 lets the system choose a free port; the listener is stopped once the single
            // socket is accepted.
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            var client = new TcpClient();
            client.Connect((IPEndPoint)server.LocalEndpoint);
            var receiver = new MosReceiver(server.AcceptSocket(), this.adapter);
            server.Stop();
            bool left = false;
            receiver.Disconnected += (sender, e) => left = true;
            // A linger time of zero makes Close reset the connection instead of closing it
            // normally.
            client.LingerState = new LingerOption(true, 0);
            client.Close();
            // Gives the reset time to reach the receiver's socket before the send.
            System.Threading.Thread.Sleep(200);

            receiver.SendMessage(new MosMessage { mosID = "player.mos", ncsID = NewsroomClient.NcsId, messageID = "2", Item = new roElementStat { roID = "RO7", status = "READY" } }, false);

            // Checked right after SendMessage returns, so the disconnect has to be raised while
            // the send runs.
            Assert.True(left);
        }

        /// <summary>
        /// A client whose set-up fails (here a ClientConnected handler throws for it) is closed,
        /// and the listener goes on to accept and answer the clients after it.
        /// </summary>
        [Fact]
        public void AClientWhoseSetUpFailsIsClosedAndTheNextIsAnswered()
        {
            int port = PlayerDomain.FreePort();
            var listener = new MosListener(IPAddress.Loopback, port, this.adapter);
            int connected = 0;
            listener.ClientConnected += (sender, e) =>
            {
                // Interlocked because the handler may run on the listener's threads; only the
                // first client's set-up throws.
                if (System.Threading.Interlocked.Increment(ref connected) == 1)
                    throw new InvalidOperationException("first client refused");
            };
            listener.Listen();
            var first = this.Connect(port);

            // Receive's Assert.True fails with "connection closed" when the read returns 0 bytes,
            // which shows the first client was closed.
            var closed = Assert.Throws<Xunit.Sdk.TrueException>(() => first.Receive());
            Assert.Contains("connection closed", closed.Message);
            Assert.NotNull(this.Connect(port).Request("player.mos", "<heartbeat/>").Element("heartbeat"));
            listener.Dispose();
        }

        /// <summary>
        /// A clone of a media object holds what the object holds: here its duration, a file path
        /// and no proxy.
        /// </summary>
        [Fact]
        public void AMediaObjectsCloneHoldsWhatTheObjectHolds()
        {
            var source = new mosObj { objID = "O1", objDur = 250, objPaths = new objPaths { objPath = new objPath { File = new RemoteControl.MOS.Messages.File { href = "/clips/news.wav" } } } };

            // The clone must carry the duration and file path over, and leave Proxy null as in the
            // source.
            var clone = source.Clone();

            Assert.Equal(250, clone.objDur);
            Assert.Equal("/clips/news.wav", clone.objPaths.objPath.File.href);
            Assert.Null(clone.objPaths.objPath.Proxy);
        }

        /// <summary>
        /// Every connection goes through here so Dispose can close it.
        /// </summary>
        private NewsroomClient Connect(int port)
        {
            var client = new NewsroomClient(port);
            this.clients.Add(client);
            return client;
        }

        private static string Story(string storyId, params string[] itemIds)
        {
            // For example, Story("S1", "A") gives
            // <story><storyID>S1</storyID><item><itemID>A</itemID><objID>OA</objID></item></story>.
            return "<story><storyID>" + storyId + "</storyID>" + string.Concat(itemIds.Select(id => "<item><itemID>" + id + "</itemID><objID>O" + id + "</objID></item>")) + "</story>";
        }

        /// <summary>
        /// The items of the playlist the Player plays, each of the running order (else "?").
        /// </summary>
        private static string Items(ProjectOutputItem rundown)
        {
            // Joins the item ids of the controller's whole playlist, so an item owned by another
            // rundown or by none shows as "?" and stays visible.
            return string.Join(" ", ServiceLocator.GetService<PlaybackController>().Items.Select(clip => clip.OwnerRundown == rundown ? clip.ItemID : "?"));
        }

        private static string RoStatus(XElement reply)
        {
            // Throws if the reply holds no roAck, so a wrong reply type fails the test.
            return (string)reply.Element("roAck").Element("roStatus");
        }

        private static void Register<T>(Func<T> create)
        {
            // Locking on the ServiceLocator type means two test classes starting at once can't
            // both register the same service.
            lock (typeof(ServiceLocator))
            {
                try
                {
                    // Used only as a test for presence: the catch below shows that a missing
                    // service throws KeyNotFoundException, and only then is the factory run.
                    ServiceLocator.GetService<T>();
                }
                catch (KeyNotFoundException)
                {
                    ServiceLocator.RegisterService(create());
                }
            }
        }
    }

    /// <summary>
    /// The MOS ports open from the Player's own start, and a running order of the newsroom is the
    /// playlist it shows and plays: its item, played, tells the newsroom PLAY, then STOP and READY at
    /// its end.
    /// </summary>
    [Collection("Player domain")]
    public class MosStartTests
    {
        [Fact]
        public void ThePlayersStartOpensItsMosPortsAndPlaysTheRunningOrder()
        {
            var reply = PlayerDomain.Run(args =>
            {
                // The ports and MOS id come from the started Player's own settings, not from
                // values this test saved.
                var settings = ServiceLocator.GetService<IMosRemoteService>().GetControlSettings();
                using (var client = new NewsroomClient(settings.LowPort))
                using (var roClient = new NewsroomClient(settings.HighPort))
                {
                    var heartbeat = client.Request(settings.MosId, "<heartbeat/>");
                    var words = new List<string> { settings.MosId, (string)heartbeat.Element("mosID"), (heartbeat.Element("heartbeat") != null).ToString() };
                    // A file opened first, so the roCreate below has to replace it: the grid then
                    // shows one row, item A of RO7.
                    PlayerDomain.OpenFile(args[1]);
                    ServiceLocator.GetService<PlaybackController>().Cue(0);
                    roClient.Request(settings.MosId, "<roCreate><roID>RO7</roID><story><storyID>S1</storyID><item><itemID>A</itemID><objID>" + args[0] + "</objID></item></story></roCreate>");
                    var window = Application.OpenForms.OfType<FrmMain>().First();
                    words.Add("rows:" + window.Invoke((Func<int>)(() => ((DataGridView)window.Controls.Find("dataGridView", true)[0]).RowCount)));
                    // Played through the playout operations, the cued running-order item A goes on
                    // air.
                    ServiceLocator.GetService<IPlayoutOperationManager>().Play();
                    words.Add("on-air:" + ServiceLocator.GetService<PlaybackController>().CurrentClip.ItemID);
                    // Three statuses are expected, PLAY, STOP and READY, each acknowledged so the
                    // next one is sent.
                    for (int i = 0; i < 3; i++)
                    {
                        var status = roClient.Receive().Element("roElementStat");
                        words.Add(string.Join("/", new[] { "roID", "storyID", "itemID", "status" }.Select(name => (string)status.Element(name))));
                        roClient.Send(settings.MosId, "<roAck><roID>RO7</roID><roStatus>ACK</roStatus></roAck>");
                    }
                    return string.Join(" ", words);
                }
            }, PlayerDomain.MakeClip("mos", 0.4, 0.5), PlayerDomain.MakeClip("mos-before", 2, 0.5));

            // Splitting on spaces relies on the MOS id holding no space; words[0] is the settings
            // id, which the heartbeat's mosID must match.
            var words = reply.Split(' ');
            Assert.Equal(new[] { words[0], words[0], "True", "rows:1", "on-air:A", "RO7/S1/A/PLAY", "RO7/S1/A/STOP", "RO7/S1/A/READY" }, words);
        }
    }

    /// <summary>
    /// A newsroom system's end of one MOS connection.
    /// </summary>
    internal class NewsroomClient : IDisposable
    {
        /// <summary>
        /// Put in every message this client sends and expected back as ncsID in replies.
        /// </summary>
        public const string NcsId = "ncs.test";

        private readonly TcpClient tcp = new TcpClient();
        private readonly StringBuilder received = new StringBuilder();
        /// <summary>
        /// A stateful decoder keeps a byte cut off at the end of one read and joins it to the next,
        /// so a character split between reads is not lost.
        /// </summary>
        private readonly Decoder decoder = Encoding.BigEndianUnicode.GetDecoder();

        public NewsroomClient(int port)
        {
            this.tcp.Connect(IPAddress.Loopback, port);
            // After 10 seconds without data a read throws, so a missing reply fails the test
            // instead of hanging it.
            this.tcp.ReceiveTimeout = 10000;
        }

        public void Write(byte[] bytes)
        {
            this.tcp.GetStream().Write(bytes, 0, bytes.Length);
        }

        public static string Message(string mosId, string body)
        {
            // Every message carries messageID 1.
            return "<mos><mosID>" + mosId + "</mosID><ncsID>" + NcsId + "</ncsID><messageID>1</messageID>" + body + "</mos>";
        }

        public void Send(string mosId, string body)
        {
            this.Write(Encoding.BigEndianUnicode.GetBytes(Message(mosId, body)));
        }

        public XElement Request(string mosId, string body)
        {
            this.Send(mosId, body);
            return this.Receive();
        }

        public XElement Receive()
        {
            var buffer = new byte[4096];
            int end;
            // Reads and decodes until the buffered text holds a "</mos>"; text already buffered
            // from an earlier read is checked first.
            while ((end = this.received.ToString().IndexOf("</mos>", StringComparison.Ordinal)) < 0)
            {
                var count = this.tcp.GetStream().Read(buffer, 0, buffer.Length);
                // A read of 0 bytes means the peer closed, which fails with this message.
                Assert.True(count > 0, "connection closed");
                var chars = new char[this.decoder.GetCharCount(buffer, 0, count)];
                this.decoder.GetChars(buffer, 0, count, chars, 0);
                this.received.Append(chars);
            }

            // end + 6 takes the message up to and including its "</mos>" (6 characters); the rest
            // stays buffered for the next call.
            var text = this.received.ToString(0, end + 6);
            this.received.Remove(0, end + 6);
            return XElement.Parse(text);
        }

        public void Dispose()
        {
            this.tcp.Close();
        }
    }
}
