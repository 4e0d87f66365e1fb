/*
 * Declares user32 entry points for showing a window, joining the clipboard viewer chain and
 * reading or writing window values, plus a helper that reads a window value through whichever
 * entry point fits the process bitness.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Elnenor.Win32
{

    public static class CasUser32
    {
        [SuppressUnmanagedCodeSecurity, DllImport("User32.dll", EntryPoint = "ShowWindow", CharSet = CharSet.Auto)]
        public static extern int ShowWindow(IntPtr hWnd, short cmdShow);

        [SuppressUnmanagedCodeSecurity, DllImport("User32.dll", EntryPoint = "SetClipboardViewer", CharSet = CharSet.Auto)]
        public static extern IntPtr SetClipboardViewer(IntPtr hWnd);

        [SuppressUnmanagedCodeSecurity, DllImport("user32.dll", EntryPoint = "SetWindowLongW", CharSet = CharSet.Unicode)]
        public static extern System.IntPtr SetWindowLongW(System.IntPtr hWnd, int nIndex, int dwNewLong);

        //added for transparent, colour key capable UI
        [SuppressUnmanagedCodeSecurity, DllImport("user32.dll", EntryPoint = "SetLayeredWindowAttributes")]
        public static extern bool SetLayeredWindowAttributes(IntPtr hwnd, int crKey, byte bAlpha, uint dwFlags);

        //make sure we have compatibility between 32 and 64 bits
        [SuppressUnmanagedCodeSecurity, DllImport("user32.dll", EntryPoint = "GetWindowLongPtrW", CharSet = CharSet.Unicode)]
        public static extern IntPtr GetWindowLongPtrW(System.IntPtr hWnd, int nIndex);

        [SuppressUnmanagedCodeSecurity, DllImport("user32.dll", EntryPoint = "GetWindowLongW", CharSet = CharSet.Unicode)]
        public static extern IntPtr GetWindowLongW(System.IntPtr hWnd, int nIndex);
        
        /// <summary>
        /// Returns the value as an int in either bitness, so callers never have to handle an IntPtr
        /// or pick an entry point themselves.
        /// </summary>
        public static int GetWindowLongInt(System.IntPtr hWnd, int nIndex)
        {
            // IntPtr.Size is 8 only in a 64-bit process, where user32 exports GetWindowLongPtrW;
            // the cast keeps just the low 32 bits of its result.
            if (IntPtr.Size == 8)
                return (int)GetWindowLongPtrW(hWnd, nIndex).ToInt64();
            // A 32-bit process uses GetWindowLongW instead, whose result already fits an int.
            return GetWindowLongW(hWnd, nIndex).ToInt32();
        }

    }
}
