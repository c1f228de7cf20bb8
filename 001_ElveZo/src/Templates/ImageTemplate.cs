namespace ElveZo.Templates
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Windows.Controls;
    using System.Xml.Serialization;
    using ElveZo.Libraries;
    using ElveZo.Models;
    using SkiaSharp;

    /// <summary>
    /// Template zur Darstellung eines Bildes
    /// </summary>
    public class ImageTemplate : Template
    {
        #region Properties
        /// <summary>
        /// Ob das Bild druckbar ist, dies soll nur von den Gif-Varianten überschrieben werden, damit ein Standardbild auf dem Druck dargestellt wird
        /// </summary>
        [XmlIgnore]
        public bool Printable { get; protected set; } = true;

        /// <summary>
        /// Position des Bildes
        /// </summary>
        public PointF Location { get; set; }

        /// <summary>
        /// Pfad zu Bilddatei
        /// </summary>
        public string Image { get; set; }

        /// <summary>
        /// Skalierung des Bildes
        /// </summary>
        public float Scale { get; set; } = 100f;

        /// <summary>
        /// Bestimmt, ob mit Prozent oder der Bildgröße skaliert wird
        /// </summary>
        public ImageSizingOptions SizingOptions { get; set; } = ImageSizingOptions.Scale;
        
        /// <summary>
        /// Die Größe des Bildes im Label
        /// </summary>
        public SizeF Size { get; set; }

        #endregion

        #region Public Methods
        /// <summary>
        /// Zeichnet das Bild
        /// </summary>
        /// <param name="g">Referenz zum GDI-Objekt des Labels</param>
        /// <param name="options">Optionen zur Darstellung</param>
        public override void Render(Graphics g, RenderingOptions options)
        {
            if (Show && !string.IsNullOrWhiteSpace(Image) && File.Exists(Image))
            {
                Bitmap gif = (Bitmap)ImageExtensions.FromByteArray(File.ReadAllBytes(Image));

                if (SizingOptions == ImageSizingOptions.Scale)
                {
                    // Prozentuale Skalierung
                    float scale = Scale;

                    // Scale 100 means no change, and zero or negative values are ignored, leaving
                    // the image at its file size.
                    if (scale != 100 && Scale > 0)
                    {
                        using (var original = gif) gif = (Bitmap)ImageExtensions.Scale(original, scale);
                    }

                    // Wie RenderSK: die Pixel der Datei gelten als 96 dpi
                    gif.SetResolution(96f, 96f);
                }
                else if (SizingOptions == ImageSizingOptions.Absolute)
                {
                    // Größe in mm vom Drucker-DPI zu Pixeln konvertieren
                    if (Size.Width > 0 && Size.Height > 0)
                    {
                        float printDpi = options.TargetDPIX > 0 ? options.TargetDPIX : 96f;
                        // Converts millimetres to printer pixels: 50 mm at 300 dpi gives 50 × 300
                        // / 25.4 ≈ 590 px, truncated.
                        int pixelWidth = (int)(Size.Width * printDpi / 25.4f);
                        int pixelHeight = (int)(Size.Height * printDpi / 25.4f);
                        using (var original = gif) gif = (Bitmap)ImageExtensions.Resize(original, pixelWidth, pixelHeight);
                        gif.SetResolution(printDpi, printDpi);
                    }
                }


                if (options.ShowBorders)
                {
                    // The border has the size the bitmap is drawn at, in millimetres (the page
                    // unit of g), from its pixels and resolution.
                    g.DrawRectangle(new Pen(new SolidBrush(System.Drawing.Color.Blue), 0.1f), Location.X, Location.Y, gif.Width * 25.4f / gif.HorizontalResolution, gif.Height * 25.4f / gif.VerticalResolution);
                }

                g.DrawImage(gif, Location);

                // Every path through this block creates one bitmap, which is released here after
                // drawing.
                gif.Dispose();

                return;
            }
        }

        /// <summary>
        /// Zeichnet das Bild mit SkiaSharp.
        /// </summary>
        public override void RenderSK(SKCanvas canvas, ElveZo.Models.RenderingOptions options)
        {
            if (!Show || string.IsNullOrWhiteSpace(Image) || !File.Exists(Image))
                return;

            SKBitmap bitmap = ElveZo.Libraries.SkiaRenderer.LoadFromFile(Image);
            if (bitmap == null)
                return;

            try
            {
                float printDpi = options.TargetDPIX > 0 ? options.TargetDPIX : 96f;

                // Zielgröße in mm bestimmen
                float mmWidth, mmHeight;
                if (SizingOptions == ImageSizingOptions.Absolute && Size.Width > 0 && Size.Height > 0)
                {
                    mmWidth = Size.Width;
                    mmHeight = Size.Height;
                }
                else
                {
                    // Scale-Modus: Bildgröße in px → mm (96dpi = Anzeige-Standard)
                    float scaleRatio = SizingOptions == ImageSizingOptions.Scale && Scale > 0 ? Scale / 100f : 1f;
                    // Scale mode treats source pixels as 96 dpi: a 960 px wide image at Scale 50
                    // gives 960 × 0.5 × 25.4 / 96 = 127 mm.
                    mmWidth = bitmap.Width * scaleRatio * 25.4f / 96f;
                    mmHeight = bitmap.Height * scaleRatio * 25.4f / 96f;
                }

                // mm → Pixel im Drucker-DPI (bestimmt Render-Qualität)
                int pixelWidth = (int)(mmWidth * printDpi / 25.4f);
                int pixelHeight = (int)(mmHeight * printDpi / 25.4f);

                // Resampling is skipped when the size already matches or rounds down to zero, in
                // which case the original bitmap is drawn.
                if (pixelWidth > 0 && pixelHeight > 0 &&
                    (pixelWidth != bitmap.Width || pixelHeight != bitmap.Height))
                {
                    SKBitmap resized = ElveZo.Libraries.SkiaRenderer.Resize(bitmap, pixelWidth, pixelHeight, SKFilterMode.Linear);
                    // The source is released before the reference is replaced, so the finally
                    // block disposes only the resized bitmap and nothing is freed twice.
                    bitmap.Dispose();
                    bitmap = resized;
                }

                if (options.ShowBorders)
                {
                    using (var borderPaint = new SKPaint { Color = SKColors.Blue, Style = SKPaintStyle.Stroke, StrokeWidth = 0.1f })
                        canvas.DrawRect(Location.X, Location.Y, mmWidth, mmHeight, borderPaint);
                }

                // Canvas ist bereits in mm — umrechnen damit Bild im Drucker-DPI mm-genau erscheint
                float imageScale = 25.4f / printDpi;
                // Save and Restore keep the translate and scale from leaking into the templates
                // drawn after this one.
                canvas.Save();
                canvas.Translate(Location.X, Location.Y);
                canvas.Scale(imageScale, imageScale);
                canvas.DrawBitmap(bitmap, 0, 0);
                canvas.Restore();
            }
            finally
            {
                bitmap.Dispose();
            }
        }

        /// <summary>
        /// Erstellt das UIElement für den Designer und den Viewer
        /// </summary>
        /// <param name="options">Optionen zur Erstellung des UIElements</param>
        /// <returns>UIElement für das Label</returns>
        public override System.Windows.UIElement Display(DisplayOptions options)
        {
            if (Show && !string.IsNullOrWhiteSpace(Image) && File.Exists(Image))
            {
                System.Windows.Controls.Image img = new System.Windows.Controls.Image();
                Update(img, options);
                return img;
            }

            return null;
        }

        /// <summary>
        /// Players stay in this map until RemoveGifImagePlayer runs, which happens only when Update
        /// sees a non-GIF image for the same Identifier.
        /// </summary>
        private static Dictionary<string, ProxyGifPlayer> _gifImagePlayers = new Dictionary<string, ProxyGifPlayer>();
        public static Dictionary<string, ProxyGifPlayer> GifImagePlayers { get => _gifImagePlayers; set => _gifImagePlayers = value; }

        /// <summary>
        /// Aktualisiert den Gif-Player für das Element
        /// </summary>
        /// <param name="el">Element, in dem das Gif abgespielt wird</param>
        private void UpdatePlayer(System.Windows.Controls.Image el)
        {
            ProxyGifPlayer plr;
            
            // One player per template Identifier; the dictionary is static and shared by every
            // ImageTemplate, so two templates with the same Identifier share one player.
            if (!GifImagePlayers.ContainsKey(Identifier))
            {
                plr = new ProxyGifPlayer(el);
                GifImagePlayers.Add(Identifier, plr);
            }
            else
            {
                plr = GifImagePlayers[Identifier];
                plr.Stop();
            }

            plr.SetImage(el);

            plr.Load(Image);
            plr.Start();
        }

        private void RemoveGifImagePlayer()
        {
            if (GifImagePlayers.ContainsKey(Identifier))
            {
                ProxyGifPlayer plr = GifImagePlayers[Identifier];
                plr.Stop();
                plr.Dispose();

                GifImagePlayers.Remove(Identifier);
            }
        }

        /// <summary>
        /// Aktualisiert das UIElement für den Designer und den Viewer
        /// </summary>
        /// <param name="element">Element, welches aktualisiert werden soll</param>
        /// <param name="options">Optionen zur Erstellung des UIElements</param>
        public override void Update(System.Windows.UIElement element, DisplayOptions options)
        {
            if (element is System.Windows.Controls.Image && !string.IsNullOrWhiteSpace(Image))
            {
                System.Windows.Controls.Image img = element as System.Windows.Controls.Image;

                if (ElveZo.Libraries.Gif.IsGif(Image))
                {
                    // Aktualisiert den Gif-Player
                    UpdatePlayer(img);

                    // Ändert die Größe
                    if (SizingOptions == ImageSizingOptions.Absolute)
                    {
                        if (Size.Width > 0 && Size.Height > 0)
                        {
                            // Millimetres are converted to pixels, as for the other images below.
                            System.Drawing.SizeF size = options.ConvertMMToPX ? ElveZo.Libraries.Definitions.mmToPx(Size) : Size;
                            img.Width = size.Width * options.Scale;
                            img.Height = size.Height * options.Scale;
                            img.Stretch = System.Windows.Media.Stretch.Fill;
                        }
                    }
                    else if (SizingOptions == ImageSizingOptions.Scale)
                    {
                        if (Scale > 0)
                        {
                            // Die Prozent-Skalierung wie bei den übrigen Bildern (unten), mit der Auflösung der Datei
                            var gif = GifImagePlayers[Identifier].GifImage;
                            float scaleX = options.ConvertMMToPX ? Scale / (gif.DpiX / options.ToDPI) : Scale;
                            var size = ImageExtensions.Scale(gif.Size.Width, gif.Size.Height, scaleX * options.Scale);
                            img.Width = size.Width;
                            img.Height = size.Height;
                            img.Stretch = System.Windows.Media.Stretch.Fill;
                        }
                    }
                }
                else
                {
                    // Entfernt die gif-Player-Proxy-Instanz
                    RemoveGifImagePlayer();

                    // The file is read on every Update, and a missing file throws here, since this
                    // branch does not check File.Exists.
                    Bitmap bitmap = (Bitmap)ImageExtensions.FromByteArray(File.ReadAllBytes(Image));

                    if (SizingOptions == ImageSizingOptions.Scale)
                    {
                        float scaleX = Scale;

                        if (Scale > 0)
                        {
                            if (options.ConvertMMToPX)
                            {
                                // Compensates for the file's own DPI: a 300 dpi image shown at
                                // ToDPI 96 gives res 3.125, so Scale 100 becomes about 32 before
                                // options.Scale is applied.
                                float res = bitmap.HorizontalResolution / options.ToDPI;
                                scaleX = scaleX / res;
                            }

                            bitmap = (Bitmap)bitmap.Scale(scaleX * options.Scale);
                        }
                    }
                    else if (SizingOptions == ImageSizingOptions.Absolute)
                    {
                        if (Size.Width > 0 && Size.Height > 0)
                        {
                            if (options.ConvertMMToPX)
                            {
                                System.Drawing.Size sizePx = ElveZo.Libraries.Definitions.mmToPx(Size);
                                bitmap = (Bitmap)bitmap.Resize(new System.Drawing.Size((int)(sizePx.Width * options.Scale), (int)(sizePx.Height * options.Scale)));
                            }
                            else
                            {
                                bitmap = (Bitmap)bitmap.Resize(new System.Drawing.Size((int)(Size.Width * options.Scale), (int)(Size.Height * options.Scale)));
                            }
                        }
                    }

                    img.Source = bitmap.ToWPFImage();
                    // The element takes the pixel size of the already scaled bitmap, so any
                    // scaling happens in the bitmap and not through Stretch.
                    img.Height = bitmap.Height;
                    img.Width = bitmap.Width;
                }



                // Non-printable variants are placed at the raw Location, without Offset, mm
                // conversion or display scale.
                if (Printable)
                {
                    if (options.ConvertMMToPX)
                    {
                        img.Margin = new System.Windows.Thickness(
                            ((options.Offset.X + ElveZo.Libraries.Definitions.mmToPx(Location.X)) * options.Scale),
                            ((options.Offset.Y + ElveZo.Libraries.Definitions.mmToPx(Location.Y)) * options.Scale),
                            0, 0);
                    }
                    else
                    {
                        img.Margin = new System.Windows.Thickness(
                            ((options.Offset.X + Location.X) * options.Scale),
                            ((options.Offset.Y + Location.Y) * options.Scale),
                            0, 0);
                    }
                }
                else
                {
                    img.Margin = new System.Windows.Thickness(
                        Location.X,
                        Location.Y,
                        0, 0);
                }


                img.Visibility = Show ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                img.Name = Identifier;
            }
        }
        #endregion

        #region IValidateable
        /// <summary>
        /// Validiert alle Controls und gibt fehlerhafte zurück
        /// </summary>
        /// <returns>Liste fehlerhaft bestätigter Controls</returns>
        public override IEnumerable<string> Validate()
        {
            if (Show)
            {
                // The check for a missing file runs only when the element is shown; a hidden
                // template always validates.
                if (!File.Exists(Image))
                    yield return "Das Bild konnte nicht gefunden werden";

                if (Scale <= 0)
                    yield return "Die Skalierung muss größer 0 sein";
            }
        }
        #endregion
    }
}
