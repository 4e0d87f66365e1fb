using System;
using System.Runtime.InteropServices;

using boost.detail.function;

/// <summary>
/// The native functions that Module1's helpers call, written in C#. Like the rest of the part they
/// keep pointers in 4-byte words, as the 32-bit build did.
/// </summary>
partial class Module1
{

/// <summary>
/// Copies a boost::function: its manager word and the functor kept in its buffer. The functors of
/// this part are bound forwarder pointers, which copy as they are.
/// </summary>
internal static unsafe void CopyFunction(boost.mv* self, boost.mv* source)
{
  *self = *source;
}

/// <summary>
/// Manager of the bound progress forwarder. The functor (member pointer and forwarder pointer)
/// lives in the buffer itself: clone and move copy it, destroy has nothing to free, and the type
/// queries get the functor's address.
/// </summary>
internal static unsafe void ManageProgressFunctor(function_buffer* in_buffer, function_buffer* out_buffer, functor_manager_operation_type op)
{
  switch (op) {
    case functor_manager_operation_type.clone_functor_tag:
    case functor_manager_operation_type.move_functor_tag:
      *out_buffer = *in_buffer;
      break;
    case functor_manager_operation_type.destroy_functor_tag:
      break;
    default:
      *((int *) out_buffer) = (int) in_buffer;
      break;
  }
}

/// <summary>
/// Manager of the bound key frame forwarder; its functor has the same shape as the progress one.
/// </summary>
internal static unsafe void ManageKeyFrameFunctor(function_buffer* in_buffer, function_buffer* out_buffer, functor_manager_operation_type op)
{
  Module1.ManageProgressFunctor(in_buffer, out_buffer, op);
}

/// <summary>
/// A default iterator belongs to no container and points nowhere.
/// </summary>
internal static unsafe void ClearIterator(std.ov.const_iterator* self)
{
  *((int *) self) = 0;
  *((int *) self + 1) = 0;
}

/// <summary>
/// Moves a vector iterator by _Off elements of 28 bytes. The iterator must belong to a vector (its
/// container word is the proxy, whose word 0 points back at the vector) and stay within [first, last].
/// </summary>
internal static unsafe void MoveIterator(std.oi* self, int _Off)
{
  int container = *((int *) self);
  if (container == 0) {
    Module1._invalid_parameter_noinfo();
  }

  int* vector = (int *) *((int *) container);
  int position = *((int *) self + 1) + _Off * 28;
  if ((uint) position < (uint) vector[3] || (uint) vector[4] < (uint) position) {
    Module1._invalid_parameter_noinfo();
  }

  *((int *) self + 1) = position;
}

/// <summary>
/// Destructor of the retrieval forwarder: frees the handler's handle (word 0) and the sender's
/// (word 5), and clears both slots.
/// </summary>
internal static unsafe void Destruct(Elnenor.Media.Digest.Video.CRetrievalForwarder* self)
{
  foreach (int slot in new[] { 0, 5 }) {
    int handle = *((int *) self + slot);
    if (handle != 0) {
      ((GCHandle) new IntPtr(handle)).Free();
      *((int *) self + slot) = 0;
    }
  }
}

/// <summary>
/// Destroys the owner of the indexer's impl: the impl is freed and the owner left empty.
/// </summary>
internal static unsafe void Destruct(boost.od* self)
{
  Module1.delete((void*) Module1.Impl(self));
  *((int *) self) = 0;
}

/// <summary>
/// Destroys the owner of the still capturer's impl the same way.
/// </summary>
internal static unsafe void Destruct(boost.of* self)
{
  Module1.delete((void*) Module1.Impl(self));
  *((int *) self) = 0;
}

/// <summary>
/// oh holds no handle or block of its own that is known here, so its destructor frees nothing;
/// Destroy releases its storage.
/// </summary>
internal static unsafe void Destruct(Elnenor.Media.Digest.Video.oh* self)
{
}

/// <summary>
/// A vector asked for more than MaxSize elements.
/// </summary>
internal static void ThrowVectorTooLong()
{
  throw new InvalidOperationException("vector<T> too long");
}

internal static unsafe std.fq* Allocate(std.pm* self, uint _Count)
{
  return (std.fq*) Module1.@new(_Count * 28u);
}

/// <summary>
/// Destroys one 28-byte element, a string: word 0 its iterator proxy, words 1 to 4 its 16-byte
/// buffer (or, from a capacity of 16 on, the pointer to its heap block in word 1), word 5 its size
/// and word 6 its capacity.
/// </summary>
internal static unsafe void Destruct(std.fq* self)
{
  int* s = (int *) self;
  if (s[6] >= 16) {
    Module1.delete((void*) s[1]);
  }

  s[5] = 0;
  s[6] = 15;
  Module1.delete((void*) s[0]);
  s[0] = 0;
}

/// <summary>
/// Erases every node of the list whose head node is at word 5 (links: next at byte 0, previous at
/// byte 4), leaving the head linked to itself and the count (word 6) at 0.
/// </summary>
internal static unsafe void ClearList(std.os* self)
{
  int head = *((int *) self + 5);
  int node = *((int *) head);
  while (node != head) {
    int next = *((int *) node);
    Module1.delete((void*) node);
    node = next;
  }

  *((int *) head) = head;
  *((int *) head + 1) = head;
  *((int *) self + 6) = 0;
}

/// <summary>
/// The C runtime's answer to a bad argument (an iterator of another container, a position out of
/// range): the call does not go on.
/// </summary>
internal static void _invalid_parameter_noinfo()
{
  throw new ArgumentException("Invalid parameter passed to a C runtime function.");
}

internal static unsafe void* @new(uint size)
{
  return (void*) Marshal.AllocHGlobal(new IntPtr((long) size));
}

internal static unsafe void delete(void* block)
{
  if (block != null) {
    Marshal.FreeHGlobal((IntPtr) block);
  }
}

/// <summary>
/// Placement delete: the block belongs to whoever placed the object in it, so nothing is freed.
/// </summary>
internal static unsafe void delete(void* block, void* place)
{
}
}
