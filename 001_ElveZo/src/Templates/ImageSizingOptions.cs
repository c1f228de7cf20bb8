namespace ElveZo.Templates
{
	/// <summary>
	/// Optionen für Größenanpassung von Bildern in Templates.
	///
	/// Absolute: Festgelegte Maße (Breite/Höhe) werden verwendet.
	/// Scale: Bild wird proportional zur angegebenen Größe skaliert.
	/// </summary>
	public enum ImageSizingOptions
	{
		/// <summary>Absolute Größe mit fester Breite/Höhe</summary>
		Absolute,
		/// <summary>Bild wird proportional skaliert</summary>
		Scale
	}
}
