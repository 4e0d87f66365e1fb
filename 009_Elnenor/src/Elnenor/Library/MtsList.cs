/*
 * Provides small generic holders and an observable list. MtsNameValuePair and
 * MtsNameValuePairClass pair a display name with a value and show the name when it is set,
 * otherwise the value. MtsPair and MtsPairClass hold two typed values with setters. MtsList<T>
 * wraps a List<T> behind IList<T>: Add, Insert, RemoveAt and a successful Remove raise ItemAdded
 * or ItemRemoved and then ItemsChanged, while index assignment, Clear and CopyFrom raise only
 * ItemsChanged. Event subscribers are not serialized, so a deserialized list starts with none.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Elnenor.Library
{
    [Serializable]
    public struct MtsNameValuePair<T>
    {
        public string Name;
        public T Value;

        public MtsNameValuePair(string name, T val)
        {
            Name = name;
            Value = val;
        }
        /// <summary>
        /// Name is set to null so that ToString falls back to Value.
        /// </summary>
        public MtsNameValuePair(T val)
        {
            Value = val;
            Name = null;
        }

        /// <summary>
        /// Name "Low" with Value 1 gives "Low"; a null Name with Value 5 gives "5"; both null gives
        /// null. For a non-nullable value type, Value is never null, so the final return is reached
        /// only for reference or nullable types.
        /// </summary>
        public override string ToString()
        {
            if (Name != null)
                return Name;
            if (Value != null)
                return Value.ToString();
            return null;
        }
    }

    [Serializable]
    public class MtsNameValuePairClass<T>
    {
        public string Name;
        public T Value;

        public MtsNameValuePairClass(string name, T val)
        {
            Name = name;
            Value = val;
        }

        public override string ToString()
        {
            if (Name != null)
                return Name;
            if (Value != null)
                return Value.ToString();
            return null;
        }
    }
  
    /// <summary>
    /// As a struct, an MtsPair is copied on assignment, so setting Value1 on a copy does not change
    /// the original; MtsPairClass shares one instance instead.
    /// </summary>
    public struct MtsPair<T1,T2>
    {
        private T1 m_Val1;
        private T2 m_Val2;

        public MtsPair(T1 val1, T2 val2)
        {
            m_Val1 = val1;
            m_Val2 = val2;
        }

        public T1 Value1
        {
            get { return m_Val1; }
            set { m_Val1 = value; }
        }

        public T2 Value2
        {
            get { return m_Val2; }
            set { m_Val2 = value; }
        }
    }

    public class MtsPairClass<T1, T2>
    {
        private T1 m_Val1;
        private T2 m_Val2;

        public MtsPairClass(T1 val1, T2 val2)
        {
            m_Val1 = val1;
            m_Val2 = val2;
        }

        public T1 Value1
        {
            get { return m_Val1; }
            set { m_Val1 = value; }
        }

        public T2 Value2
        {
            get { return m_Val2; }
            set { m_Val2 = value; }
        }
    }
  
    [Serializable]
    public class MtsList<T> : IList<T>
    {
        private List<T> m_List;

        public MtsList()
        {
            m_List = new List<T>();
        }

        public MtsList(int capacity)
        {
            m_List = new List<T>(capacity);
        }

        public MtsList(IEnumerable<T> collection)
        {
            m_List = new List<T>(collection);
        }

        public delegate void ItemEventHandler<U>(MtsList<U> sender, U item);
        /// <summary>
        /// The attribute applies to the event's backing field, so subscribers are left out when the
        /// list is serialized.
        /// </summary>
        [field: NonSerialized]
        public event ItemEventHandler<T> ItemAdded;
        [field: NonSerialized]
        public event ItemEventHandler<T> ItemRemoved;
        [field: NonSerialized]
        public event EventHandler ItemsChanged;

        #region IList<T> Members

        public int IndexOf(T item)
        {
            return m_List.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            m_List.Insert(index, item);
            OnItemAdded(item);
        }

        public void RemoveAt(int index)
        {
            // The item is read before removal so the ItemRemoved handler receives it; an
            // out-of-range index throws before any event is raised.
            T item = m_List[index];

            m_List.RemoveAt(index);
            OnItemRemoved(item);
        }

        public T this[int index]
        {
            get
            {
                return m_List[index];
            }
            // Replacing an element raises only ItemsChanged; neither ItemRemoved for the old value
            // nor ItemAdded for the new one is raised.
            set
            {
                m_List[index] = value;
                OnItemsChanged();
            }
        }

        #endregion

        #region ICollection<T> Members

        public void Add(T item)
        {
            m_List.Add(item);
            OnItemAdded(item);
        }

        /// <summary>
        /// Handlers get a single ItemsChanged and no ItemRemoved for each cleared item.
        /// </summary>
        public void Clear()
        {
            m_List.Clear();
            OnItemsChanged();
        }

        public bool Contains(T item)
        {
            return m_List.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            m_List.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                return m_List.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// List.Remove drops only the first equal item; events fire only when an item was actually
        /// found.
        /// </summary>
        public bool Remove(T item)
        {
            bool removed = m_List.Remove(item);
            if (removed)
                OnItemRemoved(item);
            return removed;
        }

        #endregion

        #region IEnumerable<T> Members

        public IEnumerator<T> GetEnumerator()
        {
            return m_List.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_List.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Replaces the whole contents and raises one ItemsChanged; a null collection leaves the
        /// list empty.
        /// </summary>
        public void CopyFrom(IEnumerable<T> collection)
        {
            m_List.Clear();
            if (collection != null)
                m_List.AddRange(collection);
            OnItemsChanged();
        }

        /// <summary>
        /// ItemAdded runs after the item is already in the list, so handlers see the updated Count;
        /// ItemsChanged always follows it.
        /// </summary>
        protected void OnItemAdded(T item)
        {
            if (ItemAdded != null)
                ItemAdded(this, item);
            OnItemsChanged();
        }

        protected void OnItemRemoved(T item)
        {
            if (ItemRemoved != null)
                ItemRemoved(this, item);
            OnItemsChanged();
        }

        protected void OnItemsChanged()
        {
            if (ItemsChanged != null)
                ItemsChanged(this, EventArgs.Empty);
        }
    }
}
