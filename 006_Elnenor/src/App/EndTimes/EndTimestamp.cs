/*
 * Marks an end time by inheriting the one DateTime Timestamp from TimestampBase.
 */
using App.Timestamps;

namespace App.EndTimes
{
    internal class EndTimestamp : TimestampBase
    {
    }
}
