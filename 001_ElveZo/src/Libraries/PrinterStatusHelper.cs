using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Management;
using System.Windows;

namespace ElveZo.Libraries
{
    /// <summary>
    /// Hilfsklasse zum Auslesen des Druckerstatus vor dem Druck.
    /// Prüft auf Tintenfüllstand, Papier und andere Druckerfehler.
    /// </summary>
    public partial class PrinterStatusHelper
    {
        /// <summary>
        /// Drucker, für die bereits eine Warnung angezeigt wurde.
        /// </summary>
        private static HashSet<string> _warnedPrinters = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Ruft den Status eines Druckers ab.
        /// </summary>
        /// <param name="printerName">Name des Druckers</param>
        /// <returns>PrinterStatusData mit Druckerstatus</returns>
        public static PrinterStatusData GetPrinterStatus(string printerName)
        {
            // IsOnline starts false; the WMI lookup or the print queue sets it, so a printer
            // found by neither is reported offline.
            var status = new PrinterStatusData { PrinterName = printerName, IsOnline = false };

            if (string.IsNullOrWhiteSpace(printerName))
            {
                status.StatusMessage = "Kein Drucker angegeben";
                return status;
            }

            try
            {
                // Versuche WMI-Zugriff für detaillierte Druckerinfos (Tinte, Papier, etc.)
                if (!TryGetPrinterStatusWMI(printerName, status))
                {
                    // Fallback: System.Printing API
                    GetPrinterStatusViaPrintQueue(printerName, status);
                }
            }
            catch (Exception ex)
            {
                status.StatusMessage = "Fehler beim Auslesen: " + ex.Message;
                status.HasError = true;
            }

            return status;
        }

        /// <summary>
        /// Ruft Druckerstatus über System.Printing API ab.
        /// </summary>
        private static void GetPrinterStatusViaPrintQueue(string printerName, PrinterStatusData data)
        {
            try
            {
                // The print server is disposed after each query; the queue is read within its
                // lifetime.
                using (LocalPrintServer server = new LocalPrintServer())
                {
                    // Direkter Zugriff; bei Fehler Suche über alle Warteschlangen
                    PrintQueue printQueue = null;
                    try
                    {
                        printQueue = server.GetPrintQueue(printerName);
                    }
                    catch
                    {
                        // Falls back to a case-insensitive name scan when direct lookup throws.
                        printQueue = server.GetPrintQueues().FirstOrDefault(q => q.Name.Equals(printerName, StringComparison.OrdinalIgnoreCase));
                    }

                    if (printQueue == null)
                    {
                        data.StatusMessage = "Drucker nicht gefunden";
                        data.HasError = true;
                        return;
                    }

                    // Wichtig: Refresh() ist notwendig um den neuesten Status abzurufen
                    printQueue.Refresh();
                    
                    data.IsOutOfPaper = printQueue.IsOutOfPaper;
                    data.IsTonerLow = printQueue.IsTonerLow; // Bedeutet Tintenstand/Tonstand niedrig
                    data.IsPaperJammed = printQueue.IsPaperJammed;
                    data.IsOnline = !printQueue.IsOffline;
                    
                    // An error already set earlier is kept rather than overwritten by the queue
                    // flags.
                    if (!data.HasError)
                    {
                        data.HasError = printQueue.HasPaperProblem || 
                                        printQueue.IsInError || 
                                        printQueue.IsNotAvailable;
                    }

                    // Warnungen hinzufügen für Ausgabe
                    if (data.IsTonerLow) data.Warnings.Add("Tinte/Toner niedrig");
                    if (data.IsOutOfPaper) data.Warnings.Add("Kein Material");
                    if (data.IsPaperJammed) data.Warnings.Add("Papierstau");
                }
            }
            catch (Exception)
            {
                // Fehler ignorieren, wenn PrintQueue nicht verfügbar ist
            }
        }
        
