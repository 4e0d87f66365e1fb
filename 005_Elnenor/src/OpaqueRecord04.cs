/*
 * Opaque 38-byte native block marked unsafe; one long declares its first eight bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 38)]
[NativeCppClass]
internal struct OpaqueRecord04
{
	private long data;
}
