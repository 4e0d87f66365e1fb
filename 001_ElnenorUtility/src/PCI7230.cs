/*
 * Wraps a native card object, held through an unmanaged pointer, and forwards card opening, output
 * writes and input reads to Module1 functions. The constructor builds the native object with a
 * function pointer to a delegate for InputStateChanged, so native input changes raise
 * OnInputState. Dispose or the finalizer releases the card and deletes the native object, then
 * nulls the pointer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Elnenor.Utility
{
	public class PCI7230 : IDisposable
	{
		private InputStateChange m_OnInputState;

		private unsafe pci7230_impl* m_impl_p;

		private InputStateCallback m_InputStateCallback;

		private GCHandle m_gchStateCallback;

		/// <summary>
		/// Creates the native object with a function pointer to InputStateChanged, so that the card's
		/// input changes raise OnInputState.
		/// </summary>
		public unsafe PCI7230()
		{
			m_InputStateCallback = new InputStateCallback(InputStateChanged);
			// The handle keeps the delegate reachable, so the function pointer held by native code
			// stays valid until ReleaseManaged frees it.
			m_gchStateCallback = GCHandle.Alloc(m_InputStateCallback);
			pci7230_impl* ptr = (pci7230_impl*)Module1.@new((ulong)sizeof(pci7230_impl));
			m_impl_p = Module1.Construct(ptr, Marshal.GetFunctionPointerForDelegate(m_InputStateCallback));
		}

		~PCI7230()
		{
			// The finalizer path releases only the native object and leaves the delegate handle
			// alone.
			Dispose(false);
		}

		private unsafe void ReleaseManaged()
		{
			if (m_gchStateCallback.IsAllocated)
			{
				m_gchStateCallback.Free();
			}
			pci7230_impl* impl = m_impl_p;
			if (impl != null)
			{
				pci7230_impl* ptr = impl;
				Module1.ReleaseCard(ptr);
				Module1.delete(ptr);
				// Nulling the pointer makes any later release call skip the release and delete.
				m_impl_p = null;
			}
		}

		private unsafe void ReleaseUnmanaged()
		{
			pci7230_impl* impl = m_impl_p;
			if (impl != null)
			{
				pci7230_impl* ptr = impl;
				Module1.ReleaseCard(ptr);
				Module1.delete(ptr);
				m_impl_p = null;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool InitCard(short CardIdx)
		{
			return Module1.OpenCard(m_impl_p, (ushort)CardIdx);
		}

		public unsafe ushort Output
		{
			set
			{
				Module1.WriteOutput(m_impl_p, value);
			}
		}

		public unsafe ushort Input => Module1.ReadInput(m_impl_p);

		public void InputStateChanged(ushort NewState)
		{
			m_OnInputState?.Invoke(NewState);
		}

		public event InputStateChange OnInputState
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				// Synchronized accessors lock the instance, so a concurrent add and remove cannot
				// drop a subscriber.
				m_OnInputState = (InputStateChange)Delegate.Combine(m_OnInputState, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_OnInputState = (InputStateChange)Delegate.Remove(m_OnInputState, value);
			}
		}

		[SpecialName]
		protected void raise_OnInputState(ushort newState)
		{
			m_OnInputState?.Invoke(newState);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				// ReleaseManaged already frees the native object, so the return keeps
				// ReleaseUnmanaged from running as well.
				ReleaseManaged();
				return;
			}
			ReleaseUnmanaged();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
