using System;

namespace Elnenor.Servers.MPS
{
    /// <summary>
    /// 
    /// </summary>
    [Serializable]
    public struct MPSJobEvent
    {

        /// <summary>
        /// 
        /// </summary>
        public MPSJobEventType EventType;

        /// <summary>
        /// 
        /// </summary>
        public DateTime Time;

        /// <summary>
        /// 
        /// </summary>
        public Object Message;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="eventType"></param>
        /// <param name="time"></param>
        /// <param name="msg"></param>
        public MPSJobEvent(MPSJobEventType eventType, DateTime time, Object msg)
        {
            // Message is typed as object, so it can hold any payload. For the struct to serialize,
            // that payload must be serializable too.
            EventType = eventType;
            Time = time;
            Message = msg;
        }
    }
}
