/*
 * Adapts the framework ConcurrentQueue to IConcurrentQueue; Count, CopyTo, GetEnumerator and
 * ToArray are met by the base class's public members.
 */
namespace Elnenor.MAM.Collections
{
    public class SystemConcurrentQueue<T> : System.Collections.Concurrent.ConcurrentQueue<T>, IConcurrentQueue<T>
    {
        bool IConcurrentQueue<T>.IsEmpty { get { return IsEmpty; } }
        void IConcurrentQueue<T>.Enqueue(T item) { base.Enqueue(item); }

        bool IConcurrentQueue<T>.TryDequeue(out T result)
        {
            return base.TryDequeue(out result);
        }

        /// <summary>
        /// Loops until TryDequeue fails, so items enqueued by other threads during the loop are
        /// also removed.
        /// </summary>
        public void Clear()
        {
            T lastResult;
            //dispose temizlik işlemi olmadan rahatça pop edebilmek için dispose etmeden sadece temizliyor
            while (base.TryDequeue(out lastResult)) { }
        }
    }
}
