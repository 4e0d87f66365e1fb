/*
 * Holds two static formatters, one for byte counts and one for times, and as written both return
 * null whatever value they are given.
 */
using System.Runtime.CompilerServices;

namespace Formatting
{
    class TimeFormatter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string FormatBytes(long bytes)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string FormatTime(long time)
        {
            return null;
        }
    }
}
