/*
 * Shows an expired-licence window that keeps the given width and height, builds its XAML layout,
 * and opens the configured purchase link when its button is clicked.
 */
using System.Diagnostics;
using System.Windows;

namespace ElveZo
{
    /// <summary>
    /// Interaction logic for LizenzAbgelaufen.xaml
    /// </summary>
    public partial class LizenzAbgelaufen
    {
        public LizenzAbgelaufen(int w, int h)
        {
            this.ParentWidth = w;
            this.ParentHeight = h;
            this.InitializeComponent();
        }

        public int ParentWidth { get; set; }

        public int ParentHeight { get; set; }

        private void btnPurchaseLicense_Click(object sender, RoutedEventArgs e)
        {
            // UseShellExecute lets the operating system open the link with its default handler
            // instead of treating it as an executable path.
            Process.Start(new ProcessStartInfo(Konfiguration.PurchaseLink) { UseShellExecute = true });
        }
    }
}
