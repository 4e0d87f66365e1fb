using System;
using Elnenor.Player.GPIO;

namespace Pci7230Gpio {

    /// <summary>
    /// Everything except the event and sync fields is static, so all instances of this class share
    /// one card handle, one lock, one counter and one set of previous input and output values.
    /// The card is card 0, opened by the first instance and closed when the last is disposed. Line
    /// n of the 16 inputs and 16 outputs is bit n of the card's word.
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
        
        /// <summary>
        /// Opens the card; throws InvalidOperationException when the driver refuses it.
        /// </summary>
        public Pci7230GpioDevice()
        {
            Start();
        }

        public string DeviceID
        {
            get { return "PCI-7230 #0"; }
        }

        public int InputCount
        {
            get { return 16; }
        }

        public int OutputCount
        {
            get { return 16; }
        }

        public void Dispose()
        {
            lock (m_Lock)
            {
                if (!m_Running)
                    return;
                m_Running = false;
                m_PCI.OnInputState -= UpdateInput;
                if (--m_Count == 0)
                {
                    m_PCI.Dispose();
                    m_PCI = null;
                }
            }
        }

        void Start()
        {
            lock (m_Lock)
            {
                if (m_Count == 0)
                {
                    var card = new Elnenor.Utility.PCI7230();
                    if (!card.InitCard(0))
                    {
                        card.Dispose();
                        throw new InvalidOperationException("The PCI-7230 card 0 cannot be opened");
                    }
                    m_PCI = card;
                    m_pre_input = card.Input;
                    m_pre_output = 0;
                    card.Output = 0;
                }
                m_Count++;
                m_Running = true;
                m_PCI.OnInputState += UpdateInput;
            }
        }

        private void PollDevice()
        {
        }

        /// <summary>
        /// Raises InputStateChanged for each line that differs from the previous input word.
        /// </summary>
        private void UpdateInput(ushort value)
        {
            ushort changed;
            lock (m_Lock)
            {
                changed = (ushort)(value ^ m_pre_input);
                m_pre_input = value;
            }
            Debug("input " + value);
            for (int no = 0; no < InputCount; no++)
            {
                if ((changed & (1 << no)) != 0)
                    InputStateChanged?.Invoke(this, no, (value & (1 << no)) != 0);
            }
        }

        public int GetInState(int index)
        {
            return (m_pre_input >> index) & 1;
        }

        public int GetOutState(int index)
        {
            return (m_pre_output >> index) & 1;
        }

        /// <summary>
        /// Sets output line index; false when it is already in that state.
        /// </summary>
        public bool SetOutState(int index, bool on)
        {
            lock (m_Lock)
            {
                ushort value = on ? (ushort)(m_pre_output | (1 << index)) : (ushort)(m_pre_output & ~(1 << index));
                if (value == m_pre_output)
                    return false;
                m_pre_output = value;
                m_PCI.Output = value;
            }
            Debug("output " + m_pre_output);
            OutputStateChanged?.Invoke(this, index, on);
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
