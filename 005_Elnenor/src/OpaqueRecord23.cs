/*
 * Opaque 44-byte native block; a single int declares only its first four bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 44)]
internal struct OpaqueRecord23
{
	private int data;
}
