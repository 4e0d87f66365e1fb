/*
 * Starts a message server on a local port and connects two clients to it through CasTalker. Each
 * client sends its user in the handshake, then waits until the user lists it receives show the
 * expected logins. Alice sends a message and then a task addressed to Bob, and Bob must receive
 * both. When Bob disconnects, Alice's next user list holds only one user. The test replaces the
 * static server configuration before it creates the server.
 */
using System;
using System.Collections;
using System.Threading;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Servers;
using Elnenor.Utility;
using Xunit;

namespace Elnenor.Tests
{
	public class MessageServerTests
	{

		/// <summary>
		/// A desktop client of the message server: connects, hands over its user in the handshake
		/// and keeps what the server sends.
		/// </summary>
		sealed class Client : IDisposable
		{
			public readonly CasTalker Talker = new CasTalker(4);
			public readonly ElnenorConnection Server;
			public ElnenorConnection ServerInfo;
			public ArrayList Users;
			public CasMSSPackage Received;
			/// <summary>
			/// These events are set from the talker callbacks, and each successful wait resets
			/// them. Users and Received keep only the latest value.
			/// </summary>
			public readonly AutoResetEvent UserListCame = new AutoResetEvent(false);
			public readonly AutoResetEvent PackageCame = new AutoResetEvent(false);

			public Client(string userName, int port)
			{
				// The server's handshake reply is kept so the test can check which project type
				// answered.
				Talker.OnHandShake += (t, conn) => ServerInfo = conn;
				Talker.OnUserList += (t, conn, count, list) => { Users = list; UserListCame.Set(); };
				Talker.OnMSSCommand += (t, conn, obj) => { Received = (CasMSSPackage)obj; PackageCame.Set(); };
				// A negative result from AddConnection fails the test.
				Assert.True(Talker.AddConnection("127.0.0.1", port) >= 0);
				// The talker is new, so the connection just added is at index 0.
				Server = Talker.ElnenorConnections[0];

				ElnenorConnection me = new ElnenorConnection();
				me.ComputerName = userName + "-pc";
				me.Metususer = new ElnenorUser(userName);
				// The client's own connection description, serialized, is the handshake payload.
				Talker.Send(Server, new CasCommand(CasCommandTypes.HandShake, MtsConverter.ToByteArray(me)));
			}

			public ElnenorUser WaitForUser(string userName)
			{
				// Each list that arrives within 5 s is scanned. A list without the name keeps the
				// loop waiting, and a 5 s gap with no list ends in a TimeoutException.
				while (UserListCame.WaitOne(5000))
					foreach (ElnenorUser user in Users)
						if (user.UserName == userName)
							return user;
				throw new TimeoutException("no user list with " + userName);
			}

			public CasMSSPackage WaitForPackage()
			{
				// If no package arrives within 5 s, the assertion fails. Otherwise the latest
				// package is returned.
				Assert.True(PackageCame.WaitOne(5000));
				return Received;
			}

			public void Dispose()
			{
				Talker.Dispose();
			}
		}

		[Fact]
		public void ClientsLogInListUsersAndSendMessagesAndTasks()
		{
			CasServersStatics.CONFIG = new CasAppOptions();
			CasServersStatics.CONFIG.SetValue("ListenAllIps", true);
			// the client reads the suite's protocol only from ports 6210-6215
			int port = 6211;
			using (CasMSSManager mss = new CasMSSManager(port))
			using (Client alice = new Client("alice", port))
			{
				// Alice waits until she sees herself listed, so her login is complete before Bob
				// connects.
				alice.WaitForUser("alice");
				Assert.Equal(CasProjectType.MSS, alice.ServerInfo.ProjectType);
				using (Client bob = new Client("bob", port))
				{
					// The user object taken from Alice's list becomes the receiver of both
					// packages.
					ElnenorUser bobUser = alice.WaitForUser("bob");
					bob.WaitForUser("alice");

					CasMSSPackage message = new CasMSSPackage();
					message.Command = CasMSSCommand.Message;
					message.Add(CasMSSStatics.kReceivers, new ArrayList { bobUser });
					message.Add(CasMSSStatics.kSender, "alice");
					message.Add(CasMSSStatics.kMessage, "the rushes are in");
					alice.Talker.Send(alice.Server, new CasCommand(CasCommandTypes.MSSManager, MtsConverter.ToByteArray(message)));

					CasMSSPackage got = bob.WaitForPackage();
					// A package sent as Message arrives as MessageTo.
					Assert.Equal(CasMSSCommand.MessageTo, got.Command);
					Assert.Equal("the rushes are in", got.GetString(CasMSSStatics.kMessage));
					Assert.Equal("alice", got.GetString(CasMSSStatics.kSender));

					CasMSSPackage task = new CasMSSPackage();
					task.Command = CasMSSCommand.TaskTo;
					task.Add(CasMSSStatics.kReceivers, new ArrayList { bobUser });
					task.Add(CasMSSStatics.kTask, "log the interview");
					alice.Talker.Send(alice.Server, new CasCommand(CasCommandTypes.MSSManager, MtsConverter.ToByteArray(task)));

					// The earlier wait reset the event, so this call blocks until the task
					// arrives.
					got = bob.WaitForPackage();
					Assert.Equal(CasMSSCommand.TaskTo, got.Command);
					Assert.Equal("log the interview", got.GetString(CasMSSStatics.kTask));
				}
				// bob's leaving reaches alice as a list without him
				Assert.True(alice.UserListCame.WaitOne(5000));
				// After Bob's Dispose, only Alice remains in the list.
				Assert.Single(alice.Users);
			}
		}
	}
}
