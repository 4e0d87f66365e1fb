/*
 * Opaque 28-byte native block; its one int covers just the leading four bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
internal struct OpaqueRecord26
{
	private int data;
}
