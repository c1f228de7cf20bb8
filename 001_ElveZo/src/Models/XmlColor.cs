/*
 * Wraps a System.Drawing.Color so that XML serialization stores it as one integer through
 * ColorAsArgb, and converts implicitly to and from GDI+ and WPF colors.
 */
using System.Xml.Serialization;

namespace ElveZo.Models
{
    public class XmlColor
    {
        [XmlIgnore]
        private System.Drawing.Color _color = System.Drawing.Color.Black;

        [XmlIgnore]
        public System.Drawing.Color Color
        {
            // Reads always report alpha 255, so ColorAsArgb, ToMediaColor and both conversion
            // operators also yield fully opaque colors.
            get => System.Drawing.Color.FromArgb(255, this._color); set => this._color = value;
        }

        public int ColorAsArgb { get => this.Color.ToArgb(); set => this.Color = System.Drawing.Color.FromArgb(value); }

        public XmlColor()
        {
        }

        public XmlColor(System.Drawing.Color c)
        {
            this.Color = c;
        }

        public System.Windows.Media.Color ToMediaColor()
        {
            return System.Windows.Media.Color.FromArgb(Color.A, Color.R, Color.G, Color.B);
        }

        public static implicit operator XmlColor(System.Drawing.Color c)
        {
            return new XmlColor(c);
        }

        /// <summary>
        /// A null wrapper converts to the default black, and the same holds for the WPF operator
        /// below.
        /// </summary>
        public static implicit operator System.Drawing.Color(XmlColor c)
        {
            if (c == null)
            {
                c = new XmlColor();
            }

            return c.Color;
        }

        public static implicit operator System.Windows.Media.Color(XmlColor c)
        {
            if (c == null)
            {
                c = new XmlColor();
            }

            return c.ToMediaColor();
        }
    }
}
