/*
 * Opaque 36-byte native block; its one int covers just the leading four bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
internal struct OpaqueRecord27
{
	private int data;
}
