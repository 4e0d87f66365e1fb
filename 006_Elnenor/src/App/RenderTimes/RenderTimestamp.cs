/*
 * Marks a render time by inheriting the one DateTime Timestamp from TimestampBase.
 */
using App.Timestamps;

namespace App.RenderTimes
{
    internal class RenderTimestamp : TimestampBase
    {
    }
}
