using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using Grid = System.Windows.Controls.Grid;
using System.Windows.Media.Imaging;

namespace ElveZo
{
    /// <summary>
    /// Erweiterungen für System.Drawing-Bilder.
    /// </summary>
    public static class ImageExtensions
    {
        /// <summary>
        /// Dekodiert das Bild aus einer Kopie der Daten, damit keine Datei gesperrt bleibt.
        /// </summary>
        public static Image FromByteArray(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            using (var image = Image.FromStream(stream))
            {
                return new Bitmap(image);
            }
        }

        public static byte[] ToByteArray(this Image img)
        {
            using (var stream = new MemoryStream())
            {
                img.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Skaliert das Bild prozentual, 100 = unverändert.
        /// </summary>
        public static Image Scale(this Image img, float percent)
        {
            return img.Resize(Scale(img.Width, img.Height, percent));
        }

        public static Size Scale(int width, int height, float percent)
        {
            return new Size(Math.Max(1, (int)(width * percent / 100f)), Math.Max(1, (int)(height * percent / 100f)));
        }

        public static Image Resize(this Image img, int width, int height)
        {
            var result = new Bitmap(Math.Max(1, width), Math.Max(1, height));
            using (var g = Graphics.FromImage(result))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                g.DrawImage(img, 0, 0, result.Width, result.Height);
            }
            return result;
        }

        public static Image Resize(this Image img, Size size)
        {
            return img.Resize(size.Width, size.Height);
        }

        /// <summary>
        /// Dreht das Bild um die angegebenen Grad; Vielfache von 90 verlustfrei.
        /// </summary>
        public static Bitmap Rotate(this Image img, int degrees)
        {
            var result = new Bitmap(img);
            switch (((degrees % 360) + 360) % 360)
            {
                case 0:
                    return result;
                case 90:
                    result.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    return result;
                case 180:
                    result.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    return result;
                case 270:
                    result.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    return result;
            }

            double radians = degrees * Math.PI / 180;
            double cos = Math.Abs(Math.Cos(radians)), sin = Math.Abs(Math.Sin(radians));
            var rotated = new Bitmap((int)Math.Ceiling(img.Width * cos + img.Height * sin), (int)Math.Ceiling(img.Width * sin + img.Height * cos));
            using (var g = Graphics.FromImage(rotated))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.TranslateTransform(rotated.Width / 2f, rotated.Height / 2f);
                g.RotateTransform(degrees);
                g.DrawImage(result, -img.Width / 2f, -img.Height / 2f, img.Width, img.Height);
            }
            result.Dispose();
            return rotated;
        }

        public static BitmapImage ToWPFImage(this Image img)
        {
            var result = new BitmapImage();
            result.BeginInit();
            result.CacheOption = BitmapCacheOption.OnLoad;
            result.StreamSource = new MemoryStream(img.ToByteArray());
            result.EndInit();
            result.Freeze();
            return result;
        }

        /// <summary>
        /// Platzhalterbild einer Webcam in der angegebenen Auflösung, für die Vorschau im Editor.
        /// </summary>
        public static Image WebcamPlaceholder(this Size size)
        {
            var result = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height));
            using (var g = Graphics.FromImage(result))
            using (var pen = new Pen(Color.DimGray, Math.Max(1, result.Width / 100f)))
            {
                g.Clear(Color.LightGray);
                g.DrawLine(pen, 0, 0, result.Width, result.Height);
                g.DrawLine(pen, result.Width, 0, 0, result.Height);
                g.DrawRectangle(pen, 0, 0, result.Width - 1, result.Height - 1);
            }
            return result;
        }

        public static void AddWarning(this Grid grid, string text, System.Windows.Point position)
        {
            // Ein leerer Text (z.B. der Status eines bereiten Druckers) ist keine Warnung
            if (string.IsNullOrWhiteSpace(text))
                return;

            var warning = new Warning(text)
            {
                Margin = new System.Windows.Thickness(position.X, position.Y, 0, 0)
            };
            grid.Children.Add(warning);
        }
    }
}
