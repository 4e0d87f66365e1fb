/*
 * Wraps a COM collection of dictionary descriptions that is read by index and changed through Add,
 * Remove and RemoveAll. The DefaultMember attribute and DispId 0 make Item the default member, so
 * late-bound callers can index the object directly.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Reflection;

namespace FREngine
{
    
    
    [ComImport()]
    [Guid("8000205F-0000-1056-976E-008048D53AE3")]
    [ClassInterface(((short)(0)))]
    [DefaultMember("Item")]
    public class DictionaryDescriptionsClass : IDictionaryDescriptions, DictionaryDescriptions
    {
        
        /// <summary>
        /// DispId 0 is the standard dispatch ID for an object's default value member.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern IDictionaryDescription Item([In()] int Index);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        public virtual extern void Add([In(), MarshalAs(UnmanagedType.Interface)] IDictionaryDescription description);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        public virtual extern void Remove([In()] int Index);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        public virtual extern void RemoveAll();
    }
}
