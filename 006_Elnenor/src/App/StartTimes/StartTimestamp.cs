/*
 * Marks a start time by inheriting the one DateTime Timestamp from TimestampBase.
 */
using App.Timestamps;

namespace App.StartTimes
{
    internal class StartTimestamp : TimestampBase
    {
    }
}
