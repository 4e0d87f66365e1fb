/*
 * Typed publish/subscribe hub: handlers subscribe per event type with an optional invoke option,
 * priority and delay, and publishers raise events of that type with or without data.
 */
using System;
using System.Threading;


namespace Elnenor.MAM.Services
{

    public interface IEventHub
    {

        int GetSubscriberCount(Type type);

        /// <summary>
        /// Publishes by type alone, with no event data.
        /// </summary>
        void Publish<T>();


        void Publish<T>(T eventData);

        void Publish<T>(T eventData, InvokeOption invokeOption);


        void Reset();

        void Subscribe<T>(Action<T> handler);

        void Subscribe<T>(Action<T> handler, InvokeOption invokeOption);

        void Subscribe<T>(Action<T> handler, InvokeOption invokeOption, InvokePriority priority);

        void Subscribe<T>(Action<T> handler, InvokeOption invokeOption, InvokePriority priority, int delay);

        void Subscribe<T>(Action<T> handler, InvokeOption invokeOption, int delay);


        void Unsubscribe<T>(Action<T> handler);



        SynchronizationContext SynchronizationContext { get; set; }
    }

    public enum InvokeOption
    {
        ThreadPool = 0,
        UIThread = 1,
        Blocking = 2,
    }

    /// <summary>
    /// Priority values rise from Lowest at 0 to Highest at 4.
    /// </summary>
    public enum InvokePriority
    {
        Lowest = 0,
        Low = 1,
        Normal = 2,
        High = 3,
        Highest = 4
    }
}
