// Printer info dialog - shows printer status and supply levels
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ElveZo.Libraries;

namespace ElveZo.Views
{
    public partial class PrinterInfoDialog : Window
    {
        /// <summary>
        /// The name is kept from the initial status so Refresh can query the same printer again. It
        /// is not updated from later status objects.
        /// </summary>
        private string _printerName;

        /// <summary>
        /// The constructor renders the status it is given without querying the printer itself. Only
        /// Refresh calls PrinterStatusHelper.
        /// </summary>
        public PrinterInfoDialog(PrinterStatusHelper.PrinterStatusData status)
        {
            InitializeComponent();
            _printerName = status.PrinterName;
            LoadStatus(status);
        }

        /// <summary>
        /// Rebuilds the whole view from one status object and can be called repeatedly. The dynamic
        /// panels are cleared first so Refresh does not duplicate rows.
        /// </summary>
        private void LoadStatus(PrinterStatusHelper.PrinterStatusData status)
        {
            // Printer name
            txtPrinterName.Text = status.PrinterName;

            // Status text
            txtStatus.Text = status.StatusMessage;

            // Status indicator color
            if (!status.IsOnline || status.HasError)
            {
                // Colors follow a precedence. Offline or an error gives red even if supplies are
                // also low. Supply problems give orange only when the printer is online and
                // error-free, and green is used otherwise.
                statusIndicator.Fill = new SolidColorBrush(Color.FromRgb(0xF4, 0x43, 0x36)); // Red
                txtStatus.Foreground = new SolidColorBrush(Color.FromRgb(0xF4, 0x43, 0x36));
            }
            else if (status.IsTonerLow || status.IsOutOfPaper || status.IsPaperJammed)
            {
                statusIndicator.Fill = new SolidColorBrush(Color.FromRgb(0xFF, 0x98, 0x00)); // Orange
                txtStatus.Foreground = new SolidColorBrush(Color.FromRgb(0xFF, 0x98, 0x00));
            }
            else
            {
                statusIndicator.Fill = new SolidColorBrush(Color.FromRgb(0x4C, 0xAF, 0x50)); // Green
                txtStatus.Foreground = new SolidColorBrush(Color.FromRgb(0x4C, 0xAF, 0x50));
            }

            // Online status
            txtOnlineStatus.Text = status.IsOnline ? "🔌 Online: Ja" : "🔌 Online: Nein";
            // The online line is colored on its own, independent of the indicator. An online
            // printer with an error shows a green online line next to a red indicator.
            txtOnlineStatus.Foreground = status.IsOnline
                ? new SolidColorBrush(Color.FromRgb(0x4C, 0xAF, 0x50))
                : new SolidColorBrush(Color.FromRgb(0xF4, 0x43, 0x36));

            // Supply levels
            pnlSupplies.Children.Clear();
            // The toner and paper rows are always added, with OK meaning the low or out flag is
            // false. A jam adds a third row, which is only ever shown as a problem.
            AddSupplyItem("Tinte/Toner", !status.IsTonerLow);
            AddSupplyItem("Papier/Material", !status.IsOutOfPaper);
            if (status.IsPaperJammed)
                AddSupplyItem("Papierstau", false);

            // Problems
            pnlWarningsList.Children.Clear();
            // A non-empty warnings list shows one bullet per warning and hides the all-OK panel,
            // whatever the online or error flags say.
            if (status.Warnings.Count > 0)
            {
                pnlWarnings.Visibility = Visibility.Visible;
                pnlAllOK.Visibility = Visibility.Collapsed;

                foreach (var warning in status.Warnings)
                {
                    var txt = new TextBlock
                    {
                        Text = "• " + warning,
                        FontSize = 13,
                        Foreground = new SolidColorBrush(Color.FromRgb(0xF5, 0x7C, 0x00)),
                        Margin = new Thickness(0, 4, 0, 4)
                    };
                    pnlWarningsList.Children.Add(txt);
                }
            }
            else
            {
                // With no warnings, the all-OK panel still needs a printer that is online and
                // error-free. For example, an offline printer with no warnings shows neither
                // panel.
                if (status.IsOnline && !status.HasError)
                {
                    pnlWarnings.Visibility = Visibility.Collapsed;
                    pnlAllOK.Visibility = Visibility.Visible;
                }
                else
                {
                    // Offline but no specific problems detected
                    pnlWarnings.Visibility = Visibility.Collapsed;
                    pnlAllOK.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Queries fresh status by the stored name and redraws on the UI thread.
            // GetPrinterStatus is called synchronously, so the dialog waits for the query to
            // return.
            var status = PrinterStatusHelper.GetPrinterStatus(_printerName);
            LoadStatus(status);
        }

        /// <summary>
        /// Each supply row is a horizontal panel holding a 10-pixel dot and a gray label. The dot
        /// is green or red by isOK, and the label text ends in OK or Problem. The row is appended
        /// to pnlSupplies.
        /// </summary>
        private void AddSupplyItem(string name, bool isOK)
        {
            var panel = new StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                Margin = new Thickness(0, 4, 0, 4)
            };

            var ellipse = new System.Windows.Shapes.Ellipse
            {
                Width = 10,
                Height = 10,
                Fill = isOK
                    ? new SolidColorBrush(Color.FromRgb(0x4C, 0xAF, 0x50))
                    : new SolidColorBrush(Color.FromRgb(0xF4, 0x43, 0x36)),
                Margin = new Thickness(0, 0, 8, 0),
                VerticalAlignment = VerticalAlignment.Center
            };

            var txt = new TextBlock
            {
                Text = name + ": " + (isOK ? "✅ OK" : "⚠️ Problem"),
                FontSize = 13,
                Foreground = new SolidColorBrush(Color.FromRgb(0x55, 0x55, 0x55)),
                VerticalAlignment = VerticalAlignment.Center
            };

            panel.Children.Add(ellipse);
            panel.Children.Add(txt);
            pnlSupplies.Children.Add(panel);
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
