/*
 * Opaque 16-byte native struct; one long field declares its first half.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct _Collvec
{
	private long data;
}
