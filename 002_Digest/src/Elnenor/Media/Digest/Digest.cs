/*
 * Relays progress, key-frame and capture notifications to managed event handlers. Each forwarder
 * stores a sender object and a typed handler, both set when a derived class calls the protected
 * constructor. Its EventCallback wraps the incoming int or native struct pointer in the matching
 * event-args type and invokes the handler, returning early when no handler was given.
 */
using System;
using System.Security.Permissions;

namespace Elnenor.Media.Digest
{
    [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]
    internal class CProgressForwarder
    {
        private object _EventCallback;
        private EventHandler<ProgressEventArgs> _Handler;

        public void EventCallback(int current)
        {
            object sender = _EventCallback;

            // The handler is read into a local once, so the null test and the invocation use the
            // same reference.
            object handler = _Handler;
            if (handler == null) return;
            
            ((EventHandler<ProgressEventArgs>)handler)(sender, new ProgressEventArgs(current));
        }

        /// <summary>
        /// Being protected, this constructor is reachable only from a derived class; passing a null
        /// t makes every later EventCallback do nothing.
        /// </summary>
        protected CProgressForwarder(object callback, EventHandler<ProgressEventArgs> t)
        {
            _EventCallback = callback;
            _Handler = t;
        }
    }
} 

namespace Elnenor.Media.Digest.Video
{
    [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]
    internal class CKeyFrameForwarder
    {
        private object _EventCallback;
        private EventHandler<KeyFrameEventArgs> _Handler;

        public unsafe void EventCallback(_SKeyFrameEventArgs* param)
        {
            object sender = _EventCallback;
        
            object handler = _Handler;
            if (handler == null) return;

            ((EventHandler<KeyFrameEventArgs>)handler)(sender, new KeyFrameEventArgs(param));
        }

        protected CKeyFrameForwarder(object callback, EventHandler<KeyFrameEventArgs> t)
        {
            _EventCallback = callback;
            _Handler = t;
        }
    }

    internal class CCaptureForwarder
    {
        private object _EventCallback;
        private EventHandler<CaptureEventArgs> _Handler;

        public unsafe void EventCallback(_SCaptureParams* param)
        {
            object sender = _EventCallback;

            object handler = _Handler;
            if (handler == null) return;
            
            ((EventHandler<CaptureEventArgs>)handler)(sender, new CaptureEventArgs(param));
        }

        protected CCaptureForwarder(object callback, EventHandler<CaptureEventArgs> t)
        {
            _EventCallback = callback;
            _Handler = t;
        }
    }

    /// <summary>
    /// Declares no members; only the unmanaged-code permission demand is attached.
    /// </summary>
    [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]
    unsafe class CVideoIndexerGraphBuilder
    {
    }

    [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]
    unsafe class CStillCapturer
    {
    }
}
