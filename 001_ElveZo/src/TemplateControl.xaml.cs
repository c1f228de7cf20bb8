using ElveZo.Libraries;
using ElveZo.Models;
using ElveZo.Templates;
using Label = System.Windows.Controls.Label;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using OpenCvSharp;
using MediaElement = System.Windows.Controls.MediaElement;
using BitmapConverter = OpenCvSharp.Extensions.BitmapConverter;
using Size = System.Drawing.Size;
using Point = System.Windows.Point;
using Color = System.Drawing.Color;
using Image = System.Drawing.Image;

namespace ElveZo
{
    /// <summary>
    /// Interaktionslogik für TemplateControl.xaml
    /// </summary>
    public partial class TemplateControl : UserControl
    {
        private static Key PrintKey = Key.Enter;
        public static ConcurrentDictionary<string, Bitmap> WebcamCache = new();
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
        public DesignTemplate BaseTemplate { get; set; }
        public int ParentWidth { get; set; }
        public int ParentHeight { get; set; }
        private Func<bool> enterAction { get; set; }
        public Dictionary<Template, UIElement> Elements { get; set; } = new();
        internal Dictionary<string, Bitmap> _preparedHighResImages = new();
        private DateTime _lastPreviewEnterTime = DateTime.MinValue;
        public class WebcamData
        {
            public WebcamCapture Source { get; set; }
            public WriteableBitmap Bitmap { get; set; }
            public System.Windows.Controls.Image Image { get; set; }
            public WebcamTemplate Template { get; set; }
        }
        public ConcurrentDictionary<string, WebcamData> Webcams { get; set; } = new();
        private const int CAMERA_RELEASE_DELAY_MS = 200;
        private const int CAMERA_WARMUP_FRAME_DELAY_MS = 100;
        private volatile bool _ignoreNewFrame = false;
        private const int DOUBLE_PRESS_THRESHOLD_MS = 500;
        private volatile bool _isPrinting = false;
        private System.Threading.Timer? _printDelayTimer;
        internal volatile bool _waitingForDoublePress = false;
        private bool _disposed = false;

        Thread? renderThread;
        CancellationTokenSource? cancellationTokenSource;
        public PreviewOverlay? _previewOverlay = null;
        ScreenSaver? _loadingScreen = null;
        public TemplateControl(DesignTemplate tpl, int width, int height)
        {
            BaseTemplate = tpl;
            ParentWidth = width;
            ParentHeight = height;
            this.InitializeComponent();
            BaseGrid.Width = ParentWidth;
            BaseGrid.Height = ParentHeight;
            CreateElements();
            BaseGrid.MouseDown += BaseGrid_MouseDown;
            // Returns true when the key press has been consumed, false when it should pass
            // through. The order matters: the loading or printing state wins, then the open
            // preview (single or double press), then the login and config overlays, and only then
            // a new capture.
            enterAction = () =>
            {
                // lade-Grid
                if (this.IsLoading || _isPrinting)
                {
                    return true; // verarbeitet
                }
                // Vorschau
                if (_previewOverlay != null && IsInPreview)
                {
                    // Doppeltab erkannt - Vorschau abbrechen
                    if (_waitingForDoublePress)
                    {
                        _waitingForDoublePress = false;
                        _printDelayTimer?.Dispose();
                        _printDelayTimer = null;

                        // Overlay schließen
                        Dispatcher.BeginInvoke(() =>
                        {
                            _previewOverlay?.CancelRender();
                        });

                        return true; // Return true um Standard-Preview-Schließung zu verhindern
                    }

                    // Start im Doppeltab-Modus
                    _waitingForDoublePress = true;
                    _printDelayTimer?.Dispose();

                    // Timer setzen - drucken nach Threshold-Zeit
                    _printDelayTimer = new System.Threading.Timer(_ =>
                    {
                        // The callback runs on a thread-pool thread, so the overlay call is
                        // marshalled to the dispatcher.
                        if (_waitingForDoublePress)
                        {
                            _waitingForDoublePress = false;
                            _isPrinting = true;

                            Dispatcher.BeginInvoke(() =>
                            {
                                // Eine inzwischen abgebrochene Vorschau druckt nicht
                                if (_previewOverlay == null)
                                    _isPrinting = false;
                                _previewOverlay?.PrintRender();
                            });
                        }
                    }, null, DOUBLE_PRESS_THRESHOLD_MS, Timeout.Infinite);

                    return true; // Return true um Standard-Verhalten zu verhindern
                }
                // Countdown oder Aufnahme läuft bereits: ein erneuter Druck startet keinen zweiten Countdown
                if (IsInPreview)
                {
                    return true;
                }

                // Hauptfenster
                if (System.Windows.Application.Current.MainWindow is MainWindow window)
                {
                    bool overlayOpen = false;
                    // The hook may run off the UI thread, so overlay visibility is read through
                    // the main window's dispatcher.
                    window.Dispatcher.Invoke(() => overlayOpen = window.LoginOverlay.Visibility == System.Windows.Visibility.Visible || window.ConfigOverlay.Visibility == System.Windows.Visibility.Visible);
                    if (overlayOpen)
                    {
                        // With login or config open, Enter is left for those overlays.
                        return false; // verarbeitet NICHT
                    }
                }
                // Set before the background task starts, so a repeated press or a click routed
                // through Handle_ImageButtonClick sees the preview state at once and does not
                // start a second countdown.
                IsInPreview = true;

                // Async Countdown und Preview starten - non-blocking
                _ = Task.Run(async () =>
                {
                    await StartCountdownAndCapture();
                });

                return true; // verarbeitet
            };
            // Registered once per instance with this exact delegate. Dispose removes the hook
            // through the same reference, which needs the stored enterAction field.
            InterceptKeys.AddHook(PrintKey, enterAction);
            // The mirror is only shown while a process named "osk" is running.
            ElveZo.Libraries.TextBoxMirrorManager.Instance.ShouldShow = () => OSKEnabled();
            TextBoxMirrorManager.Instance.SetParent(BaseGrid, ParentWidth, ParentHeight);
        }

        /// <summary>
        /// prüft ob das OSK existiert
        /// </summary>
        /// <returns></returns>
        private bool OSKEnabled()
        {
            var list = Process.GetProcessesByName("osk");
            return list.Length > 0;
        }

        private void BaseGrid_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Keyboard.ClearFocus();
        }

        public void ClearElements()
        {
            foreach (var el in Elements)
            {
                BaseGrid.Children.Remove(el.Value);
            }
            Elements.Clear();
        }

