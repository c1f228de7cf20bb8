/*
 * Asks the user to type a new password twice and, when both entries match and are not empty,
 * stores a hash of it in the loaded general options and saves them. The constructor starts a timer
 * that closes the dialog with a false result after the given number of seconds, and nothing in the
 * dialog restarts that timer. While the dialog is visible it takes focus back and stays topmost
 * whenever it is deactivated. Confirm, abort and timeout each stop the timer and set DialogResult
 * before closing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ElveZo.Libraries;

namespace ElveZo.Views;

public partial class CreatePasswordDialog
{
    private readonly System.Windows.Threading.DispatcherTimer _disappearTimer;
    
    /// <summary>
    /// The countdown starts here, before the window is shown, so the time the window takes to load
    /// counts against the default 20 seconds.
    /// </summary>
    public CreatePasswordDialog(int disappearSeconds = 20)
    {
        InitializeComponent();
        _disappearTimer = new System.Windows.Threading.DispatcherTimer
        {
            Interval = TimeSpan.FromSeconds(disappearSeconds)
        };
        _disappearTimer.Tick += DisappearTimer_Tick;
        _disappearTimer.Start();
        
        Deactivated += (s, e) =>
        {
            // Re-activation is queued at ApplicationIdle so it runs after the focus change that
            // caused the deactivation has finished. The IsVisible check keeps a dialog that has
            // already closed from being brought back.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (IsVisible)
                {
                    Activate();
                    Topmost = true;
                }
            }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        };

        Loaded += (s, e) =>
        {
            Activate();
            Topmost = true;
            tbPassword.Focus();
        };
    }

    private void DisappearTimer_Tick(object? sender, EventArgs e)
    {
        _disappearTimer.Stop();
        DialogResult = false;
        Close();
    }

    private void btnConfirm_Click(object sender, RoutedEventArgs e)
    {
        // This runs before the comparison because two empty boxes would otherwise match and be
        // accepted.
        if (string.IsNullOrEmpty(tbPassword.Password))
        {
            MessageBox.Show(Loc.Get("Password.Empty"), Loc.Get("Error.Title"), MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        if (tbPassword.Password.Equals(tbConfirmPassword.Password))
        {
            var op = GeneralOptions.Load();
            // Only the value ComputeShaHash returns is kept in the options, never the password
            // text.
            op.PasswordHash = GeneralOptions.ComputeShaHash(tbPassword.Password);
            
            // ToList enumerates the whole sequence that Save returns, so any work Save defers runs
            // before the dialog closes.
            _ = op.Save().ToList();
            
            _disappearTimer.Stop();
            DialogResult = true;
            Close();
        }
        else
        {
            MessageBox.Show(Loc.Get("Password.Mismatch"), Loc.Get("Error.Title"), MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void btnAbort_Click(object sender, RoutedEventArgs e)
    {
        _disappearTimer.Stop();
        DialogResult = false;
        Close();
    }

    /// <summary>
    /// Only the confirmation box routes Enter and Escape, and it reuses the button handlers so the
    /// checks stay in one place.
    /// </summary>
    private void tbConfirmPassword_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            btnConfirm_Click(sender, e);
        }
        else if (e.Key == Key.Escape)
        {
            btnAbort_Click(sender, e);
        }
    }

    private void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        DragMove();
    }

    protected override void OnClosed(EventArgs e)
    {
        _disappearTimer.Stop();
        base.OnClosed(e);
    }
}
