/*
 * Opaque 44-byte native struct marked unsafe; one int declares its first four bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 44)]
internal struct _Cvtvec
{
	private int data;
}
