namespace ElveZo.Libraries.Background
{
	/// <summary>
	/// Factory für Hintergrundentfernung - erstellt die ONNX- oder die rembg-Implementierung.
	/// </summary>
	public static class BackgroundRemoverFactory
	{
		/// <summary>
		/// Erstellt einen Background Remover.
		/// </summary>
		/// <param name="useOnnx">True: ONNX verwenden, False: rembg verwenden</param>
		/// <returns>IBackgroundRemover-Instanz</returns>
		public static IBackgroundRemover Create(bool useOnnx = true)
		{
			// The default true selects the in-process ONNX implementation.
			if (useOnnx)
			{
				return new OnnxBackgroundRemover();
			}
			else
			{
				return new RemBgBackgroundRemover();
			}
		}

		/// <summary>
		/// Erstellt Background Remover basierend auf Einstellungen.
		/// </summary>
		public static IBackgroundRemover CreateFromSettings()
		{
			// Prüfen ob ONNX in Einstellungen aktiviert ist
			var useOnnx = GeneralOptions.Current?.UseOnnxBackgroundRemoval ?? true;
			// Missing general options also lead to ONNX, because of the ?? true above.
			return Create(useOnnx);
		}
	}
}
