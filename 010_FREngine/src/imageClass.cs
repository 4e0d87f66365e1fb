/*
 * Declares a managed wrapper for a COM class identified by the GUID below. None of the methods has
 * a managed body: each call is marshalled across the COM boundary to the native object, and a
 * failing HRESULT surfaces as an exception. Because of ClassInterfaceType.None, no class interface
 * is generated, so members are reached through the implemented interfaces.
 */
namespace FREngine {
    /// <summary>
    /// With ComImport, evaluating new imageClass() asks COM to create the object whose CLSID is the
    /// Guid value, rather than running managed construction.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("80002025-0000-1056-976E-008048D53AE3")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class imageClass : IImage, image {
        
        /// <summary>
        /// FileName is passed as a BSTR. An omitted Modification arrives as a null interface
        /// pointer, and an omitted extendedParams as a null IUnknown, through the IUnknownConstant
        /// attribute.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        public virtual extern void WriteToFile([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("FREngine.ImageFileFormatEnum")] ImageFileFormatEnum Format, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(null)] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] ImageModification Modification, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)] [System.Runtime.CompilerServices.IUnknownConstantAttribute()] object extendedParams);
        
        /// <summary>
        /// Unlike in WriteToFile, Modification is not optional here, so callers must pass it along
        /// with Mode. DispId 22 is the member identity late-bound callers use.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        public virtual extern int GetPicture([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] ImageModification Modification, [System.Runtime.InteropServices.InAttribute()] int Mode);
        
        /// <summary>
        /// Takes the same Modification and Mode pair as GetPicture, and is marshalled the same way.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        public virtual extern int EstimateBitmapSize([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] ImageModification Modification, [System.Runtime.InteropServices.InAttribute()] int Mode);
    }
}
