namespace ElveZo
{
    /// <summary>
    /// Bildschirmschoner: ein Hintergrund (Bild oder Film), der nach IdleTime Sekunden ohne Eingabe erscheint.
    /// </summary>
    public class ScreenSaverOptions : BackgroundSettings
    {
        /// <summary>
        /// Leerlaufzeit in Sekunden.
        /// </summary>
        public int IdleTime { get; set; } = 60;

        public ScreenSaverOptions()
        {
        }

        public ScreenSaverOptions(BackgroundSettings settings)
        {
            Modus = settings.Modus;
            Pfad = settings.Pfad;
            Repeated = settings.Repeated;
            Show = settings.Show;
            Sound = settings.Sound;
            BackgroundColor = settings.BackgroundColor;
        }
    }
}
