/*
 * Declares managed wrappers for COM coclasses in the FREngine namespace, along with the enums and
 * constant holders their methods take. Each ComImport class is bound to a COM class by its Guid.
 * Its extern members have no managed body, so the runtime forwards every call to the underlying
 * COM object. The collection wrappers (paragraphs, paragraph lines, predefined languages and
 * strings) put Item at dispatch id 0 and mark it as the default member. Several classes repeat one
 * settings pattern of CopyFrom, SaveToFile/LoadFromFile and SaveToMemory/LoadFromMemory.
 * ScanManagerClass.Scan returns a StringsCollection, and ParagraphParamsClass exchanges the
 * ParagraphTabInfo type that ParagraphTabInfoClass implements.
 */
namespace FREngine
{
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System;

    /// <summary>
    /// ClassInterface value 0 is ClassInterfaceType.None, so no class interface is generated and
    /// callers reach the object only through the interfaces listed after the base list.
    /// DefaultMember("Item") lets languages that honour it index the object directly.
    /// </summary>
    [ComImport, Guid("80002018-0000-1056-976E-008048D53AE3"), ClassInterface((short) 0), DefaultMember("Item")]
    public class ParagraphLinesClass : IParagraphLines, ParagraphLines
    {
        /// <summary>
        /// Dispatch id 0 is the standard DISPID_VALUE, so IDispatch clients that index the object
        /// without naming a member land on Item, which matches the DefaultMember attribute on the
        /// class.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ParagraphLine Item([In] int Index);
    }

