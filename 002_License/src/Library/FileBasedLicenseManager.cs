/*
 * Stores and restores a Manager's license as files in the application's base directory. Loading
 * prefers the JSON file and falls back to a key-only file, from which it builds a license with the
 * latest possible dates. Saving writes both files, so either load path works afterward. Load, save
 * and delete swallow exceptions: load and save return false, delete ignores them.
 */
using System.IO;
using System.Runtime.Versioning;
using System.Text.Json;
using License.Library;

namespace License.Library;

/// <summary>
/// Erweiterung für die Unterstützung von Lizenz-Dateien
/// </summary>
[SupportedOSPlatform("windows")]
public static class FileBasedLicenseManager
{
    /// <summary>
    /// Both names resolve against the AppDomain base directory, not the working directory.
    /// </summary>
    private const string LICENSE_FILENAME = "license.json";
    private const string LICENSE_KEY_FILENAME = "license.key";

    /// <summary>
    /// Versucht, eine Lizenz aus der license.json Datei zu laden
    /// </summary>
    public static bool LoadFromFile(this Manager manager)
    {
        try
        {
            var baseFolder = AppDomain.CurrentDomain.BaseDirectory;
            var licensePath = Path.Combine(baseFolder, LICENSE_FILENAME);

            // Zuerst JSON-Datei prüfen
            if (File.Exists(licensePath))
            {
                var json = File.ReadAllText(licensePath);
                // A file holding JSON null falls through to the key file, while malformed JSON
                // throws and returns false without trying the key file.
                var license = JsonSerializer.Deserialize<Library.License>(json);

                if (license != null)
                {
                    manager.Lizenz = license;
                    return true;
                }
            }

            // Falls keine JSON-Datei, versuche license.key
            var keyPath = Path.Combine(baseFolder, LICENSE_KEY_FILENAME);
            if (File.Exists(keyPath))
            {
                // Trimming drops a trailing newline; an empty or whitespace-only file counts as no
                // license.
                var licenseKey = File.ReadAllText(keyPath).Trim();
                if (!string.IsNullOrEmpty(licenseKey))
                {
                    // Both dates are set to DateTime.MaxValue, so these fields hold the latest
                    // possible date.
                    manager.Lizenz = new Library.License
                    {
                        Key = licenseKey,
                        Active = true,
                        // Wenn die .key Datei existiert aber keine JSON, 
                        // setze default Werte
                        RunsUntil = DateTime.MaxValue,
                        UpdatesUntil = DateTime.MaxValue
                    };
                    return true;
                }
            }

            return false;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Speichert die aktuelle Lizenz in die license.json Datei
    /// </summary>
    public static bool SaveToFile(this Manager manager)
    {
        try
        {
            // With no license loaded, nothing is written and existing files stay untouched.
            if (manager.Lizenz == null)
                return false;

            var baseFolder = AppDomain.CurrentDomain.BaseDirectory;
            var licensePath = Path.Combine(baseFolder, LICENSE_FILENAME);

            var options = new JsonSerializerOptions
            {
                WriteIndented = true
            };

            var json = JsonSerializer.Serialize(manager.Lizenz, options);
            File.WriteAllText(licensePath, json);

            // Auch license.key aktualisieren für Legacy-Support
            var keyPath = Path.Combine(baseFolder, LICENSE_KEY_FILENAME);
            // Written after the JSON, so a failure here leaves a new license.json beside an old
            // license.key and returns false.
            File.WriteAllText(keyPath, manager.Lizenz.Key);

            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Prüft ob eine Lizenz-Datei vorhanden ist
    /// </summary>
    public static bool LicenseFileExists()
    {
        var baseFolder = AppDomain.CurrentDomain.BaseDirectory;
        var licensePath = Path.Combine(baseFolder, LICENSE_FILENAME);
        var keyPath = Path.Combine(baseFolder, LICENSE_KEY_FILENAME);

        // Does not catch exceptions; also true when only the key file is present.
        return File.Exists(licensePath) || File.Exists(keyPath);
    }

    /// <summary>
    /// Löscht alle Lizenz-Dateien
    /// </summary>
    public static void DeleteLicenseFiles()
    {
        try
        {
            var baseFolder = AppDomain.CurrentDomain.BaseDirectory;
            var licensePath = Path.Combine(baseFolder, LICENSE_FILENAME);
            var keyPath = Path.Combine(baseFolder, LICENSE_KEY_FILENAME);

            // Both deletions share one try block, so a failure deleting the JSON file skips the
            // key file.
            if (File.Exists(licensePath))
                File.Delete(licensePath);

            if (File.Exists(keyPath))
                File.Delete(keyPath);
        }
        catch
        {
            // Fehler beim Löschen ignorieren
        }
    }
}
