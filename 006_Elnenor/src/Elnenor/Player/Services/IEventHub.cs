/*
 * Typed publish/subscribe hub: handlers subscribe per event type, optionally with an invoke
 * option, a priority and a delay, and publishing sends either an event object or none.
 */
using System;
using System.Threading;

namespace Elnenor.Player.Services
{
	public interface IEventHub
	{
		SynchronizationContext SynchronizationContext { get; set; }

		/// <summary>
		/// Counts subscribers for a runtime Type rather than a generic argument.
		/// </summary>
		int GetSubscriberCount(Type type);

		/// <summary>
		/// Publishes for type T without passing an instance.
		/// </summary>
		void Publish<T>() where T : class;

		void Publish<T>(T eventData) where T : class;

		void Publish<T>(T eventData, InvokeOption invokeOption) where T : class;

		void Reset();

		void Subscribe<T>(Action<T> handler);

		void Subscribe<T>(Action<T> handler, InvokeOption invokeOption);

		void Subscribe<T>(Action<T> handler, InvokeOption invokeOption, InvokePriority priority);

		void Subscribe<T>(Action<T> handler, InvokeOption invokeOption, InvokePriority priority, int delay);

		void Subscribe<T>(Action<T> handler, InvokeOption invokeOption, int delay);

		void Unsubscribe<T>(Action<T> handler);
	}
}
