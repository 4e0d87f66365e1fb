using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Elnenor.Player.Services
{
    /**
     * @brief Manages communication between different entities independent of their namespace, assembly and lifetime.
     */
    public partial class DefaultEventHub : IEventHub
    {
        /**
         * @brief A weak reference to the subscriber of an event that implements Equals.
         */
        private class WeakDelegateReference : WeakReference, IEquatable<Delegate>
        {
            /// <summary>
            /// A strong reference to the delegate, so the base weak reference never decides on its
            /// own when the subscriber is gone.
            /// </summary>
            private readonly Delegate target;

            public WeakDelegateReference(Delegate subscriber) : base(subscriber)
            {
                target = subscriber;
            }

            /**
             * @brief Always returns true, since we cannot check for delegate's target validity without causing a scope leak.
             */
            public override bool IsAlive
            {
                // Subscriptions never look dead from here, so removing a subscriber is up to the
                // hub.
                [MethodImpl(MethodImplOptions.AggressiveInlining)] get { return true; }
            }

            /**
             * @brief Returns the delegate's target action.
             */
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public Action<T> GetTypedAction<T>()
            {
                return (Action<T>)target;
            }

            /**
             * @brief Returns the cached delegate target object.
             */
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public Delegate GetDelegate()
            {
                return target;
            }

            /**
             * @brief Compares equality between the subscriber object and a delegate.
             */
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public bool Equals(Delegate other)
            {
                // Delegate equality compares target and method. A new delegate for the same
                // handler therefore matches the stored subscription.
                return Equals(target, other);
            }

            /**
             * @brief Returns the subscriber hash code.
             */
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public override int GetHashCode()
            {
                // Hashing follows the delegate, which keeps it consistent with Equals for lookups
                // in hashed collections.
                return target.GetHashCode();
            }
        }
    }
}
