using ElveZo.Libraries;
using ElveZo.Views;
using License.Library;
using System;
using System.Windows;

namespace ElveZo
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static Manager _manager;

        /// <summary>
        /// Zentrale Fehlerbehandlung: protokolliert den Fehler und zeigt ihn dem Benutzer.
        /// </summary>
        public static class ErrorHandler
        {
            public static void Run(Exception ex)
            {
                Logger.LogError("Unbehandelter Fehler", ex);
                MessageBox.Show(ex.Message, Loc.Get("Error.Title"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            DispatcherUnhandledException += (s, args) =>
            {
                ErrorHandler.Run(args.Exception);
                args.Handled = true;
            };

            System.Windows.Forms.Application.EnableVisualStyles();
            Logger.CleanupOldLogs();
            Definitions.Initialize();

            // Lizenz prüfen, bevor das Hauptfenster benutzbar ist
            _manager = new Manager(ElveZoDefinitions.SOFTWARE_NAME, Konfiguration.LizenzRegistryKey);
            await ValidateLicenseAsync();

            if (!_manager.IsValid)
            {
                bool demoExpired = _manager.Lizenz?.LicenseType.LicenseTypeId == (int)LicenseTypes.Testversion && _manager.HasExpired();
                var licenseDialog = new LicenseDialog(_manager, demoExpired);
                licenseDialog.ShowDialog();
                if (!licenseDialog.LicenseActivated)
                {
                    Shutdown();
                    return;
                }
                // Nach der Aktivierung gilt der Stand des Servers, wie beim Start
                await ValidateLicenseAsync();
            }

            if (_manager.ShouldSendHeartbeat() && await _manager.SendHeartbeatAsync())
            {
                _manager.SaveHeartbeatDate();
            }

            // Ohne Passwort kann sich kein Administrator anmelden
            while (string.IsNullOrEmpty(GeneralOptions.Load().PasswordHash))
            {
                new CreatePasswordDialog().ShowDialog();
            }

            var window = new MainWindow();
            MainWindow = window;
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            window.Show();
            window.PrüfeLizenzFeatures();
        }

        /// <summary>
        /// Prüft die Lizenz gegen den Server; ein Fehler wird gemeldet und die Lizenz bleibt, wie der Manager sie bewertet.
        /// </summary>
        internal static async System.Threading.Tasks.Task ValidateLicenseAsync()
        {
            try
            {
                await _manager.ValidateAsync();
            }
            catch (Exception ex)
            {
                ErrorHandler.Run(ex);
            }
        }
    }
}
