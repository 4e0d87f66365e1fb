/*
 * Opaque 16-byte native descriptor holding five 4-byte explicit-layout parts, each with an int at
 * offset 0 and a nested 4-byte struct whose short covers its first two bytes; the outer type
 * declares only its leading eight bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct _EVENT_DATA_DESCRIPTOR
{
	/// <summary>
	/// Explicit layout pins the int at offset 0, so it fills the 4-byte size exactly.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 4)]
	[NativeCppClass]
	internal struct EventPartIntE
	{
		/// <summary>
		/// Size 4 pads the 2-byte short out to the full width of the enclosing part.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Size = 4)]
		[NativeCppClass]
		internal struct EventPartShortE
		{
			private short value;
		}

		[FieldOffset(0)]
		private int value;
	}

	[StructLayout(LayoutKind.Explicit, Size = 4)]
	[NativeCppClass]
	internal struct EventPartIntA
	{
		[StructLayout(LayoutKind.Sequential, Size = 4)]
		[NativeCppClass]
		internal struct EventPartShortA
		{
			private short value;
		}

		[FieldOffset(0)]
		private int value;
	}

	[StructLayout(LayoutKind.Explicit, Size = 4)]
	[NativeCppClass]
	internal struct EventPartIntC
	{
		[FieldOffset(0)]
		private int value;

		[NativeCppClass]
		[StructLayout(LayoutKind.Sequential, Size = 4)]
		internal struct EventPartShortC
		{
			private short value;
		}
	}

	[NativeCppClass]
	[StructLayout(LayoutKind.Explicit, Size = 4)]
	internal struct EventPartIntD
	{
		[StructLayout(LayoutKind.Sequential, Size = 4)]
		[NativeCppClass]
		internal struct EventPartShortD
		{
			private short value;
		}

		[FieldOffset(0)]
		private int value;
	}

	[NativeCppClass]
	[StructLayout(LayoutKind.Explicit, Size = 4)]
	internal struct EventPartIntB
	{
		[NativeCppClass]
		[StructLayout(LayoutKind.Sequential, Size = 4)]
		internal struct EventPartShortB
		{
			private short value;
		}

		[FieldOffset(0)]
		private int value;
	}

	/// <summary>
	/// Nested types take no space, so this long is the outer struct's only instance field.
	/// </summary>
	private long data;
}
