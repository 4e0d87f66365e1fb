/*
 * A static lookup whose GetMonitors call, as written, returns null rather than any list of
 * monitors.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Elnenor.Player.Engine.Preview;


namespace Display
{
    internal static class MonitorLocator
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MonitorInfo> GetMonitors()
        {
            return null;
        }
    }
}
