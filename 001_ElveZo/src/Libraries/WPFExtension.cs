using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace ElveZo.Libraries
{
    /// <summary>
    /// Erweiterungen für WPF: Thread-Wechsel und WriteableBitmaps.
    /// </summary>
    public static class WPFExtension
    {
        /// <summary>
        /// Both paths run the action synchronously. Invoke blocks the caller until the dispatcher
        /// thread has run it.
        /// </summary>
        public static void InvokeIfRequired(this DispatcherObject obj, Action action)
        {
            if (obj.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                obj.Dispatcher.Invoke(action);
            }
        }

        public static WriteableBitmap CreateWriteableBitmap(int width, int height)
        {
            // 96 DPI makes one pixel one device-independent unit. Bgr24 is 3 bytes per pixel, so
            // WriteBitmap sources must be 24 bpp.
            return new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgr24, null);
        }

        /// <summary>
        /// Kopiert die Pixel des Bildes in die WriteableBitmap; beide haben dieselbe Größe und dasselbe Format.
        /// </summary>
        public static void WriteBitmap(this WriteableBitmap target, Bitmap source)
        {
            // The source is locked in its own format with no conversion. A 640×480 24 bpp image
            // has stride 1920 and sends 1920 × 480 = 921600 bytes.
            var data = source.LockBits(new System.Drawing.Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadOnly, source.PixelFormat);
            try
            {
                target.WritePixels(new Int32Rect(0, 0, source.Width, source.Height), data.Scan0, data.Stride * source.Height, data.Stride);
            }
            finally
            {
                // Unlocking in finally keeps the bitmap usable even when WritePixels throws.
                source.UnlockBits(data);
            }
        }
    }
}
