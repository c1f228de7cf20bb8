/*
 * Draws a webcam snapshot, passed in as data, onto a print layout through GDI+ or SkiaSharp, and
 * builds a WPF Image for the on-screen view. Both print paths run one chain: optional horizontal
 * mirror, optional brightness, contrast and saturation adjustment, optional background removal,
 * sizing, rotation and drawing at Location in millimetres. Replace disposes each intermediate
 * image but never the caller's image. In Absolute mode the height always comes from the configured
 * width and the camera aspect ratio in the global camera settings, never from the stored height.
 * Validate reports problems with the scale and with camera availability.
 */
using ElveZo.Controls;
using ElveZo.Libraries;
using ElveZo.Models;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;  
using System.Management;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Drawing.Color;
using Image = System.Windows.Controls.Image;

namespace ElveZo.Templates
{
    public class WebcamTemplate : ImageTemplate, IBoundTemplate
    {
        /// <summary>
        /// &amp;&amp; binds tighter than ||. Scale mode needs a positive Scale, and Absolute mode
        /// needs a positive width and height, even though the stored height is otherwise ignored.
        /// Any other mode gives false, so nothing is drawn and Display returns null.
        /// </summary>
        [XmlIgnore]
        private bool RequiresRender => this.SizingOptions == ImageSizingOptions.Scale && this.Scale > 0 || this.SizingOptions == ImageSizingOptions.Absolute && this.Size.Width > 0 && this.Size.Height > 0;

        public static System.Drawing.Image CachedWebcam { get; set; }

        public string WebcamMoniker { get; set; }

        public string WebcamName { get; set; }

        public bool RemoveBackground { get; set; }

        public int ResolutionIndex { get; set; }

        /// <summary>
        /// Only 90, 270, -90 and -270 swap width and height in the paths below; 180 keeps them.
        /// </summary>
        public int Rotation { get; set; }

        /// <summary>
        /// Ermittelt das Kamera-Seitenverhältnis aus GeneralOptions.
        /// Wenn Auflösung gesetzt ist: Aspektverhältnis aus Breite/Höhe.
        /// Fallback: 16/9.
        /// </summary>
        private float GetCameraAspectRatio()
        {
            // Example: a preferred size of 1920 by 1080 gives 1.778. A missing setting or any
            // non-positive side falls back to 16/9, which is the same value.
            var camSettings = GeneralOptions.Current?.CameraSettings;
            if (camSettings != null && camSettings.PreferredWidth > 0 && camSettings.PreferredHeight > 0)
            {
                return (float)camSettings.PreferredWidth / camSettings.PreferredHeight;
            }
            return 16f / 9f;
        }

