/*
 * Declares managed views of COM interfaces for settings, paragraph text, plain text, languages,
 * recognized pages and regions, with no method bodies of their own: each call goes through the
 * runtime's COM interop to the native object whose interface GUID matches. Most members carry a
 * DispId for dispatch-based calls, and declaration order fixes the slot each method occupies, so
 * members must not be reordered or inserted. The settings interfaces share one shape: CopyFrom
 * from a peer object, SaveToFile/LoadFromFile by path, and SaveToMemory returning an int that
 * LoadFromMemory takes back.
 */
namespace FREngine {
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    /// <summary>
    /// The Guid must match the native interface identifier exactly, or the runtime cannot obtain
    /// this interface from the COM object.
    /// </summary>
    [ComImport()]
    [Guid("80001046-0000-1056-976E-008048D53AE3")]
    [TypeLibType(4304)]
    public interface IPageSynthesisParams {
        /// <summary>
        /// Takes the coclass type PageSynthesisParams rather than this interface, marshalled as a
        /// COM interface pointer, so any object produced by the engine's own factory can be passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void CopyFrom([In()] [MarshalAs(UnmanagedType.Interface)] PageSynthesisParams From);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void SaveToFile([In()] [MarshalAs(UnmanagedType.BStr)] string Path);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        void LoadFromFile([In()] [MarshalAs(UnmanagedType.BStr)] string Path);
        
        /// <summary>
        /// The int returned here is the value LoadFromMemory accepts, so the two form a round trip;
        /// nothing in this declaration shows who frees what the value refers to.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        int SaveToMemory();
        
        /// <summary>
        /// Expects an int of the kind SaveToMemory returns; any other int reaches native code
        /// unchecked by the managed side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        void LoadFromMemory([In()] int HGlobal);
    }
    
    /// <summary>
    /// Text positions throughout are plain int offsets, and several members pair a start position
    /// with a Count to address a run of characters.
    /// </summary>
    [ComImport()]
    [Guid("80001014-0000-1056-976E-008048D53AE3")]
    [TypeLibType(4304)]
    public interface IParagraph {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        void SetRect([In()] int Left, [In()] int Top, [In()] int Right, [In()] int Bottom);
        
        /// <summary>
        /// Returns nothing, so the result arrives only through the CharParams object the caller
        /// creates and passes in.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        void GetCharParams([In()] int pos, [In()] [MarshalAs(UnmanagedType.Interface)] CharParams Result);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        void SetCharParams([In()] int pos, [In()] int Count, [In()] [MarshalAs(UnmanagedType.Interface)] CharParams Params, [In()] int Mask);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(14)]
        int NextGroup([In()] int pos, [In()] int Mask);
        
        /// <summary>
        /// The string crosses as a BSTR, which the interop layer allocates for the call and
        /// releases afterward, so the caller keeps ownership of its managed string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        void Insert([In()] int pos, [In()] [MarshalAs(UnmanagedType.BStr)] string String, [In()] [MarshalAs(UnmanagedType.Interface)] CharParams Params);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(18)]
        [return: MarshalAs(UnmanagedType.Interface)]
        CharParams GetDropCapCharParams();
        
        /// <summary>
        /// Omitting ToPos passes -1; C# substitutes the default at each call site, so a changed
        /// default reaches only callers rebuilt afterward.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(20)]
        void Remove([In()] int FromPos, [In()] int ToPos = -1);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(21)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string Range([In()] int FromPos, [In()] int ToPos);
        
        /// <summary>
        /// SpecialName plus the get_ prefix marks an indexed property accessor, which C# cannot
        /// express as a named property, so it is called as a method taking the position.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(22)]
        [return: MarshalAs(UnmanagedType.Interface)]
        TabLeaderInfo get_TabLeaderInfo([In()] int pos);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(23)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Hyperlink get_Hyperlink([In()] int pos);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(24)]
        void SetHyperlink([In()] int pos, [In()] int Count, [In()] [MarshalAs(UnmanagedType.Interface)] Hyperlink Value);
        
