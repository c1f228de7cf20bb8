/*
 * Connects the registry form and the file form of a license through a Manager built from a
 * software name and a registry path. ConvertRegistryToFile passes a loaded Manager to
 * FileBasedLicenseManager.SaveToFile. CheckLicenseStatus prints whether license.json and
 * license.key exist in the application base directory and what the Manager found in the registry.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Win32;

namespace License.Library
{
    /// <summary>
    /// Hilfsklasse zum Konvertieren zwischen Registry-basierten und datei-basierten Lizenzen
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public static class LicenseConverter
    {
        /// <summary>
        /// Konvertiert eine Registry-basierte Lizenz zu einer datei-basierten Lizenz
        /// </summary>
        public static bool ConvertRegistryToFile(string softwareName, params string[] registryPath)
        {
            // Any exception, whether from building the Manager or from saving, becomes false. A
            // Manager whose Lizenz is null also gives false, so the caller cannot tell these cases
            // apart.
            try
            {
                var manager = new Manager(softwareName, registryPath);
                if (manager.Lizenz != null)
                {
                    return FileBasedLicenseManager.SaveToFile(manager);
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Überprüft, ob eine Lizenz in der Registry oder als Datei vorhanden ist
        /// </summary>
        public static void CheckLicenseStatus(string softwareName, params string[] registryPath)
        {
            // Only reports and changes nothing. The file checks always run; an exception from the
            // registry check is printed as its message instead of being rethrown.
            Console.WriteLine("License Status Check");
            Console.WriteLine("===================");
            
            // Check file-based
            var currentDir = AppDomain.CurrentDomain.BaseDirectory;
            var licensePath = Path.Combine(currentDir, "license.json");
            var signaturePath = Path.Combine(currentDir, "license.key");
            
            Console.WriteLine("File-based licenses:");
            Console.WriteLine($"  license.json: {(File.Exists(licensePath) ? "EXISTS" : "NOT FOUND")}");
            Console.WriteLine($"  license.key: {(File.Exists(signaturePath) ? "EXISTS" : "NOT FOUND")}");
            
            // Check registry-based
            try
            {
                var manager = new Manager(softwareName, registryPath);
                Console.WriteLine("\nRegistry-based license:");
                Console.WriteLine($"  Status: {(manager.Lizenz != null ? "EXISTS" : "NOT FOUND")}");
                if (manager.Lizenz != null)
                {
                    Console.WriteLine($"  Customer: {manager.Lizenz.CustomerName}");
                    // When LicenseType is null, the null-conditional leaves the type line empty
                    // instead of throwing.
                    Console.WriteLine($"  Type: {manager.Lizenz.LicenseType?.LicenseTypeId}");
                    Console.WriteLine($"  Valid: {manager.IsValid}");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"  Error checking registry: {ex.Message}");
            }
        }
    }
}
