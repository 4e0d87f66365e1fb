/*
 * Declares managed definitions for a COM type library: plain enums, classes of integer constants,
 * coclass wrappers marked ComImport, and the interfaces those wrappers implement. None of the
 * methods has a managed body, because every one is declared extern with InternalCall and the
 * runtime sends each call across COM interop. The Guid on each class or interface ties it to its
 * COM identity. The DispId on each member fixes the dispatch id used for late-bound calls.
 * Interface members declared without a DispId depend only on where they appear in the interface.
 */
namespace FREngine
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The members take implicit values starting at zero, so EICV_DontKnow is 0, EICV_ManyColors is
    /// 1 and EICV_FewColors is 2. Inserting or reordering members would shift the numbers that
    /// cross the COM boundary.
    /// </summary>
    public enum EnhancedImageColorVarietyEnum
    {
        EICV_DontKnow,
        EICV_ManyColors,
        EICV_FewColors
    }

    /// <summary>
    /// Because the class is ComImport, constructing it with new makes the runtime create the COM
    /// object registered under this Guid. ClassInterface None stops the runtime from generating a
    /// class interface, so callers reach the object only through the listed interfaces.
    /// </summary>
    [Guid("80002031-0000-1056-976E-008048D53AE3"), ClassInterface(ClassInterfaceType.None), ComImport]
    public class EnumDictionaryWordsClass : IEnumDictionaryWords, EnumDictionaryWords
    {
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Reset();
        /// <summary>
        /// The returned BSTR is marshalled into a managed string, and the second result comes back
        /// through the out int Confidence.
        /// </summary>
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string Next(out int Confidence);
    }

    public abstract class ErrorCodes
    {
        /// <summary>
        /// Const values are copied into every assembly that uses them, so changing this number has
        /// no effect until those assemblies are recompiled. The value is negative, so its high bit
        /// is set, and under the COM HRESULT convention that marks a failure code.
        /// </summary>
        public const int FREN_E_PATTERN_TRAINING_ABORTED = -2147221503;
    }

    public enum ErrorHiliteLevelEnum
    {
        EHL_None,
        EHL_Scanty,
        EHL_Standard,
        EHL_Thorough,
        EHL_AllText
    }

    public abstract class ExportModes
    {
        /// <summary>
        /// Like any C# const, this value is inlined at each call site rather than read at run time.
        /// </summary>
        public const int EM_Clipboard = 1;
    }

    /// <summary>
    /// The fifteen members run from EPF_DontSave = 0 to EPF_BmpBlackWhite = 14. For example,
    /// EPF_CCITT4 has the value 11.
    /// </summary>
    public enum ExportPictureFormatEnum
    {
        EPF_DontSave,
        EPF_Automatic,
        EPF_JpegColor,
        EPF_JpegGray,
        EPF_PngColor,
        EPF_PngGray,
        EPF_PngBlackWhite,
        EPF_ZipColor,
        EPF_ZipGray,
        EPF_LZWColor,
        EPF_LZWGray,
        EPF_CCITT4,
        EPF_BmpColor,
        EPF_BmpGray,
        EPF_BmpBlackWhite
    }

    [Guid("80002065-0000-1056-976E-008048D53AE3"), ClassInterface(ClassInterfaceType.None), ComImport]
    public class ExternalDictionaryDescriptionClass : IExternalDictionaryDescription, ExternalDictionaryDescription
    {
        /// <summary>
        /// The dictionary argument is passed to the COM object as an interface pointer, as
        /// MarshalAs Interface specifies.
        /// </summary>
        [DispId(42), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetDictionary([In, MarshalAs(UnmanagedType.Interface)] IExternalDictionary Dictionary);
    }

    /// <summary>
    /// The values run from FREM_ImageSupport = 0 to FREM_PDF = 6, so FREM_Recognizer is 3.
    /// </summary>
    public enum FREngineModuleEnum
    {
        FREM_ImageSupport,
        FREM_Export,
        FREM_DocumentAnalyzer,
        FREM_Recognizer,
        FREM_RecognizerHP,
        FREM_FormReader,
        FREM_PDF
    }

    public enum FieldMarkingTypeEnum
    {
        FMT_SimpleText,
        FMT_UnderlinedText,
        FMT_TextInFrame,
        FMT_GreyBoxes,
        FMT_CharBoxSeries,
        FMT_SimpleComb,
        FMT_CombInFrame,
        FMT_PartitionedFrame
    }

    public enum FileExportFormatEnum
    {
        FEF_RTF,
        FEF_HTML,
        FEF_XLS,
        FEF_PDF,
        FEF_DBF,
        FEF_Text,
        FEF_XML,
        FEF_PPT,
        FEF_PDFA
    }

    /// <summary>
    /// DefaultMember("Item") makes Item the type's default member. Item uses DispId 0, the dispatch
    /// id COM reserves for the default member, and the mutating methods use DispIds 4 through 8.
    /// </summary>
    [Guid("80002062-0000-1056-976E-008048D53AE3"), ClassInterface(ClassInterfaceType.None), ComImport, DefaultMember("Item")]
    public class FlexibleDescriptionsCollectionClass : IFlexibleDescriptionsCollection, FlexibleDescriptionsCollection
    {
        [DispId(0), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern FlexibleDescription Item([In] int Index);
        /// <summary>
        /// The value comes before the index here, which is the reverse of List&lt;T&gt;.Insert, so
        /// arguments copied from list code must be swapped.
        /// </summary>
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Insert([In, MarshalAs(UnmanagedType.Interface)] FlexibleDescription Value, [In] int Index);
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Add([In, MarshalAs(UnmanagedType.Interface)] FlexibleDescription Value);
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Remove([In] int Index);
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void RemoveAll();
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] FlexibleDescriptionsCollection From);
    }

    public enum FontModeEnum
    {
        FM_UseStandardFonts,
        FM_UseFontsFromIText
    }

    public enum FontTypeEnum
    {
        FT_Serif,
        FT_SansSerif,
        FT_MonoSpace
    }

    /// <summary>
    /// This wrapper has the same member shape and DispIds as FlexibleDescriptionsCollectionClass;
    /// only the element and collection types differ.
    /// </summary>
    [Guid("80002064-0000-1056-976E-008048D53AE3"), ClassInterface(ClassInterfaceType.None), ComImport, DefaultMember("Item")]
    public class FuzzyStringsCollectionClass : IFuzzyStringsCollection, FuzzyStringsCollection
    {
        [DispId(0), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern FuzzyString Item([In] int Index);
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Insert([In, MarshalAs(UnmanagedType.Interface)] FuzzyString Value, [In] int Index);
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Add([In, MarshalAs(UnmanagedType.Interface)] FuzzyString Value);
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Remove([In] int Index);
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void RemoveAll();
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] FuzzyStringsCollection From);
    }

    public abstract class GP
    {
        /// <summary>
        /// The two constants occupy separate bits, so 1 | 2 gives 3 with both bits kept.
        /// </summary>
        public const int GP_ScaleToGray = 1;
        public const int GP_ReduceToHighColor = 2;
    }

    /// <summary>
    /// The DispIds run from 13 to 0x11, which is 17 in decimal. The hex and decimal forms mean the
    /// same thing to the compiler.
    /// </summary>
    [Guid("8000202E-0000-1056-976E-008048D53AE3"), ClassInterface(ClassInterfaceType.None), ComImport]
    public class HTMLExportParamsClass : IHTMLExportParams, HTMLExportParams
    {
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] HTMLExportParams From);
        [DispId(14), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(15), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        /// <summary>
        /// Only an int comes back, and LoadFromMemory takes an int of the same type. The managed
        /// side treats both as opaque numbers and does not read what they refer to.
        /// </summary>
        [DispId(0x10), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int SaveToMemory();
        [DispId(0x11), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void LoadFromMemory([In] int HGlobal);
    }

    public enum HTMLFormatModeEnum
    {
        HFM_Format32,
        HFM_TwoFormats32_40,
        HFM_Format40
    }

    public enum HTMLSynthesisModeEnum
    {
        HSM_PlainText,
        HSM_FormattedStream,
        HSM_PageLayout
    }

    [Guid("80002059-0000-1056-976E-008048D53AE3"), ClassInterface(ClassInterfaceType.None), ComImport]
    public class HyperlinkClass : IHyperlink, Hyperlink
    {
        /// <summary>
        /// ComAliasName records the type-library name of the return type. The value is marshalled
        /// as the enum declared below.
        /// </summary>
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        [return: ComAliasName("FREngine.HyperlinkSchemeEnum")]
        public virtual extern HyperlinkSchemeEnum ParseTarget();
    }

    /// <summary>
    /// The values run from HS_Unknown = 0 to HS_Mailto = 8, so HS_Http is 4 and HS_Https is 5.
    /// </summary>
    public enum HyperlinkSchemeEnum
    {
        HS_Unknown,
        HS_Local,
        HS_Ftp,
        HS_Gopher,
        HS_Http,
        HS_Https,
        HS_File,
        HS_News,
        HS_Mailto
    }

    /// <summary>
    /// In a ComImport interface, the declaration order of members sets their vtable slots.
    /// Reordering, inserting or removing members would route early-bound calls to the wrong slot.
    /// </summary>
    [Guid("80001052-0000-1056-976E-008048D53AE3"), TypeLibType((short) 0x10d0), ComImport]
    public interface IBarcodeAnalysisParams
    {
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] BarcodeAnalysisParams From);
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
        void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall)]
        int SaveToMemory();
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall)]
        void LoadFromMemory([In] int HGlobal);
        /// <summary>
        /// This property has no DispId, so it is reached only through its position after
        /// LoadFromMemory.
        /// </summary>
        BarcodeParams BarcodeParameters { get; }
    }

    [Guid("8000101F-0000-1056-976E-008048D53AE3"), TypeLibType((short) 0x10d0), ComImport]
    public interface IBarcodeParams
    {
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] BarcodeParams From);
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
        void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall)]
        int SaveToMemory();
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall)]
        void LoadFromMemory([In] int HGlobal);
    }

    [Guid("8000100F-0000-1056-976E-008048D53AE3"), TypeLibType((short) 0x10d0), ComImport]
    public interface IBaseLanguage
    {
        /// <summary>
        /// The getter and setter share DispId 13, because COM tells a property get from a property
        /// put by the invoke kind and not by the id. MarshalAs Struct carries the object as a
        /// VARIANT.
        /// </summary>
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object get_UserProperty([In, MarshalAs(UnmanagedType.BStr)] string Name);
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall)]
        void set_UserProperty([In, MarshalAs(UnmanagedType.BStr)] string Name, [In, MarshalAs(UnmanagedType.Struct)] object Result);
        [DispId(14), MethodImpl(MethodImplOptions.InternalCall)]
        void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] BaseLanguage From);
        [DispId(15), MethodImpl(MethodImplOptions.InternalCall)]
        void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(0x10), MethodImpl(MethodImplOptions.InternalCall)]
        void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(0x11), MethodImpl(MethodImplOptions.InternalCall)]
        int SaveToMemory();
        [DispId(0x12), MethodImpl(MethodImplOptions.InternalCall)]
        void LoadFromMemory([In] int HGlobal);
    }

    /// <summary>
    /// These DispIds are 4, 5 and 6 for Add, Remove and RemoveAll, while the collections above use
    /// 5, 6 and 7 for the same names. Ids cannot be copied between these collection types.
    /// </summary>
    [Guid("8000100E-0000-1056-976E-008048D53AE3"), TypeLibType((short) 0x10d0), ComImport, DefaultMember("Item")]
    public interface IBaseLanguages
    {
        [DispId(0), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        BaseLanguage Item([In] int Index);
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        void Add([In, MarshalAs(UnmanagedType.Interface)] BaseLanguage Language);
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        void Remove([In] int Index);
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
        void RemoveAll();
    }

    [Guid("8000101A-0000-1056-976E-008048D53AE3"), TypeLibType((short) 0x10d0), ComImport, DefaultMember("Item")]
    public interface IBlackSeparators
    {
        /// <summary>
        /// Item is the only member, with DispId 0, so it serves as the default member and the
        /// interface offers no mutating calls.
        /// </summary>
        [DispId(0), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        BlackSeparator Item([In] int Index);
    }

    [Guid("80001003-0000-1056-976E-008048D53AE3"), TypeLibType((short) 0x10d0), ComImport]
    public interface IBlock
    {
        /// <summary>
        /// Both offsets are plain ints passed by value.
        /// </summary>
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
        void Move([In] int deltaX, [In] int deltaY);
        /// <summary>
        /// These properties carry no DispId, so their order after Move sets their vtable positions.
        /// </summary>
        BlockTypeEnum Type { get; }
        string Name { get; }
        TextBlockProperties TextBlockProperties { get; }
        BarcodeBlockProperties BarcodeBlockProperties { get; }
        CheckmarkBlockProperties CheckmarkBlockProperties { get; }
        CheckmarkGroupProperties CheckmarkGroupProperties { get; }
    }

    [Guid("80001002-0000-1056-976E-008048D53AE3"), TypeLibType((short) 0x10d0), ComImport, DefaultMember("Item")]
    public interface IBlocksCollection
    {
        /// <summary>
        /// The type name block is used here exactly as declared, in lower case, and must match its
        /// declaration for the code to compile.
        /// </summary>
        [DispId(0), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        block Item([In] int Index);
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        void Insert([In, MarshalAs(UnmanagedType.Interface)] block block, [In] int Index);
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        void Add([In, MarshalAs(UnmanagedType.Interface)] block block);
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
        void Remove([In] int Index);
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall)]
        void RemoveAll();
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall)]
        void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] BlocksCollection From);
        /// <summary>
        /// Count is the last member, so adding members before it would move its vtable slot.
        /// </summary>
        int Count { get; }
    }

    /// <summary>
    /// Item uses DispId 0, the COM default-member id, but unlike the collection interfaces above no
    /// DefaultMember attribute is applied, so managed callers must call Item by name.
    /// </summary>
    [Guid("8000107A-0000-1056-976E-008048D53AE3"), TypeLibType((short) 0x10d0), ComImport]
    public interface ICharHypotheses
    {
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        CharHypothesis Item([In] int Index);
    }
}
