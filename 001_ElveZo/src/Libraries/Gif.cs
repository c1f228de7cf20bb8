/*
 * Loads an image file into a Gif object. The object holds, for each frame, one Bitmap, a raw byte
 * copy and a delay, plus size, resolution, pixel format, palette and a loop flag taken from the
 * source image. IsGif compares the decoder's raw format, and its file overload turns any load
 * failure into false. Load returns null when the file decodes but is not a GIF; it does not catch
 * a failure to open the file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace ElveZo.Libraries
{
    public class Gif
    {
        public bool IsLooped { get; set; }

        public Size Size { get; set; }

        public float DpiX { get; set; }

        public float DpiY { get; set; }

        public PixelFormat PixelFormat { get; set; }

        public ColorPalette Palette { get; set; }

        public List<GifFrame> Frames { get; private set; } = new List<GifFrame>();

        public static bool IsGif(string file)
        {
            try
            {
                using (var img = Image.FromFile(file))
                {
                    return IsGif(img);
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public static bool IsGif(Image img)
        {
            return img.RawFormat.Equals(ImageFormat.Gif);
        }

        public static Gif Load(string file)
        {
            using (var img = Image.FromFile(file))
            {
                if (IsGif(img))
                {
                    // The first frame dimension of a GIF is its time axis, so the frame count is
                    // the number of animation frames.
                    var dimension = new FrameDimension(img.FrameDimensionsList[0]);
                    var frameCount = img.GetFrameCount(dimension);

                    var frames = new List<GifFrame>();
                    for (var i = 0; i < frameCount; i++)
                    {
                        // Selecting the frame changes what new Bitmap(img) copies, so both copies
                        // below come from frame i.
                        img.SelectActiveFrame(dimension, i);

                        using var frame = new Bitmap(img);
                        var data = frame.LockBits(new Rectangle(0, 0, frame.Width, frame.Height),
                            ImageLockMode.ReadOnly, frame.PixelFormat);
                        // Stride includes any row padding, so a row of Raw can be longer than
                        // Width times bytes per pixel.
                        var length = data.Stride * data.Height;
                        var raw = new byte[length];
                        Marshal.Copy(data.Scan0, raw, 0, length);
                        frame.UnlockBits(data);

                        // The delay property holds one 32-bit value per frame, read at byte offset
                        // i * 4. Multiplying by 10 turns GIF hundredths of a second into
                        // milliseconds, so 5 becomes 50.
                        frames.Add(new GifFrame
                        {
                            // Ohne Verzögerungsangabe (0x5100) folgt das nächste Bild sofort
                            Delay = Array.IndexOf(img.PropertyIdList, 0x5100) >= 0 ? BitConverter.ToInt32(img.GetPropertyItem(0x5100).Value, i * 4) * 10 : 0,
                            Image = new Bitmap(img),
                            Raw = raw
                        });
                    }

                    // IsLooped is true only when the loop property exists and its first 16-bit
                    // value is not 1.
                    return new Gif
                    {
                        Size = img.Size,
                        DpiX = img.HorizontalResolution,
                        DpiY = img.VerticalResolution,
                        PixelFormat = img.PixelFormat,
                        Palette = img.Palette,
                        Frames = frames,
                        // Ohne Angabe der Wiederholungen (0x5101, z.B. ein statisches GIF) wird nicht wiederholt
                        IsLooped = Array.IndexOf(img.PropertyIdList, 0x5101) >= 0 && !(BitConverter.ToInt16(img.GetPropertyItem(0x5101).Value, 0) == 1)
                    };
                }
            }

            return null;
        }
    }

    /// <summary>
    /// GifFrame is a struct, so copying one copies references to the same Bitmap and byte array.
    /// </summary>
    public struct GifFrame
    {
        public Bitmap Image { get; set; }

        public int Delay { get; set; }

        public byte[] Raw { get; set; }
    }
}
