/*
 * Edits the homepage settings in a dialog: the carousel background image, its camera distance and
 * height, and a scrolling text banner with its own text, font, colours, speed and height. The
 * constructor copies the stored values into the controls and into private fields. Those fields
 * hold the font and colour choices made through the Windows Forms font and colour dialogs.
 * Handlers keep the sliders and the text boxes in sync and redraw a one-line preview. The options
 * object is written and saved only in BtnSave_Click, so cancelling leaves it unchanged. A suppress
 * flag stops handlers from reacting while the code itself is setting control values.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Drawing;
using System.Drawing.Text;
using ElveZo.Libraries;

namespace ElveZo.Views
{
    public partial class HomepageConfigDialog : Window
    {
        private GeneralOptions _options;
        private HomepageScrollTextSettings _scrollSettings;
        /// <summary>
        /// Set while code writes to controls, so that change events raised by those writes return
        /// at once instead of echoing values back into the control that caused them.
        /// </summary>
        private bool _suppressEvents = false;
        /// <summary>
        /// Working copies of the font and colour choices. The defaults are replaced in LoadSettings
        /// and copied back to the scroll settings only on save.
        /// </summary>
        private string _fontFamily = "Arial";
        private float _fontSize = 24;
        private bool _fontBold = false;
        private bool _fontItalic = false;
        private System.Drawing.Color _fontColor = System.Drawing.Color.White;
        private System.Drawing.Color _backgroundColor = System.Drawing.Color.Black;

        public HomepageConfigDialog(GeneralOptions options)
        {
            InitializeComponent();
            _options = options;
            // If no scroll text settings are stored, a new instance is used, and BtnSave_Click
            // attaches it to the options.
            _scrollSettings = options.HomepageScrollText ?? new HomepageScrollTextSettings();

            LoadSettings();
        }

        private void LoadSettings()
        {
            // Every assignment below raises the matching change event. The flag makes those
            // handlers return, and the previews are updated by the direct calls further down.
            _suppressEvents = true;

            chkShowCarouselBackground.IsChecked = _options.ShowMainBackground;
            txtCarouselBackground.Text = _options.MainBackground ?? "";
            sliderCarouselZoom.Value = _options.CarouselCameraDistance;
            sliderCarouselY.Value = _options.CarouselCameraY;

            chkScrollTextEnabled.IsChecked = _scrollSettings.Enabled;
            txtScrollText.Text = _scrollSettings.Text ?? "";
            _fontFamily = _scrollSettings.FontFamily ?? "Arial";
            _fontSize = _scrollSettings.FontSize;
            _fontBold = _scrollSettings.Bold;
            _fontItalic = _scrollSettings.Italic;
            UpdateFontPreview();

            _fontColor = _scrollSettings.FontColor;
            _backgroundColor = _scrollSettings.BackgroundColor;
            UpdateColorPreviews();

            chkTransparentBackground.IsChecked = _scrollSettings.TransparentBackground;

            sliderSpeed.Value = _scrollSettings.ScrollSpeed;
            txtSpeed.Text = _scrollSettings.ScrollSpeed.ToString();

            sliderHeight.Value = _scrollSettings.Height;
            txtHeight.Text = _scrollSettings.Height.ToString();

            UpdateScrollTextSettingsEnabled();
            UpdatePreview();

            _suppressEvents = false;
        }

        private void UpdateFontPreview()
        {
            var styleStr = "";
            // For example, Arial at 24 with bold and italic gives "Arial, 24pt Fett Kursiv". With
            // neither style, Trim removes the space left after "pt".
            if (_fontBold) styleStr += "Fett ";
            if (_fontItalic) styleStr += "Kursiv ";
            txtFontPreview.Text = $"{_fontFamily}, {_fontSize}pt {styleStr}".Trim();
        }

        private void UpdateColorPreviews()
        {
            // System.Drawing colours are converted to WPF colours channel by channel, alpha
            // included.
            pnlFontColor.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(_fontColor.A, _fontColor.R, _fontColor.G, _fontColor.B));
            pnlBackgroundColor.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(_backgroundColor.A, _backgroundColor.R, _backgroundColor.G, _backgroundColor.B));
        }

        private void UpdateScrollTextSettingsEnabled()
        {
            // Change events can fire during InitializeComponent, before every named element has
            // been assigned, so the method returns until they exist.
            if (chkScrollTextEnabled == null || pnlScrollTextSettings == null) return;
            
            bool enabled = chkScrollTextEnabled.IsChecked == true;
            pnlScrollTextSettings.IsEnabled = enabled;
            pnlScrollTextSettings.Opacity = enabled ? 1.0 : 0.5;
        }

        private void UpdatePreview()
        {
            if (pnlPreview == null || sliderHeight == null || txtPreview == null || txtScrollText == null) return;

            pnlPreview.Height = sliderHeight.Value;
            
            // A transparent background overrides the chosen colour without clearing it, so
            // unchecking the box brings the stored colour back.
            if (chkTransparentBackground.IsChecked == true)
            {
                pnlPreview.Background = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
            }
            else
            {
                pnlPreview.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(_backgroundColor.A, _backgroundColor.R, _backgroundColor.G, _backgroundColor.B));
            }

            txtPreview.FontFamily = new System.Windows.Media.FontFamily(_fontFamily);
            txtPreview.FontSize = _fontSize;
            txtPreview.FontWeight = _fontBold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
            txtPreview.FontStyle = _fontItalic ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
            txtPreview.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(_fontColor.A, _fontColor.R, _fontColor.G, _fontColor.B));
            
            var previewText = txtScrollText.Text;
            if (!string.IsNullOrEmpty(previewText))
            {
                // Only the first non-empty line is previewed. For "\r\nHallo\nWelt" that is
                // "Hallo". Text made only of line breaks gives no entries, so it falls back to the
                // sample text.
                var lines = previewText.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                txtPreview.Text = lines.Length > 0 ? lines[0] : "Beispieltext";
            }
            else
            {
                txtPreview.Text = "Beispieltext";
            }
        }

        private void ChkScrollTextEnabled_Changed(object sender, RoutedEventArgs e)
        {
            if (_suppressEvents) return;
            UpdateScrollTextSettingsEnabled();
        }

        private void SliderSpeed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_suppressEvents || txtSpeed == null) return;
            // The cast truncates the value, for example 123.7 to "123". That text change then
            // reaches TxtSpeed_TextChanged, which sets the slider to 123, so the slider snaps to
            // whole numbers.
            txtSpeed.Text = ((int)sliderSpeed.Value).ToString();
        }

        private void TxtSpeed_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_suppressEvents) return;
            // Text that does not parse leaves the slider unchanged.
            if (int.TryParse(txtSpeed.Text, out int val))
            {
                _suppressEvents = true;
                // Values are clamped to 20–500. Typing "5" moves the slider to 20, but the box
                // keeps showing "5" because the flag stops the slider handler from writing back.
                sliderSpeed.Value = Math.Max(20, Math.Min(500, val));
                _suppressEvents = false;
            }
        }

        private void SliderHeight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_suppressEvents || txtHeight == null) return;
            txtHeight.Text = ((int)sliderHeight.Value).ToString();
            UpdatePreview();
        }

        private void TxtHeight_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_suppressEvents) return;
            if (int.TryParse(txtHeight.Text, out int val))
            {
                _suppressEvents = true;
                // Values are clamped to 20–100, so "1000" gives 100. The flag also stops
                // SliderHeight_ValueChanged from redrawing, so the preview is refreshed explicitly
                // here.
                sliderHeight.Value = Math.Max(20, Math.Min(100, val));
                _suppressEvents = false;
                UpdatePreview();
            }
        }

        private void BtnSelectCarouselBackground_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "Bilder|*.jpg;*.jpeg;*.png;*.bmp|Alle Dateien|*.*",
                Title = "Hintergrundbild auswählen"
            };
            // Only the chosen path is stored. The file is not opened or checked here, and
            // cancelling keeps the previous text.
            if (dialog.ShowDialog() == true)
            {
                txtCarouselBackground.Text = dialog.FileName;
            }
        }

        private void BtnRemoveCarouselBackground_Click(object sender, RoutedEventArgs e)
        {
            // An empty string, not null, is then saved as the background path.
            txtCarouselBackground.Text = "";
        }

        private void BtnSelectFont_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts from the current choices. Regular is the zero flag, so combining
            // it with Bold or Italic leaves only the set styles. The colour choice is hidden
            // because colours use a separate dialog.
            var dialog = new System.Windows.Forms.FontDialog
            {
                Font = new System.Drawing.Font(_fontFamily, _fontSize, 
                    (_fontBold ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular) |
                    (_fontItalic ? System.Drawing.FontStyle.Italic : System.Drawing.FontStyle.Regular)),
                ShowColor = false,
                ShowEffects = false
            };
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

        private void PnlFontColor_Click(object sender, MouseButtonEventArgs e)
        {
            // MouseButtonEventArgs derives from RoutedEventArgs, so a click on the colour panel
            // can reuse the button handler.
            BtnSelectFontColor_Click(sender, e);
        }

        private void BtnSelectFontColor_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.ColorDialog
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

        private void BtnSelectBackgroundColor_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.ColorDialog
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

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void SliderCarouselZoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        private void SliderCarouselY_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        private void BtnResetCarousel_Click(object sender, RoutedEventArgs e)
        {
            // These values only move the sliders and are persisted only if the user then saves.
            sliderCarouselZoom.Value = 7;
            sliderCarouselY.Value = 2.1;
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            _options.ShowMainBackground = chkShowCarouselBackground.IsChecked == true;
            _options.MainBackground = txtCarouselBackground.Text;
            // Slider values are doubles and are narrowed to float here. Speed and height below are
            // truncated to int.
            _options.CarouselCameraDistance = (float)sliderCarouselZoom.Value;
            _options.CarouselCameraY = (float)sliderCarouselY.Value;

            _scrollSettings.Enabled = chkScrollTextEnabled.IsChecked == true;
            _scrollSettings.Text = txtScrollText.Text;
            _scrollSettings.FontFamily = _fontFamily;
            _scrollSettings.FontSize = _fontSize;
            _scrollSettings.Bold = _fontBold;
            _scrollSettings.Italic = _fontItalic;
            _scrollSettings.FontColor = _fontColor;
            _scrollSettings.BackgroundColor = _backgroundColor;
            _scrollSettings.TransparentBackground = chkTransparentBackground.IsChecked == true;
            _scrollSettings.ScrollSpeed = (int)sliderSpeed.Value;
            _scrollSettings.Height = (int)sliderHeight.Value;

            // The settings object is assigned back because it may be the new instance created in
            // the constructor rather than the stored one.
            _options.HomepageScrollText = _scrollSettings;
            // The whole sequence is enumerated, as in the password dialog.
            _options.Save().ToList();

            // This runs only after the save sequence has been fully enumerated.
            _options.RefreshCache();

            DialogResult = true;
            Close();
        }
    }
}
