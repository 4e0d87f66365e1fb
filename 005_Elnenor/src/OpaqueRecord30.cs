/*
 * Opaque 12-byte native block; its one int covers just the leading four bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct OpaqueRecord30
{
	private int data;
}
