using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;

namespace ElveZo.Templates
{
    using ElveZo.Models;

    /// <summary>
    /// Font and color for text elements; the font is stored as a converter string so it survives
    /// XML serialization.
    /// </summary>
    public class TextSettings
    {
        public string FontString { get; set; } = FontToString(System.Drawing.SystemFonts.DefaultFont);

        public XmlColor FontColor { get; set; }

        /// <summary>
        /// Gets font from serialized string
        /// </summary>
        /// <returns></returns>
        public Font GetFont()
        {
            // Falls back to the system default font when the string is empty, names a font not
            // installed, or cannot be parsed.
            if (!string.IsNullOrWhiteSpace(FontString))
            {
                var validFamilyFont = false;
                // The family name is the text before the first list separator of the converter
                // string, which the converter takes from the current culture (";" in German).
                var fontname = this.FontString.Split(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator[0])[0];

                using (InstalledFontCollection col = new InstalledFontCollection())
                {
                    // Exact, case-sensitive match against the installed family names.
                    validFamilyFont = col.Families.ToList().Any(f => f.Name == fontname);
                }

                if (validFamilyFont)
                {
                    try
                    {
                        TypeConverter converter = TypeDescriptor.GetConverter(typeof(System.Drawing.Font));
                        // A parse failure is swallowed and ends in the default font below.
                        return (Font)converter.ConvertFromString(this.FontString);
                    }
                    catch(Exception) { }
                }
               
            }

            return System.Drawing.SystemFonts.DefaultFont;
        }

        public static string FontToString(Font font)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(System.Drawing.Font));

            try
            {
                // If conversion fails, the default font's string is returned instead, so callers
                // always get a string.
                return converter.ConvertToString(font);
            }
            catch (Exception) { return converter.ConvertToString(SystemFonts.DefaultFont); }
            
        }

        public RelativeTextOrientation Orientation { get; set; } = RelativeTextOrientation.Middle;

        public float OffsetX { get; set; }

        public float OffsetY { get; set; }

        /// <summary>
        /// If true, font size scales with text height. If false, font size stays fixed.
        /// </summary>
        public bool ScaleWithText { get; set; } = true;
    }
}
