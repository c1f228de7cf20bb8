/*
 * Renders a free-text input field centred on Location in three ways: as GDI+ print output, as
 * SkiaSharp output on a millimetre canvas, and as a WPF TextBox for the designer and viewer. Both
 * renderers overwrite the inherited Text with the string data, can shrink the main font until the
 * text fits Width, and place Prefix to its left and Suffix to its right. Prefix and suffix sizes
 * and offsets scale by the same ratio as the main font. Display builds a TextBox and passes it to
 * Update, which sets position, size, font, background and placeholder, and wires
 * TextBox_UpdateFocus. The placeholder state lives in the TextBox's Tag, which Update and the
 * focus handler both read and write.
 */
namespace ElveZo.Templates
{
    using System.Windows.Media;
    using ElveZo.Libraries;
    using ElveZo.Models;
    using SkiaSharp;
    using System;
    using System.Drawing;
    using System.Drawing.Text;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml.Serialization;

    /// <summary>
    /// Template zur Darstellung von Freitexten
    /// </summary>
    public class InputTemplate : LabelTemplate, IBoundTemplate
    {
        #region IBoundTemplate
        /// <summary>
        /// Required by IBoundTemplate; it starts as an empty string rather than null.
        /// </summary>
        public string BoundIdentifier { get; set; } = string.Empty;

        private DisplayOptions _options;
        #endregion

        #region Properties
        /// <summary>
        /// When true, ApplyBackground uses a transparent brush and BackgroundColor is ignored.
        /// </summary>
        public bool TransparentBackground { get; set; }

        /// <summary>
        /// Width of the input box, centred on Location. Update converts it to pixels when
        /// ConvertMMToPX is set, and both renderers use it as the fit limit for AutoDownscaling.
        /// </summary>
        public float Width { get; set; }

        /// <summary>
        /// Height of the box, also centred on Location. It sizes the TextBox and the red border,
        /// but it never limits the text size.
        /// </summary>
        public float Height { get; set; }

        /// <summary>
        /// Only the main text's width is tested against Width. Prefix and suffix shrink along with
        /// it, but their own widths are never checked.
        /// </summary>
        public bool AutoDownscaling { get; set; }

        /// <summary>
        /// Gibt an, ob das Prefix ausgegeben werden soll
        /// </summary>
        public bool UsePrefix { get; set; }

        /// <summary>
        /// Gibt an, ob das Suffix ausgegeben werden soll
        /// </summary>
        public bool UseSuffix { get; set; }
        /// <summary>
        /// Shown in the TextBox at reduced opacity while it is empty and unfocused. Neither
        /// renderer draws it, and an empty or whitespace value turns it off.
        /// </summary>
        public string Placeholder { get; set; } = string.Empty;

        /// <summary>
        /// Editor background of the TextBox; see ApplyBackground.
        /// </summary>
        public XmlColor BackgroundColor { get; set; }

        /// <summary>
        /// Font, colour, orientation and offsets of the prefix, read by both renderers;
        /// SuffixSettings plays the same role for the suffix.
        /// </summary>
        public TextSettings PrefixSettings { get; set; } = new TextSettings();

        public TextSettings SuffixSettings { get; set; } = new TextSettings();

        /// <summary>
        /// Settings for printed text. When null, both renderers fall back to TextSettings, while
        /// the TextBox built in Update always uses TextSettings.
        /// </summary>
        public TextSettings PrintTextSettings { get; set; }

        public XmlColor PrintBackgroundColor { get; set; }
        /// <summary>
        /// Drawn left of the main text only when UsePrefix is set; Suffix is drawn to the right
        /// only with UseSuffix.
        /// </summary>
        public string Prefix { get; set; } = string.Empty;

