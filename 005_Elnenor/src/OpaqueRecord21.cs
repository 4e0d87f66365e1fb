/*
 * Opaque 20-byte native block; a single int declares only its first four bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 20)]
internal struct OpaqueRecord21
{
	private int data;
}
