/*
 * Defines event payloads that share a base class stamping the creation time. One payload carries
 * the project GUID and the id and type codes of a created object. Two payloads are empty markers
 * signalling that system loading or initialization has finished.
 */
using System;

namespace Elnenor.MAM.Events
{
    /// <summary>
    /// Tüm eventsler bundan türemeli
    /// </summary>
    public class EventBase
    {
        public DateTime EventTime { get; set; }

        public EventBase ()
        {
            EventTime = DateTime.Now;
        }
    }

    public class ObjectCreatedEvent : EventBase
    {
        public string ProjectGUID { get; private set; }
        public int ObjectType { get; private set; }
        public int ObjectSubType { get; private set; }
        public int ObjectId { get; private set; }

        /// <summary>
        /// The constructor takes objectId before objectType and objectSubType, which differs from
        /// the order the properties are declared in.
        /// </summary>
        public ObjectCreatedEvent (string projectGUID, int objectId, int objectType, int objectSubType)
        {
            this.ProjectGUID = projectGUID;
            this.ObjectId = objectId;
            this.ObjectType = objectType;
            this.ObjectSubType = objectSubType;
        }
    }

    public class SystemLoadCompletedEvent : EventBase
    {
        public SystemLoadCompletedEvent() : base()
        { }
    }

    public class SystemInitializationCompletedEvent : EventBase
    {
        public SystemInitializationCompletedEvent() : base()
        { }
    }

}
