#pragma warning disable 1591

namespace FREngine
{
	/// <summary>
	/// Has no InterfaceType attribute, so the runtime treats it as dual: callable through its
	/// vtable or late bound through IDispatch. The TypeLibType flags only record the type library's
	/// metadata; FNonExtensible means the dispatch side accepts no members added at runtime.
	/// Early-bound calls use vtable slots in declaration order, so reordering members here would
	/// send calls to the wrong native methods.
	/// </summary>
	[System.Runtime.InteropServices.ComImportAttribute()]
	[System.Runtime.InteropServices.GuidAttribute("80001043-0000-1056-976E-008048D53AE3")]
	[System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
	public interface IScanManager
	{
		/// <summary>
		/// The dispatch ID must match the type library, because late-bound callers reach the member
		/// by this number, not by name. InternalCall with ComImport means the call goes to the COM
		/// object. Both strings are passed as BSTRs. In COM interop a bool is marshaled by default
		/// as VARIANT_BOOL, so true crosses as -1 and false as 0. The returned interface pointer
		/// comes back wrapped as a StringsCollection.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(3)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
		FREngine.StringsCollection Scan([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string ScanSource, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string DestinationFolder, [System.Runtime.InteropServices.InAttribute()] bool ScanMultiplePages);
	}

	/// <summary>
	/// Declared InterfaceIsIUnknown, so it is vtable-only with no IDispatch side and no dispatch
	/// IDs. Its single slot comes right after the IUnknown methods.
	/// </summary>
	[System.Runtime.InteropServices.ComImportAttribute()]
	[System.Runtime.InteropServices.GuidAttribute("80001045-0000-1056-976E-008048D53AE3")]
	[System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
	public interface IScanManagerEvents
	{
		/// <summary>
		/// ShouldTerminate is In and Out: the current value is passed in, and whatever the
		/// implementation writes is copied back to the caller when the call returns. Setting it to
		/// true is how the implementing side sends a stop flag back through this call.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void ProcessMessages([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.OutAttribute()] ref bool ShouldTerminate);
	}

	/// <summary>
	/// Hidden from COM and only mirrors the ProcessMessages signature. A handler of this type
	/// receives the same ref flag and can set it, and the new value reaches the caller through the
	/// ref.
	/// </summary>
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public delegate void IScanManagerEvents_ProcessMessagesEventHandler([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.OutAttribute()] ref bool ShouldTerminate);

	/// <summary>
	/// Parameter object for straightening lines. It shares the persistence pattern used by the
	/// other parameter interfaces here: copy from a peer, save and load through a file path, or
	/// save and load through an integer memory value.
	/// </summary>
	[System.Runtime.InteropServices.ComImportAttribute()]
	[System.Runtime.InteropServices.GuidAttribute("80001068-0000-1056-976E-008048D53AE3")]
	[System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
	public interface IStraightenLinesParams
	{
		/// <summary>
		/// Copies settings from another StraightenLinesParams. The source is passed as an In
		/// interface pointer, so the call reads from it and cannot swap the caller's reference.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(6)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void CopyFrom([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.StraightenLinesParams From);

		/// <summary>
		/// Writes the current settings to the given path, which crosses as a BSTR. LoadFromFile
		/// below reads from a path the same way, so a file written here is what that call expects
		/// to read.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(7)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void SaveToFile([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path);

		[System.Runtime.InteropServices.DispIdAttribute(8)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void LoadFromFile([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path);

		/// <summary>
		/// Returns a plain 32-bit int with no marshaling conversion. Callers keep the value exactly
		/// as returned if they plan to pass it on to LoadFromMemory.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(9)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		int SaveToMemory();

		/// <summary>
		/// Takes the memory value as a plain In int, the same type SaveToMemory returns, so a saved
		/// value can be passed straight back here.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(10)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void LoadFromMemory([System.Runtime.InteropServices.InAttribute()] int HGlobal);
	}

	/// <summary>
	/// Collection of strings. DefaultMember("Item"), together with dispatch ID 0 on Item
	/// (DISPID_VALUE), makes Item the default member for late-bound clients, so coll(2) resolves to
	/// Item(2).
	/// </summary>
	[System.Runtime.InteropServices.ComImportAttribute()]
	[System.Runtime.InteropServices.GuidAttribute("80001036-0000-1056-976E-008048D53AE3")]
	[System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
	[System.Reflection.DefaultMemberAttribute("Item")]
	public interface IStringsCollection
	{
		/// <summary>
		/// Dispatch ID 0 marks this as the default value member. The index crosses as a plain int,
		/// and the element returns as a BSTR converted to a managed string.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(0)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
		string Item([System.Runtime.InteropServices.InAttribute()] int Index);

		/// <summary>
		/// Note the argument order: the value comes first and the index second, the reverse of the
		/// order many collection APIs use. Insert("x", 0) passes "x" as Value and 0 as Index.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(4)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void Insert([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Value, [System.Runtime.InteropServices.InAttribute()] int Index);

		/// <summary>
		/// Adds the value as a BSTR. Unlike Insert it takes no position.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(5)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void Add([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Value);

		/// <summary>
		/// Removes the entry at the given index. Indexes follow the same convention as Item, since
		/// both take a plain int.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(6)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void Remove([System.Runtime.InteropServices.InAttribute()] int Index);

		/// <summary>
		/// Takes no arguments and returns nothing, so a caller gets no count of how many entries
		/// were removed.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(7)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void RemoveAll();

		/// <summary>
		/// Takes another StringsCollection as an In interface pointer. The source reference is read
		/// and left unchanged for the caller.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(8)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void CopyFrom([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.StringsCollection From);
	}

	/// <summary>
	/// Parameter object for table analysis. It has the same CopyFrom, file and memory persistence
	/// members as the other parameter interfaces, under its own dispatch IDs starting at 5.
	/// </summary>
	[System.Runtime.InteropServices.ComImportAttribute()]
	[System.Runtime.InteropServices.GuidAttribute("8000101D-0000-1056-976E-008048D53AE3")]
	[System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
	public interface ITableAnalysisParams
	{
		/// <summary>
		/// Copies settings from another TableAnalysisParams passed In as an interface pointer.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(5)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void CopyFrom([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.TableAnalysisParams From);

		/// <summary>
		/// Saves the settings to the path given as a BSTR. The matching LoadFromFile below reads
		/// one back.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(6)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void SaveToFile([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path);

		/// <summary>
		/// Loads settings from the path. Whatever was set before the call is replaced by the loaded
		/// settings.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(7)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void LoadFromFile([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path);

		/// <summary>
		/// Returns the saved memory value as an unconverted 32-bit int.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(8)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		int SaveToMemory();

		/// <summary>
		/// Accepts the int value, typically one produced by SaveToMemory on this interface.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(9)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void LoadFromMemory([System.Runtime.InteropServices.InAttribute()] int HGlobal);
	}

	/// <summary>
	/// Table block interface with grid setup and a point-to-cell lookup.
	/// </summary>
	[System.Runtime.InteropServices.ComImportAttribute()]
	[System.Runtime.InteropServices.GuidAttribute("80001008-0000-1056-976E-008048D53AE3")]
	[System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
	public interface ITableBlockProperties
	{
		/// <summary>
		/// Both separator lists are passed In as LongsCollection interface pointers: the first
		/// holds horizontal positions and the second vertical ones. Swapping the two arguments
		/// would build the grid transposed.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(2)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void InitializeGrid([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.LongsCollection horzSeparators, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.LongsCollection vertSeparators);

		/// <summary>
		/// x and y go in by value. baseX and baseY are In/Out refs, so the caller must pass
		/// initialized variables, which are copied in and then overwritten with the values the call
		/// writes back. For example, passing 0, 0 for baseX, baseY and reading them after the call
		/// returns the base coordinates found for the point.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(7)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void FindBaseCellFromPoint([System.Runtime.InteropServices.InAttribute()] int x, [System.Runtime.InteropServices.InAttribute()] int y, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.OutAttribute()] ref int baseX, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.OutAttribute()] ref int baseY);
	}

	/// <summary>
	/// Cell collection with Item as the default member, by the same DefaultMember plus dispatch ID
	/// 0 pairing used by the strings collection.
	/// </summary>
	[System.Runtime.InteropServices.ComImportAttribute()]
	[System.Runtime.InteropServices.GuidAttribute("8000100B-0000-1056-976E-008048D53AE3")]
	[System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
	[System.Reflection.DefaultMemberAttribute("Item")]
	public interface ITableCells
	{
		/// <summary>
		/// Returns the cell at the index as a TableCell interface wrapper. Dispatch ID 0 makes this
		/// the value member for late-bound access.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(0)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
		FREngine.TableCell Item([System.Runtime.InteropServices.InAttribute()] int Index);

		/// <summary>
		/// The four ints give a rectangle in the order Left, Top, Right, Bottom. Split below uses
		/// the same order and types, so both calls name a cell range the same way.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(4)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void Merge([System.Runtime.InteropServices.InAttribute()] int Left, [System.Runtime.InteropServices.InAttribute()] int Top, [System.Runtime.InteropServices.InAttribute()] int Right, [System.Runtime.InteropServices.InAttribute()] int Bottom);

		/// <summary>
		/// Takes the same Left, Top, Right, Bottom rectangle as Merge.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(5)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void Split([System.Runtime.InteropServices.InAttribute()] int Left, [System.Runtime.InteropServices.InAttribute()] int Top, [System.Runtime.InteropServices.InAttribute()] int Right, [System.Runtime.InteropServices.InAttribute()] int Bottom);

		/// <summary>
		/// Maps a point to a cell index returned as a plain int, which Item can then take.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(6)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		int FindCellIndex([System.Runtime.InteropServices.InAttribute()] int x, [System.Runtime.InteropServices.InAttribute()] int y);
	}

	/// <summary>
	/// Single table separator. This declaration exposes only its type-setting method.
	/// </summary>
	[System.Runtime.InteropServices.ComImportAttribute()]
	[System.Runtime.InteropServices.GuidAttribute("8000100A-0000-1056-976E-008048D53AE3")]
	[System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
	public interface ITableSeparator
	{
		/// <summary>
		/// In() is the short form of InAttribute. ComAliasName records the type library alias for
		/// the enum argument, which crosses as its integer value. Count is marked Optional with
		/// DefaultParameterValue 1 in metadata, so a client that leaves it out passes 1, meaning
		/// one separator from coord by the parameter's own name.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(4)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void SetType([System.Runtime.InteropServices.In()] int coord, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.ComAliasName("FREngine.TableSeparatorTypeEnum")] FREngine.TableSeparatorTypeEnum newType, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Optional()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(1)] int Count);
	}

	/// <summary>
	/// Separator collection. Item is the default member through DefaultMember and dispatch ID 0.
	/// </summary>
	[System.Runtime.InteropServices.ComImportAttribute()]
	[System.Runtime.InteropServices.GuidAttribute("80001009-0000-1056-976E-008048D53AE3")]
	[System.Reflection.DefaultMemberAttribute("Item")]
	[System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
	public interface ITableSeparators
	{
		/// <summary>
		/// Returns the separator at the index as a TableSeparator wrapper.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(0)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
		FREngine.TableSeparator Item([System.Runtime.InteropServices.In()] int Index);

		/// <summary>
		/// Adds a separator at the given position and returns an int. Callers should use that
		/// returned value rather than assume where the new entry landed.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(4)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		int Add([System.Runtime.InteropServices.InAttribute()] int Position);

		/// <summary>
		/// Removes by index, not by position; Add takes a position while Remove takes an index.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(5)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void Remove([System.Runtime.InteropServices.InAttribute()] int Index);
	}

	/// <summary>
	/// Text object whose locations are addressed as a paragraph index plus a position within that
	/// paragraph. Ranges use a from pair and a to pair.
	/// </summary>
	[System.Runtime.InteropServices.ComImportAttribute()]
	[System.Runtime.InteropServices.GuidAttribute("80001012-0000-1056-976E-008048D53AE3")]
	[System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
	public interface IText
	{
		/// <summary>
		/// Inserts another Text object at the location given by Paragraph and pos. The inserted
		/// Text crosses In as an interface pointer, so the caller keeps its reference to it.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(8)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void Insert([System.Runtime.InteropServices.InAttribute()] int Paragraph, [System.Runtime.InteropServices.InAttribute()] int pos, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.Text Text);

		/// <summary>
		/// Adds the given Text at the end, without a paragraph or position argument.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(9)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void Append([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.Text Text);

		/// <summary>
		/// Breaks the paragraph at the given location, using the same Paragraph and pos addressing
		/// as Insert.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(10)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void InsertParagraphBreak([System.Runtime.InteropServices.InAttribute()] int Paragraph, [System.Runtime.InteropServices.InAttribute()] int pos);

		/// <summary>
		/// Adds one empty paragraph at the end.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(11)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void AppendEmptyParagraph();

		/// <summary>
		/// Removes the range from (FromParagraph, FromPos) to (ToParagraph, ToPos), using the same
		/// four-int form as GetRange. Remove(0, 0, 0, 5) names a range in the first paragraph from
		/// position 0 to 5.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(12)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void Remove([System.Runtime.InteropServices.InAttribute()] int FromParagraph, [System.Runtime.InteropServices.InAttribute()] int FromPos, [System.Runtime.InteropServices.InAttribute()] int ToParagraph, [System.Runtime.InteropServices.InAttribute()] int ToPos);

		/// <summary>
		/// Clears the whole text in one call, instead of passing a range to Remove.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(13)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void RemoveAll();

		/// <summary>
		/// TopPart and BottomPart are In/Out interface refs, so the callee can replace the
		/// references the caller passed in. After the call, read the two halves from the caller's
		/// variables, not from whatever objects were passed in.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(14)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void SeparateHorz([System.Runtime.InteropServices.InAttribute()] int Separator, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.OutAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] ref FREngine.Text TopPart, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.OutAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] ref FREngine.Text BottomPart);

		/// <summary>
		/// Same In/Out ref pattern as SeparateHorz, with LeftPart and RightPart receiving the two
		/// sides.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(15)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void SeparateVert([System.Runtime.InteropServices.InAttribute()] int Separator, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.OutAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] ref FREngine.Text LeftPart, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.OutAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] ref FREngine.Text RightPart);

		/// <summary>
		/// Returns a new Text wrapper for the range named by the two paragraph and position pairs.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(16)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
		FREngine.Text GetRange([System.Runtime.InteropServices.InAttribute()] int FromParagraph, [System.Runtime.InteropServices.InAttribute()] int FromPos, [System.Runtime.InteropServices.InAttribute()] int ToParagraph, [System.Runtime.InteropServices.InAttribute()] int ToPos);

		/// <summary>
		/// Takes no arguments and returns nothing; it works on this text object as a whole.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(17)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void DiscardRectangles();

		/// <summary>
		/// Takes no arguments and returns nothing; like DiscardRectangles it works on the whole
		/// text object.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(18)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void DiscardExtendedRecAttributes();

		/// <summary>
		/// Copies from another Text passed In as an interface pointer.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(19)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void CopyFrom([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.Text From);

		/// <summary>
		/// Saves this text to the path passed as a BSTR.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(20)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void SaveToFile([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path);

		/// <summary>
		/// Loads text from the path into this object.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(21)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void LoadFromFile([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path);

		/// <summary>
		/// Returns the saved memory value as a raw 32-bit int.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(22)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		int SaveToMemory();

		/// <summary>
		/// Takes the int value as produced by SaveToMemory.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(23)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void LoadFromMemory([System.Runtime.InteropServices.InAttribute()] int HGlobal);
		Paragraphs Paragraphs { get; }
	}

	/// <summary>
	/// Export parameter object with the shared CopyFrom, file and memory persistence members, here
	/// under dispatch IDs 13 to 17.
	/// </summary>
	[System.Runtime.InteropServices.ComImportAttribute()]
	[System.Runtime.InteropServices.GuidAttribute("8000102A-0000-1056-976E-008048D53AE3")]
	[System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
	public interface ITextExportParams
	{
		/// <summary>
		/// Copies settings from another TextExportParams passed In.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(13)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void CopyFrom([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.TextExportParams From);

		/// <summary>
		/// Saves the settings to the BSTR path.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(14)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void SaveToFile([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path);

		/// <summary>
		/// Loads settings from the BSTR path, replacing the current ones.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(15)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void LoadFromFile([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path);

		/// <summary>
		/// Returns the memory value as a 32-bit int.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(16)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		int SaveToMemory();

		/// <summary>
		/// Loads from the int value SaveToMemory returns.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(17)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void LoadFromMemory([System.Runtime.InteropServices.InAttribute()] int HGlobal);
	}

	/// <summary>
	/// Language object with a named user-property store plus the shared persistence members.
	/// </summary>
	[System.Runtime.InteropServices.ComImportAttribute()]
	[System.Runtime.InteropServices.GuidAttribute("8000100D-0000-1056-976E-008048D53AE3")]
	[System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
	public interface ITextLanguage
	{
		/// <summary>
		/// SpecialName together with the get_ prefix, sharing dispatch ID 10 with set_UserProperty,
		/// makes this pair the accessors of one named property in the type library. C# callers
		/// invoke them as ordinary methods. The return value is marshaled as a VARIANT and unboxed
		/// into object.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(10)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[System.Runtime.CompilerServices.SpecialNameAttribute()]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
		object get_UserProperty([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Name);

		/// <summary>
		/// Result is marshaled as a VARIANT, so its runtime type decides the variant type: passing
		/// an int 5 crosses as VT_I4 holding 5, and a string crosses as VT_BSTR. The Name argument
		/// selects which property is set.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(10)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[System.Runtime.CompilerServices.SpecialNameAttribute()]
		void set_UserProperty([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Name, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Result);

		/// <summary>
		/// Copies from another TextLanguage passed In.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(11)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void CopyFrom([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.TextLanguage From);

		/// <summary>
		/// Saves to the BSTR path.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(12)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void SaveToFile([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path);

		/// <summary>
		/// Loads from the BSTR path.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(13)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void LoadFromFile([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path);

		/// <summary>
		/// Returns the memory value as a 32-bit int.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(14)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		int SaveToMemory();

		/// <summary>
		/// Takes the int produced by SaveToMemory.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(15)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void LoadFromMemory([System.Runtime.InteropServices.InAttribute()] int HGlobal);
	}

	/// <summary>
	/// Word interface exposing only its recognition variants.
	/// </summary>
	[System.Runtime.InteropServices.ComImportAttribute()]
	[System.Runtime.InteropServices.GuidAttribute("8000107C-0000-1056-976E-008048D53AE3")]
	[System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
	public interface IWord
	{
		/// <summary>
		/// Returns the variants collection as an interface wrapper. The collection's Item then
		/// gives single variants.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(4)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
		FREngine.WordRecognitionVariants GetWordRecognitionVariants();
	}

	/// <summary>
	/// Single recognition variant.
	/// </summary>
	[System.Runtime.InteropServices.ComImportAttribute()]
	[System.Runtime.InteropServices.GuidAttribute("80001069-0000-1056-976E-008048D53AE3")]
	[System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
	public interface IWordRecognitionVariant
	{
		/// <summary>
		/// Result is an In-only interface pointer and the method returns void, so the call cannot
		/// hand back a new object. The caller must create the CharParams first, and the call works
		/// on that object. pos selects the character.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(3)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void GetCharParams([System.Runtime.InteropServices.InAttribute()] int pos, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.CharParams Result);
	}

	/// <summary>
	/// Variant collection. It has no DefaultMember attribute and its Item uses dispatch ID 3, not
	/// 0, so late-bound default-member indexing does not apply here.
	/// </summary>
	[System.Runtime.InteropServices.ComImportAttribute()]
	[System.Runtime.InteropServices.GuidAttribute("8000106A-0000-1056-976E-008048D53AE3")]
	[System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
	public interface IWordRecognitionVariants
	{
		/// <summary>
		/// Returns the variant at the index as a WordRecognitionVariant wrapper.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(3)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
		FREngine.WordRecognitionVariant Item([System.Runtime.InteropServices.InAttribute()] int Index);
	}

	/// <summary>
	/// Word collection. Like the variants collection, Item has dispatch ID 3 and no default member.
	/// </summary>
	[System.Runtime.InteropServices.ComImportAttribute()]
	[System.Runtime.InteropServices.GuidAttribute("8000107D-0000-1056-976E-008048D53AE3")]
	[System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
	public interface IWords
	{
		/// <summary>
		/// Returns the word at the index as a Word wrapper. GetWordRecognitionVariants can then be
		/// called on it.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(3)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
		FREngine.Word Item([System.Runtime.InteropServices.InAttribute()] int Index);
	}

	/// <summary>
	/// Export parameter object with the shared persistence members under dispatch IDs 6 to 10.
	/// </summary>
	[System.Runtime.InteropServices.ComImportAttribute()]
	[System.Runtime.InteropServices.GuidAttribute("8000102B-0000-1056-976E-008048D53AE3")]
	[System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
	public interface IXLExportParams
	{
		/// <summary>
		/// Copies settings from another XLExportParams passed In.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(6)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void CopyFrom([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.XLExportParams From);

		/// <summary>
		/// Saves the settings to the BSTR path.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(7)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void SaveToFile([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path);

		/// <summary>
		/// Loads settings from the BSTR path.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(8)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void LoadFromFile([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path);

		/// <summary>
		/// Returns the memory value as a 32-bit int.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(9)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		int SaveToMemory();

		/// <summary>
		/// Takes the int produced by SaveToMemory.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(10)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void LoadFromMemory([System.Runtime.InteropServices.InAttribute()] int HGlobal);
	}

	/// <summary>
	/// Export parameter object with the shared persistence members under dispatch IDs 3 to 7.
	/// </summary>
	[System.Runtime.InteropServices.ComImportAttribute()]
	[System.Runtime.InteropServices.GuidAttribute("80001050-0000-1056-976E-008048D53AE3")]
	[System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
	public interface IXMLExportParams
	{
		/// <summary>
		/// Copies settings from another XMLExportParams passed In.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(3)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void CopyFrom([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] FREngine.XMLExportParams From);

		/// <summary>
		/// Saves the settings to the BSTR path.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(4)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void SaveToFile([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path);

		/// <summary>
		/// Loads settings from the BSTR path.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(5)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void LoadFromFile([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Path);

		/// <summary>
		/// Returns the memory value as a 32-bit int.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(6)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		int SaveToMemory();

		/// <summary>
		/// Takes the int produced by SaveToMemory.
		/// </summary>
		[System.Runtime.InteropServices.DispIdAttribute(7)]
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void LoadFromMemory([System.Runtime.InteropServices.InAttribute()] int HGlobal);
	}

	/// <summary>
	/// Each member has an explicit value because enums cross COM calls as their integers.
	/// Renumbering or reordering them would change what the other side receives.
	/// </summary>
	public enum ImageColorTypeEnum
	{
		/// <summary>
		/// Value 0, so it is also what a default-initialized ImageColorTypeEnum holds.
		/// </summary>
		ICT_BlackWhite = 0,
		/// <summary>
		/// Value 1 on the COM side.
		/// </summary>
		ICT_Gray = 1,
		/// <summary>
		/// Value 2 on the COM side.
		/// </summary>
		ICT_Color = 2,
	}

	/// <summary>
	/// Explicit values so each member maps to a fixed integer across COM calls.
	/// </summary>
	public enum ImageCompressionEnum
	{
		/// <summary>
		/// Value 0, and the default for an uninitialized ImageCompressionEnum.
		/// </summary>
		IC_JpegLossy = 0,
		/// <summary>
		/// Value 1 on the COM side.
		/// </summary>
		IC_TORLATIXLossless = 1,
		/// <summary>
		/// Value 2 on the COM side.
		/// </summary>
		IC_Uncompressed = 2,
	}
}

#pragma warning restore 1591
