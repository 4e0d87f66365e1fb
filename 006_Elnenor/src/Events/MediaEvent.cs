/*
 * Declares an event type that adds no members to EventBase.
 */
using Elnenor.MAM.Events;

namespace Events
{
    class MediaEvent : EventBase
	{
	}
}
