// License dialog - displays license information and activation
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ElveZo.Libraries;
using License.Library;
using License.Requests;
using License.Library.Exceptions;

namespace ElveZo.Views
{
    public partial class LicenseDialog : Window
    {
        /// <summary>
        /// License manager supplied by the caller. Every request takes its hardware id from it, and
        /// the demo success message reads the remaining days from it.
        /// </summary>
        private readonly Manager _licenseManager;
        /// <summary>
        /// SetProcessing sets this while a register, demo or activate call is awaited. Both click
        /// handlers return early while it is true, so a second click cannot start an overlapping
        /// request. OnClosing also skips its exit prompt while it is set.
        /// </summary>
        private bool _isProcessing;

        /// <summary>
        /// Returns true if a license has been successfully activated via this dialog.
        /// </summary>
        public bool LicenseActivated { get; private set; }

        /// <summary>
        /// Returns true if the activation was a demo activation.
        /// </summary>
        public bool IsDemoMode { get; private set; }

        /// <summary>
        /// With demoExpired true, the info text is replaced and the demo button is collapsed, so
        /// only full activation remains. An error status is also shown right away. The default
        /// leaves the layout as defined in XAML.
        /// </summary>
        public LicenseDialog(Manager licenseManager, bool demoExpired = false)
        {
            InitializeComponent();
            _licenseManager = licenseManager;

            if (demoExpired)
            {
                tbInfo.Text = "Ihre Demo-Version ist abgelaufen. Bitte geben Sie eine gültige Lizenznummer ein, um ElveZo weiter zu nutzen.";
                btnDemo.Visibility = Visibility.Collapsed;
                ShowStatus("Demo abgelaufen! Bitte geben Sie eine Lizenznummer ein.", true);
            }

            // Activation and focus wait for Loaded so the window is on screen before it is brought
            // to the front. The cursor starts in the company field, which is the first field both
            // buttons validate.
            this.Loaded += (_, _) =>
            {
                this.Activate();
                tbCompany.Focus();
            };
        }

        private void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// This is only a loose shape check. Null, empty or blank input fails before the regex
        /// runs.
        /// </summary>
        private bool ValidateEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return false;

            string pattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";
            return System.Text.RegularExpressions.Regex.IsMatch(email, pattern);
        }