        public string Suffix { get; set; } = string.Empty;

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Zeichnet den Text
        /// </summary>
        /// <param name="g">Referenz zum GDI-Objekt des Labels</param>
        /// <param name="data">Daten, welche gezeichnet werden sollen</param>
        /// <param name="options">Optionen zur Darstellung</param>
        public override void Render(Graphics g, Object data, RenderingOptions options)
        {
            // Only string data is drawn; any other type, null included, leaves g untouched.
            if (Show && data is string)
            {
                // Set before any measurement, so measuring and drawing run under the same
                // rendering hint.
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

                string labelData = data.ToString();

                // Reset
                Text = labelData;

                // Schrittweite und Reduzierung der Schriftgröße
                float quadStrokeStep = 0.1f;
                // Starts one step below zero, so the first loop pass lands on a reduction of 0 and
                // re-measures at the original size.
                float quadStroke = -quadStrokeStep;

                // A null PrintTextSettings falls back to the on-screen TextSettings.
                var printTextSettings = this.PrintTextSettings ?? this.TextSettings;

                // Three separate fonts are used. Prefix and suffix keep their own sizes and are
                // only scaled relative to the main font.
                Font printFont = printTextSettings.GetFont();
                Font printPrefixFont = PrefixSettings.GetFont();
                Font printSuffixFont = SuffixSettings.GetFont();

                // Größe des Textes messen
                SizeF printTextSize = g.MeasureDisplayString(Text, printFont);
                SizeF printSuffixSize = g.MeasureDisplayString(Suffix, printSuffixFont);
                SizeF printPrefixSize = g.MeasureDisplayString(Prefix, printPrefixFont);

                // The original sizes are kept, so each pass computes from the start value rather
                // than from the previous pass.
                float printFontSize = printFont.Size;
                float printPrefixFontSize = printPrefixFont.Size;
                float printSuffixFontSize = printSuffixFont.Size;

                // Nur auf Basis des Textes skalieren
                if (AutoDownscaling)
                {
                    // Shrinks the main font by 0.1 per pass until the text fits Width or the size
                    // reaches 0.1; each pass replaces the Font objects and disposes the old ones.
                    do
                    {
                        // Example: a 12-unit font whose text first fits at 9 ends with quadStroke
                        // 3.0 after about 31 passes, the first at 0.
                        quadStroke += quadStrokeStep;
                        // Clamped to 0.1 below, because a Font needs a positive size.
                        float tmpSize = printFontSize - quadStroke;
                        float tmpPrefixSize;
                        float tmpSuffixSize;

                        // PrintFont = Ausgabemaße
                        using (var previous = printFont) printFont = new Font(printFont.Name, tmpSize <= 0 ? 0.1f : tmpSize, printFont.Style, printFont.Unit, printFont.GdiCharSet, printFont.GdiVerticalFont);

                        // Prefix and suffix shrink by the main font's ratio: main 12 → 9 is 0.75,
                        // so an 8-unit prefix becomes 6.
                        tmpPrefixSize = printPrefixFontSize * (1 - (quadStroke / printFontSize));
                        tmpSuffixSize = printSuffixFontSize * (1 - (quadStroke / printFontSize));

                        using (var previous = printPrefixFont) printPrefixFont = new Font(printPrefixFont.Name, tmpPrefixSize <= 0 ? 0.1f : tmpPrefixSize, printPrefixFont.Style, printPrefixFont.Unit, printPrefixFont.GdiCharSet, printPrefixFont.GdiVerticalFont);
                        using (var previous = printSuffixFont) printSuffixFont = new Font(printSuffixFont.Name, tmpSuffixSize <= 0 ? 0.1f : tmpSuffixSize, printSuffixFont.Style, printSuffixFont.Unit, printSuffixFont.GdiCharSet, printSuffixFont.GdiVerticalFont);

                        // Re-measured every pass, although the loop condition reads only
                        // printTextSize.
                        printTextSize = g.MeasureDisplayString(Text, printFont);
                        printSuffixSize = g.MeasureDisplayString(Suffix, printSuffixFont);
                        printPrefixSize = g.MeasureDisplayString(Prefix, printPrefixFont);
                    }
                    // Solange prüfen, bis die Größe passt
                    while (printTextSize.Width > Width && printFontSize - quadStroke > 0.1f);
                }

                // Ratio of the shrunk main size to the original, used to scale prefix and suffix
                // offsets; a 12 → 9 reduction gives 0.75.
                float factor = 1 - (quadStroke / printFontSize);

                

                // Text und Positionen vorbereiten
                float x = Location.X;
                float y = Location.Y;

                // Location is the centre of the text. With text 40 wide and 6 high at (100, 50),
                // drawing starts at (80, 47).
                float elementsXW = x - (printTextSize.Width / 2);
                float elementsYW = y - (printTextSize.Height / 2);

                // Quad rendern, wenn gewünscht
                if (options.ShowBorders)
                {
                    // The red rectangle is the whole Width × Height input box, also centred on
                    // Location.
                    float elementsXW2 = x - (Width / 2);
                    float elementsYW2 = y - (Height / 2);
                    using (var pen = new System.Drawing.Pen(System.Drawing.Color.Red, 0.1f)) g.DrawRectangle(pen, elementsXW2, elementsYW2, Width, Height);
                }

                if (options.ShowBorders)
                {
                    // The blue rectangle is the measured text box, showing where the text lands
                    // inside the red box.
                    using (var pen = new System.Drawing.Pen(System.Drawing.Color.Blue, 0.1f)) g.DrawRectangle(pen, elementsXW, elementsYW, printTextSize.Width, printTextSize.Height);
                }

                // Text rendern
                using (var brush = new SolidBrush(printTextSettings.FontColor)) g.DrawString(Text, printFont, brush, new PointF(elementsXW, elementsYW), StringFormat.GenericTypographic);


                #region Prefix
                // Prefix berechnen und rendern
                if (UsePrefix)
                {
                    // The default vertical position centres the prefix on Location, as Middle
                    // does.
                    float elementsYP = y - (printPrefixSize.Height / 2);
                    // The prefix's right edge meets the text's left edge before the offset is
                    // added.
                    float elementsXP = elementsXW - printPrefixSize.Width;

                    // Orientierung berechnen
                    switch (PrefixSettings.Orientation)
                    {
                        // Top aligns the prefix top with the text top. The text height is rounded
                        // up before halving, so a height of 5.4 puts the top at y - 3.
                        case RelativeTextOrientation.Top:
                            elementsYP = y - (float)Math.Ceiling(printTextSize.Height) / 2;
                            break;

                        case RelativeTextOrientation.Middle:
                            elementsYP = y - (printPrefixSize.Height / 2);
                            break;

                        case RelativeTextOrientation.Bottom:
                            // Bottom uses the same rounded text top plus the text height minus the
                            // prefix height, so the two bottoms line up.
                            elementsYP = y - (float)Math.Ceiling(printTextSize.Height) / 2 + printTextSize.Height - printPrefixSize.Height;
                            break;
                    }

                    // Offsets
                    elementsYP += PrefixSettings.OffsetY * factor;
                    // Offsets shrink by factor, so the prefix keeps its relative distance after
                    // downscaling.
                    elementsXP += PrefixSettings.OffsetX * factor;

                    if (options.ShowBorders)
                    {
                        using (var pen = new System.Drawing.Pen(System.Drawing.Color.Blue, 0.1f)) g.DrawRectangle(pen, elementsXP, elementsYP, printPrefixSize.Width, printPrefixSize.Height);
                    }

                    // GenericTypographic is used here as for the main text, so all three strings
                    // are drawn with the same format.
                    using (var brush = new SolidBrush(PrefixSettings.FontColor)) g.DrawString(Prefix, printPrefixFont, brush, new PointF(elementsXP, elementsYP), StringFormat.GenericTypographic);
                }
                #endregion Prefix


                #region Suffix
                // Suffix berechnen and Rendern
                if (UseSuffix)
                {
                    float elementsYS = y - (printSuffixSize.Height / 2);
                    // The suffix starts at the right edge of the measured main text.
                    float elementsXS = elementsXW + printTextSize.Width;

                    // Orientierung berechnen
                    switch (SuffixSettings.Orientation)
                    {
                        // The same vertical rules as for the prefix, using the suffix height.
                        case RelativeTextOrientation.Top:
                            elementsYS = y - (float)Math.Ceiling(printTextSize.Height) / 2;
                            break;

                        case RelativeTextOrientation.Middle:
                            elementsYS = y - (printSuffixSize.Height / 2);
                            break;

                        case RelativeTextOrientation.Bottom:
                            elementsYS = y - (float)Math.Ceiling(printTextSize.Height) / 2 + printTextSize.Height - printSuffixSize.Height;
                            break;
                    }

                    // Offsets
                    elementsYS += SuffixSettings.OffsetY * factor;
                    // Offsets are scaled by the same factor as the prefix offsets.
                    elementsXS += SuffixSettings.OffsetX * factor;

                    if (options.ShowBorders)
                    {
                        using (var pen = new System.Drawing.Pen(System.Drawing.Color.Blue, 0.1f)) g.DrawRectangle(pen, elementsXS, elementsYS, printSuffixSize.Width, printSuffixSize.Height);
                    }

                    using (var brush = new SolidBrush(SuffixSettings.FontColor)) g.DrawString(Suffix, printSuffixFont, brush, new PointF(elementsXS, elementsYS), StringFormat.GenericTypographic);

                }
                #endregion Suffix

                return;
            }
        }
        /// <summary>
        /// Zeichnet den Text mit SkiaSharp.
        /// </summary>
        public override void RenderSK(SKCanvas canvas, object data, ElveZo.Models.RenderingOptions options)
        {
            // Same guard as Render: only string data is drawn, and Text is overwritten with it.
            if (!Show || !(data is string))
                return;

            string labelData = data.ToString();
            Text = labelData;

            var printTextSettings = this.PrintTextSettings ?? this.TextSettings;
            var printFont = printTextSettings.GetFont();
            var prefixFont = PrefixSettings.GetFont();
            var suffixFont = SuffixSettings.GetFont();

            // The canvas works in millimetres, the font sizes are given in points
            float printFontSize = printFont.SizeInPoints * 25.4f / 72f;
            // Example: 12 pt becomes 12 × 25.4 / 72 ≈ 4.23 mm. Prefix and suffix sizes convert the
            // same way.
            float prefixFontSize = prefixFont.SizeInPoints * 25.4f / 72f;
            float suffixFontSize = suffixFont.SizeInPoints * 25.4f / 72f;

            // Only bold and italic carry over to Skia; the shown code reads no other GDI style
            // flags.
            var fontStyle = printFont.Bold ? SkiaSharp.SKFontStyleWeight.Bold : SkiaSharp.SKFontStyleWeight.Normal;
            var fontSlant = printFont.Italic ? SkiaSharp.SKFontStyleSlant.Italic : SkiaSharp.SKFontStyleSlant.Upright;

            // AutoDownscaling: Schriftgröße reduzieren bis Text ins Label passt (gemessen im gezeichneten Schriftschnitt)
            float strokeReduction = 0f;
            // Skipped when Width is 0 or less, so an unset width never shrinks the text. Unlike
            // Render, the first measurement is taken before the loop at the original size.
            if (AutoDownscaling && Width > 0)
            {
                // Measures with the same family, weight and slant used for drawing, so the fit
                // matches the output.
                using (var tf = SkiaSharp.SKTypeface.FromFamilyName(printFont.Name, fontStyle, SkiaSharp.SKFontStyleWidth.Normal, fontSlant))
                using (var skFont = new SkiaSharp.SKFont(tf, printFontSize) { LinearMetrics = true })
                {
                    skFont.MeasureText(labelData, out var measured);
                    // Steps of 0.1 mm. If width grows in proportion to size, a 4.23 mm font whose
                    // text is 30 mm wide against a Width of 25 stops near 3.4 mm.
                    while (measured.Width > Width && printFontSize - strokeReduction > 0.1f)
                    {
                        strokeReduction += 0.1f;
                        // A new SKFont is made each step, while the typeface tf is shared and
                        // disposed once after the loop.
                        using var testFont = new SkiaSharp.SKFont(tf, printFontSize - strokeReduction) { LinearMetrics = true };
                        testFont.MeasureText(labelData, out measured);
                    }
                }
            }

            // Shrink ratio for prefix, suffix and their offsets. A zero font size would divide by
            // zero, so the ratio stays 1 in that case.
            float factor = printFontSize > 0 ? 1f - (strokeReduction / printFontSize) : 1f;
            // Clamped to 0.1 mm, so no font is created with a zero or negative size.
            float adjustedSize = Math.Max(0.1f, printFontSize - strokeReduction);
            float adjustedPrefixSize = Math.Max(0.1f, prefixFontSize * factor);
            float adjustedSuffixSize = Math.Max(0.1f, suffixFontSize * factor);

            // The typeface is looked up again for drawing, because the one used for measuring was
            // already disposed.
            using (var typeface = SkiaSharp.SKTypeface.FromFamilyName(printFont.Name, fontStyle, SkiaSharp.SKFontStyleWidth.Normal, fontSlant))
            using (var skFont = new SkiaSharp.SKFont(typeface, adjustedSize) { LinearMetrics = true })
            using (var paint = new SkiaSharp.SKPaint { IsAntialias = true, Color = ElveZo.Libraries.SkiaRenderer.ToSKColor(printTextSettings.FontColor?.Color ?? System.Drawing.Color.Black) })
            {
                // SKFont-basiertes MeasureText liefert konsistente Metriken
                skFont.MeasureText(labelData, out var textBounds);

                float centerX = Location.X;
                float centerY = Location.Y;
                // The text is centred horizontally by its measured bounds width.
                float xPos = centerX - textBounds.Width / 2f;
                // Example: with a bounds height of 3 mm and a centre at 50, the baseline sits at
                // 51.5.
                float yPos = centerY + textBounds.Height / 2f; // Baseline: unter der Mitte

                // Quad
                if (options.ShowBorders)
                {
                    // The red rectangle is the full Width × Height box centred on Location.
                    using (var quadPaint = new SkiaSharp.SKPaint { Color = SkiaSharp.SKColors.Red, Style = SkiaSharp.SKPaintStyle.Stroke, StrokeWidth = 0.1f })
                        canvas.DrawRect(centerX - Width / 2f, centerY - Height / 2f, Width, Height, quadPaint);
                }

                // Text-Bounding-Box (stimmt mit der gezeichneten Position überein)
                if (options.ShowBorders)
                {
                    // Drawn from centerY minus half the height, the same box the baseline
                    // placement assumes.
                    using (var tbPaint = new SkiaSharp.SKPaint { Color = SkiaSharp.SKColors.Blue, Style = SkiaSharp.SKPaintStyle.Stroke, StrokeWidth = 0.1f })
                        canvas.DrawRect(xPos, centerY - textBounds.Height / 2f, textBounds.Width, textBounds.Height, tbPaint);
                }

                // Text zeichnen (skaliert)
                canvas.DrawText(labelData, xPos, yPos, skFont, paint);

                // Grundlinie von Prefix und Suffix: oben, mittig oder unten am Text ausgerichtet, wie im GDI-Pfad
                float RelativeBaseline(RelativeTextOrientation orientation, float height)
                {
                    // Returns a baseline. Top gives an item of the given height the text's top
                    // edge, Bottom shares the main baseline, and any other value, Middle included,
                    // centres the item on Location.
                    switch (orientation)
                    {
                        case RelativeTextOrientation.Top:
                            // Example: text height 3 at centre 50 and prefix height 2 give a
                            // baseline of 48.5 + 2 = 50.5, so the prefix top is at 48.5, the text
                            // top.
                            return centerY - textBounds.Height / 2f + height;
                        case RelativeTextOrientation.Bottom:
                            return yPos;
                        default:
                            // Example: a prefix of height 2 at centre 50 gets a baseline of 51, so
                            // it spans 49 to 51.
                            return centerY + height / 2f;
                    }
                }

                // Prefix
                if (UsePrefix && !string.IsNullOrEmpty(Prefix))
                {
                    // Unlike Render, an empty Prefix is not drawn here even when UsePrefix is set;
                    // the suffix block does the same.
                    var prefixStyle = prefixFont.Bold ? SkiaSharp.SKFontStyleWeight.Bold : SkiaSharp.SKFontStyleWeight.Normal;
                    var prefixSlant = prefixFont.Italic ? SkiaSharp.SKFontStyleSlant.Italic : SkiaSharp.SKFontStyleSlant.Upright;
                    // Prefix and suffix use their own bold weight and slant.
                    using (var pTypeface = SkiaSharp.SKTypeface.FromFamilyName(prefixFont.Name, prefixStyle, SkiaSharp.SKFontStyleWidth.Normal, prefixSlant))
                    using (var pFont = new SkiaSharp.SKFont(pTypeface, adjustedPrefixSize) { LinearMetrics = true })
                    using (var pPaint = new SkiaSharp.SKPaint { IsAntialias = true, Color = ElveZo.Libraries.SkiaRenderer.ToSKColor(PrefixSettings.FontColor?.Color ?? System.Drawing.Color.Black) })
                    {
                        pFont.MeasureText(Prefix, out var prefixBounds);
                        // The prefix's right edge meets the text's left edge, then the scaled
                        // offset is added, as in Render.
                        float px = xPos - prefixBounds.Width + PrefixSettings.OffsetX * factor;
                        // The vertical offset is scaled by factor, like the horizontal one.
                        float py = RelativeBaseline(PrefixSettings.Orientation, prefixBounds.Height) + PrefixSettings.OffsetY * factor;
                        canvas.DrawText(Prefix, px, py, pFont, pPaint);
                    }
                }

                // Suffix
                if (UseSuffix && !string.IsNullOrEmpty(Suffix))
                {
                    var suffixStyle = suffixFont.Bold ? SkiaSharp.SKFontStyleWeight.Bold : SkiaSharp.SKFontStyleWeight.Normal;
                    var suffixSlant = suffixFont.Italic ? SkiaSharp.SKFontStyleSlant.Italic : SkiaSharp.SKFontStyleSlant.Upright;
                    using (var sTypeface = SkiaSharp.SKTypeface.FromFamilyName(suffixFont.Name, suffixStyle, SkiaSharp.SKFontStyleWidth.Normal, suffixSlant))
                    using (var sFont = new SkiaSharp.SKFont(sTypeface, adjustedSuffixSize) { LinearMetrics = true })
                    using (var sPaint = new SkiaSharp.SKPaint { IsAntialias = true, Color = ElveZo.Libraries.SkiaRenderer.ToSKColor(SuffixSettings.FontColor?.Color ?? System.Drawing.Color.Black) })
                    {
                        sFont.MeasureText(Suffix, out var suffixBounds);
                        // The suffix starts at the right edge of the measured text bounds.
                        float sx = xPos + textBounds.Width + SuffixSettings.OffsetX * factor;
                        float sy = RelativeBaseline(SuffixSettings.Orientation, suffixBounds.Height) + SuffixSettings.OffsetY * factor;
                        canvas.DrawText(Suffix, sx, sy, sFont, sPaint);
                    }
                }
            }
        }
        /// <summary>
        /// Erstellt das UIElement für den Designer und den Viewer
        /// </summary>
        /// <param name="options">Optionen zur Erstellung des UIElements</param>
        /// <returns>UIElement für das Label</returns>
        public override System.Windows.UIElement Display(DisplayOptions options)
        {
            // A hidden template gets no element; the caller receives null.
            if (Show)
            {
                System.Windows.Controls.TextBox el = new System.Windows.Controls.TextBox();
                // All settings are applied by Update, so creating an element and refreshing one
                // follow the same path.
                Update(el, options);

                return el;
            }

            return null;
        }

