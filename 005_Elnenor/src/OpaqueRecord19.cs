/*
 * Opaque 56-byte native block marked unsafe; one long declares its first eight bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 56)]
[UnsafeValueType]
internal struct OpaqueRecord19
{
	private long data;
}
