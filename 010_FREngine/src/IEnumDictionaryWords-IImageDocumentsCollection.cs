/*
 * Declares managed views of interfaces that live in a COM server, plus two delegates, so .NET code
 * can call those objects through their vtables or through IDispatch. Every interface is ComImport
 * with a fixed GUID, so casting a COM object to one of them becomes a QueryInterface for that IID,
 * and every method is InternalCall, with no managed body. The types fall into groups: a word
 * enumerator; an external dictionary that is attached through a description's SetDictionary and
 * reports back through a callback interface; three indexed collections sharing one shape; export
 * parameters that save and load themselves; and image and image-document operations. The two
 * interfaces named as events each have a delegate with the same signature. Vtable calls bind by
 * position, so the order of members in each interface must stay as written.
 */
namespace FREngine
{
    
    
    /// <summary>
    /// Without an InterfaceTypeAttribute, a ComImport interface is treated as dual, so these
    /// methods are reached either through the vtable or through IDispatch using the DispId values
    /// given below.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("80001030-0000-1056-976E-008048D53AE3")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4304)))]
    public interface IEnumDictionaryWords
    {
        
        /// <summary>
        /// InternalCall means the runtime forwards the call to the COM object. DispId 3 is the
        /// number a late-bound caller sends for Reset, independent of the vtable slot.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        void Reset();
        
        /// <summary>
        /// Returns the word and its confidence from one call: the word through the return value and
        /// the confidence through the out parameter. The returned BSTR is converted to a managed
        /// string by the marshaller. Because Confidence is out only, any value the caller had in it
        /// is not sent.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string Next(out int Confidence);
    }
    
    /// <summary>
    /// Declared dual with a single method and no DispId. A managed class implementing it can
    /// therefore be called through either path.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.GuidAttribute("80001042-0000-1056-976E-008048D53AE3")]
    public interface IExporterEvents
    {
        
        /// <summary>
        /// ShouldTerminate is passed by ref and marked both In and Out. The caller's current value
        /// goes in, and whatever the implementation leaves in it is copied back when the call
        /// returns. Percentage travels one way only.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void ReportPercentage([System.Runtime.InteropServices.InAttribute()] int Percentage, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref bool ShouldTerminate);
    }
    
    /// <summary>
    /// Matches ReportPercentage parameter for parameter, including the ref flag, so a handler of
    /// this type sees the same in/out ShouldTerminate slot. ComVisibleAttribute(false) keeps the
    /// delegate out of the type information that COM clients see.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void IExporterEvents_ReportPercentageEventHandler([System.Runtime.InteropServices.InAttribute()] int Percentage, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref bool ShouldTerminate);
    
    /// <summary>
    /// Both members lack a DispId. Vtable callers bind them by position, so CheckWords must stay
    /// ahead of CheckPrefix.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.GuidAttribute("80001071-0000-1056-976E-008048D53AE3")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(400)))]
    public interface IExternalDictionary
    {
        
        /// <summary>
        /// Returns nothing itself. The words to check arrive as the Request collection, and the
        /// only route shown for answers is the Callback object passed alongside it. Both arguments
        /// cross as COM interface pointers.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void CheckWords([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.FuzzyStringsCollection Request, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.IExternalDictionaryCallback Callback);
        
        /// <summary>
        /// Unlike CheckWords, this gives its answer directly as the bool return value and takes a
        /// single FuzzyString rather than a collection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool CheckPrefix([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.FuzzyString Prefix);
    }
    
    /// <summary>
    /// Type of the Callback argument of CheckWords. An object passed there must implement
    /// ExternalDictionaryResult.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("80001075-0000-1056-976E-008048D53AE3")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4352)))]
    public interface IExternalDictionaryCallback
    {
        
        /// <summary>
        /// Every argument is In only, so the receiver cannot hand values back through this call.
        /// Word arrives as a BSTR and is converted to a managed string. RequestIndex is a plain int
        /// sent with the word, not a reference to the request object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void ExternalDictionaryResult([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Word, [System.Runtime.InteropServices.InAttribute()] int Confidence, [System.Runtime.InteropServices.InAttribute()] int RequestIndex);
    }
    
    /// <summary>
    /// Extends IDictionaryDescription, so an instance can be used wherever that type is expected
    /// while also offering SetDictionary.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("80001072-0000-1056-976E-008048D53AE3")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4304)))]
    public interface IExternalDictionaryDescription : FREngine.IDictionaryDescription
    {
        
        /// <summary>
        /// Receives an IExternalDictionary as a COM interface pointer. This is the point where an
        /// external dictionary object is joined to a description.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(42)]
        void SetDictionary([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.IExternalDictionary Dictionary);
    }
    
    /// <summary>
    /// DefaultMemberAttribute("Item"), together with DispId 0 on Item, makes Item the default
    /// member, so late-bound languages can index the collection directly. The other two collection
    /// interfaces here use the same DispId layout of 0, 4, 5, 6, 7 and 8.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("80001070-0000-1056-976E-008048D53AE3")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4304)))]
    [System.Reflection.DefaultMemberAttribute("Item")]
    public interface IFlexibleDescriptionsCollection
    {
        
