/*
 * Draws a text label through three outputs: a GDI+ Graphics, a SkiaSharp canvas in millimetres,
 * and a WPF Label for the screen. All three read the same Text, Location and TextSettings. The two
 * drawing paths centre the measured text on Location. The WPF path puts the label's top-left
 * corner at Location plus the display offset, scaled. Display creates a Label and leaves every
 * property to Update, so Update can also refresh an existing element.
 */
using ElveZo.Controls;
using ElveZo.Models;
using ElveZo.Libraries;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using WF = System.Windows.Forms;
using System.Drawing.Text;
using System.Security.Principal;
using System.Windows.Controls;

namespace ElveZo.Templates
{
	public class LabelTemplate : Template
	{
		#region Properties

		/// <summary>
		/// The centre of the text when drawing; the top-left corner in the WPF label.
		/// </summary>
		public PointF Location { get; set; }

		public string Text { get; set; }

		public TextSettings TextSettings { get; set; } = new TextSettings();

		#endregion

		#region Methods

		/// <summary>
		/// Example: Location (50, 20) with measured text 30 by 10 gives top-left (35, 15);
		/// fractions are truncated to int.
		/// </summary>
		public override void Render(Graphics g, RenderingOptions options)
		{
			if (Show)
			{
				Font font = TextSettings.GetFont();
				var x = Location.X;
				var y = Location.Y;

				// The hint is set before measuring, so the measured bounds match how the text is
				// then drawn.
				g.TextRenderingHint = TextRenderingHint.AntiAlias;
				var displayString = g.MeasureDisplayString(Text, font);
				int x2 = (int)(x - (displayString.Width / 2f));
				int y2 = (int)(y - (displayString.Height / 2f));

				if (options.ShowBorders)
				{
					// The border uses the same truncated rectangle the text starts from.
					g.DrawRectangle(new System.Drawing.Pen(new System.Drawing.SolidBrush(Color.Blue), 0.1f), new System.Drawing.Rectangle(x2, y2, (int)displayString.Width, (int)displayString.Height));
				}

				g.DrawString(Text, font, new SolidBrush(TextSettings.FontColor), new Point(x2, y2));
			}
		}

		public override void RenderSK(SkiaSharp.SKCanvas canvas, RenderingOptions options)
		{
			if (!Show || string.IsNullOrEmpty(Text))
				return;

			Font font = TextSettings.GetFont();
			// The canvas works in millimetres, the font size is given in points
			float size = font.SizeInPoints * 25.4f / 72f;
			// Only bold and italic carry over from the GDI+ font; underline and strikeout are
			// dropped.
			SkiaSharp.SKFontStyleWeight weight = font.Bold ? SkiaSharp.SKFontStyleWeight.Bold : SkiaSharp.SKFontStyleWeight.Normal;
			SkiaSharp.SKFontStyleSlant slant = font.Italic ? SkiaSharp.SKFontStyleSlant.Italic : SkiaSharp.SKFontStyleSlant.Upright;

			using (var typeface = SkiaSharp.SKTypeface.FromFamilyName(font.Name, weight, SkiaSharp.SKFontStyleWidth.Normal, slant))
			using (var skFont = new SkiaSharp.SKFont(typeface, size) { LinearMetrics = true })
			using (var paint = new SkiaSharp.SKPaint())
			{
				// A null FontColor falls back to black.
				paint.Color = SkiaRenderer.ToSKColor(TextSettings.FontColor?.Color ?? System.Drawing.Color.Black);
				paint.IsAntialias = true;

				// Messung (ohne Zeilenumbruch)
				skFont.MeasureText(Text, out var bounds);

				float x = Location.X;
				float y = Location.Y;

				// Zentrierung wie bei GDI: (x - width/2, y - height/2) als top-left
				float px = x - bounds.Width / 2f;
				// The bottom of the measured box is used as the baseline. Example: y = 20 and
				// height 4 give baseline 22, and the border spans 18 to 22.
				float py = y + bounds.Height / 2f; // Baseline korrekt verschieben (SkiaSharp: y=Baseline)

				if (options.ShowBorders)
				{
					using (var borderPaint = new SkiaSharp.SKPaint())
					{
						borderPaint.Color = SkiaSharp.SKColors.Blue;
						borderPaint.Style = SkiaSharp.SKPaintStyle.Stroke;
						borderPaint.StrokeWidth = 0.1f; // sehr dünn wie GDI
						// The border's top edge is y minus half the height, the same band the GDI
						// path frames.
						canvas.DrawRect(px, y - (bounds.Height / 2f), bounds.Width, bounds.Height, borderPaint);
					}
				}

				// In SkiaSharp ist die y-Koordinate die Baseline des Textes.
				// DrawText rendert Text mit linkem Rand auf dem Basispunkt.
				canvas.DrawText(Text, px, py, skFont, paint);
			}
		}

		/// <summary>
		/// A hidden label yields no element.
		/// </summary>
		public override UIElement Display(DisplayOptions options)
		{
			if (Show)
			{
				var element = new System.Windows.Controls.Label();

				Update(element, options);

				return element;
			}
			else
			{
				return null;
			}
		}

		public override void Update(UIElement element, DisplayOptions options)
		{
			// Elements that are not Labels are left unchanged.
			if (element is System.Windows.Controls.Label)
			{
				var label = element as System.Windows.Controls.Label;
                if (label != null)
                {
                    label.Name = Identifier;

                    if (options.ConvertMMToPX)
                    {
                        // Example at 96 DPI: Offset.X 10 and Location.X 20 mm, which mmToPx turns
                        // into 75 px, give (10 + 75) * 2 = 170 at Scale 2.
                        label.Margin = new System.Windows.Thickness((options.Offset.X + Definitions.mmToPx(Location.X)) * options.Scale, (options.Offset.Y + Definitions.mmToPx(Location.Y)) * options.Scale, 0, 0);
                    }
                    else
                    {
                        label.Margin = new System.Windows.Thickness((options.Offset.X + Location.X) * options.Scale, (options.Offset.Y + Location.Y) * options.Scale, 0, 0);
                    }

                    label.FontStretch = System.Windows.FontStretches.Normal;
                    // NaN width and height let the Label size itself to its content.
                    label.Height = double.NaN;
                    label.Width = double.NaN;
                    label.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    label.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    // Hidden keeps the label's layout space, unlike Collapsed.
                    label.Visibility = Show ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;

                    // Textfarbe
                    label.Foreground = new SolidColorBrush(TextSettings.FontColor);
                    label.Background = Brushes.Transparent;

                    // Text is assigned as content as it stands; a null Text gives an empty label.
                    label.Content = Text;
                    // Without a FontString the label takes its default font size again, and that size
                    // is multiplied by the scale below.
                    if (!string.IsNullOrWhiteSpace(TextSettings.FontString))
                    {
                        var font = TextSettings.GetFont();

                        // Only italic, bold, family and size are copied to WPF; FontStretch stays
                        // Normal from above.
                        label.FontStyle = font.Italic ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
                        label.FontWeight = font.Bold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
                        label.FontFamily = new System.Windows.Media.FontFamily(font.Name);
                        label.FontSize = font.Size;
                    }
                    else
                        label.ClearValue(System.Windows.Controls.Control.FontSizeProperty);

                    // The size set above is multiplied by the scale once per Update.
                    label.FontSize *= options.Scale; 
                }
            }
        }

        #endregion
    }
}
