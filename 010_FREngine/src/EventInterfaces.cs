/*
 * Declares how the engine's event sources reach managed code and how handlers are attached to
 * them. IDocumentAnalyzerEvents is the COM callback interface: its three methods receive
 * recognized rectangles, percentages and recognizer tips. The delegates give those callbacks a
 * managed handler type. The _Event interfaces attach and detach such handlers with one
 * add_/remove_ method pair per event of each source. Every callback carries ShouldTerminate by
 * reference, so a value a handler writes goes back to the caller.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FREngine
{
    /// <summary>
    /// InterfaceIsIUnknown means calls go through the vtable in declaration order, not by dispatch
    /// id. The three methods must therefore keep their order and signatures; moving one sends calls
    /// to the wrong method.
    /// </summary>
    [ComImport, Guid("80001040-0000-1056-976E-008048D53AE3"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDocumentAnalyzerEvents
    {
        /// <summary>
        /// InternalCall with MethodCodeType.Runtime means the runtime's COM marshaling supplies the
        /// body. ShouldTerminate is [In, Out] ref: the caller's value arrives, and whatever the
        /// callee leaves in it is copied back after the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ReportRecognizedRect([In] int RecognitionPassNumber, [In] int Left, [In] int Top, [In] int Right, [In] int Bottom, [In, Out] ref bool ShouldTerminate);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ReportPercentage([In] int Percentage, [In, Out] ref bool ShouldTerminate);
        /// <summary>
        /// RecognizerTip arrives as a COM BSTR and is copied into a managed string; as an [In]
        /// parameter, the BSTR's memory stays with the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ReportRecognizerTip([In, MarshalAs(UnmanagedType.BStr)] string RecognizerTip, [In, Out] ref bool ShouldTerminate);
    }

    /// <summary>
    /// These three delegates match the IDocumentAnalyzerEvents methods parameter for parameter.
    /// ComVisible(false) keeps them out of what is exposed to COM.
    /// </summary>
    [ComVisible(false)]
    public delegate void IDocumentAnalyzerEvents_ReportRecognizedRectEventHandler([In] int RecognitionPassNumber, [In] int Left, [In] int Top, [In] int Right, [In] int Bottom, [In, Out] ref bool ShouldTerminate);
    [ComVisible(false)]
    public delegate void IDocumentAnalyzerEvents_ReportPercentageEventHandler([In] int Percentage, [In, Out] ref bool ShouldTerminate);
    [ComVisible(false)]
    public delegate void IDocumentAnalyzerEvents_ReportRecognizerTipEventHandler([In, MarshalAs(UnmanagedType.BStr)] string RecognizerTip, [In, Out] ref bool ShouldTerminate);
    /// <summary>
    /// This has the same signature as IDocumentAnalyzerEvents_ReportRecognizerTipEventHandler but
    /// is a separate type, and C# never converts between delegate types. A handler of the I-form
    /// must be wrapped, as in new
    /// DIDocumentAnalyzerEvents_ReportRecognizerTipEventHandler(existing.Invoke), before
    /// DIDocumentAnalyzerEvents_Event.add_ReportRecognizerTip accepts it.
    /// </summary>
    [ComVisible(false)]
    public delegate void DIDocumentAnalyzerEvents_ReportRecognizerTipEventHandler([In, MarshalAs(UnmanagedType.BStr)] string RecognizerTip, [In, Out] ref bool ShouldTerminate);

    // The event interfaces of the sources: one add_/remove_ pair per event, as the EventProviders
    // and the coclasses implement them.
    [ComVisible(false)]
    public interface DIDocumentAnalyzerEvents_Event
    {
        /// <summary>
        /// These are ordinary interface methods, not C# events. Callers call
        /// add_ReportRecognizedRect(handler) and remove_ReportRecognizedRect(handler) directly; +=
        /// and -= do not work on them.
        /// </summary>
        void add_ReportRecognizedRect(DIDocumentAnalyzerEvents_ReportRecognizedRectEventHandler handler);
        void remove_ReportRecognizedRect(DIDocumentAnalyzerEvents_ReportRecognizedRectEventHandler handler);
        void add_ReportPercentage(DIDocumentAnalyzerEvents_ReportPercentageEventHandler handler);
        void remove_ReportPercentage(DIDocumentAnalyzerEvents_ReportPercentageEventHandler handler);
        void add_ReportRecognizerTip(DIDocumentAnalyzerEvents_ReportRecognizerTipEventHandler handler);
        void remove_ReportRecognizerTip(DIDocumentAnalyzerEvents_ReportRecognizerTipEventHandler handler);
    }

    /// <summary>
    /// These are the same three events as on DIDocumentAnalyzerEvents_Event, but typed with the
    /// IDocumentAnalyzerEvents_ delegates declared above.
    /// </summary>
    [ComVisible(false)]
    public interface IDocumentAnalyzerEvents_Event
    {
        void add_ReportRecognizedRect(IDocumentAnalyzerEvents_ReportRecognizedRectEventHandler handler);
        void remove_ReportRecognizedRect(IDocumentAnalyzerEvents_ReportRecognizedRectEventHandler handler);
        void add_ReportPercentage(IDocumentAnalyzerEvents_ReportPercentageEventHandler handler);
        void remove_ReportPercentage(IDocumentAnalyzerEvents_ReportPercentageEventHandler handler);
        void add_ReportRecognizerTip(IDocumentAnalyzerEvents_ReportRecognizerTipEventHandler handler);
        void remove_ReportRecognizerTip(IDocumentAnalyzerEvents_ReportRecognizerTipEventHandler handler);
    }

    /// <summary>
    /// The exporter sources have a single event, ReportPercentage, in the same D- and I-prefixed
    /// pair of forms.
    /// </summary>
    [ComVisible(false)]
    public interface DIExporterEvents_Event
    {
        void add_ReportPercentage(DIExporterEvents_ReportPercentageEventHandler handler);
        void remove_ReportPercentage(DIExporterEvents_ReportPercentageEventHandler handler);
    }

    [ComVisible(false)]
    public interface IExporterEvents_Event
    {
        void add_ReportPercentage(IExporterEvents_ReportPercentageEventHandler handler);
        void remove_ReportPercentage(IExporterEvents_ReportPercentageEventHandler handler);
    }

    /// <summary>
    /// TransformationMade is the only event of the image document sources.
    /// </summary>
    [ComVisible(false)]
    public interface DIImageDocumentEvents_Event
    {
        void add_TransformationMade(DIImageDocumentEvents_TransformationMadeEventHandler handler);
        void remove_TransformationMade(DIImageDocumentEvents_TransformationMadeEventHandler handler);
    }

    [ComVisible(false)]
    public interface IImageDocumentEvents_Event
    {
        void add_TransformationMade(IImageDocumentEvents_TransformationMadeEventHandler handler);
        void remove_TransformationMade(IImageDocumentEvents_TransformationMadeEventHandler handler);
    }

    /// <summary>
    /// ProcessMessages is the only event of the scan manager sources, which belong with the
    /// ScanManager coclass interface.
    /// </summary>
    [ComVisible(false)]
    public interface DIScanManagerEvents_Event
    {
        void add_ProcessMessages(DIScanManagerEvents_ProcessMessagesEventHandler handler);
        void remove_ProcessMessages(DIScanManagerEvents_ProcessMessagesEventHandler handler);
    }

    [ComVisible(false)]
    public interface IScanManagerEvents_Event
    {
        void add_ProcessMessages(IScanManagerEvents_ProcessMessagesEventHandler handler);
        void remove_ProcessMessages(IScanManagerEvents_ProcessMessagesEventHandler handler);
    }

    /// <summary>
    /// The checkmark recognizer reports progress through ReportProgress, not ReportPercentage, and
    /// adds ReportRecognizerTip; each has its own add_/remove_ pair.
    /// </summary>
    [ComVisible(false)]
    public interface DICheckmarkRecognizerEvents_Event
    {
        void add_ReportProgress(DICheckmarkRecognizerEvents_ReportProgressEventHandler handler);
        void remove_ReportProgress(DICheckmarkRecognizerEvents_ReportProgressEventHandler handler);
        void add_ReportRecognizerTip(DICheckmarkRecognizerEvents_ReportRecognizerTipEventHandler handler);
        void remove_ReportRecognizerTip(DICheckmarkRecognizerEvents_ReportRecognizerTipEventHandler handler);
    }

    [ComVisible(false)]
    public interface ICheckmarkRecognizerEvents_Event
    {
        void add_ReportProgress(ICheckmarkRecognizerEvents_ReportProgressEventHandler handler);
        void remove_ReportProgress(ICheckmarkRecognizerEvents_ReportProgressEventHandler handler);
        void add_ReportRecognizerTip(ICheckmarkRecognizerEvents_ReportRecognizerTipEventHandler handler);
        void remove_ReportRecognizerTip(ICheckmarkRecognizerEvents_ReportRecognizerTipEventHandler handler);
    }
}
