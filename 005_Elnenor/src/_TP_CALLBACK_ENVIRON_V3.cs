/*
 * Opaque 72-byte native struct; a single long declares its first eight bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 72)]
internal struct _TP_CALLBACK_ENVIRON_V3
{
	private long data;
}
