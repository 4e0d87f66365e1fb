/*
 * Declares managed COM interop views of native recognition-engine objects: character parameters,
 * checkmark blocks and groups with their collections, a checkmark recognizer with its progress
 * callbacks, DBF export parameters, and user dictionaries. None of the methods has a managed body.
 * The runtime forwards each call to the COM object, passing strings as BSTRs and object arguments
 * as interface pointers, and it turns a failed HRESULT into an exception. Callers configure
 * objects through SetRect, CopyFrom or the save and load pairs, fill collections with Add, and
 * hand a groups collection to Recognize. The events interface and its two matching delegates carry
 * progress and tip callbacks whose ShouldTerminate argument flows back to the native caller.
 */
namespace FREngine
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Each DispId binds a member to its type-library entry for late-bound calls. Declaration order
    /// sets the vtable slot used by early-bound calls, so members must not be reordered or inserted
    /// unless the native interface matches.
    /// </summary>
    [ComImport, TypeLibType((short) 0x10d0), Guid("80001016-0000-1056-976E-008048D53AE3")]
    public interface ICharParams
    {
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] CharParams From);
        /// <summary>
        /// Face crosses as a BSTR and Type as a plain enum value. ComAliasName only records the
        /// type-library name of that enum and does not change marshaling.
        /// </summary>
        [DispId(0x13), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetFont([In, MarshalAs(UnmanagedType.BStr)] string Face, [In, ComAliasName("FREngine.FontTypeEnum")] FontTypeEnum Type);
        /// <summary>
        /// The four coordinates are passed by value in Left, Top, Right, Bottom order, so swapping
        /// arguments swaps the edges the native side receives.
        /// </summary>
        [DispId(0x1d), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetRect([In] int Left, [In] int Top, [In] int Right, [In] int Bottom);
        /// <summary>
        /// The returned interface pointer is wrapped in a runtime callable wrapper. The caller
        /// holds a reference to a native object, not a managed copy.
        /// </summary>
        [DispId(0x1f), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        CharacterRecognitionVariants GetCharacterRecognitionVariants();
        [DispId(0x22), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        WordRecognitionVariants GetWordRecognitionVariants();
        /// <summary>
        /// No setter is declared, so callers can only read this flag through this interface.
        /// </summary>
        bool IsSuspicious { get; }
    }

    [ComImport, TypeLibType((short) 0x10d0), Guid("8000106B-0000-1056-976E-008048D53AE3")]
    public interface ICharacterRecognitionVariants
    {
        /// <summary>
        /// Index is forwarded unchanged. If the native side rejects it, the failed HRESULT surfaces
        /// as an exception rather than a null result.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        CharacterRecognitionVariant Item([In] int Index);
    }

    /// <summary>
    /// Combines a rectangle setter, copying from another block, and two persistence paths: to a
    /// file path and to memory, each with its matching load.
    /// </summary>
    [ComImport, TypeLibType((short) 0x10d0), Guid("8000104A-0000-1056-976E-008048D53AE3")]
    public interface ICheckmarkBlock
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(8)]
        void SetRect([In] int Left, [In] int Top, [In] int Right, [In] int Bottom);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)]
        void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] checkmarkBlock From);
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        /// <summary>
        /// The result comes back as a bare int with no marshaling attribute. LoadFromMemory is the
        /// only member shown that takes an int of this kind.
        /// </summary>
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int SaveToMemory();
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void LoadFromMemory([In] int HGlobal);
    }

    /// <summary>
    /// Carries the same rectangle, copy and persistence members as the block interface, with its
    /// own dispatch IDs, plus a read-only check state.
    /// </summary>
    [ComImport, TypeLibType((short) 0x10d0), Guid("80001056-0000-1056-976E-008048D53AE3")]
    public interface ICheckmarkBlockProperties
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(8)]
        void SetRect([In] int Left, [In] int Top, [In] int Right, [In] int Bottom);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)]
        void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] CheckmarkBlockProperties From);
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(12)]
        int SaveToMemory();
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void LoadFromMemory([In] int HGlobal);
        /// <summary>
        /// Read-only here because no setter is declared. Its value is whatever the native object
        /// reports.
        /// </summary>
        CheckmarkCheckStateEnum CheckmarkState { get; }
    }

    /// <summary>
    /// DefaultMember makes Item the default member, so late-bound or VB callers can index the
    /// collection directly. C# code still calls Item explicitly.
    /// </summary>
    [ComImport, TypeLibType((short) 0x10d0), Guid("8000104F-0000-1056-976E-008048D53AE3"), DefaultMember("Item")]
    public interface ICheckmarkBlocksCollection
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
        checkmarkBlock Item([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        void Add([In, MarshalAs(UnmanagedType.Interface)] checkmarkBlock checkmarkBlock);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        void Remove([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        void RemoveAll();
    }

    [ComImport, TypeLibType((short) 0x10d0), Guid("8000104B-0000-1056-976E-008048D53AE3")]
    public interface ICheckmarkGroup
    {
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] checkmarkGroup From);
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int SaveToMemory();
        [DispId(14), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void LoadFromMemory([In] int HGlobal);
    }

    /// <summary>
    /// Acts as both a collection of block objects, with Item, Add, Insert, Remove, RemoveAll and
    /// Count, and a persistable settings object, with copy and save and load members. The same
    /// DefaultMember indexing applies.
    /// </summary>
    [ComImport, Guid("80001057-0000-1056-976E-008048D53AE3"), DefaultMember("Item"), TypeLibType((short) 0x10d0)]
    public interface ICheckmarkGroupProperties
    {
        [DispId(0), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        block Item([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        void Add([In, MarshalAs(UnmanagedType.Interface)] block block);
        /// <summary>
        /// Unlike Add, Insert takes an explicit Index for where the new block goes. The block
        /// argument comes first and the position second.
        /// </summary>
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Insert([In, MarshalAs(UnmanagedType.Interface)] block block, [In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
        void Remove([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
        void RemoveAll();
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] CheckmarkGroupProperties From);
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(14)]
        void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(15), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int SaveToMemory();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x10)]
        void LoadFromMemory([In] int HGlobal);
        /// <summary>
        /// Read-only count taken from the native collection, useful as the bound when looping over
        /// Item.
        /// </summary>
        int Count { get; }
    }

    [ComImport, TypeLibType((short) 0x10d0), Guid("8000104C-0000-1056-976E-008048D53AE3"), DefaultMember("Item")]
    public interface ICheckmarkGroupsCollection
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
        checkmarkGroup Item([In] int Index);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Add([In, MarshalAs(UnmanagedType.Interface)] checkmarkGroup checkmarkGroup);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Remove([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        void RemoveAll();
    }

    [ComImport, TypeLibType((short) 0x10d0), Guid("80001049-0000-1056-976E-008048D53AE3")]
    public interface ICheckmarkRecognizer
    {
        /// <summary>
        /// Takes the whole groups collection in one call, as an interface pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        void Recognize([In, MarshalAs(UnmanagedType.Interface)] CheckmarkGroupsCollection groups);
    }

    /// <summary>
    /// InterfaceIsIUnknown means no IDispatch is used and there are no DispIds. Calls bind only by
    /// vtable order, so ReportProgress must stay before ReportRecognizerTip.
    /// </summary>
    [ComImport, Guid("8000104D-0000-1056-976E-008048D53AE3"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICheckmarkRecognizerEvents
    {
        /// <summary>
        /// Left, Top, Right and Bottom arrive as plain ints beside BlockIndex and Percentage.
        /// ShouldTerminate is an [In, Out] by-ref parameter, so a value the handler writes is
        /// copied back to the native caller when the call returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ReportProgress([In] int BlockIndex, [In] int Percentage, [In] int Left, [In] int Top, [In] int Right, [In] int Bottom, [In, Out] ref bool ShouldTerminate);
        /// <summary>
        /// RecognizerTip arrives as a BSTR turned into a managed string. ShouldTerminate returns to
        /// the caller in the same way as in ReportProgress.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ReportRecognizerTip([In, MarshalAs(UnmanagedType.BStr)] string RecognizerTip, [In, Out] ref bool ShouldTerminate);
    }

    /// <summary>
    /// Its parameter list mirrors ReportProgress exactly, including the by-ref ShouldTerminate, so
    /// a handler can be wired to that callback without adapting arguments. ComVisible(false) keeps
    /// the delegate out of COM type exposure.
    /// </summary>
    [ComVisible(false)]
    public delegate void ICheckmarkRecognizerEvents_ReportProgressEventHandler([In] int BlockIndex, [In] int Percentage, [In] int Left, [In] int Top, [In] int Right, [In] int Bottom, [In, Out] ref bool ShouldTerminate);

    /// <summary>
    /// Mirrors ReportRecognizerTip in the same way, with the tip marshaled as a BSTR and
    /// ShouldTerminate passed back by reference.
    /// </summary>
    [ComVisible(false)]
    public delegate void ICheckmarkRecognizerEvents_ReportRecognizerTipEventHandler([In, MarshalAs(UnmanagedType.BStr)] string RecognizerTip, [In, Out] ref bool ShouldTerminate);

    /// <summary>
    /// Holds only copy and persistence members: CopyFrom plus file and memory save and load pairs.
    /// </summary>
    [ComImport, TypeLibType((short) 0x10d0), Guid("8000102C-0000-1056-976E-008048D53AE3")]
    public interface IDBFExportParams
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
        void CopyFrom([In, MarshalAs(UnmanagedType.Interface)] DBFExportParams From);
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SaveToFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int SaveToMemory();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)]
        void LoadFromMemory([In] int HGlobal);
    }

    [ComImport, TypeLibType((short) 0x10d0), Guid("8000102F-0000-1056-976E-008048D53AE3")]
    public interface IDictionary
    {
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Edit();
        /// <summary>
        /// Optional together with DefaultParameterValue lets callers omit Weight. For example,
        /// AddWord("word") sends Weight 100 to the native side.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        void AddWord([In, MarshalAs(UnmanagedType.BStr)] string Word, [Optional, DefaultParameterValue(100), In] int Weight);
        /// <summary>
        /// Weights may be omitted, in which case a null interface pointer is passed. When supplied,
        /// it travels with Words as a second collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
        void AddWords([In, MarshalAs(UnmanagedType.Interface)] StringsCollection Words, [In, MarshalAs(UnmanagedType.Interface)] LongsCollection Weights = null);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
        void DeleteWord([In, MarshalAs(UnmanagedType.BStr)] string Word);
        /// <summary>
        /// Takes a strings collection, so many words can be removed in one call instead of one
        /// DeleteWord call per word.
        /// </summary>
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void DeleteWords([In, MarshalAs(UnmanagedType.Interface)] StringsCollection Words);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(8)]
        void DeleteAllWords();
        /// <summary>
        /// Returns an interface pointer for enumerating the dictionary's words, wrapped by the
        /// runtime like the other returned objects.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(10)]
        [return: MarshalAs(UnmanagedType.Interface)]
        EnumDictionaryWords EnumWords();
    }

    /// <summary>
    /// Unlike the other collections in this file, Item and Add use the IDictionaryDescription
    /// interface type rather than a class type. Item is again the default member.
    /// </summary>
    [ComImport, DefaultMember("Item"), TypeLibType((short) 0x10d0), Guid("80001061-0000-1056-976E-008048D53AE3")]
    public interface IDictionaryDescriptions
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IDictionaryDescription Item([In] int Index);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
        void Add([In, MarshalAs(UnmanagedType.Interface)] IDictionaryDescription description);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
        void Remove([In] int Index);
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void RemoveAll();
    }
}
