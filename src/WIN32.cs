/*
 * Declares the user32 calls that find the monitor a window is on, read that monitor's full and
 * work rectangles, and bring a window forward or change how it is shown.
 */
using System;
using System.Runtime.InteropServices;

//--------------------------------------------
//
// File:      WIN32.cs
//
// Summary:   user32 interop for monitor lookup and window activation
//
//--------------------------------------------

namespace WIN32
{
    public static class Struct
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public Int32 Left;
            public Int32 Top;
            public Int32 Right;
            public Int32 Bottom;
        }

        /// <summary>
        /// A class, so GetMonitorInfo fills the caller's instance; cbSize must be set first.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MonitorInfoEx
        {
            /// <summary>
            /// Must hold the marshalled size of the whole class before GetMonitorInfo is called, or
            /// the call fails.
            /// </summary>
            public Int32 cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public Int32 dwFlags;
            /// <summary>
            /// The monitor's device name, a fixed field of 32 characters inside the structure.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] szDevice = new char[32];
        }
    }

    public static class Win32Wrapper
    {
        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromWindow(IntPtr hWnd, Int32 dwFlags);

        /// <summary>
        /// HandleRef keeps the owner of the handle alive until the call returns.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetMonitorInfo(HandleRef hMonitor, [In, Out] Struct.MonitorInfoEx lpmi);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, Int32 nCmdShow);
    }
}
