/*
 * Shows an original bitmap next to a background-removed copy and lets the user tune the ONNX
 * threshold with a slider. Each run clones the original and processes it on a worker task, and a
 * busy flag drops overlapping requests. The threshold is written into the options object while
 * testing. Apply saves it, and any other close restores the value captured at construction.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

using ElveZo.Libraries.Background;
using ElveZo.Libraries;
using ElveZo.Libraries;

namespace ElveZo.Views;

public partial class BackgroundRemovalTestDialog : Window
{
    private readonly Bitmap _originalBitmap;
    private readonly GeneralOptions _generalOptions;
    private Bitmap _processedBitmap;
    private bool _isProcessing;
    /// <summary>
    /// Captured once so that OnClosed can undo the trial values the slider writes.
    /// </summary>
    private readonly int _originalThreshold;

    public BackgroundRemovalTestDialog(Bitmap originalBitmap, GeneralOptions generalOptions)
    {
        InitializeComponent();

        _originalBitmap = originalBitmap;
        // A null argument falls back to the current global options.
        _generalOptions = generalOptions ?? GeneralOptions.Current;
        _originalThreshold = _generalOptions.OnnxBackgroundThreshold;

        // Threshold-Control ausblenden wenn nur remBG verwendet wird
        pnlThresholdControl.Visibility = _generalOptions.UseOnnxBackgroundRemoval
            ? Visibility.Visible
            : Visibility.Collapsed;

        Loaded += BackgroundRemovalTestDialog_Loaded;
    }

    private async void BackgroundRemovalTestDialog_Loaded(object sender, RoutedEventArgs e)
    {
        // Original anzeigen
        imgOriginal.Source = BitmapToImageSource(_originalBitmap);

        // Threshold initialisieren
        sliderThreshold.Value = _generalOptions.OnnxBackgroundThreshold;
        txtThresholdValue.Text = _generalOptions.OnnxBackgroundThreshold.ToString();

        // Erste Verarbeitung
        await ProcessImageAsync();
    }

    private async void SliderThreshold_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // Changes raised before the window has loaded are ignored; the Loaded handler runs the
        // first processing itself.
        if (!IsLoaded) return;

        var threshold = (int)sliderThreshold.Value;
        txtThresholdValue.Text = threshold.ToString();

        // Without ONNX the threshold has no effect, so only the label is updated.
        if (_generalOptions.UseOnnxBackgroundRemoval)
        {
            await ProcessImageAsync();
        }
    }

    private async Task ProcessImageAsync()
    {
        // Requests that arrive while a run is busy are dropped, so a slider move during processing
        // is only picked up by a later move.
        if (_isProcessing) return;
        _isProcessing = true;

        pnlProcessing.Visibility = Visibility.Visible;
        txtProcessingStatus.Text = _generalOptions.UseOnnxBackgroundRemoval
            ? Loc.Get("BackgroundTest.Processing")
            : Loc.Get("BackgroundTest.ProcessingRemBg");

        try
        {
            var threshold = (int)sliderThreshold.Value;
            // Writes to the options object itself, which the remover reads; closing without
            // Apply restores the previous value (OnClosed).
            _generalOptions.OnnxBackgroundThreshold = threshold;

            var remover = BackgroundRemoverFactory.CreateFromSettings();
            // The worker gets its own clone, so the original stays intact for display and for
            // later runs.
            var result = await Task.Run(() => remover.RemoveBackground((Bitmap)_originalBitmap.Clone()));

            // The previous result is disposed before it is replaced, so only one processed bitmap
            // is held at a time.
            _processedBitmap?.Dispose();
            _processedBitmap = (Bitmap)result;

            imgProcessed.Source = BitmapToImageSource(_processedBitmap);
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Fehler bei der Verarbeitung: {ex.Message}", Loc.Get("BackgroundTest.Title"), MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            pnlProcessing.Visibility = Visibility.Collapsed;
            _isProcessing = false;
        }
    }

    private BitmapSource BitmapToImageSource(Bitmap bitmap)
    {
        // GetHbitmap creates a GDI object that the finally block frees even when the conversion
        // throws.
        var hBitmap = bitmap.GetHbitmap();
        try
        {
            return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                hBitmap,
                IntPtr.Zero,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
        }
        finally
        {
            NativeMethods.DeleteObject(hBitmap);
        }
    }

    private void BtnApply_Click(object sender, RoutedEventArgs e)
    {
        // Einstellungen mit dem angezeigten Schwellwert speichern
        _generalOptions.OnnxBackgroundThreshold = (int)sliderThreshold.Value;
        _generalOptions.Save().ToList();
        _generalOptions.RefreshCache();
        DialogResult = true;
        Close();
    }

    private void BtnCancel_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    protected override void OnClosed(EventArgs e)
    {
        // Every close other than Apply, including the window's close button, restores the original
        // threshold.
        if (DialogResult != true)
        {
            _generalOptions.OnnxBackgroundThreshold = _originalThreshold;
        }
        // Only the processed bitmap is disposed here; the original comes from the caller.
        _processedBitmap?.Dispose();
        base.OnClosed(e);
    }
}
