/*
 * Declares the gdi32.dll functions and raster-op constant that CaptureScreen uses to build a
 * memory DC and bitmap, copy screen pixels into it and free the objects afterwards.
 */
using System;
using System.Runtime.InteropServices;

namespace ralvoto.Utils
{
    class PlatformInvokeGDI32
    {
        /// <summary>
        /// Raster operation for BitBlt that copies source pixels to the destination unchanged.
        /// </summary>
        public const int SRCCOPY = 0x00CC0020;

        [DllImport("gdi32.dll")]
        public static extern IntPtr DeleteDC(IntPtr hDc);

        [DllImport("gdi32.dll")]
        public static extern IntPtr DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll")]
        public static extern bool BitBlt(IntPtr hdcDest, int xDest,
                                         int yDest, int wDest,
                                         int hDest, IntPtr hdcSource,
                                         int xSrc, int ySrc, int RasterOp);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleBitmap(IntPtr hdc,
                                                           int nWidth, int nHeight);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr bmp);
    }
}
