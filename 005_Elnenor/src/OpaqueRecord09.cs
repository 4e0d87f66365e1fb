/*
 * Opaque 43-byte native block marked unsafe; one long declares its first eight bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 43)]
[NativeCppClass]
internal struct OpaqueRecord09
{
	private long data;
}
