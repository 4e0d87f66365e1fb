/*
 * Routes published events to handlers subscribed by exact event type. Each subscription holds its
 * handler through a WeakDelegateReference and sits in a per-type list ordered by priority. Publish
 * copies that list under the lock, skips disabled or dead handlers, and passes each subscription
 * to TryDeliver. A subscription with a delay is debounced through a thread-pool wait that is
 * tracked in waitSubscriptions until it fires or is replaced. Deliver then runs the handler
 * inline, queues it on the thread pool, or posts it to the SynchronizationContext set on the hub.
 * One lock object guards both tables and the debounce bookkeeping.
 */
namespace Elnenor.Player.Services
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Threading;

    public partial class DefaultEventHub : IEventHub
    {
        /// <summary>
        /// Null until it is set. Without it, UIThread deliveries run on the publishing thread.
        /// </summary>
        private SynchronizationContext synchronizationContext;
        /// <summary>
        /// Keyed by Subscription, so lookups depend on the Equals and GetHashCode overrides below,
        /// which compare the subscribed delegate.
        /// </summary>
        private readonly IDictionary<Subscription, WaitSubscription> waitSubscriptions;
        /// <summary>
        /// Maps each event type to its subscriptions, kept in delivery order with the highest
        /// priority first.
        /// </summary>
        private readonly Dictionary<Type, List<Subscription>> subscribersByType;
        /// <summary>
        /// Guards both dictionaries and the lists inside subscribersByType. Handlers are called
        /// only after the lock is released, so a handler may subscribe or publish without
        /// deadlocking on it.
        /// </summary>
        private readonly object syncRoot;

        public SynchronizationContext SynchronizationContext
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return synchronizationContext;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                synchronizationContext = value;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DefaultEventHub()
        {
            waitSubscriptions = new Dictionary<Subscription, WaitSubscription>();
            subscribersByType = new Dictionary<Type, List<Subscription>>();
            syncRoot = new object();
        }

        /// <summary>
        /// The shorter overloads all forward to the five-argument one, filling in Blocking, Normal
        /// priority and a delay of 0 for whatever they omit.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Subscribe<T>(Action<T> handler)
        {
            Subscribe(handler, InvokeOption.Blocking, InvokePriority.Normal, 0);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Subscribe<T>(Action<T> handler, InvokeOption invokeOption)
        {
            Subscribe(handler, invokeOption, InvokePriority.Normal, 0);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Subscribe<T>(Action<T> handler, InvokeOption invokeOption, InvokePriority priority)
        {
            Subscribe(handler, invokeOption, priority, 0);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Subscribe<T>(Action<T> handler, InvokeOption invokeOption, int delay)
        {
            Subscribe(handler, invokeOption, InvokePriority.Normal, delay);
        }

        /// <summary>
        /// Priorities compare by their underlying enum values. Example: if the list holds values 5,
        /// 2, 2, a new 2 lands at index 3 (the end), and a new 4 lands at index 1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Subscribe<T>(Action<T> handler, InvokeOption invokeOption, InvokePriority priority, int delay)
        {
            // Null is rejected before the lock is taken, so a failed call creates no list.
            if (handler == null)
                throw new ArgumentNullException("handler");

            // ShouldInvoke skips this subscription once Reference.IsAlive turns false, so a
            // collected subscriber stops receiving events without unsubscribing.
            var subscription = new Subscription
            {
                Reference = new WeakDelegateReference(handler),
                Option = invokeOption,
                Priority = priority,
                Delay = delay,
                IsEnabled = true
            };

            lock (syncRoot)
            {
                List<Subscription> list;
                // The list for T is created on the first subscription and stays, even when empty,
                // until Reset.
                if (!subscribersByType.TryGetValue(typeof(T), out list))
                {
                    list = new List<Subscription>();
                    subscribersByType.Add(typeof(T), list);
                }

                // Contains uses Subscription.Equals, which compares only the handler. Subscribing
                // the same handler again with other options or another priority is therefore
                // ignored, and the first settings stay.
                if (list.Contains(subscription))
                    return;

                // Higher priorities are delivered first; equal priorities keep their order.
                int index = list.FindIndex(s => s.Priority < priority);
                // FindIndex returns -1 when nothing has a lower priority, and the subscription is
                // then appended.
                list.Insert(index < 0 ? list.Count : index, subscription);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Unsubscribe<T>(Action<T> handler)
        {
            lock (syncRoot)
            {
                List<Subscription> list;
                // A null handler or a type with no list makes the call a no-op.
                if (handler == null || !subscribersByType.TryGetValue(typeof(T), out list))
                    return;

                // Only the first subscription whose Reference.Equals accepts the handler is
                // removed. RemoveSubscription takes syncRoot again, which is fine because a C#
                // lock is reentrant on the same thread.
                var subscription = list.Find(s => s.Reference.Equals(handler));
                if (subscription != null)
                    RemoveSubscription(subscription);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetSubscriberCount(Type type)
        {
            lock (syncRoot)
            {
                List<Subscription> list;
                // The count includes disabled subscriptions and those whose handler was collected,
                // since nothing here takes them out of the list.
                return subscribersByType.TryGetValue(type, out list) ? list.Count : 0;
            }
        }

        /// <summary>
        /// Matching is on the exact type, so subscribers of a base type or interface of T do not
        /// get the event. Each subscription's own InvokeOption decides which thread runs it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Publish<T>(T eventData)
            where T : class
        {
            foreach (var subscription in GetSubscriptions(typeof(T)))
                TryDeliver(subscription, eventData, subscription.Option);
        }

        /// <summary>
        /// The given option overrides every subscription's own option for this event only. Priority
        /// order and delay still apply.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Publish<T>(T eventData, InvokeOption invokeOption)
            where T : class
        {
            foreach (var subscription in GetSubscriptions(typeof(T)))
                TryDeliver(subscription, eventData, invokeOption);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Publish<T>()
            where T : class
        {
            // Sends null as the event data, so handlers for T must accept null.
            Publish<T>(null);
        }

        /// <summary>
        /// Empties both subscription tables and cancels pending delayed deliveries.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Reset()
        {
            // Unregister(null) stops each pending timer. A callback that has not yet taken the
            // lock finds its entry gone and returns without delivering.
            lock (syncRoot)
            {
                foreach (var wait in waitSubscriptions.Values)
                    wait.RegisteredHandle.Unregister(null);
                waitSubscriptions.Clear();
                subscribersByType.Clear();
            }
        }

        /// <summary>
        /// A copy of the subscriptions of one type, so handlers may subscribe and unsubscribe while
        /// an event is delivered.
        /// </summary>
        private List<Subscription> GetSubscriptions(Type type)
        {
            lock (syncRoot)
            {
                List<Subscription> list;
                // An unknown type yields an empty list, so publishing with no subscribers does
                // nothing.
                return subscribersByType.TryGetValue(type, out list) ? new List<Subscription>(list) : new List<Subscription>();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ShouldInvoke<TEvent>(Subscription subscription, TEvent eventData)
        {
            // eventData plays no part; only enabled subscriptions with a live reference pass.
            return subscription.IsEnabled && subscription.Reference != null && subscription.Reference.IsAlive;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool TryDeliver<TEvent>(Subscription subscription, TEvent eventData, InvokeOption invokeOption)
        {
            if (!ShouldInvoke(subscription, eventData))
                return false;

            // Delay is in milliseconds, because it becomes the timeout passed to
            // RegisterWaitForSingleObject.
            if (subscription.Delay > 0)
            {
                // A delayed subscription gets only the last event of a burst: each new event
                // cancels the pending one and starts the delay again.
                lock (syncRoot)
                {
                    WaitSubscription wait;
                    // Cancels the older timer. If that timer has already fired, its callback sees
                    // a newer entry and drops its event.
                    if (waitSubscriptions.TryGetValue(subscription, out wait))
                        wait.RegisteredHandle.Unregister(null);

                    wait = new WaitSubscription { Handle = new ManualResetEvent(false) };
                    // The event is never set, so the wait always ends by timeout after Delay
                    // milliseconds. With executeOnlyOnce set to true, the callback runs at most
                    // once.
                    wait.RegisteredHandle = ThreadPool.RegisterWaitForSingleObject(wait.Handle, (state, timedOut) =>
                    {
                        lock (syncRoot)
                        {
                            WaitSubscription current;
                            // state is this wait's own object, and a mismatch means a later event
                            // replaced it. Example: with Delay 200, event A at 0 ms and event B at
                            // 50 ms, A's wait is replaced at 50 ms. B is delivered at about 250 ms
                            // and A never is.
                            if (!waitSubscriptions.TryGetValue(subscription, out current) || current != state)
                                return;
                            waitSubscriptions.Remove(subscription);
                        }
                        // Runs outside the lock, on the thread-pool thread that ran the timer,
                        // unless Deliver hands the call on elsewhere.
                        Deliver(subscription, eventData, invokeOption);
                    }, wait, subscription.Delay, true);
                    // Stored while the lock is still held. A timer that fires at once then blocks
                    // on syncRoot until the entry exists, instead of finding nothing and dropping
                    // the event.
                    waitSubscriptions[subscription] = wait;
                }
                // True means the delivery is scheduled, not that the handler has run.
                return true;
            }

            Deliver(subscription, eventData, invokeOption);
            return true;
        }

        private void Deliver<TEvent>(Subscription subscription, TEvent eventData, InvokeOption invokeOption)
        {
            // Read once, so a concurrent change to SynchronizationContext cannot come between the
            // null check and the Post.
            var context = synchronizationContext;
            // UIThread posts only when the caller is on a different context. On that context
            // itself, or with no context set, the handler runs inline, and Blocking or any other
            // option also runs inline.
            if (invokeOption == InvokeOption.UIThread && context != null && context != SynchronizationContext.Current)
                context.Post(state => Dispatch(subscription, eventData), null);
            else if (invokeOption == InvokeOption.ThreadPool)
                ThreadPool.QueueUserWorkItem(state => Dispatch(subscription, eventData));
            else
                Dispatch(subscription, eventData);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RemoveSubscription(Subscription subscription)
        {
            // Removes entries by reference from every type list, then cancels any pending delayed
            // delivery of the same subscription.
            lock (syncRoot)
            {
                foreach (var list in subscribersByType.Values)
                    list.RemoveAll(s => ReferenceEquals(s, subscription));

                WaitSubscription wait;
                if (waitSubscriptions.TryGetValue(subscription, out wait))
                {
                    wait.RegisteredHandle.Unregister(null);
                    waitSubscriptions.Remove(subscription);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Dispatch<TEvent>(Subscription subscription, TEvent eventData)
        {
            // Checked again because a queued, posted or delayed delivery can run after the
            // subscription has been disabled.
            if (subscription.IsEnabled)
                subscription.Reference.GetTypedAction<TEvent>()(eventData);
        }

        /// <summary>
        /// Pairs the never-signalled event used as a timer with its thread-pool registration, which
        /// is what Unregister cancels.
        /// </summary>
        private class WaitSubscription
        {
            private WaitHandle waitHandle;
            private RegisteredWaitHandle registeredWait;

            public WaitHandle Handle
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return waitHandle;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    waitHandle = value;
                }
            }

            public RegisteredWaitHandle RegisteredHandle
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return registeredWait;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    registeredWait = value;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public WaitSubscription()
            {
            }
        }

        /// <summary>
        /// One handler's entry, holding its reference, thread option, priority and debounce delay
        /// in milliseconds.
        /// </summary>
        private class Subscription
        {
            private InvokeOption invokeOption;
            private InvokePriority priorityValue;
            private int delay;
            private bool isEnabled;

            public WeakDelegateReference Reference { get; set; }

            public InvokeOption Option
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return invokeOption;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    invokeOption = value;
                }
            }

            public InvokePriority Priority
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return priorityValue;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    priorityValue = value;
                }
            }

            public int Delay
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return delay;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    delay = value;
                }
            }

            public bool IsEnabled
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return isEnabled;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    isEnabled = value;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string ToString()
            {
                // Shows the handler's method name followed by option, priority and delay; it
                // relies on Reference still returning a delegate.
                return string.Format("{0} ({1}, {2}, {3} ms)", Reference.GetDelegate().Method.Name, invokeOption, priorityValue, delay);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private bool MatchesSubscription(Subscription other)
            {
                // Compares this reference against the other subscription's delegate; a null or
                // non-Subscription other is unequal.
                return other != null && Reference.Equals(other.Reference.GetDelegate());
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override bool Equals(object obj)
            {
                // Two subscriptions of the same handler are equal, whatever their options.
                return MatchesSubscription(obj as Subscription);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override int GetHashCode()
            {
                // Hashes only the reference, so option, priority and delay do not affect it, just
                // as Equals ignores them.
                return Reference.GetHashCode();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Subscription()
            {
            }
        }
    }
}
