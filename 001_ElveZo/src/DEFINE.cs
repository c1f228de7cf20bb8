namespace ElveZo
{
    /// <summary>
    /// Gemeinsame Texte der Template-Controls.
    /// </summary>
    public static class DEFINE
    {
        public const string UNIT_MEASUREMENT = "px";
        public const string ERROR_TEXT_X = "Die X Position des Text muss größer gleich 0 sein";
        public const string ERROR_TEXT_Y = "Die Y Position des Text muss größer gleich 0 sein";
        public const string ERROR_TEXT_FONT = "Es muss eine Schriftart ausgewählt werden";
        public const string ERROR_TEXT_TEXT = "Es muss ein Text angegeben werden";
    }
}
