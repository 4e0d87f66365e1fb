/*
 * Opaque 16-byte native struct marked unsafe; its long covers the first half.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 16)]
[UnsafeValueType]
internal struct __std_type_info_data
{
	private long data;
}
