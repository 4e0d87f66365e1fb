/*
 * Wraps a COM collection of document information items. It supports reading by index, inserting at
 * a position, appending, removing and copying from another collection of the same kind. The
 * runtime forwards each call to the component behind the class Guid, which does the work.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FREngine
{
    
    
    [ComImport()]
    [Guid("80002071-0000-1056-976E-008048D53AE3")]
    [ClassInterface(((short)(0)))]
    public class DocumentInformationDictionaryClass : IDocumentInformationDictionary, DocumentInformationDictionary
    {
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern DocumentInformationDictionaryItem Item([In()] int Index);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public virtual extern void Insert([In(), MarshalAs(UnmanagedType.Interface)] DocumentInformationDictionaryItem Value, [In()] int Index);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        public virtual extern void Add([In(), MarshalAs(UnmanagedType.Interface)] DocumentInformationDictionaryItem Value);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        public virtual extern void Remove([In()] int Index);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        public virtual extern void RemoveAll();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        public virtual extern void CopyFrom([In(), MarshalAs(UnmanagedType.Interface)] DocumentInformationDictionary From);
    }
}