        /// <summary>
        /// Takes a plain int position and returns a FlexibleDescription interface pointer. Which
        /// indices are valid, and whether counting starts at zero, is decided by the COM object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        FREngine.FlexibleDescription Item([System.Runtime.InteropServices.InAttribute()] int Index);
        
        /// <summary>
        /// Value comes before Index. Because the two types differ, a call with the arguments
        /// swapped does not compile.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        void Insert([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.FlexibleDescription Value, [System.Runtime.InteropServices.InAttribute()] int Index);
        
        /// <summary>
        /// Takes no position, so the collection itself decides where the new item goes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        void Add([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.FlexibleDescription Value);
        
        /// <summary>
        /// Removes by position only; this interface has no way to remove by value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        void Remove([System.Runtime.InteropServices.InAttribute()] int Index);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        void RemoveAll();
        
        /// <summary>
        /// Takes the class type FlexibleDescriptionsCollection rather than this interface, and it
        /// is marshalled as an interface pointer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        void CopyFrom([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.FlexibleDescriptionsCollection From);
    }
    
    /// <summary>
    /// Same member shape as IFlexibleDescriptionsCollection, but it holds FuzzyString items. Its
    /// class type, FuzzyStringsCollection, is the type that CheckWords receives as Request.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("80001074-0000-1056-976E-008048D53AE3")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4304)))]
    [System.Reflection.DefaultMemberAttribute("Item")]
    public interface IFuzzyStringsCollection
    {
        
        /// <summary>
        /// Default member through DispId 0. The given index returns a FuzzyString interface
        /// pointer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        FREngine.FuzzyString Item([System.Runtime.InteropServices.InAttribute()] int Index);
        
        /// <summary>
        /// As with the other collections, Value comes first and Index second.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        void Insert([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.FuzzyString Value, [System.Runtime.InteropServices.InAttribute()] int Index);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        void Add([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.FuzzyString Value);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        void Remove([System.Runtime.InteropServices.InAttribute()] int Index);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        void RemoveAll();
        
        /// <summary>
        /// The source is passed as the FuzzyStringsCollection class type, so a collection obtained
        /// from CheckWords' Request can be handed in directly.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        void CopyFrom([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.FuzzyStringsCollection From);
    }
    
    /// <summary>
    /// These five members carry dispatch ids 13 to 17. Their vtable order here must match the COM
    /// definition for early-bound calls to reach the right method.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("8000102D-0000-1056-976E-008048D53AE3")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4304)))]
    public interface IHTMLExportParams
    {
        
        /// <summary>
        /// Copies from another HTMLExportParams, passed as an interface pointer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        void CopyFrom([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.HTMLExportParams From);
        
        /// <summary>
        /// Path is sent as a BSTR. LoadFromFile takes a path in exactly the same form.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        void SaveToFile([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        void LoadFromFile([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path);
        
        /// <summary>
        /// Returns a 32-bit int, and LoadFromMemory takes an int named HGlobal. Between the two,
        /// the memory reference travels as a plain number, not as an object the marshaller tracks
        /// or frees.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        int SaveToMemory();
        
