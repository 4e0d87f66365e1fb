#pragma warning disable 1591

namespace App.Startup2
{
    internal static class StartupHooks
    {
    }

    #pragma warning restore 1591
}
