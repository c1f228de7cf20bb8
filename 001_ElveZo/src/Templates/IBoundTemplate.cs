/*
 * Declares the contract for templates that carry a settable string, BoundIdentifier, linking them
 * to a database entry.
 */
using System.Windows;
using System.Windows.Ink;
using System.Xml.Serialization;

#pragma warning disable

namespace ElveZo.Templates {
    /// <summary>Interface für Templates mit Datenbank-Verknüpfung</summary>
    public interface IBoundTemplate {
        string BoundIdentifier { get; set; }
    }
}
