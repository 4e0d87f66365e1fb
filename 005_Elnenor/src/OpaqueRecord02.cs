/*
 * Opaque 36-byte native block marked unsafe; one long declares its first eight bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 36)]
internal struct OpaqueRecord02
{
	private long data;
}
