/*
 * Declares P/Invoke entry points into Windows system libraries for memory copying, window
 * placement, GDI object release, natural string ordering and display device enumeration.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Elnenor.Player.Utils;

namespace Interop
{
    static class NativeMethods
    {
        [DllImport("msvcrt.dll")]
        [SuppressUnmanagedCodeSecurity]
        internal static extern IntPtr memcpy(IntPtr p0, IntPtr p1, Int32 p2);
        [DllImport("user32.dll")]
        [SuppressUnmanagedCodeSecurity]
        internal static extern Boolean SetWindowPos(IntPtr p0, IntPtr p1, Int32 p2, Int32 p3, Int32 p4, Int32 p5, SetWindowPosFlags p6);

        [DllImport("gdi32.dll")] internal static extern Boolean DeleteObject(IntPtr p0);
        /// <summary>
        /// Compares digit runs by numeric value, so "file2" sorts before "file10", returning a
        /// negative, zero or positive result.
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern int StrCmpLogicalW(string p0, string p1);

        [DllImport("user32.dll")]
        public static extern bool EnumDisplayDevices(string p0, uint p1, ref DISPLAY_DEVICE p2, uint p3);

    }

}
