using System;
using System.Runtime.InteropServices;
using PCI7230Driver;

namespace Elnenor.Utility
{
    public delegate void InputStateChange(ushort NewState);

    /// <summary>
    /// The callback the native object calls on an input change; PCI7230 hands it over as a function
    /// pointer.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    internal delegate void InputStateCallback(ushort NewState);

    /// <summary>
    /// The native object behind PCI7230: the input callback and the card it has open.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct pci7230_impl
    {
        public IntPtr callback;
        public ushort card;
        public byte open;
    }
}

/// <summary>
/// The native half of PCI7230, written in C#: it drives the card through its driver.
/// </summary>
partial class Module1
{
    internal static unsafe Elnenor.Utility.pci7230_impl* Construct(Elnenor.Utility.pci7230_impl* self, IntPtr callback)
    {
        self->callback = callback;
        self->card = 0;
        self->open = 0;
        return self;
    }

    /// <summary>
    /// Destructor: releases the open card, so its input changes no longer call back.
    /// </summary>
    internal static unsafe void ReleaseCard(Elnenor.Utility.pci7230_impl* self)
    {
        if (self->open != 0)
        {
            Pci7230Card.Release(self->card);
            self->open = 0;
        }
    }

    /// <summary>
    /// Opens card idx (releasing any card opened before) and routes its input changes to the
    /// callback. False when the driver refuses the card.
    /// </summary>
    internal static unsafe bool OpenCard(Elnenor.Utility.pci7230_impl* self, ushort idx)
    {
        ReleaseCard(self);
        var callback = Marshal.GetDelegateForFunctionPointer<Elnenor.Utility.InputStateCallback>(self->callback);
        if (!Pci7230Card.Register(idx, state => callback(state)))
            return false;
        self->card = idx;
        self->open = 1;
        return true;
    }

    /// <summary>
    /// The 16 input lines; 0 while no card is open.
    /// </summary>
    internal static unsafe ushort ReadInput(Elnenor.Utility.pci7230_impl* self)
    {
        return self->open != 0 ? Pci7230Card.ReadInput(self->card) : (ushort)0;
    }

    /// <summary>
    /// Sets the 16 output lines of the open card.
    /// </summary>
    internal static unsafe void WriteOutput(Elnenor.Utility.pci7230_impl* self, ushort value)
    {
        if (self->open != 0)
            Pci7230Card.WriteOutput(self->card, value);
    }

    internal static unsafe void* @new(ulong size)
    {
        return (void*)Marshal.AllocHGlobal(new IntPtr((long)size));
    }

    internal static unsafe void delete(void* block)
    {
        if (block != null)
            Marshal.FreeHGlobal((IntPtr)block);
    }
}
