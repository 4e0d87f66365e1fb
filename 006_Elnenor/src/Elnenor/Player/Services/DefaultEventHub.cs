namespace Elnenor.Player.Services
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Threading;

    public partial class DefaultEventHub : IEventHub
    {
        private SynchronizationContext synchronizationContext;
        /// <summary>
        /// Keyed by Subscription, so lookups depend on the Equals and GetHashCode overrides below,
        /// which currently treat every subscription as equal with a hash of zero.
        /// </summary>
        private readonly IDictionary<Subscription, WaitSubscription> waitSubscriptions;
        /// <summary>
        /// Subscribers grouped by exact event type; lookups use the published type argument, so a
        /// subscription to a base type sits in a different list.
        /// </summary>
        private readonly Dictionary<Type, List<Subscription>> subscribersByType;
        /// <summary>
        /// Lock object intended to guard both subscription tables; any code touching them should
        /// take it so subscribe, publish and reset see a consistent state.
        /// </summary>
        private readonly object syncRoot;

        public SynchronizationContext SynchronizationContext
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // The getter always yields null, so no marshalling context is available to
                // dispatch through.
                return null;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DefaultEventHub()
        {
        }

        /// <summary>
        /// The overloads below only differ in which options they take; omitted options are left to
        /// the fuller overloads.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Subscribe<T>(Action<T> handler)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Subscribe<T>(Action<T> handler, InvokeOption invokeOption)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Subscribe<T>(Action<T> handler, InvokeOption invokeOption, InvokePriority priority)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Subscribe<T>(Action<T> handler, InvokeOption invokeOption, int delay)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Subscribe<T>(Action<T> handler, InvokeOption invokeOption, InvokePriority priority, int delay)
        {
        }

        /// <summary>
        /// Does nothing, so a handler stays registered for as long as its subscription list holds
        /// it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Unsubscribe<T>(Action<T> handler)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetSubscriberCount(Type type)
        {
            // Reports zero for every type, including types with subscriptions.
            return 0;
        }

        /// <summary>
        /// The class constraint keeps event data a reference type, so null can stand for an event
        /// without a payload.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Publish<T>(T eventData)
            where T : class
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Publish<T>(T eventData, InvokeOption invokeOption)
            where T : class
        {
        }

        /// <summary>
        /// Publishes with no payload object at all.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Publish<T>()
            where T : class
        {
        }

        /// <summary>
        /// Empties nothing at present; both subscription tables keep their contents.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Reset()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ShouldInvoke<TEvent>(Subscription subscription, TEvent eventData)
        {
            // Lets every subscription receive every event.
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool TryDeliver<TEvent>(Subscription subscription, TEvent eventData, InvokeOption invokeOption)
        {
            // Reports delivery as successful without invoking the handler.
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RemoveSubscription(Subscription subscription)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Dispatch<TEvent>(Subscription subscription, TEvent eventData)
        {
        }

        /// <summary>
        /// Holds a wait handle together with its thread-pool registration so that the two can be
        /// released as a pair.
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
                    return null;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                }
            }

            public RegisteredWaitHandle RegisteredHandle
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return null;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public WaitSubscription()
            {
            }
        }

        /// <summary>
        /// One registered handler and its delivery settings; the handler is held through a weak
        /// delegate reference, so a subscription should not keep its target object alive.
        /// </summary>
        private class Subscription
        {
            private InvokeOption invokeOption;
            private InvokePriority priorityValue;
            private int delay;
            /// <summary>
            /// Stored but not read; IsEnabled below always reports true.
            /// </summary>
            private bool isEnabled;

            public WeakDelegateReference Reference
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return null;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                }
            }

            public InvokeOption Option
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return default(InvokeOption);
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                }
            }

            public InvokePriority Priority
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return default(InvokePriority);
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                }
            }

            public int Delay
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    // Always zero, so no subscription is treated as delayed.
                    return 0;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                }
            }

            public bool IsEnabled
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return true;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string ToString()
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private bool MatchesSubscription(Subscription other)
            {
                // Treats any two subscriptions as matching.
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override bool Equals(object obj)
            {
                // Equal to any object, so dictionary and list searches will find the first entry
                // they reach.
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override int GetHashCode()
            {
                // A constant hash puts every key in one bucket; it stays consistent with Equals,
                // which always returns true.
                return 0;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Subscription()
            {
            }
        }
    }
}
