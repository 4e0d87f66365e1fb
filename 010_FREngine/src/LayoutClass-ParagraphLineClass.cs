/*
 * Declares runtime-callable wrappers for COM classes, plus plain enums whose integer values cross
 * the interop boundary. Each class carries a Guid that the runtime uses as the CLSID when the
 * class is constructed, so `new LayoutClass()` and the like create the native object. No member
 * has a managed body: each method is InternalCall with MethodCodeType.Runtime, so the runtime
 * routes the call to the COM object through the interfaces the class implements. DispId gives the
 * dispatch number late-bound callers use. The six *ParamsClass types and LayoutClass share a
 * persistence set of CopyFrom, SaveToFile, LoadFromFile, SaveToMemory and LoadFromMemory.
 */
namespace FREngine
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ClassInterfaceType.None means no class interface is generated, so managed callers reach
    /// these members only through ILayout or Layout.
    /// </summary>
    [ComImport, Guid("80002001-0000-1056-976E-008048D53AE3"), ClassInterface(ClassInterfaceType.None)]
    public class LayoutClass : ILayout, Layout
    {
        /// <summary>
        /// From is marshaled as a COM interface pointer, so any object implementing Layout can be
        /// passed, not only a LayoutClass instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)]
        public virtual extern void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] Layout From);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)]
        public virtual extern void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        /// <summary>
        /// Path crosses as a BSTR; nothing on the managed side checks it before the call.
        /// </summary>
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        /// <summary>
        /// The memory pair uses a plain 32-bit int on both sides: SaveToMemory returns it and
        /// LoadFromMemory takes it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(11)]
        public virtual extern int SaveToMemory();
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void LoadFromMemory([In] int HGlobal);
        /// <summary>
        /// processingParams carries the Optional attribute, so callers may leave it out and pass
        /// only the template file name.
        /// </summary>
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void LoadBlocks([In, MarshalAs(UnmanagedType.BStr)] string templateFileName, [Optional, In, MarshalAs(UnmanagedType.Interface)] PageProcessingParams processingParams);
        /// <summary>
        /// Only a getter is declared, so Blocks cannot be assigned from managed code.
        /// </summary>
        public virtual extern BlocksCollection Blocks { get; }
    }

    /// <summary>
    /// DefaultMember("Item") makes Item the default member, and Item carries DispId 0, the standard
    /// DISPID_VALUE that IDispatch callers use for a default member.
    /// </summary>
    [ComImport, ClassInterface(ClassInterfaceType.None), Guid("80002038-0000-1056-976E-008048D53AE3"), DefaultMember("Item")]
    public class LayoutsCollectionClass : ILayoutsCollection, LayoutsCollection
    {
        [DispId(0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern Layout Item([In] int Index);
        /// <summary>
        /// Value goes across as an interface pointer and Index as a plain int; no managed code
        /// checks the index before the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        public virtual extern void Insert([In, MarshalAs(UnmanagedType.Interface)] Layout Value, [In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
        public virtual extern void Add([In, MarshalAs(UnmanagedType.Interface)] Layout Value);
        /// <summary>
        /// Removal is by position only; there is no overload that removes by element.
        /// </summary>
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Remove([In] int Index);
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RemoveAll();
        /// <summary>
        /// CopyFrom takes the LayoutsCollection interface rather than the class, so any
        /// implementation of it can be the source.
        /// </summary>
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] LayoutsCollection From);
    }

    /// <summary>
    /// Exposes a single declared method; the rest of License reaches callers through the ILicense
    /// and License interfaces.
    /// </summary>
    [Guid("80002047-0000-1056-976E-008048D53AE3"), ComImport, ClassInterface(ClassInterfaceType.None)]
    public class LicenseClass : ILicense, License
    {
        /// <summary>
        /// Year, Month and Day are out parameters written by the call next to the bool result, so
        /// they hold meaningful values only after it returns.
        /// </summary>
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool ExpirationDate(out int Year, out int Month, out int Day);
    }

    /// <summary>
    /// Unlike the other collections here, it has no DefaultMember attribute and its Item uses
    /// DispId 3 rather than 0. It also declares no Insert, Add or Remove, so only indexed reads are
    /// offered.
    /// </summary>
    [Guid("80002060-0000-1056-976E-008048D53AE3"), ComImport, ClassInterface(ClassInterfaceType.None)]
    public class LicenseCollectionClass : ILicenseCollection, LicenseCollection
    {
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern License Item([In] int Index);
    }

    /// <summary>
    /// Implicit numbering gives LCM_Pages 0 and LCM_Characters 1.
    /// </summary>
    public enum LicenseCounterMeasuringUnitEnum
    {
        LCM_Pages,
        LCM_Characters
    }

    /// <summary>
    /// Values run from 0 for LLP_Hour to 5 for LLP_Infinite; inserting a member in the middle would
    /// shift every later value.
    /// </summary>
    public enum LicenseLimitationPeriodEnum
    {
        LLP_Hour,
        LLP_Day,
        LLP_Week,
        LLP_Month,
        LLP_Year,
        LLP_Infinite
    }

    /// <summary>
    /// Same collection shape as LayoutsCollectionClass, but elements are plain ints passed by value
    /// rather than interface pointers.
    /// </summary>
    [DefaultMember("Item"), ClassInterface(ClassInterfaceType.None), ComImport, Guid("80002036-0000-1056-976E-008048D53AE3")]
    public class LongsCollectionClass : ILongsCollection, LongsCollection
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)]
        public virtual extern int Item([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        public virtual extern void Insert([In] int Value, [In] int Index);
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Add([In] int Value);
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Remove([In] int Index);
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void RemoveAll();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(8)]
        public virtual extern void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] LongsCollection From);
    }

    /// <summary>
    /// Implicit values are 0, 1 and 2 in declaration order.
    /// </summary>
    public enum MemoryImageFormatEnum
    {
        MIF_BlackAndWhite,
        MIF_Gray,
        MIF_Color
    }

    /// <summary>
    /// Numbering mixes implicit and explicit values. ML_English through ML_DutchStandard are 0 to
    /// 7.
    /// </summary>
    public enum MessagesLanguageEnum
    {
        ML_English,
        ML_Russian,
        ML_German,
        ML_French,
        ML_Ukrainian,
        ML_Spanish,
        ML_Italian,
        ML_DutchStandard,
        /// <summary>
        /// Explicit 9 leaves 8 unassigned.
        /// </summary>
        ML_Swedish = 9,
        /// <summary>
        /// 13 skips 10 to 12. The members after it count on from 13, so ML_Slovak is 14 and
        /// ML_Estonian is 20.
        /// </summary>
        ML_Portuguese = 13,
        ML_Slovak,
        ML_Polish,
        ML_Czech,
        ML_Hungarian,
        ML_Lithuanian,
        ML_Latvian,
        ML_Estonian,
        /// <summary>
        /// 0x17 is 23, so 21 and 22 are unassigned; ML_Turkish at 0x18 is 24.
        /// </summary>
        ML_Bulgarian = 0x17,
        ML_Turkish = 0x18
    }

    /// <summary>
    /// Implicit values are 0 for MDM_Auto, 1 for MDM_NotMonospace and 2 for MDM_Monospace.
    /// </summary>
    public enum MonospaceDetectionModeEnum
    {
        MDM_Auto,
        MDM_NotMonospace,
        MDM_Monospace
    }

    /// <summary>
    /// Declares only AddPage. Each call hands one page across as an interface pointer of the image
    /// type.
    /// </summary>
    [ComImport, ClassInterface(ClassInterfaceType.None), Guid("80002029-0000-1056-976E-008048D53AE3")]
    public class MultipageImageWriterClass : IMultipageImageWriter, MultipageImageWriter
    {
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void AddPage([In, MarshalAs(UnmanagedType.Interface)] image imagePage);
    }

    /// <summary>
    /// The persistence set here uses DispIds 11 to 15, in the same method order as the other params
    /// classes.
    /// </summary>
    [Guid("80002066-0000-1056-976E-008048D53AE3"), ClassInterface(ClassInterfaceType.None), ComImport]
    public class PDFAExportParamsClass : IPDFAExportParams, PDFAExportParams
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(11)]
        public virtual extern void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] PDFAExportParams From);
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(13)]
        public virtual extern void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(14), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int SaveToMemory();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(15)]
        public virtual extern void LoadFromMemory([In] int HGlobal);
    }

    /// <summary>
    /// Values are 0 to 3. The PEM_ prefix is also used by ParagraphExtractionModeEnum, which is no
    /// clash because C# scopes members by enum type, yet PEM_TextOnly and PEM_NormalExtraction are
    /// both 0.
    /// </summary>
    public enum PDFExportModeEnum
    {
        PEM_TextOnly,
        PEM_TextOnImage,
        PEM_ImageOnText,
        PEM_ImageOnly
    }

    /// <summary>
    /// DispIds mix hex and decimal but are contiguous: 0x10 to 0x13 are 16 to 19, and
    /// LoadFromMemory has 20, which is 0x14.
    /// </summary>
    [Guid("8000202F-0000-1056-976E-008048D53AE3"), ClassInterface(ClassInterfaceType.None), ComImport]
    public class PDFExportParamsClass : IPDFExportParams, PDFExportParams
    {
        [DispId(0x10), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] PDFExportParams From);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x11)]
        public virtual extern void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(0x12), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(0x13), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int SaveToMemory();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(20)]
        public virtual extern void LoadFromMemory([In] int HGlobal);
    }

    /// <summary>
    /// Each value is the key length in bits divided by 8. For example, 40 gives 5, 96 gives 12 and
    /// 128 gives 16, written 0x10.
    /// </summary>
    public enum PDFKeyLengthEnum
    {
        PDFKL_40Bit = 5,
        PDFKL_48Bit = 6,
        PDFKL_56Bit = 7,
        PDFKL_64Bit = 8,
        PDFKL_72Bit = 9,
        PDFKL_80Bit = 10,
        PDFKL_88Bit = 11,
        PDFKL_96Bit = 12,
        PDFKL_104Bit = 13,
        PDFKL_112Bit = 14,
        PDFKL_120Bit = 15,
        PDFKL_128Bit = 0x10
    }

    /// <summary>
    /// Version members carry the minor version digit, from PVN_Version13 at 3 through PVN_Version16
    /// at 6. PVN_Auto is 1, and 2 is unassigned.
    /// </summary>
    public enum PDFVersionEnum
    {
        PVN_Auto = 1,
        PVN_Version13 = 3,
        PVN_Version14 = 4,
        PVN_Version15 = 5,
        PVN_Version16 = 6
    }

    /// <summary>
    /// The persistence set here starts lower, at DispId 3 for CopyFrom and running to 7.
    /// </summary>
    [ComImport, Guid("80002045-0000-1056-976E-008048D53AE3"), ClassInterface(ClassInterfaceType.None)]
    public class PPTExportParamsClass : IPPTExportParams, PPTExportParams
    {
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] PPTExportParams From);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        public virtual extern void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int SaveToMemory();
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void LoadFromMemory([In] int HGlobal);
    }

    /// <summary>
    /// Same persistence set, with DispIds 11 to 15.
    /// </summary>
    [Guid("8000201D-0000-1056-976E-008048D53AE3"), ClassInterface(ClassInterfaceType.None), ComImport]
    public class PageAnalysisParamsClass : IPageAnalysisParams, PageAnalysisParams
    {
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] PageAnalysisParams From);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(12)]
        public virtual extern void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(13)]
        public virtual extern void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(14), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int SaveToMemory();
        [DispId(15), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void LoadFromMemory([In] int HGlobal);
    }

    /// <summary>
    /// DispIds 7 to 11 cover the persistence set. BarcodeParams adds a read-only nested parameter
    /// object.
    /// </summary>
    [Guid("80002022-0000-1056-976E-008048D53AE3"), ClassInterface(ClassInterfaceType.None), ComImport]
    public class PageProcessingParamsClass : IPageProcessingParams, PageProcessingParams
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)]
        public virtual extern void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] PageProcessingParams From);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(8)]
        public virtual extern void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)]
        public virtual extern void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int SaveToMemory();
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void LoadFromMemory([In] int HGlobal);
        /// <summary>
        /// Getter only; it cannot be replaced by assignment from managed code.
        /// </summary>
        public virtual extern BarcodeParams BarcodeParams { get; }
    }

    /// <summary>
    /// Implicit values are 0 for PSD_HorizontalSplit, 1 for PSD_VerticalSplit and 2 for
    /// PSD_NoneSplit.
    /// </summary>
    public enum PageSplitDirectionEnum
    {
        PSD_HorizontalSplit,
        PSD_VerticalSplit,
        PSD_NoneSplit
    }

    /// <summary>
    /// Persistence set with DispIds 4 to 8.
    /// </summary>
    [Guid("8000203D-0000-1056-976E-008048D53AE3"), ClassInterface(ClassInterfaceType.None), ComImport]
    public class PageSynthesisParamsClass : IPageSynthesisParams, PageSynthesisParams
    {
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] PageSynthesisParams From);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
        public virtual extern void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int SaveToMemory();
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void LoadFromMemory([In] int HGlobal);
    }

    /// <summary>
    /// Implicit values are 0 to 3, from PA_Left to PA_Justify.
    /// </summary>
    public enum ParagraphAlignmentEnum
    {
        PA_Left,
        PA_Center,
        PA_Right,
        PA_Justify
    }

    /// <summary>
    /// Text positions are int offsets. Some methods take a range as a start plus Count
    /// (SetCharParams, SetHyperlink, SetBookmark), while others take FromPos and ToPos (Remove,
    /// Range), so check which form a call expects.
    /// </summary>
    [Guid("80002014-0000-1056-976E-008048D53AE3"), ClassInterface(ClassInterfaceType.None), ComImport]
    public class ParagraphClass : IParagraph, Paragraph
    {
        /// <summary>
        /// All four edges are plain ints in Left, Top, Right, Bottom order; swapped arguments would
        /// still compile.
        /// </summary>
        [DispId(9), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetRect([In] int Left, [In] int Top, [In] int Right, [In] int Bottom);
        /// <summary>
        /// Result is marked In only, so the managed reference is never replaced. The caller must
        /// supply an existing CharParams object, and any output can only arrive through that
        /// object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(12)]
        public virtual extern void GetCharParams([In] int pos, [In, MarshalAs(UnmanagedType.Interface)] CharParams Result);
        /// <summary>
        /// Mask is passed as a raw int alongside Params; no managed code validates it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(13)]
        public virtual extern void SetCharParams([In] int pos, [In] int Count, [In, MarshalAs(UnmanagedType.Interface)] CharParams Params, [In] int Mask);
        /// <summary>
        /// Takes a start position and a Mask and returns an int position, so callers can step
        /// through a paragraph by feeding each result back in as pos.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(14)]
        public virtual extern int NextGroup([In] int pos, [In] int Mask);
        /// <summary>
        /// String is marshaled as a BSTR and Params as an interface pointer applied to the inserted
        /// text.
        /// </summary>
        [DispId(0x10), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Insert([In] int pos, [In, MarshalAs(UnmanagedType.BStr)] string String, [In, MarshalAs(UnmanagedType.Interface)] CharParams Params);
        [DispId(0x12), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern CharParams GetDropCapCharParams();
        /// <summary>
        /// ToPos has DefaultParameterValue(-1), so a call that gives only FromPos passes -1 for
        /// ToPos.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(20)]
        public virtual extern void Remove([In] int FromPos, [Optional, DefaultParameterValue(-1), In] int ToPos);
        /// <summary>
        /// The returned BSTR is converted to a managed string.
        /// </summary>
        [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string Range([In] int FromPos, [In] int ToPos);
        /// <summary>
        /// C# has no named indexed properties, so the read side of a per-position value appears as
        /// a get_ method taking pos. get_Hyperlink and get_Bookmark follow the same pattern.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x16)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern TabLeaderInfo get_TabLeaderInfo([In] int pos);
        [DispId(0x17), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern Hyperlink get_Hyperlink([In] int pos);
        /// <summary>
        /// Pairs with get_Hyperlink: Value is applied to Count characters starting at pos.
        /// </summary>
        [DispId(0x18), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetHyperlink([In] int pos, [In] int Count, [In, MarshalAs(UnmanagedType.Interface)] Hyperlink Value);
        /// <summary>
        /// startPos and Count are In, Out refs, so the caller's values are sent and whatever the
        /// call leaves in them is copied back into the caller's variables.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x19)]
        public virtual extern void GetHyperlinkRange([In] int pos, [In, Out] ref int startPos, [In, Out] ref int Count);
        [DispId(0x1a), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_Bookmark([In] int pos);
        /// <summary>
        /// Value crosses as a BSTR, and the range is given as pos plus Count as in SetHyperlink.
        /// </summary>
        [DispId(0x1b), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetBookmark([In] int pos, [In] int Count, [In, MarshalAs(UnmanagedType.BStr)] string Value);
        /// <summary>
        /// Same In, Out ref pattern as GetHyperlinkRange: initialise both variables before the call
        /// and read them after it.
        /// </summary>
        [DispId(0x1c), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void GetBookmarkRange([In] int pos, [In, Out] ref int startPos, [In, Out] ref int Count);
        /// <summary>
        /// Returns an interface pointer for the word at pos.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x1d)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WordRecognitionVariants GetWordRecognitionVariants([In] int pos);
        /// <summary>
        /// Length and Text have getters only; text changes go through Insert and Remove.
        /// </summary>
        public virtual extern int Length { get; }
        public virtual extern string Text { get; }
    }

    /// <summary>
    /// Implicit values are 0 to 3, from PEM_NormalExtraction to
    /// PEM_SingleLineParagraphsWithWordSeparationOnly.
    /// </summary>
    public enum ParagraphExtractionModeEnum
    {
        PEM_NormalExtraction,
        PEM_RoughExtraction,
        PEM_SingleLineParagraphsWithSpaceFormatting,
        PEM_SingleLineParagraphsWithWordSeparationOnly
    }

    /// <summary>
    /// Declares only SetRect, at DispId 6, with the same Left, Top, Right, Bottom argument order as
    /// ParagraphClass.SetRect.
    /// </summary>
    [Guid("80002019-0000-1056-976E-008048D53AE3"), ClassInterface(ClassInterfaceType.None), ComImport]
    public class ParagraphLineClass : IParagraphLine, ParagraphLine
    {
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetRect([In] int Left, [In] int Top, [In] int Right, [In] int Bottom);
    }
}
