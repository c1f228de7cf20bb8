/*
 * Keeps a design (screen layout, label layout and print settings) as one XML file per Identifier,
 * and can load it, copy it, export it with its media files and import it again. For the label,
 * GetPrintLayers picks and orders the print templates and attaches their data, and both Render
 * (GDI+) and RenderWithSkia draw those layers at the pixel size that CreateRenderingOptions
 * derives from PaperSize and Resolution. Print sends the finished image through a PrintDocument
 * and then sends each byte array from GetCutJobs as raw data to the same printer through
 * RawPrinter. Copy, export and import all rely on an XmlSerializer round trip, so only serialized
 * public state survives them.
 */
using ElveZo.Libraries;
using ElveZo.Models;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace ElveZo.Templates
{
    /// <summary>
    /// Ein Design: Bildschirm-Layout, Etikett-Layout und die Druckereinstellungen des Etiketts.
    /// Jedes Design wird als eigene XML-Datei unter SaveLocation abgelegt, benannt nach seinem Identifier.
    /// </summary>
    public class DesignTemplate : IDisposable
    {
        /// <summary>
        /// Static initializer, so the path is taken from GeneralOptions.SaveLocation once, when the
        /// type is first used.
        /// </summary>
        public static string SaveLocation = Path.Combine(GeneralOptions.SaveLocation, "Templates");
        /// <summary>
        /// Fixed name inside an export directory; CopyToDirectory writes this file and
        /// ImportFromDirectory reads it.
        /// </summary>
        private const string ExportFileName = "Design.xml";

        #region Properties

        /// <summary>
        /// A fresh GUID for each new instance; on load the serializer overwrites it with the stored
        /// value. Because it also names the file, a Copy that is saved overwrites the original's
        /// file.
        /// </summary>
        public string Identifier { get; set; } = Guid.NewGuid().ToString();
        public string Name { get; set; } = "Neues Template";
        public string Printer { get; set; } = string.Empty;
        /// <summary>
        /// System.Drawing.Printing sizes are in hundredths of an inch, which is why
        /// CreateRenderingOptions and GetCutJobs divide by 100.
        /// </summary>
        public PaperSize PaperSize { get; set; }
        public PrinterResolution Resolution { get; set; }
        public string HPGLPath { get; set; } = string.Empty;
        public bool UseHpgl { get; set; }
        public BackgroundSettings Background { get; set; } = new BackgroundSettings();
        public BackgroundSettings LoadingSettings { get; set; } = new BackgroundSettings();
        public string PreviewImage { get; set; } = string.Empty;
        public LoadingScreenType LoadingScreenType { get; set; } = LoadingScreenType.None;
        public bool DisplayLikeLabel { get; set; }
        public Point DisplayOffset { get; set; }
        public float DisplayScale { get; set; } = 1f;
        /// <summary>
        /// Swaps paper width and height when the pixel size is computed, and also sets the page
        /// orientation in Print.
        /// </summary>
        public bool PrintLandscape { get; set; }
        /// <summary>
        /// Rotates the rendered image by 90 degrees before printing; it has no effect on rendering
        /// itself.
        /// </summary>
        public bool PrintRotate90Degrees { get; set; }
        public List<Template> DisplayTemplates { get; set; } = new List<Template>();
        /// <summary>
        /// Only these templates are rendered by Render/RenderWithSkia and scanned for cut lines;
        /// DisplayTemplates are used here only for identifiers, disposal and media paths.
        /// </summary>
        public List<Template> PrintTemplates { get; set; } = new List<Template>();

        #endregion

        public List<string> GetAllGuids()
        {
            // Display identifiers come first, then print identifiers; duplicates are kept.
            return DisplayTemplates.Concat(PrintTemplates).Select(x => x.Identifier).ToList();
        }

        public void Dispose()
        {
            // Disposes every template in both lists but leaves them in the lists.
            foreach (var template in DisplayTemplates.Concat(PrintTemplates))
            {
                template.Dispose();
            }
        }

        #region Persistence

        /// <summary>
        /// Save and Delete both use this path, so they target the same file only while Identifier
        /// stays unchanged.
        /// </summary>
        private string FilePath => Path.Combine(SaveLocation, Identifier + ".xml");

        public string ToXml()
        {
            XmlSerializer ser = new XmlSerializer(typeof(DesignTemplate));
            using StringWriter writer = new StringWriter();
            ser.Serialize(writer, this);
            return writer.ToString();
        }

        private static DesignTemplate FromXml(string xml)
        {
            XmlSerializer ser = new XmlSerializer(typeof(DesignTemplate));
            return (DesignTemplate)ser.Deserialize(new StringReader(xml))!;
        }

        /// <summary>
        /// Eine unabhängige Kopie des Designs, z.B. für eine Anzeige, die ihr Design beim Schließen verwirft.
        /// </summary>
        public DesignTemplate Copy()
        {
            // The serialize/deserialize round trip gives a deep copy of all serialized state,
            // including the same Identifier.
            return FromXml(ToXml());
        }

        public void Save()
        {
            // CreateDirectory does nothing if the folder already exists, so Save works on first
            // use.
            Directory.CreateDirectory(SaveLocation);
            File.WriteAllText(FilePath, ToXml());
        }

        public void Delete()
        {
            // Deleting a design that was never saved does nothing.
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
        }

        public static DesignTemplate Load(string xmlFile)
        {
            return FromXml(File.ReadAllText(xmlFile));
        }

        /// <summary>
        /// Lädt alle gespeicherten Designs; eine Datei, die nicht gelesen werden kann, wird protokolliert und übersprungen.
        /// </summary>
        public static IEnumerable<DesignTemplate> LoadFromDirectory()
        {
            var result = new List<DesignTemplate>();
            if (!Directory.Exists(SaveLocation))
            {
                return result;
            }

            // Sorting by path gives a stable load order regardless of the order in which the file
            // system lists the files.
            foreach (var file in Directory.GetFiles(SaveLocation, "*.xml").OrderBy(x => x))
            {
                try
                {
                    result.Add(Load(file));
                }
                catch (Exception ex)
                {
                    // A corrupt or incompatible file is logged and skipped, so one bad file does
                    // not stop the rest from loading.
                    Logger.LogError("Fehler beim Laden des Templates: " + file, ex);
                }
            }
            return result;
        }

        /// <summary>
        /// Null entries are filtered out so the path rewriting in export and import does not
        /// dereference a missing settings object.
        /// </summary>
        private IEnumerable<BackgroundSettings> MediaSettings => new[] { Background, LoadingSettings }.Where(x => x != null);

        private IEnumerable<ImageTemplate> ImageTemplates => DisplayTemplates.Concat(PrintTemplates).OfType<ImageTemplate>();

        /// <summary>
        /// Kopiert die Mediendateien des Designs in directory und schreibt das Design mit den Pfaden der Kopien
        /// dorthin. Das Design selbst behält seine Pfade; fehlende Dateien behalten ihren alten Pfad.
        /// </summary>
        public void CopyToDirectory(string directory)
        {
            // All rewriting happens on the copy, so this instance keeps its original paths.
            var copy = Copy();
            // Blank or missing files keep their old path; only existing files are copied, and the
            // path that Exporter.Copy returns replaces the old one.
            Func<string, string> copyFile = path =>
                !string.IsNullOrWhiteSpace(path) && File.Exists(path) ? Exporter.Copy(path, directory) : path;

            foreach (var settings in copy.MediaSettings)
            {
                settings.Pfad = copyFile(settings.Pfad);
            }
            copy.PreviewImage = copyFile(copy.PreviewImage);
            foreach (var image in copy.ImageTemplates)
            {
                image.Image = copyFile(image.Image);
            }

            // File.WriteAllText does not create folders, so directory must exist at this point.
            File.WriteAllText(Path.Combine(directory, ExportFileName), copy.ToXml());
        }

        /// <summary>
        /// Kopiert jede Datei, die das exportierte Design nennt, nach Dateinamen aus directory nach targetDirectory,
        /// richtet die Pfade auf die Kopien und speichert das Design.
        /// </summary>
        public static DesignTemplate ImportFromDirectory(string directory, string targetDirectory)
        {
            // Throws if the export directory has no Design.xml.
            var result = Load(Path.Combine(directory, ExportFileName));
            Func<string, string> importFile = path =>
            {
                if (string.IsNullOrWhiteSpace(path))
                    return path;

                // Only the file name of the stored path is used, because the export puts all files
                // flat into one folder. For example, a stored path C:\media\logo.png becomes
                // directory\logo.png as source and targetDirectory\logo.png as target.
                string source = Path.Combine(directory, Path.GetFileName(path));
                string target = Path.Combine(targetDirectory, Path.GetFileName(path));
                // If a referenced file is not in the export, the old path stays, just as with
                // missing files on export.
                if (!File.Exists(source))
                    return path;

                // Overwrites any file with the same name in targetDirectory, which must already
                // exist.
                File.Copy(source, target, true);
                return target;
            };

            foreach (var settings in result.MediaSettings)
            {
                settings.Pfad = importFile(settings.Pfad);
            }
            result.PreviewImage = importFile(result.PreviewImage);
            foreach (var image in result.ImageTemplates)
            {
                image.Image = importFile(image.Image);
            }

            // Saves under the imported Identifier, so importing a design that is already present
            // overwrites its file.
            result.Save();
            return result;
        }

        #endregion
        #region Rendering

        /// <summary>
        /// Seitengröße in Pixeln bei der Auflösung des Designs (RenderingOptions' 300 DPI, wenn keine gewählt ist).
        /// </summary>
        private RenderingOptions CreateRenderingOptions(bool useCache, bool showBorders, bool dataSelfBinding, out int width, out int height)
        {
            var options = new RenderingOptions { UseCache = useCache, ShowBorders = showBorders, DataSelfBinding = dataSelfBinding };
            // Without a positive X resolution the default DPI of RenderingOptions stays; a missing
            // Y falls back to X.
            if (Resolution != null && Resolution.X > 0)
            {
                options.TargetDPIX = Resolution.X;
                options.TargetDPIY = Resolution.Y > 0 ? Resolution.Y : Resolution.X;
            }

            // A missing PaperSize gives 0, which Math.Max below turns into a 1x1 pixel image.
            float paperWidth = PaperSize?.Width ?? 0;
            float paperHeight = PaperSize?.Height ?? 0;
            if (PrintLandscape)
            {
                (paperWidth, paperHeight) = (paperHeight, paperWidth);
            }
            // Hundredths of an inch to pixels, truncated. For example, 400 x 600 at 300 DPI gives
            // 4 in * 300 = 1200 by 1800 px; with PrintLandscape the sizes are swapped first,
            // giving 1800 by 1200.
            width = Math.Max(1, (int)(paperWidth / 100f * options.TargetDPIX));
            height = Math.Max(1, (int)(paperHeight / 100f * options.TargetDPIY));
            return options;
        }

        /// <summary>
        /// Die druckbaren, sichtbaren Templates des Etiketts von hinten nach vorne, mit den Daten, die sie erhalten.
        /// </summary>
        private IEnumerable<(Template Template, bool TakesData, object Data)> GetPrintLayers(Dictionary<string, object> data, bool dataSelfBinding)
        {
            // Hidden templates and non-printable images are dropped; ascending ZIndex draws back
            // to front, and because OrderBy is stable, equal ZIndex keeps list order.
            foreach (var template in PrintTemplates.Where(x => x.Show && !(x is ImageTemplate image && !image.Printable)).OrderBy(x => x.ZIndex))
            {
                // Only these three kinds receive data; all others are drawn with options only.
                bool takesData = template is InputTemplate || template is WebcamTemplate || template is CutlineTemplate;
                // Without self-binding, a bound template looks up the value of the template it is
                // bound to; otherwise each template uses its own Identifier as the key.
                string key = !dataSelfBinding && template is IBoundTemplate bound ? bound.BoundIdentifier : template.Identifier;
                object value = null;
                if (takesData && data != null && key != null)
                {
                    // A missing key leaves value null, so the template is rendered with null data.
                    data.TryGetValue(key, out value);
                }
                yield return (template, takesData, value);
            }
        }

        public Image Render(Dictionary<string, object> data, bool useCache, bool showBorders, bool dataSelfBinding)
        {
            var options = CreateRenderingOptions(useCache, showBorders, dataSelfBinding, out int width, out int height);
            // The caller owns and must dispose the returned bitmap.
            var bitmap = new Bitmap(width, height);
            // Setting the DPI on the bitmap lets the millimetre page unit below map to the correct
            // number of pixels.
            bitmap.SetResolution(options.TargetDPIX, options.TargetDPIY);

            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                // Templates draw in millimetres, the same unit that RenderWithSkia sets up through
                // its scale.
                g.PageUnit = GraphicsUnit.Millimeter;
                foreach (var layer in GetPrintLayers(data, dataSelfBinding))
                {
                    if (layer.TakesData)
                        layer.Template.Render(g, layer.Data, options);
                    else
                        layer.Template.Render(g, options);
                }
            }
            return bitmap;
        }

        public Image RenderWithSkia(Dictionary<string, object> data, bool useCache, bool showBorders, bool dataSelfBinding)
        {
            var options = CreateRenderingOptions(useCache, showBorders, dataSelfBinding, out int width, out int height);

            using (var bitmap = SkiaRenderer.CreateBitmap(width, height, SKColors.White))
            {
                using (var canvas = new SKCanvas(bitmap))
                {
                    // Pixels per millimetre is DPI / 25.4; at 300 DPI that is about 11.81, so
                    // templates draw in millimetres as they do in the GDI+ path.
                    canvas.Scale(options.TargetDPIX / 25.4f, options.TargetDPIY / 25.4f);
                    foreach (var layer in GetPrintLayers(data, dataSelfBinding))
                    {
                        if (layer.TakesData)
                            layer.Template.RenderSK(canvas, layer.Data, options);
                        else
                            layer.Template.RenderSK(canvas, options);
                    }
                    // Flushes pending drawing before the bitmap is converted.
                    canvas.Flush();
                }
                var result = SkiaRenderer.ToBitmap(bitmap);
                // Gives the result the same DPI metadata that Render sets.
                result.SetResolution(options.TargetDPIX, options.TargetDPIY);
                return result;
            }
        }

        #endregion

        #region Printing

        /// <summary>
        /// Druckt das Bild auf dem Drucker des Designs und sendet danach den Schneideauftrag.
        /// </summary>
        public void Print(Image img)
        {
            Image toPrint = PrintRotate90Degrees ? img.Rotate(90) : img;
            // Landscape is set to PrintLandscape XOR PrintRotate90Degrees, so a landscape design
            // that is also rotated prints in portrait.
            using (var document = new PrintDocument())
            {
                document.PrinterSettings.PrinterName = Printer;
                if (PaperSize != null)
                    document.DefaultPageSettings.PaperSize = PaperSize;
                if (Resolution != null)
                    document.DefaultPageSettings.PrinterResolution = Resolution;
                // Die Seitenausrichtung folgt dem gedrehten Bild
                document.DefaultPageSettings.Landscape = PrintLandscape != PrintRotate90Degrees;
                // With zero margins and OriginAtMargins false, drawing starts at the physical page
                // corner.
                document.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
                document.OriginAtMargins = false;
                document.PrintPage += (sender, e) =>
                {
                    // The image is stretched to the full page bounds, so its aspect ratio is not
                    // preserved if it differs from the page.
                    e.Graphics.DrawImage(toPrint, e.PageBounds);
                    e.HasMorePages = false;
                };
                // PrintDocument.Print blocks until the page is spooled, so cut jobs follow the
                // print job.
                document.Print();
            }

            foreach (var job in GetCutJobs())
            {
                // Cut jobs go to the same printer name as the image, as raw bytes that bypass the
                // driver.
                RawPrinter.Send(Printer, job);
            }
        }

        /// <summary>
        /// Die Primera-Schneideaufträge: die HPGL-Datei des Designs und jede sichtbare Schnittlinie des Etiketts an ihrer Position.
        /// </summary>
        public List<byte[]> GetCutJobs()
        {
            var jobs = new List<byte[]>();
            // Same conversion as for rendering: 400 hundredths become 4.0 inches. A missing
            // PaperSize gives 0.
            float widthInches = (PaperSize?.Width ?? 0) / 100f;
            float heightInches = (PaperSize?.Height ?? 0) / 100f;

            // The HPGL file is skipped without error if it is disabled, blank or missing.
            if (UseHpgl && !string.IsNullOrWhiteSpace(HPGLPath) && File.Exists(HPGLPath))
            {
                jobs.Add(HpglParser.CreatePrimeraCutJob(File.ReadAllText(HPGLPath), widthInches, heightInches));
            }

            // Cut lines need only Show; ZIndex and the Printable flag play no part here. Each cut
            // line with content becomes its own job, placed at its Location.
            foreach (var cutline in PrintTemplates.OfType<CutlineTemplate>().Where(x => x.Show))
            {
                var content = cutline.GetScaledHpglContent();
                if (!string.IsNullOrEmpty(content))
                {
                    jobs.Add(HpglParser.CreatePrimeraCutJob(content, widthInches, heightInches, cutline.Location));
                }
            }
            return jobs;
        }

        /// <summary>
        /// Sendet Rohdaten über den Windows-Spooler an einen Drucker.
        /// </summary>
        private static class RawPrinter
        {
            /// <summary>
            /// Sequential Unicode layout matching the winspool DOC_INFO_1 structure used by
            /// StartDocPrinter at level 1.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            private class DOCINFO
            {
                public string pDocName;
                public string pOutputFile;
                public string pDataType;
            }

            [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
            private static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);

            [DllImport("winspool.drv", SetLastError = true)]
            private static extern bool ClosePrinter(IntPtr hPrinter);

            [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
            private static extern bool StartDocPrinter(IntPtr hPrinter, int level, [In] DOCINFO pDocInfo);

            [DllImport("winspool.drv", SetLastError = true)]
            private static extern bool EndDocPrinter(IntPtr hPrinter);

            [DllImport("winspool.drv", SetLastError = true)]
            private static extern bool StartPagePrinter(IntPtr hPrinter);

            [DllImport("winspool.drv", SetLastError = true)]
            private static extern bool EndPagePrinter(IntPtr hPrinter);

            [DllImport("winspool.drv", SetLastError = true)]
            private static extern bool WritePrinter(IntPtr hPrinter, byte[] pBytes, int dwCount, out int dwWritten);

            public static void Send(string printerName, byte[] data)
            {
                // If the open fails, no handle exists, so the method throws before the try/finally
                // that closes it.
                if (!OpenPrinter(printerName, out IntPtr printer, IntPtr.Zero))
                    throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());

                try
                {
                    // The RAW data type makes the spooler pass the bytes to the printer unchanged.
                    if (!StartDocPrinter(printer, 1, new DOCINFO { pDocName = "ElveZo Schnitt", pDataType = "RAW" }))
                        throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());

                    StartPagePrinter(printer);
                    // The write result is kept so that the page and document are ended before any
                    // exception is thrown.
                    bool written = WritePrinter(printer, data, data.Length, out _);
                    EndPagePrinter(printer);
                    EndDocPrinter(printer);
                    if (!written)
                        throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
                }
                finally
                {
                    // Releases the printer handle on every path once OpenPrinter has succeeded.
                    ClosePrinter(printer);
                }
            }
        }

        #endregion
    }
}