        public override void Render(Graphics g, object data, RenderingOptions options)
        {
            // Nothing is drawn when the template is hidden, the sizing is not usable, or data is
            // not a GDI+ image.
            if (Show && this.RequiresRender)
            {
                if (data is System.Drawing.Image)
                {
                    var webcam = data as System.Drawing.Image;
                    if (webcam is not null)
                    {
                        // Kamera-Aspektverhältnis aus den globalen CameraSettings ermitteln
                        float cameraAspect = GetCameraAspectRatio();

                        // Export: Höhe IMMER aus Breite + Kamera-Aspektverhältnis.
                        // Ignoriert gespeicherte Height-Werte (die in anderer Einheit stehen könnten).
                        float exportHeight = Size.Width / cameraAspect;

                        // Spiegelung anwenden falls aktiv (gleicher Flip wie in der Vorschau)
                        var camSettings = GeneralOptions.Current?.CameraSettings;
                        if (camSettings != null && camSettings.MirrorPreview)
                        {
                            // A copy is flipped, so the caller's image stays as it is for the
                            // next render.
                            webcam = (System.Drawing.Image)webcam.Clone();
                            webcam.RotateFlip(RotateFlipType.RotateNoneFlipX);
                        }

                        // Software-Bildverbesserung anwenden (falls aktiv)
                        if (camSettings != null && camSettings.SoftwareEnhancementEnabled)
                        {
                            // Replace disposes the mirrored copy once the adjusted image comes
                            // back, but never the caller's image.
                            webcam = Replace(webcam, Libraries.SkiaRenderer.AdjustImage(webcam,
                                camSettings.SoftwareBrightness,
                                camSettings.SoftwareContrast,
                                camSettings.SoftwareSaturation), data);
                        }

                        if (RemoveBackground)
                        {
                            using (var timer = new PerformanceTimer("Hintergrundentfernung (ONNX/RemBg)", 800))
                            {
                                // A background remover is created from the settings on every
                                // render.
                                var bgRemover = Libraries.Background.BackgroundRemoverFactory.CreateFromSettings();
                                webcam = Replace(webcam, bgRemover.RemoveBackground(webcam), data);
                            }
                        }

                        if (SizingOptions == ImageSizingOptions.Scale)
                        {
                            float s = Scale;
                            // Scale is a percentage, so 100 means unchanged and skips the copy; 50
                            // halves both sides.
                            if (s != 100f && Scale > 0)
                            {
                                webcam = Replace(webcam, webcam.Scale(s), data);
                            }
                        }
                        else if (SizingOptions == ImageSizingOptions.Absolute)
                        {
                            if (Size.Width > 0)
                            {
                                float dpi = options.TargetDPIX > 0 ? options.TargetDPIX : 96f;
                                // Example: 80 mm wide at 300 dpi gives 944 px; with a 16:9 camera
                                // the height is 45 mm, which gives 531 px.
                                int pxWidth = (int)(Size.Width * dpi / 25.4f);
                                int pxHeight = (int)(exportHeight * dpi / 25.4f);
                                webcam = Replace(webcam, webcam.Resize(pxWidth, pxHeight), data);
                            }
                        }

                        // Size on paper: as configured in Absolute mode, else the (scaled) picture
                        // at 96 DPI, as RenderSK draws it.
                        float widthMm = this.Size.Width, heightMm = exportHeight;
                        // Outside Absolute mode, or with zero width, the paper size comes from the
                        // pixel count at 96 DPI: 640 px becomes 169.33 mm.
                        if (SizingOptions != ImageSizingOptions.Absolute || this.Size.Width <= 0)
                        {
                            widthMm = webcam.Width * 25.4f / 96f;
                            heightMm = webcam.Height * 25.4f / 96f;
                        }

                        // Rotation anwenden; Rotate always gives a new bitmap
                        webcam = Replace(webcam, webcam.Rotate(this.Rotation), data);
                        // A quarter turn swaps width and height
                        if (this.Rotation == 90 || this.Rotation == 270 || this.Rotation == -90 || this.Rotation == -270)
                        {
                            (widthMm, heightMm) = (heightMm, widthMm);
                        }

                        // Bild-Auflösung auf Zieldruck-DPI setzen, damit die GDI+-Skalierung
                        // für den Druck davon ausgehen kann, dass die Pixel BEREITS in der korrekten
                        // Größe vorliegen und NICHT nochmals skaliert werden.
                        float targetDpi = options.TargetDPIX > 0 ? options.TargetDPIX : 96f;
                        (webcam as Bitmap).SetResolution(targetDpi, targetDpi);

                        // The border frames the same rectangle the image is drawn into, after any
                        // width and height swap.
                        if (options.ShowBorders)
                        {
                            g.DrawRectangle(new System.Drawing.Pen(new System.Drawing.SolidBrush(Color.Blue), 0.1f), this.Location.X, this.Location.Y, widthMm, heightMm);
                        }

                        // DestRect in mm: 1 Bildpixel = 1 Druckpixel (mm-Raster).
                        var destRect = new RectangleF(this.Location.X, this.Location.Y, widthMm, heightMm);
                        // The source rectangle covers the whole bitmap, so all of its pixels are
                        // stretched into destRect.
                        g.DrawImage(webcam, destRect, new RectangleF(0, 0, webcam.Width, webcam.Height), GraphicsUnit.Pixel);
                        // The final image is disposed here; each step above disposed the one it
                        // replaced.
                        webcam.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Rendert den Webcam-Snapshot auf den SkiaSharp Canvas.
        /// Positionierung in MM mit Kamera-Aspektverhältnis.
        /// Wendet Rotation, DPI-Skalierung (MM→Pixel) und optionale Hintergrundentfernung an.
        /// Unterstuetzt exakte Resize-Konfiguration wie der GDI+-Pfad (Breite, Aspekt -> Hoehe).
        /// </summary>
        public override void RenderSK(SkiaSharp.SKCanvas canvas, object data, RenderingOptions options)
        {
            // Same entry conditions as the GDI+ path.
            if (!Show || !this.RequiresRender || !(data is System.Drawing.Image))
                return;

            var webcam = data as System.Drawing.Image;
            if (webcam == null)
                return;

            // --- Spiegelung ---
            var camSettings = GeneralOptions.Current?.CameraSettings;
            // The mirror is applied before any other step, as in the GDI+ path.
            if (camSettings != null && camSettings.MirrorPreview)
            {
                // A copy is flipped, so the caller's image stays as it is for the next render.
                webcam = (System.Drawing.Image)webcam.Clone();
                webcam.RotateFlip(RotateFlipType.RotateNoneFlipX);
            }

            // --- Software-Bildverbesserung ---
            if (camSettings != null && camSettings.SoftwareEnhancementEnabled)
            {
                webcam = Replace(webcam, Libraries.SkiaRenderer.AdjustImage(webcam,
                    camSettings.SoftwareBrightness,
                    camSettings.SoftwareContrast,
                    camSettings.SoftwareSaturation), data);
                // Replace has already disposed the previous image if it was not the caller's, so
                // returning here leaves nothing to dispose.
                if (webcam == null) return;
            }

            // --- Hintergrundentfernung ---
            if (RemoveBackground)
            {
                using (var timer = new PerformanceTimer("Hintergrundentfernung SkiaSharp (ONNX/RemBg)", 800))
                {
                    var bgRemover = Libraries.Background.BackgroundRemoverFactory.CreateFromSettings();
                    webcam = Replace(webcam, bgRemover.RemoveBackground(webcam), data);
                }
                if (webcam == null) return;
            }

            // --- In SKBitmap konvertieren ---
            SkiaSharp.SKBitmap skBmp;
            // Copying into a new Bitmap hands ToSKBitmap a Bitmap whatever Image subtype arrived.
            // Once that copy is made, the GDI+ image is no longer needed.
            using (var gdiBmp = new System.Drawing.Bitmap(webcam))
            {
                skBmp = Libraries.SkiaRenderer.ToSKBitmap(gdiBmp);
            }
            if (webcam != data)
                webcam.Dispose();
            // A failed conversion draws nothing.
            if (skBmp == null) return;

            try
            {
                // --- DPI-Skalierung: mm → Pixel ---
                float dpiX = options.TargetDPIX > 0 ? options.TargetDPIX : 96f;

                // --- Größe (mm) ---
                float widthMm, heightMm;
                // Absolute mode works as in the GDI+ path: configured width, with the height taken
                // from the camera aspect.
                if (this.SizingOptions == ImageSizingOptions.Absolute && this.Size.Width > 0)
                {
                    // Konfigurierte Breite + Kamera-Aspekt bestimmen die Hoehe.
                    float aspect = GetCameraAspectRatio();
                    widthMm = this.Size.Width;
                    heightMm = this.Size.Width / aspect;
                }
                else
                {
                    // Example: 640 px at Scale 50 gives 640 * 0.5 * 25.4 / 96 = 84.67 mm.
                    float scale = this.SizingOptions == ImageSizingOptions.Scale && Scale > 0 ? Scale / 100f : 1f;
                    widthMm = skBmp.Width * scale * 25.4f / 96f;
                    heightMm = skBmp.Height * scale * 25.4f / 96f;
                }

                // The horizontal DPI is used for both axes. Example: 84.67 mm at 300 dpi gives
                // 1000 px.
                int pxWidth = (int)(widthMm * dpiX / 25.4f);
                int pxHeight = (int)(heightMm * dpiX / 25.4f);

                // A resize happens only when the target is positive and differs from the current
                // size; a zero-pixel target leaves the bitmap as it is.
                if (pxWidth > 0 && pxHeight > 0 && (pxWidth != skBmp.Width || pxHeight != skBmp.Height))
                {
                    var resized = Libraries.SkiaRenderer.Resize(skBmp, pxWidth, pxHeight, SkiaSharp.SKFilterMode.Linear);
                    skBmp.Dispose();
                    skBmp = resized;
                }

                // --- Rotation ---
                if (this.Rotation != 0)
                {
                    // Rotation comes after the resize, so the swapped pixel sides match the
                    // swapped millimetre sides below.
                    var rotated = Libraries.SkiaRenderer.Rotate(skBmp, this.Rotation);
                    skBmp.Dispose();
                    skBmp = rotated;

                    // Rotation swappt Breite/Höhe
                    if (this.Rotation == 90 || this.Rotation == 270 || this.Rotation == -90 || this.Rotation == -270)
                    {
                        float tmp = widthMm;
                        widthMm = heightMm;
                        heightMm = tmp;
                    }
                }

                // --- Debug-Rahmen ---
                if (options.ShowBorders)
                {
                    using (var borderPaint = new SkiaSharp.SKPaint())
                    {
                        borderPaint.Color = SkiaSharp.SKColors.Blue;
                        borderPaint.Style = SkiaSharp.SKPaintStyle.Stroke;
                        borderPaint.StrokeWidth = 0.1f;
                        // The border is drawn in millimetres, before the pixel transform is
                        // applied.
                        canvas.DrawRect(this.Location.X, this.Location.Y, widthMm, heightMm, borderPaint);
                    }
                }

                // --- Bild zeichnen: mm → Pixel via Canvas-Transform ---
                // Canvas arbeitet in Millimetern, wir brauchen aber Pixel-Koordinaten.
                // Lösung: Canvas-Save + Translate + Scale(mm→px) + DrawBitmap + Restore
                float mmToPxScale = 25.4f / dpiX;

                // Save and Restore keep the translate and scale from reaching later drawing on the
                // canvas. At 300 dpi each pixel becomes 0.0847 mm, so 1000 px cover 84.67 mm.
                canvas.Save();
                canvas.Translate(this.Location.X, this.Location.Y);
                canvas.Scale(mmToPxScale, mmToPxScale);
                canvas.DrawBitmap(skBmp, 0, 0);
                canvas.Restore();
            }
            finally
            {
                // The bitmap is disposed even if drawing throws.
                skBmp.Dispose();
            }
        }

        /// <summary>
        /// Disposes the image a render step replaced, unless it is the caller's.
        /// </summary>
        private static System.Drawing.Image Replace(System.Drawing.Image current, System.Drawing.Image next, object data)
        {
            // Example: if a step returns the same instance, nothing is disposed. If it returns a
            // new image, the old one is disposed unless it is data.
            if (next != current && current != data)
                current.Dispose();
            return next;
        }

        public override void Update(UIElement element, DisplayOptions options)
        {
            if (element is System.Windows.Controls.Image)
            {
                var image = element as System.Windows.Controls.Image;

                // When mm are converted, the offset is added in pixels before scaling. Example at
                // 96 DPI, Location.X 20 mm, Offset.X 10, Scale 2: (10 + 75) * 2 = 170.
                if (options.ConvertMMToPX)
                    image.Margin = new Thickness((options.Offset.X + Definitions.mmToPx(this.Location.X)) * options.Scale, (options.Offset.Y + Definitions.mmToPx(this.Location.Y)) * options.Scale, 0, 0);
                else
                    image.Margin = new Thickness((this.Location.X) * options.Scale, (this.Location.Y) * options.Scale, 0, 0);

                // WICHTIG: bei Resize-Einstellung die Größe in px aus der globalen Kamera-Auflösung
                // berechnen, um Verzerrungen durch Skalierung zu vermeiden.
                if (this.SizingOptions == ImageSizingOptions.Absolute && this.Size.Width > 0)
                {
                    // Example: 80 mm width with a 16:9 camera gives 45 mm height; converted at 96
                    // DPI that is 302 by 170 px before scaling.
                    float cameraAspect = GetCameraAspectRatio();
                    float mmHeight = this.Size.Width / cameraAspect;

                    if (options.ConvertMMToPX)
                    {
                        image.Width = Definitions.mmToPx(this.Size.Width) * options.Scale;
                        image.Height = Definitions.mmToPx(mmHeight) * options.Scale;
                    }
                    else
                    {
                        image.Width = this.Size.Width * options.Scale;
                        image.Height = mmHeight * options.Scale;
                    }
                }
                else if (this.SizingOptions == ImageSizingOptions.Scale && this.Scale > 0)
                {
                    // NaN lets the Image take the natural size of its source. Other sizing modes
                    // keep whatever size the element already had.
                    image.Width = double.NaN;
                    image.Height = double.NaN;
                }

                image.Visibility = Show ? Visibility.Visible : Visibility.Hidden;
                image.Name = this.Identifier;
                // Uniform keeps the aspect ratio inside the box set above.
                image.Stretch = Stretch.Uniform;

                // Spiegelung anwenden (nur für Kamerabilder, nicht für Templates)
                // Basiert nur auf globalen CameraSettings, NICHT auf Template-Konfiguration
                var camSettings = GeneralOptions.Current?.CameraSettings;
                if (camSettings?.MirrorPreview == true)
                {
                    // With the origin at the centre the flip mirrors the image in place; around
                    // the default origin it would flip about the left edge and leave its box.
                    image.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
                    image.RenderTransform = new ScaleTransform(-1, 1); // Horizontal spiegeln
                }
                else
                {
                    // Clearing the transform undoes an earlier mirror on a reused element.
                    image.RenderTransform = null;
                }
            }
        }

        /// <summary>
        /// The Image is returned without a picture source set here; Update only sets position,
        /// size, visibility and mirroring.
        /// </summary>
        public override UIElement Display(DisplayOptions options)
        {
            if (Show && this.RequiresRender)
            {
                var element = new Image();

                this.Update(element, options);

                return element;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// As an iterator, nothing runs, including camera enumeration, until the caller enumerates
        /// the result.
        /// </summary>
        public override IEnumerable<string> Validate()
        {
            if (Show)
            {
                if (this.Scale <= 0)
                    yield return "Die Skalierung muss größer 0 sein";

                var cameras = Libraries.WebcamCapture.GetVideoDevices(false);
                if (cameras == null || cameras.Count == 0)
                    yield return "Keine Webcam gefunden";
                else
                {
                    // Without camera settings the index defaults to 0. The check uses the global
                    // camera index, not WebcamMoniker or WebcamName.
                    int globalCameraIndex = GeneralOptions.Current?.CameraSettings?.CameraIndex ?? 0;
                    if (!cameras.Any(x => x.Index == globalCameraIndex))
                        yield return $"Die eingestellte Kamera (Index {globalCameraIndex}) ist nicht verfügbar";
                }
            }
        }

        public string BoundIdentifier { get; set; }
    }
}
