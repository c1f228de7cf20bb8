/*
 * Password prompt that closes itself: a DispatcherTimer dismisses it with DialogResult false after
 * disappearSeconds. Confirming compares the SHA hash of the typed password with the hash stored in
 * the loaded options. The window keeps itself topmost and pulls focus back when deactivated. Every
 * exit path stops the shared timer, so a later tick cannot close the window again.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ElveZo.Libraries;
using ElveZo.Libraries;

namespace ElveZo.Views
{
    public partial class LoginDialog : Window
    {
        private readonly DispatcherTimer _disappearTimer;
        private DateTime _openedAt;

        public LoginDialog(int disappearSeconds = 20)
        {
            InitializeComponent();
            _openedAt = DateTime.Now;

            _disappearTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(disappearSeconds)
            };
            _disappearTimer.Tick += DisappearTimer_Tick;
            _disappearTimer.Start();

            // Re-activation is queued at ApplicationIdle instead of running inside Deactivated, so
            // it happens after the focus change has finished. IsVisible is checked at that point
            // because the window may have closed in the meantime.
            this.Deactivated += (s, e) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // If we're still supposed to be visible, steal focus back
                    if (this.IsVisible)
                    {
                        this.Activate();
                        this.Topmost = true;
                    }
                }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            };

            this.Loaded += (s, e) =>
            {
                this.Activate();
                this.Topmost = true;
                tbPassword.Focus();
            };
        }

        private void DisappearTimer_Tick(object? sender, EventArgs e)
        {
            _disappearTimer.Stop();
            this.DialogResult = false;
            this.Close();
        }

        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            if (CheckPassword())
            {
                _disappearTimer.Stop();
                this.DialogResult = true;
                this.Close();
            }
            else
            {
                MessageBox.Show(Loc.Get("Auth.WrongPassword"), Loc.Get("Error.Title"),
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private bool CheckPassword()
        {
            var options = GeneralOptions.Load();
            // GeneralOptions are loaded on each attempt, so a password changed since the dialog
            // opened is honored. The comparison is an exact, case-sensitive match of the hash
            // strings.
            return GeneralOptions.ComputeShaHash(tbPassword.Password).Equals(options.PasswordHash);
        }

        private void btnAbort_Click(object sender, RoutedEventArgs e)
        {
            _disappearTimer.Stop();
            this.DialogResult = false;
            this.Close();
        }

        private void tbPassword_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter reuses the confirm handler. Escape only aborts once more than 500 ms have
            // passed since construction, so an Escape pressed 300 ms after opening is ignored.
            if (e.Key == Key.Enter)
            {
                btnConfirm_Click(sender, e);
            }
            else if (e.Key == Key.Escape)
            {
                // Escape dismisses if enough time has passed since the dialog opened
                if ((DateTime.Now - _openedAt).TotalMilliseconds > 500)
                    btnAbort_Click(sender, e);
            }
        }

        private void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        protected override void OnClosed(EventArgs e)
        {
            _disappearTimer.Stop();
            base.OnClosed(e);
        }
    }
}
