/*
 * Answers environment queries with fixed results: both checks return true, the process is null and
 * the version is 0. NoInlining keeps each one a real call that the JIT does not fold into its
 * callers.
 */
using System.Runtime.CompilerServices;

namespace EnvironmentUtils
{
    internal static class EnvironmentInfo
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsSupported()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEnabled()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static System.Diagnostics.Process GetProcess()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetVersion()
        {
            return 0;
        }
    }
}
