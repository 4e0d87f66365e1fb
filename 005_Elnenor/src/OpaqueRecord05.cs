/*
 * Opaque 39-byte native block marked unsafe; one long declares its first eight bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 39)]
[UnsafeValueType]
internal struct OpaqueRecord05
{
	private long data;
}
