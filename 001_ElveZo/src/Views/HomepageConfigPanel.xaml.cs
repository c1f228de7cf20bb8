/*
 * A WPF panel edits the homepage carousel camera and background, a scrolling text banner and the
 * screensaver settings held in a GeneralOptions object. Initialize must run first. It stores the
 * options, picks or creates the scroll-text settings, and copies every value into the controls and
 * into private font and color fields while change handlers are muted. During editing, handlers
 * keep sliders and text boxes in step, clamp values and redraw a live banner preview; font and
 * colors come from Windows Forms dialogs and stay in the private fields. Nothing reaches the
 * options until save copies everything back, saves, refreshes and raises SaveClicked; cancel only
 * raises CancelClicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using Microsoft.Win32;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Resources;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Linq;
using ElveZo.Models;
using System.Drawing.Printing;
using System.Windows.Media.TextFormatting;
using System.Windows.Interop;
using System.Text.Json;

namespace ElveZo.Views
{
    /// <summary>
    /// Panel für Homepage Einstellungen (Carousel + Laufschrift)
    /// </summary>
    public partial class HomepageConfigPanel : UserControl
    {
        /// <summary>
        /// Raised only after BtnSave_Click has written and saved the options; the host decides what
        /// happens to the panel afterwards.
        /// </summary>
        public event EventHandler? SaveClicked;
        /// <summary>
        /// Raised without touching the options, because edits live only in controls and private
        /// fields until save.
        /// </summary>
        public event EventHandler? CancelClicked;

        /// <summary>
        /// Set by Initialize; the load and save paths dereference it with the null-forgiving
        /// operator, so Initialize must come before either.
        /// </summary>
        private GeneralOptions? _options;
        /// <summary>
        /// Either the options' own instance or a fresh one; a fresh one is attached to the options
        /// only at save.
        /// </summary>
        private HomepageScrollTextSettings? _scrollSettings;
        /// <summary>
        /// While true, change handlers return at once, so programmatic control updates do not
        /// trigger field rewrites or preview redraws.
        /// </summary>
        private bool _suppressEvents = false;

        // Font-Properties
        private string _fontFamily = "Arial";
        private float _fontSize = 24f;
        private bool _fontBold = false;
        private bool _fontItalic = false;
        /// <summary>
        /// The two colors are System.Drawing values because the Windows Forms color dialog produces
        /// them; they are converted to WPF colors per channel, including alpha, wherever they are
        /// shown.
        /// </summary>
        private System.Drawing.Color _fontColor = System.Drawing.Color.White;
        private System.Drawing.Color _backgroundColor = System.Drawing.Color.Black;

        public HomepageConfigPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Entry point for the host: keeps the options reference and fills the panel from it.
        /// </summary>
        public void Initialize(GeneralOptions options)
        {
            _options = options;
            // A missing scroll-text block is replaced by defaults so the loading code can read it
            // without null checks.
            _scrollSettings = options.HomepageScrollText ?? new HomepageScrollTextSettings();
            
            LoadSettings();
        }

        private void LoadSettings()
        {
            // Muted because setting IsChecked, Value and Text below raises the handlers; the
            // enable states and preview are refreshed explicitly at the end instead.
            _suppressEvents = true;

            // Carousel
            chkShowCarouselBackground.IsChecked = _options!.ShowMainBackground;
            txtCarouselBackground.Text = _options.MainBackground ?? "";
            sliderCarouselZoom.Value = _options.CarouselCameraDistance;
            sliderCarouselY.Value = _options.CarouselCameraY;

            // Scroll-Text
            chkScrollTextEnabled.IsChecked = _scrollSettings!.Enabled;
            txtScrollText.Text = _scrollSettings.Text ?? "";

            // Font-Properties aus Settings laden
            _fontFamily = _scrollSettings.FontFamily ?? "Arial";
            _fontSize = _scrollSettings.FontSize;
            _fontBold = _scrollSettings.Bold;
            _fontItalic = _scrollSettings.Italic;
            UpdateFontPreview();

            // Color-Properties aus Settings laden
            _fontColor = _scrollSettings.FontColor;
            _backgroundColor = _scrollSettings.BackgroundColor;
            UpdateColorPreviews();

            chkTransparentBackground.IsChecked = _scrollSettings.TransparentBackground;
            chkUseGradientStyle.IsChecked = _scrollSettings.UseGradientStyle;
            sliderSpeed.Value = _scrollSettings.ScrollSpeed;
            txtSpeed.Text = _scrollSettings.ScrollSpeed.ToString();
            sliderHeight.Value = _scrollSettings.Height;
            txtHeight.Text = _scrollSettings.Height.ToString();

            // Screensaver laden
            LoadScreensaverSettings();

            // Called directly because the muted checkbox handlers did not run during loading.
            UpdateScrollTextSettingsEnabled();
            UpdateScreensaverSettingsEnabled();
            UpdatePreview();

            _suppressEvents = false;
        }

        /// <summary>
        /// Fills the screensaver controls, treating missing screensaver options as disabled with no
        /// video.
        /// </summary>
        private void LoadScreensaverSettings()
        {
            var screensaverOptions = _options!.ScreenSaver;
            chkScreensaverEnabled.IsChecked = screensaverOptions?.Show ?? false;

            // The box shows only the file name, while the full path goes into the ToolTip; save
            // reads the path back from there.
            txtScreensaverVideo.Text = !string.IsNullOrWhiteSpace(screensaverOptions?.Pfad) 
                ? System.IO.Path.GetFileName(screensaverOptions.Pfad) 
                : "";
            txtScreensaverVideo.ToolTip = screensaverOptions?.Pfad;

            // IdleTime ist in Sekunden gespeichert, angezeigt werden Minuten
            int idleTimeSeconds = screensaverOptions?.IdleTime ?? 60;
            if (idleTimeSeconds < 60) idleTimeSeconds = 60;  // Minimum 1 Minute
            // Integer division truncates, so 150 stored seconds show as 2 minutes and would be
            // saved back as 120; values under 60, including 0, show as 1.
            txtScreensaverIdleTime.Text = (idleTimeSeconds / 60).ToString();
        }

        /// <summary>
        /// The null checks cover calls made while InitializeComponent is still connecting named
        /// elements and later ones are not yet assigned.
        /// </summary>
        private void UpdateScreensaverSettingsEnabled()
        {
            if (chkScreensaverEnabled == null || pnlScreensaverSettings == null) return;

            bool enabled = chkScreensaverEnabled.IsChecked ?? false;
            pnlScreensaverSettings.IsEnabled = enabled;
            pnlScreensaverSettings.Opacity = enabled ? 1.0 : 0.5;
        }

        private void UpdateFontPreview()
        {
            string style = "";
            if (_fontBold) style += "Fett ";
            if (_fontItalic) style += "Kursiv ";
            // Trim drops the trailing space left by the style words, e.g. "Arial, 24pt" or "Arial,
            // 24pt Fett Kursiv".
            txtFontPreview.Text = $"{_fontFamily}, {_fontSize}pt {style}".Trim();
        }

        private void UpdateColorPreviews()
        {
            // Converts each System.Drawing color channel by channel into a WPF brush for the two
            // swatches.
            pnlFontColor.Background = new SolidColorBrush(
                System.Windows.Media.Color.FromArgb(_fontColor.A, _fontColor.R, _fontColor.G, _fontColor.B));
            pnlBackgroundColor.Background = new SolidColorBrush(
                System.Windows.Media.Color.FromArgb(_backgroundColor.A, _backgroundColor.R, _backgroundColor.G, _backgroundColor.B));
        }

        private void UpdateScrollTextSettingsEnabled()
        {
            if (chkScrollTextEnabled == null || pnlScrollTextSettings == null) return;

            bool enabled = chkScrollTextEnabled.IsChecked == true;
            pnlScrollTextSettings.IsEnabled = enabled;
            pnlScrollTextSettings.Opacity = enabled ? 1.0 : 0.5;
        }

        /// <summary>
        /// Redraws the banner sample from the height slider, style checkboxes, font fields and the
        /// first line of the text.
        /// </summary>
        private void UpdatePreview()
        {
            // Returns early during InitializeComponent, when slider events may fire before the
            // named preview elements exist.
            if (pnlPreview == null || sliderHeight == null || txtPreview == null || txtScrollText == null)
                return;

            pnlPreview.Height = sliderHeight.Value;

            // The gradient style takes precedence over transparency and always uses white text,
            // ignoring the chosen font and background colors.
            if (chkUseGradientStyle.IsChecked == true)
            {
                var gradientBrush = new LinearGradientBrush();
                gradientBrush.StartPoint = new System.Windows.Point(0, 0);
                gradientBrush.EndPoint = new System.Windows.Point(1, 0);
                gradientBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(102, 126, 234), 0));
                gradientBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(118, 75, 162), 1));
                pnlPreview.Background = gradientBrush;
                txtPreview.Foreground = System.Windows.Media.Brushes.White;
            }
            else if (chkTransparentBackground.IsChecked == true)
            {
                pnlPreview.Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
                txtPreview.Foreground = new SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(_fontColor.A, _fontColor.R, _fontColor.G, _fontColor.B));
            }
            else
            {
                pnlPreview.Background = new SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(_backgroundColor.A, _backgroundColor.R, _backgroundColor.G, _backgroundColor.B));
                txtPreview.Foreground = new SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(_fontColor.A, _fontColor.R, _fontColor.G, _fontColor.B));
            }

            // Font-Properties verwenden
            txtPreview.FontFamily = new System.Windows.Media.FontFamily(_fontFamily);
            txtPreview.FontSize = _fontSize;
            txtPreview.FontWeight = _fontBold ? FontWeights.Bold : FontWeights.Normal;
            txtPreview.FontStyle = _fontItalic ? FontStyles.Italic : FontStyles.Normal;

            string text = txtScrollText.Text;
            if (!string.IsNullOrEmpty(text))
            {
                // Empty entries are removed, so "\r\nHallo\nWelt" previews as "Hallo", and text
                // made only of line breaks yields no lines and falls back to the sample text.
                string[] lines = text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                txtPreview.Text = lines.Length > 0 ? lines[0] : "Beispieltext";
            }
            else
            {
                txtPreview.Text = "Beispieltext";
            }
        }

        /// <summary>
        /// Only toggles the settings panel; the preview does not depend on this checkbox.
        /// </summary>
        private void ChkScrollTextEnabled_Changed(object sender, RoutedEventArgs e)
        {
            if (_suppressEvents) return;
            UpdateScrollTextSettingsEnabled();
        }

        /// <summary>
        /// Shared by the transparent and gradient checkboxes, both of which change the preview
        /// background.
        /// </summary>
        private void ChkBackgroundStyle_Changed(object sender, RoutedEventArgs e)
        {
            if (_suppressEvents) return;
            UpdatePreview();
        }

        /// <summary>
        /// Writes the truncated slider value into the box; the txtSpeed null check covers events
        /// raised before the box is created.
        /// </summary>
        private void SliderSpeed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_suppressEvents || txtSpeed == null) return;
            txtSpeed.Text = ((int)sliderSpeed.Value).ToString();
        }

        /// <summary>
        /// Accepts only integers and clamps to 20..500; non-numeric input leaves the slider
        /// unchanged.
        /// </summary>
        private void TxtSpeed_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_suppressEvents) return;
            if (int.TryParse(txtSpeed.Text, out int speed))
            {
                // Muting stops the slider handler from rewriting the box, so typing "5" moves the
                // slider to 20 while the box still reads "5" as the user continues typing.
                _suppressEvents = true;
                sliderSpeed.Value = Math.Max(20, Math.Min(500, speed));
                _suppressEvents = false;
            }
        }

        /// <summary>
        /// Besides mirroring the value into the box, the height slider resizes the preview.
        /// </summary>
        private void SliderHeight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_suppressEvents || txtHeight == null) return;
            txtHeight.Text = ((int)sliderHeight.Value).ToString();
            UpdatePreview();
        }

        private void TxtHeight_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_suppressEvents) return;
            if (int.TryParse(txtHeight.Text, out int height))
            {
                _suppressEvents = true;
                // Clamps to 20..100 with the same muting as the speed box, then redraws because
                // the preview height changed.
                sliderHeight.Value = Math.Max(20, Math.Min(100, height));
                _suppressEvents = false;
                UpdatePreview();
            }
        }

        /// <summary>
        /// Stores the full chosen path in the text box, which save writes to MainBackground
        /// unchanged.
        /// </summary>
        private void BtnSelectCarouselBackground_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                Filter = "Bilder|*.jpg;*.jpeg;*.png;*.bmp|Alle Dateien|*.*",
                Title = "Hintergrundbild auswählen"
            };

            if (dialog.ShowDialog() == true)
            {
                txtCarouselBackground.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// Clears to an empty string, which save stores as is.
        /// </summary>
        private void BtnRemoveCarouselBackground_Click(object sender, RoutedEventArgs e)
        {
            txtCarouselBackground.Text = "";
        }

        private void BtnSelectFont_Click(object sender, RoutedEventArgs e)
        {
            // Regular is zero, so combining the two flags with OR gives Bold, Italic, both or
            // Regular as needed.
            using var dialog = new System.Windows.Forms.FontDialog
            {
                Font = new System.Drawing.Font(_fontFamily, _fontSize, 
                    (_fontBold ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular) |
                    (_fontItalic ? System.Drawing.FontStyle.Italic : System.Drawing.FontStyle.Regular)),
                ShowColor = false,
                ShowEffects = false
            };

            // The dialog's family name, size and style flags replace the private fields; the
            // preview text and banner are then redrawn.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _fontFamily = dialog.Font.FontFamily.Name;
                _fontSize = dialog.Font.Size;
                _fontBold = dialog.Font.Bold;
                _fontItalic = dialog.Font.Italic;
                UpdateFontPreview();
                UpdatePreview();
            }
        }

        /// <summary>
        /// Lets a click on the color swatch open the same dialog as the button.
        /// </summary>
        private void PnlFontColor_Click(object sender, MouseButtonEventArgs e)
        {
            BtnSelectFontColor_Click(sender, e);
        }

        /// <summary>
        /// On OK, the picked color becomes the font color, and the swatches and preview are
        /// redrawn; on cancel, nothing changes.
        /// </summary>
        private void BtnSelectFontColor_Click(object sender, RoutedEventArgs e)
        {
            using var dialog = new System.Windows.Forms.ColorDialog
            {
                Color = _fontColor,
                FullOpen = true
            };

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _fontColor = dialog.Color;
                UpdateColorPreviews();
                UpdatePreview();
            }
        }

        private void PnlBackgroundColor_Click(object sender, MouseButtonEventArgs e)
        {
            BtnSelectBackgroundColor_Click(sender, e);
        }

        /// <summary>
        /// Works like the font color picker but sets the background color used when neither
        /// gradient nor transparency is active.
        /// </summary>
        private void BtnSelectBackgroundColor_Click(object sender, RoutedEventArgs e)
        {
            using var dialog = new System.Windows.Forms.ColorDialog
            {
                Color = _backgroundColor,
                FullOpen = true
            };

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _backgroundColor = dialog.Color;
                UpdateColorPreviews();
                UpdatePreview();
            }
        }

        private void SliderCarouselZoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        private void SliderCarouselY_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        /// <summary>
        /// Only moves the sliders; the values reach the options when saved.
        /// </summary>
        private void BtnResetCarousel_Click(object sender, RoutedEventArgs e)
        {
            sliderCarouselZoom.Value = 7.0;
            sliderCarouselY.Value = 2.1;
        }

        private void ChkScreensaverEnabled_Changed(object sender, RoutedEventArgs e)
        {
            if (_suppressEvents) return;
            UpdateScreensaverSettingsEnabled();
        }

        /// <summary>
        /// Replaces non-numeric, zero or negative minutes with 1 when focus leaves the box.
        /// </summary>
        private void TxtScreensaverIdleTime_LostFocus(object sender, RoutedEventArgs e)
        {
            if (_suppressEvents) return;

            // Stelle sicher, dass nur positive Zahlen eingegeben werden
            if (!int.TryParse(txtScreensaverIdleTime.Text, out int minutes) || minutes <= 0)
            {
                txtScreensaverIdleTime.Text = "1";
            }
        }

        /// <summary>
        /// Choosing a video also ticks and enables the screensaver section, since the checkbox
        /// handler only reacts to user toggles when not muted.
        /// </summary>
        private void BtnSelectScreensaverVideo_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                Title = "Bildschirmschoner-Video auswählen",
                Filter = "Videos|*.mp4;*.avi;*.wmv;*.mov|Alle Dateien|*.*"
            };

            if (dialog.ShowDialog() == true)
            {
                txtScreensaverVideo.Text = System.IO.Path.GetFileName(dialog.FileName);
                txtScreensaverVideo.ToolTip = dialog.FileName;
                // Automatisch aktivieren wenn ein Video ausgewählt wird
                chkScreensaverEnabled.IsChecked = true;
                UpdateScreensaverSettingsEnabled();
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            CancelClicked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Copies every control value and private field into the options; slider values are
        /// truncated by the int casts.
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            _options!.ShowMainBackground = chkShowCarouselBackground.IsChecked ?? false;
            _options.MainBackground = txtCarouselBackground.Text;
            _options.CarouselCameraDistance = (float)sliderCarouselZoom.Value;
            _options.CarouselCameraY = (float)sliderCarouselY.Value;

            _scrollSettings!.Enabled = chkScrollTextEnabled.IsChecked ?? false;
            _scrollSettings.Text = txtScrollText.Text;
            _scrollSettings.FontFamily = _fontFamily;
            _scrollSettings.FontSize = _fontSize;
            _scrollSettings.Bold = _fontBold;
            _scrollSettings.Italic = _fontItalic;
            _scrollSettings.FontColor = _fontColor;
            _scrollSettings.BackgroundColor = _backgroundColor;
            _scrollSettings.TransparentBackground = chkTransparentBackground.IsChecked ?? false;
            _scrollSettings.UseGradientStyle = chkUseGradientStyle.IsChecked ?? false;
            _scrollSettings.ScrollSpeed = (int)sliderSpeed.Value;
            _scrollSettings.Height = (int)sliderHeight.Value;

            // Attaches the settings object, which matters when Initialize had to create a new one.
            _options.HomepageScrollText = _scrollSettings;

            // Screensaver speichern - IdleTime in Minuten, wird mit *60 in Sekunden umgerechnet
            if (_options.ScreenSaver == null)
                _options.ScreenSaver = new ScreenSaverOptions();

            _options.ScreenSaver.Show = chkScreensaverEnabled.IsChecked ?? false;

            // Video aus ToolTip holen (wo der Pfad gespeichert wurde); nur ein hier gewähltes Video
            // ändert Pfad und Modus, ein in der Konfiguration gewähltes Bild bleibt ein Bild
            string? videoPath = txtScreensaverVideo.ToolTip as string;
            // Loading placed the stored Pfad in the ToolTip, so an untouched selection compares
            // equal here and leaves Pfad and Modus as they were.
            if (!string.IsNullOrWhiteSpace(videoPath) && videoPath != _options.ScreenSaver.Pfad)
            {
                _options.ScreenSaver.Pfad = videoPath;
                _options.ScreenSaver.Modus = BackgroundModus.Film;
            }

            // IdleTime parsen und mit 60 multiplizieren
            if (int.TryParse(txtScreensaverIdleTime.Text, out int idleMinutes) && idleMinutes > 0)
            {
                // Minutes become seconds, e.g. 5 becomes 300; unparsable or non-positive input
                // falls back to 60 seconds.
                _options.ScreenSaver.IdleTime = idleMinutes * 60;
            }
            else
            {
                _options.ScreenSaver.IdleTime = 60; // Default 1 Minute
            }

            // The whole sequence returned by Save is enumerated, so all of its save work runs.
            _options.Save().ToList();
            _options.RefreshCache();

            // Raised only after the save calls return, so a listener sees the stored values.
            SaveClicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
