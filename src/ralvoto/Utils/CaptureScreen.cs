/*
 * Copies screen pixels through GDI into a System.Drawing.Bitmap, and writes WPF bitmaps to disk.
 * Both capture methods follow the same sequence. They take the desktop DC, create a compatible
 * memory DC and bitmap, and BitBlt the pixels in. Then they release the GDI objects and convert
 * the handle with FromHbitmap. SaveImageToFile picks its encoder through GetBitmapEncoder from the
 * file extension.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;

namespace ralvoto.Utils
{
    class CaptureScreen
    {

        /// <summary>
        /// 获取屏幕指定区域的图像
        /// </summary>
        public static Bitmap GetCaptureImage(int cW, int cH, int cL, int cT)
        {
            IntPtr hScreenDC = PlatformInvokeUSER32.GetDC(PlatformInvokeUSER32.GetDesktopWindow());
            IntPtr hMemDC = PlatformInvokeGDI32.CreateCompatibleDC(hScreenDC);

            SIZE size;
            size.cx = cW;
            size.cy = cH;
            IntPtr hBitmap = PlatformInvokeGDI32.CreateCompatibleBitmap(hScreenDC, size.cx, size.cy);
            if (hBitmap != IntPtr.Zero)
            {
                IntPtr hOld = PlatformInvokeGDI32.SelectObject(hMemDC, hBitmap);
                PlatformInvokeGDI32.BitBlt(hMemDC, 0, 0, size.cx, size.cy, hScreenDC, cL, cT, PlatformInvokeGDI32.SRCCOPY);
                // Selecting the previous object back detaches the bitmap from the memory DC before
                // the DC is deleted and the bitmap converted.
                PlatformInvokeGDI32.SelectObject(hMemDC, hOld);
                PlatformInvokeGDI32.DeleteDC(hMemDC);
                PlatformInvokeUSER32.ReleaseDC(PlatformInvokeUSER32.GetDesktopWindow(), hScreenDC);
                // FromHbitmap makes a GDI+ copy, so the GDI bitmap handle can be deleted right
                // after.
                Bitmap bmp = System.Drawing.Image.FromHbitmap(hBitmap);
                PlatformInvokeGDI32.DeleteObject(hBitmap);
                GC.Collect();
                return bmp;
            }
            // The failure path still frees the memory DC and the screen DC.
            PlatformInvokeGDI32.DeleteDC(hMemDC);
            PlatformInvokeUSER32.ReleaseDC(PlatformInvokeUSER32.GetDesktopWindow(), hScreenDC);
            return null;
        }

        /// <summary>
        /// 获取屏幕图像
        /// </summary>
        public static Bitmap GetDesktopImage()
        {
            IntPtr hScreenDC = PlatformInvokeUSER32.GetDC(PlatformInvokeUSER32.GetDesktopWindow());
            IntPtr hMemDC = PlatformInvokeGDI32.CreateCompatibleDC(hScreenDC);
            SIZE size;
            size.cx = PlatformInvokeUSER32.GetSystemMetrics(SystemMetric.SM_CXSCREEN);
            size.cy = PlatformInvokeUSER32.GetSystemMetrics(SystemMetric.SM_CYSCREEN);
            IntPtr hBitmap = PlatformInvokeGDI32.CreateCompatibleBitmap(hScreenDC, size.cx, size.cy);
            if (hBitmap != IntPtr.Zero)
            {
                IntPtr hOld = PlatformInvokeGDI32.SelectObject(hMemDC, hBitmap);
                PlatformInvokeGDI32.BitBlt(hMemDC, 0, 0, size.cx, size.cy, hScreenDC, 0, 0, PlatformInvokeGDI32.SRCCOPY);
                PlatformInvokeGDI32.SelectObject(hMemDC, hOld);
                PlatformInvokeGDI32.DeleteDC(hMemDC);
                PlatformInvokeUSER32.ReleaseDC(PlatformInvokeUSER32.GetDesktopWindow(), hScreenDC);
                Bitmap bmp = System.Drawing.Image.FromHbitmap(hBitmap);
                PlatformInvokeGDI32.DeleteObject(hBitmap);
                GC.Collect();
                return bmp;
            }
            PlatformInvokeGDI32.DeleteDC(hMemDC);
            PlatformInvokeUSER32.ReleaseDC(PlatformInvokeUSER32.GetDesktopWindow(), hScreenDC);
            return null;
        }

        /// <summary>
        /// 保存图片至文件
        /// </summary>
        /// <param name="image">图像</param>
        /// <param name="filePath">文件路径</param>
        public static void SaveImageToFile(BitmapSource image, string filePath)
        {
            BitmapEncoder encoder = GetBitmapEncoder(filePath);
            encoder.Frames.Add(BitmapFrame.Create(image));

            // FileMode.Create overwrites an existing file of the same name.
            using (FileStream stream = new FileStream(filePath, FileMode.Create))
            {
                encoder.Save(stream);
            }
        }

        /// <summary>
        /// 获取图片编码器
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>图片编解码器</returns>
        public static BitmapEncoder GetBitmapEncoder(string filePath)
        {
            string extension = Path.GetExtension(filePath).ToLower();
            if (extension.Equals(".png"))
            {
                return new PngBitmapEncoder();
            }
            else
            {
                return new JpegBitmapEncoder();
            }
        }
    }
}
