/*
 * Owns one natively allocated 16-byte renderer object through a raw pointer. The constructor
 * allocates the block, runs Construct on it and stores the result. NumberOfChannels passes the
 * pointer to GetChannels. Dispose goes through FreeRenderer, which frees the framebuffer, then
 * deletes the block and clears the pointer, so a second disposal finds null and does nothing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

namespace Elnenor
{
	public partial class LTCRenderer : IDisposable
	{
		private unsafe elnenor.source.ltc.ltc_renderer* renderer_;

		private int fr_num_;

		private int fr_den_;

		public unsafe LTCRenderer()
		{
			renderer_ = null;
			fr_num_ = 0;
			fr_den_ = 0;
			// A null allocation skips Construct and leaves renderer_ null.
			elnenor.source.ltc.ltc_renderer* ptr = (elnenor.source.ltc.ltc_renderer*)Module1.@new(16uL);
			bool flag = false;
			elnenor.source.ltc.ltc_renderer* result;
			try
			{
				if (ptr != null)
				{
					result = Module1.Construct(ptr);
					flag = true;
				}
				else
				{
					result = null;
					flag = true;
				}
			}
			finally
			{
				// flag stays false only if Construct threw, so the block is released instead of leaked.
				if (!flag)
				{
					Module1.delete(ptr, 16uL);
				}
			}
			renderer_ = result;
			GC.KeepAlive(this);
		}

		private unsafe void FreeRenderer()
		{
			elnenor.source.ltc.ltc_renderer* ptr;
			elnenor.source.ltc.ltc_renderer* ptr2 = renderer_;
			if (ptr2 != null)
			{
				ptr = ptr2;
				Module1.FreeFramebuffer(ptr);
				Module1.delete(ptr, 16uL);
				renderer_ = null;
			}
		}

		public unsafe int NumberOfChannels
		{
			get
			{
				byte result = Module1.GetChannels(renderer_);
				// KeepAlive keeps this object, and so its pointer, from being collected while the
				// native call runs.
				GC.KeepAlive(this);
				return result;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (!disposing)
			{
				FreeRenderer();
				return;
			}
			if (this.renderer_ != null)
			{
				FreeRenderer();
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
}
