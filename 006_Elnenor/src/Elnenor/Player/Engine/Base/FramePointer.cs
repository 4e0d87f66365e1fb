using System;
using System.Runtime.InteropServices;

namespace Elnenor.Player.Engine.Base
{
	/// <summary>
	/// The bytes of one video frame: either the native memory itself, valid while the source holds
	/// the frame, or, made with From, a copy of it.
	/// </summary>
	internal class FramePointer
	{
		public FramePointer(int size, IntPtr data)
		{
			Size = size;
			Data = data;
		}

		public int Size { get; }

		public IntPtr Data { get; }

		/// <summary>
		/// The copy made by From; null when the frame wraps native memory.
		/// </summary>
		public byte[] Bytes { get; private set; }

		public static FramePointer From(int size, IntPtr data)
		{
			var bytes = new byte[size];
			if (data != IntPtr.Zero)
				Marshal.Copy(data, bytes, 0, size);
			return new FramePointer(size, IntPtr.Zero) { Bytes = bytes };
		}
	}
}
