/*
 * Holds one background choice: a picture or a film with its path, looping, visibility, sound and a
 * fill color, in a form XmlSerializer can write and read. The color is excluded from serialization
 * and carried through an ARGB integer instead. Validate reports missing input as messages, and
 * Equals and GetHashCode compare the same six values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;

namespace ElveZo
{
    public class BackgroundSettings
    {
        public BackgroundModus Modus { get; set; }
        public string Pfad { get; set; } = string.Empty;
        public bool Repeated { get; set; }
        public bool Show { get; set; }
        public bool Sound { get; set; } = true;

        /// <summary>
        /// Defaults to transparent, that is alpha 0.
        /// </summary>
        [XmlIgnore]
        protected Color backgroundColor = Color.Transparent;
        [XmlIgnore]
        public Color BackgroundColor
        {
            get
            {
                // Rebuilds the color from its ARGB values, which yields an unnamed Color; Color
                // equality also compares names, so this lets Equals match Color.Transparent
                // against the same ARGB value read back from XML.
                return Color.FromArgb(backgroundColor.A, backgroundColor);
            }
            set 
            {
                backgroundColor = value;
            }
        }

        /// <summary>
        /// The XML element BackColor carries the color as one signed ARGB integer; setting it goes
        /// through BackgroundColor, so a loaded value of 0 gives fully transparent black.
        /// </summary>
        [XmlElement("BackColor")]
        public int BackgroundColorAsArgb
        {
            get
            {
                return this.BackgroundColor.ToArgb();
            }
            set
            {
                this.BackgroundColor=Color.FromArgb(value);
            }
        }

        /// <summary>
        /// Yields one message per problem and none when the settings are usable; a Modus other than
        /// picture or film always gives a message, whatever Pfad holds. The body runs only as the
        /// result is enumerated.
        /// </summary>
        public IEnumerable<string> Validate()
        {
            if (Modus == BackgroundModus.Bild)
            {
                if (string.IsNullOrWhiteSpace(Pfad))
                {
                    yield return "Es muss ein Bild angegeben werden";
                }
            }
            else if (Modus == BackgroundModus.Film)
            {
                if (string.IsNullOrWhiteSpace(Pfad))
                {
                    yield return "Es muss ein Film angegeben werden";
                }
            }
            else
            { 
                yield return "Es muss ein Bild oder ein Film ausgewählt werden";
            }
        }

        public override bool Equals(object? obj)
        {
            if (obj is not BackgroundSettings other) return false;
            return Modus == other.Modus &&
                Pfad.Equals(other.Pfad) &&
                Repeated == other.Repeated &&
                Show == other.Show &&
                Sound == other.Sound &&
                BackgroundColor == other.BackgroundColor;
        }

        public override int GetHashCode()
        {
            // simple combining hash
            return (((((unchecked(17 * 23)
                + this.Modus.GetHashCode()) * 23
                + (this.Pfad?.GetHashCode() ?? 0)) * 23
                + this.Repeated.GetHashCode()) * 23
                + this.Show.GetHashCode()) * 23
                + this.Sound.GetHashCode()) * 23
                + this.BackgroundColor.GetHashCode();
        }
    }
}
