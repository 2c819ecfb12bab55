/*
 * Calls the Win32 FlashWindowEx for a window handle, flashing the caption and the taskbar button.
 * A zero handle is skipped, because there is no window to flash.
 */
namespace Brimerel.Bootstrapper.WpfHelper
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Flashes a window's taskbar button until the window comes to the foreground.
    /// </summary>
    internal static class WindowFlashHelper
    {
        /// <summary>
        /// FLASHW_ALL flashes both caption and taskbar button; FLASHW_TIMERNOFG keeps flashing
        /// until the window is in the foreground.
        /// </summary>
        private const uint FLASHW_ALL = 0x3;
        private const uint FLASHW_TIMERNOFG = 0xC;

        internal static void Flash(IntPtr windowHandle)
        {
            if (windowHandle == IntPtr.Zero)
                return;

            // uCount is the largest uint, so the count never ends the flashing first. dwTimeout 0
            // keeps the system's default cursor blink rate.
            var info = new FLASHWINFO
            {
                cbSize = (uint)Marshal.SizeOf(typeof(FLASHWINFO)),
                hwnd = windowHandle,
                dwFlags = FLASHW_ALL | FLASHW_TIMERNOFG,
                uCount = uint.MaxValue,
                dwTimeout = 0
            };
            FlashWindowEx(ref info);
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }
    }
}
