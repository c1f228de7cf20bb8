/*
 * Holds the look and state of the homepage scroll text for XML storage. Colors are kept as ARGB
 * integers, and the FontColor and BackgroundColor properties convert to and from Color without
 * being serialized themselves.
 */
using System.Drawing;
using System.Xml.Serialization;

namespace ElveZo
{
    public class HomepageScrollTextSettings
    {
        public string Text { get; set; } = "";
        public string FontFamily { get; set; } = "Arial";
        public float FontSize { get; set; } = 24;
        /// <summary>
        /// The defaults are white text on black, stored as their ARGB integers.
        /// </summary>
        public int FontColorArgb { get; set; } = Color.White.ToArgb();
        public int BackgroundColorArgb { get; set; } = Color.Black.ToArgb();
        public int ScrollSpeed { get; set; } = 100;
        public int Height { get; set; } = 40;
        public bool Enabled { get; set; } = false;
        public bool Bold { get; set; } = false;
        public bool Italic { get; set; } = false;
        public bool TransparentBackground { get; set; } = false;
        public bool UseGradientStyle { get; set; } = true;

        [XmlIgnore]
        public Color FontColor
        {
            get => Color.FromArgb(FontColorArgb);
            set => FontColorArgb = value.ToArgb();
        }

        [XmlIgnore]
        public Color BackgroundColor
        {
            get => Color.FromArgb(BackgroundColorArgb);
            set => BackgroundColorArgb = value.ToArgb();
        }
    }
}
