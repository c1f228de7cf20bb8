using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace ElveZo.Libraries.Background
{
	/// <summary>
	/// Hintergrundentfernung mit rembg (Python).
	///
	/// Nutzt die rembg Python-Bibliothek - hohe Qualität, benötigt aber eine Python-Umgebung.
	/// </summary>
	public class RemBgBackgroundRemover : IBackgroundRemover
	{
		/// <summary>Rembg Model-Name</summary>
		public string Model { get; set; } = "u2net_human_seg";

		public Image RemoveBackground(Image bmp)
		{
			// Image kopieren um Lock-Probleme zu vermeiden
			var imageToProcess = bmp;
			try
			{
				// If cloning fails, processing continues on the caller's image.
				imageToProcess = (Image)bmp.Clone();
			}
			catch (Exception ex)
			{
			}

			var tempDir = Path.GetTempPath();
			var guid = Guid.NewGuid().ToString("N");

			var inputPath = Path.Combine(tempDir, $"rembg_in_{guid}.png");
			var outputPath = Path.Combine(tempDir, $"rembg_out_{guid}.png");
			// The shared guid keeps concurrent calls from overwriting each other's temporary
			// files.
			var scriptPath = Path.Combine(tempDir, $"rembg_script_{guid}.py");

			// Bild in Temp-File schreiben
			try
			{
				var bytes = imageToProcess.ToByteArray();
				File.WriteAllBytes(inputPath, bytes);
			}
			catch (Exception ex)
			{
				return bmp;
			}
			finally
			{
				// The copy is only needed for the input file.
				if (imageToProcess != bmp) imageToProcess.Dispose();
			}

			// Python-Skript; Model-Name und Pfade werden als Argumente übergeben
			var pythonCode = $@"
from rembg import remove, new_session
from PIL import Image
import sys

try:
    model_name = sys.argv[1]
    input_path = sys.argv[2]
    output_path = sys.argv[3]
    print(f'Lade Modell: {{model_name}}')
    session = new_session(model_name)
    print(f'Oeffne Bild: {{input_path}}')
    input_img = Image.open(input_path)
    print(f'Bild geladen: {{input_img.size}}')
    output_img = remove(input_img, session=session)
    print('Hintergrund entfernt')
    output_img.save(output_path)
    print('OK - Gespeichert')
except Exception as e:
    print(f'ERROR: {{e}}')
    import traceback
    traceback.print_exc()
    sys.exit(1)
";

			try
			{
				File.WriteAllText(scriptPath, pythonCode);
			}
			catch (Exception ex)
			{
				TryDeleteFile(inputPath);
				return bmp;
			}

			var startInfo = new ProcessStartInfo
			{
				FileName = "python",
				ArgumentList = { scriptPath, Model, inputPath, outputPath },
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				CreateNoWindow = true,
				WorkingDirectory = tempDir
			};

			using var process = new Process { StartInfo = startInfo };
			string error = "";

			try
			{
				var sw = Stopwatch.StartNew();
				process.Start();
				// Stderr is read in the background while stdout is read to its end, so neither full
				// pipe can block the child.
				var errorTask = process.StandardError.ReadToEndAsync();
				process.StandardOutput.ReadToEnd();
				error = errorTask.Result;
				// Reached only after both streams close, so the 120-second limit rarely applies.
				// A child still running then is killed, as ExitCode requires that it has exited.
				if (!process.WaitForExit(120000))
				{
					process.Kill(true);
					process.WaitForExit();
				}
				sw.Stop();

				if (process.ExitCode != 0)
				{
					TryDeleteFile(inputPath);
					TryDeleteFile(scriptPath);
					return bmp;
				}
			}
			catch (Exception ex)
			{
				TryDeleteFile(inputPath);
				TryDeleteFile(scriptPath);
				return bmp;
			}

			// Input löschen
			TryDeleteFile(inputPath);
			TryDeleteFile(scriptPath);

			// Ergebnis laden (ohne Lock - wichtig für WPF!)
			if (File.Exists(outputPath))
			{
				try
				{
					var result = ImageExtensions.FromByteArray(File.ReadAllBytes(outputPath));
					TryDeleteFile(outputPath);
					return result;
				}
				catch (Exception ex)
				{
					TryDeleteFile(outputPath);
					return bmp;
				}
			}
			else
			{
				// If no output file appears, the original is returned with its background intact.
				return bmp;
			}
		}

		/// <summary>Versucht eine Datei zu löschen, ignoriert Fehler</summary>
		private void TryDeleteFile(string path)
		{
			try
			{
				if (File.Exists(path))
				{
					File.Delete(path);
				}
			}
			catch (Exception ex)
			{
				// Ignorieren - Aufräumen ist nicht kritisch
			}
		}
	}
}
