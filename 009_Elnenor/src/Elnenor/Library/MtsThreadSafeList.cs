using System;
using System.Collections.Generic;

namespace Elnenor.Library
{
    /// <summary>
    /// A collection that stores objects in a list that is safe for accessing from multiple threads.
    /// </summary>
    public class MtsThreadSafeList<T>
    {
        #region public delegate void AddRemoveHandler

        /// <summary>
        /// Delegate which is called when an item is added/removed to/from the list.
        /// </summary>
        public delegate void AddRemoveHandler(MtsThreadSafeList<T> sender, T item);
        #endregion public delegate void AddRemoveHandler
        #region public delegate void GenEventHandler

        /// <summary>
        /// Delegate which is called when the list is cleared.
        /// </summary>
        public delegate void GenEventHandler(MtsThreadSafeList<T> sender);
        #endregion public delegate void GenEventHandler
        
        /// <summary>
        /// The internal list that store the items.
        /// </summary>
        private List<T> m_List;

        /// <summary>
        /// Initializes a new instance of the ThreadSafeList class.
        /// </summary>
        public MtsThreadSafeList()
        {
            // Every member locks on this instance, so outside code that locks the same object
            // waits on the list too.
            this.m_List = new List<T>();
        }

        #region public MtsThreadSafeList(int capacity)
        /// <summary>
        /// Initializes a new instance of the ThreadSafeList class.
        /// </summary>
        public MtsThreadSafeList(int capacity)
        {
            this.m_List = new List<T>(capacity);
        }
        #endregion public MtsThreadSafeList(int capacity)

        #region public MtsThreadSafeList(List<T> initialItems)
        /// <summary>
        /// Initializes a new instance of the ThreadSafeList class.
        /// </summary>
        public MtsThreadSafeList(List<T> initialItems)
        {
            // The given items are copied, so later changes to that list do not affect this one.
            this.m_List = new List<T>(initialItems.Count);
            this.m_List.AddRange(initialItems);
        }
        #endregion public MtsThreadSafeList(List<T> initialItems)

        #region public event AddRemoveHandler ItemAdded
        /// <summary>
        /// Occurs when an item is added to the SafeList.
        /// </summary>
        public event AddRemoveHandler ItemAdded;

        /// <summary>
        /// Raises the ItemAdded event.
        /// </summary>
        /// <param name="item">The item.</param>
        protected void OnItemAdded(T item)
        {
            // Handlers run while the list's lock is held. A handler that waits on another thread
            // which uses this list can deadlock.
            if (this.ItemAdded != null)
            {
                this.ItemAdded(this, item);
            }
        }
        #endregion public event AddRemoveHandler ItemAdded

        #region public event AddRemoveHandler ItemRemoved
        /// <summary>
        /// Occurs when an item is removed from the SafeList.
        /// </summary>
        public event AddRemoveHandler ItemRemoved;

        /// <summary>
        /// Raises the ItemRemoved event.
        /// </summary>
        /// <param name="item">The item.</param>
        protected void OnItemRemoved(T item)
        {
            if (this.ItemRemoved != null)
            {
                this.ItemRemoved(this, item);
            }
        }
        #endregion public event AddRemoveHandler ItemRemoved

        #region public event GenEventHandler ListCleared
        /// <summary>
        /// Occurs when the list is cleared.
        /// </summary>
        public event GenEventHandler ListCleared;

        /// <summary>
        /// Raises the ListCleared event.
        /// </summary>
        protected void OnListCleared()
        {
            if (this.ListCleared != null)
            {
                this.ListCleared(this);
            }
        }
        #endregion public event GenEventHandler ListCleared

        #region public int Count
        /// <summary>
        /// Gets the number of items actually contained in the SafeList.
        /// </summary>
        public int Count
        {
            get
            {
                lock (this)
                {
                    return this.m_List.Count;
                }
            }
        }
        #endregion public int Count

        #region public T this[int index]
        /// <summary>
        /// Gets the item at the specified index.
        /// </summary>
        public T this[int index]
        {
            get
            {
                lock (this)
                {
                    return this.m_List[index];
                }
            }
        }
        #endregion public T this[int index]

        #region public void Add(T item)
        /// <summary>
        /// <para>Adds an item to the SafeList.</para>
        /// </summary>
        public void Add(T item)
        {
            lock (this)
            {
                this.m_List.Add(item);
                // The event is raised inside the lock, right after the change, so handlers see
                // events in the same order as the changes.
                this.OnItemAdded(item);
            }
        }
        #endregion public void Add(T item)

        #region public void Remove(T item)
        /// <summary>
        /// Removes the first occurrence of a specific object from the SafeList.
        /// </summary>
        public void Remove(T item)
        {
            lock (this)
            {
                // ItemRemoved is raised even when the item was not in the list.
                this.m_List.Remove(item);
                this.OnItemRemoved(item);
            }
        }
        #endregion public void Remove(T item)

        #region public void Clear()
        /// <summary>
        /// Removes all elements from the SafeList.
        /// </summary>
        public void Clear()
        {
            lock (this)
            {
                this.m_List.Clear();
                this.OnListCleared();
            }
        }
        #endregion public void Clear()

        #region public T[] ToArray()
        /// <summary>
        /// Copies the SafeList elements to a new array.
        /// </summary>
        /// <returns>A new array containing elements copied from the SafeList.</returns>
        public T[] ToArray()
        {
            lock (this)
            {
                // Returns a copy, so callers can iterate it safely while other threads change the
                // list.
                return this.m_List.ToArray();
            }
        }
        #endregion public T[] ToArray()
        #region public bool Contains(T item)
        /// <summary>
        /// <para>Determines whether an element is in the SafeList.</para>
        /// <para>
        ///     <description>Type: system.boolean</description>
        /// </para>
        /// <para>
        ///     <description>True if an element is in the SafeList, otherwise false.</description>
        /// </para>
        /// </summary>
        public bool Contains(T item)
        {
            lock (this)
            {
                return this.m_List.Contains(item);
            }
        }
        #endregion public bool Contains(T item)
    } // class MtsThreadSafeList<T>
}
