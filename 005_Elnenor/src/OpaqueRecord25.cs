/*
 * Opaque 20-byte native block; its one int covers just the leading four bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct OpaqueRecord25
{
	private int data;
}
