/*
 * Wires .NET event handlers to COM connection points and declares COM interop classes, flag
 * constants and enums for barcode settings. Each event provider wraps an object cast to
 * IConnectionPointContainer and finds its connection point only when the first handler is added.
 * Every added handler gets its own sink helper object, which is Advised separately and kept in a
 * list with its cookie. Removing a handler Unadvises the first matching sink, and removing the
 * last sink releases the connection point so that the next add starts over. The sink helpers
 * receive the COM callbacks and forward them to their stored delegates.
 */
namespace FREngine
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    internal sealed partial class DIDocumentAnalyzerEvents_EventProvider : DIDocumentAnalyzerEvents_Event, IDisposable
    {
        /// <summary>
        /// Set once by the constructor and used only by Init, which asks it for the connection
        /// point.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds one sink helper per added handler, whatever its event kind. It is null before the
        /// first add and becomes null again after the last remove, so remove treats null as
        /// "nothing subscribed".
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null means not yet initialised or already released, and each add_ method tests it to
        /// decide whether to call Init.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Called only from the add_ methods, under the lock and only while m_ConnectionPoint is
        /// null, so the connection point and a fresh empty list are always created together.
        /// </summary>
        private void Init()
        {
            IConnectionPoint point = null;
            // The 16 bytes go through the Guid(byte[]) constructor, which reads the first three
            // fields little-endian, so the array does not match the usual string form byte for
            // byte.
            System.Guid riid = new System.Guid(new byte[] { 
				0x3f, 0x10, 0, 0x80, 0, 0, 0x56, 0x10, 0x97, 110, 0, 0x80, 0x48, 0xd5, 0x3a, 0xe3
				});

            // A failing HRESULT surfaces as an exception before either field is assigned, so the
            // provider stays uninitialised and the next add retries Init.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref riid, out    point);
            this.m_ConnectionPoint = (IConnectionPoint)point;

            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Each call Advises a new sink, so adding the same handler twice makes two subscriptions
        /// and it runs twice per event; each remove takes out one of them.
        /// </summary>
        public void add_ReportRecognizedRect(
           DIDocumentAnalyzerEvents_ReportRecognizedRectEventHandler handler)
        {
            object monitor;
            // Monitor.Enter on this with Exit in finally works like lock(this), so adds and
            // removes of all three event kinds are serialised on this one provider.
            System.Threading.Monitor.Enter(monitor = this);
            try
            {
                int num;
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                DIDocumentAnalyzerEvents_SinkHelper sinkObject = new DIDocumentAnalyzerEvents_SinkHelper();

                // Advise registers the sink and returns the cookie Unadvise needs later. The
                // delegate is assigned only afterwards, and the sink's forwarding methods skip
                // null delegates, so a callback arriving in between does nothing.
                this.m_ConnectionPoint.Advise(sinkObject, out num);
                sinkObject.m_dwCookie = num;
                sinkObject.m_ReportRecognizedRectDelegate = handler;

                // The helper is listed only after Advise succeeds; if Advise throws, nothing is
                // recorded.
                this.m_aEventSinkHelpers.Add(sinkObject);
            }
            finally
            {
                System.Threading.Monitor.Exit(monitor);
            }
        }

        /// <summary>
        /// Searches the list for the first helper whose ReportRecognizedRect delegate equals
        /// handler, meaning delegate equality of target and method. If nothing matches, or the list
        /// is null, the call does nothing.
        /// </summary>
        public void remove_ReportRecognizedRect(
           DIDocumentAnalyzerEvents_ReportRecognizedRectEventHandler handler)
        {
            object monitor;
            System.Threading.Monitor.Enter(monitor = this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    // count is read before RemoveAt, so count <= 1 below means the list has just
                    // become empty. Example: one ReportPercentage helper and one
                    // ReportRecognizedRect helper give count 2, so removing either keeps the
                    // connection point; removing the other later sees count 1 and releases it.
                    int count = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            DIDocumentAnalyzerEvents_SinkHelper helper = (DIDocumentAnalyzerEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                            // Helpers made for the other event kinds have null in this slot, so
                            // they are skipped.
                            if ((helper.m_ReportRecognizedRectDelegate != null) && helper.m_ReportRecognizedRectDelegate.Equals(handler))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if (count <= 1)
                                {
                                    // Once the RCW is released and both fields are nulled, the
                                    // next add runs Init again and gets a new connection point.
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                // Stopping at the first match makes one remove undo exactly one
                                // add.
                                break;
                            }
                            index++;
                        }
                        while (index < count);
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(monitor);
            }
        }

        /// <summary>
        /// Same Advise-per-handler pattern as add_ReportRecognizedRect, but the handler goes into
        /// the sink's ReportPercentage slot.
        /// </summary>
        public void add_ReportPercentage(
           DIDocumentAnalyzerEvents_ReportPercentageEventHandler handler)
        {
            object monitor;
            System.Threading.Monitor.Enter(monitor = this);
            try
            {
                int num;
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                DIDocumentAnalyzerEvents_SinkHelper sinkObject = new DIDocumentAnalyzerEvents_SinkHelper();

                this.m_ConnectionPoint.Advise(sinkObject, out num);
                sinkObject.m_dwCookie = num;
                sinkObject.m_ReportPercentageDelegate = handler;

                this.m_aEventSinkHelpers.Add(sinkObject);
            }
            finally
            {
                System.Threading.Monitor.Exit(monitor);
            }
        }

        /// <summary>
        /// Matches only on the ReportPercentage slot. Because the list is shared, the connection
        /// point is released only when no helper of any kind remains.
        /// </summary>
        public void remove_ReportPercentage(
           DIDocumentAnalyzerEvents_ReportPercentageEventHandler handler)
        {
            object monitor;
            System.Threading.Monitor.Enter(monitor = this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            DIDocumentAnalyzerEvents_SinkHelper helper = (DIDocumentAnalyzerEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                            if ((helper.m_ReportPercentageDelegate != null) && helper.m_ReportPercentageDelegate.Equals(handler))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if (count <= 1)
                                {
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            index++;
                        }
                        while (index < count);
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(monitor);
            }
        }

        /// <summary>
        /// Same pattern again, filling only the ReportRecognizerTip slot of a new sink.
        /// </summary>
        public void add_ReportRecognizerTip(
           DIDocumentAnalyzerEvents_ReportRecognizerTipEventHandler handler)
        {
            object monitor;
            System.Threading.Monitor.Enter(monitor = this);
            try
            {
                int num;
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                DIDocumentAnalyzerEvents_SinkHelper sinkObject = new DIDocumentAnalyzerEvents_SinkHelper();

                this.m_ConnectionPoint.Advise(sinkObject, out num);
                sinkObject.m_dwCookie = num;
                sinkObject.m_ReportRecognizerTipDelegate =
                    handler;

                this.m_aEventSinkHelpers.Add(sinkObject);
            }
            finally
            {
                System.Threading.Monitor.Exit(monitor);
            }
        }

        /// <summary>
        /// Same search-and-release logic as the other remove methods, keyed on the
        /// ReportRecognizerTip slot.
        /// </summary>
        public void remove_ReportRecognizerTip(
           DIDocumentAnalyzerEvents_ReportRecognizerTipEventHandler handler)
        {
            object monitor;
            System.Threading.Monitor.Enter(monitor = this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            DIDocumentAnalyzerEvents_SinkHelper helper = (DIDocumentAnalyzerEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                            if ((helper.m_ReportRecognizerTipDelegate != null) && helper.m_ReportRecognizerTipDelegate.Equals(handler))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if (count <= 1)
                                {
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            index++;
                        }
                        while (index < count);
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(monitor);
            }
        }

        /// <summary>
        /// Only stores the container; no connection work happens until the first handler is added.
        /// </summary>
        public DIDocumentAnalyzerEvents_EventProvider(object RCWObject)
        {
            // The cast throws InvalidCastException if the object does not implement
            // IConnectionPointContainer.
            this.m_ConnectionPointContainer = (IConnectionPointContainer)RCWObject;
        }

        /// <summary>
        /// Invokes Finalize through reflection. MethodInfo.Invoke dispatches virtually, so the most
        /// derived Finalize for this instance runs; SuppressFinalize then stops the garbage
        /// collector from running it again.
        /// </summary>
        public void Dispose()
        {
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Because of ClassInterfaceType.None, COM sees only the ICheckmarkRecognizerEvents interface.
    /// One helper can carry both delegates, and each callback forwards to its own delegate when
    /// that delegate is set.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class ICheckmarkRecognizerEvents_SinkHelper : ICheckmarkRecognizerEvents
    {
        public ICheckmarkRecognizerEvents_ReportProgressEventHandler m_ReportProgressDelegate;
        public ICheckmarkRecognizerEvents_ReportRecognizerTipEventHandler m_ReportRecognizerTipDelegate;
        /// <summary>
        /// Holds the Advise cookie so Unadvise can identify this sink; it stays 0 until someone
        /// assigns it.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// bCancel is passed by ref, so a handler that sets it hands the new value back through the
        /// sink to the COM caller.
        /// </summary>
        public void ReportProgress(int CompletionPart, int nFloatNumber, int nDefiniteNumber, int Location, int Width, int Height, ref bool bCancel)
        {
            if (this.m_ReportProgressDelegate != null)
            {
                this.m_ReportProgressDelegate(CompletionPart, nFloatNumber, nDefiniteNumber, Location, Width, Height, ref bCancel);
            }
        }

        public void ReportRecognizerTip(string bsTip, ref bool bCancel)
        {
            if (this.m_ReportRecognizerTipDelegate != null)
            {
                this.m_ReportRecognizerTipDelegate(bsTip, ref bCancel);
            }
        }
        /// <summary>
        /// The constructor is internal, so only this assembly can create sinks; it sets each field
        /// to its default value explicitly.
        /// </summary>
        internal ICheckmarkRecognizerEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_ReportProgressDelegate = null;
            this.m_ReportRecognizerTipDelegate = null;
        }
    }

    /// <summary>
    /// Same forwarding shape as ICheckmarkRecognizerEvents_SinkHelper, but it implements
    /// DICheckmarkRecognizerEvents with its own delegate types.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None)]
    public sealed class DICheckmarkRecognizerEvents_SinkHelper : DICheckmarkRecognizerEvents
    {
        public DICheckmarkRecognizerEvents_ReportProgressEventHandler m_ReportProgressDelegate;
        public DICheckmarkRecognizerEvents_ReportRecognizerTipEventHandler m_ReportRecognizerTipDelegate;
        public int m_dwCookie;

        public void ReportProgress(int CompletionPart, int nFloatNumber, int nDefiniteNumber, int Location, int Width, int Height, ref bool bCancel)
        {
            if (this.m_ReportProgressDelegate != null)
            {
                this.m_ReportProgressDelegate(CompletionPart, nFloatNumber, nDefiniteNumber, Location, Width, Height, ref bCancel);
            }
        }

        public void ReportRecognizerTip(string bsTip, ref bool bCancel)
        {
            if (this.m_ReportRecognizerTipDelegate != null)
            {
                this.m_ReportRecognizerTipDelegate(bsTip, ref bCancel);
            }
        }
        internal DICheckmarkRecognizerEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_ReportProgressDelegate = null;
            this.m_ReportRecognizerTipDelegate = null;
        }
    }

    /// <summary>
    /// Single-delegate sink, created and Advised by
    /// DIExporterEvents_EventProvider.add_ReportPercentage, which also stores the cookie here.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class DIExporterEvents_SinkHelper : DIExporterEvents
    {
        public DIExporterEvents_ReportPercentageEventHandler m_ReportPercentageDelegate;
        public int m_dwCookie;

        /// <summary>
        /// nPercents and bCancel pass straight through, and any change the handler makes to bCancel
        /// flows back to the caller.
        /// </summary>
        public void ReportPercentage(int nPercents, ref bool bCancel)
        {
            if (this.m_ReportPercentageDelegate != null)
            {
                this.m_ReportPercentageDelegate(nPercents, ref bCancel);
            }
        }
        internal DIExporterEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_ReportPercentageDelegate = null;
        }
    }

    internal sealed partial class DIExporterEvents_EventProvider : DIExporterEvents_Event, IDisposable
    {
        /// <summary>
        /// Same fields and lifecycle as the document analyzer provider, but this list only ever
        /// holds exporter sinks.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        private System.Collections.ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Identical to the other Init except for the GUID bytes passed to FindConnectionPoint.
        /// </summary>
        private void Init()
        {
            IConnectionPoint point = null;
            System.Guid riid = new System.Guid(new byte[] { 
				0x41, 0x10, 0, 0x80, 0, 0, 0x56, 0x10, 0x97, 110, 0, 0x80, 0x48, 0xd5, 0x3a, 0xe3
				});

            this.m_ConnectionPointContainer.FindConnectionPoint(ref riid, out    point);
            this.m_ConnectionPoint = (IConnectionPoint)point;

            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Each call Advises its own sink under the lock, running Init first if the connection
        /// point is null.
        /// </summary>
        public void add_ReportPercentage(DIExporterEvents_ReportPercentageEventHandler handler)
        {
            object monitor;
            System.Threading.Monitor.Enter(monitor = this);
            try
            {
                int num;
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                DIExporterEvents_SinkHelper sinkObject = new DIExporterEvents_SinkHelper();

                this.m_ConnectionPoint.Advise(sinkObject, out num);
                sinkObject.m_dwCookie = num;
                sinkObject.m_ReportPercentageDelegate = handler;

                this.m_aEventSinkHelpers.Add(sinkObject);
            }
            finally
            {
                System.Threading.Monitor.Exit(monitor);
            }
        }

        /// <summary>
        /// Removes and Unadvises the first sink whose delegate equals handler; an unknown handler
        /// or a null list makes it a no-op.
        /// </summary>
        public void remove_ReportPercentage(
           DIExporterEvents_ReportPercentageEventHandler handler)
        {
            object monitor;
            System.Threading.Monitor.Enter(monitor = this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    int index = 0;
                    if (0 < count)
                    {
                        do
                        {
                            DIExporterEvents_SinkHelper helper = (DIExporterEvents_SinkHelper)this.m_aEventSinkHelpers[index];
                            if ((helper.m_ReportPercentageDelegate != null) && helper.m_ReportPercentageDelegate.Equals(handler))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                // Example: after two adds, the first remove sees count 2 and keeps
                                // the connection; the second sees count 1 and releases it.
                                if (count <= 1)
                                {
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            index++;
                        }
                        while (index < count);
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(monitor);
            }
        }

        /// <summary>
        /// Stores the container only; the cast throws if RCWObject lacks IConnectionPointContainer.
        /// </summary>
        public DIExporterEvents_EventProvider(object RCWObject)
        {
            this.m_ConnectionPointContainer = (IConnectionPointContainer)RCWObject;
        }

        /// <summary>
        /// Same reflective Finalize call followed by SuppressFinalize as the document analyzer
        /// provider's Dispose.
        /// </summary>
        public void Dispose()
        {
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Each constant is a distinct bit, so values combine with |. For example, AEF_RTF | AEF_PDF =
    /// 1 | 8 = 9, and (value &amp; AEF_PDF) != 0 tests for one flag.
    /// </summary>
    public abstract class AEF
    {
        public const int AEF_RTF = 1;
        public const int AEF_HTML = 2;
        public const int AEF_XLS = 4;
        public const int AEF_PDF = 8;
        public const int AEF_DBF = 0x10;
        public const int AEF_Text = 0x20;
        public const int AEF_PDFImageOnly = 0x40;
        public const int AEF_XML = 0x80;
        public const int AEF_WordXML = 0x100;
        public const int AEF_PPT = 0x200;
        public const int AEF_AsciiXML = 0x400;
        public const int AEF_PDFA = 0x800;
    }

    /// <summary>
    /// Twenty-two distinct bits from 0x1 to 0x200000, all within int range, so any combination fits
    /// in one int mask.
    /// </summary>
    public abstract class AEM
    {
        public const int AEM_1DBarcode = 1;
        public const int AEM_2DBarcodePDF417 = 2;
        public const int AEM_2DBarcodeECC200 = 4;
        public const int AEM_Analyze = 8;
        public const int AEM_CJK = 0x10;
        public const int AEM_FullTextSearchDA = 0x20;
        public const int AEM_FlexiFormsDA = 0x40;
        public const int AEM_CyrillicHandprint = 0x80;
        public const int AEM_LanguageDatabase = 0x100;
        public const int AEM_OMR = 0x200;
        public const int AEM_OpenPDF = 0x400;
        public const int AEM_UserPatterns = 0x800;
        public const int AEM_Layout = 0x1000;
        public const int AEM_BarcodeAutolocation = 0x2000;
        public const int AEM_FineReaderXIX = 0x4000;
        public const int AEM_FlexiCaptureTemplates = 0x8000;
        public const int AEM_FormReaderTemplates = 0x10000;
        public const int AEM_FastMode = 0x20000;
        public const int AEM_ExtendedCharacterInfo = 0x40000;
        public const int AEM_BalancedMode = 0x80000;
        public const int AEM_Thai = 0x100000;
        public const int AEM_Hebrew = 0x200000;
    }

    /// <summary>
    /// Ten distinct bits from 0x1 to 0x200, combinable with | like the other flag classes.
    /// </summary>
    public abstract class ATT
    {
        public const int ATT_Normal = 1;
        public const int ATT_Typewriter = 2;
        public const int ATT_Matrix = 4;
        public const int ATT_Index = 8;
        public const int ATT_Handprinted = 0x10;
        public const int ATT_OCR_A = 0x20;
        public const int ATT_OCR_B = 0x40;
        public const int ATT_MICR_E13B = 0x80;
        public const int ATT_Gothic = 0x100;
        public const int ATT_MICR_CMC7 = 0x200;
    }

    /// <summary>
    /// ComImport with a Guid means new creates the COM object through that CLSID. The extern
    /// InternalCall members have no managed body: the runtime forwards each call to the COM object,
    /// using the DispId values for dispatch.
    /// </summary>
    [ComImport, Guid("80002046-0000-1056-976E-008048D53AE3"), ClassInterface(ClassInterfaceType.None)]
    public class BarcodeAnalysisParamsClass : IBarcodeAnalysisParams, BarcodeAnalysisParams
    {
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CopyFrom([MarshalAs(UnmanagedType.Interface), In] BarcodeAnalysisParams From);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
        public virtual extern void LoadFromFile([MarshalAs(UnmanagedType.BStr), In] string Path);
        /// <summary>
        /// The value crosses as a 32-bit int, the same type SaveToMemory returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(8)]
        public virtual extern void LoadFromMemory([In] int HGlobal);
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SaveToFile([MarshalAs(UnmanagedType.BStr), In] string Path);
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int SaveToMemory();
        /// <summary>
        /// Also extern, with no DispId, so the call goes to the COM object's BarcodeParams getter.
        /// </summary>
        public virtual extern BarcodeParams BarcodeParameters { get; }
    }

    /// <summary>
    /// BO_Autodetect is 15, which is 1 | 2 | 4 | 8, so it has all four direction bits set.
    /// </summary>
    public enum BarcodeOrientationEnum
    {
        BO_Unknown = 0,
        BO_Left_To_Right = 1,
        BO_Down_To_Top = 2,
        BO_Right_To_Left = 4,
        BO_Top_To_Down = 8,
        BO_Autodetect = 15
    }

    /// <summary>
    /// Same load, save and copy members as BarcodeAnalysisParamsClass, but with no nested
    /// parameters property.
    /// </summary>
    [Guid("80002020-0000-1056-976E-008048D53AE3"), ClassInterface(ClassInterfaceType.None), ComImport]
    public class BarcodeParamsClass : IBarcodeParams, BarcodeParams
    {
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CopyFrom([MarshalAs(UnmanagedType.Interface), In] BarcodeParams From);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
        public virtual extern void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void LoadFromMemory([In] int HGlobal);
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int SaveToMemory();
    }

    /// <summary>
    /// BS_Autodetect is 7, which is 1 | 2 | 4, so it covers BS_Void, BS_2Digits and BS_5Digits.
    /// </summary>
    public enum BarcodeSupplementTypeEnum
    {
        BS_Unknown = 0,
        BS_Void = 1,
        BS_2Digits = 2,
        BS_5Digits = 4,
        BS_Autodetect = 7
    }

    /// <summary>
    /// BT_Autodetect is 0x3fff, which sets every bit from 0x1 through 0x2000. That covers every
    /// type listed here except BT_Patch, whose bit is 0x4000.
    /// </summary>
    public enum BarcodeTypeEnum
    {
        BT_Unknown = 0,
        BT_Code39 = 1,
        BT_Interleaved25 = 2,
        BT_EAN13 = 4,
        BT_Code128 = 8,
        BT_EAN8 = 0x10,
        BT_PDF417 = 0x20,
        BT_Codabar = 0x40,
        BT_UPCE = 0x80,
        BT_Industrial25 = 0x100,
        BT_IATA25 = 0x200,
        BT_Matrix25 = 0x400,
        BT_Code93 = 0x800,
        BT_Postnet = 0x1000,
        BT_UCC128 = 0x2000,
        BT_Patch = 0x4000,
        BT_Autodetect = 0x3fff
    }

}
