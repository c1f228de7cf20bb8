using ElveZo.Libraries;
using ElveZo.Models;
using ElveZo.Templates;
using ElveZo.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace ElveZo
{
    /// <summary>
    /// Das Kiosk-Fenster: Startseite mit dem Karussell der Designs, das gewählte Design, der Bildschirmschoner
    /// und die Anmeldung zur Konfiguration.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Reports the tick count of the last keyboard or mouse input anywhere in the session, not
        /// just in this window.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        private GeneralOptions _options;
        private List<DesignTemplate> _designs = new List<DesignTemplate>();
        private int _currentDesign;
        private double _carouselAngle;
        private TemplateControl _templateControl;
        private DesignTemplate _shownDesign;
        private ScreenSaver _screenSaver;
        private bool _idleHandled;
        private uint _lastInputTime;
        /// <summary>
        /// Idle time is only checked once per second, so the screen saver can start up to about a
        /// second late.
        /// </summary>
        private readonly DispatcherTimer _idleTimer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };

        public MainWindow()
        {
            InitializeComponent();
            _options = GeneralOptions.Current;
            // The carousel's design list is read here and again when the configuration form
            // closes.
            _designs = DesignTemplate.LoadFromDirectory().ToList();
            BuildHome();

            _idleTimer.Tick += IdleTimer_Tick;
            _idleTimer.Start();
        }

        #region Home

        private int DisplayWidth => _options.DisplayWidth;
        private int DisplayHeight => _options.DisplayHeight;

        /// <summary>
        /// Baut die Startseite aus den Einstellungen und den gespeicherten Designs neu auf.
        /// </summary>
        private void BuildHome()
        {
            ContentGrid.Width = DisplayWidth;
            ContentGrid.Height = DisplayHeight;

            MainBackgroundImage.Source = _options.ShowMainBackground ? LoadImage(_options.MainBackground) : null;

            BuildCarousel();
            BuildSliderButton(PreviousButtonHost, _options.PreviousButtonTemplate, "<", HorizontalAlignment.Left, -1);
            BuildSliderButton(NextButtonHost, _options.NextButtonTemplate, ">", HorizontalAlignment.Right, 1);
            BuildTicker();
        }

        private static ImageSource LoadImage(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
                return null;

            try
            {
                return ImageExtensions.FromByteArray(File.ReadAllBytes(path)).ToWPFImage();
            }
            catch (Exception ex)
            {
                Logger.LogError("Bild konnte nicht geladen werden: " + path, ex);
                return null;
            }
        }

        /// <summary>
        /// Jedes Design als Tafel mit seinem Vorschaubild auf einem Kreis, gesehen durch die Karussell-Kamera.
        /// </summary>
        private void BuildCarousel()
        {
            CarouselModels.Children.Clear();
            int count = _designs.Count;
            // The circle is sized so each panel gets about 1.8 units of arc. 5 designs give 5 ×
            // 1.8 / 2π ≈ 1.43, raised to 1.5; 10 designs give ≈ 2.86. A single design sits at the
            // centre with radius 0.
            double radius = count <= 1 ? 0 : Math.Max(1.5, count * 1.8 / (2 * Math.PI));

            for (int i = 0; i < count; i++)
            {
                var image = LoadImage(_designs[i].PreviewImage);
                Brush brush = image != null ? new ImageBrush(image) : new SolidColorBrush(Colors.DimGray);
                double height = 1.2;
                // Every panel is 1.2 high and keeps its preview's aspect ratio. A 1920×1080
                // preview gives a width of 1.2 × 1920 / 1080 ≈ 2.13. Without a preview the width
                // is 1.6.
                double width = image != null && image.Height > 0 ? height * image.Width / image.Height : 1.6;

                var mesh = new MeshGeometry3D()
                {
                    Positions = new Point3DCollection(new[] { new Point3D(-width / 2, -height / 2, 0), new Point3D(width / 2, -height / 2, 0), new Point3D(width / 2, height / 2, 0), new Point3D(-width / 2, height / 2, 0) }),
                    TriangleIndices = new Int32Collection(new[] { 0, 1, 2, 0, 2, 3 }),
                    TextureCoordinates = new PointCollection(new[] { new Point(0, 1), new Point(1, 1), new Point(1, 0), new Point(0, 0) })
                };
                var transform = new Transform3DGroup();
                // The translation must come before the rotation: it pushes the panel out to the
                // rim, and the rotation then places it at 360·i/count degrees around Y.
                transform.Children.Add(new TranslateTransform3D(0, 0, radius));
                transform.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), 360.0 * i / count)));
                // BackMaterial keeps panels turned away from the camera visible instead of
                // invisible.
                CarouselModels.Children.Add(new GeometryModel3D(mesh, new DiffuseMaterial(brush)) { BackMaterial = new DiffuseMaterial(brush), Transform = transform });
            }

            // The camera sits CarouselCameraDistance in front of the front panel and
            // CarouselCameraY above it. Its look direction aims at (0, 0, radius), the centre of
            // the front panel.
            CarouselCamera.Position = new Point3D(0, _options.CarouselCameraY, radius + _options.CarouselCameraDistance);
            CarouselCamera.LookDirection = new Vector3D(0, -_options.CarouselCameraY, -_options.CarouselCameraDistance);

            // The index is clamped because the list can shrink, for example after a reload with
            // fewer designs.
            _currentDesign = count == 0 ? 0 : Math.Min(_currentDesign, count - 1);
            // Panel i sits at +360·i/count, so rotating by the negative angle brings the current
            // design to the front.
            _carouselAngle = count == 0 ? 0 : -360.0 * _currentDesign / count;
            // Removing the running animation is required, since an active animation would override
            // the Angle set next.
            CarouselRotation.BeginAnimation(AxisAngleRotation3D.AngleProperty, null);
            CarouselRotation.Angle = _carouselAngle;
            UpdateTemplateName();
        }

        private void UpdateTemplateName()
        {
            TemplateNameText.Text = _options.ShowTemplateNames && _designs.Count > 0 ? _designs[_currentDesign].Name : string.Empty;
        }

        private void TurnCarousel(int direction)
        {
            if (_designs.Count == 0) return;

            // The double modulo keeps the index in 0..count-1 when going backwards. With 5
            // designs, (0 - 1) % 5 = -1 becomes (-1 + 5) % 5 = 4.
            _currentDesign = ((_currentDesign + direction) % _designs.Count + _designs.Count) % _designs.Count;
            // The angle accumulates without wrapping, so each turn animates one step in the
            // pressed direction. Wrapping at 360 would spin the long way round.
            _carouselAngle -= direction * 360.0 / _designs.Count;
            // With only a target value, the animation starts from the current animated angle, so
            // quick repeated clicks continue smoothly.
            CarouselRotation.BeginAnimation(AxisAngleRotation3D.AngleProperty, new DoubleAnimation(_carouselAngle, TimeSpan.FromMilliseconds(400)));
            UpdateTemplateName();
        }

        /// <summary>
        /// Der Knopf aus der Vorlage der Konfiguration ("Bild auf Knopf anzeigen?"), sonst ein einfacher Knopf.
        /// </summary>
        private void BuildSliderButton(Grid host, ImageTemplate template, string text, HorizontalAlignment alignment, int direction)
        {
            host.Children.Clear();
            // Anything that is not a FrameworkElement, including null, falls back to the plain
            // button.
            UIElement element = template != null && template.Show ? template.Display(new DisplayOptions()) : null;
            if (element is FrameworkElement image)
            {
                // A template image is placed top-left in its host. The alignment parameter applies
                // only to the fallback button.
                image.HorizontalAlignment = HorizontalAlignment.Left;
                image.VerticalAlignment = VerticalAlignment.Top;
                image.MouseLeftButtonUp += (s, e) => TurnCarousel(direction);
                host.Children.Add(image);
            }
            else
            {
                var button = new Button() { Content = text, FontSize = 60, Width = 120, Height = 120, Margin = new Thickness(40), HorizontalAlignment = alignment, VerticalAlignment = VerticalAlignment.Center };
                button.Click += (s, e) => TurnCarousel(direction);
                host.Children.Add(button);
            }
        }

        /// <summary>
        /// Laufschrift am unteren Rand der Startseite.
        /// </summary>
        private void BuildTicker()
        {
            // Missing settings behave like default settings.
            var settings = _options.HomepageScrollText ?? new HomepageScrollTextSettings();
            // The old scroll is stopped first, so a ticker that is hidden or rebuilt leaves no
            // animation running.
            TickerText.BeginAnimation(Canvas.LeftProperty, null);
            if (!settings.Enabled || string.IsNullOrWhiteSpace(settings.Text))
            {
                TickerCanvas.Visibility = Visibility.Collapsed;
                return;
            }

            Color background = Color.FromArgb(settings.BackgroundColor.A, settings.BackgroundColor.R, settings.BackgroundColor.G, settings.BackgroundColor.B);
            TickerCanvas.Visibility = Visibility.Visible;
            TickerCanvas.Width = DisplayWidth;
            TickerCanvas.Height = settings.Height;
            // Wie in der Vorschau der Startseiten-Einstellungen: der Verlauf (mit weißer Schrift) vor der Transparenz
            if (settings.UseGradientStyle)
                TickerCanvas.Background = new LinearGradientBrush(Color.FromRgb(102, 126, 234), Color.FromRgb(118, 75, 162), 0);
            else if (settings.TransparentBackground)
                TickerCanvas.Background = Brushes.Transparent;
            else
                TickerCanvas.Background = new SolidColorBrush(background);

            // Line breaks become three spaces, so the text stays on one line.
            TickerText.Text = settings.Text.Replace("\r", string.Empty).Replace("\n", "   ");
            TickerText.FontFamily = new FontFamily(settings.FontFamily);
            TickerText.FontSize = settings.FontSize;
            TickerText.FontWeight = settings.Bold ? FontWeights.Bold : FontWeights.Normal;
            TickerText.FontStyle = settings.Italic ? FontStyles.Italic : FontStyles.Normal;
            TickerText.Foreground = settings.UseGradientStyle ? Brushes.White : new SolidColorBrush(Color.FromArgb(settings.FontColor.A, settings.FontColor.R, settings.FontColor.G, settings.FontColor.B));
            // Measuring with unlimited space gives the unwrapped text width before layout has run,
            // which the centring and animation below rely on.
            TickerText.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Canvas.SetTop(TickerText, (settings.Height - TickerText.DesiredSize.Height) / 2);

            double distance = DisplayWidth + TickerText.DesiredSize.Width;
            // The text runs from the right edge until it has fully left on the left side, at
            // ScrollSpeed pixels per second with a minimum of 10. At 1920 + 880 = 2800 px and
            // speed 200 a pass takes 14 s.
            var animation = new DoubleAnimation(DisplayWidth, -TickerText.DesiredSize.Width, TimeSpan.FromSeconds(distance / Math.Max(10, settings.ScrollSpeed)))
            {
                RepeatBehavior = RepeatBehavior.Forever
            };
            TickerText.BeginAnimation(Canvas.LeftProperty, animation);
        }

        private void Carousel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ShowFrontDesign();
        }

        private void ShowFrontDesign()
        {
            if (_designs.Count > 0)
                ShowDesign(_designs[_currentDesign]);
        }

        #endregion

        #region Design

        /// <summary>
        /// Zeigt das Design im Fenster. Es lebt immer nur eine TemplateControl; sie erhält eine eigene Kopie des Designs.
        /// </summary>
        private void ShowDesign(DesignTemplate design)
        {
            // The old control is closed first. The webcam cache survives only when the same
            // design, by Identifier, is shown again.
            CloseDesign();
            if (_shownDesign?.Identifier != design.Identifier)
            {
                TemplateControl.WebcamCache.Clear();
            }
            _shownDesign = design;
            // The control gets a copy, so anything it changes never reaches the carousel's list
            // entry.
            _templateControl = new TemplateControl(design.Copy(), DisplayWidth, DisplayHeight);
            DesignHost.Children.Add(_templateControl);
            HomeGrid.Visibility = Visibility.Collapsed;
        }

        private void CloseDesign()
        {
            if (_templateControl != null)
            {
                DesignHost.Children.Remove(_templateControl);
                // Disposing here frees the design's webcams before another screen opens them.
                _templateControl.Dispose();
                _templateControl = null;
            }
            HomeGrid.Visibility = Visibility.Visible;
        }

        private void ShowHome()
        {
            CloseDesign();
            // Clearing _shownDesign makes the next ShowDesign count as a switch, which clears the
            // webcam cache.
            _shownDesign = null;
        }

        #endregion

        #region Screen saver

        /// <summary>
        /// Zeitpunkt der letzten Eingabe (Environment.TickCount); ohne Auskunft gilt jetzt als Eingabe.
        /// </summary>
        private uint GetLastInputTime()
        {
            var info = new LASTINPUTINFO();
            // cbSize must be set before the call, or GetLastInputInfo fails.
            info.cbSize = (uint)Marshal.SizeOf(info);
            // If the call fails, every tick sees a new time, so idle is never reached and the
            // screen saver never starts.
            return GetLastInputInfo(ref info) ? info.dwTime : (uint)Environment.TickCount;
        }

        /// <summary>
        /// Nach IdleTime Sekunden ohne Eingabe: zurück zur Startseite und, wenn eingeschaltet, den Bildschirmschoner zeigen
        /// bis zur nächsten Eingabe.
        /// </summary>
        private void IdleTimer_Tick(object sender, EventArgs e)
        {
            // Eine Eingabe seit dem letzten Tick, auch wenn der Tick verspätet kommt
            uint lastInput = GetLastInputTime();
            // Unsigned subtraction gives the right elapsed time even after Environment.TickCount
            // wraps around.
            uint idle = (uint)Environment.TickCount - lastInput;
            // Any new input, including the very first tick, re-arms the idle handling and removes
            // the screen saver.
            if (lastInput != _lastInputTime)
            {
                _lastInputTime = lastInput;
                _idleHandled = false;
                HideScreenSaver();
                return;
            }

            var options = _options.ScreenSaver;
            // Idle handling runs once per idle period, and never while login or configuration is
            // open.
            if (_idleHandled || options == null || options.IdleTime <= 0 || LoginOverlay.IsVisible || ConfigOverlay.IsVisible)
                return;

            // IdleTime is in seconds; 300 means 300000 ms. The long multiplication avoids int
            // overflow for large values.
            if (idle >= options.IdleTime * 1000L)
            {
                // The flag is set before the screen saver is created, so a failure is logged once
                // and not retried every second.
                _idleHandled = true;
                ShowHome();
                if (options.Show)
                {
                    try
                    {
                        _screenSaver = new ScreenSaver(options, DisplayWidth, DisplayHeight);
                        ScreenSaverHost.Children.Add(_screenSaver);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError("Bildschirmschoner konnte nicht angezeigt werden", ex);
                    }
                }
            }
        }

        private void HideScreenSaver()
        {
            if (_screenSaver != null)
            {
                ScreenSaverHost.Children.Remove(_screenSaver);
                _screenSaver.Dispose();
                _screenSaver = null;
            }
        }

        #endregion

        #region Login and configuration

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While login or configuration is open, both Escape and Enter are left alone.
            bool overlayOpen = LoginOverlay.IsVisible || ConfigOverlay.IsVisible;
            if (e.Key == Key.Escape && !overlayOpen)
            {
                e.Handled = true;
                OpenLogin();
            }
            else if (e.Key == Key.Enter && !overlayOpen && _templateControl == null && LicenseHost.Children.Count == 0)
            {
                e.Handled = true;
                ShowFrontDesign();
            }
        }

        private void OpenLogin()
        {
            LoginOverlay.Visibility = Visibility.Visible;
            // The overlay covers the kiosk for as long as the modal login dialog is open.
            bool loggedIn = new LoginDialog() { Owner = this }.ShowDialog() == true;
            LoginOverlay.Visibility = Visibility.Collapsed;
            if (loggedIn)
            {
                ConfigBackdrop.Visibility = Visibility.Visible;
                ConfigMenu.Visibility = Visibility.Visible;
                ConfigOverlay.Visibility = Visibility.Visible;
            }
        }

        private void BtnKonfiguration_Click(object sender, RoutedEventArgs e)
        {
            // Das Overlay bleibt (es hält Enter vom Kiosk fern), lässt aber die Live-Anzeige durchscheinen
            ConfigBackdrop.Visibility = Visibility.Collapsed;
            ConfigMenu.Visibility = Visibility.Collapsed;
            var konfiguration = new Konfiguration(this);
            // Das Kiosk-Fenster ist Besitzer der Konfiguration: sie bleibt davor, was sie öffnet, kommt nach vorn
            var owner = new System.Windows.Forms.NativeWindow();
            owner.AssignHandle(new System.Windows.Interop.WindowInteropHelper(this).Handle);
            konfiguration.FormClosed += (s, args) =>
            {
                owner.ReleaseHandle();
                ConfigOverlay.Visibility = Visibility.Collapsed;
                // Den gespeicherten Stand wieder anzeigen
                _designs = DesignTemplate.LoadFromDirectory().ToList();
                ShowHome();
                UpdateGeneralOptions(GeneralOptions.Current);
            };
            konfiguration.Show(owner);
        }

        private void BtnHomepageConfig_Click(object sender, RoutedEventArgs e)
        {
            var panel = new HomepageConfigPanel();
            panel.Initialize(GeneralOptions.Current);
            EventHandler close = (s, args) =>
            {
                ConfigPanelHost.Children.Remove(panel);
                ConfigMenu.Visibility = Visibility.Visible;
            };
            // Save runs both handlers in the order they were added: the panel is removed before
            // the home page is rebuilt. Cancel only closes.
            panel.SaveClicked += close;
            panel.SaveClicked += (s, args) => UpdateGeneralOptions(GeneralOptions.Current);
            panel.CancelClicked += close;
            ConfigMenu.Visibility = Visibility.Collapsed;
            ConfigPanelHost.Children.Add(panel);
        }

        /// <summary>
        /// Der Kamera-Bildschirm öffnet die Kamera selbst: das angezeigte Design gibt seine Webcams frei und wird danach
        /// mit den neuen Kameraeinstellungen wieder gezeigt.
        /// </summary>
        private void BtnCameraSettings_Click(object sender, RoutedEventArgs e)
        {
            var design = _shownDesign;
            // The design is closed before the overlay opens so its webcams are free for the camera
            // screen.
            CloseDesign();
            var overlay = new CameraSettingsOverlay(GeneralOptions.Current);
            overlay.OnClose += (s, args) =>
            {
                ((Grid)Content).Children.Remove(overlay);
                UpdateGeneralOptions(GeneralOptions.Current);
                if (design != null)
                    ShowDesign(design);
            };
            ((Grid)Content).Children.Add(overlay);
        }

        private void BtnPrinterInfo_Click(object sender, RoutedEventArgs e)
        {
            // Without a shown design the first design's printer is used. With no designs at all
            // the printer is null.
            string printer = (_shownDesign ?? _designs.FirstOrDefault())?.Printer;
            new PrinterInfoDialog(PrinterStatusHelper.GetPrinterStatus(printer)) { Owner = this }.ShowDialog();
        }

        private void BtnCloseConfig_Click(object sender, RoutedEventArgs e)
        {
            ConfigOverlay.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region Konfiguration

        /// <summary>
        /// Zeigt das bearbeitete Design live (oder die Startseite, wenn keines gewählt ist) und übernimmt die Einstellungen,
        /// die das Formular bearbeitet.
        /// </summary>
        public void ApplyConfiguration(DesignTemplate template, GeneralOptions options)
        {
            if (options != null)
            {
                // Only the fields the form edits are taken over; every other setting in _options
                // stays as it is.
                _options.MainBackground = options.MainBackground;
                _options.ShowMainBackground = options.ShowMainBackground;
                _options.ShowTemplateNames = options.ShowTemplateNames;
                _options.PreviousButtonTemplate = options.PreviousButtonTemplate;
                _options.NextButtonTemplate = options.NextButtonTemplate;
                _options.ScreenSaver = options.ScreenSaver;
                BuildHome();
            }

            // ShowDesign shows a copy, so later edits to template only appear after another call.
            if (template == null)
                ShowHome();
            else
                ShowDesign(template);
        }

        /// <summary>
        /// Übernimmt das gespeicherte Design ins Karussell, an die Stelle des Designs mit demselben Identifier.
        /// </summary>
        public void SaveTemplate(DesignTemplate template)
        {
            // A copy is stored, so later changes by the caller do not reach the carousel.
            var copy = template.Copy();
            int index = _designs.FindIndex(x => x.Identifier == template.Identifier);
            if (index >= 0)
                _designs[index] = copy;
            else
                _designs.Add(copy);
            // The rebuild keeps the current position, clamped to the new count.
            BuildCarousel();
        }

        /// <summary>
        /// Übernimmt die gespeicherten Einstellungen und baut die Startseite neu auf.
        /// </summary>
        public void UpdateGeneralOptions(GeneralOptions options)
        {
            _options = GeneralOptions.Load();
            _options.RefreshCache();
            BuildHome();
        }

        /// <summary>
        /// Prüft die Lizenz wie beim Start: ohne gültige oder mit abgelaufener Lizenz deckt LizenzAbgelaufen das Fenster ab.
        /// </summary>
        public void PrüfeLizenzFeatures()
        {
            var manager = App._manager;
            // Clearing first stops repeated checks from stacking license screens.
            LicenseHost.Children.Clear();
            // A missing manager counts as an invalid license.
            if (manager == null || !manager.IsValid || manager.HasExpired())
            {
                ShowHome();
                LicenseHost.Children.Add(new LizenzAbgelaufen((int)ActualWidth, (int)ActualHeight));
            }
        }

        #endregion
    }
}