        /// <summary>
        /// Zeigt Warnung für Drucker mit niedriger Tinte/Materialien, falls noch nicht gewarnt.
        /// </summary>
        /// <param name="printerNames">Namen der Drucker</param>
        /// <param name="showInfoText">Zusatztext anheften</param>
        public static void ShowWarningForPrinters(IEnumerable<string> printerNames, bool showInfoText = true)
        {
            if (printerNames == null || !printerNames.Any())
            {
               return;
            }
            
            var warningsToShow = new List<PrinterStatusData>();

            // Distinct is case-sensitive here while the warned set ignores case, so duplicates
            // differing only in case are both checked until one is warned.
            foreach (var printerName in printerNames.Distinct())
            {
                if (string.IsNullOrWhiteSpace(printerName))
                    continue;
                    
                // Nur warnen, wenn noch nicht gewarnt
                if (_warnedPrinters.Contains(printerName))
                    continue;
                
                var status = GetPrinterStatus(printerName);
                
                // A printer with no issue is not added to the set, so it is checked again on the
                // next call.
                if (status.ShouldShowWarning())
                {
                    warningsToShow.Add(status);
                    _warnedPrinters.Add(printerName);
                }
            }

            if (warningsToShow.Count > 0)
            {
                var message = string.Join($"{Environment.NewLine}{Environment.NewLine}", 
                    warningsToShow.Select(p => p.ToString()));
                
                if (showInfoText)
                {
                    message += $"{Environment.NewLine}{Environment.NewLine}";
                    message += "Bitte überprüfen Sie den Drucker und beheben Sie die Probleme.";
                }
                
                // Shows a modal WPF box, so this must run on a thread able to show UI.
                MessageBox.Show(message, "Drucker-Warnung", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        
        /// <summary>
        /// Datenklasse für Druckerstatus.
        /// </summary>
        public class PrinterStatusData
        {
            public string PrinterName { get; set; }
            public bool IsOnline { get; set; }
            public bool HasError { get; set; }
            public bool IsOutOfPaper { get; set; }
            public bool IsTonerLow { get; set; }
            public bool IsPaperJammed { get; set; }
            public string StatusMessage { get; set; }
            public List<string> Warnings { get; set; } = new List<string>();
            
            /// <summary>
            /// Ob der Status kritisch ist und Warnung gezeigt werden sollte.
            /// </summary>
            public bool ShouldShowWarning()
            {
                // Offline alone triggers a warning, so a printer whose online state is never set
                // always warns.
                return IsTonerLow || IsOutOfPaper || HasError || IsPaperJammed || !IsOnline;
            }
            
            /// <summary>
            /// Gibt eine lesbare Zusammenfassung des Status zurück.
            /// </summary>
            public override string ToString()
            {
                // Returns empty for a healthy status so joined messages contain only problem
                // printers.
                if (!ShouldShowWarning()) return string.Empty;

                var lines = new List<string>();
                
                if (!string.IsNullOrWhiteSpace(PrinterName))
                    lines.Add("Drucker: " + PrinterName);
                
                if (IsTonerLow)
                    lines.Add("⚠ Tinte/Toner ist niedrig");
                    
                if (IsOutOfPaper)
                    lines.Add("⚠ Kein Papier/Material");
                    
                if (IsPaperJammed)
                    lines.Add("⚠ Papierstau");
                    
                if (!IsOnline)
                    lines.Add("⚠ Drucker ist offline");
                    
                // The generic error line appears only when no more specific problem explains
                // HasError.
                if (HasError && !IsTonerLow && !IsOutOfPaper && !IsPaperJammed)
                    lines.Add("⚠ Druckerfehler - Bitte Drucker überprüfen");
                
                if (!string.IsNullOrWhiteSpace(StatusMessage))
                    lines.Add("Status: " + StatusMessage);
                
                return string.Join(Environment.NewLine, lines);
            }
        }
    }
}
