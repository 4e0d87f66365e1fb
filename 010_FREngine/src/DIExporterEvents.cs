/*
 * Declares the dispatch callback interface an exporter uses to report progress, with a matching
 * delegate. The component finds ReportPercentage by DispId 1 rather than by name, so changing that
 * number would stop the calls from arriving.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FREngine
{
    
    
    [ComImport()]
    [Guid("80001041-0000-1056-976E-008048D53AE3")]
    [TypeLibType(((short)(4096)))]
    [InterfaceType(((short)(2)))]
    public interface DIExporterEvents
    {
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(1)]
        void ReportPercentage([In()] int Percentage, [In(), Out()] ref bool ShouldTerminate);
    }
    
    
    [ComVisible(false)]
    public delegate void DIExporterEvents_ReportPercentageEventHandler([In()] int Percentage, [In(), Out()] ref bool ShouldTerminate);
}
