using System.Collections.Generic;

namespace Elnenor.MAM.Collections
{
    /// <summary>
    /// Asentkron çalışacak parçalarda kullanmak için
    /// Default: System.Concurrent.ConcurrenctQueue
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IConcurrentQueue<T>
    {
        int Count { get; }
        bool IsEmpty { get; }
        void CopyTo(T[] array, int index);
        void Enqueue(T item);
        IEnumerator<T> GetEnumerator();
        T[] ToArray();
        /// <summary>
        /// Returns false with default(T) in result when nothing was dequeued, so callers must check
        /// the return value.
        /// </summary>
        bool TryDequeue(out T result);
        void Clear();
    }
}
