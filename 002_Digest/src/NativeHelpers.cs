/*
 * Helpers that read and write native object layouts one 32-bit word at a time through int
 * pointers, serving delegate handles, functor managers and list, tree and vector iterators.
 * Iterators keep their container word at word 0 and their position at word 1, and the comparison
 * helpers require a non-zero, matching container word before they compare positions. The vector
 * keeps its first, last and end pointers in words 3, 4 and 5, with elements spaced 28 bytes apart:
 * Buy sets the pointers, Begin, End, Size and Capacity read them, and Tidy destroys the elements
 * and frees the block. Delegate handles made by CreateHandle stay allocated until FreeHandle
 * releases them, and proxy blocks made by AllocateProxy are released through FreeProxy.
 */
using System;

using boost;
using std;
using Elnenor.Media.Digest;
using Elnenor.Media.Digest.Video;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.CompilerServices;
using System.Drawing;


partial class Module1
{

internal static unsafe void VisitEach(boost.signals.detail.bound_objects_visitor* visitor, boost._bi.dj* t) 
{
}

internal static unsafe boost.signals.detail.value_tag GetTag(boost._bi.mp* self) 
{
  boost.signals.detail.value_tag tag = default(boost.signals.detail.value_tag);
  return (tag);
}

/// <summary>
/// The tag is not read, so the input pointer comes back unchanged.
/// </summary>
internal static unsafe boost._bi.mp* ResolveTarget(boost._bi.mp* function, boost.signals.detail.value_tag tag) 
{
  return (function);
}

/// <summary>
/// Same as ResolveTarget: the tag has no effect and the input pointer is returned.
/// </summary>
internal static unsafe boost._bi.mp* ResolveTargetCopy(boost._bi.mp* function, boost.signals.detail.value_tag tag) 
{
  return (function);
}

internal static unsafe void VisitEach(boost.signals.detail.bound_objects_visitor* visitor, boost._bi.mp* t) 
{
}

/// <summary>
/// The first word is zeroed before CopyFunction copies, so the copy starts from an empty state rather than
/// whatever the memory held.
/// </summary>
[System.Runtime.CompilerServices.SpecialName]
internal static unsafe boost.ms* CopyConstruct(boost.ms* self, boost.ms* source) 
{
  *((int *) self) = 0;
  // Both pointers are recast to mv, so a single copy routine serves the ms layout as well.
  Module1.CopyFunction((boost.mv*) self, (boost.mv*) source);
  return (self);
}

/// <summary>
/// Same zero-then-copy order as the ms overload: CopyFunction always gets a destination whose first
/// word is zero.
/// </summary>
[System.Runtime.CompilerServices.SpecialName]
internal static unsafe boost.mv* CopyConstruct(boost.mv* self, boost.mv* source) 
{
  *((int *) self) = 0;
  Module1.CopyFunction(self, source);
  return (self);
}

internal static unsafe void VisitEachWithTag(boost.signals.detail.bound_objects_visitor* visitor, boost._bi.dj* t, int rank) 
{
}

internal static unsafe void VisitEachWithTag(boost.signals.detail.bound_objects_visitor* visitor, boost._bi.mp* t, int rank) 
{
}

internal static unsafe void AcceptVisitor(boost._bi.dj* self, boost.signals.detail.bound_objects_visitor* visitor) 
{
}

internal static unsafe void AcceptVisitor(boost._bi.mp* self, boost.signals.detail.bound_objects_visitor* visitor) 
{
}

/// <summary>
/// Both tag overloads forward to ManageProgressFunctor, so the functor is managed the same way whichever tag type is
/// passed.
/// </summary>
internal static unsafe void ManageFirstFunctor(boost.detail.function.function_buffer* in_buffer, boost.detail.function.function_buffer* out_buffer, boost.detail.function.functor_manager_operation_type op, boost.detail.function.function_obj_tag tag) 
{
  Module1.ManageProgressFunctor(in_buffer, out_buffer, op);
}

/// <summary>
/// The tag is not used. All functor operations (chosen by op) go to the key-frame manager.
/// </summary>
internal static unsafe void ManageSecondFunctor(boost.detail.function.function_buffer* in_buffer, boost.detail.function.function_buffer* out_buffer, boost.detail.function.functor_manager_operation_type op, boost.detail.function.function_obj_tag tag) 
{
  Module1.ManageKeyFrameFunctor(in_buffer, out_buffer, op);
}

/// <summary>
/// This overload takes the other tag type but reaches the same progress manager as the
/// function_obj_tag overload.
/// </summary>
internal static unsafe void ManageFirstFunctor(boost.detail.function.function_buffer* in_buffer, boost.detail.function.function_buffer* out_buffer, boost.detail.function.functor_manager_operation_type op, boost.mpl.dk tag) 
{
  Module1.ManageProgressFunctor(in_buffer, out_buffer, op);
}

/// <summary>
/// Same target as the function_obj_tag overload of ManageSecondFunctor.
/// </summary>
internal static unsafe void ManageSecondFunctor(boost.detail.function.function_buffer* in_buffer, boost.detail.function.function_buffer* out_buffer, boost.detail.function.functor_manager_operation_type op, boost.mpl.dk tag) 
{
  Module1.ManageKeyFrameFunctor(in_buffer, out_buffer, op);
}

internal static unsafe void VisitEachWithTag(boost.signals.detail.bound_objects_visitor* visitor, boost._mfi.di* t, int rank) 
{
}

internal static unsafe void AcceptVisitor(boost._bi.dy* self, boost.signals.detail.bound_objects_visitor* visitor) 
{
}

internal static unsafe void VisitEachWithTag(boost.signals.detail.bound_objects_visitor* visitor, boost._mfi.mo* t, int rank) 
{
}

internal static unsafe void AcceptVisitor(boost._bi.nf* self, boost.signals.detail.bound_objects_visitor* visitor) 
{
}

/// <summary>
/// The address in value is written into self's first word. The int it points to is not read or
/// copied, so the caller must keep it alive while self uses it.
/// </summary>
internal static unsafe boost._bi.em* InitValue(boost._bi.em* self, int* value) 
{
  *((int *) self) = (int) value;
  return (self);
}

/// <summary>
/// Same as the int overload: only the event-args address is stored in the first word, not the args.
/// </summary>
internal static unsafe boost._bi.nm* InitValue(boost._bi.nm* self, Elnenor.Media.Digest.Video._SKeyFrameEventArgs* value) 
{
  *((int *) self) = (int) value;
  return (self);
}

internal static unsafe boost._bi.en* InitValue(boost._bi.en* self, int* value) 
{
  *((int *) self) = (int) value;
  return (self);
}

internal static unsafe boost._bi.nn* InitValue(boost._bi.nn* self, Elnenor.Media.Digest.Video._SKeyFrameEventArgs* value) 
{
  *((int *) self) = (int) value;
  return (self);
}

internal static unsafe void VisitEach(boost.signals.detail.bound_objects_visitor* visitor, boost._mfi.di* t) 
{
}

internal static unsafe void AcceptVisitor(boost._bi.ee* self, boost.signals.detail.bound_objects_visitor* visitor) 
{
}

internal static unsafe void VisitEach(boost.signals.detail.bound_objects_visitor* visitor, boost._mfi.mo* t) 
{
}

internal static unsafe void AcceptVisitor(boost._bi.ng* self, boost.signals.detail.bound_objects_visitor* visitor) 
{
}

/// <summary>
/// Returns the same pointer. AsConstReference below does the same.
/// </summary>
internal static unsafe boost.df* AsReference(boost.df* self) 
{
  return (self);
}

internal static unsafe boost.df* AsConstReference(boost.df* self) 
{
  return (self);
}

/// <summary>
/// rank is ignored and the function pointer is returned as given.
/// </summary>
internal static unsafe boost._mfi.di* GetFunction(boost._mfi.di* function, int rank) 
{
  return (function);
}

internal static unsafe boost._mfi.mo* GetFunction(boost._mfi.mo* function, int rank) 
{
  return (function);
}

internal static unsafe boost._bi.dj* PassThrough(boost._bi.dj* value) 
{
  return (value);
}

internal static unsafe void VisitEachRank(boost.signals.detail.bound_objects_visitor* visitor, boost._mfi.di* t, int rank) 
{
}

internal static unsafe void AcceptVisitor(boost._bi.ef* self, boost.signals.detail.bound_objects_visitor* visitor) 
{
}

internal static unsafe boost._bi.mp* PassThrough(boost._bi.mp* value) 
{
  return (value);
}

internal static unsafe void VisitEachRank(boost.signals.detail.bound_objects_visitor* visitor, boost._mfi.mo* t, int rank) 
{
}

internal static unsafe void AcceptVisitor(boost._bi.nh* self, boost.signals.detail.bound_objects_visitor* visitor) 
{
}

/// <summary>
/// self is not read. The forwarder pointer is taken to sit at the very start of value, so value's
/// address doubles as the address of that pointer.
/// </summary>
internal static unsafe Elnenor.Media.Digest.CProgressForwarder** GetForwarder(boost._bi.em* self, boost._bi.dh* value) 
{
  return (Elnenor.Media.Digest.CProgressForwarder**) value;
}

/// <summary>
/// Key-frame counterpart of the progress overload: self is ignored and value is reinterpreted.
/// </summary>
internal static unsafe Elnenor.Media.Digest.Video.CKeyFrameForwarder** GetForwarder(boost._bi.nm* self, boost._bi.mn* value) 
{
  return (Elnenor.Media.Digest.Video.CKeyFrameForwarder**) value;
}

/// <summary>
/// The single-argument form reinterprets self in the same way as the two-argument form reinterprets
/// value.
/// </summary>
internal static unsafe Elnenor.Media.Digest.CProgressForwarder** GetForwarder(boost._bi.dh* self) 
{
  return (Elnenor.Media.Digest.CProgressForwarder**) self;
}

internal static unsafe Elnenor.Media.Digest.Video.CKeyFrameForwarder** GetForwarder(boost._bi.mn* self) 
{
  return (Elnenor.Media.Digest.Video.CKeyFrameForwarder**) self;
}

internal static unsafe boost._bi.dj* Unwrap(boost._bi.dj* value, int rank) 
{
  return (value);
}

/// <summary>
/// Writes the address into word 0. LoadReference reads that word back, so storing p and then
/// loading gives p.
/// </summary>
internal static unsafe boost.detail.eq* StoreReference(boost.detail.eq* self, boost._bi.dj* value) 
{
  *((int *) self) = (int) value;
  return (self);
}

/// <summary>
/// Reads back exactly what StoreReference wrote. A slot never stored to yields whatever its first
/// word holds.
/// </summary>
internal static unsafe boost._bi.dj* LoadReference(boost.detail.eq* self) 
{
  return (boost._bi.dj*) *((int *) self);
}

internal static unsafe boost._bi.mp* Unwrap(boost._bi.mp* value, int rank) 
{
  return (value);
}

/// <summary>
/// Same store and load pair as the dj version, for mp pointers.
/// </summary>
internal static unsafe boost.detail.nq* StoreReference(boost.detail.nq* self, boost._bi.mp* value) 
{
  *((int *) self) = (int) value;
  return (self);
}

internal static unsafe boost._bi.mp* LoadReference(boost.detail.nq* self) 
{
  return (boost._bi.mp*) *((int *) self);
}

internal static unsafe void VisitEachUnwrapped(boost.signals.detail.bound_objects_visitor* visitor, boost._mfi.di* t, boost.signals.detail.dm tag) 
{
}

internal static unsafe void VisitEachWithTag(boost.signals.detail.bound_objects_visitor* visitor, boost._bi.dh* t, int rank) 
{
}

internal static unsafe void VisitEachUnwrapped(boost.signals.detail.bound_objects_visitor* visitor, boost._mfi.mo* t, boost.signals.detail.dm tag) 
{
}

internal static unsafe void VisitEachWithTag(boost.signals.detail.bound_objects_visitor* visitor, boost._bi.mn* t, int rank) 
{
}

/// <summary>
/// Same cast as the one-argument GetForwarder, so both give the same address for the same self.
/// </summary>
internal static unsafe Elnenor.Media.Digest.CProgressForwarder** GetForwarderPointer(boost._bi.dh* self) 
{
  return (Elnenor.Media.Digest.CProgressForwarder**) self;
}

internal static unsafe Elnenor.Media.Digest.Video.CKeyFrameForwarder** GetForwarderPointer(boost._bi.mn* self) 
{
  return (Elnenor.Media.Digest.Video.CKeyFrameForwarder**) self;
}

internal static unsafe boost._mfi.di* PassThrough(boost._mfi.di* value) 
{
  return (value);
}

internal static unsafe void VisitEachWithTag(boost.signals.detail.bound_objects_visitor* visitor, Elnenor.Media.Digest.CProgressForwarder** t, int rank) 
{
}

internal static unsafe boost._mfi.mo* PassThrough(boost._mfi.mo* value) 
{
  return (value);
}

internal static unsafe void VisitEachWithTag(boost.signals.detail.bound_objects_visitor* visitor, Elnenor.Media.Digest.Video.CKeyFrameForwarder** t, int rank) 
{
}

internal static unsafe boost._mfi.di* Unwrap(boost._mfi.di* value, int rank) 
{
  return (value);
}

/// <summary>
/// Same store and load pair, for member-function pointers.
/// </summary>
internal static unsafe boost.detail.es* StoreReference(boost.detail.es* self, boost._mfi.di* value) 
{
  *((int *) self) = (int) value;
  return (self);
}

internal static unsafe boost._mfi.di* LoadReference(boost.detail.es* self) 
{
  return (boost._mfi.di*) *((int *) self);
}

internal static unsafe boost._mfi.mo* Unwrap(boost._mfi.mo* value, int rank) 
{
  return (value);
}

internal static unsafe boost.detail.ns* StoreReference(boost.detail.ns* self, boost._mfi.mo* value) 
{
  *((int *) self) = (int) value;
  return (self);
}

internal static unsafe boost._mfi.mo* LoadReference(boost.detail.ns* self) 
{
  return (boost._mfi.mo*) *((int *) self);
}

internal static unsafe void VisitEach(boost.signals.detail.bound_objects_visitor* visitor, Elnenor.Media.Digest.CProgressForwarder** t) 
{
}

internal static unsafe void VisitEach(boost.signals.detail.bound_objects_visitor* visitor, Elnenor.Media.Digest.Video.CKeyFrameForwarder** t) 
{
}

internal static unsafe void VisitEachRank(boost.signals.detail.bound_objects_visitor* visitor, Elnenor.Media.Digest.CProgressForwarder** t, int rank) 
{
}

internal static unsafe void VisitEachRank(boost.signals.detail.bound_objects_visitor* visitor, Elnenor.Media.Digest.Video.CKeyFrameForwarder** t, int rank) 
{
}

internal static unsafe void VisitEachReference(boost.signals.detail.bound_objects_visitor* visitor, Elnenor.Media.Digest.CProgressForwarder** t, boost.signals.detail.dn tag) 
{
}

internal static unsafe void VisitEachReference(boost.signals.detail.bound_objects_visitor* visitor, Elnenor.Media.Digest.Video.CKeyFrameForwarder** t, boost.signals.detail.dn tag) 
{
}

internal static unsafe void RaiseRetrieval(Elnenor.Media.Digest.Video.CRetrievalForwarder* forwarder, Elnenor.Media.Digest.Video._SRetrieval* retrieval) 
{
  // Word 0 of the forwarder holds a GCHandle to the event handler. Casting a zero word to GCHandle
  // throws InvalidOperationException.
  GCHandle handlerHandle = (GCHandle) new IntPtr(*((int *) forwarder));
  // When the handler handle has no target, no event is raised and the sender handle is never read.
  if (handlerHandle.Target != null) 
  {
    // The sender comes from a second GCHandle at word 5, which is byte offset 20 of the forwarder.
    object sender = ((GCHandle) new IntPtr(*((int *) forwarder + 5))).Target;
    ((EventHandler<Elnenor.Media.Digest.Video.RetrievalEventArgs>) handlerHandle.Target).Invoke(sender, new Elnenor.Media.Digest.Video.RetrievalEventArgs(retrieval));
  }
}

/// <summary>
/// The begin iterator takes the container from word 0 and the position from word 6, the same word
/// that Head reads.
/// </summary>
internal static unsafe std.ov.const_iterator* Begin(std.ov* self, std.ov.const_iterator* result) 
{
  *((int *) result + 1) = *((int *) self + 6);
  *((int *) result) = *((int *) self);
  return (result);
}

/// <summary>
/// The element count is read straight from word 7 and is not computed.
/// </summary>
internal static unsafe uint Size(std.ov* self) 
{
  return (uint) *((int *) self + 7);
}

/// <summary>
/// For this list layout, the head pointer is at word 5 and the count at word 6, one word lower than
/// the ov layout.
/// </summary>
internal static unsafe std.om.oo* Begin(std.om* self, std.om.oo* result) 
{
  *((int *) result + 1) = *((int *) self + 5);
  *((int *) result) = *((int *) self);
  return (result);
}

internal static unsafe uint Size(std.om* self) 
{
  return (uint) *((int *) self + 6);
}

/// <summary>
/// Allocates a strong handle, so the delegate is kept alive until FreeHandle releases it. A null t
/// still gets a handle, and its Target is null.
/// </summary>
internal static unsafe msclr.pj* CreateHandle(msclr.pj* self, System.EventHandler<Elnenor.Media.Digest.Video.RetrievalEventArgs> t) 
{
  IntPtr handle = (IntPtr) GCHandle.Alloc((object) t);
  *((int *) self) = (int) handle.ToPointer();
  return (self);
}

/// <summary>
/// The handle is freed and the word is then zeroed, so the slot never keeps a freed handle value.
/// Calling it again casts zero and throws.
/// </summary>
[System.Diagnostics.DebuggerStepThrough]
internal static unsafe void FreeHandle(msclr.pj* self) 
{
  ((GCHandle) new IntPtr(*((int *) self))).Free();
  *((int *) self) = 0;
}

/// <summary>
/// Returns the handle's target as the delegate. GetHandlerValue below does exactly the same.
/// </summary>
internal static unsafe System.EventHandler<Elnenor.Media.Digest.Video.RetrievalEventArgs> GetHandler(msclr.pj* self) 
{
  return (EventHandler<Elnenor.Media.Digest.Video.RetrievalEventArgs>) ((GCHandle) new IntPtr(*((int *) self))).Target;
}

internal static unsafe System.EventHandler<Elnenor.Media.Digest.Video.RetrievalEventArgs> GetHandlerValue(msclr.pj* self) 
{
  return (EventHandler<Elnenor.Media.Digest.Video.RetrievalEventArgs>) ((GCHandle) new IntPtr(*((int *) self))).Target;
}

/// <summary>
/// All setup is delegated to ClearIterator, and the same pointer is returned.
/// </summary>
internal static unsafe std.ov.const_iterator* ConstructIterator(std.ov.const_iterator* self) 
{
  Module1.ClearIterator(self);
  return (self);
}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool AreNotEqual(std.ov.const_iterator* self, std.ov.const_iterator* _Right) 
{
  // Word 0 identifies the owning container. An unbound iterator (zero) or iterators from different
  // containers go to _invalid_parameter_noinfo.
  int container = *((int *) self);
  if (container == 0 || container != *((int *) _Right)) {
    Module1._invalid_parameter_noinfo();
  }

  // If that handler returns, positions are still compared word for word.
  return *((int *) self + 1) != *((int *) _Right + 1);
}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool AreNotEqual(std.om.oo* self, std.om.oo* _Right) 
{
  // Same container check as the ov iterator, applied to the om iterator layout.
  int container = *((int *) self);
  if (container == 0 || container != *((int *) _Right)) {
    Module1._invalid_parameter_noinfo();
  }

  return *((int *) self + 1) != *((int *) _Right + 1);
}

/// <summary>
/// Frees the block whose address is in word 0. The word itself is left as it was.
/// </summary>
internal static unsafe void FreeProxy(std.pp* self) 
{
  Module1.delete((void*) *((int *) self));
}

/// <summary>
/// Bit 0 of flags decides whether memory is released after Destruct runs. Without it, only the
/// destructor runs and the storage stays with the caller.
/// </summary>
internal static unsafe void* Destroy(Elnenor.Media.Digest.Video.CRetrievalForwarder* self, uint flags) 
{
  // Destruct runs in every case. For example, flags 3 has bit 0 set and also deletes the block,
  // while flags 2 only destructs.
  Module1.Destruct(self);
  if ((flags & 1u) != 0u) {
    Module1.delete((void*) self);
  }

  return (void*) self;
}

/// <summary>
/// Same destruct-then-maybe-delete sequence as the retrieval forwarder overload.
/// </summary>
internal static unsafe void* Destroy(boost.od* self, uint flags) 
{
  Module1.Destruct(self);
  if ((flags & 1u) != 0u) {
    Module1.delete((void*) self);
  }

  return (void*) self;
}

internal static unsafe void* Destroy(boost.of* self, uint flags) 
{
  Module1.Destruct(self);
  if ((flags & 1u) != 0u) {
    Module1.delete((void*) self);
  }

  return (void*) self;
}

internal static unsafe void* Destroy(Elnenor.Media.Digest.Video.oh* self, uint flags) 
{
  Module1.Destruct(self);
  if ((flags & 1u) != 0u) {
    Module1.delete((void*) self);
  }

  return (void*) self;
}

/// <summary>
/// Capacity is (end minus first) divided by 28 and is 0 when first is null. For example, first 1000
/// and end 1280 give 280 / 28 = 10.
/// </summary>
internal static unsafe uint Capacity(std.pi* self) 
{
  return *((int *) self + 3) == 0 ? 0u : (uint) ((*((int *) self + 5) - *((int *) self + 3)) / 28);
}

internal static unsafe std.pq* End(std.pi* self, std.pq* result) 
{
  // The result's container word is zeroed before the range check, so a failed check never leaves a
  // stale container in it.
  std.fq* last = (std.fq*) *((int *) self + 4);
  *((int *) result) = 0;
  // If first lies past last, the pointers are inconsistent and the invalid-parameter handler is
  // called.
  if ((uint) *((int *) self + 3) > (uint) last) {
    Module1._invalid_parameter_noinfo();
  }

  *((int *) result) = *((int *) self);
  *((int *) result + 1) = (int) last;
  return (result);
}

internal static unsafe uint Size(std.pi* self) 
{
  // There is no null check, but with all pointers zero the result is 0 / 28 = 0.
  return (uint) ((*((int *) self + 4) - *((int *) self + 3)) / 28);
}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool Buy(std.pi* self, uint _Capacity) 
{
  *((int *) self + 3) = 0;
  *((int *) self + 4) = 0;
  *((int *) self + 5) = 0;
  // A capacity of 0 returns false and leaves the three pointers zeroed, which is the empty vector.
  if (_Capacity != 0u) {
    // Requests above the byte-size limit go to ThrowVectorTooLong before any allocation. Because the pointers
    // were zeroed just above, the vector is already empty when that call exits.
    if (153391689u < _Capacity) {
      Module1.ThrowVectorTooLong();
    }

    // The allocator lives at word 2 of the vector.
    std.fq* storage = Module1.Allocate((std.pm*) ((int *) self + 2), _Capacity);
    *((int *) self + 3) = (int) storage;
    *((int *) self + 4) = (int) storage;
    *((int *) self + 5) = (int) _Capacity * 28 + (int) storage;
    return true;
  }

  return false;
}

/// <summary>
/// Every live element in [first, last) is destroyed through Destruct before the block is freed. The
/// three pointers are then zeroed, so a second call finds first null and only clears them again.
/// </summary>
internal static unsafe void Tidy(std.pi* self) 
{
  if (*((int *) self + 3) != 0) {
    std.fq* last = (std.fq*) *((int *) self + 4);
    std.fq* _First;
    // The loop steps 28 bytes at a time, the same element size that Size and Capacity divide by.
    for (_First = (std.fq*) *((int *) self + 3); _First != last; _First = (std.fq*) ((byte *) _First + 28)) {
      Module1.Destruct(_First);
    }

    // The block is freed through the first pointer only after every element has been destructed.
    Module1.delete((void*) *((int *) self + 3));
  }

  *((int *) self + 3) = 0;
  *((int *) self + 4) = 0;
  *((int *) self + 5) = 0;
}

/// <summary>
/// Allocates a 4-byte proxy that holds self's address, then stores the proxy's address in self's
/// word 0, so each points to the other.
/// </summary>
internal static unsafe std.pp* AllocateProxy(std.pp* self, std.pm* _Al) 
{
  void* block = Module1.@new(4u);
  std._Aux_cont* proxy;
  std._Aux_cont* pending = (std._Aux_cont*) block;
  // constructed becomes true only when the try body completes. The finally block therefore frees
  // the block only if an exception escaped.
  bool constructed = false;
  try {
    if (block != null) {
      *((int *) block) = (int) self;
      proxy = (std._Aux_cont*) block;
    }
    else {
      // If the allocation returned null, self's word 0 ends up null and no link exists.
      proxy = null;
    }

    constructed = true;
  }
  finally {
    if (!constructed) {
      Module1.delete((void*) pending, block);
    }

  }

  *((int *) self) = (int) proxy;
  return (self);
}

internal static unsafe void FreeProxy(std.pr* self) 
{
  Module1.delete((void*) *((int *) self));
}

/// <summary>
/// There is no allocator state, so a copy just returns self.
/// </summary>
internal static unsafe std.pm* AllocatorCopy(std.pm* self) 
{
  return (self);
}

[System.Runtime.CompilerServices.SpecialName]
internal static unsafe std.pm* AllocatorCopy(std.pm* self, std.pm* source) 
{
  // source is not read, and nothing is copied into self.
  return (self);
}

internal static unsafe std.pd* NodeValue(std.ps._Node* _Pnode) 
{
  // The tree node's value starts at byte 16, after the left, parent and right links at bytes 0, 4
  // and 8.
  return (std.pd*) ((byte *) _Pnode + 16);
}

internal static unsafe std.ps._Node** Head(std.ov* self) 
{
  return (std.ps._Node**) *((int *) self + 6);
}

internal static unsafe std.pt._Node** NextLink(std.pt._Node* _Pnode) 
{
  // The list node's next link is at byte 0 and its value at byte 8.
  return (std.pt._Node**) _Pnode;
}

internal static unsafe std.pl* NodeValue(std.pt._Node* _Pnode) 
{
  return (std.pl*) ((byte *) _Pnode + 8);
}

internal static unsafe Elnenor.Media.Digest.Video.oe* Impl(boost.od* self) 
{
  // Word 0 holds the implementation pointer, which is returned as an oe pointer.
  return (Elnenor.Media.Digest.Video.oe*) *((int *) self);
}

/// <summary>
/// The position is written first. The container word is then copied from word 0 of the list, so the
/// iterator compares as belonging to that list.
/// </summary>
internal static unsafe std.ov.const_iterator* InitIterator(std.ov.const_iterator* self, std.ps._Node* _Pnode, std.ov* _Plist) 
{
  *((int *) self) = 0;
  *((int *) self + 1) = (int) _Pnode;
  if (_Plist == null) {
    Module1._invalid_parameter_noinfo();
  }

  *((int *) self) = *((int *) _Plist);
  return (self);
}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool AreEqual(std.ov.const_iterator* self, std.ov.const_iterator* _Right) 
{
  // Same container rule as AreNotEqual. Only positions within one container are compared.
  int container = *((int *) self);
  if (container == 0 || container != *((int *) _Right)) {
    Module1._invalid_parameter_noinfo();
  }

  return *((int *) self + 1) == *((int *) _Right + 1);
}

internal static unsafe Elnenor.Media.Digest.Video.og* Impl(boost.of* self) 
{
  // Word 0 is read as an og implementation pointer, in the same way as the od overload.
  return (Elnenor.Media.Digest.Video.og*) *((int *) self);
}

/// <summary>
/// Same steps as the ov InitIterator: the node position goes in word 1 and the list's word 0 goes
/// in word 0.
/// </summary>
internal static unsafe std.om.oo* InitIterator(std.om.oo* self, std.pt._Node* _Pnode, std.om* _Plist) 
{
  *((int *) self) = 0;
  *((int *) self + 1) = (int) _Pnode;
  if (_Plist == null) {
    Module1._invalid_parameter_noinfo();
  }

  *((int *) self) = *((int *) _Plist);
  return (self);
}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool AreEqual(std.om.oo* self, std.om.oo* _Right) 
{
  int container = *((int *) self);
  if (container == 0 || container != *((int *) _Right)) {
    Module1._invalid_parameter_noinfo();
  }

  return *((int *) self + 1) == *((int *) _Right + 1);
}

/// <summary>
/// Clears the proxy word only. Nothing is freed.
/// </summary>
internal static unsafe std.pu* ClearProxy(std.pu* self) 
{
  *((int *) self) = 0;
  return (self);
}

internal static unsafe std.pv* ClearProxy(std.pv* self) 
{
  *((int *) self) = 0;
  return (self);
}

internal static unsafe void FreeProxy(std.qc* self) 
{
  Module1.delete((void*) *((int *) self));
}

internal static unsafe std.qd* ClearProxy(std.qd* self) 
{
  *((int *) self) = 0;
  return (self);
}

internal static unsafe std.qe* ClearProxy(std.qe* self) 
{
  *((int *) self) = 0;
  return (self);
}

internal static unsafe void FreeProxy(std.qf* self) 
{
  Module1.delete((void*) *((int *) self));
}

internal static unsafe void FreeProxy(std.qg* self) 
{
  Module1.delete((void*) *((int *) self));
}

/// <summary>
/// A container word of -4 skips the container check entirely. For example, self word 0 = -4 and
/// right word 0 = 7 go straight to the position comparison.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool AreNotEqual(std.hz* self, std.hz* _Right) 
{
  int container = *((int *) self);
  if (container != -4) {
    if (container == 0 || container != *((int *) _Right)) {
      Module1._invalid_parameter_noinfo();
    }
  }

  return *((int *) self + 1) != *((int *) _Right + 1);
}

internal static unsafe std.pq* Begin(std.pi* self, std.pq* result) 
{
  // The begin iterator gets the first pointer, but only after checking that first does not lie
  // beyond last.
  std.fq* first = (std.fq*) *((int *) self + 3);
  *((int *) result) = 0;
  if ((uint) first > (uint) *((int *) self + 4)) {
    Module1._invalid_parameter_noinfo();
  }

  *((int *) result) = *((int *) self);
  *((int *) result + 1) = (int) first;
  return (result);
}

internal static unsafe uint MaxSize(std.pi* self) 
{
  // This is the same limit that Buy tests before allocating.
  return 153391689u;
}

internal static unsafe void DestroyRange(std.pi* self, std.fq* _First, std.fq* _Last) 
{
  // Only the elements in the range are destructed. Nothing is freed, no pointer in self changes,
  // and first == last does nothing.
  for (std.fq* current = _First; current != _Last; current = (std.fq*) ((byte *) current + 28)) {
    Module1.Destruct(current);
  }
}

internal static unsafe std.pr* AllocateProxy(std.pr* self, std.pm* _Al) 
{
  // Same two-way proxy link and exception cleanup as the pp overload.
  void* block = Module1.@new(4u);
  std._Aux_cont* proxy;
  std._Aux_cont* pending = (std._Aux_cont*) block;
  bool constructed = false;
  try {
    if (block != null) {
      *((int *) block) = (int) self;
      proxy = (std._Aux_cont*) block;
    }
    else {
      proxy = null;
    }

    constructed = true;
  }
  finally {
    if (!constructed) {
      Module1.delete((void*) pending, block);
    }

  }

  *((int *) self) = (int) proxy;
  return (self);
}

internal static unsafe void Deallocate(std.pm* self, std.fq* _Ptr, uint count) 
{
  // count is ignored and the whole block is freed in one call.
  Module1.delete((void*) _Ptr);
}

internal static unsafe sbyte* IsNilFlag(std.ps._Node* _Pnode) 
{
  // The node's nil flag is the byte at offset 41.
  return (sbyte*) ((byte *) _Pnode + 41);
}

internal static unsafe std.ps._Node** LeftLink(std.ps._Node* _Pnode) 
{
  return (std.ps._Node**) _Pnode;
}

internal static unsafe std.ps._Node** ParentLink(std.ps._Node* _Pnode) 
{
  return (std.ps._Node**) ((byte *) _Pnode + 4);
}

internal static unsafe std.ps._Node** RightLink(std.ps._Node* _Pnode) 
{
  return (std.ps._Node**) ((byte *) _Pnode + 8);
}

internal static unsafe boost.detail.function.qh* GetFunctor(boost.pk* self) 
{
  // Bit 0 of word 0 is masked off before the pointer is used. For example, a stored 4099 yields
  // functor address 4098.
  return (boost.detail.function.qh*) (*((int *) self) & -2);
}

/// <summary>
/// ClearList runs while the head node still exists. Only then is the node at word 5 freed and the slot
/// cleared.
/// </summary>
internal static unsafe void FreeHead(std.os* self) 
{
  Module1.ClearList(self);
  Module1.delete((void*) *((int *) self + 5));
  *((int *) self + 5) = 0;
}

internal static unsafe std.qc* AllocateProxy(std.qc* self, std.pw* _Al) 
{
  // Same proxy pattern, for a container whose allocator is a pw.
  void* block = Module1.@new(4u);
  std._Aux_cont* proxy;
  std._Aux_cont* pending = (std._Aux_cont*) block;
  bool constructed = false;
  try {
    if (block != null) {
      *((int *) block) = (int) self;
      proxy = (std._Aux_cont*) block;
    }
    else {
      proxy = null;
    }

    constructed = true;
  }
  finally {
    if (!constructed) {
      Module1.delete((void*) pending, block);
    }

  }

  *((int *) self) = (int) proxy;
  return (self);
}

internal static unsafe void FreeProxy(std.qi* self) 
{
  Module1.delete((void*) *((int *) self));
}

internal static unsafe std.pw* AllocatorCopy(std.pw* self) 
{
  // As with the pm allocator, there is no state to copy and self is returned.
  return (self);
}

[System.Runtime.CompilerServices.SpecialName]
internal static unsafe std.pw* AllocatorCopy(std.pw* self, std.pw* source) 
{
  return (self);
}

internal static unsafe std.pq* InitIterator(std.pq* self, std.fq* _Ptr, std._Container_base_aux* _Pvector) 
{
  *((int *) self) = 0;
  // The pointer must lie within [first, last] of the vector, with both ends included. With first
  // 256 and last 312, 312 passes but 340 fails.
  if (_Pvector == null || (uint) *((int *) _Pvector + 3) > (uint) _Ptr || (uint) _Ptr > (uint) *((int *) _Pvector + 4)) {
    Module1._invalid_parameter_noinfo();
  }

  *((int *) self) = *((int *) _Pvector);
  *((int *) self + 1) = (int) _Ptr;
  return (self);
}

internal static unsafe int Distance(std.oi* self, std.oi* _Right) 
{
  // Both iterators must belong to the same non-zero container before their distance is taken.
  int container = *((int *) self);
  if (container == 0 || container != *((int *) _Right)) {
    Module1._invalid_parameter_noinfo();
  }

  // The byte difference is divided by 28 to count elements. Positions 340 and 256 give 84 / 28 =
  // 3.
  return (*((int *) self + 1) - *((int *) _Right + 1)) / 28;
}

[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool AreEqual(std.hz* self, std.hz* _Right) 
{
  // Same -4 exemption as AreNotEqual for this iterator layout.
  int container = *((int *) self);
  if (container != -4) {
    if (container == 0 || container != *((int *) _Right)) {
      Module1._invalid_parameter_noinfo();
    }
  }

  return *((int *) self + 1) == *((int *) _Right + 1);
}

internal static unsafe uint MaxSize(std.pm* self) 
{
  // The allocator reports the same limit as the vector's MaxSize.
  return 153391689u;
}

internal static unsafe std.qg._Node** NextLink(std.qg._Node* _Pnode) 
{
  return (std.qg._Node**) _Pnode;
}

internal static unsafe std.qg._Node** PrevLink(std.qg._Node* _Pnode) 
{
  // In this list node, the next link is at byte 0 and the previous link at byte 4.
  return (std.qg._Node**) ((byte *) _Pnode + 4);
}

internal static unsafe std.qf* AllocateProxy(std.qf* self, std.pw* _Al) 
{
  // Same proxy pattern as the other AllocateProxy overloads.
  void* block = Module1.@new(4u);
  std._Aux_cont* proxy;
  std._Aux_cont* pending = (std._Aux_cont*) block;
  bool constructed = false;
  try {
    if (block != null) {
      *((int *) block) = (int) self;
      proxy = (std._Aux_cont*) block;
    }
    else {
      proxy = null;
    }

    constructed = true;
  }
  finally {
    if (!constructed) {
      Module1.delete((void*) pending, block);
    }

  }

  *((int *) self) = (int) proxy;
  return (self);
}

internal static unsafe void Deallocate(std.qj* self, std.qg._Node* _Ptr, uint count) 
{
  // The node is freed as one block, and count has no effect.
  Module1.delete((void*) _Ptr);
}

internal static unsafe void ConstructAt(std.qk* self, std.qg._Node** _Ptr, std.qg._Node** _Val) 
{
  // The pointer value is copied only when the destination is non-null. A null destination does
  // nothing.
  if (_Ptr != null) {
    *((int *) _Ptr) = *((int *) _Val);
  }
}

internal static unsafe void DestroyAt(std.qk* self, std.qg._Node** _Ptr) 
{
}

internal static unsafe std.pq* Advance(std.pq* self, int _Off) 
{
  // The same memory is recast to oi, so MoveIterator moves self in place, and self is returned.
  Module1.MoveIterator((std.oi*) self, _Off);
  return (self);
}

internal static unsafe std.oi* InitIterator(std.oi* self, std.fq* _Ptr, std._Container_base_aux* _Pvector) 
{
  *((int *) self) = 0;
  // Same inclusive range check as the pq InitIterator, so the end position is accepted.
  if (_Pvector == null || (uint) *((int *) _Pvector + 3) > (uint) _Ptr || (uint) _Ptr > (uint) *((int *) _Pvector + 4)) {
    Module1._invalid_parameter_noinfo();
  }

  *((int *) self) = *((int *) _Pvector);
  *((int *) self + 1) = (int) _Ptr;
  return (self);
}

internal static unsafe std.ql* ClearProxy(std.ql* self) 
{
  *((int *) self) = 0;
  return (self);
}

internal static unsafe std.qm* ClearProxy(std.qm* self) 
{
  *((int *) self) = 0;
  return (self);
}

internal static unsafe std.qg* AllocateProxy(std.qg* self, std.pw* _Al) 
{
  // Same two-way link and cleanup on exception as the other proxy allocators.
  void* block = Module1.@new(4u);
  std._Aux_cont* proxy;
  std._Aux_cont* pending = (std._Aux_cont*) block;
  bool constructed = false;
  try {
    if (block != null) {
      *((int *) block) = (int) self;
      proxy = (std._Aux_cont*) block;
    }
    else {
      proxy = null;
    }

    constructed = true;
  }
  finally {
    if (!constructed) {
      Module1.delete((void*) pending, block);
    }

  }

  *((int *) self) = (int) proxy;
  return (self);
}

/// <summary>
/// The node's value pair begins at byte 8 and its element at byte 8 of the pair, so Destruct gets the
/// node address plus 16.
/// </summary>
internal static unsafe void DestroyNodeValue(std.qj* self, std.qg._Node* _Ptr) 
{
  std.qp* pair = (std.qp*) ((byte *) _Ptr + 8);
  std.qq* value = (std.qq*) ((byte *) pair + 8);
  Module1.Destruct((std.fq*) value);
}

internal static unsafe std.qi* AllocateProxy(std.qi* self, std.pw* _Al) 
{
  // Same two-way link and cleanup on exception as the other proxy allocators.
  void* block = Module1.@new(4u);
  std._Aux_cont* proxy;
  std._Aux_cont* pending = (std._Aux_cont*) block;
  bool constructed = false;
  try {
    if (block != null) {
      *((int *) block) = (int) self;
      proxy = (std._Aux_cont*) block;
    }
    else {
      proxy = null;
    }

    constructed = true;
  }
  finally {
    if (!constructed) {
      Module1.delete((void*) pending, block);
    }

  }

  *((int *) self) = (int) proxy;
  return (self);
}
}
