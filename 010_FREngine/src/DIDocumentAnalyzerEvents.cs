/*
 * Declares the IDispatch-based callback interface a document analyzer calls during recognition,
 * plus delegate types that match two of its callbacks. Each callback passes a ShouldTerminate flag
 * by reference, so whatever value the handler leaves in it is marshaled back to the caller.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FREngine
{
    
    
    [ComImport()]
    [Guid("8000103F-0000-1056-976E-008048D53AE3")]
    [TypeLibType(((short)(4096)))]
    [InterfaceType(((short)(2)))]
    public interface DIDocumentAnalyzerEvents
    {
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(1)]
        void ReportRecognizedRect([In()] int RecognitionPassNumber, [In()] int Left, [In()] int Top, [In()] int Right, [In()] int Bottom, [In(), Out()] ref bool ShouldTerminate);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(2)]
        void ReportPercentage([In()] int Percentage, [In(), Out()] ref bool ShouldTerminate);
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(3)]
        void ReportRecognizerTip([In(), MarshalAs(UnmanagedType.BStr)] string RecognizerTip, [In(), Out()] ref bool ShouldTerminate);
    }
    
    
    [ComVisible(false)]
    public delegate void DIDocumentAnalyzerEvents_ReportPercentageEventHandler([In()] int Percentage, [In(), Out()] ref bool ShouldTerminate);

    [ComVisible(false)]
    public delegate void DIDocumentAnalyzerEvents_ReportRecognizedRectEventHandler([In()] int RecognitionPassNumber, [In()] int Left, [In()] int Top, [In()] int Right, [In()] int Bottom, [In(), Out()] ref bool ShouldTerminate);
}
