using System;
using Elnenor.Player.GPIO;

namespace Pci7230Gpio {

    /// <summary>
    /// Everything except the event and sync fields is static, so all instances of this class share
    /// one card handle, one lock, one counter and one set of previous input and output values.
    /// </summary>
    class Pci7230GpioDevice : IGPIODevice, IDisposable {

        static private Elnenor.Utility.PCI7230 m_PCI;
        static private object m_Lock = new object();

        static private int m_Count = 0;

        /// <summary>
        /// These hold the last input and output words read from the card, one bit per line.
        /// </summary>
        static ushort m_pre_input;
        static ushort m_pre_output;
        
        static bool debug = false;
        static System.IO.StreamWriter m_debugFile = null;

        private object m_SyncRoot;
        private bool m_Running;

        public event Action<IGPIODevice, int, bool> InputStateChanged;
        public event Action<IGPIODevice, int, bool> OutputStateChanged;
        
        public string DeviceID
        {
            get { return null; }
        }

        public int InputCount
        {
            get { return 0; }
        }

        public int OutputCount
        {
            get { return 0; }
        }

        public void Dispose()
        {
        }

        void Start()
        {
        }

        private void PollDevice()
        {
        }

        private void UpdateInput(ushort value)
        {
        }

        public int GetInState(int index)
        {
            return 0;
        }

        public int GetOutState(int index)
        {
            return 0;
        }

        public bool SetOutState(int index, bool on)
        {
            return true;
        }

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this method and the evaluation of their
        /// arguments are removed from any build without the DEBUG symbol.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        static void Debug(string msg)
        {
        }
    }
}
