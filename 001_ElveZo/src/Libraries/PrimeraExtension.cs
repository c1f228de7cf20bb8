/*
 * Finds Primera label printers through the vendor PrinterManager, reads their ink and media
 * levels, and warns the user in a message box when a level is at or below the configured low
 * threshold. GetPrinter registers the supported models, refreshes the manager and filters out
 * offline devices. PrimeraPrinterData.FromPrinter turns a printer into level data.
 * ShowWarningAllPrinters gathers the text and shop links of each printer and opens the links after
 * a Yes answer. The name-based helpers all go through PrinterManager.Instance, so each call
 * registers the models and refreshes the list again before reading levels.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Primera.Print;
using Primera.Print.Registration;

namespace ElveZo.Libraries
{
    public static class PrimeraExtension
    {
        /// <summary>
        /// GetLink appends a comma and a model filter from TypeFilterMap to either base link,
        /// giving one shop URL per consumable kind and model.
        /// </summary>
        private static string MaterialBaseLink = "https://www.etikettenshop.example/etiketten_fuer_etikettendrucker/filter/33f-fur-drucker";
        private static string TinteBaseLink = "https://www.etikettenshop.example/farb_etikettendrucker/primera_lx_zubehoer/filter/33f-fur-drucker";

        /// <summary>
        /// Maps each model to its shop filter segment. LX600 and LX610 share one segment, so their
        /// links are equal and are opened once after de-duplication in ShowWarningAllPrinters.
        /// GetLink indexes this map directly, so a new enum value needs an entry here.
        /// </summary>
        private static Dictionary<PrimeraPrinterType, string> TypeFilterMap = new Dictionary<PrimeraPrinterType, string>()
        {
            { PrimeraPrinterType.LX500, "lx400e-lx500e" },
            { PrimeraPrinterType.LX600, "lx600e-lx610e" },
            { PrimeraPrinterType.LX610, "lx600e-lx610e" },
            { PrimeraPrinterType.LX910, "lx810e-lx900e-lx910e" },
        };

        /// <summary>
        /// Returns the printers the manager knows after registering the model registrations and
        /// refreshing. Offline printers are dropped unless getOfflinePrinters is true.
        /// </summary>
        public static List<IPrimeraPrinter> GetPrinter(PrinterManager manager, bool getOfflinePrinters = false)
        {

            var installedPrinters = PrinterSettings.InstalledPrinters.Cast<string>().ToList();
               

            List<IRegistration<IPrimeraPrinter>> reg = new List<IRegistration<IPrimeraPrinter>>()
                    {
                        PrimeraRegistry.IP60,
                        PrimeraRegistry.LX500,
                        PrimeraRegistry.LX600,
                        PrimeraRegistry.LX610,
                        PrimeraRegistry.LX910,
                        PrimeraRegistry.IP60
                    };

            // Registration comes before RefreshPrinterList so that the refresh can detect these
            // models.
            foreach (var r in reg)
            {
                manager.Register(r);
            }       

            manager.RefreshPrinterList();

            var foundPrinters = new List<IPrimeraPrinter>();

            foreach (var p in manager.GetAllPrinters())
            {
                if (p.CurrentState == SystemStatus.Offline && !getOfflinePrinters)
                    continue;

                foundPrinters.Add(p);
            }
            
            return foundPrinters;
        }

        /// <summary>
        /// Matches by exact, case-sensitive driver name among online printers only and returns the
        /// first match or null. A printer that is offline is therefore not found.
        /// </summary>
        public static IPrimeraPrinter GetPrinter(PrinterManager manager, string name)
        {
            var printers = GetPrinter(manager);

            foreach (var p in printers)
            {
                if (p.Driver.DriverName.Equals(name))
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// Extension on a printer name. It looks the name up through the shared manager and
        /// converts the result, so an unknown or offline name gives null.
        /// </summary>
        public static PrimeraPrinterData GetData(this string name)
        {
            var manager = PrinterManager.Instance;
            var printer = GetPrinter(manager, name);
            return PrimeraPrinterData.FromPrinter(printer);
        }

        public enum PrimeraPrinterType
        {
            LX500,
            LX600,
            LX610,
            LX910
        }

        public class PrimeraPrinterData
        {
            public Double InkPercentage { get; private set; }
            public Double MediaPercentage { get; private set; }
            public PrimeraPrinterType Type { get; private set; }
            /// <summary>
            /// These flags tell whether the matching percentage was read. A percentage without its
            /// flag stays 0 and is ignored by GetLink and ToString, so models without a paper chip
            /// never report low media.
            /// </summary>
            public Boolean MediaDataSupplied { get; private set; } = false;
            public Boolean InkDataSupplied { get; private set; } = false;
            public IPrimeraPrinter Printer { get; private set; }
            public PrimeraPrinterData()
            {

            }

            public PrimeraPrinterData(IPrimeraPrinter printer)
            {
                Printer = printer;
            }

            /// <summary>
            /// Builds a shop link for each consumable that is both supplied and at or below
            /// Konfiguration.LowMaterials. Example: an LX610 whose media is at or below that
            /// threshold yields MaterialBaseLink plus ",lx600e-lx610e".
            /// </summary>
            private List<string> GetLink()
            {
                var l = new List<string>();

                if (MediaDataSupplied && MediaPercentage <= Konfiguration.LowMaterials)
                {
                    l.Add(MaterialBaseLink + "," + TypeFilterMap[Type]);
                }

                if (InkDataSupplied && InkPercentage <= Konfiguration.LowMaterials)
                {
                    l.Add(TinteBaseLink + "," + TypeFilterMap[Type]);
                }

                return l;
            }

            public override string ToString()
            {
                var strBuilder = new StringBuilder();                
                
                // The p0 format multiplies by 100 and rounds, so an InkPercentage of 0.08 prints
                // as 8 percent.
                if (InkDataSupplied && InkPercentage <= Konfiguration.LowMaterials)
                {
                    strBuilder.AppendLine($"Der Tintenfüllstand liegt nur noch bei {InkPercentage:p0}");
                }

                if (MediaDataSupplied && MediaPercentage <= Konfiguration.LowMaterials)
                {
                    strBuilder.AppendLine($"Der Materialfüllstand liegt nur noch bei {MediaPercentage:p0}");
                }

                // Returns an empty string when nothing is low, and ShowWarningAllPrinters relies
                // on that to skip the dialog. Otherwise the driver name heads the warning lines.
                if (strBuilder.Length > 0)
                {
                    return Printer.Driver.DriverName + Environment.NewLine + strBuilder.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }

            public void ShowWarning(bool removeOptions = false)
            {
                ShowWarningAllPrinters(new List<IPrimeraPrinter>() { Printer }, removeOptions);
            }

            /// <summary>
            /// Fills level data by the runtime model type. Ink is the minimum of the print head's
            /// ink readings, and only the LX610 also gives media from its paper chip. A printer of
            /// none of these types keeps both flags false and Type at its default LX500, so it
            /// produces no text and no links.
            /// </summary>
            public static PrimeraPrinterData FromPrinter(IPrimeraPrinter printer)
            {
                if (printer!= null)
                {
                    var p = new PrimeraPrinterData(printer);

                    if (printer is LX500 )
                    {
                        var p1 = printer as LX500;
                        p.InkPercentage = p1.PrintHead.InkPercentRemaining.Minimum;
                        p.InkDataSupplied = true;

                        p.MediaDataSupplied = false;
                        p.Type = PrimeraPrinterType.LX500;
                    }
                    if (printer is LX600)
                    {
                        var p1 = printer as LX600;
                        p.InkPercentage = p1.PrintHead.InkPercentRemaining.Minimum;
                        p.InkDataSupplied = true;

                        p.MediaDataSupplied = false;
                        p.Type = PrimeraPrinterType.LX600;
                    }
                    if (printer is LX610)
                    {
                        var p1 = printer as LX610;
                        p.InkPercentage = p1.PrintHead.InkPercentRemaining.Minimum;
                        p.InkDataSupplied = true;

                        p.MediaPercentage = p1.PaperChip.MediaPercentRemaining;
                        p.MediaDataSupplied = true;
                        p.Type = PrimeraPrinterType.LX610;
                    }
                    if (printer is LX910)
                    {
                        var p1 = printer as LX910;
                        p.InkPercentage = p1.PrintHead.InkPercentRemaining.Minimum;
                        p.InkDataSupplied = true;

                        p.MediaDataSupplied = false;
                        p.Type = PrimeraPrinterType.LX910;
                    }

                    return p;
                } else
                {
                    return null;
                }
              
            }

            public static PrimeraPrinterData FromPrinter(string printer)
            {
                // Looks the name up among online printers through the shared manager.
                var p = PrimeraExtension.GetPrinter(PrinterManager.Instance, printer);
                if (printer != null)
                {
                    return FromPrinter(p);
                }
                else
                {
                    return null;
                }
              
            }

            /// <summary>
            /// Checks every online printer known to the shared manager.
            /// </summary>
            public static void ShowWarningAllPrinters(bool removeOptions = false)
            {
                var printers = PrimeraExtension.GetPrinter(PrinterManager.Instance);

                ShowWarningAllPrinters(printers, removeOptions);
            }

            /// <summary>
            /// Joins the text of each printer and the distinct shop links of all printers into one
            /// dialog. Without removeOptions the dialog is Yes/No, and a Yes opens the links. With
            /// removeOptions it shows only OK plus a hint about the configuration, so no links are
            /// opened.
            /// </summary>
            public static void ShowWarningAllPrinters(List<IPrimeraPrinter> printers, bool removeOptions = false)
            {
                var printerData = new List<PrimeraPrinterData>();

                foreach (var p in printers)
                {
                    printerData.Add(FromPrinter(p));
                }

                var listOfLink = new List<string>();

                var strBuilder = new StringBuilder();

                foreach (var data in printerData)
                {
                    // AppendLine adds a newline even for an empty ToString, so printers with
                    // nothing low still leave blank lines behind.
                    strBuilder.AppendLine(data.ToString());
                
                    foreach(var link in data.GetLink())
                    {
                        // Contains keeps each URL once even when several printers share a model
                        // filter.
                        if (!listOfLink.Contains(link))
                            listOfLink.Add(link);
                    }
                }

                

                if (listOfLink.Count > 0 && !removeOptions)
                {
                    strBuilder.AppendLine();
                    strBuilder.AppendLine("Möchten Sie jetzt den Ixnotor Onlineshop öffnen um Verbrauchsmaterialien nachzubestellen?");
                }

                // The whitespace check ignores the blank lines left by printers with nothing low,
                // so the configuration hint appears only alongside a real warning.
                if (removeOptions && !string.IsNullOrWhiteSpace(strBuilder.ToString()))
                {
                    strBuilder.AppendLine();
                    strBuilder.AppendLine("Über die Konfiguration können Sie die Bestelllinks für Verbrauchsmaterialien aufrufen.");
                }

                var result = strBuilder.ToString();

                // Text made only of blank lines, from printers with nothing low, shows no dialog
                // at all.
                if (!string.IsNullOrWhiteSpace(result))
                {
                    var messageBoxResult = MessageBox.Show(result, "Verbrauchsmaterial niedrig", removeOptions ? MessageBoxButtons.OK : MessageBoxButtons.YesNo , MessageBoxIcon.Warning);
                
                    // Only a YesNo dialog can return Yes, so links open only when removeOptions is
                    // false.
                    if (messageBoxResult == DialogResult.Yes)
                    {
                        foreach (var link in listOfLink)
                        {
                            // A URL opens in the default browser through the shell. Each distinct
                            // link gets its own call.
                            Process.Start(new ProcessStartInfo(link) { UseShellExecute = true });
                        }
                    }
                }

            }

        }
    }
}
