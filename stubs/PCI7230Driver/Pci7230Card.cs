// Stand-in for the PCI-7230 digital I/O card and its driver, which can't be had here (a device):
// each card keeps its 16 input and 16 output lines in memory, one bit a line. The side wired to the
// card (a test, in place of the equipment) sets the inputs with SetInput and reads the outputs with
// ReadOutput; an input change calls the handler that the card's user registered.
using System;

namespace PCI7230Driver
{
    public static class Pci7230Card
    {
        /// <summary>
        /// Cards in this stand-in machine, numbered from 0.
        /// </summary>
        public const int CardCount = 1;

        static readonly object s_Lock = new object();
        static readonly ushort[] s_Input = new ushort[CardCount];
        static readonly ushort[] s_Output = new ushort[CardCount];
        static readonly Action<ushort>[] s_OnInputChange = new Action<ushort>[CardCount];

        /// <summary>
        /// Opens a card for one user, who gets each new input word through onInputChange. False when
        /// there is no such card or it is open already.
        /// </summary>
        public static bool Register(ushort card, Action<ushort> onInputChange)
        {
            lock (s_Lock)
            {
                if (card >= CardCount || s_OnInputChange[card] != null)
                    return false;
                s_OnInputChange[card] = onInputChange;
                return true;
            }
        }

        public static void Release(ushort card)
        {
            lock (s_Lock)
            {
                if (card < CardCount)
                    s_OnInputChange[card] = null;
            }
        }

        public static ushort ReadInput(ushort card)
        {
            lock (s_Lock) return s_Input[card];
        }

        public static void WriteOutput(ushort card, ushort value)
        {
            lock (s_Lock) s_Output[card] = value;
        }

        /// <summary>
        /// The output lines as the wired side sees them.
        /// </summary>
        public static ushort ReadOutput(ushort card)
        {
            lock (s_Lock) return s_Output[card];
        }

        /// <summary>
        /// The wired side drives the input lines; when the word changes, the card's user hears of it.
        /// </summary>
        public static void SetInput(ushort card, ushort value)
        {
            Action<ushort> handler;
            lock (s_Lock)
            {
                if (s_Input[card] == value)
                    return;
                s_Input[card] = value;
                handler = s_OnInputChange[card];
            }
            handler?.Invoke(value);
        }
    }
}
