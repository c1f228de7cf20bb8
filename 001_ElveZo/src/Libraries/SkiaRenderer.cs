using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SkiaSharp;

namespace ElveZo.Libraries
{
    /// <summary>
    /// Provides SkiaSharp-based image rendering utilities as an alternative to System.Drawing.Common.
    /// </summary>
    /// <remarks>
    /// Includes conversions between SkiaSharp, System.Drawing and WPF bitmaps and colors,
    /// as well as common 2D operations such as resizing, rotating, color adjustment and text drawing.
    /// </remarks>
    public static class SkiaRenderer
    {
        /// <summary>
        /// Converts a System.Drawing.Bitmap to an SKBitmap (SkiaSharp bitmap).
        /// </summary>
        /// <param name="bitmap">The System.Drawing.Bitmap to convert.</param>
        /// <returns>An SKBitmap instance representing the same image, or null if input is null.</returns>
        /// <example>
        /// <code>
        /// System.Drawing.Bitmap drawingBitmap = new System.Drawing.Bitmap("image.jpg");
        /// SKBitmap skiaBitmap = SkiaRenderer.ToSKBitmap(drawingBitmap);
        /// </code>
        /// </example>
        public static SKBitmap? ToSKBitmap(Bitmap? bitmap)
        {
            // A null bitmap gives null rather than throwing, so callers can pass an optional frame
            // straight through.
            if (bitmap == null)
                return null;

            // Locking as Format32bppArgb makes GDI+ hand back 32-bit BGRA rows whatever the stored
            // format is, which matches the Bgra8888 layout allocated below.
            var bitmapData = bitmap.LockBits(
                new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                ImageLockMode.ReadOnly,
                System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            try
            {
                // The GDI+ buffer is unpremultiplied ARGB and this info declares it so; the bytes
                // are copied as they are and Skia converts the alpha when it draws.
                var info = new SKImageInfo(bitmap.Width, bitmap.Height, SKColorType.Bgra8888, SKAlphaType.Unpremul);
                var skBitmap = new SKBitmap(info);

                // Copy pixel data
                IntPtr dest = skBitmap.GetPixels();
                IntPtr source = bitmapData.Scan0;
                // Row padding is counted in the size, for example a stride of 400 bytes and a
                // height of 300 rows gives 120000 bytes.
                int numBytes = Math.Abs(bitmapData.Stride) * bitmap.Height;
                unsafe
                {
                    // A single block copy assumes the Skia row size equals the GDI+ stride; at 4
                    // bytes per pixel both are normally width * 4.
                    Buffer.MemoryCopy(source.ToPointer(), dest.ToPointer(), numBytes, numBytes);
                }

                return skBitmap;
            }
            finally
            {
                // Unlocking in finally releases the GDI+ lock even when the allocation or the copy
                // throws.
                bitmap.UnlockBits(bitmapData);
            }
        }

        /// <summary>
        /// Converts an SKBitmap (SkiaSharp bitmap) to a System.Drawing.Bitmap.
        /// </summary>
        /// <param name="skBitmap">The SKBitmap to convert.</param>
        /// <returns>A System.Drawing.Bitmap instance representing the same image, or null if input is null.</returns>
        /// <example>
        /// <code>
        /// SKBitmap skiaBitmap = SkiaRenderer.LoadFromFile("image.jpg");
        /// System.Drawing.Bitmap drawingBitmap = SkiaRenderer.ToBitmap(skiaBitmap);
        /// </code>
        /// </example>
        public static Bitmap? ToBitmap(SKBitmap? skBitmap)
        {
            if (skBitmap == null)
                return null;

            // Both sides are 32 bits per pixel, so a single block copy can move every row at once.
            var bitmap = new Bitmap(skBitmap.Width, skBitmap.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            var bitmapData = bitmap.LockBits(
                new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                ImageLockMode.WriteOnly,
                System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            try
            {
                // Copy pixel data; Skia converts premultiplied pixels to the straight alpha of
                // Format32bppArgb as it copies each row into the destination stride.
                var info = new SKImageInfo(bitmap.Width, bitmap.Height, SKColorType.Bgra8888, SKAlphaType.Unpremul);
                using var pixmap = skBitmap.PeekPixels();
                pixmap.ReadPixels(info, bitmapData.Scan0, bitmapData.Stride);
            }
            finally
            {
                bitmap.UnlockBits(bitmapData);
            }

            return bitmap;
        }

        /// <summary>
        /// Converts an SKBitmap to a WriteableBitmap for use in WPF UI controls.
        /// Uses default 96 DPI.
        /// </summary>
        /// <param name="skBitmap">The SKBitmap to convert.</param>
        /// <returns>
        /// A WriteableBitmap suitable for displaying in WPF Image controls, or null if input is null.
        /// </returns>
        /// <example>
        /// <code>
        /// SKBitmap skiaBitmap = SkiaRenderer.LoadFromFile("image.jpg");
        /// WriteableBitmap wpfBitmap = SkiaRenderer.ToWriteableBitmap(skiaBitmap);
        /// MyImageControl.Source = wpfBitmap;
        /// </code>
        /// </example>
        public static WriteableBitmap? ToWriteableBitmap(SKBitmap? skBitmap)
        {
            // 96 DPI makes one WPF device-independent unit equal one pixel, so the image shows at
            // its pixel size.
            return ToWriteableBitmap(skBitmap, 96, 96);
        }

        /// <summary>
        /// Converts an SKBitmap to a WriteableBitmap for use in WPF UI controls with custom DPI.
        /// </summary>
        /// <param name="skBitmap">The SKBitmap to convert.</param>
        /// <param name="dpiX">Horizontal resolution in dots per inch.</param>
        /// <param name="dpiY">Vertical resolution in dots per inch.</param>
        /// <returns>
        /// A WriteableBitmap suitable for displaying in WPF Image controls, or null if input is null.
        /// </returns>
        public static WriteableBitmap? ToWriteableBitmap(SKBitmap? skBitmap, double dpiX, double dpiY)
        {
            if (skBitmap == null)
                return null;

            var writeableBitmap = new WriteableBitmap(
                skBitmap.Width,
                skBitmap.Height,
                dpiX,
                dpiY,
                // Premultiplied pixels keep their meaning in WPF's premultiplied format.
                skBitmap.AlphaType == SKAlphaType.Premul ? System.Windows.Media.PixelFormats.Pbgra32 : System.Windows.Media.PixelFormats.Bgra32,
                null);

            // The back buffer can only be written between Lock and Unlock; the dirty rect makes
            // WPF redraw the image once it is unlocked.
            writeableBitmap.Lock();
            try
            {
                // Copy pixel data
                IntPtr source = skBitmap.GetPixels();
                IntPtr dest = writeableBitmap.BackBuffer;
                // The copy size comes from the source row size and assumes the back buffer stride
                // is the same.
                int numBytes = skBitmap.RowBytes * skBitmap.Height;
                unsafe
                {
                    Buffer.MemoryCopy(source.ToPointer(), dest.ToPointer(), numBytes, numBytes);
                }

                // Mark area as dirty
                writeableBitmap.AddDirtyRect(new System.Windows.Int32Rect(0, 0, skBitmap.Width, skBitmap.Height));
            }
            finally
            {
                writeableBitmap.Unlock();
            }

            return writeableBitmap;
        }

        /// <summary>
        /// Loads an SKBitmap from a file path.
        /// </summary>
        /// <param name="filePath">Path to the image file.</param>
        /// <returns>An SKBitmap instance, or null if the file doesn't exist or cannot be loaded.</returns>
        /// <example>
        /// <code>
        /// SKBitmap? bitmap = SkiaRenderer.LoadFromFile("photo.jpg");
        /// if (bitmap != null)
        /// {
        ///     WriteableBitmap? displayBitmap = SkiaRenderer.ToWriteableBitmap(bitmap);
        /// }
        /// </code>
        /// </example>
        public static SKBitmap? LoadFromFile(string filePath)
        {
            // A missing file gives null at once; Decode also gives null for a file it cannot read.
            if (!File.Exists(filePath))
                return null;

            return SKBitmap.Decode(filePath);
        }

        /// <summary>
        /// Saves an SKBitmap to a file.
        /// </summary>
        /// <param name="bitmap">The bitmap to save.</param>
        /// <param name="filePath">Output file path.</param>
        /// <param name="format">Image format (default: PNG).</param>
        /// <param name="quality">JPEG/WEBP quality from 0-100 (default: 100).</param>
        /// <example>
        /// <code>
        /// var exportBitmap = SkiaRenderer.ToSKBitmap(canvasBitmap);
        /// SkiaRenderer.SaveToFile(exportBitmap, "output.png");
        /// SkiaRenderer.SaveToFile(exportBitmap, "output.jpg", SKEncodedImageFormat.Jpeg, 90);
        /// </code>
        /// </example>
        public static void SaveToFile(SKBitmap bitmap, string filePath, SKEncodedImageFormat format = SKEncodedImageFormat.Png, int quality = 100)
        {
            // The parameter is not nullable, but a null bitmap is still ignored and no file is
            // created.
            if (bitmap == null)
                return;

            using var image = SKImage.FromBitmap(bitmap);
            using var data = image.Encode(format, quality);
            // Create truncates an existing file, so no old trailing bytes stay behind the new data.
            using var stream = File.Create(filePath);
            data.SaveTo(stream);
        }

        /// <summary>
        /// Creates a new SKBitmap with the specified dimensions.
        /// </summary>
        /// <param name="width">Width in pixels.</param>
        /// <param name="height">Height in pixels.</param>
        /// <param name="backgroundColor">Optional background color (defaults to transparent).</param>
        /// <returns>A new SKBitmap instance.</returns>
        /// <example>
        /// <code>
        /// SKBitmap bitmap = SkiaRenderer.CreateBitmap(800, 600, SKColors.White);
        /// </code>
        /// </example>
        public static SKBitmap CreateBitmap(int width, int height, SKColor? backgroundColor = null)
        {
            var info = new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Premul);
            var bitmap = new SKBitmap(info);

            // Without a colour, the pixels are cleared to transparent.
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(backgroundColor ?? SKColors.Transparent);
            }

            return bitmap;
        }

        /// <summary>
        /// Creates a resized copy of an SKBitmap.
        /// </summary>
        /// <param name="source">The source bitmap.</param>
        /// <param name="newWidth">Target width in pixels.</param>
        /// <param name="newHeight">Target height in pixels.</param>
        /// <param name="filterMode">Scaling filter mode (default: linear).</param>
        /// <returns>A new resized SKBitmap instance, or null if source is null.</returns>
        public static SKBitmap? Resize(SKBitmap? source, int newWidth, int newHeight, SKFilterMode filterMode = SKFilterMode.Linear)
        {
            if (source == null)
                return null;

            // The copy keeps the source colour and alpha types, so only the size changes.
            var info = new SKImageInfo(newWidth, newHeight, source.ColorType, source.AlphaType);
            var resized = new SKBitmap(info);

            source.ScalePixels(resized, new SKSamplingOptions(filterMode));
            return resized;
        }

        /// <summary>
        /// Creates a bitmap with adjusted brightness.
        /// </summary>
        /// <param name="source">The source bitmap.</param>
        /// <param name="factor">Brightness adjustment factor (1.0 = no change).</param>
        /// <returns>A new bitmap with adjusted brightness, or null if source is null.</returns>
        public static SKBitmap? AdjustBrightness(SKBitmap? source, float factor)
        {
            if (source == null)
                return null;

            var info = new SKImageInfo(source.Width, source.Height, source.ColorType, source.AlphaType);
            var adjusted = new SKBitmap(info);

            // Drawing through a colour-filtered paint creates a new bitmap and leaves the source
            // untouched.
            using var canvas = new SKCanvas(adjusted);
            using var paint = new SKPaint();

            // Create a color filter matrix for brightness adjustment
            float[] matrix = new float[]
            {
                factor, 0, 0, 0, 0,
                0, factor, 0, 0, 0,
                0, 0, factor, 0, 0,
                0, 0, 0, 1, 0
            };

            // The filter scales R, G and B by the factor and leaves alpha alone; for example a
            // factor of 1.5 turns a channel value of 0.4 into 0.6, and the result is clamped to 1.
            paint.ColorFilter = SKColorFilter.CreateColorMatrix(matrix);
            canvas.DrawBitmap(source, 0, 0, paint);

            return adjusted;
        }

        /// <summary>
        /// Applies brightness, contrast, and saturation adjustments to an image.
        /// </summary>
        /// <param name="source">The source bitmap.</param>
        /// <param name="brightness">Brightness adjustment in range -100 to +100.</param>
        /// <param name="contrast">Contrast adjustment in range -100 to +100.</param>
        /// <param name="saturation">Saturation adjustment in range -100 to +100.</param>
        /// <returns>A new bitmap with adjustments applied, or a copy of source if all adjustments are zero.</returns>
        /// <example>
        /// <code>
        /// var adjusted = SkiaRenderer.AdjustImage(sourceBitmap, 20f, 30f, -15f);
        /// </code>
        /// </example>
        public static SKBitmap? AdjustImage(SKBitmap? source, float brightness, float contrast, float saturation)
        {
            if (source == null)
                return null;

            // Quick return if no adjustments needed
            if (Math.Abs(brightness) < 0.01f && Math.Abs(contrast) < 0.01f && Math.Abs(saturation) < 0.01f)
                return source.Copy();

            var info = new SKImageInfo(source.Width, source.Height, source.ColorType, source.AlphaType);
            var result = new SKBitmap(info);

            using var canvas = new SKCanvas(result);
            using var paint = new SKPaint();

            // Convert adjustments to standard ranges
            // Brightness: -100 to +100 -> -0.5 to +0.5
            float brightnessF = brightness / 200f;

            // Contrast: -100 to +100 -> multiplier
            float contrastF = (contrast + 100f) / 100f;
            // The offset keeps mid grey fixed; for example contrast 50 gives contrastF 1.5 and an
            // offset of -0.25, so 0.5 maps to 0.5.
            float contrastOffset = (1f - contrastF) * 0.5f;

            // Saturation: -100 to +100 -> multiplier (0 = grayscale, 1 = normal, 2 = 200% saturation)
            float satF = (saturation + 100f) / 100f;
            float satInv = 1f - satF;
            // Each channel is mixed toward the Rec. 709 luma, using the weights 0.2126, 0.7152 and
            // 0.0722, which add up to 1.
            float satR = satInv * 0.2126f;
            float satG = satInv * 0.7152f;
            float satB = satInv * 0.0722f;

            // Create combined color matrix: Order is Saturation -> Contrast -> Brightness
            float[] matrix = new float[]
            {
                (satR + satF) * contrastF, satG * contrastF, satB * contrastF, 0, contrastOffset + brightnessF,
                satR * contrastF, (satG + satF) * contrastF, satB * contrastF, 0, contrastOffset + brightnessF,
                satR * contrastF, satG * contrastF, (satB + satF) * contrastF, 0, contrastOffset + brightnessF,
                0, 0, 0, 1, 0
            };

            paint.ColorFilter = SKColorFilter.CreateColorMatrix(matrix);
            canvas.DrawBitmap(source, 0, 0, paint);

            return result;
        }

        /// <summary>
        /// Applies brightness, contrast, and saturation adjustments to a System.Drawing.Bitmap.
        /// </summary>
        /// <param name="source">The source bitmap.</param>
        /// <param name="brightness">Brightness adjustment in range -100 to +100.</param>
        /// <param name="contrast">Contrast adjustment in range -100 to +100.</param>
        /// <param name="saturation">Saturation adjustment in range -100 to +100.</param>
        /// <returns>A new bitmap with adjustments applied.</returns>
        public static System.Drawing.Bitmap? AdjustImage(System.Drawing.Bitmap? source, float brightness, float contrast, float saturation)
        {
            if (source == null)
                return null;

            // The no-change check is repeated here so that case skips the round trip through
            // SkiaSharp.
            if (Math.Abs(brightness) < 0.01f && Math.Abs(contrast) < 0.01f && Math.Abs(saturation) < 0.01f)
                return new System.Drawing.Bitmap(source);

            using var skSource = ToSKBitmap(source);
            // Both intermediate bitmaps are disposed once ToBitmap has copied the result into a
            // new GDI+ bitmap.
            using var result = AdjustImage(skSource, brightness, contrast, saturation);
            return ToBitmap(result);
        }

        /// <summary>
        /// Applies brightness, contrast, and saturation adjustments to a System.Drawing.Image.
        /// </summary>
        /// <param name="source">The source image.</param>
        /// <param name="brightness">Brightness adjustment in range -100 to +100.</param>
        /// <param name="contrast">Contrast adjustment in range -100 to +100.</param>
        /// <param name="saturation">Saturation adjustment in range -100 to +100.</param>
        /// <returns>A new image with adjustments applied.</returns>
        public static System.Drawing.Image? AdjustImage(System.Drawing.Image? source, float brightness, float contrast, float saturation)
        {
            if (source == null)
                return null;

            // Copying into a Bitmap lets any Image subclass use the Bitmap overload; the copy is
            // disposed after that overload returns its own new bitmap.
            using var bitmap = new System.Drawing.Bitmap(source);
            return AdjustImage(bitmap, brightness, contrast, saturation);
        }

        /// <summary>
        /// Rotates an SKBitmap by the specified angle.
        /// </summary>
        /// <param name="source">The source bitmap.</param>
        /// <param name="degrees">Rotation angle in degrees (clockwise).</param>
        /// <returns>A new rotated SKBitmap instance, or null if source is null.</returns>
        /// <example>
        /// <code>
        /// SKBitmap rotated = SkiaRenderer.Rotate(originalBitmap, 90f);
        /// </code>
        /// </example>
        public static SKBitmap? Rotate(SKBitmap? source, float degrees)
        {
            if (source == null)
                return null;

            // Calculate the new dimensions
            var radians = degrees * Math.PI / 180.0;
            var cos = Math.Abs(Math.Cos(radians));
            var sin = Math.Abs(Math.Sin(radians));
            
            // The size is the bounding box of the rotated rectangle; for example 100x50 turned by
            // 90 degrees gives 50x100. The cast rounds down, so odd angles can clip a fractional
            // edge.
            var newWidth = (int)(source.Width * cos + source.Height * sin);
            var newHeight = (int)(source.Width * sin + source.Height * cos);

            var info = new SKImageInfo(newWidth, newHeight, source.ColorType, source.AlphaType);
            var rotated = new SKBitmap(info);

            using var canvas = new SKCanvas(rotated);
            canvas.Clear(SKColors.Transparent);

            // Move to center, rotate, then move back
            canvas.Translate(newWidth / 2f, newHeight / 2f);
            canvas.RotateDegrees(degrees);
            canvas.Translate(-source.Width / 2f, -source.Height / 2f);

            canvas.DrawBitmap(source, 0, 0);
            return rotated;
        }

        /// <summary>
        /// Draws text with custom font and styling on an SKCanvas.
        /// </summary>
        /// <param name="canvas">The canvas to draw on.</param>
        /// <param name="text">The text to draw.</param>
        /// <param name="x">X coordinate (left edge by default).</param>
        /// <param name="y">Y coordinate (baseline, not top).</param>
        /// <param name="fontFamily">Font family name (e.g., "Arial", "Consolas").</param>
        /// <param name="fontSize">Font size in points.</param>
        /// <param name="color">Text color.</param>
        /// <param name="weight">Font weight (default: Normal).</param>
        /// <param name="align">Text alignment (default: Left).</param>
        /// <example>
        /// <code>
        /// var canvas = new SKCanvas(bitmap);
        /// SkiaRenderer.DrawText(canvas, "Hello!", 50, 100, "Arial", 24, SKColors.Black);
        /// </code>
        /// </example>
        public static void DrawText(SKCanvas canvas, string text, float x, float y, 
            string fontFamily, float fontSize, SKColor color, 
            SKFontStyleWeight weight = SKFontStyleWeight.Normal,
            SKTextAlign align = SKTextAlign.Left)
        {
            // A new typeface and font are built and disposed on every call, so there is no font
            // cache to keep in sync.
            using var typeface = SKTypeface.FromFamilyName(fontFamily, weight, SKFontStyleWidth.Normal, SKFontStyleSlant.Upright);
            using var font = new SKFont(typeface, fontSize, 1.0f, 0.0f);
            using var paint = new SKPaint
            {
                Color = color,
                IsAntialias = true
            };

            // Adjust x based on alignment
            float adjustedX = x;
            // The x position is shifted by the measured advance width, so the same left-aligned
            // draw call handles centre and right alignment.
            if (align != SKTextAlign.Left)
            {
                float textWidth = font.MeasureText(text, null);
                if (align == SKTextAlign.Center)
                    adjustedX = x - textWidth / 2f;
                else if (align == SKTextAlign.Right)
                    adjustedX = x - textWidth;
            }

            canvas.DrawText(text, adjustedX, y, font, paint);
        }

        /// <summary>
        /// Measures the dimensions of text with a specific font.
        /// </summary>
        /// <param name="text">The text to measure.</param>
        /// <param name="fontFamily">Font family name.</param>
        /// <param name="fontSize">Font size in points.</param>
        /// <param name="weight">Font weight (default: Normal).</param>
        /// <returns>The bounding rectangle of the text.</returns>
        public static SKRect MeasureText(string text, string fontFamily, float fontSize, 
            SKFontStyleWeight weight = SKFontStyleWeight.Normal)
        {
            using var typeface = SKTypeface.FromFamilyName(fontFamily, weight, SKFontStyleWidth.Normal, SKFontStyleSlant.Upright);
            using var font = new SKFont(typeface, fontSize, 1.0f, 0.0f);
            // The returned bounds are relative to the baseline origin, so Top is usually negative.
            font.MeasureText(text, out var bounds, null);
            return bounds;
        }

        /// <summary>
        /// Converts a System.Drawing.Color to an SKColor.
        /// </summary>
        /// <param name="color">The System.Drawing.Color to convert.</param>
        /// <returns>An equivalent SKColor instance.</returns>
        public static SKColor ToSKColor(System.Drawing.Color color)
        {
            // SKColor takes alpha last, while FromArgb below takes it first.
            return new SKColor(color.R, color.G, color.B, color.A);
        }

        /// <summary>
        /// Converts an SKColor to a System.Drawing.Color.
        /// </summary>
        /// <param name="color">The SKColor to convert.</param>
        /// <returns>An equivalent System.Drawing.Color instance.</returns>
        public static System.Drawing.Color ToDrawingColor(SKColor color)
        {
            return System.Drawing.Color.FromArgb(color.Alpha, color.Red, color.Green, color.Blue);
        }

        /// <summary>
        /// Converts a System.Windows.Media.Color to an SKColor.
        /// </summary>
        /// <param name="color">The WPF Color to convert.</param>
        /// <returns>An equivalent SKColor instance.</returns>
        public static SKColor ToSKColor(System.Windows.Media.Color color)
        {
            return new SKColor(color.R, color.G, color.B, color.A);
        }
    }
}