        /// <summary>
        /// Shows the shared status bar. isError picks the red tint pair, otherwise the green pair
        /// is used, and new brushes are created on every call.
        /// </summary>
        private void ShowStatus(string message, bool isError = false)
        {
            statusBorder.Visibility = Visibility.Visible;
            tbStatus.Text = message;

            if (isError)
            {
                statusBorder.Background = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(255, 235, 238));
                tbStatus.Foreground = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(198, 40, 40));
            }
            else
            {
                statusBorder.Background = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(232, 245, 233));
                tbStatus.Foreground = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(46, 125, 50));
            }
        }

        private void HideStatus()
        {
            statusBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Toggles the busy state. It shows the loading panel and disables both action buttons and
        /// all three inputs, so the values read before the request cannot be edited while it runs.
        /// </summary>
        private void SetProcessing(bool processing)
        {
            _isProcessing = processing;
            loadingPanel.Visibility = processing ? Visibility.Visible : Visibility.Collapsed;
            btnActivate.IsEnabled = !processing;
            btnDemo.IsEnabled = !processing;
            tbCompany.IsEnabled = !processing;
            tbEmail.IsEnabled = !processing;
            tbLicenseKey.IsEnabled = !processing;
        }

        /// <summary>
        /// Demo path: validates name and email, registers the customer, then requests a demo. The
        /// license key box is not read here.
        /// </summary>
        private async void btnDemo_Click(object sender, RoutedEventArgs e)
        {
            if (_isProcessing)
                return;

            // Inputs are trimmed before validation, so a name made only of spaces is rejected and
            // the trimmed values are the ones sent.
            string companyName = tbCompany.Text.Trim();
            string email = tbEmail.Text.Trim();

            // Validate inputs
            if (string.IsNullOrWhiteSpace(companyName))
            {
                ShowStatus("Bitte geben Sie Ihren Firmennamen oder Namen ein.", true);
                tbCompany.Focus();
                return;
            }

            if (!ValidateEmail(email))
            {
                ShowStatus("Bitte geben Sie eine gültige E-Mail Adresse ein.", true);
                tbEmail.Focus();
                return;
            }

            // Clears any earlier validation message before the busy state begins.
            HideStatus();
            SetProcessing(true);

            try
            {
                // Build registration request with customer data
                var registerRequest = new RegisterRequest
                {
                    HardwareId = _licenseManager.HardwareId,
                    SoftwareId = 3,
                    CustomerActivationName = companyName,
                    Email = email,
                    Version = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0, 0)
                };

                // The demo request below carries no customer name or email, so those reach the
                // license manager only through this registration call. If it throws, DemoAsync is
                // never reached and the catch blocks report the error.
                await _licenseManager.RegisterAsync(registerRequest);

                // Now activate in demo mode
                var demoRequest = new BaseRequest
                {
                    HardwareId = _licenseManager.HardwareId,
                    SoftwareId = 3,
                    Version = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0, 0)
                };

                await _licenseManager.DemoAsync(demoRequest);

                // Both flags are set before the delay, so the caller can read them after
                // ShowDialog returns. OnClosing also sees LicenseActivated as true and closes
                // without asking.
                LicenseActivated = true;
                IsDemoMode = true;
                ShowStatus($"Demo erfolgreich aktiviert! Sie haben {_licenseManager.GetRemainingDays()} Tage.", false);

                // Close the dialog after a short delay
                await Task.Delay(1500);
                // After the 1500 ms pause that keeps the success message visible, DialogResult
                // true tells the caller of ShowDialog that the dialog ended with an activation.
                this.DialogResult = true;
                this.Close();
            }
            catch (ApiException ex)
            {
                // ApiException is caught first so its Status code appears in the message. Any
                // other exception falls to the general catch, which shows its type name instead.
                ShowStatus($"API-Fehler [{ex.Status}]: {ex.Message}", true);
            }
            catch (Exception ex)
            {
                ShowStatus($"Fehler bei der Demo-Aktivierung: {ex.GetType().Name} - {ex.Message}", true);
            }
            finally
            {
                // This also runs on the success path after Close has returned. On failure it
                // re-enables the inputs so the user can correct them and retry.
                SetProcessing(false);
            }
        }

        /// <summary>
        /// Full activation uses the same name and email checks as the demo path, plus a required
        /// license key. It then makes a single ActivateAsync call with no separate registration
        /// step. The email is checked, but the request carries only the key and name alongside the
        /// ids.
        /// </summary>
        private async void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            if (_isProcessing)
                return;

            string companyName = tbCompany.Text.Trim();
            string email = tbEmail.Text.Trim();
            string licenseKey = tbLicenseKey.Text.Trim();

            // Validate inputs
            if (string.IsNullOrWhiteSpace(companyName))
            {
                ShowStatus("Bitte geben Sie Ihren Firmennamen oder Namen ein.", true);
                tbCompany.Focus();
                return;
            }

            if (!ValidateEmail(email))
            {
                ShowStatus("Bitte geben Sie eine gültige E-Mail Adresse ein.", true);
                tbEmail.Focus();
                return;
            }

            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                ShowStatus("Bitte geben Sie eine Lizenznummer ein.", true);
                tbLicenseKey.Focus();
                return;
            }

            HideStatus();
            SetProcessing(true);

            try
            {
                // Build activation request with license key and customer data
                var request = new ActivateRequest
                {
                    HardwareId = _licenseManager.HardwareId,
                    SoftwareId = 3,
                    License = licenseKey,
                    CustomerActivationName = companyName,
                    Version = Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0, 0)
                };

                await _licenseManager.ActivateAsync(request);

                // IsDemoMode is set to false explicitly so the caller sees the full-license
                // outcome.
                LicenseActivated = true;
                IsDemoMode = false;
                ShowStatus("Lizenz erfolgreich aktiviert! Vielen Dank.", false);

                // Close the dialog after a short delay
                await Task.Delay(1500);
                this.DialogResult = true;
                this.Close();
            }
            catch (ApiException ex)
            {
                ShowStatus($"API-Fehler [{ex.Status}]: {ex.Message}", true);
            }
            catch (Exception ex)
            {
                ShowStatus($"Fehler bei der Aktivierung: {ex.GetType().Name} - {ex.Message}", true);
            }
            finally
            {
                SetProcessing(false);
            }
        }

        /// <summary>
        /// Intercepts every close, including the one issued after a successful activation.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The exit prompt appears only when nothing was activated and no request is in flight.
            // After success LicenseActivated is true, and a close during processing goes through
            // without asking.
            if (!LicenseActivated && !_isProcessing)
            {
                var resp = MessageBox.Show(
                    Loc.Get("License.ExitConfirm"),
                    Loc.Get("License.ExitTitle"),
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);
                // Answering No cancels the close and keeps the dialog open. Yes falls through to
                // the base handler, and the window closes with LicenseActivated still false.
                if (resp == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }
            base.OnClosing(e);
        }
    }
}