        public void CreateElements()
        {
            if (BaseTemplate != null)
            {
                ClearElements();
                Update();
                BaseGrid.UpdateLayout();
            }
        }
        private void Handle_ImageButtonClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is System.Windows.Controls.Image)
            {
                var el = (System.Windows.Controls.Image)sender;
                // Buttons are matched to templates by element name, case-insensitively. Only
                // ImageButtonTemplate entries count, so a click on a webcam or other image with
                // the same name does nothing.
                var buttonTemplate = BaseTemplate.DisplayTemplates.Where(x => x.Identifier.Equals(el.Name, StringComparison.OrdinalIgnoreCase) && x is ImageButtonTemplate);
                if (buttonTemplate.Any())
                {
                    // Wenn bereits in Preview, ignoriere weitere Klicks
                    if (IsLoading || IsInPreview)
                    {
                        return;
                    }

                    // Prüfe, ob Login- oder Config-Overlay geöffnet ist
                    if (System.Windows.Application.Current.MainWindow is MainWindow window)
                    {
                        bool overlayOpen = false;
                        window.Dispatcher.Invoke(() => overlayOpen = window.LoginOverlay.Visibility == System.Windows.Visibility.Visible || window.ConfigOverlay.Visibility == System.Windows.Visibility.Visible);
                        if (overlayOpen)
                        {
                            return;
                        }
                    }

                    // Die Funktion des Knopfs: keine, nur Vorschau (ohne Countdown) oder Drucken mit Countdown
                    var function = ((ImageButtonTemplate)buttonTemplate.First()).Function;
                    if (function == ButtonFunctions.None)
                    {
                        return;
                    }
                    if (function == ButtonFunctions.RenderPreview)
                    {
                        Render();
                        return;
                    }

                    IsInPreview = true;

                    // Async Countdown und Preview starten - non-blocking
                    _ = Task.Run(async () =>
                    {
                        await StartCountdownAndCapture();
                    });
                }
            }
        }

        public void Dispose()
        {
            _disposed = true;
            foreach (var cam in Webcams.Select(x => x.Key).ToList())
            {
                RemoveWebcam(cam);
            }
            ClearElements();
            BaseGrid.Children.Clear();
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Cancel();
            }
            BaseTemplate.Dispose();
            InterceptKeys.RemoveHook(PrintKey, enterAction);
        }

        /// <summary>
        /// Erstellt eine Zuordnung zwischen Display- und Print-Template-IDs über die Datenquelle der Print-Templates, sonst basierend auf der Reihenfolge gleicher Template-Typen
        /// </summary>
        private Dictionary<string, List<string>> CreateDisplayToPrintMapping()
        {
            // Every print template whose BoundIdentifier (its data source in Konfiguration) names a
            // display template takes that template's data, so one display template can feed
            // several print templates. The other display and print templates
            // are paired by type and by their position within that type. Example: display holds
            // [Input A, Webcam W, Input B] and print holds [Input P, Input Q] without sources.
            // Then A maps to P and B maps to Q. W is unmapped and keeps its own identifier.
            // Surplus entries on either side stay unmapped, and pairs with an empty identifier
            // are skipped.
            var mapping = new Dictionary<string, List<string>>();

            // Druckelemente mit Datenquelle
            var displayIds = BaseTemplate.DisplayTemplates.Select(x => x.Identifier).ToList();
            var boundPrintTemplates = BaseTemplate.PrintTemplates.Where(x => x is IBoundTemplate bound && !string.IsNullOrEmpty(bound.BoundIdentifier) && displayIds.Contains(bound.BoundIdentifier)).ToList();
            foreach (var printTemplate in boundPrintTemplates)
            {
                var boundIdentifier = ((IBoundTemplate)printTemplate).BoundIdentifier;
                if (!mapping.ContainsKey(boundIdentifier))
                    mapping[boundIdentifier] = new List<string>();
                mapping[boundIdentifier].Add(printTemplate.Identifier);
            }

            // Group Display-Templates by type and track their index within each type
            var displayTemplatesByType = BaseTemplate.DisplayTemplates
                .Where(x => string.IsNullOrEmpty(x.Identifier) || !mapping.ContainsKey(x.Identifier))
                .Select((t, i) => new { Template = t, Index = i })
                .GroupBy(x => x.Template.GetType())
                .ToDictionary(g => g.Key, g => g.OrderBy(x => x.Index).ToList());

            // Group Print-Templates by type and track their index within each type
            var printTemplatesByType = BaseTemplate.PrintTemplates
                .Except(boundPrintTemplates)
                .Select((t, i) => new { Template = t, Index = i })
                .GroupBy(x => x.Template.GetType())
                .ToDictionary(g => g.Key, g => g.OrderBy(x => x.Index).ToList());

            // For each type that exists in both collections, create the mapping
            foreach (var typeGroup in displayTemplatesByType)
            {
                var type = typeGroup.Key;
                var displayTemplates = typeGroup.Value;

                if (printTemplatesByType.TryGetValue(type, out var printTemplates))
                {
                    // Map by order: first display of type X -> first print of type X, etc.
                    for (int i = 0; i < displayTemplates.Count && i < printTemplates.Count; i++)
                    {
                        var displayId = displayTemplates[i].Template.Identifier;
                        var printId = printTemplates[i].Template.Identifier;

                        if (!string.IsNullOrEmpty(displayId) && !string.IsNullOrEmpty(printId))
                        {
                            // The indexer is used rather than Add, so a display identifier that
                            // occurs twice maps to the last print identifier seen.
                            mapping[displayId] = new List<string> { printId };
                        }
                    }
                }
            }

            return mapping;
        }

        /// <summary>
        /// Die Druck-Identifier, die die Daten eines Anzeigeelements erhalten; ohne Zuordnung sein eigener.
        /// </summary>
        private static List<string> GetPrintIdentifiers(Dictionary<string, List<string>> idMapping, string displayIdentifier)
        {
            return idMapping.TryGetValue(displayIdentifier, out var printIds) ? printIds : new List<string> { displayIdentifier };
        }

        /// <summary>
        /// Startet synchronen 5-Sekunden Countdown parallel zur asynchronen High-Resolution Webcam-Snapshot-Aufnahme
        /// </summary>
        private async Task StartCountdownAndCapture()
        {
            // Vorschau bereits vorhanden: direkt drucken
            if (_previewOverlay != null)
            {
                await Dispatcher.InvokeAsync(() => _previewOverlay.PrintRender());
                return;
            }

            var highResEnabled = GeneralOptions.Current?.CameraSettings?.UseHighResolutionPreview == true;

            CountdownOverlay? countdownOverlay = null;

            try
            {
                // With the setting on, the live cache frames are used and no camera is reopened.
                // The else branch stops the cameras, reopens them, snapshots, and restarts them.
                if (highResEnabled)
                {
                    // Overlays are created on the dispatcher because this method runs on a
                    // thread-pool thread.
                    await Dispatcher.InvokeAsync(() =>
                    {
                        countdownOverlay = new CountdownOverlay(ParentWidth, ParentHeight);
                        BaseGrid.Children.Add(countdownOverlay);
                        Panel.SetZIndex(countdownOverlay, int.MaxValue);
                    });

                    // 1. Countdown zuerst (regulärer Snapshot tritt im Hintergrund auf) - mit Async/Await
                    var countdownTask = countdownOverlay.StartCountdown();
                    await countdownTask;

                    // Overlay entfernen
                    countdownOverlay?.Remove();

                    // 2. Cache vorbereiten mit normalen Webcam-Bildern
                    await Dispatcher.InvokeAsync(() =>
                    {
                        this._preparedHighResImages.Clear();
                        var idMapping = CreateDisplayToPrintMapping();

                        // Each cached frame is cloned so the prepared set stays fixed while
                        // Source_NewFrame keeps replacing WebcamCache entries. Keys are translated
                        // to print identifiers, and the first frame for a given print identifier
                        // wins.
                        foreach (var cachedFrame in WebcamCache)
                        {
                            foreach (var identifier in GetPrintIdentifiers(idMapping, cachedFrame.Key))
                            {
                                if (!_preparedHighResImages.ContainsKey(identifier))
                                    this._preparedHighResImages[identifier] = (Bitmap)cachedFrame.Value.Clone();
                            }
                        }
                    });

                    // 3. Normales Rendering durchführen
                    await Dispatcher.InvokeAsync(() => Render());
                }
                else
                {
                    // High-Resolution Mode: Init Overlay erstellen während die Kameras initialisiert werden (wichtig vor dem Hintergrund-Task!)
                    PreparationOverlay? preparationOverlay = null;
                    // The overlay must exist before preparation starts, because the progress
                    // callback writes to it from the background task.
                    await Dispatcher.InvokeAsync(() =>
                    {
                        preparationOverlay = new PreparationOverlay(ParentWidth, ParentHeight);
                        BaseGrid.Children.Add(preparationOverlay);
                        Panel.SetZIndex(preparationOverlay, int.MaxValue);
                    });
                    // High-Resolution Cameras vorbereiten
                    var preparedCaptures = await PrepareHighResolutionCamerasAsync(progress =>
                    {
                        // Progress-Update über den PreparationOverlay
                        preparationOverlay?.UpdateProgress(progress);
                    });

                    // Overlay aufräumen bevor finale Vorschau startet
                    preparationOverlay?.Remove();

                    // Finale Live-Vorschau mit vorbereiteten High-Res Kameras für 3 Sekunden, währenddessen Countdown weiterzählen
                    var highResPreviewTask = ShowHighResLivePreview(preparedCaptures, 3000);

                    // Countdown-Overlay anzeigen direkt nach dem Start der Vorschau im Main Thread
                    await Dispatcher.InvokeAsync(() =>
                    {
                        countdownOverlay = new CountdownOverlay(ParentWidth, ParentHeight);
                        BaseGrid.Children.Add(countdownOverlay);
                        Panel.SetZIndex(countdownOverlay, int.MaxValue);
                    });
                    // Countdown starten, der parallel zur Vorschau läuft
                    var countdownTask = countdownOverlay.StartCountdown();
                    await countdownTask;

                    // Auf High-Res Vorschau warten (falls noch nicht fertig)
                    await highResPreviewTask;

                    // Preview Overlay entfernen
                    countdownOverlay?.Remove();

                    // Mit vorbereiteten High-Res Kameras rendern (im Main Thread)
                    await Dispatcher.InvokeAsync(() => RenderWithPreparedCameras(preparedCaptures));
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Fehler während Countdown/Preview", ex);

                // Bei Fehler: Countdown entfernen und normales Rendering als Fallback
                countdownOverlay?.Remove();
                try
                {
                    await Dispatcher.InvokeAsync(() => Render());
                }
                catch (Exception fallbackEx)
                {
                    Logger.LogError("Render Fallback nach Countdown-Fehler fehlgeschlagen", fallbackEx);
                    await Dispatcher.InvokeAsync(() =>
                    {
                        IsInPreview = false;
                        Loading(false);
                    });
                }
            }
        }

        /// <summary>
        /// Schneller Snapshot mit vorher optimierten Einstellungen (IsHighRes prüfen)
        /// </summary>
        /// <param name="progressCallback"></param>
        /// <returns></returns>
        private async Task<Dictionary<string, VideoCapture>> PrepareHighResolutionCamerasAsync(Action<int>? progressCallback = null)
        {
            var stopwatch = Stopwatch.StartNew();
            var result = await Task.Run(() =>
            {
                try
                {
                    var preparedCaptures = new Dictionary<string, VideoCapture>();

                    // Wenn keine Webcams vorhanden sind, geben wir ein leeres Dictionary zurück
                    if (Webcams.Count == 0)
                    {
                        progressCallback?.Invoke(CAMERA_WARMUP_FRAME_DELAY_MS);
                        return preparedCaptures;
                    }

                    // Sammle Device-Indizes erstmal
                    var webcamDeviceIndices = new Dictionary<string, (int deviceIndex, WebcamTemplate template)>();

                    foreach (var webcam in Webcams)
                    {
                        // Device indices are copied first, because StopAllWebcamsParallel and
                        // later restarts work on the Webcams entries themselves.
                        webcamDeviceIndices[webcam.Key] = (webcam.Value.Source.DeviceIndex, webcam.Value.Template);
                    }

                    progressCallback?.Invoke(0); // Starting

                    // Stop alle parallel, damit der Release und nächste Start schneller geht
                    var sw = Stopwatch.StartNew();
                    // The preview sources must release their devices before a new VideoCapture
                    // opens the same index. The pause after the stop gives the driver time to do
                    // so.
                    StopAllWebcamsParallel();
                    progressCallback?.Invoke(10); // All webcams stopped
                    // Minimale Pause um sicherzustellen, dass Kameras freigegeben werden
                    Thread.Sleep(CAMERA_RELEASE_DELAY_MS);
                    progressCallback?.Invoke(20);

                    // Kameras sequenziell starten
                    var cameraSettings = GeneralOptions.Current?.CameraSettings;
                    var totalWebcams = webcamDeviceIndices.Count;
                    var completedWebcams = 0;

                    foreach (var webcam in webcamDeviceIndices)
                    {
                        var id = webcam.Key;
                        var (deviceIndex, template) = webcam.Value;

                        // Update progress for current webcam
                        var webcamStartProgress = 20 + (completedWebcams * 80 / totalWebcams);
                        progressCallback?.Invoke(webcamStartProgress);
                        // High-Resolution Einstellungen verwenden
                        // Priorität: Kamera-spezifische Einstellungen > Globale Kamera-Einstellungen > Maximum-Auflösungs-Erkennung
                        int targetWidth = 1920;
                        int targetHeight = 1080;

                        if (cameraSettings?.PreferredWidth > 0 && cameraSettings?.PreferredHeight > 0)
                        {
                            // Kamera-spezifische Einstellungen verwenden (höchste Priorität)
                            targetWidth = cameraSettings.PreferredWidth;
                            targetHeight = cameraSettings.PreferredHeight;
                        }
                        else
                        {
                            // Maximum-Auflösung dynamisch ermitteln (Fallback)
                            var availableResolutions = WebcamCapture.GetResolutions(deviceIndex, false);
                            if (availableResolutions.Count > 0)
                            {
                                // Verwende die höchste verfügbare Auflösung
                                var maxResolution = availableResolutions[availableResolutions.Count - 1];
                                targetWidth = maxResolution.Width;
                                targetHeight = maxResolution.Height;
                            }
                        }
                        // The DirectShow backend is requested explicitly. Devices that fail to
                        // open are left out of the result, so callers can get fewer captures than
                        // there are webcams.
                        var highResCapture = new VideoCapture(deviceIndex, VideoCaptureAPIs.DSHOW);

                        if (highResCapture.IsOpened())
                        {
                            // Verwende die berechneten Einstellungen (Kamera-spezifisch oder Maximum-Auflösung)
                            highResCapture.Set(VideoCaptureProperties.FrameWidth, targetWidth);
                            highResCapture.Set(VideoCaptureProperties.FrameHeight, targetHeight);

                            // Apply camera settings if enabled
                            if (cameraSettings?.Enabled == true)
                            {
                                ApplyCameraSettingsToCaptureHelper(highResCapture, cameraSettings);
                            }

                            // Warten bis die Webcam voll initialisiert ist
                            using var warmupFrame = new Mat();
                            // Six reads 100 ms apart (about 600 ms) let exposure and white balance
                            // settle before the real snapshot. Example for the progress value:
                            // with 1 camera, read i adds (i+1)*80/6, giving 33 after the first
                            // read and 100 after the sixth.
                            for (int i = 0; i < 6; i++)
                            {
                                highResCapture.Read(warmupFrame);
                                Thread.Sleep(CAMERA_WARMUP_FRAME_DELAY_MS);

                                // Update progress during warmup reads
                                var webcamWarmupProgress = webcamStartProgress + ((i + 1) * 80 / totalWebcams / 6);
                                progressCallback?.Invoke(webcamWarmupProgress);
                            }

                            preparedCaptures[id] = highResCapture;
                        }

                        completedWebcams++;
                    }
                    progressCallback?.Invoke(CAMERA_WARMUP_FRAME_DELAY_MS); // Complete

                    return preparedCaptures;
                }
                catch (Exception ex)
                {
                    // On any failure an empty dictionary is returned. Callers then use the live
                    // frame cache instead of high-resolution captures.
                    return new Dictionary<string, VideoCapture>();
                }
            });
             return result;
        }

        /// <summary>
        /// Wendet Kameraeinstellungen auf VideoCapture mit OpenCV an (Helper für High-Res Snapshots)
        /// </summary>
        private void ApplyCameraSettingsToCaptureHelper(VideoCapture capture, Models.CameraSettings settings)
        {
            // Settings are applied only when enabled. Unsupported properties are ignored per
            // camera by the catch below.
            if (capture == null || settings == null || !settings.Enabled)
                return;

            try
            {
                // Apply brightness setting
                capture.Set(VideoCaptureProperties.Brightness, settings.Brightness);

                // Apply contrast setting
                capture.Set(VideoCaptureProperties.Contrast, settings.Contrast);

                // Apply saturation setting
                capture.Set(VideoCaptureProperties.Saturation, settings.Saturation);

                // Apply gain setting
                capture.Set(VideoCaptureProperties.Gain, settings.Gain);                // Apply exposure settings
                // Each automatic mode is turned off before its manual value is written; otherwise
                // the driver may override the manual value.
                if (settings.AutoExposure)
                {
                    capture.Set(VideoCaptureProperties.AutoExposure, 1.0);
                }
                else
                {
                    capture.Set(VideoCaptureProperties.AutoExposure, 0.0); // Manual mode
                    capture.Set(VideoCaptureProperties.Exposure, settings.Exposure);
                }

                // Apply focus settings
                if (settings.AutoFocus)
                {
                    capture.Set(VideoCaptureProperties.AutoFocus, 1.0);
                }
                else
                {
                    capture.Set(VideoCaptureProperties.AutoFocus, 0.0); // Manual mode
                    capture.Set(VideoCaptureProperties.Focus, settings.Focus);
                }

                // Apply white balance settings
                if (settings.AutoWhiteBalance)
                {
                    capture.Set(VideoCaptureProperties.AutoWB, 1.0);
                }
                else
                {
                    capture.Set(VideoCaptureProperties.AutoWB, 0.0); // Manual mode
                    capture.Set(VideoCaptureProperties.WhiteBalanceBlueU, settings.WhiteBalanceTemperature);
                }
            }
            catch
            {
                // Ignore setting errors - some settings may not be supported by all cameras
            }
        }

        /// <summary>
        /// Zeigt Preview mit High-Res Kameras während des gesamten Countdowns
        /// </summary>
        private async Task ShowHighResLivePreview(Dictionary<string, VideoCapture> preparedCaptures, int durationMs)
        {
            // With no captures, only the duration is waited out, so the countdown still gets its
            // full time.
            if (preparedCaptures == null || preparedCaptures.Count == 0)
            {
                // Fallback: normales Update verwenden
                await Task.Delay(durationMs);
                return;
            }

            try
            {
                var idMapping = CreateDisplayToPrintMapping();
                var stopwatch = Stopwatch.StartNew();
                int frameCount = 0;

                while (stopwatch.ElapsedMilliseconds < durationMs)
                {
                    frameCount++;

                    try
                    {
                        // All frames for one tick are read and converted on the dispatcher at
                        // Background priority. That keeps the countdown's own UI updates ahead of
                        // the preview refresh.
                        await Dispatcher.InvokeAsync(() =>
                        {
                            foreach (var kvp in preparedCaptures)
                            {
                                string displayIdentifier = kvp.Key;
                                VideoCapture capture = kvp.Value;

                                try
                                {
                                    // Finde Print-Template ID für Template-Binding
                                    idMapping.TryGetValue(displayIdentifier, out var _printId);

                                    // Schnelles Frame-Reading
                                    using var frame = new Mat();
                                    if (capture.Read(frame) && !frame.Empty())
                                    {
                                        // Nur für Display-Binding (WebcamCache nicht überschreiben)
                                        var bitmap = BitmapConverter.ToBitmap(frame);

                                        // Direkt auf UI-Controls setzen für Template-Bindings
                                        var hBitmap = bitmap.GetHbitmap();
                                        try
                                        {
                                            var previewBitmap = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                                                hBitmap, IntPtr.Zero, Int32Rect.Empty,
                                                BitmapSizeOptions.FromEmptyOptions());

                                            // Template-Bindings aktualisieren
                                            foreach (var kvp2 in Elements)
                                            {
                                                if (kvp2.Key is WebcamTemplate webcamTemplate &&
                                                    webcamTemplate.Identifier == displayIdentifier)
                                                {
                                                    if (kvp2.Value is System.Windows.Controls.Image uiImage)
                                                    {
                                                        uiImage.Source = previewBitmap;
                                                    }
                                                }
                                            }
                                        }
                                        finally
                                        {
                                            DeleteObject(hBitmap);
                                        }

                                        bitmap.Dispose();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Error reading preview frame - continue
                                }
                            }
                        }, DispatcherPriority.Background);
                    }
                    catch (Exception ex)
                    {
                        // Error updating preview - continue
                    }

                    // About 66 ms per tick gives roughly 15 frames per second. A slow frame read
                    // lowers the real rate, because the delay is added after the work.
                    await Task.Delay(66); // ~15 FPS Preview-Rate
                }
            }
            catch (Exception ex)
            {
                // Error in live preview loop - continue
            }
        }

        /// <summary>
        /// Schneller Render mit bereits geöffneten High-Res Kameras (asynchron, ohne Countdown-Blockierung)
        /// </summary>
        private void RenderWithPreparedCameras(Dictionary<string, VideoCapture> preparedCaptures)
        {
            // Loading is turned on before the snapshots, so repeated triggers are swallowed by the
            // IsLoading check while the captures are read.
            this.IsInPreview = true;
            Loading(true);

            // Cache vorbereiten
            this._preparedHighResImages.Clear();
            var idMapping = CreateDisplayToPrintMapping();

            // Text-Daten sammeln
            var data = GetInputData();
            // Verwende vorbereitete Kameras und erfasse High-Res Snapshots
            if (preparedCaptures != null && preparedCaptures.Count > 0)
            {
                foreach (var prepared in preparedCaptures)
                {
                    string displayIdentifier = prepared.Key;
                    VideoCapture capture = prepared.Value;

                    try
                    {
                        // High-Res Aufnahme machen
                        using var fastHighRes = new Mat();
                        // One read per prepared capture. Each print template bound to the camera
                        // gets its own clone for the preview render, and a separate clone is kept
                        // in _preparedHighResImages so the print render can use it after this
                        // preview.
                        if (capture.Read(fastHighRes) && !fastHighRes.Empty())
                        {
                            var highResBitmap = BitmapConverter.ToBitmap(fastHighRes);

                            // Template-Mapping finden
                            foreach (var identifier in GetPrintIdentifiers(idMapping, displayIdentifier))
                            {
                                // Cache für DisplayTemplates Render-Interval
                                _preparedHighResImages[identifier] = (Bitmap)highResBitmap.Clone();

                                // High-Res Bitmap zu Daten hinzufügen für Director-Rendering
                                if (!data.ContainsKey(identifier))
                                    data.Add(identifier, highResBitmap.Clone());
                            }
                        }
                        // else: Error reading high-res frame for camera
                        // Kamera schließen
                        capture.Release();
                        capture.Dispose();
                    }
                    catch (Exception ex)
                    {
                        // Error capturing high-res snapshot
                    }
                }
            }
            else
            {
                // Fallback: Normale Cache-Bilder verwenden
                foreach (var cachedFrame in WebcamCache)
                {
                    string displayIdentifier = cachedFrame.Key;
                    foreach (var identifier in GetPrintIdentifiers(idMapping, displayIdentifier))
                    {
                        if (!data.ContainsKey(identifier))
                            data.Add(identifier, cachedFrame.Value.Clone());

                        if (!_preparedHighResImages.ContainsKey(identifier))
                            _preparedHighResImages[identifier] = (Bitmap)cachedFrame.Value.Clone();
                    }
                }
            }

            // Webcams im Background wieder starten (für Live-Preview)
            var cameraSettings = GeneralOptions.Current?.CameraSettings;
            // The preview sources are restarted only after the prepared captures are released,
            // since they open the same devices.
            foreach (var webcam in Webcams)
            {
                try
                {
                    webcam.Value.Source.Start(cameraSettings);
                }
                catch (Exception ex)
                {
                    // Error restarting camera - continue
                }
            }

            // Render mit vorbereiteten High-Res Bildern
            if (renderThread != null && renderThread.IsAlive)
            {
                return;
            }

            cancellationTokenSource = new CancellationTokenSource();
            var token = cancellationTokenSource.Token;

            if (_previewOverlay != null)
            {
                BaseGrid.Children.Remove(_previewOverlay);
            }

            // Parameter
            bool hasInput = false;
            bool inputEmpty = true;
            foreach (var ele in Elements)
            {
                // The exact type is compared on purpose, so subclasses of InputTemplate do not
                // count as text inputs here. The cast to TextBox assumes every plain InputTemplate
                // element is a TextBox.
                if (ele.Key.GetType() == typeof(InputTemplate))
                {
                    hasInput = true;
                    if (!string.IsNullOrWhiteSpace(((System.Windows.Controls.TextBox)ele.Value).Text) && (((System.Windows.Controls.TextBox)ele.Value).Tag as string) != "placeholder")
                    {
                        inputEmpty = false;
                    }
                }
            }
            // Anzeigeparameter
            List<string> warnings = new List<string>();
            // The warning is raised only when there is at least one input and every input is
            // blank.
            if (hasInput & inputEmpty)
            {
                warnings.Add("Es wurde kein Text eingegeben!");
            }

            // Rendering runs on a dedicated thread. The overlay is built back on the UI thread; a
            // cancelled render only clears the loading state, a failed one the preview state too.
            renderThread = new Thread(() =>
            {
                try
                {
                    var img = BaseTemplate.RenderWithSkia(data, false, false, true);
                    // Cancellation is checked only after the render, so Dispose stops the overlay
                    // from being shown but does not cut the render short.
                    token.ThrowIfCancellationRequested();
                    WPFExtension.InvokeIfRequired(this, () =>
                    {
                        // Setze Preview
                        _previewOverlay = new PreviewOverlay(img, ParentWidth, ParentHeight, PrinterStatusHelper.GetPrinterStatus(this.BaseTemplate.Printer), warnings);
                        BaseGrid.Children.Add(_previewOverlay);
                        Panel.SetZIndex(_previewOverlay, int.MaxValue);
                        Loading(false);
                    });
                    return;
                }
                catch (OperationCanceledException ex)
                {
                    // cancelled
                    WPFExtension.InvokeIfRequired(this, () =>
                    {
                        Loading(false);
                    });
                    return;
                }
                catch (Exception ex)
                {
                    // Nach einem Fehler nimmt das Design Enter wieder an
                    WPFExtension.InvokeIfRequired(this, () =>
                    {
                        IsInPreview = false;
                        Loading(false);
                    });
                    return;
                }
            });

            renderThread.Start();
        }

        public void Render()
        {
            this.IsInPreview = true;
            Loading(true);
            // Same data assembly as the prepared path, but webcam images come from the live
            // WebcamCache. The first value for each print identifier wins, and the print after
            // this preview takes the same pictures, each in its own copy.
            var idMapping = CreateDisplayToPrintMapping();
            var data = GetInputData();
            this._preparedHighResImages.Clear();
            foreach (var cachedFrame in WebcamCache)
            {
                foreach (var identifier in GetPrintIdentifiers(idMapping, cachedFrame.Key))
                {
                    if (!data.ContainsKey(identifier))
                    {
                        _preparedHighResImages[identifier] = (Bitmap)cachedFrame.Value.Clone();
                        data.Add(identifier, cachedFrame.Value.Clone());
                    }
                }
            }
            // As above, a render already in progress makes this call a no-op apart from the
            // loading state set at the top.
            if (renderThread != null && renderThread.IsAlive)
            {
                return;
            }
            cancellationTokenSource = new CancellationTokenSource();
            var token = cancellationTokenSource.Token;
            if (_previewOverlay != null)
            {
                BaseGrid.Children.Remove(_previewOverlay);
            }
            // Parameter
            bool hasInput = false;
            bool inputEmpty = true;
            foreach (var ele in this.Elements)
            {
                if (ele.Key.GetType() == typeof(InputTemplate))
                {
                    hasInput = true;
                    if (!string.IsNullOrWhiteSpace(((System.Windows.Controls.TextBox)ele.Value).Text) && (((System.Windows.Controls.TextBox)ele.Value).Tag as string) != "placeholder")
                    {
                        inputEmpty = false;
                    }
                }
            }
            // Anzeigeparameter
            List<string> warnings = new List<string>();
            if (hasInput & inputEmpty)
            {
                warnings.Add("Es wurde kein Text eingegeben!");
            }
            renderThread = new Thread(() =>
            {
                try
                {
                    var img = BaseTemplate.RenderWithSkia(data, false, false, true);
                    token.ThrowIfCancellationRequested();
                    WPFExtension.InvokeIfRequired(this, () =>
                    {
                        // Setze Preview
                        _previewOverlay = new PreviewOverlay(img, ParentWidth, ParentHeight, PrinterStatusHelper.GetPrinterStatus(this.BaseTemplate.Printer), warnings);
                        BaseGrid.Children.Add(_previewOverlay);
                        Panel.SetZIndex(_previewOverlay, int.MaxValue);
                        Loading(false);
                    });
                    return;
                }
                catch (OperationCanceledException ex)
                {
                    // cancelled
                    WPFExtension.InvokeIfRequired(this, () => Loading(false));
                    return;
                }
                catch (Exception ex)
                {
                    // Nach einem Fehler nimmt das Design Enter wieder an
                    WPFExtension.InvokeIfRequired(this, () =>
                    {
                        IsInPreview = false;
                        Loading(false);
                    });
                    return;
                }
            });

            renderThread.Start();
        }

        public void Print(Image img)
        {
            // Wenn von der Vorschau kommend, entferne Overlay um nachträgliche Bearbeitung zu verunmöglichen
            if (_previewOverlay != null)
            {
                _previewOverlay = null;
            }

            // Loading UI anzeigen (Dispatcher-Operation entfernt für bessere Performance)
            this.Loading(true);

            // Die Eingaben werden hier auf dem UI-Thread gelesen, bevor die Arbeit ihn verlässt
            var inputData = GetInputData();

            // Hochauflösendes Drucken im off-UI-Thread
            _ = Task.Run(async () =>
            {
                // Hochauflösendes Rendering wenn Webcams vorhanden
                Image? printImage = null;

                // Prepared images from the preview are used first. Without them a fresh
                // high-resolution capture is taken, and if either returns null the preview image
                // passed in is printed.
                if (_preparedHighResImages.Count > 0)
                {
                    printImage = RenderWithPreparedImages(inputData);
                }
                else
                {
                    // Live-Aufnahme für hochauflösendes Rendering
                    printImage = CaptureHighResAndRender(inputData);
                }

                // Fallback für Rendering
                if (printImage == null)
                {
                    printImage = img;
                }

                // UI-Updates auf dem Dispatcher-Thread - optimiert
                await Dispatcher.InvokeAsync(() =>
                {
                    try
                    {
                        // Printing runs on the dispatcher. The finally block resets the preview
                        // and printing flags, clears the inputs, and empties the prepared cache
                        // even when printing throws, so the next customer starts fresh.
                        this.BaseTemplate.Print(printImage);
                    }
                    catch (Exception ex)
                    {
                        // Printing error - already handled
                    }
                    finally
                    {
                        IsInPreview = false;
                        _isPrinting = false;
                        ClearInputs();
                        Loading(false);

                        // Cache aufräumen nach dem Druck
                        _preparedHighResImages.Clear();
                    }
                });
            });
        }

        private Image? RenderWithPreparedImages(Dictionary<string, object> inputData)
        {
            try
            {
                // Daten sammeln (die Texte wurden auf dem UI-Thread gelesen)
                var data = new Dictionary<string, object>(inputData);
                // Keys of _preparedHighResImages are already print identifiers, so they are added
                // without mapping. An input with the same identifier wins, because it was added
                // first.
                foreach (var preparedFrame in _preparedHighResImages)
                {
                    string displayIdentifier = preparedFrame.Key;

                    if (!data.ContainsKey(displayIdentifier))
                        data.Add(displayIdentifier, preparedFrame.Value);
                }

                Image result;
                using (new PerformanceTimer("Rendering mit vorbereiteten Webcam-Bildern", 300))
                {
                    // The second argument differs from the preview renders (true here, false
                    // there). Both print paths pass true.
                    result = BaseTemplate.RenderWithSkia(data, true, false, true);
                }
                return result;
            }
            catch (Exception ex)
            {
                // Rendering with prepared images failed - fallback continues
                return null;
            }
        }

        private Image? CaptureHighResAndRender(Dictionary<string, object> inputData)
        {
            try
            {
                var idMapping = CreateDisplayToPrintMapping();
                // Falls keine Webcams vorhanden sind, direkt rendern und zurückgeben
                if (Webcams.Count == 0)
                {
                    var fallbackData = new Dictionary<string, object>(inputData);

                    return BaseTemplate.RenderWithSkia(fallbackData, true, false, true);
                }

                // Sammle erst alle Geräteinformationen
                var webcamDeviceIndices = new Dictionary<string, (int deviceIndex, WebcamTemplate template)>();

                foreach (var webcam in Webcams)
                {
                    webcamDeviceIndices[webcam.Key] = (webcam.Value.Source.DeviceIndex, webcam.Value.Template);
                }

                // Stoppe alle Webcams für hochauflösende Aufnahme parallel
                StopAllWebcamsParallel();
                Thread.Sleep(CAMERA_RELEASE_DELAY_MS);

                // Erstelle alle Daten außer den Kameras
                var data = new Dictionary<string, object>(inputData);
                // Webcam-Einstellungen abrufen
                var cameraSettings = GeneralOptions.Current?.CameraSettings;

                // Erfasse hochauflösende Bilder für alle Webcams sequenziell
                foreach (var webcamInfo in webcamDeviceIndices)
                {
                    var id = webcamInfo.Key;
                    var (deviceIndex, template) = webcamInfo.Value;

                    // Verwende die gleiche robuste Foto-Aufnahme wie die zeitgesteuerte Methode
                    Bitmap? snapshotBitmap;
                    using (new PerformanceTimer($"Webcam Snapshot High-Res (Kamera {deviceIndex})", DOUBLE_PRESS_THRESHOLD_MS))
                    {
                        snapshotBitmap = WebcamCapture.CaptureHighResSnapshotStatic(deviceIndex, cameraSettings);
                    }

                    // If a snapshot fails, the last cached live frame for that camera is used, so
                    // the label still gets a picture when one exists.
                    foreach (var identifier in GetPrintIdentifiers(idMapping, id))
                    {
                        if (snapshotBitmap != null)
                        {
                            // Füge Snapshot zu Daten hinzu (das wird gerendert), je Druckelement eine Kopie
                            if (!data.ContainsKey(identifier))
                                data.Add(identifier, snapshotBitmap.Clone());
                        }
                        else
                        {
                            // Fallback: nutze vorhandenes Cache-Bild falls Snapshot fehlschlägt
                            if (WebcamCache.ContainsKey(id) && !data.ContainsKey(identifier))
                            {
                                data.Add(identifier, WebcamCache[id].Clone());
                            }
                        }
                    }
                }

                Image result;
                using (new PerformanceTimer("High-Res Rendering mit Webcam-Bildern", 300))
                {
                    result = BaseTemplate.RenderWithSkia(data, true, false, true);
                }

                // Webcams wieder starten (für Vorschau)
                foreach (var webcam in Webcams)
                {
                    if (webcamDeviceIndices.ContainsKey(webcam.Key))
                    {
                        var info = webcamDeviceIndices[webcam.Key];
                        // Starte Kamera wieder in niedriger Auflösung für Vorschau
                        webcam.Value.Source.Start(cameraSettings);
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                // Webcams wieder starten falls Fehler
                var cameraSettings = GeneralOptions.Current?.CameraSettings;
                foreach (var webcam in Webcams)
                {
                    try
                    {
                        webcam.Value.Source.Start(cameraSettings);
                    }
                    catch { }
                }
                return null;
            }
        }

        private DisplayOptions GetOptions()
        {
            var options = new DisplayOptions()
            {
                ConvertMMToPX = false,
                ToDPI = Definitions.GetDisplayDPI(),
                Scale = 1,
                Offset = new System.Drawing.Point(0, 0),
            };
            return options;
        }

        public void AddOrUpdateTemplate(Template template)
        {
            var options = GetOptions();
            // Elements are keyed by template instance, so an update swaps the old key for the new
            // template while keeping the same UI element. Identifiers are matched
            // case-insensitively.
            var existingElements = Elements.Where(x => x.Key.Identifier.Equals(template.Identifier, StringComparison.OrdinalIgnoreCase)).ToList();
            if (existingElements.Count > 0)
            {
                // Update alle Elemente mit diesem Identifier
                foreach (var kvp in existingElements)
                {
                    template.Update(kvp.Value, options);
                    Elements.Remove(kvp.Key);
                    Panel.SetZIndex(kvp.Value, template.ZIndex);

                    if (!Elements.ContainsKey(template))
                        Elements.Add(template, kvp.Value);

                    // If it's a WebcamTemplate, update webcam
                    if (kvp.Key is WebcamTemplate oldWebcamTemplate && kvp.Value is System.Windows.Controls.Image image)
                    {
                        // This assumes the incoming template is also a WebcamTemplate whenever the
                        // old one was.
                        var newWebcamTemplate = template as WebcamTemplate;
                        var moniker = newWebcamTemplate.WebcamMoniker;
                        var resolution = newWebcamTemplate.ResolutionIndex;
                        UpdateWebcam(newWebcamTemplate, image, moniker, resolution);
                    }
                }
            }
            else
            {
                // Display can return null. Such a template gets no element and is not tracked.
                var temp = template.Display(options);
                if (temp != null)
                {
                    BaseGrid.Children.Add(temp);
                    Elements.Add(template, temp);
                    Panel.SetZIndex(temp, template.ZIndex);

                    // When ImageButtonTemplate, set MouseLeftClick-Eventhandler
                    if (template is ImageButtonTemplate imgButton)
                    {
                        temp.MouseLeftButtonDown += Handle_ImageButtonClick;
                    }

                    // Der Spiegel des getippten Texts folgt dem Eingabefeld mit dem Fokus
                    if (temp is System.Windows.Controls.TextBox inputBox)
                    {
                        inputBox.GotFocus += (s, e) => TextBoxMirrorManager.Instance.SetSource(inputBox);
                    }

                    // Wenn es ein WebcamTemplate ist, Webcam starten
                    if (template is WebcamTemplate webcamTemplate && temp is System.Windows.Controls.Image imgTemp)
                    {
                        var moniker = webcamTemplate.WebcamMoniker;
                        var resolution = webcamTemplate.ResolutionIndex;
                        UpdateWebcam(webcamTemplate, imgTemp, moniker, resolution);
                    }
                }
            }
        }
        /// <summary>
        /// Die Texte der Eingabefelder, nach Druck-Identifier. Muss auf dem UI-Thread laufen.
        /// </summary>
        private Dictionary<string, object> GetInputData()
        {
            var idMapping = CreateDisplayToPrintMapping();
            var data = new Dictionary<string, object>();
            foreach (var kvp in Elements)
            {
                if (kvp.Key is InputTemplate inputTemplate && kvp.Value is System.Windows.Controls.TextBox textBox)
                {
                    foreach (var identifier in GetPrintIdentifiers(idMapping, inputTemplate.Identifier))
                    {
                        // Ein Platzhalter ist kein eingegebener Text
                        if (!data.ContainsKey(identifier))
                            data.Add(identifier, (textBox.Tag as string) == "placeholder" ? string.Empty : textBox.Text);
                    }
                }
            }
            return data;
        }

        private void ClearInputs()
        {
            foreach (var ele in Elements)
            {
                if (ele.Key.GetType() == typeof(InputTemplate))
                {
                    ((System.Windows.Controls.TextBox)ele.Value).Text = string.Empty;
                }
            }
        }
        public void Update()
        {
            // Frame events are dropped while the elements are rebuilt, so Source_NewFrame does not
            // write into elements that are being replaced.
            this._ignoreNewFrame = true;
            AddOrUpdateBackground();
            foreach (var tpl in BaseTemplate.DisplayTemplates)
            {
                AddOrUpdateTemplate(tpl);
            }
            // In label mode, print-only inputs are shown as well, unless a display input already
            // has the same identifier or the print input's BoundIdentifier.
            if (BaseTemplate.DisplayLikeLabel)
            {
                // Sammle nur die IDs vorhandener Anzeigevorlagen aus DisplayTemplates
                var displayIds = new HashSet<string>(
                    BaseTemplate.DisplayTemplates.OfType<InputTemplate>()
                                    .Select(x => x.Identifier)
                );

                // Iteriere über die Input-Templates in PrintTemplates und prüfe, ob deren ID oder die BoundIdentifier vorhanden sind.
                foreach (var t in BaseTemplate.PrintTemplates.OfType<InputTemplate>())
                {
                    bool containsIdentifier = displayIds.Contains(t.Identifier);
                    bool containsBound = !string.IsNullOrEmpty(t.BoundIdentifier) && displayIds.Contains(t.BoundIdentifier);

                    if (!containsIdentifier && !containsBound)
                    {
                        AddOrUpdateTemplate(t);
                    }
                }
            }
            this._ignoreNewFrame = false;
        }

        public bool IsLoading { get; private set; } = false;
        public bool IsInPreview { get; set; } = false;
        public void Loading(bool loading)
        {
            if (loading && BaseTemplate.LoadingScreenType != LoadingScreenType.None) // Laden
            {
                // Any existing loading screen is removed first, so repeated calls never stack two
                // indicators.
                Loading(false);
                IsLoading = true;
                // A custom screen needs the Movie_Image type and settings that differ from a
                // default BackgroundSettings. Other types, apart from Animation, set IsLoading
                // without showing anything.
                if (BaseTemplate.LoadingSettings != null && !BaseTemplate.LoadingSettings.Equals(new BackgroundSettings()) && BaseTemplate.LoadingScreenType == LoadingScreenType.Movie_Image)
                {
                    _loadingScreen = new ScreenSaver(BaseTemplate.LoadingSettings, this.ParentWidth, this.ParentHeight);
                    BaseGrid.Children.Add(_loadingScreen);
                }
                else if (BaseTemplate.LoadingScreenType == LoadingScreenType.Animation)
                {
                    var stack = new Grid();
                    stack.Margin = new Thickness(0, 0, 0, 0);
                    stack.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(200, 255, 255, 255));
                    // The name is how the hide branch finds the grid again through
                    // LogicalTreeHelper.
                    stack.Name = "LoadingIndicator";
                    stack.Width = ParentWidth;
                    stack.Height = ParentHeight;
                    // Animierter Ring
                    var ellipse = new Ellipse { Width = 64, Height = 64, StrokeThickness = 6, Stroke = new SolidColorBrush(Colors.Gray), StrokeDashArray = new DoubleCollection { 2, 2 }, HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center };
                    ellipse.RenderTransformOrigin = new Point(0.5, 0.5);
                    var rotateTransform = new RotateTransform();
                    ellipse.RenderTransform = rotateTransform;
                    var doubleAnimation = new DoubleAnimation
                    {
                        From = 0,
                        To = 360,
                        Duration = TimeSpan.FromSeconds(1),
                        RepeatBehavior = RepeatBehavior.Forever
                    };
                    rotateTransform.BeginAnimation(RotateTransform.AngleProperty, doubleAnimation);
                    stack.Children.Add(ellipse);

                    // Textbox "Rendering.." unter dem Ring
                    var label = new System.Windows.Controls.Label { Content = "Rendering läuft...", HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center, Padding = new Thickness(0, 150, 0, 0), FontSize = 64 };
                    stack.Children.Add(label);
                    Panel.SetZIndex(stack, int.MaxValue);
                    BaseGrid.Children.Add(stack);
                }
            }
            else
            {
                IsLoading = false;
                if (_loadingScreen != null)
                {
                    BaseGrid.Children.Remove(_loadingScreen);
                    _loadingScreen = null;
                }
                // Suche nach dem Element mit dem Namen "LoadingIndicator".
                var loadingDecorator = LogicalTreeHelper.FindLogicalNode(BaseGrid, "LoadingIndicator") as System.Windows.Controls.Grid;
                if (loadingDecorator != null)
                {
                    BaseGrid.Children.Remove(loadingDecorator);
                }
            }
        }
        public void AddOrUpdateBackground() // Implementieren der Vorlagenhintergründe (Bild, Clip)
        {
            var settings = BaseTemplate.Background;
            var uri = settings.Pfad;
            // A missing or unset path leaves any current background in place.
            if (string.IsNullOrWhiteSpace(uri) || !File.Exists(uri))
            {
                return;
            }

            // Falls existent: Entferne vorhandenes Background-Element (Image oder MediaElement)...
            var existing = LogicalTreeHelper.FindLogicalNode(BaseGrid, "Background");
            if (existing != null)
            {
                // Hier wird nur das UI-Element entfernt
                BaseGrid.Children.Remove(existing as System.Windows.UIElement);
            }

            System.Windows.UIElement bgElement = null;

            switch (settings.Modus)
            {
                case BackgroundModus.Bild:
                    var image = new System.Windows.Controls.Image
                    {
                        Width = ParentWidth,
                        Height = ParentHeight,
                        Margin = new Thickness(0, 0, 0, 0),
                        Stretch = Stretch.Fill,
                        Source = new BitmapImage(new Uri(settings.Pfad)),
                        Visibility = System.Windows.Visibility.Visible,
                        Name = "Background"
                    };
                    bgElement = image;
                    break;
                case BackgroundModus.Film:
                    // MediaElement erzeugen.
                    var mediaElement = new MediaElement
                    {
                        Width = ParentWidth,
                        Height = ParentHeight,
                        Stretch = Stretch.Fill,
                        Source = new Uri(settings.Pfad),
                        // Name so, dass es in FindName gefunden wird
                        Name = "Background",
                    };
                    mediaElement.MediaEnded += Media_MediaEnded;

                    // Ton abschalten, falls gewünscht.
                    if (!settings.Sound)
                    {
                        mediaElement.Volume = 0;
                        mediaElement.IsMuted = true;
                    }
                    bgElement = mediaElement;
                    // Die Wiedergabe beginnt automatisch, sobald der Wert gesetzt ist.
                    break;
            }
            if (bgElement != null)
            {
                BaseGrid.Children.Add(bgElement);
                // A Z index of -1000 keeps the background behind all template elements.
                Panel.SetZIndex(bgElement, -1000);
            }
        }

        /// <summary>
        /// Rewinding to zero on MediaEnded loops the video. Without Repeated it stays on its last
        /// frame.
        /// </summary>
        private void Media_MediaEnded(object sender, RoutedEventArgs e)
        {
            MediaElement mediaElement = sender as MediaElement;
            if (this.BaseTemplate.Background.Repeated)
            {
                mediaElement.Position = new TimeSpan(0, 0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Entferne Webcam (Quelle)
        /// </summary>
        /// <param name="identifier"></param>
        private void RemoveWebcam(string identifier)
        {
            if (Webcams.TryGetValue(identifier, out var wd))
            {
                // SignalToStop ends the capture loop at once; the blocking Stop, which frees the
                // device, runs in the background, since the capture thread may be waiting on this
                // thread. The source is forgotten right away, and frames still in flight find no
                // entry in Source_NewFrame and are ignored.
                wd.Image.Source = null;
                wd.Source.SignalToStop();
                Webcams.TryRemove(identifier, out _);
                Task.Run(() => wd.Source.Stop());
            }
        }

        /// <summary>
        /// Stoppt alle Webcams parallel für schnellere Performance
        /// </summary>
        private void StopAllWebcamsParallel()
        {
            // Stop is run for all sources at once and this call blocks until every stop has
            // returned, so the total wait is the slowest camera rather than the sum.
            var tasks = Webcams.Values.Select(w => Task.Run(() => w.Source.Stop())).ToArray();
            Task.WaitAll(tasks);
        }

        // Angepasste UpdateWebcam-Methode, um nichtdestruktiv zu aktualisieren:
        private void UpdateWebcam(WebcamTemplate template, System.Windows.Controls.Image image, string moniker, int resolution = -1)
        {
            // Webcam entries are keyed by the Image element's name, which must match the
            // identifier used in WebcamCache and the display-to-print mapping.
            string ident = image.Name;
            RemoveWebcam(ident);

            // Zeige Lade-Animation sofort an
            ShowLoadingPlaceholder(image, "Kamera wird geladen...");

            // Initialisierung der Webcam im Hintergrund-Thread um UI nicht zu blockieren
            Task.Run(() => InitializeWebcamAsync(template, image, moniker, resolution, ident));
        }

        /// <summary>
        /// Initialisiert Webcam im Hintergrund-Thread
        /// </summary>
        private async Task InitializeWebcamAsync(WebcamTemplate template, System.Windows.Controls.Image image, string moniker, int resolution, string ident)
        {
            try
            {
                // Verzögerung für Kamera-Release von vorheriger Verwendung
                await Task.Delay(300);

                // Verfügbare Geräte abrufen (kann blockierend sein)
                var devices = WebcamCapture.GetVideoDevices(false);
                if (devices == null || devices.Count == 0)
                {
                    image.Dispatcher.Invoke(() => ShowNoCameraPlaceholder(image, "Keine Kamera gefunden"));
                    return;
                }

                // Einstellungen abrufen
                var cameraSettings = GeneralOptions.Current?.CameraSettings;
                // The configured CameraIndex applies to every webcam element, so the template
                // moniker is not used to pick the device. An index past the device list falls back
                // to 0.
                int deviceIndex = cameraSettings?.CameraIndex ?? 0;                // Stelle sicher, dass deviceIndex gültig ist
                if (deviceIndex >= devices.Count)
                {
                    deviceIndex = 0;
                }

                // Hole verfügbare Auflösungen für diese Kamera
                var resolutions = WebcamCapture.GetResolutions(deviceIndex, false);

                // UI-Thread: WebcamCapture-Objekt erstellen und konfigurieren
                await image.Dispatcher.InvokeAsync(() =>
                {
                    // Ein geschlossenes Design startet keine Kamera mehr
                    if (_disposed)
                        return;
                    try
                    {
                        var source = new WebcamCapture(deviceIndex);
                          // Setze Auflösung
                        if (cameraSettings?.UseHighResolutionPreview == true &&
                            cameraSettings?.PreferredWidth > 0 &&
                            cameraSettings?.PreferredHeight > 0)
                        {
                            // Verwende die explizit konfigurierten High-Resolution Einstellungen
                            source.SetResolution(cameraSettings.PreferredWidth, cameraSettings.PreferredHeight);
                        }
                        else if (resolutions.Count > 0)
                        {
                            var res = resolution < resolutions.Count && resolution >= 0
                                ? resolutions[resolution]
                                : resolutions[resolutions.Count - 1];
                            source.SetResolution(res.Width, res.Height);
                        }

                        int rotation = template.Rotation;

                        // CPU-Overload abwenden: Frame-Skipping verwenden wenn beschäftigt
                        source.SkipFramesIfBusy = true;

                        // Display options and rotation are captured once here. A later template
                        // change goes through UpdateWebcam, which builds a new source.
                        source.NewFrame += (object o, WebcamFrameEventArgs e) =>
                            Source_NewFrame(o, e, ident, GetOptions(), rotation, deviceIndex);

                        // Add throws if the identifier is already present, and the catch then
                        // shows the error placeholder.
                        ((IDictionary<string, WebcamData>)Webcams).Add(ident, new WebcamData()
                        {
                            Image = image,
                            Source = source,
                            Bitmap = WPFExtension.CreateWriteableBitmap(640, 480),
                            Template = template
                        });

                        source.Start(cameraSettings);
                    }
                    catch (Exception ex)
                    {
                        ShowNoCameraPlaceholder(image, "Kamera-Fehler");
                    }
                });
            }
            catch (Exception ex)
            {
                image.Dispatcher.Invoke(() => ShowNoCameraPlaceholder(image, "Kamera-Fehler"));
            }
        }

        /// <summary>
        /// Zeigt Lade-Animation während Kamera initialisiert wird
        /// </summary>
        private void ShowLoadingPlaceholder(System.Windows.Controls.Image image, string message)
        {
            try
            {
                int width = 320;
                int height = 240;

                // Erstelle ein graues Bild mit Ladetext
                using var bmp = new Bitmap(width, height);
                using (var graphics = Graphics.FromImage(bmp))
                {
                    // Hintergrund - dunkelgrau
                    graphics.Clear(Color.FromArgb(40, 40, 40));

                    // Text zeichnen
                    using (var font = new System.Drawing.Font("Segoe UI", 14, System.Drawing.FontStyle.Regular))
                    using (var brush = new SolidBrush(Color.White))
                    {
                        var format = new StringFormat
                        {
                            Alignment = StringAlignment.Center,
                            LineAlignment = StringAlignment.Center
                        };
                        graphics.DrawString(message, font, brush,
                            new RectangleF(10, 10, width - 20, height - 20), format);
                    }

                    // Dots-Animation für "im Laden"
                    using (var dotBrush = new SolidBrush(Color.LightGray))
                    {
                        int dotY = height / 2 + 30;
                        for (int i = 0; i < 3; i++)
                        {
                            graphics.FillEllipse(dotBrush, width / 2 - 30 + i * 20, dotY, 10, 10);
                        }
                    }
                }

                // Zu UI-Thread dispatchen - update OHNE bmp.Dispose() bis nach Nutzung
                IntPtr hBitmap = bmp.GetHbitmap();
                try
                {
                    var bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                        hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    image.Source = bitmapSource;
                }
                finally
                {
                    DeleteObject(hBitmap);
                }
            }
            catch (Exception ex)
            {
                // Fallback bei Fehler
            }
        }

        /// <summary>
        /// Zeigt einen Platzhalter an, wenn keine Kamera gefunden wird
        /// </summary>
        private void ShowNoCameraPlaceholder(System.Windows.Controls.Image image, string message)
        {
            try
            {
                // Erstelle ein einfaches Placeholder-Bild
                int width = 320;
                int height = 240;

                using var bmp = new Bitmap(width, height);
                using (var graphics = Graphics.FromImage(bmp))
                {
                    // Hintergrund - dunkelgrau
                    graphics.Clear(Color.FromArgb(50, 50, 50));

                    // Roten Rahmen zeichnen
                    using (var pen = new System.Drawing.Pen(Color.Red, 3))
                    {
                        graphics.DrawRectangle(pen, 1, 1, width - 3, height - 3);
                    }

                    // Text zeichnen
                    using (var font = new System.Drawing.Font("Segoe UI", 12, System.Drawing.FontStyle.Bold))
                    using (var brush = new SolidBrush(Color.White))
                    {
                        var format = new StringFormat
                        {
                            Alignment = StringAlignment.Center,
                            LineAlignment = StringAlignment.Center
                        };
                        graphics.DrawString(message, font, brush,
                            new RectangleF(10, 10, width - 20, height - 20), format);
                    }

                    // Ein rotes X in die Mitte
                    using (var xPen = new System.Drawing.Pen(Color.Red, 4))
                    {
                        int centerX = width / 2;
                        int centerY = height / 2 - 30;
                        graphics.DrawLine(xPen, centerX - 20, centerY - 20, centerX + 20, centerY + 20);
                        graphics.DrawLine(xPen, centerX + 20, centerY - 20, centerX - 20, centerY + 20);
                    }
                }

                // Konvertiere Bitmap zu ImageSource
                IntPtr hBitmap = bmp.GetHbitmap();
                // The placeholder is built on the calling thread and assigned through the
                // dispatcher. Callers on the UI thread are handled, since Invoke then runs
                // directly.
                BitmapSource bitmapSource;
                try
                {
                    bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                        hBitmap,
                        IntPtr.Zero,
                        Int32Rect.Empty,
                        BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    DeleteObject(hBitmap);
                }
                // Update am UI-Thread wenn nötig
                image.Dispatcher.Invoke(() =>
                {
                    image.Source = bitmapSource;
                });
            }
            catch (Exception ex)
            {                // Fallback: Wenn Placeholder auch nicht funktioniert
            }
        }

        private void Source_NewFrame(object sender, WebcamFrameEventArgs eventArgs, string identifier, DisplayOptions options, int rotation, int deviceIndex)
        {
            // Set during Update, so frames arriving mid-rebuild are dropped.
            if (this._ignoreNewFrame) // _ignoreNewFrame check
                return;

            if (Webcams.TryGetValue(identifier, out var wd))
            {
                // The event frame is cloned once and a further clone goes into WebcamCache
                // unrotated, so capture and print code see the raw orientation. Rotate copies the
                // first clone for the on-screen preview, and that clone is then disposed.
                var bmp = (Bitmap)eventArgs.Frame.Clone();
                WebcamCache[identifier] = (Bitmap)bmp.Clone();
                using (var frame = bmp) bmp = frame.Rotate(rotation);

                // Live Preview aktualisieren
                WPFExtension.InvokeIfRequired(wd.Image, () =>
                {
                    // Bis zum ersten Bild zeigt das Image den Lade-Platzhalter
                    if (wd.Image.Source != wd.Bitmap)
                        wd.Image.Source = wd.Bitmap;

                    // update WriteableBitmap
                    if (bmp.Width != wd.Bitmap.PixelWidth || bmp.Height != wd.Bitmap.PixelHeight || bmp.PixelFormat.Convert() != wd.Bitmap.Format)
                    {
                        var palette = new List<System.Windows.Media.Color>();
                        foreach (var color in bmp.Palette.Entries)
                        {
                            palette.Add(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
                        }
                        BitmapPalette pal;
                        if (palette.Count <= 0)
                        {
                            pal = new BitmapPalette(Enumerable.Range(0, 256).Select(c => System.Windows.Media.Color.FromRgb((byte)c, (byte)c, (byte)c)).ToList());
                        }
                        else
                        {
                            pal = new BitmapPalette(palette);
                        }
                        wd.Bitmap = new WriteableBitmap(
                            bmp.Width,
                            bmp.Height,
                            bmp.HorizontalResolution,
                            bmp.VerticalResolution,
                            bmp.PixelFormat.Convert(),
                            pal);
                        wd.Image.Source = wd.Bitmap;
                    }

                    // Set pixels
                    wd.Bitmap.WriteBitmap(bmp);

                    // Set image size
                    if (wd.Template.SizingOptions == ImageSizingOptions.Absolute && wd.Template.Size.Width > 0 && wd.Template.Size.Height > 0)
                    {
                        double desiredWidth = wd.Template.Size.Width * options.Scale;
                        double desiredHeight = wd.Template.Size.Height * options.Scale;

                        if (options.ConvertMMToPX)
                        {
                            desiredWidth = Definitions.mmToPx(wd.Template.Size.Width) * options.Scale;
                            desiredHeight = Definitions.mmToPx(wd.Template.Size.Height) * options.Scale;
                        }
                        // The size is only assigned when it changes, which avoids a layout pass on
                        // every frame.
                        if (wd.Image.Width != desiredWidth || wd.Image.Height != desiredHeight)
                        {
                            wd.Image.Width = desiredWidth;
                            wd.Image.Height = desiredHeight;
                        }
                    }
                    else
                    {
                        // Automatische Skalierung basierend auf Template-Scale
                        float scale = wd.Template.Scale;
                        if (options.ConvertMMToPX)
                        {
                            float ratio = (float)bmp.HorizontalResolution / options.ToDPI;
                            scale /= ratio;
                        }

                        Size res = ImageExtensions.Scale(bmp.Width, bmp.Height, scale * options.Scale);
                        if (wd.Image.Width != res.Width || wd.Image.Height != res.Height)
                        {
                            wd.Image.Width = res.Width;
                            wd.Image.Height = res.Height;
                        }
                    }
                });

                // Bitmap wird nach der Nutzung freigegeben. Die gecachende Kopie bleibt erhalten.
                bmp.Dispose();
            }
        }
    }
}
