/*
 * Opaque 52-byte native block; a single int declares only its first four bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 52)]
[NativeCppClass]
internal struct OpaqueRecord24
{
	private int data;
}
