using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Elnenor.Media.Digest
{
    /// <summary>
    /// Carries the progress count that CProgressForwarder receives from the native side.
    /// </summary>
    internal class ProgressEventArgs : EventArgs
    {
        public readonly int Current;

        public ProgressEventArgs(int current)
        {
            Current = current;
        }
    }
}

namespace Elnenor.Media.Digest.Video
{
    /// <summary>
    /// The event args below hand on the native record they were raised with; it is valid only while
    /// the event is being raised.
    /// </summary>
    internal unsafe class KeyFrameEventArgs : EventArgs
    {
        public readonly _SKeyFrameEventArgs* Param;

        public KeyFrameEventArgs(_SKeyFrameEventArgs* param)
        {
            Param = param;
        }
    }

    internal unsafe class CaptureEventArgs : EventArgs
    {
        public readonly _SCaptureParams* Param;

        public CaptureEventArgs(_SCaptureParams* param)
        {
            Param = param;
        }
    }

    internal unsafe class RetrievalEventArgs : EventArgs
    {
        public readonly _SRetrieval* Param;

        public RetrievalEventArgs(_SRetrieval* param)
        {
            Param = param;
        }
    }

    // Native records of the digest. Their fields are not known from the managed half, so they stay
    // opaque, like the other native records of the part.

    [NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct _SKeyFrameEventArgs { private int data; }
    [NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct _SCaptureParams { private int data; }
    [NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct _SRetrieval { private int data; }

    /// <summary>
    /// Native forwarder of retrieval results: word 0 holds the handler's GCHandle (a gcroot), word 5
    /// the sender's.
    /// </summary>
    [NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct CRetrievalForwarder { private int data; }

    /// <summary>The indexer's native impl, owned through boost.od.</summary>
    [NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct oe { private int data; }

    /// <summary>The still capturer's native impl, owned through boost.of.</summary>
    [NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct og { private int data; }

    [NativeCppClass] [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct oh { private int data; }
}
