// Stand-in for OpenCvSharp.Extensions.BitmapConverter (package OpenCvSharp4.Extensions), which no
// package registry serves. Own code: converts 8-bit Mats with 1, 3 or 4 channels into a
// System.Drawing.Bitmap, row by row, honouring the stride of both sides.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace OpenCvSharp.Extensions
{
    public static class BitmapConverter
    {
        public static Bitmap ToBitmap(Mat src)
        {
            if (src == null)
                throw new ArgumentNullException(nameof(src));
            if (src.Depth() != MatType.CV_8U)
                throw new NotSupportedException("Nur 8-Bit-Bilder werden unterstützt.");

            PixelFormat format;
            switch (src.Channels())
            {
                case 1: format = PixelFormat.Format8bppIndexed; break;
                case 3: format = PixelFormat.Format24bppRgb; break;
                case 4: format = PixelFormat.Format32bppArgb; break;
                default: throw new NotSupportedException("Nicht unterstützte Kanalanzahl: " + src.Channels());
            }

            var bitmap = new Bitmap(src.Width, src.Height, format);
            if (format == PixelFormat.Format8bppIndexed)
            {
                var palette = bitmap.Palette;
                for (int i = 0; i < 256; i++)
                    palette.Entries[i] = Color.FromArgb(i, i, i);
                bitmap.Palette = palette;
            }

            var data = bitmap.LockBits(new Rectangle(0, 0, src.Width, src.Height), ImageLockMode.WriteOnly, format);
            try
            {
                int rowBytes = src.Width * src.Channels();
                long srcStride = src.Step();
                var row = new byte[rowBytes];
                int height = src.Height;
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(IntPtr.Add(src.Data, (int)(y * srcStride)), row, 0, rowBytes);
                    Marshal.Copy(row, 0, IntPtr.Add(data.Scan0, y * data.Stride), rowBytes);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return bitmap;
        }
    }
}
