/*
 * Opaque 42-byte native block marked unsafe; one long declares its first eight bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 42)]
[NativeCppClass]
internal struct OpaqueRecord08
{
	private long data;
}
