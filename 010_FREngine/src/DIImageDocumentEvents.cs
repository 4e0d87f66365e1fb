/*
 * Declares the dispatch callback interface an image document uses to report a transformation, with
 * a delegate of the same signature. Unlike the other callbacks in this document, it has no
 * ShouldTerminate flag, so handlers only receive the rotation and two booleans.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FREngine
{
    
    
    [ComImport()]
    [Guid("8000103D-0000-1056-976E-008048D53AE3")]
    [TypeLibType(((short)(4096)))]
    [InterfaceType(((short)(2)))]
    public interface DIImageDocumentEvents
    {
        
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(1)]
        void TransformationMade([In(), ComAliasName("FREngine.RotationTypeEnum")] RotationTypeEnum Rotation, [In()] bool WasMirrored, [In()] bool WasInverted);
    }
    
    
    [ComVisible(false)]
    public delegate void DIImageDocumentEvents_TransformationMadeEventHandler([In(), ComAliasName("FREngine.RotationTypeEnum")] RotationTypeEnum Rotation, [In()] bool WasMirrored, [In()] bool WasInverted);
}
