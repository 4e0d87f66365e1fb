/*
 * A TimestampBase that adds no members or behaviour of its own.
 */
using App.Timestamps;

namespace Messaging
{
    internal class EventSubscriber : TimestampBase
    {
        public EventSubscriber()
        {
        }
    }
}
