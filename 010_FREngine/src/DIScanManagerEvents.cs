/*
 * Declares the dispatch callback interface a scan manager calls, with a matching delegate.
 * ProcessMessages carries only the by-reference ShouldTerminate flag, and the value the handler
 * sets is passed back to the caller.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FREngine
{
    
    
    [ComImport()]
    [Guid("80001044-0000-1056-976E-008048D53AE3")]
    [TypeLibType(((short)(4096)))]
    [InterfaceType(((short)(2)))]
    public interface DIScanManagerEvents
    {
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(1)]
        void ProcessMessages([In(), Out()] ref bool ShouldTerminate);
    }
    
    
    [ComVisible(false)]
    public delegate void DIScanManagerEvents_ProcessMessagesEventHandler([In(), Out()] ref bool ShouldTerminate);
}