        /// <summary>
        /// Aktualisiert das UIElement für den Designer und den Viewer
        /// </summary>
        /// <param name="element">Element, welches aktualisiert werden soll</param>
        /// <param name="options">Optionen zur Erstellung des UIElements</param>
        public override void Update(System.Windows.UIElement element, DisplayOptions options)
        {
            _options = options;

            // Any element that is not a TextBox is left unchanged.
            if (element is System.Windows.Controls.TextBox)
            {
                System.Windows.Controls.TextBox txt = element as System.Windows.Controls.TextBox;

                // Location-Offsets
                txt.Name = Identifier;

                // With ConvertMMToPX, each millimetre value is converted before Offset is added,
                // so Offset is in pixels; the sum is then multiplied by Scale.
                if (options.ConvertMMToPX)
                {
                    txt.Margin = new System.Windows.Thickness(
                    ((options.Offset.X + (Libraries.Definitions.mmToPx(Location.X) - Libraries.Definitions.mmToPx(Width) / 2)) * options.Scale),
                    ((options.Offset.Y + (Libraries.Definitions.mmToPx(Location.Y) - Libraries.Definitions.mmToPx(Height) / 2)) * options.Scale),
                    0, 0);

                    txt.Height = Libraries.Definitions.mmToPx(Height) * options.Scale;
                    txt.Width = Libraries.Definitions.mmToPx(Width) * options.Scale;
                }
                else
                {
                    // Location is the centre, so half the size is subtracted. Location.X 50, Width
                    // 20, Offset 0 and Scale 2 give a left margin of (50 - 10) × 2 = 80.
                    txt.Margin = new System.Windows.Thickness(
                    ((options.Offset.X + (Location.X - Width / 2)) * options.Scale),
                    ((options.Offset.Y + (Location.Y - Height / 2)) * options.Scale),
                    0, 0);

                    txt.Height = Height * options.Scale;
                    txt.Width = Width * options.Scale;
                }


                txt.FontStretch = System.Windows.FontStretches.Normal;
                txt.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                // Text wraps inside the fixed width; AutoDownscaling only affects the two
                // renderers.
                txt.TextWrapping = System.Windows.TextWrapping.Wrap;

                txt.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                txt.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;


                txt.Visibility = Show ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

                // Editor colours always come from TextSettings, never from PrintTextSettings.
                txt.Foreground = new System.Windows.Media.SolidColorBrush(this.TextSettings.FontColor);
                txt.CaretBrush = new System.Windows.Media.SolidColorBrush(this.TextSettings.FontColor);

                txt.TextAlignment = TextAlignment.Center;
                txt.BorderThickness = new System.Windows.Thickness(0);

                // Removed before they are added, so an element updated repeatedly runs each handler
                // once.
                txt.GotKeyboardFocus -= TextBox_UpdateFocus;
                txt.LostKeyboardFocus -= TextBox_UpdateFocus;
                txt.TextChanged -= TextBox_UpdateFocus;
                txt.GotKeyboardFocus += TextBox_UpdateFocus;
                txt.LostKeyboardFocus += TextBox_UpdateFocus;
                txt.TextChanged += TextBox_UpdateFocus;

                // Schriftart an das TextBox-Control zuweisen
                if (!string.IsNullOrWhiteSpace(this.TextSettings.FontString))
                {
                    // The font is applied only when a font string is set. Its size is multiplied
                    // by options.Scale directly, without the mm-to-pixel conversion used for
                    // position and size.
                    var font = this.TextSettings.GetFont();

                    // Each flag maps on its own, as in LabelTemplate, so Bold with Italic stays both.
                    txt.FontStyle = font.Italic ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
                    txt.FontWeight = font.Bold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
                    txt.FontFamily = new System.Windows.Media.FontFamily(font.Name);
                    txt.FontSize = font.Size * options.Scale;
                }

                // The background is applied again on every Update.
                ApplyBackground(txt);



                // Placeholder
                bool isPlaceholder = (txt.Tag as string) == "placeholder";
                // Tag "placeholder" marks the visible text as the placeholder rather than user
                // input, so it counts as empty here.
                bool isEmptyOrPlaceholder = string.IsNullOrWhiteSpace(txt.Text) || isPlaceholder;

                if (isEmptyOrPlaceholder)
                {
                    // An empty box, or one still showing an old placeholder, receives the current
                    // Placeholder text.
                    if (!string.IsNullOrWhiteSpace(Placeholder))
                    {
                        // Placeholder anzeigen
                        txt.Text = Placeholder;
                        var fontColor = this.TextSettings.FontColor.Color;
                        // Alpha 180 of 255 shows the placeholder at about 71 % opacity in the font
                        // colour.
                        txt.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(180, fontColor.R, fontColor.G, fontColor.B));
                        txt.Tag = "placeholder";
                    }
                    else
                    {
                        // Kein Placeholder - leeres Feld
                        txt.Text = string.Empty;
                        // Clears a stale placeholder once Placeholder has been emptied, and
                        // restores the full font colour.
                        txt.Foreground = new SolidColorBrush(this.TextSettings.FontColor);
                        txt.Tag = null;
                    }
                }
                // Bei normalen Texten: Foreground ist bereits gesetzt
            }
        }