        /// <summary>
        /// HGlobal is In only and is a plain int, so nothing is written back to the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        void LoadFromMemory([System.Runtime.InteropServices.InAttribute()] int HGlobal);
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("80001067-0000-1056-976E-008048D53AE3")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4304)))]
    public interface IHyperlink
    {
        
        /// <summary>
        /// The result is marshalled as the integer value of HyperlinkSchemeEnum.
        /// ComAliasNameAttribute only records the type library name of that enum and does not
        /// change the conversion.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [return: System.Runtime.InteropServices.ComAliasNameAttribute("FREngine.HyperlinkSchemeEnum")]
        FREngine.HyperlinkSchemeEnum ParseTarget();
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("80001024-0000-1056-976E-008048D53AE3")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4304)))]
    public interface IImage
    {
        
        /// <summary>
        /// Modification is optional with a default of null. extendedParams is optional with
        /// IUnknownConstantAttribute, so C# supplies a null IUnknown when it is omitted. A caller
        /// can therefore pass just FileName and Format.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        void WriteToFile([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("FREngine.ImageFileFormatEnum")] FREngine.ImageFileFormatEnum Format, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(null)] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.ImageModification Modification, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.CompilerServices.IUnknownConstantAttribute()] object extendedParams);
        
        /// <summary>
        /// Shares its argument list, Modification and Mode, with EstimateBitmapSize, and both
        /// return a plain int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        int GetPicture([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.ImageModification Modification, [System.Runtime.InteropServices.InAttribute()] int Mode);
        
        /// <summary>
        /// DispIds are scoped to each interface, so IImage and IImageDocument can both use 21, 22
        /// and 23 without any clash.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        int EstimateBitmapSize([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.ImageModification Modification, [System.Runtime.InteropServices.InAttribute()] int Mode);
    }
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("80001023-0000-1056-976E-008048D53AE3")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4304)))]
    public interface IImageDocument
    {
        
        /// <summary>
        /// The new resolution is a single int, In only.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        void ChangeResolution([System.Runtime.InteropServices.InAttribute()] int NewResolution);
        
        /// <summary>
        /// Rotation, Mirror and Invert are separate arguments. TransformationMade in
        /// IImageDocumentEvents reports the same three types in the same order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(20)]
        void Transform([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("FREngine.RotationTypeEnum")] FREngine.RotationTypeEnum Rotation, [System.Runtime.InteropServices.InAttribute()] bool Mirror, [System.Runtime.InteropServices.InAttribute()] bool Invert);
        
        /// <summary>
        /// Modify takes an ImageModification interface pointer. SaveModified, next in the vtable,
        /// takes no arguments at all.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        void Modify([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.ImageModification Modification);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        void SaveModified();
        
        /// <summary>
        /// PrepareMode has a C# default of null, so callers may leave it out. Rects is a single
        /// Region interface, not an array.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        void WriteRectImage([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.Region Rects, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.PrepareImageMode PrepareMode = null);
        
        /// <summary>
        /// x and y are passed by ref and marked In and Out. The caller's values go in, and the
        /// results overwrite the same variables, so a caller that needs the originals must copy
        /// them first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(24)]
        void ConvertCoordinates([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("FREngine.ImageTypeEnum")] FREngine.ImageTypeEnum FromPage, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("FREngine.ImageTypeEnum")] FREngine.ImageTypeEnum ToPage, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref int x, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref int y);
        
        /// <summary>
        /// Left, Top, Right and Bottom are four separate ints rather than a rectangle object.
        /// TextColor and BackgroundColor are In and Out, so their current values are also sent in,
        /// and both are copied back on return.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(25)]
        void GetTextBackgroundColor([System.Runtime.InteropServices.InAttribute()] int Left, [System.Runtime.InteropServices.InAttribute()] int Top, [System.Runtime.InteropServices.InAttribute()] int Right, [System.Runtime.InteropServices.InAttribute()] int Bottom, [System.Runtime.InteropServices.InAttribute()] int Flags, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref int TextColor, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OutAttribute()] ref int BackgroundColor);
        
        /// <summary>
        /// FileName crosses as a BSTR.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(31)]
        void SaveImage([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName);
        
        /// <summary>
        /// Like SaveToMemory in IHTMLExportParams, this returns the result as a plain int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(32)]
        int SaveImageDocToMemory();
    }
    
    /// <summary>
    /// Dual with no DispId on its single method, so a managed class implementing it answers both
    /// vtable and IDispatch calls.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("8000103E-0000-1056-976E-008048D53AE3")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IImageDocumentEvents
    {
        
        /// <summary>
        /// All three arguments are In only, so an implementation cannot send anything back through
        /// this call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void TransformationMade([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("FREngine.RotationTypeEnum")] FREngine.RotationTypeEnum Rotation, [System.Runtime.InteropServices.InAttribute()] bool WasMirrored, [System.Runtime.InteropServices.InAttribute()] bool WasInverted);
    }
    
    /// <summary>
    /// Matches TransformationMade argument for argument, including ComAliasName on Rotation.
    /// ComVisibleAttribute(false) keeps it out of the COM-facing type information.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void IImageDocumentEvents_TransformationMadeEventHandler([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("FREngine.RotationTypeEnum")] FREngine.RotationTypeEnum Rotation, [System.Runtime.InteropServices.InAttribute()] bool WasMirrored, [System.Runtime.InteropServices.InAttribute()] bool WasInverted);
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("80001038-0000-1056-976E-008048D53AE3")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4304)))]
    [System.Reflection.DefaultMemberAttribute("Item")]
    public interface IImageDocumentsCollection
    {
        
        /// <summary>
        /// DispId 0 makes Item the default member, as DefaultMemberAttribute on the interface
        /// declares. The index returns an ImageDocument interface pointer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        FREngine.ImageDocument Item([System.Runtime.InteropServices.InAttribute()] int Index);
        
        /// <summary>
        /// Value first, Index second, matching the other two collections.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        void Insert([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.ImageDocument Value, [System.Runtime.InteropServices.InAttribute()] int Index);
        
        /// <summary>
        /// Appends without a position argument; where the item lands is up to the collection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        void Add([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.ImageDocument Value);
        
        /// <summary>
        /// Removal is by int position only.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        void Remove([System.Runtime.InteropServices.InAttribute()] int Index);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        void RemoveAll();
        
        /// <summary>
        /// Accepts the ImageDocumentsCollection class type, marshalled as an interface pointer,
        /// like the CopyFrom methods of the other collections.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        void CopyFrom([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.ImageDocumentsCollection From);
    }
}
