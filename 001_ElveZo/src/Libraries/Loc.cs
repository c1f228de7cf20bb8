using System.Collections.Generic;

namespace ElveZo.Libraries
{
    /// <summary>
    /// Texte der Oberfläche in der Sprache des Programms (Deutsch).
    /// </summary>
    public static class Loc
    {
        /// <summary>
        /// A duplicate key in this initializer throws on first use of Loc, so every key must be
        /// unique. Lookups are case-sensitive.
        /// </summary>
        private static readonly Dictionary<string, string> _texts = new Dictionary<string, string>()
        {
            { "Auth.WrongPassword", "Das Passwort ist falsch." },
            { "Error.Title", "Fehler" },
            { "Password.Empty", "Bitte geben Sie ein Passwort ein." },
            { "Password.Mismatch", "Die Passwörter stimmen nicht überein." },
            { "License.ExitConfirm", "Es wurde keine Lizenz aktiviert. Ohne gültige Lizenz kann ElveZo nicht verwendet werden. Möchten Sie wirklich beenden?" },
            { "License.ExitTitle", "Beenden" },
            { "Camera.Supported", "Von dieser Kamera unterstützt" },
            { "Camera.NotSupported", "Von dieser Kamera nicht unterstützt" },
            { "Camera.SupportUnknown", "Unbekannt, ob diese Kamera die Einstellung unterstützt" },
            { "Camera.ResetMessage", "Sollen alle Kameraeinstellungen auf die Standardwerte zurückgesetzt werden?" },
            { "Camera.ResetConfirm", "Zurücksetzen bestätigen" },
            { "Camera.TestRequiresPreview", "Bitte starten Sie zuerst die Kameravorschau." },
            { "Camera.Title", "Kamera" },
            { "Camera.TestBackgroundRemoval", "Hintergrundentfernung testen" },
            { "BackgroundTest.Processing", "Hintergrund wird entfernt..." },
            { "BackgroundTest.ProcessingRemBg", "Hintergrund wird mit RemBg entfernt..." },
            { "BackgroundTest.Title", "Test der Hintergrundentfernung" },
        };

        /// <summary>
        /// Der Text zum Schlüssel; ein unbekannter Schlüssel wird selbst zurückgegeben.
        /// </summary>
        public static string Get(string key)
        {
            // An unknown key is returned as it is, so a missing entry shows up on screen as its
            // key, such as "Camera.Title", and never throws. A null key makes TryGetValue throw.
            return _texts.TryGetValue(key, out var text) ? text : key;
        }
    }
}
