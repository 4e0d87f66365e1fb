/*
 * Opaque 28-byte native block; a single int declares only its first four bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 28)]
internal struct OpaqueRecord22
{
	private int data;
}
