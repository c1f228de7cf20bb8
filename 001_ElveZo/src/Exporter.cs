using ElveZo.Templates;

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;

namespace ElveZo;

/*
 Die Aufgabe des Exporters ist es, die allgemeinen Einstellungen sowie
 alle zugehörigen Templates in ein Verzeichnis zu kopieren und dieses
 in einem Archiv zusammenzufassen. Dieses Archiv kann dann an einem
 anderen Standort wieder importiert werden und bietet so eine Möglichkeit
 der Datensicherung und Teilung von Vorlagen zwischen Nutzern
 */

/// <summary>
/// Exportiert die allgemeinen Einstellungen sowie die zugehörigen Vorlagen in ein Verzeichnis.
/// Anschließend können diese in ein Archiv zusammengefasst und gegebenenfalls auch wieder importiert werden.
/// </summary>
public class Exporter
{
    /// <summary>
    /// Returns the path unchanged if free, otherwise appends "_1", "_2", … before the extension
    /// until no file of that name exists.
    /// </summary>
    private static string FindSuitableFileName(string file)
    {
        if (!File.Exists(file))
            return file;

        var extension = Path.GetExtension(file);

        for (long i = 1; i < long.MaxValue; ++i)
        {
            // Only the last extension gets the number, so "a.png.png" yields "a.png_1.png".
            var newFile = string.IsNullOrEmpty(extension)
                ? $"{file}_{i}"
                : Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + $"_{i}{extension}");
            if (!File.Exists(newFile))
                return newFile;
        }

