/*
 * Tests the client side of the processing-server exchange against a second CasTalker that stands
 * in for the server on loopback port 6213. Each test creates a ProcessingServer and then a client
 * talker from Connect, which becomes the application's talker through the service locator. It then
 * drives MPSHelper, MPSCommunicator and MPSListener, while the server end takes each package with
 * Next and replies with Answer. Answer replies on the connection that the last Next recorded, so
 * every Answer must follow a Next. Calls that block until the server replies run on a task, so the
 * test thread can play the server meanwhile.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;
using Elnenor.Servers;
using Elnenor.Servers.MPS;
using Elnenor.Utility;
using Moq;
using Xunit;

namespace Elnenor.Tests
{
	public class ProcessingServerClientTests
	{
		/// <summary>
		/// The processing server's end: a CasTalker on the MPS port that keeps what comes in and
		/// answers through the connection it came on.
		/// </summary>
		sealed class ProcessingServer : System.IDisposable
		{
			public readonly CasTalker Talker = new CasTalker(6213, new List<string> { "127.0.0.1" }, 4);
			/// <summary>
			/// The talker's OnMPSCommand handler fills this, and Next drains it on the test thread;
			/// each package travels with the connection it came on.
			/// </summary>
			readonly BlockingCollection<KeyValuePair<ElnenorConnection, MPSPackage>> m_Received = new BlockingCollection<KeyValuePair<ElnenorConnection, MPSPackage>>();
			/// <summary>
			/// Next sets this and Answer reads it; it is null until the first Next.
			/// </summary>
			ElnenorConnection m_Client;

			public ProcessingServer()
			{
				Talker.OnMPSCommand += (t, conn, obj) => m_Received.Add(new KeyValuePair<ElnenorConnection, MPSPackage>(conn, (MPSPackage)obj));
			}

			public MPSPackage Next(MPSMessageType expected)
			{
				KeyValuePair<ElnenorConnection, MPSPackage> got;
				// Waits at most 5 seconds, so a package that never comes fails the test here
				// instead of hanging it.
				Assert.True(m_Received.TryTake(out got, 5000));
				Assert.Equal(expected, got.Value.Command);
				// Remembered so that the following Answer replies through the connection this
				// package came on.
				m_Client = got.Key;
				return got.Value;
			}

			public void Answer(MPSPackage pack)
			{
				// The package is serialised with MtsConverter and wrapped in an MPSManager
				// CasCommand.
				Talker.Send(m_Client, new CasCommand(CasCommandTypes.MPSManager, MtsConverter.ToByteArray(pack)));
			}

			public void Dispose()
			{
				Talker.Dispose();
			}
		}

		/// <summary>
		/// The client's talker, known to the application and connected to the server as
		/// MPSHelper.ConnectToMPSSs connects it.
		/// </summary>
		static CasTalker Connect()
		{
			CasTalker talker = new CasTalker(4);
			Mock<IApplicationInformer> informer = new Mock<IApplicationInformer>();
			informer.Setup(i => i.Talker).Returns(talker);
			// Removes any informer registered by an earlier test before this one is added.
			ServiceLocator.ClearAll();
			ServiceLocator.RegisterService<IApplicationInformer>(informer.Object);
			// A negative result from AddConnection fails the test.
			Assert.True(talker.AddConnection("127.0.0.1", null, 6213) >= 0);
			return talker;
		}

		[Fact]
		public void JobIsSubmittedFollowedCancelledAndReprioritised()
		{
			using (ProcessingServer mps = new ProcessingServer())
			using (CasTalker talker = Connect())
			{
				MPSListener listener = new MPSListener(talker);
				BlockingCollection<MPSPackage> progress = new BlockingCollection<MPSPackage>();
				BlockingCollection<MPSPackage> cancelled = new BlockingCollection<MPSPackage>();
				listener.ProgressPackage += (l, conn, pack) => progress.Add(pack);
				listener.RemoveCancelPackage += (l, conn, pack) => cancelled.Add(pack);
				listener.StartListening();

				MPSPackage job = new MPSPackage(MPSMessageType.Transcode);
				job.ParameterCollection.Add(MPSParameterKeys.SourceFilePath, "/media/in.mxf");
				MPSHelper.SendMPSPackage("127.0.0.1", job);
				// The server receives the job with the PackageID it was created with.
				Assert.Equal(job.PackageID, mps.Next(MPSMessageType.Transcode).PackageID);

				// The third argument names the job; the listener reports it as RelatedPackageID.
				MPSPackage step = new MPSPackage(MPSMessageType.Progress, MPSPackageType.Command, job.PackageID);
				// A range of 0 to 100 with Current at 40 gives a Percent of 40, which is checked
				// below.
				step.ParameterCollection.Add(MPSParameterKeys.ProgressArgs, new MtsProgressArg(0, 100) { Current = 40 });
				mps.Answer(step);
				MPSPackage seen;
				Assert.True(progress.TryTake(out seen, 5000));
				Assert.Equal(job.PackageID, seen.RelatedPackageID);
				Assert.Equal(40, ((MtsProgressArg)seen.ParameterCollection[MPSParameterKeys.ProgressArgs]).Percent);

				// the status is asked and waited for
				using (MPSCommunicator communicator = new MPSCommunicator(talker))
				{
					communicator.MPSName = "127.0.0.1";
					MPSPackage ask = MPSHelper.PrepareGetJobStatusMessage(job.PackageID);
					// SendCommand waits up to 5000 ms for the reply, so it runs on a task while
					// the test thread answers as the server.
					System.Threading.Tasks.Task<MPSPackage> answer = System.Threading.Tasks.Task.Run(() => communicator.SendCommand(ask, false, 5000));
					MPSPackage asked = mps.Next(MPSMessageType.GetJobStatus);
					Assert.Equal(job.PackageID, asked.ParameterCollection[MPSParameterKeys.JobId]);
					// The status reply carries the ID of the question package, not the job's ID.
					MPSPackage status = new MPSPackage(MPSMessageType.GetJobStatus, MPSPackageType.Command, asked.PackageID);
					status.ParameterCollection.Add(MPSParameterKeys.JobStatus, MPSJobStatus.Running);
					mps.Answer(status);
					// Result blocks until SendCommand has returned the server's reply.
					Assert.Equal(MPSJobStatus.Running, answer.Result.ParameterCollection[MPSParameterKeys.JobStatus]);
				}

				// SetJobPriority is not awaited, so a plain Next receives it.
				MPSHelper.SetJobPriority("127.0.0.1", job.PackageID, MPSJobPriority.High);
				MPSPackage priority = mps.Next(MPSMessageType.SetJobPriority);
				Assert.Equal(job.PackageID, priority.ParameterCollection[MPSParameterKeys.JobId]);
				Assert.Equal(MPSJobPriority.High, priority.ParameterCollection[MPSParameterKeys.JobPriority]);

				// CancelJob waits for the server's answer, which the listener reports too
				System.Threading.Tasks.Task cancel = System.Threading.Tasks.Task.Run(() => MPSHelper.CancelJob("127.0.0.1", job.PackageID));
				MPSPackage cancelAsked = mps.Next(MPSMessageType.CancelJob);
				// The cancel request carries the job ID as a one-element list.
				Assert.Equal(new List<string> { job.PackageID }, cancelAsked.ParameterCollection[MPSParameterKeys.JobIdList]);
				MPSPackage done = new MPSPackage(MPSMessageType.CancelJob, MPSPackageType.Command, cancelAsked.PackageID);
				done.ParameterCollection.Add(MPSParameterKeys.CommandResultType, MPSCommandResult.Successful);
				mps.Answer(done);
				// The cancel task ends only after the server's answer arrives, and the listener
				// then reports that answer as related to the cancel request.
				Assert.True(cancel.Wait(5000));
				Assert.True(cancelled.TryTake(out seen, 5000));
				Assert.Equal(cancelAsked.PackageID, seen.RelatedPackageID);
			}
		}

		[Fact]
		public void ListenerSkipsDefaultPackagesAndReportsRejectedCommands()
		{
			using (ProcessingServer mps = new ProcessingServer())
			using (CasTalker talker = Connect())
			{
				MPSListener listener = new MPSListener(talker);
				BlockingCollection<MPSPackage> progress = new BlockingCollection<MPSPackage>();
				BlockingCollection<MPSPackage> rejected = new BlockingCollection<MPSPackage>();
				listener.ProgressPackage += (l, conn, pack) => progress.Add(pack);
				listener.CommandUnsuccessful += (l, conn, pack) => rejected.Add(pack);
				listener.StartListening();

				MPSPackage job = new MPSPackage(MPSMessageType.Transcode);
				MPSHelper.SendMPSPackage("127.0.0.1", job);
				mps.Next(MPSMessageType.Transcode);

				// A progress package of type Default, which the listener must not report as
				// progress.
				MPSPackage unsent = new MPSPackage(MPSMessageType.Progress, MPSPackageType.Default, job.PackageID);
				mps.Answer(unsent);
				MPSPackage refusal = new MPSPackage(MPSMessageType.Transcode, MPSPackageType.Command, job.PackageID);
				// A Rejected result makes the listener raise CommandUnsuccessful.
				refusal.ParameterCollection.Add(MPSParameterKeys.CommandResultType, MPSCommandResult.Rejected);
				mps.Answer(refusal);

				MPSPackage seen;
				Assert.True(rejected.TryTake(out seen, 5000));
				Assert.Equal(refusal.PackageID, seen.PackageID);
				// The refusal, sent after the Default package, has already been reported, so half
				// a second with no progress event shows that the Default package was skipped.
				Assert.False(progress.TryTake(out seen, 500));
			}
		}
	}
}
