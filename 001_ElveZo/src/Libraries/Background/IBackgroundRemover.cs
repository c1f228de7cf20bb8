using System.Drawing;

namespace ElveZo.Libraries.Background
{
	/// <summary>
	/// Interface für Hintergrundentfernung von Bildern.
	///
	/// Implementiert verschiedene Methoden zur Hintergrundentfernung:
	/// - RemBgBackgroundRemover: Python mit rembg (beste Qualität)
	/// - OnnxBackgroundRemover: C# mit ONNX Runtime (ONNX-Runtimeabhängigkeit)
	/// </summary>
	public interface IBackgroundRemover
	{
		/// <summary>
		/// Entfernt den Hintergrund eines Bildes.
		///
		/// Das Ergebnis ist ein Bild mit transparentem Hintergrund (ARGB).
		/// </summary>
		/// <param name="bmp">Eingabebild</param>
		/// <returns>Bild mit transparentem Hintergrund</returns>
		Image RemoveBackground(Image bmp);
	}
}
