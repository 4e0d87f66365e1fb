/*
 * Opaque 40-byte native block marked unsafe; one long declares its first eight bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
internal struct OpaqueRecord06
{
	private long data;
}
