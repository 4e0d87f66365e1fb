/*
 * Implements the concurrent queue interface without storing anything: Enqueue discards items,
 * TryDequeue always fails with default(T), and enumeration, CopyTo and ToArray yield nothing.
 */
using System.Collections.Generic;

namespace Elnenor.MAM.Collections
{
    public class FakeConcurrentQueue<T> : IConcurrentQueue<T>
    {
        /// <summary>
        /// Count is freely settable and never tracks Enqueue; IsEmpty reads only it, and Clear
        /// resets it to zero.
        /// </summary>
        public int Count { get; set; }
        public bool IsEmpty { get { return Count == 0; } }

        public void Clear()
        {
            Count = 0;
        }

        public void CopyTo(T[] array, int index)
        { }

        public void Enqueue(T item)
        {}

        public IEnumerator<T> GetEnumerator()
        {
            yield break;
        }

        public T[] ToArray()
        {
            return new T[0]{};
        }

        public bool TryDequeue(out T result)
        {
            result = default(T);
            return false;
        }

    }
}
