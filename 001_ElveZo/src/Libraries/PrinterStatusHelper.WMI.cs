/*
 * Fills a PrinterStatusData for one printer from WMI and reports whether that worked. It reads
 * every Win32_Printer entry, picks the one named printerName, and turns its offline flag,
 * PrinterStatus and DetectedErrorState into flags, a status text and warnings on the object passed
 * in.
 */
using System;
using System.Linq;
using System.Management;

namespace ElveZo.Libraries
{
    public partial class PrinterStatusHelper
    {
        /// <summary>
        /// Liest den Druckerstatus aus WMI (Win32_Printer): online, Fehler, Papier und Tinte/Toner.
        /// Gibt false zurück, wenn WMI den Drucker nicht kennt oder nicht erreichbar ist.
        /// </summary>
        private static bool TryGetPrinterStatusWMI(string printerName, PrinterStatusData status)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT Name, WorkOffline, PrinterStatus, DetectedErrorState FROM Win32_Printer"))
                using (var printers = searcher.Get())
                {
                    // A Name that is not a string becomes null and never matches.
                    var printer = printers.Cast<ManagementObject>().FirstOrDefault(p => string.Equals(p["Name"] as string, printerName, StringComparison.OrdinalIgnoreCase));
                    if (printer == null)
                        return false;

                    bool workOffline = printer["WorkOffline"] as bool? ?? false;
                    // A missing PrinterStatus defaults to 2 ("Unbekannt"), and a missing
                    // DetectedErrorState defaults to 0, which sets no flag.
                    int printerStatus = Convert.ToInt32(printer["PrinterStatus"] ?? 2);
                    int errorState = Convert.ToInt32(printer["DetectedErrorState"] ?? 0);

                    // PrinterStatus 7 = Offline; DetectedErrorState 9 = Offline
                    status.IsOnline = !workOffline && printerStatus != 7 && errorState != 9;
                    // DetectedErrorState: 3 wenig Papier, 4 kein Papier, 5 wenig Toner, 6 kein Toner, 8 Papierstau
                    status.IsOutOfPaper = errorState == 4;
                    status.IsTonerLow = errorState == 5 || errorState == 6;
                    status.IsPaperJammed = errorState == 8;
                    status.HasError = errorState == 7 || errorState >= 10 || printerStatus == 6;

                    // PrinterStatus: 1 Sonstiges, 2 Unbekannt, 3 Bereit, 4 Druckt, 5 Aufwärmen, 6 Angehalten, 7 Offline
                    var statusTexts = new[] { "Unbekannt", "Sonstiges", "Unbekannt", "Bereit", "Druckt", "Aufwärmen", "Druck angehalten", "Offline" };
                    // Index 0 repeats "Unbekannt" so that codes outside 0..7 (e.g. 9 or -1) fall
                    // back to it. WorkOffline shows "Offline" even when PrinterStatus reports
                    // ready.
                    status.StatusMessage = workOffline ? "Offline" : statusTexts[printerStatus >= 0 && printerStatus < statusTexts.Length ? printerStatus : 0];

                    // Warnings are added without clearing first, so a status object that is reused
                    // keeps earlier entries.
                    if (status.IsTonerLow) status.Warnings.Add("Tinte/Toner niedrig");
                    if (status.IsOutOfPaper) status.Warnings.Add("Kein Material");
                    if (status.IsPaperJammed) status.Warnings.Add("Papierstau");
                    return true;
                }
            }
            catch (Exception)
            {
                // Any WMI or conversion error ends up here as false.
                return false;
            }
        }
    }
}
