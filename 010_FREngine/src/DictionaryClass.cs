/*
 * Wraps a COM dictionary object, and the runtime forwards its word methods to the component
 * identified by the class Guid. Words can be added one at a time with a weight or in bulk from a
 * strings collection. They can be deleted one at a time, in bulk or all at once, and listed
 * through an enumerator object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FREngine
{
    
    
    [ComImport()]
    [Guid("80002030-0000-1056-976E-008048D53AE3")]
    [ClassInterface(((short)(0)))]
    public class DictionaryClass : IDictionary, Dictionary
    {
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public virtual extern void Edit();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public virtual extern void AddWord([In(), MarshalAs(UnmanagedType.BStr)] string Word, [In()] int Weight = 100);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        public virtual extern void AddWords([In(), MarshalAs(UnmanagedType.Interface)] StringsCollection Words, [In(), MarshalAs(UnmanagedType.Interface)] LongsCollection Weights = null);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        public virtual extern void DeleteWord([In(), MarshalAs(UnmanagedType.BStr)] string Word);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        public virtual extern void DeleteWords([In(), MarshalAs(UnmanagedType.Interface)] StringsCollection Words);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        public virtual extern void DeleteAllWords();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern EnumDictionaryWords EnumWords();
    }
}
