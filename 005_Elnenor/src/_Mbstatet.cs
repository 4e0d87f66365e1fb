/*
 * Opaque 8-byte native struct; a single int declares its first four bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct _Mbstatet
{
	private int data;
}
