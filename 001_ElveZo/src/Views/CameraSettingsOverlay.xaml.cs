/*
 * Lets the user pick a camera and resolution, run a live preview, and tune hardware image values,
 * background-removal options and software enhancement values, all held in a GeneralOptions object.
 * On load, the device list is gathered off the UI thread, then the resolutions, then the stored
 * values are pushed into the controls. The _isLoading flag is raised whenever code fills controls,
 * so selection and value handlers skip reloading, restarting or applying. A non-null
 * _previewCamera marks a running preview, whose frames arrive through NewFrame and are marshaled
 * to the image control. Most camera values are stored only by Apply, while several toggles save at
 * once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using ElveZo.Libraries;
using ElveZo.Models;
using ElveZo.Libraries;

namespace ElveZo.Views
{
    /// <summary>
    /// Fullscreen overlay for Camera/Scanner settings.
    /// </summary>
    public partial class CameraSettingsOverlay : UserControl
    {
        /// <summary>
        /// Frees the GDI bitmap handle that GetHbitmap creates for each preview frame; without it
        /// every frame would leave a GDI object behind.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Raised by both close buttons, each time after StopPreview has released the camera.
        /// </summary>
        public event EventHandler? OnClose;

        /// <summary>
        /// Options being edited; falls back to GeneralOptions.Current when the constructor receives
        /// null. Changes are written into this object and persisted through its Save method.
        /// </summary>
        private GeneralOptions _generalOptions;
        /// <summary>
        /// Capture used for the live preview; non-null while a preview runs, and several handlers
        /// test it as the running flag.
        /// </summary>
        private WebcamCapture? _previewCamera;
        /// <summary>
        /// Placeholder image sized to the chosen resolution; each arriving frame replaces the image
        /// source.
        /// </summary>
        private WriteableBitmap? _previewBitmap;
        /// <summary>
        /// Devices in the same order as cmbCameraDevice's items, so a combo position maps to a
        /// device whose Index is the number passed to WebcamCapture. When empty, the combo holds
        /// only a message item, which the bounds checks on this list exclude.
        /// </summary>
        private List<VideoDeviceInfo> _cameraDevices = new();
        /// <summary>
        /// Resolutions in the same order as cmbCameraResolution's items; when empty, the combo
        /// holds only a message item, which the bounds checks on this list exclude.
        /// </summary>
        private List<VideoResolution> _cameraResolutions = new();
        /// <summary>
        /// True while code fills controls; SelectionChanged and ValueChanged handlers check it so
        /// programmatic changes do not stop, restart or reconfigure the preview.
        /// </summary>
        private bool _isLoading;

        public CameraSettingsOverlay(GeneralOptions generalOptions)
        {
            InitializeComponent();
            _generalOptions = generalOptions ?? GeneralOptions.Current;
            // Devices are loaded each time the control is loaded, and the preview is stopped
            // whenever it is unloaded, so the camera is not left open after the overlay is
            // removed.
            Loaded += CameraSettingsOverlay_Loaded;
            Unloaded += CameraSettingsOverlay_Unloaded;
        }

        private async void CameraSettingsOverlay_Loaded(object sender, RoutedEventArgs e)
        {
            // Devices and resolutions come first so that LoadCameraSettings can find the saved
            // camera in _cameraDevices and select it.
            await LoadCameraDevicesAsync();
            LoadCameraSettings();
        }

        private void CameraSettingsOverlay_Unloaded(object sender, RoutedEventArgs e)
        {
            StopPreview();
        }

        #region Native Camera Methods

        private async Task LoadCameraDevicesAsync()
        {
            // When the combo is not assigned, nothing is touched, including the loading panels.
            if (cmbCameraDevice == null) return;

            // Show loading, hide content
            if (pnlLoading != null) pnlLoading.Visibility = Visibility.Visible;
            if (pnlContent != null) pnlContent.Visibility = Visibility.Collapsed;

            // Raised before Items.Clear and the SelectedIndex assignments below, whose
            // SelectionChanged events would otherwise stop the preview and reload resolutions
            // mid-load; LoadCameraResolutionsAsync sees it already true and leaves it raised.
            _isLoading = true;
            try
            {
                // Clear existing items synchronously on UI thread
                cmbCameraDevice.Items.Clear();
                cmbCameraResolution.Items.Clear();
                _cameraResolutions.Clear();

                // Get camera devices asynchronously
                var devices = await Task.Run(() => WebcamCapture.GetVideoDevices(true));
                // After the await, execution is back on the UI thread through WPF's
                // synchronization context, which is why the controls can be changed directly
                // below.
                _cameraDevices = devices;

                // With no device, a message item fills the combo and the controls are disabled;
                // the return still passes through finally, so the loading panel is hidden and
                // _isLoading cleared.
                if (_cameraDevices.Count == 0)
                {
                    cmbCameraDevice.Items.Add("Keine Kamera gefunden");
                    cmbCameraDevice.SelectedIndex = 0;
                    cmbCameraDevice.IsEnabled = false;
                    cmbCameraResolution.IsEnabled = false;
                    btnStartPreview.IsEnabled = false;
                    txtPreviewStatus.Text = "Keine Kamera gefunden";
                    return;
                }

                cmbCameraDevice.IsEnabled = true;
                cmbCameraResolution.IsEnabled = true;
                btnStartPreview.IsEnabled = true;

                foreach (var camera in _cameraDevices)
                {
                    // Items show the device's Index, not its list position, so with devices 0 and
                    // 2 the labels read Kamera 0 and Kamera 2.
                    cmbCameraDevice.Items.Add($"Kamera {camera.Index}");
                }

                // Restore previously saved camera selection; the saved device number is looked up
                // for its position in the list
                int savedIndex = _cameraDevices.FindIndex(x => x.Index == (_generalOptions?.CameraSettings?.CameraIndex ?? 0));
                // Example: devices with Index 0 and 2 and a saved CameraIndex of 2 give position
                // 1; a saved 5 makes FindIndex return -1 and falls back to position 0. Missing
                // settings are looked up as device 0.
                if (savedIndex >= 0 && savedIndex < _cameraDevices.Count)
                {
                    cmbCameraDevice.SelectedIndex = savedIndex;
                }
                else
                {
                    cmbCameraDevice.SelectedIndex = 0;
                }

                // Resolutions are loaded only for the selected device; the selection made above
                // did not trigger this through SelectionChanged because _isLoading is set.
                int deviceIndex = _cameraDevices[cmbCameraDevice.SelectedIndex].Index;
                await LoadCameraResolutionsAsync(deviceIndex);
            }
            finally
            {
                _isLoading = false;
                
                // Hide loading, show content
                if (pnlLoading != null) pnlLoading.Visibility = Visibility.Collapsed;
                if (pnlContent != null) pnlContent.Visibility = Visibility.Visible;
            }
        }
        
        /// <summary>
        /// Same steps as LoadCameraResolutions but queries the driver on a worker thread.
        /// wasLoading keeps the flag raised when a caller already set it: called from
        /// LoadCameraDevicesAsync, _isLoading stays true after this returns and is cleared only in
        /// that caller's finally.
        /// </summary>
        private async Task LoadCameraResolutionsAsync(int deviceIndex)
        {
            if (cmbCameraResolution == null) return;
            
            var wasLoading = _isLoading;
            _isLoading = true;
            try
            {
                cmbCameraResolution.Items.Clear();
                _cameraResolutions = await Task.Run(() => WebcamCapture.GetResolutions(deviceIndex, false));
                PopulateCameraResolutions();
            }
            finally
            {
                if (!wasLoading) _isLoading = false;
            }
        }

        /// <summary>
        /// Synchronous variant used from the device SelectionChanged handler, so GetResolutions
        /// runs on the UI thread; the same wasLoading rule applies.
        /// </summary>
        private void LoadCameraResolutions(int deviceIndex)
        {
            if (cmbCameraResolution == null) return;
            
            var wasLoading = _isLoading;
            _isLoading = true;
            try
            {
                cmbCameraResolution.Items.Clear();
                _cameraResolutions = WebcamCapture.GetResolutions(deviceIndex, false);
                PopulateCameraResolutions();
            }
            finally
            {
                if (!wasLoading) _isLoading = false;
            }
        }

        /// <summary>
        /// Fills the resolution combo and picks the entry matching the saved preferred size, else
        /// the last entry. Example: with 640x480, 1280x720 and 1920x1080 and a saved 1280x720,
        /// index 1 is chosen; with a saved width of 0 or no exact match, index 2.
        /// </summary>
        private void PopulateCameraResolutions()
        {
            // With no resolutions a message item is selected; other code excludes it because its
            // position lies outside _cameraResolutions.
            if (_cameraResolutions.Count == 0)
            {
                cmbCameraResolution.Items.Add("Keine Auflösung verfügbar");
                cmbCameraResolution.SelectedIndex = 0;
                return;
            }
            
            foreach (var res in _cameraResolutions)
            {
                cmbCameraResolution.Items.Add($"{res.Width} x {res.Height}");
            }

            var settings = _generalOptions?.CameraSettings;
            int defaultIdx = _cameraResolutions.Count - 1;
            // Width and height must both match; a PreferredWidth of zero or less skips the search.
            if (settings != null && settings.PreferredWidth > 0)
            {
                for (int i = 0; i < _cameraResolutions.Count; i++)
                {
                    if (_cameraResolutions[i].Width == settings.PreferredWidth &&
                        _cameraResolutions[i].Height == settings.PreferredHeight)
                    {
                        defaultIdx = i;
                        break;
                    }
                }
            }
            // Both callers hold _isLoading raised here, so this selection does not restart a
            // running preview.
            cmbCameraResolution.SelectedIndex = defaultIdx;
        }

        private void CmbCameraDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Positions beyond _cameraDevices, such as the message item when no camera exists,
            // pass this check and are filtered below.
            if (_isLoading || cmbCameraDevice.SelectedIndex < 0) return;

            // Stop preview when selecting a different camera
            StopPreview();

            // Update resolutions for the selected camera
            if (cmbCameraDevice.SelectedIndex < _cameraDevices.Count)
            {
                // The preview was stopped first because it belonged to the previously selected
                // device; it is not restarted here.
                int deviceIndex = _cameraDevices[cmbCameraDevice.SelectedIndex].Index;
                LoadCameraResolutions(deviceIndex);
            }
        }

        private void CmbCameraResolution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skipped during loading, when repopulating the list changes the selection.
            if (_isLoading || cmbCameraResolution.SelectedIndex < 0) return;
            
            // Restart preview with new resolution if preview is running
            if (_previewCamera != null)
            {
                // The capture's resolution is set only in StartPreview, so a running preview is
                // recreated to pick up the new size; when stopped, the choice takes effect at the
                // next start.
                StopPreview();
                StartPreview();
            }
        }

        private async void BtnRefreshCameras_Click(object sender, RoutedEventArgs e)
        {
            // The running capture is released before ClearDeviceCache and the reload, which
            // replace the device and resolution lists.
            StopPreview();
            WebcamCapture.ClearDeviceCache();
            await LoadCameraDevicesAsync();
        }

        private void BtnStartPreview_Click(object sender, RoutedEventArgs e)
        {
            StartPreview();
        }

        private void BtnStopPreview_Click(object sender, RoutedEventArgs e)
        {
            StopPreview();
        }

        /// <summary>
        /// Opens the selected device, sets the chosen resolution, subscribes to frames and starts
        /// capture with the current control values, then switches buttons and applies mirror and
        /// support indicators. Callers ensure no preview is running: the start button is disabled
        /// while one runs, and the resolution handler stops it first.
        /// </summary>
        private void StartPreview()
        {
            // Guards against an empty device list or a selection outside it, as when only the
            // no-camera message item is present.
            if (_cameraDevices.Count == 0 || cmbCameraDevice.SelectedIndex < 0 || 
                cmbCameraDevice.SelectedIndex >= _cameraDevices.Count)
            {
                txtPreviewStatus.Text = "Keine Kamera verfügbar";
                return;
            }

            try
            {
                var cameraIndex = _cameraDevices[cmbCameraDevice.SelectedIndex].Index;

                // Create camera capture
                _previewCamera = new WebcamCapture(cameraIndex);

                // Set selected resolution
                if (cmbCameraResolution.SelectedIndex >= 0 && cmbCameraResolution.SelectedIndex < _cameraResolutions.Count)
                {
                    // Runs only when a real resolution is selected; otherwise no resolution is set
                    // and a 640x480 placeholder is used.
                    var selectedRes = _cameraResolutions[cmbCameraResolution.SelectedIndex];
                    _previewCamera.SetResolution(selectedRes.Width, selectedRes.Height);

                    // Create bitmap with camera-reported dimensions for initial layout
                    _previewBitmap = new WriteableBitmap(
                        selectedRes.Width,
                        selectedRes.Height,
                        96, 96, System.Windows.Media.PixelFormats.Bgr24, null);
                }
                else
                {
                    _previewBitmap = new WriteableBitmap(640, 480, 96, 96,
                        System.Windows.Media.PixelFormats.Bgr24, null);
                }

                imgCameraPreview.Source = _previewBitmap;

                // StopPreview unsubscribes this same handler before stopping the capture.
                _previewCamera.NewFrame += PreviewCamera_NewFrame;

                // Start receives the full set of control values, not only the resolution set
                // above.
                var settings = GetCameraSettingsFromUI();
                _previewCamera.Start(settings);

                txtPreviewStatus.Visibility = Visibility.Collapsed;
                btnStartPreview.IsEnabled = false;
                btnStopPreview.IsEnabled = true;

                // Apply mirror setting after preview starts
                ApplyMirrorToPreview();

                if (btnTestBackgroundRemoval != null)
                    btnTestBackgroundRemoval.IsEnabled = true;

                // Sends the settings again and colors each indicator from the per-setting results
                // the capture reports.
                UpdateSupportIndicators();
            }
            catch (Exception ex)
            {
                // The capture already created is released, so a new start opens the camera again.
                StopPreview();
                // Set after StopPreview, which overwrites the status text with the inactive
                // message.
                txtPreviewStatus.Text = "Fehler: " + ex.Message;
                txtPreviewStatus.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Releases the capture and resets the preview area, buttons and indicators. It can run
        /// with no preview active, as from Unloaded or a device change, and each control is
        /// null-checked.
        /// </summary>
        private void StopPreview()
        {
            if (_previewCamera != null)
            {
                // Errors from unsubscribing, stopping or disposing are swallowed so the field is
                // still cleared and the UI still reset.
                try
                {
                    _previewCamera.NewFrame -= PreviewCamera_NewFrame;
                    _previewCamera.Stop();
                    _previewCamera.Dispose();
                }
                catch { /* ignore */ }
                _previewCamera = null;
            }

            if (imgCameraPreview != null)
                imgCameraPreview.Source = null;
            if (txtPreviewStatus != null)
            {
                txtPreviewStatus.Text = "Vorschau nicht aktiv";
                txtPreviewStatus.Visibility = Visibility.Visible;
            }
            // Start stays disabled when no device was found.
            if (btnStartPreview != null)
                btnStartPreview.IsEnabled = _cameraDevices.Count > 0;
            if (btnStopPreview != null)
                btnStopPreview.IsEnabled = false;
            if (btnTestBackgroundRemoval != null)
                btnTestBackgroundRemoval.IsEnabled = false;

            // Indicators return to gray because support is known only from a running capture.
            ResetSupportIndicators();
        }

        /// <summary>
        /// Handles frames from the capture, which need not arrive on the UI thread: the frame is
        /// copied at once and the copy is handed to the dispatcher, which converts and shows it.
        /// Exceptions are swallowed so errors from one frame do not propagate into the capture's
        /// event.
        /// </summary>
        private void PreviewCamera_NewFrame(object? sender, WebcamFrameEventArgs e)
        {
            try
            {
                var frame = e.Frame;
                if (frame == null) return;

                // Clone bitmap to avoid cross-thread issues
                System.Drawing.Bitmap bitmapCopy;
                try
                {
                    // The copy is owned by the queued delegate, which disposes it on each of its
                    // paths; the original frame stays with the capture.
                    bitmapCopy = new System.Drawing.Bitmap(frame);
                }
                catch
                {
                    // Bitmap may have been disposed by WebcamCapture
                    return;
                }

                // BeginInvoke queues without waiting, so the capture thread is not blocked while
                // the UI thread draws.
                Dispatcher.BeginInvoke(() =>
                {
                    IntPtr hBitmap = IntPtr.Zero;
                    try
                    {
                        if (imgCameraPreview == null)
                        {
                            bitmapCopy.Dispose();
                            return;
                        }
                        // GetHbitmap creates a new GDI handle on each call; the finally block
                        // deletes it whether or not the conversion succeeds.
                        hBitmap = bitmapCopy.GetHbitmap();
                        var bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                            hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty,
                            System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

                        // Each frame replaces the placeholder set in StartPreview; the
                        // RenderTransform set by ApplyMirrorToPreview stays on the control across
                        // source changes.
                        imgCameraPreview.Source = bitmapSource;
                    }
                    catch
                    {
                        // Ignore UI update errors
                    }
                    finally
                    {
                        // Free the GDI handle
                        if (hBitmap != IntPtr.Zero)
                            DeleteObject(hBitmap);
                        
                        // Now dispose our copy
                        try { bitmapCopy.Dispose(); } catch { /* ignore */ }
                    }
                });
            }
            catch { /* ignore */ }
        }

        /// <summary>
        /// Pushes the current control values to a running capture and refreshes the indicators from
        /// the results; does nothing when no preview runs.
        /// </summary>
        private void ApplySettingsToPreview()
        {
            if (_previewCamera == null) return;

            var settings = GetCameraSettingsFromUI();
            var results = _previewCamera.ApplyCameraSettings(settings);
            UpdateSupportIndicatorsFromResults(results);
        }

        /// <summary>
        /// Performs the same apply-and-report steps as ApplySettingsToPreview; StartPreview uses it
        /// to get the first support results.
        /// </summary>
        private void UpdateSupportIndicators()
        {
            if (_previewCamera == null) return;

            var settings = GetCameraSettingsFromUI();
            var results = _previewCamera.ApplyCameraSettings(settings);
            UpdateSupportIndicatorsFromResults(results);
        }

        /// <summary>
        /// Results are keyed by setting name; an absent key leaves a brightness, contrast or
        /// saturation indicator as it was, while the grouped indicators fall back to not supported.
        /// </summary>
        private void UpdateSupportIndicatorsFromResults(Dictionary<string, bool> results)
        {
            if (results == null) return;

            // Queued on the dispatcher, so the indicators change after the current handler
            // finishes rather than immediately.
            Dispatcher.BeginInvoke(() =>
            {
                if (indBrightness != null && results.ContainsKey("Brightness"))
                    SetIndicator(indBrightness, results["Brightness"]);
                if (indContrast != null && results.ContainsKey("Contrast"))
                    SetIndicator(indContrast, results["Contrast"]);
                if (indSaturation != null && results.ContainsKey("Saturation"))
                    SetIndicator(indSaturation, results["Saturation"]);

                // For exposure, check both AutoExposure and Exposure
                if (indExposure != null)
                {
                    // Example: AutoExposure false and Exposure true give green; neither key
                    // present gives red.
                    bool supported = false;
                    if (results.ContainsKey("AutoExposure")) supported = results["AutoExposure"];
                    if (!supported && results.ContainsKey("Exposure")) supported = results["Exposure"];
                    SetIndicator(indExposure, supported);
                }

                // For focus, check both AutoFocus and Focus
                if (indFocus != null)
                {
                    // Same rule: a true result for either auto or manual focus marks focus as
                    // supported.
                    bool supported = false;
                    if (results.ContainsKey("AutoFocus")) supported = results["AutoFocus"];
                    if (!supported && results.ContainsKey("Focus")) supported = results["Focus"];
                    SetIndicator(indFocus, supported);
                }

                // For white balance, check both AutoWB and WhiteBalance
                if (indWhiteBalance != null)
                {
                    // The white balance keys are AutoWhiteBalance and WhiteBalanceTemperature,
                    // matching the CameraSettings property names.
                    bool supported = false;
                    if (results.ContainsKey("AutoWhiteBalance")) supported = results["AutoWhiteBalance"];
                    if (!supported && results.ContainsKey("WhiteBalanceTemperature")) supported = results["WhiteBalanceTemperature"];
                    SetIndicator(indWhiteBalance, supported);
                }
            });
        }

        /// <summary>
        /// Green with the supported tooltip, red with the not-supported one; each call allocates a
        /// new brush.
        /// </summary>
        private void SetIndicator(Ellipse indicator, bool supported)
        {
            if (indicator == null) return;
            
            if (supported)
            {
                indicator.Fill = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(76, 175, 80)); // Green
                indicator.ToolTip = Loc.Get("Camera.Supported");
            }
            else
            {
                indicator.Fill = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(244, 67, 54)); // Red
                indicator.ToolTip = Loc.Get("Camera.NotSupported");
            }
        }

        /// <summary>
        /// One gray brush is shared by all six indicators; this runs whenever the preview stops.
        /// </summary>
        private void ResetSupportIndicators()
        {
            // Gray color for unknown support status
            var grayBrush = new System.Windows.Media.SolidColorBrush(
                System.Windows.Media.Color.FromRgb(204, 204, 204)); // Light gray
            
            string unknownTooltip = Loc.Get("Camera.SupportUnknown");

            if (indBrightness != null) { indBrightness.Fill = grayBrush; indBrightness.ToolTip = unknownTooltip; }
            if (indContrast != null) { indContrast.Fill = grayBrush; indContrast.ToolTip = unknownTooltip; }
            if (indSaturation != null) { indSaturation.Fill = grayBrush; indSaturation.ToolTip = unknownTooltip; }
            if (indExposure != null) { indExposure.Fill = grayBrush; indExposure.ToolTip = unknownTooltip; }
            if (indFocus != null) { indFocus.Fill = grayBrush; indFocus.ToolTip = unknownTooltip; }
            if (indWhiteBalance != null) { indWhiteBalance.Fill = grayBrush; indWhiteBalance.ToolTip = unknownTooltip; }
        }

        #endregion

        #region Load/Save Settings

        /// <summary>
        /// Copies the stored CameraSettings and background options into the controls with
        /// _isLoading raised, so the ValueChanged and Checked handlers update labels and panels but
        /// do not push values to a preview or save. Used after devices load and after a reset.
        /// </summary>
        private void LoadCameraSettings()
        {
            // Returns when the main sliders are not yet assigned.
            if (sliderBrightness == null || sliderContrast == null || sliderSaturation == null) return;

            // A missing CameraSettings is replaced by a default instance in the options object
            // itself, so the code below can read it without null checks.
            if (_generalOptions?.CameraSettings == null)
                _generalOptions.CameraSettings = new CameraSettings();

            var settings = _generalOptions.CameraSettings;
            _isLoading = true;
            try
            {
                sliderBrightness.Value = settings.Brightness;
                sliderContrast.Value = settings.Contrast;
                sliderSaturation.Value = settings.Saturation;
                
                if (chkAutoExposure != null)
                {
                    chkAutoExposure.IsChecked = settings.AutoExposure;
                    // Manual exposure controls are enabled only when auto exposure is off; focus
                    // and white balance below follow the same pattern.
                    if (pnlManualExposure != null) pnlManualExposure.IsEnabled = !settings.AutoExposure;
                    if (sliderExposure != null) sliderExposure.Value = settings.Exposure;
                }
                
                if (chkAutoFocus != null)
                {
                    chkAutoFocus.IsChecked = settings.AutoFocus;
                    if (pnlManualFocus != null) pnlManualFocus.IsEnabled = !settings.AutoFocus;
                    if (sliderFocus != null) sliderFocus.Value = settings.Focus;
                }
                
                if (chkAutoWhiteBalance != null)
                {
                    chkAutoWhiteBalance.IsChecked = settings.AutoWhiteBalance;
                    if (pnlManualWhiteBalance != null) pnlManualWhiteBalance.IsEnabled = !settings.AutoWhiteBalance;
                    if (sliderWhiteBalance != null) sliderWhiteBalance.Value = settings.WhiteBalanceTemperature;
                }

                if (chkHighResolutionPreview != null)
                    chkHighResolutionPreview.IsChecked = settings.UseHighResolutionPreview;
                
                if (chkMirrorPreview != null)
                    chkMirrorPreview.IsChecked = settings.MirrorPreview;

                // Set camera device only if already loaded, at the position of its device number
                if (_cameraDevices.Any(x => x.Index == settings.CameraIndex))
                    cmbCameraDevice.SelectedIndex = _cameraDevices.FindIndex(x => x.Index == settings.CameraIndex);

                // Labels are refreshed explicitly, since ValueChanged does not fire for a slider
                // whose value is unchanged.
                UpdateCameraValueLabels();

                // Background removal settings
                if (cmbBackgroundMethod != null)
                    cmbBackgroundMethod.SelectedIndex = _generalOptions.UseOnnxBackgroundRemoval ? 0 : 1;
                // The label is set directly because SliderThreshold_ValueChanged returns early
                // while loading.
                if (sliderThreshold != null)
                    sliderThreshold.Value = _generalOptions.OnnxBackgroundThreshold;
                if (txtThresholdValue != null)
                    txtThresholdValue.Text = _generalOptions.OnnxBackgroundThreshold.ToString();
                // The threshold panel is visible only when ONNX removal is selected, the same rule
                // CmbBackgroundMethod_SelectionChanged applies.
                if (pnlThreshold != null)
                    pnlThreshold.Visibility = _generalOptions.UseOnnxBackgroundRemoval ? Visibility.Visible : Visibility.Collapsed;

                // Software Enhancement settings
                if (chkSoftwareEnhancement != null)
                {
                    // The software panel's enabled state follows the checkbox, as in
                    // ChkSoftwareEnhancement_Changed.
                    chkSoftwareEnhancement.IsChecked = settings.SoftwareEnhancementEnabled;
                    if (pnlSoftwareEnhancement != null)
                        pnlSoftwareEnhancement.IsEnabled = settings.SoftwareEnhancementEnabled;
                }
                if (sliderSwBrightness != null)
                    sliderSwBrightness.Value = settings.SoftwareBrightness;
                if (sliderSwContrast != null)
                    sliderSwContrast.Value = settings.SoftwareContrast;
                if (sliderSwSaturation != null)
                    sliderSwSaturation.Value = settings.SoftwareSaturation;
                // Needed because SoftwareEnhancement_ValueChanged returns while _isLoading is set,
                // so the sliders set above do not update their labels.
                UpdateSoftwareEnhancementValueLabels();
            }
            finally
            {
                // Cleared in finally so an exception while filling controls does not leave every
                // handler suppressed.
                _isLoading = false;
            }
        }

        /// <summary>
        /// Labels show slider values truncated toward zero: 12.7 shows 12, -3.6 shows -3, and a
        /// white balance of 4500.9 shows 4500K. Nothing is updated unless all twelve controls
        /// exist.
        /// </summary>
        private void UpdateCameraValueLabels()
        {
            if (sliderBrightness == null || txtBrightnessValue == null ||
                sliderContrast == null || txtContrastValue == null ||
                sliderSaturation == null || txtSaturationValue == null ||
                sliderExposure == null || txtExposureValue == null ||
                sliderFocus == null || txtFocusValue == null ||
                sliderWhiteBalance == null || txtWhiteBalanceValue == null)
                return;

            txtBrightnessValue.Text = ((int)sliderBrightness.Value).ToString();
            txtContrastValue.Text = ((int)sliderContrast.Value).ToString();
            txtSaturationValue.Text = ((int)sliderSaturation.Value).ToString();
            txtExposureValue.Text = ((int)sliderExposure.Value).ToString();
            txtFocusValue.Text = ((int)sliderFocus.Value).ToString();
            txtWhiteBalanceValue.Text = $"{(int)sliderWhiteBalance.Value}K";
        }

        /// <summary>
        /// Builds a new CameraSettings from the controls; it is both what Apply saves and what is
        /// sent to the running capture. Enabled is always true and Gain always 0.
        /// </summary>
        private CameraSettings GetCameraSettingsFromUI()
        {
            // Get the selected resolution from current index or fallback to highest resolution
            int width = 0;
            int height = 0;
            // With no real selection the last resolution is used; with no resolutions at all width
            // and height stay 0.
            if (cmbCameraResolution != null && cmbCameraResolution.SelectedIndex >= 0 && cmbCameraResolution.SelectedIndex < _cameraResolutions.Count)
            {
                var selectedRes = _cameraResolutions[cmbCameraResolution.SelectedIndex];
                width = selectedRes.Width;
                height = selectedRes.Height;
            }
            else if (_cameraResolutions != null && _cameraResolutions.Count > 0)
            {
                // Fallback: highest resolution is last item
                var fallbackRes = _cameraResolutions[_cameraResolutions.Count - 1];
                width = fallbackRes.Width;
                height = fallbackRes.Height;
            }

            // Defaults to device 0 when the selection does not map to a device.
            int cameraIdx = 0;
            if (cmbCameraDevice != null && cmbCameraDevice.SelectedIndex >= 0 && cmbCameraDevice.SelectedIndex < _cameraDevices.Count)
                cameraIdx = _cameraDevices[cmbCameraDevice.SelectedIndex].Index;

            // An indeterminate checkbox (IsChecked null) counts as auto for exposure, focus and
            // white balance, but as off for high-resolution preview, mirror and software
            // enhancement; missing software sliders give 0.
            var settings = new CameraSettings
            {
                Enabled = true,
                CameraIndex = cameraIdx,
                Brightness = (int)sliderBrightness.Value,
                Contrast = (int)sliderContrast.Value,
                Saturation = (int)sliderSaturation.Value,
                AutoExposure = chkAutoExposure.IsChecked ?? true,
                Exposure = (int)sliderExposure.Value,
                Gain = 0,
                AutoFocus = chkAutoFocus.IsChecked ?? true,
                Focus = (int)sliderFocus.Value,
                AutoWhiteBalance = chkAutoWhiteBalance.IsChecked ?? true,
                WhiteBalanceTemperature = (int)sliderWhiteBalance.Value,
                PreferredWidth = width,
                PreferredHeight = height,
                UseHighResolutionPreview = chkHighResolutionPreview?.IsChecked ?? false,
                MirrorPreview = chkMirrorPreview?.IsChecked ?? false,
                SoftwareEnhancementEnabled = chkSoftwareEnhancement?.IsChecked ?? false,
                SoftwareBrightness = sliderSwBrightness != null ? (float)sliderSwBrightness.Value : 0f,
                SoftwareContrast = sliderSwContrast != null ? (float)sliderSwContrast.Value : 0f,
                SoftwareSaturation = sliderSwSaturation != null ? (float)sliderSwSaturation.Value : 0f
            };
            return settings;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Shared by all hardware sliders. Labels always update; values reach the running capture
        /// only outside loading. The null check covers events raised before the named controls are
        /// assigned.
        /// </summary>
        private void CameraSetting_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (sliderBrightness == null) return;
            UpdateCameraValueLabels();
            if (!_isLoading)
                ApplySettingsToPreview();
        }

        private void ChkAutoExposure_Changed(object sender, RoutedEventArgs e)
        {
            if (pnlManualExposure == null) return;
            // Manual exposure controls are usable only while auto exposure is off; the new state
            // is sent to a running preview at once.
            pnlManualExposure.IsEnabled = !(chkAutoExposure.IsChecked ?? false);
            if (!_isLoading)
                ApplySettingsToPreview();
        }

        private void ChkAutoFocus_Changed(object sender, RoutedEventArgs e)
        {
            if (pnlManualFocus == null) return;
            pnlManualFocus.IsEnabled = !(chkAutoFocus.IsChecked ?? false);
            if (!_isLoading)
                ApplySettingsToPreview();
        }

        private void ChkAutoWhiteBalance_Changed(object sender, RoutedEventArgs e)
        {
            if (pnlManualWhiteBalance == null) return;
            pnlManualWhiteBalance.IsEnabled = !(chkAutoWhiteBalance.IsChecked ?? false);
            if (!_isLoading)
                ApplySettingsToPreview();
        }

        /// <summary>
        /// Saves this flag immediately, unlike the hardware sliders, which are stored only by
        /// Apply; the preview itself is not restarted.
        /// </summary>
        private void ChkHighResolutionPreview_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (_isLoading) return;

            if (_generalOptions?.CameraSettings != null && chkHighResolutionPreview != null)
            {
                _generalOptions.CameraSettings.UseHighResolutionPreview = chkHighResolutionPreview.IsChecked ?? false;
                // Save's result is enumerated with ToList so that any deferred work in the
                // returned sequence runs now; RefreshCache follows the write.
                _generalOptions.Save().ToList();
                _generalOptions.RefreshCache();
            }
        }

        /// <summary>
        /// Saved immediately like the high-resolution flag, then applied to the image so the change
        /// is visible without restarting the preview.
        /// </summary>
        private void ChkMirrorPreview_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (_isLoading) return;

            if (_generalOptions?.CameraSettings != null && chkMirrorPreview != null)
            {
                _generalOptions.CameraSettings.MirrorPreview = chkMirrorPreview.IsChecked ?? false;
                _generalOptions.Save().ToList();
                _generalOptions.RefreshCache();
                
                // Apply mirror to preview immediately
                ApplyMirrorToPreview();
            }
        }

        /// <summary>
        /// Mirroring is only a render transform on the image control; the frame bitmaps are not
        /// altered here.
        /// </summary>
        private void ApplyMirrorToPreview()
        {
            if (imgCameraPreview == null) return;
            
            if (chkMirrorPreview?.IsChecked ?? false)
            {
                // Apply horizontal flip transform
                imgCameraPreview.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
                // A scale of -1 on X with the origin at the center flips the image in place;
                // around the default origin (0,0) it would flip across the left edge and leave its
                // box.
                imgCameraPreview.RenderTransform = new System.Windows.Media.ScaleTransform(-1, 1);
            }
            else
            {
                // The origin set above is left as is; it has no effect without a transform.
                imgCameraPreview.RenderTransform = null;
            }
        }

        /// <summary>
        /// Closes without saving the camera values, but options already saved by the immediate
        /// toggles and background controls stay saved, and a reset done in this overlay stays in
        /// the in-memory options.
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            StopPreview();
            OnClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Replaces CameraSettings as a whole with the values from the controls, persists the
        /// options, then stops the preview and raises OnClose.
        /// </summary>
        private void BtnApplyAndClose_Click(object sender, RoutedEventArgs e)
        {
            // Save camera settings
            _generalOptions.CameraSettings = GetCameraSettingsFromUI();
            _generalOptions.Save().ToList();
            _generalOptions.RefreshCache();
            
            StopPreview();
            OnClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Resets only in memory: a fresh default CameraSettings replaces the current one and is
        /// loaded into the controls, to be written at the next Save, such as Apply. A running
        /// preview does not receive the defaults, because LoadCameraSettings keeps _isLoading
        /// raised.
        /// </summary>
        private void BtnResetCameraSettings_Click(object sender, RoutedEventArgs e)
        {
            var result = MessageBox.Show(
                Loc.Get("Camera.ResetMessage"),
                Loc.Get("Camera.ResetConfirm"),
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                // Reset to defaults
                _generalOptions.CameraSettings = new CameraSettings();
                LoadCameraSettings();
            }
        }

        #endregion

        #region Background Removal Settings

        /// <summary>
        /// Changing the method stores it in the options and saves at once, without waiting for
        /// Apply.
        /// </summary>
        private void CmbBackgroundMethod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isLoading || cmbBackgroundMethod == null || _generalOptions == null) return;

            // ComboBox: 0 = ONNX, 1 = Chroma Key
            bool useOnnx = cmbBackgroundMethod.SelectedIndex == 0;
            _generalOptions.UseOnnxBackgroundRemoval = useOnnx;

            // Enable/disable threshold slider based on method
            if (pnlThreshold != null)
                pnlThreshold.Visibility = useOnnx ? Visibility.Visible : Visibility.Collapsed;

            if (!_isLoading)
            {
                _generalOptions.Save().ToList();
                _generalOptions.RefreshCache();
            }
        }

        /// <summary>
        /// Each value change during a drag stores and saves the truncated threshold, so 57.8 is
        /// saved as 57. It also runs when TestBackgroundRemoval copies a threshold back into the
        /// slider.
        /// </summary>
        private void SliderThreshold_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_isLoading || sliderThreshold == null || _generalOptions == null) return;

            int value = (int)sliderThreshold.Value;
            _generalOptions.OnnxBackgroundThreshold = value;

            if (txtThresholdValue != null)
                txtThresholdValue.Text = value.ToString();

            if (!_isLoading)
            {
                _generalOptions.Save().ToList();
                _generalOptions.RefreshCache();
            }
        }

        /// <summary>
        /// The test takes its snapshot from the running preview capture, so it requires an active
        /// preview.
        /// </summary>
        private void BtnTestBackgroundRemoval_Click(object sender, RoutedEventArgs e)
        {
            if (_previewCamera == null)
            {
                MessageBox.Show(Loc.Get("Camera.TestRequiresPreview"), Loc.Get("Camera.Title"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // Capture a snapshot and test
            TestBackgroundRemoval();
        }

        /// <summary>
        /// async void, so exceptions are caught here; the button is disabled and relabeled for the
        /// duration and restored in finally, also when capture fails.
        /// </summary>
        private async void TestBackgroundRemoval()
        {
            try
            {
                btnTestBackgroundRemoval.IsEnabled = false;
                var originalContent = btnTestBackgroundRemoval.Content.ToString();
                btnTestBackgroundRemoval.Content = Loc.Get("BackgroundTest.Processing");

                // Get camera settings from UI
                var settings = GetCameraSettingsFromUI();

                // Capture high-res snapshot asynchronously
                var capturedBitmap = await Task.Run(() => _previewCamera.CaptureHighResSnapshot(settings));
                
                // A null snapshot shows an error; the return still runs finally, restoring the
                // button.
                if (capturedBitmap == null)
                {
                    MessageBox.Show("Fehler beim Aufnehmen des Bildes.", Loc.Get("Camera.Title"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Open the background removal test dialog
                var testDialog = new BackgroundRemovalTestDialog(capturedBitmap, _generalOptions);
                // The overlay's window owns the dialog; ShowDialog blocks until it closes.
                testDialog.Owner = Window.GetWindow(this);
                var result = testDialog.ShowDialog();

                // Only the threshold is copied back; setting the slider raises
                // SliderThreshold_ValueChanged, which stores and saves it again if the value
                // changed.
                if (result == true)
                {
                    // Den übernommenen Schwellwert anzeigen; die übrigen, noch nicht übernommenen Einstellungen bleiben
                    sliderThreshold.Value = _generalOptions.OnnxBackgroundThreshold;
                }

                // The snapshot is disposed after the dialog has closed, since the dialog was given
                // it directly.
                capturedBitmap.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Fehler: {ex.Message}", Loc.Get("Camera.Title"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Restored whether or not the test succeeded; the label comes from its Loc key.
                btnTestBackgroundRemoval.IsEnabled = true;
                btnTestBackgroundRemoval.Content = Loc.Get("Camera.TestBackgroundRemoval");
            }
        }

        #endregion

        #region Software Enhancement Settings

        /// <summary>
        /// Labels show software values truncated toward zero, so -0.7 shows 0; updated only if all
        /// six controls exist.
        /// </summary>
        private void UpdateSoftwareEnhancementValueLabels()
        {
            if (sliderSwBrightness == null || txtSwBrightnessValue == null ||
                sliderSwContrast == null || txtSwContrastValue == null ||
                sliderSwSaturation == null || txtSwSaturationValue == null)
                return;

            txtSwBrightnessValue.Text = ((int)sliderSwBrightness.Value).ToString();
            txtSwContrastValue.Text = ((int)sliderSwContrast.Value).ToString();
            txtSwSaturationValue.Text = ((int)sliderSwSaturation.Value).ToString();
        }

        /// <summary>
        /// Only enables or disables the software sliders; the flag reaches the options through
        /// GetCameraSettingsFromUI on Apply.
        /// </summary>
        private void ChkSoftwareEnhancement_Changed(object sender, RoutedEventArgs e)
        {
            if (pnlSoftwareEnhancement == null || chkSoftwareEnhancement == null) return;
            pnlSoftwareEnhancement.IsEnabled = chkSoftwareEnhancement.IsChecked ?? false;
        }

        /// <summary>
        /// Software values only update labels; they are not sent to the preview and are stored only
        /// by Apply.
        /// </summary>
        private void SoftwareEnhancement_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_isLoading) return;
            UpdateSoftwareEnhancementValueLabels();
        }

        /// <summary>
        /// Setting a slider to 0 raises its ValueChanged only when the value changes; the explicit
        /// label update covers either case.
        /// </summary>
        private void BtnResetSoftwareEnhancement_Click(object sender, RoutedEventArgs e)
        {
            // Reset sliders to 0 (neutral)
            if (sliderSwBrightness != null) sliderSwBrightness.Value = 0;
            if (sliderSwContrast != null) sliderSwContrast.Value = 0;
            if (sliderSwSaturation != null) sliderSwSaturation.Value = 0;
            UpdateSoftwareEnhancementValueLabels();
        }

        #endregion
    }
}
