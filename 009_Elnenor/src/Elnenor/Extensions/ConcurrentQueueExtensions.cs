/*
 * Empties a concurrent queue by dequeuing and discarding items until none remain.
 */
using System.Collections.Concurrent;

namespace Elnenor.Extensions
{
	public static class ConcurrentQueueExtensions
	{
        public static void Clear<T>(this ConcurrentQueue<T> queue)
        {
            T _;
            while (queue.TryDequeue(out _));
        }
	}
}
