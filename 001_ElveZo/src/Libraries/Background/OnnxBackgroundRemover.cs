/*
 * Removes an image background in-process. The picture is stretched to 320x320 and turned into an
 * RGB tensor scaled to 0..1, then run through one shared ONNX session. The single-channel output
 * becomes a grayscale mask, which is scaled back to the original size and written into the alpha
 * channel. The session is loaded under a lock on first use and kept for all instances. On any
 * failure the error is logged, a warning dialog is shown at most once per process, and the caller
 * gets the unchanged input image back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;
using System.Windows;
using System.Diagnostics;

namespace ElveZo.Libraries.Background
{
	/// <summary>
	/// Hintergrundentfernung mit ONNX Runtime (nativ, keine Abhängigkeit von Python).
	///
	/// Verwendet rembg-kompatibles ONNX-Model für High-Quality Background Removal.
	/// Das Model muss im Ressourcen-Ordner vorhanden sein.
	/// </summary>
	public class OnnxBackgroundRemover : IBackgroundRemover
	{
		/// <summary>Singleton-Instanz für ONNX Session</summary>
		private static InferenceSession? _session;
		/// <summary>
		/// Guards the one-time creation of _session; it is static so that every instance shares a
		/// single model load.
		/// </summary>
		private static readonly object _sessionLock = new();
		/// <summary>
		/// Static, so after the first failure in this process later failures only log and return
		/// the input without a dialog.
		/// </summary>
		private static bool _hasShownError = false;

		/// <summary>Modell-Path</summary>
		private static string ModelPath => Path.Combine(
			AppContext.BaseDirectory,
			"Ressourcen", "u2netp.onnx");

		/// <summary>Model-Input-Dimension</summary>
		private const int ModelInputSize = 320;

		/// <summary>
		/// Runs EnsureSessionLoaded, ResizeBitmap, BitmapToTensor, Run, TensorToMask, ResizeBitmap
		/// and ApplyMask in that order. On success it returns a new 32bpp ARGB bitmap; on any
		/// exception it returns the very same bmp instance it was given.
		/// </summary>
		public Image RemoveBackground(Image bmp)
		{
			var sw = Stopwatch.StartNew();
			Logger.LogDebug($"[ONNX] RemoveBackground aufgerufen - Bildgröße: {bmp?.Width}x{bmp?.Height}");

			try
			{
				EnsureSessionLoaded();

				// Works on a copy, so locking bits never touches the caller's image; width and
				// height are kept so the mask can be scaled back to full size.
				using var original = new Bitmap(bmp);
				var width = original.Width;
				var height = original.Height;

				// 1. Bild auf 320x320 skalieren für ONNX
				using var resized = ResizeBitmap(original, ModelInputSize, ModelInputSize);

				// 2. In Tensor konvertieren
				var inputTensor = BitmapToTensor(resized);

				// 3. ONNX Inferenz
				var inputs = new List<NamedOnnxValue>
				{
					NamedOnnxValue.CreateFromTensor("input.1", inputTensor)  // u2netp model expects "input.1"
				};

				// _session is not null here, because EnsureSessionLoaded either set it or threw.
				// Only the first output is read, and TensorToMask uses only its channel 0.
				using var results = _session.Run(inputs);
				var output = results.First();
				using var mask = TensorToMask(output.AsTensor<float>(), ModelInputSize, ModelInputSize);

				// 4. Maske auf Originalbildgröße skalieren
				using var maskFull = ResizeBitmap(mask, width, height);

				// 5. Schwellwert zwischen 0 und 255 einstellen
				var threshold = GeneralOptions.Current?.OnnxBackgroundThreshold ?? 128;

				// 6. Maske auf Originalbild anwenden (Hintergrund entfernen)
				var final = ApplyMask(original, maskFull, threshold);

				sw.Stop();
				return final;
			}
			catch (Exception ex)
			{
				Logger.LogError($"[ONNX] Hintergrundentfernung fehlgeschlagen", ex);

				// Nur einmal pro Sitzung Fehlermeldung anzeigen
				if (!_hasShownError)
				{
					_hasShownError = true;
					// The checks below run in order, so a message that matches several patterns
					// gets the text of the first match.
					var msg = "Hintergrundentfernung (ONNX) fehlgeschlagen!\n\n";

					// Spezifische Fehlerbehandlung
					if (ex.Message.Contains("NativeMethods") || ex.Message.Contains("type initializer"))
					{
						msg += "Visual C++ Redistributable ist nicht installiert!\n\n";
						msg += "Bitte installieren Sie 'vc_redist.x64.exe' aus dem Programmordner\n";
						msg += "oder laden Sie es von Microsoft herunter:\n";
						msg += "https://aka.ms/vs/17/release/vc_redist.x64.exe";

						// Prüfen ob vc_redist.x64.exe vorhanden ist
						var vcRedistPath = Path.Combine(AppContext.BaseDirectory, "vc_redist.x64.exe");
						// If the installer file is present, the user is offered to launch it and
						// the method returns here, which skips the plain dialog further down.
						// Without the file, the message falls through to that dialog.
						if (File.Exists(vcRedistPath))
						{
							if (MessageBox.Show(msg + "\n\nMöchten Sie die Installation jetzt starten?",
								"ONNX Hintergrundentfernung", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
							{
								try
								{
									// Launch errors are swallowed; bmp is returned either way.
									System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
									{
										FileName = vcRedistPath,
										UseShellExecute = true
									});
								}
								catch { }
							}
							return bmp;
						}
					}
					else if (ex is DllNotFoundException || ex.Message.Contains("DLL"))
					{
						msg += "ONNX Runtime DLL nicht gefunden.\n";
						msg += "Bitte stellen Sie sicher, dass alle Programmdateien vollständig sind.";
					}
					else if (ex.Message.Contains("AVX") || ex.Message.Contains("instruction"))
					{
						msg += "Ihr Prozessor unterstützt nicht die benötigten CPU-Instruktionen.\n";
						msg += "Hintergrundentfernung ist auf diesem Computer nicht verfügbar.\n\n";
						msg += "Tipp: Deaktivieren Sie 'Hintergrund entfernen' in der Template-Konfiguration.";
					}
					else if (ex is FileNotFoundException)
					{
						msg += "Das ONNX-Model (u2netp.onnx) wurde nicht gefunden.\n";
						msg += "Pfad: " + ModelPath;
					}
					else
					{
						msg += "Fehler: " + ex.Message + "\n\n";
						msg += "Bilder werden ohne Freistellen gedruckt.";
					}

					MessageBox.Show(msg, "ONNX Hintergrundentfernung", MessageBoxButton.OK, MessageBoxImage.Warning);
				}

				// Fallback: Originalbild ohne Hintergrundentfernung
				return bmp;
			}
		}

		/// <summary>Lädt das ONNX-Model falls noch nicht geladen</summary>
		private static void EnsureSessionLoaded()
		{
			// Double-checked: the outer test skips the lock once the model is loaded, and the
			// inner test keeps a thread that waited on the lock from loading it a second time.
			if (_session == null)
			{
				lock (_sessionLock)
				{
					// Double-Check: Jetzt im Lock erneut prüfen
					if (_session == null)
					{
						Logger.LogDebug($"[ONNX] Session wird initialisiert...");
						Logger.LogDebug($"[ONNX] AppContext.BaseDirectory: {AppContext.BaseDirectory}");
						Logger.LogDebug($"[ONNX] ModelPath: {ModelPath}");
						Logger.LogDebug($"[ONNX] Model existiert: {File.Exists(ModelPath)}");

						// CPU-Info loggen
						if (Logger.IsDebugMode)
						{
							try
							{
								Logger.LogDebug($"[ONNX] Prozessor: {Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER")}");
								Logger.LogDebug($"[ONNX] Prozessor-Kerne: {Environment.ProcessorCount}");
								Logger.LogDebug($"[ONNX] OS: {Environment.OSVersion}");
								Logger.LogDebug($"[ONNX] 64-Bit OS: {Environment.Is64BitOperatingSystem}");
								Logger.LogDebug($"[ONNX] 64-Bit Prozess: {Environment.Is64BitProcess}");
							}
							catch (Exception infoEx)
							{
								Logger.LogDebug($"[ONNX] System-Info Fehler: {infoEx.Message}");
							}
						}

						// Checked before the session is built, so a missing model shows up as
						// FileNotFoundException, which RemoveBackground maps to its model-path
						// message.
						if (!File.Exists(ModelPath))
						{
							Logger.LogError($"[ONNX] Model nicht gefunden: {ModelPath}", null);
							throw new FileNotFoundException($"ONNX-Model nicht gefunden: {ModelPath}. Bitte u2netp.onnx in den Ressourcen-Ordner kopieren.");
						}

						var options = new SessionOptions
						{
							GraphOptimizationLevel = GraphOptimizationLevel.ORT_ENABLE_ALL,
							ExecutionMode = ExecutionMode.ORT_SEQUENTIAL,
							LogSeverityLevel = OrtLoggingLevel.ORT_LOGGING_LEVEL_WARNING
						};

						var sw = Stopwatch.StartNew();
						_session = new InferenceSession(ModelPath, options);
						sw.Stop();
						Logger.LogDebug($"[ONNX] Model erfolgreich geladen in {sw.ElapsedMilliseconds}ms");
					}
				}
			}
		}

		/// <summary>Skaliert ein Bild auf bestimmte Größe</summary>
		private static Bitmap ResizeBitmap(Bitmap source, int width, int height)
		{
			// Stretches the source to exactly width x height and ignores aspect ratio. The mask is
			// later stretched back by the inverse factors, so the distortion cancels out. The
			// 24bpp target drops any alpha.
			var result = new Bitmap(width, height, PixelFormat.Format24bppRgb);
			using var g = Graphics.FromImage(result);
			g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
			g.DrawImage(source, 0, 0, width, height);
			return result;
		}

		/// <summary>Konvertiert Bitmap in Tensor für ONNX (NCHW Format)</summary>
		private static DenseTensor<float> BitmapToTensor(Bitmap bitmap)
		{
			var width = bitmap.Width;
			var height = bitmap.Height;
			// NCHW shape [1, 3, H, W]; for the 320x320 input this holds 307,200 floats.
			var tensor = new DenseTensor<float>(new[] { 1, 3, height, width });

			// A lock as Format24bppRgb gives rows of B, G, R bytes, each row padded to Stride, a
			// multiple of 4. The offset therefore uses stride, not width * 3.
			var bmpData = bitmap.LockBits(
				new Rectangle(0, 0, width, height),
				ImageLockMode.ReadOnly,
				PixelFormat.Format24bppRgb);

			try
			{
				var stride = bmpData.Stride;
				var pixels = new byte[stride * height];
				Marshal.Copy(bmpData.Scan0, pixels, 0, pixels.Length);

				// NCHW: [Batch, Channel, Height, Width]
				for (int y = 0; y < height; y++)
				{
					for (int x = 0; x < width; x++)
					{
						// Example: at width 320 the stride is 960, so pixel (x 2, y 1) starts at
						// byte 966, and its R value is read from byte 968.
						var index = y * stride + x * 3;

						// R, G, B normalisiert auf 0-1 (BGR zu RGB)
						tensor[0, 0, y, x] = pixels[index + 2] / 255.0f;  // R
						tensor[0, 1, y, x] = pixels[index + 1] / 255.0f;  // G
						tensor[0, 2, y, x] = pixels[index + 0] / 255.0f;  // B
					}
				}
			}
			finally
			{
				bitmap.UnlockBits(bmpData);
			}

			return tensor;
		}

		/// <summary>Konvertiert ONNX Output-Tensor in Graustufen-Maske</summary>
		private static Bitmap TensorToMask(Tensor<float> tensor, int width, int height)
		{
			var mask = new Bitmap(width, height, PixelFormat.Format24bppRgb);

			var bmpData = mask.LockBits(
				new Rectangle(0, 0, width, height),
				ImageLockMode.WriteOnly,
				PixelFormat.Format24bppRgb);

			try
			{
				var stride = bmpData.Stride;
				var pixels = new byte[stride * height];

				// Normalisierung: Min-Max Skalierung ZUERST, dann Tensor-Werte normalisieren
				float minVal = float.MaxValue;
				// Min-max pass: the smallest model value will map to gray 0 and the largest to
				// 255.
				float maxVal = float.MinValue;

				// Erst Min/Max finden
				for (int y = 0; y < height; y++)
				{
					for (int x = 0; x < width; x++)
					{
						var val = tensor[0, 0, y, x];
						if (val < minVal) minVal = val;
						if (val > maxVal) maxVal = val;
					}
				}

				// Skalierungsfaktor berechnen
				float range = maxVal - minVal;
				// With a nearly flat output (range under 0.001), a range of 1 makes every gray
				// value truncate to 0, so the whole mask becomes transparent instead of the
				// division blowing up.
				if (range < 0.001f) range = 1.0f;

				// Nun Tensor-Werte normalisieren
				for (int y = 0; y < height; y++)
				{
					for (int x = 0; x < width; x++)
					{
						// Example: with min 0.2 and max 0.8, a value of 0.5 gives (0.3 / 0.6) *
						// 255 = 127.5, which truncates to 127.
						var normalized = tensor[0, 0, y, x];
						// Min-Max Skalierung auf 0-255
						var gray = (byte)((normalized - minVal) / range * 255);

						var index = y * stride + x * 3;
						// The same gray goes into all three channels, so ApplyMask can read just
						// the first byte of each pixel.
						pixels[index + 0] = gray; // B
						pixels[index + 1] = gray; // G
						pixels[index + 2] = gray; // R
					}
				}

				Marshal.Copy(pixels, 0, bmpData.Scan0, pixels.Length);
			}
			finally
			{
				mask.UnlockBits(bmpData);
			}

			return mask;
		}

		/// <summary>Entfernt Hintergrund basierend auf Graustufen-Maske</summary>
		private static Bitmap ApplyMask(Bitmap original, Bitmap mask, int threshold)
		{
			var width = original.Width;
			var height = original.Height;

			var result = new Bitmap(width, height, PixelFormat.Format32bppArgb);

			// Locking the copy as 24bpp makes GDI+ convert it to B, G, R bytes, so any alpha it
			// had is dropped and replaced by the alpha taken from the mask.
			var origData = original.LockBits(
				new Rectangle(0, 0, width, height),
				ImageLockMode.ReadOnly,
				PixelFormat.Format24bppRgb);

			// The mask has the original's size because RemoveBackground scaled it with the same
			// width and height, so the same rectangle fits both bitmaps.
			var maskData = mask.LockBits(
				new Rectangle(0, 0, width, height),
				ImageLockMode.ReadOnly,
				PixelFormat.Format24bppRgb);

			var resultData = result.LockBits(
				new Rectangle(0, 0, width, height),
				ImageLockMode.WriteOnly,
				PixelFormat.Format32bppArgb);

			try
			{
				var origStride = origData.Stride;
				var maskStride = maskData.Stride;
				var resultStride = resultData.Stride;

				var origPixels = new byte[origStride * height];
				var maskPixels = new byte[maskStride * height];
				var resultPixels = new byte[resultStride * height];

				Marshal.Copy(origData.Scan0, origPixels, 0, origPixels.Length);
				Marshal.Copy(maskData.Scan0, maskPixels, 0, maskPixels.Length);

				for (int y = 0; y < height; y++)
				{
					for (int x = 0; x < width; x++)
					{
						var origIdx = y * origStride + x * 3;
						var maskIdx = y * maskStride + x * 3;
						// Result rows hold 4 bytes per pixel (B, G, R, A), while both source
						// bitmaps hold 3.
						var resultIdx = y * resultStride + x * 4;

						// Maskenwert bestimmt Alpha (0 = transparent, 255 = opaque)
						var alpha = maskPixels[maskIdx];
						// Mask values below threshold become 0, and the rest are stretched
						// linearly from threshold..255 onto 0..255. Example at threshold 128: mask
						// 200 gives (72 * 255) / 127 = 144 by integer division, mask 255 gives 255
						// and mask 100 gives 0. Threshold 255 is caught separately, so the divisor
						// is never zero.
						var alphaComparison = (byte)(alpha < threshold ? 0 : threshold >= 255 ? 255 : Math.Min(255, ((alpha - threshold) * 255) / (255 - threshold)));

						resultPixels[resultIdx + 0] = origPixels[origIdx + 0]; // B
						resultPixels[resultIdx + 1] = origPixels[origIdx + 1]; // G
						resultPixels[resultIdx + 2] = origPixels[origIdx + 2]; // R
						resultPixels[resultIdx + 3] = alphaComparison;         // A
					}
				}

				Marshal.Copy(resultPixels, 0, resultData.Scan0, resultPixels.Length);
			}
			finally
			{
				// All three bitmaps are unlocked in finally, so a failure in the pixel loop leaves
				// none of them locked.
				original.UnlockBits(origData);
				mask.UnlockBits(maskData);
				result.UnlockBits(resultData);
			}

			return result;
		}
	}
}
