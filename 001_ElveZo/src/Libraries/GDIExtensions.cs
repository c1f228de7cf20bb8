/*
 * Measures the tight bounds of a string with GDI+. It lays out the text with typographic
 * formatting in a 1000 by 1000 box and measures one character range that covers the whole text.
 * Empty text returns a zero size without measuring.
 */
using System.Drawing;

namespace ElveZo.Libraries
{
	public static class GDIExtensions
	{
        public static SizeF MeasureDisplayString(this Graphics graphics, string text, Font font)
        {
            if (text.Length > 0)
            {
                var ranges = new[] { new CharacterRange(0, text.Length) };
                var region = new RectangleF(0, 0, 1000, 1000);
                var format = StringFormat.GenericTypographic;
                format.SetMeasurableCharacterRanges(ranges);
                var regions = graphics.MeasureCharacterRanges(text, font, region, format);
                var bounds = regions[0].GetBounds(graphics);
                return new SizeF(bounds.Width, bounds.Height);
            } else
			{
                return new SizeF(0, 0);
			}
         }
     }
}
