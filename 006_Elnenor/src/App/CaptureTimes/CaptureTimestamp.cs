/*
 * Marks a capture time by inheriting the one DateTime Timestamp from TimestampBase.
 */
using App.Timestamps;

namespace App.CaptureTimes
{
    internal class CaptureTimestamp : TimestampBase
    {
    }
}