        // Only reached if every numbered name up to long.MaxValue is taken; the caller's File.Copy
        // then throws because the target exists.
        return file;
    }

    /// <summary>
    /// Copies into targetDirectory under a free name and returns the name actually used, which can
    /// differ from the source file name.
    /// </summary>
    public static string Copy(string filePath, string targetDirectory)
    {
        var copyTarget = FindSuitableFileName(Path.Combine(targetDirectory, Path.GetFileName(filePath)));
        File.Copy(filePath, copyTarget);
        return copyTarget;
    }

    public GeneralOptions Options { get; set; }

    public List<DesignTemplate> Templates { get; set; }

    public Exporter(GeneralOptions options, List<DesignTemplate> templates)
    {
        Options = options;
        Templates = templates;
    }

    /// <summary>
    /// Extracts to a fresh random temp folder, then picks the import format: a folder holding
    /// "Templates" and "AllgemeineEinstellungen.xml" wins; otherwise the archive root must hold
    /// "General" plus one folder per design.
    /// </summary>
    public static Exporter Import(string zipFile, string directory)
    {
        if (!File.Exists(zipFile))
            throw new Exception("Es muss eine existierende ZIP Datei angegeben werden!");

        // Entpacken in temp
        var targetTempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        ZipFile.ExtractToDirectory(zipFile, targetTempPath);
        try
        {
            // Suche nach Messekonfiguration-Struktur (AllgemeineEinstellungen.xml/Templates)
            var messekonfigurationRoot = FindMessekonfigurationRoot(targetTempPath);
            if (messekonfigurationRoot != null)
            {
                // The first format found returns here, so the "General" layout below is never read for
                // such an archive.
                return ImportMessekonfiguration(messekonfigurationRoot, directory);
            }

            // Standard-Import: "General" Verzeichnis aus Archiv-Root, Templates sind Unterordner
            var generalDir = Path.Combine(targetTempPath, "General");
            var targetGeneral = Path.Combine(directory, "General");
            Directory.CreateDirectory(targetGeneral);

            var generalOptions = GeneralOptions.ImportFromDirectory(generalDir, targetGeneral);

            var templates = new List<DesignTemplate>();

            // Alle anderen Verzeichnisse sind Designvorlagen
            foreach (var designDir in Directory.GetDirectories(targetTempPath)
                         .Where(x => Path.GetFileName(x) != "General"))
            {
                var targetDesign = Path.Combine(directory, Path.GetFileName(designDir));
                Directory.CreateDirectory(targetDesign);
                templates.Add(DesignTemplate.ImportFromDirectory(designDir, targetDesign));
            }

            return new Exporter(generalOptions, templates);
        }
        finally
        {
            // The extracted copy is no longer needed once its files are copied into directory.
            Directory.Delete(targetTempPath, true);
        }
    }

    /// <summary>
    /// Sucht im Verzeichnis und dessen direkten Unterordnern nach einer Messekonfiguration.
    /// Erwartet den Ordner "Templates" sowie die Datei "AllgemeineEinstellungen.xml".
    /// </summary>
    private static string FindMessekonfigurationRoot(string searchDir)
    {
        if (IsMessekonfigurationFormat(searchDir))
            return searchDir;

        foreach (var subDir in Directory.GetDirectories(searchDir))
        {
            if (IsMessekonfigurationFormat(subDir))
                return subDir;
        }

        return null;
    }

    private static bool IsMessekonfigurationFormat(string dir)
    {
        var templatesDir = Path.Combine(dir, "Templates");
        var settingsFile = Path.Combine(dir, "AllgemeineEinstellungen.xml");
        return Directory.Exists(templatesDir) && File.Exists(settingsFile);
    }

    /// <summary>
    /// Importiert eine Messekonfiguration.
    /// Format: AllgemeineEinstellungen.xml, Templates/*.xml, Ressourcen/{subdir}/...
    /// </summary>
    private static Exporter ImportMessekonfiguration(string sourceDir, string targetBaseDir)
    {
        var settingsFile = Path.Combine(sourceDir, "AllgemeineEinstellungen.xml");
        var targetGeneral = Path.Combine(targetBaseDir, "General");
        Directory.CreateDirectory(targetGeneral);

        // Ressourcen kopieren (Unterordner bleibt erhalten, Dateien dürfen auch direkt in Ressourcen liegen)
        var sourceRessourcen = Path.Combine(sourceDir, "Ressourcen");
        var targetRessourcen = Path.Combine(targetBaseDir, "Ressourcen");
        if (Directory.Exists(sourceRessourcen))
        {
            // Keeps the Ressourcen subfolder layout; files already present in the target are kept
            // and not overwritten.
            CopyDirectory(sourceRessourcen, targetRessourcen);
        }

        GeneralOptions generalOptions;

        if (File.Exists(settingsFile))
        {
            var targetSettingsFile = Path.Combine(targetGeneral, "General.xml");
            // Overwrites any existing General.xml in the target.
            File.Copy(settingsFile, targetSettingsFile, true);
            try
            {
                // Die importierten Einstellungen werden die aktuellen, wie beim Standard-Import; ihre Dateien
                // zeigen auf die kopierten Ressourcen. Bei einem Fehler gelten die Standardeinstellungen.
                generalOptions = GeneralOptions.Load(targetSettingsFile);
                generalOptions.MainBackground = UpdateSinglePath(generalOptions.MainBackground, sourceDir, targetRessourcen);
                generalOptions.ScreenSaver.Pfad = UpdateSinglePath(generalOptions.ScreenSaver.Pfad, sourceDir, targetRessourcen);
                foreach (var button in new[] { generalOptions.PreviousButtonTemplate, generalOptions.NextButtonTemplate }.Where(x => x != null))
                {
                    button.Image = UpdateSinglePath(button.Image, sourceDir, targetRessourcen);
                }
                generalOptions.Save().ToList();
            }
            catch
            {
                generalOptions = new GeneralOptions();
            }
        }
        else
        {
            generalOptions = new GeneralOptions();
        }

        var templates = new List<DesignTemplate>();
        var templatesDir = Path.Combine(sourceDir, "Templates");
        if (Directory.Exists(templatesDir))
        {
            // Only *.xml files directly in Templates are loaded; a template that throws during
            // load, path update or save is dropped without notice.
            foreach (var templateFile in Directory.GetFiles(templatesDir, "*.xml"))
            {
                try
                {
                    var designTemplate = DesignTemplate.Load(templateFile);
                    UpdateResourcePaths(designTemplate, sourceDir, targetBaseDir);
                    // Saves after the paths have been rewritten, so the stored template points at
                    // the copied resources.
                    designTemplate.Save();
                    templates.Add(designTemplate);
                }
                catch (Exception)
                {
                    // Fehlerhafte Templates werden übersprungen
                }
            }
        }

        return new Exporter(generalOptions, templates);
    }

    /// <summary>
    /// Aktualisiert Ressourcen-Pfade in einem Template nach dem Import.
    /// Sucht Zieldateien unter Ressourcen/{any}/{filename} und aktualisiert die Pfade.
    /// </summary>
    private static void UpdateResourcePaths(DesignTemplate tpl, string sourceDir, string targetBaseDir)
    {
        var targetRessourcen = Path.Combine(targetBaseDir, "Ressourcen");

        // Background
        if (!string.IsNullOrWhiteSpace(tpl.Background?.Pfad))
        {
            tpl.Background.Pfad = UpdateSinglePath(tpl.Background.Pfad, sourceDir, targetRessourcen);
        }

        // LoadingSettings (Animation)
        if (!string.IsNullOrWhiteSpace(tpl.LoadingSettings?.Pfad))
        {
            tpl.LoadingSettings.Pfad = UpdateSinglePath(tpl.LoadingSettings.Pfad, sourceDir, targetRessourcen);
        }

        // PreviewImage
        if (!string.IsNullOrWhiteSpace(tpl.PreviewImage))
        {
            tpl.PreviewImage = UpdateSinglePath(tpl.PreviewImage, sourceDir, targetRessourcen);
        }

        // ImageTemplate.Image in DisplayTemplates und PrintTemplates
        var allTemplates = new List<Template>();
        allTemplates.AddRange(tpl.DisplayTemplates ?? new List<Template>());
        allTemplates.AddRange(tpl.PrintTemplates ?? new List<Template>());

        foreach (var template in allTemplates)
        {
            if (template is ImageTemplate imgTpl && !string.IsNullOrWhiteSpace(imgTpl.Image))
            {
                imgTpl.Image = UpdateSinglePath(imgTpl.Image, sourceDir, targetRessourcen);
            }
        }
    }

    /// <summary>
    /// Matches by file name only: the first hit anywhere under Ressourcen wins, so two resources
    /// with the same name in different subfolders cannot be told apart. With no match, the original
    /// path is kept.
    /// </summary>
    private static string UpdateSinglePath(string originalPath, string sourceDir, string targetRessourcen)
    {
        if (string.IsNullOrWhiteSpace(originalPath))
            return originalPath;

        var fileName = Path.GetFileName(originalPath);

        // Suche in Ressourcen nach der Datei (irgendein Unterordner)
        if (Directory.Exists(targetRessourcen))
        {
            // GetFiles treats fileName as a search pattern, so "*" or "?" in a name widen the
            // match.
            var candidates = Directory.GetFiles(targetRessourcen, fileName, SearchOption.AllDirectories);
            if (candidates.Length > 0)
            {
                return candidates[0];
            }
        }

        return originalPath;
    }

    private static void CopyDirectory(string sourceDir, string targetDir)
    {
        Directory.CreateDirectory(targetDir);

        foreach (var file in Directory.GetFiles(sourceDir))
        {
            var targetFile = Path.Combine(targetDir, Path.GetFileName(file));
            // Existing files win over incoming ones, so repeated imports never replace a resource.
            if (!File.Exists(targetFile))
            {
                File.Copy(file, targetFile);
            }
        }

        foreach (var subDir in Directory.GetDirectories(sourceDir))
        {
            var targetSubDir = Path.Combine(targetDir, Path.GetFileName(subDir));
            CopyDirectory(subDir, targetSubDir);
        }
    }

    /// <summary>
    /// Exportiert die allgemeinen Einstellungen sowie die ausgewählten Vorlagen in ein Archiv.
    /// Das Archiv wird auf dem Desktop abgelegt.
    /// </summary>
    /// <param name="file"></param>
    public string Export(string file = null)
    {
        // Default name uses the local time to the second, e.g. "ElveZo-05_03_2025-14_30_12.zip".
        if (string.IsNullOrWhiteSpace(file))
            file = $"ElveZo-{DateTime.Now:dd_MM_yyyy-HH_mm_ss}.zip";

        var sourcePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(sourcePath);

        var general = Path.Combine(sourcePath, "General");
        Directory.CreateDirectory(general);
        Options.CopyToDirectory(general);

        foreach (var design in Templates)
        {
            // Identifier becomes a folder name, and Import later uses that folder name as the
            // design folder, so it must be a valid path segment and unique per export.
            var designPath = Path.Combine(sourcePath, design.Identifier);
            Directory.CreateDirectory(designPath);
            design.CopyToDirectory(designPath);
        }

        var target = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), file);
        // Eine vorhandene Datei wird überschrieben, wie im Speichern-Dialog bestätigt
        File.Delete(target);
        ZipFile.CreateFromDirectory(sourcePath, target);
        Directory.Delete(sourcePath, true);

        return target;
    }
}
