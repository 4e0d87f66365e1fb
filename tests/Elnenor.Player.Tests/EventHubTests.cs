/*
 * Checks the event hub's delivery rules, each test on its own DefaultEventHub. Delivery order by
 * priority, filtering by event type and removal by delegate are checked synchronously. A recording
 * SynchronizationContext checks UI-thread handlers, and a bounded wait checks that a delayed
 * handler collapses a burst.
 */
using System.Collections.Generic;
using System.Threading;
using Elnenor.Player.Services;
using Xunit;

namespace Elnenor.Player.Tests
{
    public class EventHubTests
    {
        private class Saved { public string Name; }

        private class Other { }

        [Fact]
        public void PublishReachesTheSubscribersOfItsTypeInPriorityOrderUntilTheyUnsubscribe()
        {
            var hub = new DefaultEventHub();
            var heard = new List<string>();
            // Both handlers are kept in variables because Unsubscribe is passed the same delegate
            // instance that was subscribed.
            System.Action<Saved> low = e => heard.Add("low " + e.Name);
            System.Action<Saved> high = e => heard.Add("high " + e.Name);
            hub.Subscribe(low, InvokeOption.Blocking, InvokePriority.Low);
            hub.Subscribe(high, InvokeOption.Blocking, InvokePriority.High);
            hub.Subscribe<Other>(e => heard.Add("other"));

            // High runs before Low, and the Other handler never fires for a Saved event, so "a"
            // gives "high a", "low a".
            hub.Publish(new Saved { Name = "a" });
            hub.Unsubscribe(high);
            hub.Publish(new Saved { Name = "b" });

            Assert.Equal(new[] { "high a", "low a", "low b" }, heard);
            Assert.Equal(1, hub.GetSubscriberCount(typeof(Saved)));
        }

        [Fact]
        public void UiThreadHandlersRunThroughTheSynchronizationContext()
        {
            var context = new RecordingContext();
            var hub = new DefaultEventHub { SynchronizationContext = context };
            string heard = null;
            // A UIThread handler is handed to the context's Post, and the recording context only
            // queues it; so heard stays null until RunPosted runs the queue.
            hub.Subscribe<Saved>(e => heard = e.Name, InvokeOption.UIThread);

            hub.Publish(new Saved { Name = "x" });
            Assert.Null(heard);
            context.RunPosted();
            Assert.Equal("x", heard);
        }

        [Fact]
        public void ADelayedSubscriberGetsOnlyTheLastEventOfABurst()
        {
            var hub = new DefaultEventHub();
            var heard = new List<string>();
            var done = new ManualResetEventSlim();
            // The handler is subscribed with 200 as its delay, and the three publishes below come
            // well inside it, so only "3" should arrive.
            hub.Subscribe<Saved>(e => { lock (heard) heard.Add(e.Name); done.Set(); }, InvokeOption.Blocking, 200);

            hub.Publish(new Saved { Name = "1" });
            hub.Publish(new Saved { Name = "2" });
            hub.Publish(new Saved { Name = "3" });

            Assert.True(done.Wait(5000));
            // The extra wait gives "1" or "2" time to show up late; with it, the list holding just
            // "3" is a real result.
            Thread.Sleep(400);
            Assert.Equal(new[] { "3" }, heard);
        }

        /// <summary>
        /// Post only records each callback with its state, and RunPosted replays them in the order
        /// posted on the calling thread.
        /// </summary>
        private class RecordingContext : SynchronizationContext
        {
            private readonly List<KeyValuePair<SendOrPostCallback, object>> posted = new List<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state)
            {
                posted.Add(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }

            public void RunPosted()
            {
                foreach (var call in posted)
                    call.Key(call.Value);
            }
        }
    }
}
