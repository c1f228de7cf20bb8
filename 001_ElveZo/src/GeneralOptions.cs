/*
 * Keeps the application-wide settings, reads and writes them as an XML file under the program
 * directory, and keeps one instance in a static cache. Current loads the file on first access, and
 * later reads return that instance until RefreshCache puts another one in its place. Save and Load
 * use the same file through XmlSerializer. CopyToDirectory and ImportFromDirectory move the
 * settings together with the media files they reference, rewriting each path to point at the copy.
 */
using ElveZo.Libraries;
using ElveZo.Templates;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace ElveZo
{

    public class GeneralOptions
    {
        /// <summary>
        /// Shared by all callers of Current; null until the first access or a RefreshCache call.
        /// </summary>
        private static GeneralOptions? _cachedOptions = null;
        /// <summary>
        /// Both are public mutable statics, so changing them redirects Save and the parameterless
        /// Load for the whole process.
        /// </summary>
        public static string SaveLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings");
        public static string FileName = "AllgemeineEinstellungen.xml";

        public ScreenSaverOptions ScreenSaver { get; set; } = new ScreenSaverOptions();
        public string MainBackground { get; set; } = string.Empty;
        public string PasswordHash { get; set; } = "";
        public bool ShowTemplateNames { get; set; } = true;
        public int DisplayWidth { get; set; } = 1920;
        public int DisplayHeight { get; set; } = 1080;
        public bool ShowMainBackground { get; set; }
        public Models.CameraSettings CameraSettings { get; set; } = new Models.CameraSettings();
        public ImageTemplate? PreviousButtonTemplate { get; set; }
        public ImageTemplate? NextButtonTemplate { get; set; }
        public bool UseOnnxBackgroundRemoval { get; set; } = true;
        public int OnnxBackgroundThreshold { get; set; } = 128;
        public string Language { get; set; } = "de";
        
        public HomepageScrollTextSettings HomepageScrollText { get; set; } = new HomepageScrollTextSettings();
        
        public float CarouselCameraDistance { get; set; } = 7.0f;
        public float CarouselCameraY { get; set; } = 2.1f;

        /// <summary>
        /// Lazy and without locking; a Load failure is rethrown here and leaves the cache null, so
        /// the next access tries again.
        /// </summary>
        public static GeneralOptions Current
        {
            get
            {
                if (_cachedOptions == null)
                {
                    _cachedOptions = Load();
                }
                return _cachedOptions;
            }
        }

        /// <summary>
        /// Save does not touch the cache, so a saved instance becomes what Current returns only
        /// after this call.
        /// </summary>
        public void RefreshCache()
        {
            _cachedOptions = this;
        }

        public string ToXml()
        {
            XmlSerializer ser = new XmlSerializer(typeof(GeneralOptions));
            using StringWriter writer = new StringWriter();
            ser.Serialize(writer, this);
            return writer.ToString();
        }


        /// <summary>
        /// An iterator: because of the yield break, nothing is written until the result is
        /// enumerated, which is why ImportFromDirectory forces it with ToList. Errors are logged
        /// and rethrown to the enumerating caller; the sequence itself never yields a message.
        /// </summary>
        public IEnumerable<string> Save()
        {
            try
            {
                if (!Directory.Exists(SaveLocation))
                {
                    Directory.CreateDirectory(SaveLocation);
                }

                var xml = this.ToXml();
                File.WriteAllText(Path.Combine(SaveLocation, FileName), xml);
            }
            catch (Exception ex)
            {
                Logger.LogError("Fehler beim Speichern der GeneralOptions", ex);
                throw;
            }
            yield break;
        }
        /// <summary>
        /// Returns defaults rather than throwing when the file is missing; a file that cannot be
        /// read or parsed is logged and the exception rethrown.
        /// </summary>
        public static GeneralOptions Load(string file)
        {
            XmlSerializer ser = new XmlSerializer(typeof(GeneralOptions));
            try
            {
                // The check is on SaveLocation, not on the directory of file, so when the settings
                // folder is missing it is created and defaults are returned without looking at
                // file.
                if (!Directory.Exists(SaveLocation))
                {
                    Directory.CreateDirectory(SaveLocation);
                    return new GeneralOptions();
                }

                if (!File.Exists(file))
                {
                    return new GeneralOptions();
                }

                var xml = File.ReadAllText(file);
                return (GeneralOptions)ser.Deserialize(new StringReader(xml))!;
            }
            catch (Exception ex)
            {
                Logger.LogError("Fehler beim Laden der GeneralOptions aus Datei: " + file, ex);
                throw;
            }
        }

        public static GeneralOptions Load()
        {
            return Load(Path.Combine(SaveLocation, FileName));
        }

        /// <summary>
        /// Hashes the UTF-8 bytes with SHA-256 and writes each of the 32 bytes as two lowercase hex
        /// digits, giving a 64-character string.
        /// </summary>
        public static string ComputeShaHash(string content)
        {
            using SHA256 sha = SHA256.Create();
            byte[] raw = sha.ComputeHash(Encoding.UTF8.GetBytes(content));

            return string.Join(
                "",
                from x in raw
                select x.ToString("x2")
            );
        }

        /// <summary>
        /// Each referenced file that exists is copied by Exporter.Copy, and this instance's path is
        /// replaced with the value it returns; the changed settings are then written as
        /// General.xml. Paths that are empty or point at missing files stay as they were.
        /// </summary>
        public void CopyToDirectory(string directory)
        {
            if (!string.IsNullOrWhiteSpace(MainBackground) && File.Exists(MainBackground))
            {
                MainBackground = Exporter.Copy(MainBackground, directory);
            }
            if (!string.IsNullOrWhiteSpace(this.ScreenSaver.Pfad) && File.Exists(ScreenSaver.Pfad))
            {
                this.ScreenSaver.Pfad = Exporter.Copy(this.ScreenSaver.Pfad, directory);
            }
            if (PreviousButtonTemplate != null && !string.IsNullOrWhiteSpace(PreviousButtonTemplate.Image) && File.Exists(PreviousButtonTemplate.Image))
            {
                this.PreviousButtonTemplate.Image = Exporter.Copy(this.PreviousButtonTemplate.Image, directory);
            }
            if (NextButtonTemplate != null && !string.IsNullOrWhiteSpace(NextButtonTemplate.Image) && File.Exists(NextButtonTemplate.Image))
            {
                this.NextButtonTemplate.Image = Exporter.Copy(this.NextButtonTemplate.Image, directory);
            }

            File.WriteAllText(Path.Combine(directory, "General.xml"), ToXml());
        }

        /// <summary>
        /// Reads General.xml from directory and, for each referenced file, looks up only its file
        /// name there. For example, a MainBackground of C:\media\bg.png becomes directory\bg.png,
        /// which is copied over any targetDirectory\bg.png, and the path is set to that copy. When
        /// the file is absent the exported path is kept. The result is saved as the application
        /// settings, but the cache is not refreshed.
        /// </summary>
        public static GeneralOptions ImportFromDirectory(string directory, string targetDirectory)
        {
            var result = GeneralOptions.Load(Path.Combine(directory, "General.xml"));
            if (!string.IsNullOrWhiteSpace(result.MainBackground))
            {
                string sourceFile = Path.Combine(directory, Path.GetFileName(result.MainBackground));
                string targetFile = Path.Combine(targetDirectory, Path.GetFileName(result.MainBackground));
                if (File.Exists(sourceFile))
                {
                    File.Copy(sourceFile, targetFile, true);
                    result.MainBackground = targetFile;
                }
            }

            if (!string.IsNullOrWhiteSpace(result.ScreenSaver.Pfad))
            {
                string sourceFile = Path.Combine(directory, Path.GetFileName(result.ScreenSaver.Pfad));
                string targetFile = Path.Combine(targetDirectory, Path.GetFileName(result.ScreenSaver.Pfad));
                
                if (File.Exists(sourceFile))
                {
                    File.Copy(sourceFile, targetFile, true);
                    result.ScreenSaver.Pfad = targetFile;
                }
            }

            if (result.PreviousButtonTemplate != null && !string.IsNullOrWhiteSpace(result.PreviousButtonTemplate.Image))
            {
                string sourceFile = Path.Combine(directory, Path.GetFileName(result.PreviousButtonTemplate.Image));
                string targetFile = Path.Combine(targetDirectory, Path.GetFileName(result.PreviousButtonTemplate.Image!));
                if (File.Exists(sourceFile))
                {
                    File.Copy(sourceFile, targetFile, true);
                    result.PreviousButtonTemplate.Image = targetFile;
                }
            }

            if (result.NextButtonTemplate != null && !string.IsNullOrWhiteSpace(result.NextButtonTemplate.Image))
            {
                string sourceFile = Path.Combine(directory, Path.GetFileName(result.NextButtonTemplate.Image));
                string targetFile = Path.Combine(targetDirectory, Path.GetFileName(result.NextButtonTemplate.Image!));
                if (File.Exists(sourceFile))
                {
                    File.Copy(sourceFile, targetFile, true);
                    result.NextButtonTemplate.Image = targetFile;
                }
            }
            // ToList drives the Save iterator; without it the file would not be written.
            result.Save().ToList();
            return result;
        }
    }
}
