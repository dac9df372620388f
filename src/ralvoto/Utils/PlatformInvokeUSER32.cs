using System;
using System.Runtime.InteropServices;

namespace ralvoto.Utils
{
    class PlatformInvokeUSER32
    {
        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDc);

        /// <summary>
        /// Returns the requested system metric, such as the primary screen's width in pixels.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(SystemMetric nIndex);
    }

    /// <summary>
    /// Width and height in pixels.
    /// </summary>
    struct SIZE
    {
        public int cx;
        public int cy;
    }

    enum SystemMetric
    {
        SM_CXSCREEN = 0,
        SM_CYSCREEN = 1
    }
}
