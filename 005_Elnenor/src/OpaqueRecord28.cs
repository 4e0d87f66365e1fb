/*
 * Opaque 44-byte native block; its one int covers just the leading four bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 44)]
[NativeCppClass]
internal struct OpaqueRecord28
{
	private int data;
}
