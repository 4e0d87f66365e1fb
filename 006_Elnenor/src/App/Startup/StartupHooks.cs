/*
 * Declares an empty static class, with warning 1591 turned off around it.
 */
#pragma warning disable 1591

namespace App.Startup
{
    internal static class StartupHooks
    {
    }

    #pragma warning restore 1591
}