        /// <summary>
        /// Both ref ints are marked In and Out, so C# requires them assigned before the call and
        /// the native values overwrite them on return, giving the range's start and count together.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(25)]
        void GetHyperlinkRange([In()] int pos, [In()] [Out()] ref int startPos, [In()] [Out()] ref int Count);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(26)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_Bookmark([In()] int pos);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(27)]
        void SetBookmark([In()] int pos, [In()] int Count, [In()] [MarshalAs(UnmanagedType.BStr)] string Value);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(28)]
        void GetBookmarkRange([In()] int pos, [In()] [Out()] ref int startPos, [In()] [Out()] ref int Count);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(29)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WordRecognitionVariants GetWordRecognitionVariants([In()] int pos);
        /// <summary>
        /// Length and Text carry no DispId or MethodImpl attributes, yet as interface members they
        /// still take slots after the methods above, so their position in the list matters too.
        /// </summary>
        int Length { get; }
        string Text { get; }
    }
    
    [ComImport()]
    [Guid("80001019-0000-1056-976E-008048D53AE3")]
    [TypeLibType(4304)]
    public interface IParagraphLine {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        void SetRect([In()] int Left, [In()] int Top, [In()] int Right, [In()] int Bottom);
    }
    
    /// <summary>
    /// DefaultMember("Item") together with DispId(0) on Item makes Item the default member for COM
    /// callers, so late-bound code can index the collection directly.
    /// </summary>
    [ComImport()]
    [Guid("80001018-0000-1056-976E-008048D53AE3")]
    [TypeLibType(4304)]
    [DefaultMember("Item")]
    public interface IParagraphLines {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0)]
        ParagraphLine Item([In()] int Index);
    }
    
    [ComImport()]
    [Guid("80001015-0000-1056-976E-008048D53AE3")]
    [TypeLibType(4304)]
    public interface IParagraphParams {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(17)]
        void CopyFrom([In()] [MarshalAs(UnmanagedType.Interface)] ParagraphParams From);
        
        /// <summary>
        /// The returned ParagraphTabInfo is the type ChangeParagraphTabInfo accepts, so tab stops
        /// can be read, edited through IParagraphTabInfo and handed back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(18)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ParagraphTabInfo GetParagraphTabInfoCopy();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(19)]
        void ChangeParagraphTabInfo([In()] [MarshalAs(UnmanagedType.Interface)] ParagraphTabInfo Value);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(21)]
        void SaveToFile([In()] [MarshalAs(UnmanagedType.BStr)] string Path);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(22)]
        void LoadFromFile([In()] [MarshalAs(UnmanagedType.BStr)] string Path);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(23)]
        int SaveToMemory();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(24)]
        void LoadFromMemory([In()] int HGlobal);
    }
    
    /// <summary>
    /// Tabs are added one at a time with a position and an alignment and cleared in bulk with
    /// RemoveAll; existing entries are reached by index through the Alignment accessors.
    /// </summary>
    [ComImport()]
    [Guid("80001035-0000-1056-976E-008048D53AE3")]
    [TypeLibType(4304)]
    public interface IParagraphTabInfo {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void Add([In()] int Position, [In()] [ComAliasName("FREngine.ParagraphTabAlignmentEnum")] ParagraphTabAlignmentEnum Alignment);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void RemoveAll();
        
        /// <summary>
        /// The getter and set_Alignment share DispId 6 because COM exposes a property's get and put
        /// under one identifier, told apart by the invocation kind.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(6)]
        [return: ComAliasName("FREngine.ParagraphTabAlignmentEnum")]
        ParagraphTabAlignmentEnum get_Alignment([In()] int Index);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(6)]
        void set_Alignment([In()] int Index, [In()] [ComAliasName("FREngine.ParagraphTabAlignmentEnum")] ParagraphTabAlignmentEnum Result);
    }
    
    /// <summary>
    /// Count gives the upper bound for Item indexes; Find maps a Paragraph object back to an int.
    /// </summary>
    [ComImport()]
    [Guid("80001013-0000-1056-976E-008048D53AE3")]
    [TypeLibType(4304)]
    [DefaultMember("Item")]
    public interface IParagraphs {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0)]
        Paragraph Item([In()] int Index);
        
        /// <summary>
        /// Takes a Paragraph object and returns an int, so a paragraph obtained elsewhere can be
        /// located in this collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        int Find([In()] [MarshalAs(UnmanagedType.Interface)] Paragraph Paragraph);
        int Count { get; }
    }
    
    /// <summary>
    /// The three edge getters are indexed by int, and get_CharConfidence uses the same index form,
    /// one value per index.
    /// </summary>
    [ComImport()]
    [Guid("80001047-0000-1056-976E-008048D53AE3")]
    [TypeLibType(4304)]
    public interface IPlainText {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(5)]
        int get_Top([In()] int Index);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(6)]
        int get_Right([In()] int Index);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(7)]
        int get_Bottom([In()] int Index);
        
        /// <summary>
        /// SaveAsUnicode is a bool, which COM interop marshals as VARIANT_BOOL by default rather
        /// than as a one-byte value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        void SaveToTextFile([In()] [MarshalAs(UnmanagedType.BStr)] string Path, [In()] bool SaveAsUnicode);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(9)]
        int get_CharConfidence([In()] int Index);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        void SaveToAsciiXMLFile([In()] [MarshalAs(UnmanagedType.BStr)] string Path);
        string Text { get; }
    }
    
    [ComImport()]
    [Guid("80001010-0000-1056-976E-008048D53AE3")]
    [TypeLibType(4304)]
    [DefaultMember("Item")]
    public interface IPredefinedLanguages {
        /// <summary>
        /// Item and FindLanguage both return PredefinedLanguage, one by int index and one by a name
        /// string sent as a BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0)]
        PredefinedLanguage Item([In()] int Index);
        
        /// <summary>
        /// Looks up by the string passed; the declaration shows no result for an unknown name, so
        /// callers should check what comes back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(4)]
        PredefinedLanguage FindLanguage([In()] [MarshalAs(UnmanagedType.BStr)] string InternalName);
    }
    
    /// <summary>
    /// Follows the same CopyFrom, file and memory pattern as the other settings interfaces, with
    /// its own DispIds 19 to 23.
    /// </summary>
    [ComImport()]
    [Guid("80001026-0000-1056-976E-008048D53AE3")]
    [TypeLibType(4304)]
    public interface IPrepareImageMode {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(19)]
        void CopyFrom([In()] [MarshalAs(UnmanagedType.Interface)] PrepareImageMode From);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(20)]
        void SaveToFile([In()] [MarshalAs(UnmanagedType.BStr)] string Path);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(21)]
        void LoadFromFile([In()] [MarshalAs(UnmanagedType.BStr)] string Path);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(22)]
        int SaveToMemory();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(23)]
        void LoadFromMemory([In()] int HGlobal);
    }
    
    /// <summary>
    /// Same settings pattern; CopyFrom accepts only an RTFExportParams, not the other settings
    /// types.
    /// </summary>
    [ComImport()]
    [Guid("80001029-0000-1056-976E-008048D53AE3")]
    [TypeLibType(4304)]
    public interface IRTFExportParams {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        void CopyFrom([In()] [MarshalAs(UnmanagedType.Interface)] RTFExportParams From);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        void SaveToFile([In()] [MarshalAs(UnmanagedType.BStr)] string Path);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(17)]
        void LoadFromFile([In()] [MarshalAs(UnmanagedType.BStr)] string Path);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(18)]
        int SaveToMemory();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(19)]
        void LoadFromMemory([In()] int HGlobal);
    }
    
    /// <summary>
    /// Unlike the other interfaces it sets InterfaceType explicitly, so its members are reached
    /// through the vtable in declaration order; two of its methods carry no DispId at all.
    /// </summary>
    [ComImport()]
    [Guid("80001048-0000-1056-976E-008048D53AE3")]
    [TypeLibType(0x0100)]
    [InterfaceType(1)]
    public interface IRecognizedPages {
        [DispId(1)]
        int Count {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// IndexerName("Layout") renames the indexer's property, so C# code writes pages[i] while
        /// COM and reflection see it as Layout.
        /// </summary>
        [IndexerName("Layout")]
        [DispId(2)]
        Layout this[[In()] int page] {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Takes the same page index as the indexer but returns an ImageDocument, so each page
        /// index yields both a layout and an image document.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [return: MarshalAs(UnmanagedType.Interface)]
        ImageDocument get_ImageDocument([In()] int page);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ReleasePage([In()] int page);
    }
    
    /// <summary>
    /// Adds SetPredefinedTextLanguage, which takes a language name as a BSTR, to the shared
    /// settings members; names from IPredefinedLanguages.FindLanguage use the same string form.
    /// </summary>
    [ComImport()]
    [Guid("8000101E-0000-1056-976E-008048D53AE3")]
    [TypeLibType(4304)]
    public interface IRecognizerParams {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(19)]
        void CopyFrom([In()] [MarshalAs(UnmanagedType.Interface)] RecognizerParams From);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(20)]
        void SetPredefinedTextLanguage([In()] [MarshalAs(UnmanagedType.BStr)] string Name);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(21)]
        void SaveToFile([In()] [MarshalAs(UnmanagedType.BStr)] string Path);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(22)]
        void LoadFromFile([In()] [MarshalAs(UnmanagedType.BStr)] string Path);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(23)]
        int SaveToMemory();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(24)]
        void LoadFromMemory([In()] int HGlobal);
    }
    
    /// <summary>
    /// Extends IDictionaryDescription, so an object cast to this interface also exposes the base
    /// members; SetText is the only member added here.
    /// </summary>
    [ComImport()]
    [Guid("80001060-0000-1056-976E-008048D53AE3")]
    [TypeLibType(4304)]
    public interface IRegExpDictionaryDescription : IDictionaryDescription {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(32)]
        void SetText([In()] [MarshalAs(UnmanagedType.BStr)] string newValue);
    }
    
    /// <summary>
    /// AddRect adds rectangles from four int edges, MakeEmpty clears them, and the indexed edge
    /// getters read them back.
    /// </summary>
    [ComImport()]
    [Guid("80001022-0000-1056-976E-008048D53AE3")]
    [TypeLibType(4304)]
    public interface IRegion {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void AddRect([In()] int Left, [In()] int Top, [In()] int Right, [In()] int Bottom);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void MakeEmpty();
        
        /// <summary>
        /// Indexed by int, matching get_Right and get_Bottom, so the same index reads the edges of
        /// one rectangle.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(6)]
        int get_Top([In()] int Index);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(7)]
        int get_Right([In()] int Index);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(8)]
        int get_Bottom([In()] int Index);
        
        /// <summary>
        /// Takes the Region coclass type, so the source must be a COM region object rather than any
        /// managed implementation of this interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        void CopyFrom([In()] [MarshalAs(UnmanagedType.Interface)] Region From);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        void SaveToFile([In()] [MarshalAs(UnmanagedType.BStr)] string Path);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        void LoadFromFile([In()] [MarshalAs(UnmanagedType.BStr)] string Path);
        
        /// <summary>
        /// Same pairing as the other settings interfaces: the int returned here is what
        /// LoadFromMemory takes to restore a region.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        int SaveToMemory();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        void LoadFromMemory([In()] int HGlobal);
    }
}
