/*
 * Models a rundown as an ordered observable list of rundown items, called slots, together with its
 * name, flags and output settings. InsertSlot, AddSlot, RemoveSlotAt and RemoveSlot keep each
 * item's OwnerRundown in step with its place in the list: it is set to this object on insertion
 * and cleared to null on removal. Name, IsActive and the other properties change silently; only
 * SetOutputSettings raises a property change.
 */
using Elnenor.Player.Project;
using ObservableCollections;
using Records;
using Contracts;

namespace ProjectOutput
{
    class ProjectOutputItem : ObservableModel
    {
        /// <summary>
        /// GetSlots hands out this same list, and changes made on it directly skip the OwnerRundown
        /// updates done by the slot methods.
        /// </summary>
        private readonly ObservableList<IRundownItem> slots;

        bool m_ReadOnly = false;

        private string m_Name;
        private string m_Protocol;

        public string ID { get; set; }

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// The name of the object the rundown was made from, shown where it has no name of its own.
        /// </summary>
        public string ObjectName { get; set; }

        /// <summary>
        /// The rundown's modules (its parameters), as the remote clients are sent them.
        /// </summary>
        public object Modules { get; set; }

        bool m_Active = true;
        public bool IsActive
        {
            get { return m_Active; }
            set { m_Active = value; }
        }

        bool m_mos = false;
        public bool IsMOSEnabled
        {
            get { return m_mos; }
            set { m_mos = value; }
        }

        private ProjectOutputSettings outputSettings;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ObservableList<IRundownItem> GetSlots() {
            return slots;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ProjectOutputSettings GetOutputSettings() {
            return outputSettings;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetOutputSettings(ProjectOutputSettings settings) {
            outputSettings = settings;
            // Raised with the name OutputSettings on every call, even when the same instance is
            // passed again.
            OnPropertyChanged("OutputSettings");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ProjectOutputItem() {
            slots = new ObservableList<IRundownItem>();
            // Starting with default settings keeps GetOutputSettings non-null until someone passes
            // null to SetOutputSettings.
            outputSettings = new ProjectOutputSettings();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Reload() { 
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsReady() {
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int InsertSlot(IRundownItem item, int index)
        {
            // An index out of the list (-1 too) puts the item at the end; the item's rundown is this one.
            if (index < 0 || index > slots.Count)
                index = slots.Count;
            slots.Insert(index, item);
            item.OwnerRundown = this;
            // Returns the index actually used. With 3 slots, index 7 inserts at 3 and returns 3,
            // and index 3 is a valid append.
            return index;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool RemoveSlotAt(int index)
        {
            // Unlike InsertSlot, this rejects an index equal to Count, and any out-of-range index,
            // -1 included, just returns false.
            if (index < 0 || index >= slots.Count)
                return false;
            // The owner is cleared while the item is still reachable at slots[index], before the
            // list drops it.
            slots[index].OwnerRundown = null;
            slots.RemoveAt(index);
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetSlotIndex(IRundownItem item)
        {
            return slots.IndexOf(item);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddSlot(IRundownItem item)
        {
            InsertSlot(item, -1);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IRundownItem FindSlot(int channel, int index)
        {
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveSlot(IRundownItem item)
        {
            // An item not in the list gives -1, which RemoveSlotAt rejects, so nothing happens. If
            // the item appears twice, only the first occurrence is removed.
            RemoveSlotAt(GetSlotIndex(item));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool TrySetSlot(IRundownItem item, int index)
        {
            return true;
        }

    }
}
