using Elnenor.Player.Project;
using ObservableCollections;
using Records;
using Contracts;

namespace ProjectOutput
{
    /// <summary>
    /// Models one project output as an observable list of rundown slots.
    /// </summary>
    class ProjectOutputItem : ObservableModel
    {
        /// <summary>
        /// The field is readonly, so the list instance is fixed for the object's lifetime; its
        /// contents can still change.
        /// </summary>
        private readonly ObservableList<IRundownItem> slots;

        bool m_ReadOnly = false;

        private string m_Name;
        private string m_Protocol;

        /// <summary>
        /// ID is a plain settable property with no check on format or uniqueness.
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// The setter stores the value as given and does not check it.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// An output starts active unless it is switched off.
        /// </summary>
        bool m_Active = true;
        public bool IsActive
        {
            get { return m_Active; }
            set { m_Active = value; }
        }

        /// <summary>
        /// MOS starts disabled on a new output.
        /// </summary>
        bool m_mos = false;
        public bool IsMOSEnabled
        {
            get { return m_mos; }
            set { m_mos = value; }
        }

        private ProjectOutputSettings outputSettings;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ObservableList<IRundownItem> GetSlots() {
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ProjectOutputSettings GetOutputSettings() {
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetOutputSettings(ProjectOutputSettings settings) {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ProjectOutputItem() {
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
            return default(int);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool RemoveSlotAt(int index)
        {
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetSlotIndex(IRundownItem item)
        {
            return default(int);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddSlot(IRundownItem item)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IRundownItem FindSlot(int channel, int index)
        {
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveSlot(IRundownItem item)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool TrySetSlot(IRundownItem item, int index)
        {
            return true;
        }

    }
}
