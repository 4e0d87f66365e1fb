/*
 * Imports user32's SendMessageA, the ANSI form of the Win32 message call; SetProcessTitle's body
 * is empty, so calling it changes nothing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WindowInterop
{
    internal static class WindowMessenger
    {
        [DllImport("user32", EntryPoint = "SendMessageA")]
        private static extern int SendMessage(IntPtr p0, int p1, IntPtr p2, IntPtr p3);

        public static void SetProcessTitle(System.Diagnostics.Process process, string title)
        {
        }
    }
}
