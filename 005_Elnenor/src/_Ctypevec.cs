/*
 * Opaque 32-byte native struct; one long field declares its first eight bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct _Ctypevec
{
	private long data;
}
