using System;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.ServiceModel;
using System.Threading;
using Elnenor.MIRService1;
using Xunit;

namespace Elnenor.Tests
{
    public class MirSceneQueryTests
    {
        /// <summary>The video retrieval service's scene query, as the test hosts it.</summary>
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
        class SceneQueryService : ISceneQuery
        {
            string m_Set;
            int m_Width;

            public void Match(Bitmap image, int flags, int top, int update, string[] setNames)
            {
                m_Set = setNames[0];
                m_Width = image.Width;
                OperationContext.Current.GetCallbackChannel<ISceneQueryCallback>().ProgressChanged(true, 100);
            }

            public void AbortQuery()
            {
            }

            public void Stop()
            {
            }

            public Scene[] Retrieve()
            {
                return new[] { new Scene { Id = m_Width, Start = 1.5, End = 4, Score = m_Set == "news" ? 0.9 : 0 } };
            }
        }

        class Progress : ISceneQueryCallback
        {
            public readonly ManualResetEvent Complete = new ManualResetEvent(false);

            public void ProgressChanged(bool isComplete, int progress)
            {
                if (isComplete && progress == 100)
                    Complete.Set();
            }
        }

        /// <summary>
        /// The duplex client sends a picture to match, is called back when the query is complete
        /// and retrieves the matched scenes. Mono's WCF leaves an ambient transaction on the
        /// threads that open a host or call a service (later database connections would enlist in
        /// it), so the exchange runs on a thread of its own.
        /// </summary>
        [Fact]
        public void SceneQueryReachesTheServiceAndRetrievesScenes()
        {
            ExceptionDispatchInfo failure = null;
            Thread exchange = new Thread(() =>
            {
                try
                {
                    QueryScenes();
                }
                catch (Exception e)
                {
                    failure = ExceptionDispatchInfo.Capture(e);
                }
            });
            exchange.Start();
            exchange.Join();
            if (failure != null)
                failure.Throw();
        }

        static void QueryScenes()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            EndpointAddress address = new EndpointAddress("net.tcp://127.0.0.1:" + port + "/SceneQuery");
            ServiceHost host = new ServiceHost(typeof(SceneQueryService));
            host.AddServiceEndpoint(typeof(ISceneQuery), new NetTcpBinding(SecurityMode.None), address.Uri);
            host.Open();
            try
            {
                Progress progress = new Progress();
                SceneQueryClient client = new SceneQueryClient(new InstanceContext(progress), new NetTcpBinding(SecurityMode.None), address);
                client.Match(new Bitmap(32, 18), 0, 10, 1, new[] { "news" });
                Assert.True(progress.Complete.WaitOne(5000));
                Scene scene = Assert.Single(client.Retrieve());
                Assert.Equal(32, scene.Id);
                Assert.Equal(0.9, scene.Score);
                Assert.Equal(1.5, scene.Start);
                // Stop ends the session (IsTerminating); the channel is then dropped
                client.Stop();
                ((ICommunicationObject)client).Abort();
            }
            finally
            {
                host.Close();
            }
        }
    }
}
