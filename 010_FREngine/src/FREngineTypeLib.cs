/*
 * Declares managed views of COM interfaces from an engine type library so that .NET code can call
 * engine objects through runtime-callable wrappers. Each interface is matched to its native
 * counterpart by its Guid attribute. ComImport together with MethodImplOptions.InternalCall means
 * the runtime supplies the bodies and forwards each call to the underlying COM object. Many of the
 * interfaces repeat one shape: CopyFrom takes another object of the same kind, SaveToFile and
 * LoadFromFile take a path marshaled as a BSTR, and SaveToMemory returns an int of the type that
 * LoadFromMemory accepts as HGlobal. Collection-like interfaces expose an Item method that takes
 * an int index.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Reflection;

namespace FREngine
{
    /// <summary>
    /// No InterfaceType attribute is given, so the runtime treats this interface as dual and binds
    /// managed calls through vtable slots in declaration order. Reordering or inserting members
    /// therefore changes which native slot each call reaches, and the DispIds only matter for
    /// late-bound IDispatch callers.
    /// </summary>
    [ComImport]
    [Guid("80001025-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IImageModification
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void ClearClipRects();
        /// <summary>
        /// Rectangle edges travel as four separate ints rather than as a struct, so no struct
        /// layout has to agree across the COM boundary. Every Add...Rect method in this interface
        /// takes them in the same Left, Top, Right, Bottom order, with any extra arguments after
        /// them.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void AddClipRect([In] int Left, [In] int Top, [In] int Right, [In] int Bottom);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void ClearInvertRects();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        void AddInvertRect([In] int Left, [In] int Top, [In] int Right, [In] int Bottom);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        void ClearPaintRects();
        /// <summary>
        /// Color is passed as a plain int, so any channel packing is decided on the native side and
        /// not here.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        void AddPaintRect([In] int Left, [In] int Top, [In] int Right, [In] int Bottom, [In] int Color);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(14)]
        void ClearReplaceBlackPixelsRects();
        /// <summary>
        /// StrokesExpansion is optional, and a C# caller that omits it passes 0. The default is
        /// compiled into each call site, so editing it here affects a caller only once that caller
        /// is rebuilt.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        void AddReplaceBlackPixelsRect([In] int Left, [In] int Top, [In] int Right, [In] int Bottom, [In] int Color, [In] int StrokesExpansion = 0);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        void ClearReplaceWhitePixelsRects();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(17)]
        void AddReplaceWhitePixelsRect([In] int Left, [In] int Top, [In] int Right, [In] int Bottom, [In] int Color, [In] int StrokesExpansion = 0);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(18)]
        void ClearRemoveGarbageRects();
        /// <summary>
        /// A caller that omits GarbageSize passes -1, under the same call-site rule as
        /// StrokesExpansion. Attributes has no default and must always be supplied.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(19)]
        void AddRemoveGarbageRect([In] int Left, [In] int Top, [In] int Right, [In] int Bottom, [In] int Attributes, [In] int GarbageSize = -1);
        /// <summary>
        /// From is typed as the ImageModification coclass but marshaled as an interface, so the
        /// native method receives that object's COM interface pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] ImageModification From);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        /// <summary>
        /// The result is a 32-bit int, the same type that LoadFromMemory takes as HGlobal, so a
        /// caller can hold it in an ordinary int variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        int SaveToMemory();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        void LoadFromMemory([In] int HGlobal);
    }
    /// <summary>
    /// Unlike its neighbours, this interface is IUnknown-based and carries only FOleAutomation. It
    /// has no IDispatch path, so calls go straight through the vtable and the DispId on its member
    /// plays no part in them.
    /// </summary>
    [ComImport]
    [Guid("80001053-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IImagePasswordCallback
    {
        /// <summary>
        /// The getter takes two parameters, which C# cannot declare as a property, so it stands as
        /// its accessor method get_Password. isResultValid is passed by reference in both
        /// directions, so the callee can overwrite the flag the caller supplied.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_Password([In] bool ownerNeeded, [In][Out] ref bool isResultValid);

    }
    /// <summary>
    /// Has the same CopyFrom, file and memory members as the other settings interfaces, but
    /// numbered from DispId 8. Dispatch IDs differ from interface to interface, so a member
    /// declaration cannot be copied between them unchanged.
    /// </summary>
    [ComImport]
    [Guid("80001020-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IImageProcessingParams
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] ImageProcessingParams From);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        int SaveToMemory();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        void LoadFromMemory([In] int HGlobal);
    }
    /// <summary>
    /// Has the same five-member settings shape, here numbered 3 through 7.
    /// </summary>
    [ComImport]
    [Guid("80001027-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IJpegExtendedParams
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] JpegExtendedParams From);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        int SaveToMemory();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        void LoadFromMemory([In] int HGlobal);
    }
    [ComImport]
    [Guid("8000107E-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ILDGEdge
    {
        /// <summary>
        /// Returns the weight as a double taken directly from the native call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        double GetWeight();
    }
    [ComImport]
    [Guid("8000107F-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ILDGEdges
    {
        /// <summary>
        /// Item is an ordinary method with no DefaultMember on this interface, so callers write
        /// edges.Item(i). The returned LDGEdge arrives as an interface pointer wrapped by the
        /// runtime.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        LDGEdge Item([In] int Index);
    }
    [ComImport]
    [Guid("8000107B-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ILDGNodes
    {
        /// <summary>
        /// Mirrors ILDGEdges and returns LDGNode objects by int index.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        LDGNode Item([In] int Index);
    }
    [ComImport]
    [Guid("8000103C-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ILanguageDatabase
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void LoadFrom([In, MarshalAs(UnmanagedType.BStr)] string FolderPath);
        /// <summary>
        /// Takes all the language names in one BSTR and returns a TextLanguage.
        /// CreateCompoundTextLanguage below returns the same type but takes the names as a
        /// StringsCollection object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        TextLanguage CreateTextLanguage([In, MarshalAs(UnmanagedType.BStr)] string LanguageNames);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.Interface)]
        TextLanguage CreateCompoundTextLanguage([In, MarshalAs(UnmanagedType.Interface)] StringsCollection LanguageNames);
    }
    [ComImport]
    [Guid("80001001-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ILayout
    {
        /// <summary>
        /// CopyFrom sits at DispId 7 and SaveToFile at 9, so the dispatch numbers in this interface
        /// are not contiguous.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] Layout From);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        int SaveToMemory();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        void LoadFromMemory([In] int HGlobal);
        /// <summary>
        /// processingParams is optional. When it is omitted, null is passed and marshaled as a null
        /// interface pointer, while templateFileName must always be supplied as a BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        void LoadBlocks([In, MarshalAs(UnmanagedType.BStr)] string templateFileName, [In, MarshalAs(UnmanagedType.Interface)] PageProcessingParams processingParams = null);
        /// <summary>
        /// Blocks is a get-only property with no DispId or MethodImpl attribute. Because it belongs
        /// to a ComImport interface, the runtime still forwards its getter to the native object
        /// through the slot after LoadBlocks.
        /// </summary>
        BlocksCollection Blocks { get; }
    }
    /// <summary>
    /// DefaultMember names Item as the default member for late-bound and Visual Basic callers. C#
    /// does not turn a method into an indexer, so C# code still calls Item explicitly.
    /// </summary>
    [ComImport]
    [Guid("80001039-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [DefaultMember("Item")]
    public interface ILayoutsCollection
    {
        /// <summary>
        /// DispId 0 is the IDispatch value member, which is how late-bound indexing of the
        /// collection reaches Item.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Layout Item([In] int Index);
        /// <summary>
        /// Insert takes the value first and the index second. Add takes only the value, and Remove
        /// takes only an index.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void Insert([In, MarshalAs(UnmanagedType.Interface)] Layout Value, [In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void Add([In, MarshalAs(UnmanagedType.Interface)] Layout Value);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        void Remove([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        void RemoveAll();
        /// <summary>
        /// CopyFrom receives another LayoutsCollection as an interface pointer rather than as a
        /// managed sequence.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] LayoutsCollection From);
    }
    [ComImport]
    [Guid("80001054-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ILicense
    {
        /// <summary>
        /// Returns a bool and fills Year, Month and Day through out parameters, so a caller must
        /// supply three int variables. The meaning of the bool is defined by the native
        /// implementation.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        bool ExpirationDate(out int Year, out int Month, out int Day);
    }
    [ComImport]
    [Guid("8000106D-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ILicenseCollection
    {
        /// <summary>
        /// Returns a License wrapper for the given int index, with no default member declared.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        License Item([In] int Index);
    }
    /// <summary>
    /// Has the same member layout and DispIds (0, 4 to 8) as ILayoutsCollection, but holds plain
    /// ints, so Item returns a value rather than an interface.
    /// </summary>
    [ComImport]
    [Guid("80001037-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [DefaultMember("Item")]
    public interface ILongsCollection
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0)]
        int Item([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void Insert([In] int Value, [In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void Add([In] int Value);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        void Remove([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        void RemoveAll();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] LongsCollection From);
    }
    [ComImport]
    [Guid("80001028-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IMultipageImageWriter
    {
        /// <summary>
        /// imagePage is typed as the image coclass and marshaled as an interface pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void AddPage([In, MarshalAs(UnmanagedType.Interface)] image imagePage);
    }
    [ComImport]
    [Guid("80001076-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IPDFAExportParams
    {
        /// <summary>
        /// This export-settings interface uses DispIds 11 to 15 for the shared settings members.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] PDFAExportParams From);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(14)]
        int SaveToMemory();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        void LoadFromMemory([In] int HGlobal);
    }
    [ComImport]
    [Guid("8000102E-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IPDFExportParams
    {
        /// <summary>
        /// Here the same settings members sit at DispIds 16 to 20.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] PDFExportParams From);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(17)]
        void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(18)]
        void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(19)]
        int SaveToMemory();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(20)]
        void LoadFromMemory([In] int HGlobal);
    }
    [ComImport]
    [Guid("80001051-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IPPTExportParams
    {
        /// <summary>
        /// This interface numbers the shared settings members from 3 to 7.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] PPTExportParams From);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        int SaveToMemory();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        void LoadFromMemory([In] int HGlobal);
    }
    [ComImport]
    [Guid("8000101C-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IPageAnalysisParams
    {
        /// <summary>
        /// The settings members are numbered 11 to 15, matching IPDFAExportParams even though the
        /// two interfaces are distinct.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] PageAnalysisParams From);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(14)]
        int SaveToMemory();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        void LoadFromMemory([In] int HGlobal);
    }
    [ComImport]
    [Guid("80001021-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IPageProcessingParams
    {
        /// <summary>
        /// The settings members are numbered 7 to 11 here.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] PageProcessingParams From);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        int SaveToMemory();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        void LoadFromMemory([In] int HGlobal);
        /// <summary>
        /// This get-only property shares its name with its type, which C# permits. Like Blocks, it
        /// has no DispId and is reached through the vtable slot that follows LoadFromMemory.
        /// </summary>
        BarcodeParams BarcodeParams { get; }
    }
}
