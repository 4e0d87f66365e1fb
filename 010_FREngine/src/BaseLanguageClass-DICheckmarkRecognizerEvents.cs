/*
 * Declares managed COM bindings for a recognition engine: coclass wrappers, value enums, integer
 * flag sets, and one event dispinterface with its delegates. Each class marked ComImport with a
 * Guid is a runtime-callable wrapper, so its extern members have no managed body and the runtime
 * forwards each call to the COM object through the interfaces the class lists. Several settings
 * classes repeat one persistence pattern: CopyFrom, SaveToFile and LoadFromFile, and SaveToMemory
 * and LoadFromMemory. The checkmark recognizer takes a collection of checkmark groups and reports
 * through two events whose handlers receive a ShouldTerminate flag by reference.
 */
namespace FREngine {
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// ComImport means that calling new on this class creates the COM object registered under the
    /// Guid. ClassInterfaceType.None means no class interface is generated, so callers reach
    /// members only through IBaseLanguage and BaseLanguage.
    /// </summary>
    [ComImport()]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("8000200F-0000-1056-976E-008048D53AE3")]
    public class BaseLanguageClass : FREngine.IBaseLanguage, BaseLanguage {
        
        /// <summary>
        /// get_UserProperty and set_UserProperty share DispId 13 and are marked SpecialName, so
        /// together they form the getter and setter of one property indexed by Name. The value
        /// crosses as a VARIANT, which is what UnmanagedType.Struct means on an object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [SpecialName()]
        [DispId(13)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object get_UserProperty([In()] [MarshalAs(UnmanagedType.BStr)] string Name);

        /// <summary>
        /// Result is the value stored under Name and is marshaled as a VARIANT. The getter above
        /// reads back what this stores under the same Name.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [SpecialName()]
        [DispId(13)]
        public virtual extern void set_UserProperty([In()] [MarshalAs(UnmanagedType.BStr)] string Name, [In()] [MarshalAs(UnmanagedType.Struct)] object Result);
        
        /// <summary>
        /// From crosses as an interface pointer, and the copy is done inside the COM object, not by
        /// managed code.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(14)]
        public virtual extern void CopyFrom([In()] [MarshalAs(UnmanagedType.Interface)] BaseLanguage From);

        /// <summary>
        /// Path crosses as a BSTR. LoadFromFile below takes the same kind of path.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(15)]
        public virtual extern void SaveToFile([In()] [MarshalAs(UnmanagedType.BStr)] string Path);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(16)]
        public virtual extern void LoadFromFile([In()] [MarshalAs(UnmanagedType.BStr)] string Path);
        
        /// <summary>
        /// Returns a plain 32-bit int. LoadFromMemory takes an int parameter named HGlobal.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(17)]
        public virtual extern int SaveToMemory();

        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(18)]
        public virtual extern void LoadFromMemory([In()] int HGlobal);
    }
    
    /// <summary>
    /// Values run from 0 to 5 with no gaps. They cross the COM boundary as 32-bit integers, so each
    /// number has to stay as it is.
    /// </summary>
    public enum BaseLanguageLetterSetEnum {
        
        BLLS_Alphabet = 0,
        
        BLLS_Prefixes = 1,
        
        BLLS_Suffixes = 2,
        
        BLLS_IgnorableLetters = 3,
        
        BLLS_SubscriptAlphabet = 4,
        
        BLLS_SuperscriptAlphabet = 5,
    }
    
    /// <summary>
    /// DispId 0 on Item together with DefaultMember("Item") makes Item the default member, so
    /// late-bound callers can index the collection without naming Item.
    /// </summary>
    [ComImport()]
    [ClassInterface(ClassInterfaceType.None)]
    [DefaultMember("Item")]
    [Guid("8000200E-0000-1056-976E-008048D53AE3")]
    public class BaseLanguagesClass : FREngine.IBaseLanguages, BaseLanguages {
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern BaseLanguage Item([In()] int Index);

        /// <summary>
        /// Language crosses as an interface pointer to an existing BaseLanguage object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(4)]
        public virtual extern void Add([In()] [MarshalAs(UnmanagedType.Interface)] BaseLanguage Language);
        
        /// <summary>
        /// Removes by position, not by object. Compare Add, which takes the object itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(5)]
        public virtual extern void Remove([In()] int Index);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(6)]
        public virtual extern void RemoveAll();
    }
    
    public enum BlackSeparatorDirectionEnum {
        
        BSD_Vertical = 0,
        
        BSD_Horizontal = 1,
    }
    
    public enum BlackSeparatorTypeEnum {
        
        BST_Solid = 0,
        
        BST_Dotted = 1,
    }
    
    /// <summary>
    /// Only Item is declared on this wrapper, so here the collection can be read but not changed.
    /// </summary>
    [ComImport()]
    [ClassInterface(ClassInterfaceType.None)]
    [DefaultMember("Item")]
    [Guid("8000201B-0000-1056-976E-008048D53AE3")]
    public class BlackSeparatorsClass : FREngine.IBlackSeparators, BlackSeparators {
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern BlackSeparator Item([In()] int Index);
    }
    
    /// <summary>
    /// The three values are ordered 0, 1, 2 from not recognized through partial to complete.
    /// </summary>
    public enum BlockRecognitionStatusEnum {
        
        BRS_NotRecognized = 0,
        
        BRS_PartiallyRecognized = 1,
        
        BRS_Complete = 2,
    }
    
    /// <summary>
    /// BT_CHECKMARK (5) and BT_CHECKBOX_GROUP (6) are separate kinds of block. A group contains
    /// checkmark blocks through CheckmarkGroupPropertiesClass.
    /// </summary>
    public enum BlockTypeEnum {
        
        BT_TEXT = 0,
        
        BT_PICTURE = 1,
        
        BT_Table = 2,
        
        BT_BARCODE = 3,
        
        BT_AutoAnalysis = 4,
        
        BT_CHECKMARK = 5,
        
        BT_CHECKBOX_GROUP = 6,
    }
    
    /// <summary>
    /// Item at DispId 0 is the default member. Insert, Add, Remove, RemoveAll and CopyFrom follow
    /// at DispIds 4 to 8.
    /// </summary>
    [ComImport()]
    [ClassInterface(ClassInterfaceType.None)]
    [DefaultMember("Item")]
    [Guid("80002002-0000-1056-976E-008048D53AE3")]
    public class BlocksCollectionClass : FREngine.IBlocksCollection, BlocksCollection {
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern block Item([In()] int Index);
        
        /// <summary>
        /// The block comes first and the position second, the reverse of Remove, which takes only
        /// an Index.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(4)]
        public virtual extern void Insert([In()] [MarshalAs(UnmanagedType.Interface)] block block, [In()] int Index);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(5)]
        public virtual extern void Add([In()] [MarshalAs(UnmanagedType.Interface)] block block);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(6)]
        public virtual extern void Remove([In()] int Index);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(7)]
        public virtual extern void RemoveAll();
        
        /// <summary>
        /// From is another BlocksCollection. The copy runs inside the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(8)]
        public virtual extern void CopyFrom([In()] [MarshalAs(UnmanagedType.Interface)] BlocksCollection From);
        /// <summary>
        /// Read-only. Pair it with Item to walk the collection.
        /// </summary>
        public virtual extern int Count { get; }
    }
    
    /// <summary>
    /// Flags are int constants in an abstract class rather than an enum, so they combine with |
    /// into a plain int mask. Each constant is a distinct power of two, so a bit is tested with
    /// &amp;. For example, a mask of 2049 is CFL_Proofed (2048) | CFL_Bold (1), and 2049 &amp;
    /// CFL_Italic gives 0, so italic is not set.
    /// </summary>
    public abstract class CFL {
        
        public const int CFL_Bold = 1;
        
        public const int CFL_Italic = 2;
        
        public const int CFL_Underlined = 4;
        
        public const int CFL_Strikeout = 8;
        
        public const int CFL_Subscript = 16;
        
        public const int CFL_Superscript = 32;
        
        public const int CFL_SmallCaps = 64;
        
        public const int CFL_Hidden = 128;
        
        /// <summary>
        /// 256 is 1 &lt;&lt; 8. The next constant, CFL_UncertainCharHeight, is 1 &lt;&lt; 10.
        /// </summary>
        public const int CFL_Suspicious = 256;
        
        public const int CFL_UncertainCharHeight = 1024;
        
        public const int CFL_Proofed = 2048;
        
        public const int CFL_BaseLine = 4096;
        
        public const int CFL_CharacterHeight = 8192;
        
        public const int CFL_ExtRecAttributes = 16384;
        
        public const int CFL_Rectangle = 32768;
        
        public const int CFL_LanguageID = 65536;
        
        public const int CFL_LanguageName = 131072;
        
        public const int CFL_FontSize = 262144;
        
        public const int CFL_FontName = 524288;
        
        public const int CFL_Scale = 1048576;
        
        public const int CFL_Spacing = 2097152;
        
        /// <summary>
        /// 4194304 is 1 &lt;&lt; 22, the highest bit among these constants.
        /// </summary>
        public const int CFL_Color = 4194304;
    }
    
    /// <summary>
    /// CJKTD_Autodetect (2) is a third value beside the two fixed directions, not a combination of
    /// them.
    /// </summary>
    public enum CJKTextDirectionEnum {
        
        CJKTD_Horizontal = 0,
        
        CJKTD_Vertical = 1,
        
        CJKTD_Autodetect = 2,
    }
    
    public enum CaseRecognitionModeEnum {
        
        CRM_AutoCase = 0,
        
        CRM_SmallCase = 1,
        
        CRM_CapitalCase = 2,
    }
    
    /// <summary>
    /// Item here has DispId 3 and the class has no DefaultMember, so late-bound default access does
    /// not reach Item and callers have to name it.
    /// </summary>
    [ComImport()]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("8000206A-0000-1056-976E-008048D53AE3")]
    public class CharHypothesesClass : FREngine.ICharHypotheses, CharHypotheses {
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern CharHypothesis Item([In()] int Index);
    }
    
    /// <summary>
    /// Members use DispIds 13 to 34. CopyFrom is the only persistence member declared here.
    /// </summary>
    [ComImport()]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("80002016-0000-1056-976E-008048D53AE3")]
    public class CharParamsClass : FREngine.ICharParams, CharParams {
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(13)]
        public virtual extern void CopyFrom([In()] [MarshalAs(UnmanagedType.Interface)] CharParams From);
        
        /// <summary>
        /// Face crosses as a BSTR. Type is the FontTypeEnum value, and ComAliasName records its
        /// type-library alias for the marshaller.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(19)]
        public virtual extern void SetFont([In()] [MarshalAs(UnmanagedType.BStr)] string Face, [In()] [ComAliasName("FREngine.FontTypeEnum")] FontTypeEnum Type);
        
        /// <summary>
        /// Coordinates are passed in the order Left, Top, Right, Bottom, the same order as
        /// CheckmarkBlockPropertiesClass.SetRect and the ReportProgress event.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(29)]
        public virtual extern void SetRect([In()] int Left, [In()] int Top, [In()] int Right, [In()] int Bottom);
        
        /// <summary>
        /// Returns a CharacterRecognitionVariants wrapper, whose Item also has DispId 3.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(31)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern CharacterRecognitionVariants GetCharacterRecognitionVariants();

        /// <summary>
        /// Returns a WordRecognitionVariants object through an interface pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(34)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern WordRecognitionVariants GetWordRecognitionVariants();
        public virtual extern bool IsSuspicious { get; }
    }
    
    /// <summary>
    /// As with CharHypothesesClass, Item is at DispId 3 with no default member, so callers name
    /// Item explicitly.
    /// </summary>
    [ComImport()]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("8000205D-0000-1056-976E-008048D53AE3")]
    public class CharacterRecognitionVariantsClass : FREngine.ICharacterRecognitionVariants, CharacterRecognitionVariants {
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern CharacterRecognitionVariant Item([In()] int Index);
    }
    
    /// <summary>
    /// The rectangle setter is followed by the persistence set at DispIds 9 to 13.
    /// </summary>
    [ComImport()]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("80002049-0000-1056-976E-008048D53AE3")]
    public class CheckmarkBlockPropertiesClass : FREngine.ICheckmarkBlockProperties, CheckmarkBlockProperties {
        
        /// <summary>
        /// Left, Top, Right, Bottom order, matching CharParamsClass.SetRect.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(8)]
        public virtual extern void SetRect([In()] int Left, [In()] int Top, [In()] int Right, [In()] int Bottom);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(9)]
        public virtual extern void CopyFrom([In()] [MarshalAs(UnmanagedType.Interface)] CheckmarkBlockProperties From);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(10)]
        public virtual extern void SaveToFile([In()] [MarshalAs(UnmanagedType.BStr)] string Path);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(11)]
        public virtual extern void LoadFromFile([In()] [MarshalAs(UnmanagedType.BStr)] string Path);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(12)]
        public virtual extern int SaveToMemory();

        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(13)]
        public virtual extern void LoadFromMemory([In()] int HGlobal);
        /// <summary>
        /// Returns CheckmarkCheckStateEnum, not CheckmarkStateEnum. In the first, 2 is
        /// CMCS_Corrected; in the second, 2 is CMS_NotChecked. Values read here cannot be compared
        /// as numbers with CheckmarkStateEnum.
        /// </summary>
        public virtual extern CheckmarkCheckStateEnum CheckmarkState { get; }
    }
    
    /// <summary>
    /// Items are checkmarkBlock objects. Add, Remove and RemoveAll sit at DispIds 2 to 4, and this
    /// wrapper declares no Insert.
    /// </summary>
    [ComImport()]
    [ClassInterface(ClassInterfaceType.None)]
    [DefaultMember("Item")]
    [Guid("80002043-0000-1056-976E-008048D53AE3")]
    public class CheckmarkBlocksCollectionClass : FREngine.ICheckmarkBlocksCollection, CheckmarkBlocksCollection {
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern checkmarkBlock Item([In()] int Index);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(2)]
        public virtual extern void Add([In()] [MarshalAs(UnmanagedType.Interface)] checkmarkBlock checkmarkBlock);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(3)]
        public virtual extern void Remove([In()] int Index);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(4)]
        public virtual extern void RemoveAll();
    }
    
    /// <summary>
    /// Three states, 0 to 2. Unlike CheckmarkStateEnum, none of them means not recognized.
    /// </summary>
    public enum CheckmarkCheckStateEnum {
        
        CMCS_NotChecked = 0,
        
        CCS_CHECKED = 1,
        
        CMCS_Corrected = 2,
    }
    
    /// <summary>
    /// Acts as both a collection of block objects and a settings object with the usual persistence
    /// members, so CopyFrom and SaveToFile carry the member blocks along with the group's own
    /// properties.
    /// </summary>
    [ComImport()]
    [ClassInterface(ClassInterfaceType.None)]
    [DefaultMember("Item")]
    [Guid("8000204A-0000-1056-976E-008048D53AE3")]
    public class CheckmarkGroupPropertiesClass : FREngine.ICheckmarkGroupProperties, CheckmarkGroupProperties {
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern block Item([In()] int Index);
        
        /// <summary>
        /// Add is DispId 3 and Insert is DispId 4 here, while BlocksCollectionClass uses 5 for Add
        /// and 4 for Insert. Late-bound callers that cache DispIds cannot reuse them across the two
        /// classes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(3)]
        public virtual extern void Add([In()] [MarshalAs(UnmanagedType.Interface)] block block);
        
        /// <summary>
        /// Block first, then position, as in BlocksCollectionClass.Insert.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(4)]
        public virtual extern void Insert([In()] [MarshalAs(UnmanagedType.Interface)] block block, [In()] int Index);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(5)]
        public virtual extern void Remove([In()] int Index);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(6)]
        public virtual extern void RemoveAll();
        
        /// <summary>
        /// From has to be another CheckmarkGroupProperties. The copy runs inside the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(12)]
        public virtual extern void CopyFrom([In()] [MarshalAs(UnmanagedType.Interface)] CheckmarkGroupProperties From);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(13)]
        public virtual extern void SaveToFile([In()] [MarshalAs(UnmanagedType.BStr)] string Path);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(14)]
        public virtual extern void LoadFromFile([In()] [MarshalAs(UnmanagedType.BStr)] string Path);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(15)]
        public virtual extern int SaveToMemory();

        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(16)]
        public virtual extern void LoadFromMemory([In()] int HGlobal);
        /// <summary>
        /// Read-only count of the blocks held by the group.
        /// </summary>
        public virtual extern int Count { get; }
    }
    
    /// <summary>
    /// Holds checkmarkGroup objects. A CheckmarkGroupsCollection is what
    /// CheckmarkRecognizerClass.Recognize takes.
    /// </summary>
    [ComImport()]
    [ClassInterface(ClassInterfaceType.None)]
    [DefaultMember("Item")]
    [Guid("80002042-0000-1056-976E-008048D53AE3")]
    public class CheckmarkGroupsCollectionClass : FREngine.ICheckmarkGroupsCollection, CheckmarkGroupsCollection {
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern checkmarkGroup Item([In()] int Index);
        
        /// <summary>
        /// Add, Remove and RemoveAll use DispIds 2 to 4, the same layout as
        /// CheckmarkBlocksCollectionClass.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(2)]
        public virtual extern void Add([In()] [MarshalAs(UnmanagedType.Interface)] checkmarkGroup checkmarkGroup);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(3)]
        public virtual extern void Remove([In()] int Index);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(4)]
        public virtual extern void RemoveAll();
    }
    
    /// <summary>
    /// ComSourceInterfaces takes a null-separated list, so this string names two source interfaces,
    /// DICheckmarkRecognizerEvents and ICheckmarkRecognizerEvents. The class implements an
    /// event-provider interface for each, which is why every event has two add/remove pairs, one
    /// per delegate type. A handler has to be attached before Recognize is called to observe
    /// anything raised during that call.
    /// </summary>
    [ComImport()]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("8000203F-0000-1056-976E-008048D53AE3")]
    [ComSourceInterfaces("FREngine.DICheckmarkRecognizerEvents\0FREngine.ICheckmarkRecognizerEvents\0\0")]
    public class CheckmarkRecognizerClass : FREngine.ICheckmarkRecognizer, CheckmarkRecognizer, FREngine.DICheckmarkRecognizerEvents_Event, FREngine.ICheckmarkRecognizerEvents_Event {
        
        /// <summary>
        /// Takes the whole groups collection in one call, passed as an interface pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(2)]
        public virtual extern void Recognize([In()] [MarshalAs(UnmanagedType.Interface)] CheckmarkGroupsCollection groups);
        /// <summary>
        /// Attaches a handler for the dispinterface form of ReportProgress. Detach it with the
        /// matching remove_ReportProgress overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_ReportProgress([In] DICheckmarkRecognizerEvents_ReportProgressEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_ReportProgress([In] DICheckmarkRecognizerEvents_ReportProgressEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_ReportRecognizerTip([In] DICheckmarkRecognizerEvents_ReportRecognizerTipEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_ReportRecognizerTip([In] DICheckmarkRecognizerEvents_ReportRecognizerTipEventHandler handler);
        /// <summary>
        /// These overloads share their names with the ones above and differ only in the delegate
        /// type. When a lambda or method group fits both delegate types, the call is ambiguous, so
        /// construct the delegate type explicitly.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_ReportProgress([In] ICheckmarkRecognizerEvents_ReportProgressEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_ReportProgress([In] ICheckmarkRecognizerEvents_ReportProgressEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_ReportRecognizerTip([In] ICheckmarkRecognizerEvents_ReportRecognizerTipEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_ReportRecognizerTip([In] ICheckmarkRecognizerEvents_ReportRecognizerTipEventHandler handler);
    }
    
    /// <summary>
    /// Four states, with 0 meaning not recognized. This is a different numbering from
    /// CheckmarkCheckStateEnum, where CMCS_Corrected is 2, not 3.
    /// </summary>
    public enum CheckmarkStateEnum {
        
        CMS_NotRecognized = 0,
        
        CMS_Checked = 1,
        
        CMS_NotChecked = 2,
        
        CMS_Corrected = 3,
    }
    
    /// <summary>
    /// CMT_Custom (2) comes after the two built-in checkmark shapes.
    /// </summary>
    public enum CheckmarkTypeEnum {
        
        CMT_Square = 0,
        
        CMT_Empty = 1,
        
        CMT_Custom = 2,
    }
    
    /// <summary>
    /// Values skip 15 and 36 to 40, so a loop from CP_Null to CP_Bashkir meets integers with no
    /// name. Enum.IsDefined tells them apart.
    /// </summary>
    public enum CodePageEnum {
        
        CP_Null = 0,
        
        CP_Latin = 1,
        
        CP_Cyrillic = 2,
        
        CP_EasternEuropean = 3,
        
        CP_Baltic = 4,
        
        CP_Turkish = 5,
        
        CP_US_MSDOS = 6,
        
        CP_LatinI_MSDOS = 7,
        
        CP_Russian_MSDOS = 8,
        
        CP_Baltic_MSDOS = 9,
        
        CP_Turkish_IBM = 10,
        
        CP_Slavic_MSDOS = 11,
        
        CP_Greek = 12,
        
        CP_Greek_737 = 13,
        
        CP_Greek_869 = 14,
        
        CP_Latin_ISO = 16,
        
        CP_EasternEuropean_ISO = 17,
        
        CP_Turkish_ISO = 18,
        
        CP_Baltic_ISO = 19,
        
        CP_Cyrillic_ISO = 20,
        
        CP_Greek_ISO = 21,
        
        CP_KOI8 = 22,
        
        CP_Tatar = 23,
        
        CP_Tatar_MSDOS = 24,
        
        CP_Roman_Macintosh = 25,
        
        CP_Greek_Macintosh = 26,
        
        CP_Cyrillic_Macintosh = 27,
        
        CP_Ukrainian_Macintosh = 28,
        
        CP_Latin2_Macintosh = 29,
        
        CP_Icelandic_Macintosh = 30,
        
        CP_Turkish_Macintosh = 31,
        
        CP_Croatian_Macintosh = 32,
        
        CP_Armenian = 33,
        
        CP_Armenian_MSDOS = 34,
        
        CP_Armenian_Macintosh = 35,
        
        CP_Latin5_ISO = 41,
        
        CP_Cyrillic_MSDOS = 42,
        
        CP_Bashkir = 43,
    }
    
    /// <summary>
    /// Four code page families, numbered 0 to 3.
    /// </summary>
    public enum CodePageTypeEnum {
        
        CPT_ANSI = 0,
        
        CPT_OEM = 1,
        
        CPT_Macintosh = 2,
        
        CPT_ISO = 3,
    }
    
    /// <summary>
    /// Has only the persistence members, at DispIds 5 to 9, and no other operations.
    /// </summary>
    [ComImport()]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("8000202D-0000-1056-976E-008048D53AE3")]
    public class DBFExportParamsClass : FREngine.IDBFExportParams, DBFExportParams {
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(5)]
        public virtual extern void CopyFrom([In()] [MarshalAs(UnmanagedType.Interface)] DBFExportParams From);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(6)]
        public virtual extern void SaveToFile([In()] [MarshalAs(UnmanagedType.BStr)] string Path);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(7)]
        public virtual extern void LoadFromFile([In()] [MarshalAs(UnmanagedType.BStr)] string Path);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(8)]
        public virtual extern int SaveToMemory();

        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(9)]
        public virtual extern void LoadFromMemory([In()] int HGlobal);
    }
    
    /// <summary>
    /// A single flag kept as an int constant, so it can be combined with | into an int mask like
    /// the CFL constants.
    /// </summary>
    public abstract class DCR {
        
        public const int DCR_Invert = 1;
    }
    
    /// <summary>
    /// InterfaceIsIDispatch makes this a dispinterface, so the event source calls it through
    /// IDispatch::Invoke using DispIds 1 and 2, and those numbers must match the source.
    /// PreserveSig stops the runtime from turning results into exceptions on these calls.
    /// </summary>
    [ComImport()]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("8000104E-0000-1056-976E-008048D53AE3")]
    public interface DICheckmarkRecognizerEvents {
        
        /// <summary>
        /// Left, Top, Right and Bottom follow the same order as the SetRect methods.
        /// ShouldTerminate is passed in and out by reference, so a value the handler writes is
        /// returned to the caller that raised the event.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1)]
        void ReportProgress([In()] int BlockIndex, [In()] int Percentage, [In()] int Left, [In()] int Top, [In()] int Right, [In()] int Bottom, [Out()] [In()] ref bool ShouldTerminate);
        
        /// <summary>
        /// The tip text arrives as a BSTR. ShouldTerminate is passed by reference here too, so
        /// either event can write it back.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(2)]
        void ReportRecognizerTip([In()] [MarshalAs(UnmanagedType.BStr)] string RecognizerTip, [Out()] [In()] ref bool ShouldTerminate);
    }
    
    /// <summary>
    /// ComVisible(false) keeps this delegate out of COM. It exists for managed subscribers, and its
    /// parameters mirror DICheckmarkRecognizerEvents.ReportProgress so arguments can be forwarded
    /// unchanged.
    /// </summary>
    [ComVisible(false)]
    public delegate void DICheckmarkRecognizerEvents_ReportProgressEventHandler([In()] int BlockIndex, [In()] int Percentage, [In()] int Left, [In()] int Top, [In()] int Right, [In()] int Bottom, [Out()] [In()] ref bool ShouldTerminate);
    
    /// <summary>
    /// Mirrors DICheckmarkRecognizerEvents.ReportRecognizerTip parameter for parameter, including
    /// the by-reference ShouldTerminate.
    /// </summary>
    [ComVisible(false)]
    public delegate void DICheckmarkRecognizerEvents_ReportRecognizerTipEventHandler([In()] [MarshalAs(UnmanagedType.BStr)] string RecognizerTip, [Out()] [In()] ref bool ShouldTerminate);
}
