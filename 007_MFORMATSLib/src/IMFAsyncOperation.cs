/*
 * Declares an IUnknown-based COM interface for polling an operation's eMState and double progress,
 * sending it string commands with hints, or cancelling it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

namespace MFORMATSLib {
    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("41B11234-7E3B-419D-8835-9DB3A9D57B6D")]
    public interface IMFAsyncOperation {
				[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OperationGetState(out eMState _peState, out double _pdblProgress);

				/// <summary>
				/// Both strings are marshalled as BSTRs, the length-prefixed COM string type the
				/// native side expects.
				/// </summary>
				[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OperationControl([In][MarshalAs(UnmanagedType.BStr)]string _bsCommand, [In][MarshalAs(UnmanagedType.BStr)]string _bsHints);

				[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OperationCancel();
    }

}