        /// <summary>
        /// Called by Update and by the focus handler, so the background is set again after every
        /// focus or text change.
        /// </summary>
        public void ApplyBackground(TextBox tb)
        {
            System.Windows.Media.Brush newBrush = TransparentBackground ? System.Windows.Media.Brushes.Transparent : new System.Windows.Media.SolidColorBrush(this.BackgroundColor);

            tb.Background = newBrush;
        }

        #region Hilfsmethode für Focus
        /// <summary>
        /// Handles focus gain, focus loss and text changes alike. It decides by
        /// IsKeyboardFocusWithin, not by which event fired.
        /// </summary>
        private void TextBox_UpdateFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Controls.TextBox textBox = sender as System.Windows.Controls.TextBox;

            if (textBox != null)
            {
                bool isPlaceholder = (textBox.Tag as string) == "placeholder";

                // Gaining focus removes the placeholder, so typing starts in an empty box at full
                // colour.
                if (textBox.IsKeyboardFocusWithin)
                {
                    // Focus ist da
                    if (isPlaceholder)
                    {
                        // Placeholder entfernen
                        textBox.Text = string.Empty;
                        textBox.Foreground = new SolidColorBrush(this.TextSettings.FontColor);
                        textBox.Tag = null;
                    }
                }
                else
                {
                    // Focus ist weg
                    if (string.IsNullOrWhiteSpace(textBox.Text) && !string.IsNullOrWhiteSpace(Placeholder))
                    {
                        // Placeholder wieder anzeigen
                        textBox.Text = Placeholder;
                        // Losing focus with only whitespace left puts the placeholder back and
                        // discards that whitespace.
                        var fontColor = this.TextSettings.FontColor.Color;
                        textBox.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(180, fontColor.R, fontColor.G, fontColor.B));
                        textBox.Tag = "placeholder";
                    }
                    else if (!isPlaceholder)
                    {
                        // Normaler Text - Foreground setzen
                        textBox.Foreground = new SolidColorBrush(this.TextSettings.FontColor);
                    }
                }

                // Runs after every branch, and so also on each TextChanged.
                ApplyBackground(textBox);
            }
        }
        #endregion

        #endregion
    }
}
