/*
 * Mirrors Windows access-control entry layouts for interop. The two object entry structs are
 * sequential, and ACE overlays three views at offset zero.
 */
using System;
using System.Runtime.InteropServices;

namespace Elnenor.Win32.Security;

[StructLayout(LayoutKind.Sequential)]
public struct ACCESS_ALLOWED_OBJECT_ACE
{
	public ACE_HEADER Header;
	public AccessMask Mask;
	public uint Flags;
	public Guid ObjectType;
	public Guid InheritedObjectType;
	/// <summary>
	/// The variable-length SID begins at this field and continues past the struct's declared end in
	/// memory.
	/// </summary>
	public uint SidStart;
}

[StructLayout(LayoutKind.Sequential)]
public struct ACCESS_DENIED_OBJECT_ACE
{
	public ACE_HEADER Header;
	public AccessMask Mask;
	public uint Flags;
	public Guid ObjectType;
	public Guid InheritedObjectType;
	public uint SidStart;
}

[StructLayout(LayoutKind.Explicit)]
public struct ACE
{
	/// <summary>
	/// All three views share the header bytes, so the header's type decides which overlapping view
	/// applies.
	/// </summary>
	[FieldOffset(0)] public ACE_HEADER Header;
	[FieldOffset(0)] public ACCESS_ALLOWED_ACE AccessAllowed;
	[FieldOffset(0)] public ACCESS_DENIED_ACE AccessDenied;
}
