/*
 * Declares an IUnknown-based COM interface, matched to the native object by its GUID, for writing
 * and reading two parameter structs, each paired with an int enable flag.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

namespace MFORMATSLib {
    [ComImport()]
    [Guid("9470BBBC-F37F-47CA-9FA5-F130E9605875")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMColors {
				/// <summary>
				/// The runtime routes calls to COM vtable slots in declaration order, so the member
				/// order here must match the native interface.
				/// </summary>
				[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetBrightContParam([In]ref MG_BRIGHT_CONT_PARAM _pParam, [In]int _bEnable, [In]int _nMSecForChange);

				[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetBrightContParam(out MG_BRIGHT_CONT_PARAM _pParam, out int _pbEnable);

				[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetColorParam([In]ref MG_COLOR_PARAM _pParam, [In]int _bEnable, [In]int _nMSecForChange);

				[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetColorParam(out MG_COLOR_PARAM _pParam, out int _pbEnable);
    }

}