    [Guid("80002015-0000-1056-976E-008048D53AE3"), ComImport, ClassInterface((short) 0)]
    public class ParagraphParamsClass : IParagraphParams, ParagraphParams
    {
        /// <summary>
        /// Dispatch ids here start at 0x11 and skip 0x14. A call is routed by these ids, so
        /// changing one breaks late-bound callers even though the method name stays the same.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x11)]
        public virtual extern void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] ParagraphParams From);
        /// <summary>
        /// This and ChangeParagraphTabInfo trade the ParagraphTabInfo interface that
        /// ParagraphTabInfoClass below implements. That class's Add, RemoveAll and set_Alignment
        /// are the members that edit such an object.
        /// </summary>
        [DispId(0x12), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ParagraphTabInfo GetParagraphTabInfoCopy();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x13)]
        public virtual extern void ChangeParagraphTabInfo([In, MarshalAs(UnmanagedType.Interface)] ParagraphTabInfo Value);
        [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(0x16), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        /// <summary>
        /// The state leaves through an int return value, and LoadFromMemory takes an int parameter
        /// named HGlobal back in, so both ends of the round trip use a 32-bit integer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x17)]
        public virtual extern int SaveToMemory();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x18)]
        public virtual extern void LoadFromMemory([In] int HGlobal);
    }

    /// <summary>
    /// The declared order does not follow the values: PTA_Left is implicitly 0, PTA_Right is 1 and
    /// PTA_Center is 2, so casting the integer 1 yields PTA_Right, not PTA_Center.
    /// </summary>
    public enum ParagraphTabAlignmentEnum
    {
        PTA_Left,
        PTA_Center=2,
        PTA_Right=1
    }

    [Guid("80002034-0000-1056-976E-008048D53AE3"), ComImport, ClassInterface((short) 0)]
    public class ParagraphTabInfoClass : IParagraphTabInfo, ParagraphTabInfo
    {
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Add([In] int Position, [In, ComAliasName("FREngine.ParagraphTabAlignmentEnum")] ParagraphTabAlignmentEnum Alignment);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        public virtual extern void RemoveAll();
        /// <summary>
        /// get_Alignment and set_Alignment share dispatch id 6 because they are the get and put
        /// halves of one indexed property. SpecialName marks them as accessors, not ordinary
        /// methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(6)]
        [return: ComAliasName("FREngine.ParagraphTabAlignmentEnum")]
        public virtual extern ParagraphTabAlignmentEnum get_Alignment([In] int Index);
        /// <summary>
        /// The new alignment arrives in the parameter named Result, after the Index that picks
        /// which tab entry to change.
        /// </summary>
        [DispId(6), SpecialName, MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void set_Alignment([In] int Index, [ComAliasName("FREngine.ParagraphTabAlignmentEnum"), In] ParagraphTabAlignmentEnum Result);
    }

    [Guid("80002013-0000-1056-976E-008048D53AE3"), DefaultMember("Item"), ComImport, ClassInterface((short) 0)]
    public class ParagraphsClass : IParagraphs, Paragraphs
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern Paragraph Item([In] int Index);
        /// <summary>
        /// The paragraph to look up goes in as a COM interface pointer, and the result comes back
        /// as an int.
        /// </summary>
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int Find([In, MarshalAs(UnmanagedType.Interface)] Paragraph Paragraph);
        public virtual extern int Count { get; }
    }

    [Guid("8000203E-0000-1056-976E-008048D53AE3"), ClassInterface((short) 0), ComImport]
    public class PlainTextClass : IPlainText, PlainText
    {
        /// <summary>
        /// Each of these getters takes an Index and returns an int. SpecialName marks them as
        /// accessors of indexed properties, reached by dispatch ids 5 through 7 and 9.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(5), SpecialName]
        public virtual extern int get_Top([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(6)]
        public virtual extern int get_Right([In] int Index);
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        public virtual extern int get_Bottom([In] int Index);
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SaveToTextFile([In, MarshalAs(UnmanagedType.BStr)] string Path, [In] bool SaveAsUnicode);
        [SpecialName, DispId(9), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int get_CharConfidence([In] int Index);
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SaveToAsciiXMLFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        public virtual extern string Text { get; }
    }

    [Guid("80002010-0000-1056-976E-008048D53AE3"), DefaultMember("Item"), ClassInterface((short) 0), ComImport]
    public class PredefinedLanguagesClass : IPredefinedLanguages, PredefinedLanguages
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern PredefinedLanguage Item([In] int Index);
        /// <summary>
        /// The lookup key crosses as a BStr and the match comes back as a PredefinedLanguage
        /// interface, the same type Item returns by position.
        /// </summary>
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern PredefinedLanguage FindLanguage([In, MarshalAs(UnmanagedType.BStr)] string InternalName);
    }

    /// <summary>
    /// The class is abstract and holds only constants, so it groups the values without ever being
    /// instantiated. TypeLibVar 0x40 is TypeLibVarFlags.FHidden, which hides each constant from
    /// type-library browsers.
    /// </summary>
    public abstract class PredefinedSpacesWidth
    {
        [TypeLibVar((short) 0x40)]
        public const int PSW_Autodetect = -1;
        [TypeLibVar((short) 0x40)]
        public const int PSW_Passport = 40;
    }

    [ComImport, ClassInterface((short) 0), Guid("80002027-0000-1056-976E-008048D53AE3")]
    public class PrepareImageModeClass : IPrepareImageMode, PrepareImageMode
    {
        [DispId(0x13), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] PrepareImageMode From);
        [DispId(20), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        public virtual extern void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(0x16), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int SaveToMemory();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x17)]
        public virtual extern void LoadFromMemory([In] int HGlobal);
    }

    /// <summary>
    /// Like PredefinedSpacesWidth, this is an abstract holder of one int constant that is used as a
    /// plain value, not as an enum.
    /// </summary>
    public abstract class RGR
    {
        public const int RGR_Invert = 1;
    }

    [ClassInterface((short) 0), ComImport, Guid("8000202A-0000-1056-976E-008048D53AE3")]
    public class RTFExportParamsClass : IRTFExportParams, RTFExportParams
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(15)]
        public virtual extern void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] RTFExportParams From);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x10)]
        public virtual extern void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(0x11), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x12)]
        public virtual extern int SaveToMemory();
        [DispId(0x13), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void LoadFromMemory([In] int HGlobal);
    }

    /// <summary>
    /// PSM_Unknown is 0, so default(RTFPageSynthesisModeEnum), including an unset field, reads as
    /// PSM_Unknown.
    /// </summary>
    public enum RTFPageSynthesisModeEnum
    {
        PSM_RTFColumns = 3,
        PSM_RTFFormatParagraphs = 2,
        PSM_RTFPlainText = 1,
        PSM_Unknown = 0
    }

    [ClassInterface((short) 0), ComImport, Guid("8000201F-0000-1056-976E-008048D53AE3")]
    public class RecognizerParamsClass : IRecognizerParams, RecognizerParams
    {
        [DispId(0x13), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] RecognizerParams From);
        /// <summary>
        /// The language is chosen by a name passed as a BStr, not by an interface pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(20)]
        public virtual extern void SetPredefinedTextLanguage([In, MarshalAs(UnmanagedType.BStr)] string Name);
        [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16)]
        public virtual extern void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x17)]
        public virtual extern int SaveToMemory();
        [DispId(0x18), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void LoadFromMemory([In] int HGlobal);
    }

    /// <summary>
    /// The class also lists IDictionaryDescription, so an instance can be passed wherever that base
    /// interface is expected.
    /// </summary>
    [ComImport, ClassInterface((short) 0), Guid("80002053-0000-1056-976E-008048D53AE3")]
    public class RegExpDictionaryDescriptionClass : IRegExpDictionaryDescription, RegExpDictionaryDescription, IDictionaryDescription
    {
        [DispId(0x20), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetText([In, MarshalAs(UnmanagedType.BStr)] string newValue);
    }

    [Guid("80002023-0000-1056-976E-008048D53AE3"), ClassInterface((short) 0), ComImport]
    public class RegionClass : IRegion, Region
    {
        /// <summary>
        /// The arguments go in left, top, right, bottom order, which differs from the top, right,
        /// bottom order of the indexed getters below.
        /// </summary>
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void AddRect([In] int Left, [In] int Top, [In] int Right, [In] int Bottom);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        public virtual extern void MakeEmpty();
        [SpecialName, MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
        public virtual extern int get_Top([In] int Index);
        [SpecialName, DispId(7), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int get_Right([In] int Index);
        [SpecialName, MethodImpl(MethodImplOptions.InternalCall), DispId(8)]
        public virtual extern int get_Bottom([In] int Index);
        [DispId(9), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] Region From);
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
        public virtual extern void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
        public virtual extern int SaveToMemory();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(13)]
        public virtual extern void LoadFromMemory([In] int HGlobal);
    }

    /// <summary>
    /// These values do not line up with ScanPageRotationAngleEnum. RT_Upsidedown is 3 while
    /// SPRA_Rotation180 is 2, so casting SPRA_Rotation180 to this type gives RT_Counterclockwise,
    /// and converting between the two needs an explicit mapping.
    /// </summary>
    public enum RotationTypeEnum
    {
        RT_Clockwise=1,
        RT_Counterclockwise=2,
        RT_NoRotation=0,
        RT_Upsidedown=3
    }

    /// <summary>
    /// SBC_Fine is implicitly 0 and the values run out of declared order: SBC_Scanner is 1 and
    /// SBC_Manual is 2.
    /// </summary>
    public enum ScanBrightnessControlEnum
    {
        SBC_Fine,
        SBC_Manual=2,
        SBC_Scanner=1
    }

    /// <summary>
    /// ComSourceInterfaces takes a list of event-source interface names, each ended by a null
    /// character, with a second null ending the list. Both the dispatch and the custom event
    /// interfaces are therefore sources, which is why the class lists both _Event interfaces.
    /// </summary>
    [ComImport, Guid("8000203C-0000-1056-976E-008048D53AE3"), ClassInterface((short) 0), ComSourceInterfaces("FREngine.DIScanManagerEvents\0FREngine.IScanManagerEvents\0\0")]
    public class ScanManagerClass : IScanManager, ScanManager, DIScanManagerEvents_Event, IScanManagerEvents_Event
    {
        /// <summary>
        /// The three inputs go in as two BStrs and a bool, and the result comes back as a
        /// StringsCollection, the interface that StringsCollectionClass at the end implements.
        /// </summary>
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern StringsCollection Scan([In, MarshalAs(UnmanagedType.BStr)] string ScanSource, [In, MarshalAs(UnmanagedType.BStr)] string DestinationFolder, [In] bool ScanMultiplePages);
        /// <summary>
        /// The two add/remove pairs differ only in delegate type, so the handler's type picks the
        /// overload. A handler must be removed through the pair of the same type it was added with.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_ProcessMessages([In] DIScanManagerEvents_ProcessMessagesEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_ProcessMessages([In] DIScanManagerEvents_ProcessMessagesEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void add_ProcessMessages([In] IScanManagerEvents_ProcessMessagesEventHandler handler);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void remove_ProcessMessages([In] IScanManagerEvents_ProcessMessagesEventHandler handler);
    }

    /// <summary>
    /// SOIT_None is 0, so an unset value of this type means no interface.
    /// </summary>
    public enum ScanOptionsInterfaceTypeEnum
    {
        SOIT_Fine = 2,
        SOIT_None = 0,
        SOIT_Twain = 1
    }

    public enum ScanPageOrientationEnum
    {
        SPO_Landscape = 1,
        SPO_Portrait = 0
    }

    /// <summary>
    /// The value times 90 gives the angle: SPRA_Rotation90 is 1, SPRA_Rotation180 is 2 and
    /// SPRA_Rotation270 is 3, giving 90, 180 and 270.
    /// </summary>
    public enum ScanPageRotationAngleEnum
    {
        SPRA_Rotation0 = 0,
        SPRA_Rotation180 = 2,
        SPRA_Rotation270 = 3,
        SPRA_Rotation90 = 1
    }

    /// <summary>
    /// Values mix hex and decimal and are listed alphabetically. For example, SPS_A3 through SPS_A5
    /// are 16 through 18 and SPS_B4_ISO is 22, while SPS_None is 0 and is the default.
    /// </summary>
    public enum ScanPaperSizeEnum
    {
        SPS_A0 = 13,
        SPS_A1 = 14,
        SPS_A2 = 15,
        SPS_A3 = 0x10,
        SPS_A4 = 0x11,
        SPS_A5 = 0x12,
        SPS_B1_ISO = 0x13,
        SPS_B2_ISO = 20,
        SPS_B3_ISO = 0x15,
        SPS_B4_ISO = 0x16,
        /// <summary>
        /// The JIS sizes sit after the ISO block: B4_JIS is 25, B5_JIS is 26 and B6_JIS is 27,
        /// while B5_ISO is 23 and B6_ISO is 24.
        /// </summary>
        SPS_B4_JIS = 0x19,
        SPS_B5_ISO = 0x17,
        SPS_B5_JIS = 26,
        SPS_B6_ISO = 0x18,
        SPS_B6_JIS = 0x1b,
        SPS_BroadSheet = 1,
        SPS_C3 = 0x1c,
        SPS_C4 = 0x1d,
        SPS_C5 = 30,
        SPS_C6 = 0x1f,
        /// <summary>
        /// 0xffff is 65535, far above the other values, which run from 0 to 0x2b (43).
        /// </summary>
        SPS_Custom = 0xffff,
        SPS_DL = 0x24,
        SPS_Double = 3,
        /// <summary>
        /// The numbered envelopes count down as their numbers rise: Envelope9 is 41, Envelope10 is
        /// 40, Envelope11 is 39, Envelope12 is 38 and Envelope14 is 37.
        /// </summary>
        SPS_Envelope10 = 40,
        SPS_Envelope11 = 0x27,
        SPS_Envelope12 = 0x26,
        SPS_Envelope14 = 0x25,
        SPS_Envelope9 = 0x29,
        SPS_EnvelopeCheck = 0x2a,
        SPS_EnvelopeMonarch = 0x2b,
        SPS_Executive = 9,
        SPS_Fanfold = 4,
        SPS_Folio = 6,
        SPS_GermanFanfold = 12,
        SPS_GermanLegalFanfold = 11,
        SPS_Legal = 5,
        SPS_Letter = 7,
        SPS_None = 0,
        SPS_QUARTO = 0x23,
        SPS_RA2 = 0x20,
        SPS_RA3 = 0x21,
        SPS_RA4 = 0x22,
        SPS_Slide = 8,
        SPS_Statement = 10,
        SPS_Tabloid = 2
    }

    /// <summary>
    /// SPM_BlackAndWhite is implicitly 0, then SPM_Grayscale is 1 and SPM_Color is 2, despite the
    /// declared order.
    /// </summary>
    public enum ScanPictureModeEnum
    {
        SPM_BlackAndWhite,
        SPM_Color=2,
        SPM_Grayscale=1
    }

    [Guid("8000205A-0000-1056-976E-008048D53AE3"), ClassInterface((short) 0), ComImport]
    public class StraightenLinesParamsClass : IStraightenLinesParams, StraightenLinesParams
    {
        /// <summary>
        /// The same settings pattern appears here, with dispatch ids 6 through 10.
        /// </summary>
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] StraightenLinesParams From);
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(9)]
        public virtual extern int SaveToMemory();
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void LoadFromMemory([In] int HGlobal);
    }

    [ComImport, ClassInterface((short) 0), Guid("80002035-0000-1056-976E-008048D53AE3"), DefaultMember("Item")]
    public class StringsCollectionClass : IStringsCollection, StringsCollection
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string Item([In] int Index);
        /// <summary>
        /// The value comes before the index, the reverse of Item and Remove, which take only the
        /// index.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        public virtual extern void Insert([In, MarshalAs(UnmanagedType.BStr)] string Value, [In] int Index);
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Add([In, MarshalAs(UnmanagedType.BStr)] string Value);
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Remove([In] int Index);
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void RemoveAll();
        /// <summary>
        /// The source crosses as a StringsCollection interface pointer, so any object implementing
        /// that interface can be passed, including one returned by ScanManagerClass.Scan.
        /// </summary>
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] StringsCollection From);
    }
}
