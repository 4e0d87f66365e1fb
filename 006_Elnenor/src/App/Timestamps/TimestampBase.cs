/*
 * Holds one settable DateTime that the timestamp subclasses inherit without adding members.
 */
using System;

namespace App.Timestamps
{
    internal class TimestampBase
    {
        public DateTime Timestamp { get; set; }
    }
}
