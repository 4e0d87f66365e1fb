/*
 * Opaque 66-byte native block marked unsafe; one long declares its first eight bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 66)]
[NativeCppClass]
internal struct OpaqueRecord20
{
	private long data;
}
