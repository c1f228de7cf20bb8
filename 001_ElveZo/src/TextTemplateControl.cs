/*
 * Edits one InputTemplate through a panel of controls for position, size, fonts, colors, prefix,
 * suffix and data source. ApplySettings writes a template's values into the controls while change
 * notification is suppressed. GetTemplate reads the controls back into a new InputTemplate and
 * keeps only ZIndex and Identifier from the stored one. Control edits reach the DataChanged event
 * through HandleDataChanged, while the font and color dialogs raise it directly. UpdateModus
 * switches units, precision and visible groups between display mode (pixels) and print mode
 * (millimetres), and SetLayers fills the data-source list that GetTemplate returns as
 * BoundIdentifier.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElveZo.Controls;
using ElveZo.Libraries;
using ElveZo.Models;
using ElveZo.Templates;

namespace ElveZo
{
    [Name("Text Eingabe", "*")]
    [KonfigurationsModus(new KonfigurationsModus[] { KonfigurationsModus.Anzeige, KonfigurationsModus.Drucken })]
    [CorrespondingType(typeof(InputTemplate))]
    public partial class TextTemplateControl : UserControl, ITemplateControl
    {
        private string title;
        private string checkboxText;
        private KonfigurationsModus modus;
        // Maps each selectable layer's Identifier to its list label. SetLayers refills it and
        // BuildBindingSourceBox binds the combo box to it.
        private Dictionary<string, string> textBindingSources = new Dictionary<string, string>();
        // Starts as an empty InputTemplate so that GetSelectedUid and GetTemplate have a
        // BoundIdentifier, ZIndex and Identifier to fall back on before any template is assigned.
        private InputTemplate template = new InputTemplate();
        // While false, HandleDataChanged drops control events, so loading values in ApplySettings
        // is not reported as a user edit. The font and color dialogs call OnDataChanged directly
        // and ignore this flag.
        private bool _propagateUpdate = true;

        public event EventHandler DataChanged;

        // Assigning goes through ApplySettings, which casts the value back to InputTemplate and
        // refreshes every control without raising DataChanged.
        public InputTemplate Template
        {
            get { return template; }
            set
            {
                template = value;
                ApplySettings(Template);
            }
        }

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                gbTextTemplate.Text = Title;
            }
        }

        public string CheckboxText
        {
            get { return checkboxText; }
            set
            {
                checkboxText = value;
                chkTextShow.Text = CheckboxText;
            }
        }

        // The setter reapplies units, precision and visibility at once. The validation predicates
        // read Modus each time they run, so a mode change also changes which rules apply.
        public KonfigurationsModus Modus
        {
            get { return modus; }
            set
            {
                modus = value;
                UpdateModus();
            }
        }

        public bool ShowPrefix { get; set; }

        public bool ShowSuffix { get; set; }

        // Text boxes report on Leave, so a typed change reaches DataChanged only when focus moves
        // away. A radio button click raises the event twice, once for the button that gets checked
        // and once for the sibling that gets unchecked. UpdateModus runs before any value is set,
        // so the wide numeric ranges are already in place.
        public TextTemplateControl()
        {
            InitializeComponent();
            chkTextShow.CheckedChanged += HandleDataChanged;
            nudTextX.ValueChanged += HandleDataChanged;
            nudTextY.ValueChanged += HandleDataChanged;
            nudTextW.ValueChanged += HandleDataChanged;
            nudTextH.ValueChanged += HandleDataChanged;
            nudPrefixOffsetX.ValueChanged += HandleDataChanged;
            nudPrefixOffsetY.ValueChanged += HandleDataChanged;
            nudSuffixOffsetX.ValueChanged += HandleDataChanged;
            nudSuffixOffsetY.ValueChanged += HandleDataChanged;
            chkTextTransparentBackground.CheckedChanged += HandleDataChanged;
            tbTextPlaceholder.Leave += HandleDataChanged;
            rbtnPrefixTop.CheckedChanged += HandleDataChanged;
            rbtnPrefixMiddle.CheckedChanged += HandleDataChanged;
            rbtnPrefixBottom.CheckedChanged += HandleDataChanged;
            rbtnSuffixTop.CheckedChanged += HandleDataChanged;
            rbtnSuffixMiddle.CheckedChanged += HandleDataChanged;
            rbtnSuffixBottom.CheckedChanged += HandleDataChanged;
            tbPrefixText.Leave += HandleDataChanged;
            tbSuffixText.Leave += HandleDataChanged;
            chkUsePrefix.CheckedChanged += HandleDataChanged;
            chkUseSuffix.CheckedChanged += HandleDataChanged;
            chkAutoDownscaling.CheckedChanged += HandleDataChanged;
            UpdateModus();
            AddValidation();
        }

        // Chaining to this() first puts the ranges from UpdateModus in place before values are
        // written. NumericUpDown throws for a value outside Minimum or Maximum. The Template
        // setter already applies the settings, and the explicit call applies them again. The flag
        // is false during both calls and is true again at the end.
        public TextTemplateControl(InputTemplate template) : this()
        {
            _propagateUpdate = false;
            Template = template;
            ApplySettings(Template);
            _propagateUpdate = true;
        }

        // Toggles the controls that appear only in display mode: transparency, placeholder and
        // background color.
        public void ShowDisplaySettings(bool show)
        {
            chkTextTransparentBackground.Visible = show;
            lblTextPlaceholder.Visible = show;
            tbTextPlaceholder.Visible = show;
            lblBackgroundColor.Visible = show;
            pnlBackgroundColor.Visible = show;
        }

        // Toggles the print-only prefix, suffix and downscaling controls, and the data-source
        // selector along with them.
        public void ShowLabelSettings(bool show)
        {
            gbPrefix.Visible = show;
            chkUsePrefix.Visible = show;
            gbSuffix.Visible = show;
            chkUseSuffix.Visible = show;
            chkAutoDownscaling.Visible = show;
            ShowBindingSource(show);
        }

        public void ShowBindingSource(bool show)
        {
            lblBindingSource.Visible = show;
            cbBindingSource.Visible = show;
        }

        // Position fields get the full int range, so coordinates and offsets may be negative.
        // Width and height only get a larger Maximum and keep their existing lower bound. Anzeige
        // uses whole pixels with step 1. Drucken uses millimetres with two decimals and step 0.1,
        // for example 12.34 mm. Any other Modus sets only the ranges and leaves units and
        // visibility as they were.
        public void UpdateModus()
        {
            var positionFields = new[] { nudTextX, nudTextY, nudPrefixOffsetX, nudPrefixOffsetY, nudSuffixOffsetX, nudSuffixOffsetY };
            foreach (var field in positionFields)
            {
                field.Maximum = int.MaxValue;
                field.Minimum = int.MinValue;
            }
            nudTextW.Maximum = int.MaxValue;
            nudTextH.Maximum = int.MaxValue;

            var unitFields = new[] { nudTextH, nudTextW, nudTextX, nudTextY, nudPrefixOffsetX, nudPrefixOffsetY, nudSuffixOffsetX, nudSuffixOffsetY };
            if (Modus == KonfigurationsModus.Anzeige)
            {
                ShowLabelSettings(false);
                ShowDisplaySettings(true);
                foreach (var field in unitFields)
                {
                    field.Unit = "px";
                    field.DecimalPlaces = 0;
                    field.Increment = 1.0m;
                }
            }
            else if (Modus == KonfigurationsModus.Drucken)
            {
                ShowLabelSettings(true);
                ShowDisplaySettings(false);
                foreach (var field in unitFields)
                {
                    field.Unit = "mm";
                    field.DecimalPlaces = 2;
                    field.Increment = 0.1m;
                }
            }
        }

        // Setting Modus already runs UpdateModus, so the following call runs it a second time with
        // the same result.
        public void UpdateModus(KonfigurationsModus modus)
        {
            Modus = modus;
            UpdateModus();
        }

        // The cast throws InvalidCastException when tpl is not an InputTemplate. Every value is
        // written with _propagateUpdate off, so none of the control events reach DataChanged.
        public void ApplySettings(Template tpl)
        {
            template = (InputTemplate)tpl;
            _propagateUpdate = false;

            chkTextShow.Checked = template.Show;
            nudTextX.Value = (decimal)template.Location.X;
            nudTextY.Value = (decimal)template.Location.Y;
            nudTextW.Value = (decimal)template.Width;
            nudTextH.Value = (decimal)template.Height;
            nudPrefixOffsetX.Value = (decimal)template.PrefixSettings.OffsetX;
            nudPrefixOffsetY.Value = (decimal)template.PrefixSettings.OffsetY;
            nudSuffixOffsetX.Value = (decimal)template.SuffixSettings.OffsetX;
            nudSuffixOffsetY.Value = (decimal)template.SuffixSettings.OffsetY;
            tbTextFont.Text = template.TextSettings.FontString;
            tbTextPlaceholder.Text = template.Placeholder;
            pnlTextFontColor.BackColor = (Color)template.TextSettings.FontColor;
            chkAutoDownscaling.Checked = template.AutoDownscaling;

            chkUsePrefix.Checked = template.UsePrefix;
            tbPrefixText.Text = template.Prefix;
            tbPrefixFont.Text = template.PrefixSettings.FontString;
            pnlPrefixFont.BackColor = (Color)template.PrefixSettings.FontColor;
            // An orientation outside the three cases checks no button, so the choice left from an
            // earlier template stays selected.
            switch (template.PrefixSettings.Orientation)
            {
                case RelativeTextOrientation.Top:
                    rbtnPrefixTop.Checked = true;
                    break;
                case RelativeTextOrientation.Middle:
                    rbtnPrefixMiddle.Checked = true;
                    break;
                case RelativeTextOrientation.Bottom:
                    rbtnPrefixBottom.Checked = true;
                    break;
            }

            chkUseSuffix.Checked = template.UseSuffix;
            tbSuffixText.Text = template.Suffix;
            tbSuffixFont.Text = template.SuffixSettings.FontString;
            pnlSuffixFont.BackColor = (Color)template.SuffixSettings.FontColor;
            switch (template.SuffixSettings.Orientation)
            {
                case RelativeTextOrientation.Top:
                    rbtnSuffixTop.Checked = true;
                    break;
                case RelativeTextOrientation.Middle:
                    rbtnSuffixMiddle.Checked = true;
                    break;
                case RelativeTextOrientation.Bottom:
                    rbtnSuffixBottom.Checked = true;
                    break;
            }

            chkTextTransparentBackground.Checked = template.TransparentBackground;
            pnlBackgroundColor.BackColor = (Color)template.BackgroundColor;
            // Die Datenquelle der Vorlage wählen, auch wenn die Liste schon gefüllt ist (z.B. beim Duplizieren)
            BuildBindingSourceBox(template.BoundIdentifier);
            _propagateUpdate = true;
        }

        // Builds a new object and leaves the stored template unchanged. The main text gets only a
        // font and a color; offsets and orientation are filled in only for the prefix and the
        // suffix.
        public Template GetTemplate()
        {
            var textSettings = new TextSettings
            {
                FontString = tbTextFont.Text,
                FontColor = (XmlColor)pnlTextFontColor.BackColor
            };

            var prefixSettings = new TextSettings
            {
                FontString = tbPrefixFont.Text,
                FontColor = (XmlColor)pnlPrefixFont.BackColor,
                OffsetX = (float)nudPrefixOffsetX.Value,
                OffsetY = (float)nudPrefixOffsetY.Value
            };
            // If no radio button is checked, Orientation keeps the default that TextSettings gives
            // it.
            if (rbtnPrefixTop.Checked)
                prefixSettings.Orientation = RelativeTextOrientation.Top;
            else if (rbtnPrefixMiddle.Checked)
                prefixSettings.Orientation = RelativeTextOrientation.Middle;
            else if (rbtnPrefixBottom.Checked)
                prefixSettings.Orientation = RelativeTextOrientation.Bottom;

            var suffixSettings = new TextSettings
            {
                FontString = tbSuffixFont.Text,
                FontColor = (XmlColor)pnlSuffixFont.BackColor,
                OffsetX = (float)nudSuffixOffsetX.Value,
                OffsetY = (float)nudSuffixOffsetY.Value
            };
            if (rbtnSuffixTop.Checked)
                suffixSettings.Orientation = RelativeTextOrientation.Top;
            else if (rbtnSuffixMiddle.Checked)
                suffixSettings.Orientation = RelativeTextOrientation.Middle;
            else if (rbtnSuffixBottom.Checked)
                suffixSettings.Orientation = RelativeTextOrientation.Bottom;

            // ZIndex and Identifier cannot be edited here. They are copied from the stored
            // template, so the layer keeps its order and identity across edits.
            return new InputTemplate
            {
                Location = new PointF((float)nudTextX.Value, (float)nudTextY.Value),
                Show = chkTextShow.Checked,
                ZIndex = Template.ZIndex,
                Identifier = Template.Identifier,
                TransparentBackground = chkTextTransparentBackground.Checked,
                Placeholder = tbTextPlaceholder.Text,
                Width = (float)nudTextW.Value,
                Height = (float)nudTextH.Value,
                AutoDownscaling = chkAutoDownscaling.Checked,
                UsePrefix = chkUsePrefix.Checked,
                Prefix = tbPrefixText.Text,
                PrefixSettings = prefixSettings,
                UseSuffix = chkUseSuffix.Checked,
                Suffix = tbSuffixText.Text,
                SuffixSettings = suffixSettings,
                TextSettings = textSettings,
                BoundIdentifier = GetSelectedUid(),
                BackgroundColor = (XmlColor)pnlBackgroundColor.BackColor
            };
        }

        // Each call pairs a control with a predicate and a message through FormsExtension. The
        // lambdas read the checkboxes and Modus when they are evaluated, and every rule passes
        // while the text is hidden.
        public void AddValidation()
        {
            FormsExtension.AddValidation(nudTextX, () =>
            {
                // A negative position fails only in display mode; print mode allows it.
                if (chkTextShow.Checked && Modus == KonfigurationsModus.Anzeige)
                    return nudTextX.Value >= 0;
                return true;
            }, "Die X Position des Text muss größer gleich 0 sein");

            FormsExtension.AddValidation(nudTextY, () =>
            {
                if (chkTextShow.Checked && Modus == KonfigurationsModus.Anzeige)
                    return nudTextY.Value >= 0;
                return true;
            }, "Die Y Position des Text muss größer gleich 0 sein");

            FormsExtension.AddValidation(nudTextW, () =>
            {
                if (chkTextShow.Checked)
                {
                    // With the text shown, a width of 0 fails in Anzeige, passes in Drucken with
                    // downscaling off, and fails in Drucken with downscaling on.
                    if (Modus == KonfigurationsModus.Anzeige)
                        return nudTextW.Value > 0;
                    if (Modus == KonfigurationsModus.Drucken && chkAutoDownscaling.Checked)
                        return nudTextW.Value > 0;
                }
                return true;
            }, "Die Breite des Text muss größer 0 sein");

            FormsExtension.AddValidation(nudTextH, () =>
            {
                if (chkTextShow.Checked)
                {
                    if (Modus == KonfigurationsModus.Anzeige)
                        return nudTextH.Value > 0;
                    if (Modus == KonfigurationsModus.Drucken && chkAutoDownscaling.Checked)
                        return nudTextH.Value > 0;
                }
                return true;
            }, "Die Höhe des Text muss größer 0 sein");

            // This rule is attached to the label beside the read-only font box. A font is required
            // only in print mode.
            FormsExtension.AddValidation(lblTextFont, () =>
            {
                if (chkTextShow.Checked && Modus == KonfigurationsModus.Drucken)
                    return !string.IsNullOrWhiteSpace(tbTextFont.Text);
                return true;
            }, "Es muss eine Schriftart für den Text ausgewählt werden");

            FormsExtension.AddValidation(lblPrefixFont, () =>
            {
                if (chkTextShow.Checked && chkUsePrefix.Checked && Modus == KonfigurationsModus.Drucken)
                    return !string.IsNullOrWhiteSpace(tbPrefixFont.Text);
                return true;
            }, "Es muss eine Schriftart für das Präfix ausgewählt werden");

            FormsExtension.AddValidation(lblSuffixFont, () =>
            {
                if (chkTextShow.Checked && chkUseSuffix.Checked && Modus == KonfigurationsModus.Drucken)
                    return !string.IsNullOrWhiteSpace(tbSuffixFont.Text);
                return true;
            }, "Es muss eine Schriftart für das Suffix ausgewählt werden");

            // Prefix and suffix text are required only when they are enabled in print mode. Text
            // made only of whitespace counts as missing.
            FormsExtension.AddValidation(tbPrefixText, () =>
            {
                if (chkTextShow.Checked && chkUsePrefix.Checked && Modus == KonfigurationsModus.Drucken)
                    return !string.IsNullOrWhiteSpace(tbPrefixText.Text);
                return true;
            }, "Es muss ein Präfix angegeben werden");

            FormsExtension.AddValidation(tbSuffixText, () =>
            {
                if (chkTextShow.Checked && chkUseSuffix.Checked && Modus == KonfigurationsModus.Drucken)
                    return !string.IsNullOrWhiteSpace(tbSuffixText.Text);
                return true;
            }, "Es muss ein Suffix angegeben werden");
        }

        // The box holds the font in the string format of the Font TypeConverter. That string seeds
        // the dialog and receives the chosen font back, and GetTemplate stores it as FontString.
        // Color is chosen separately through the color panels, and ShowColor is off. Cancel leaves
        // the text unchanged and raises nothing.
        private void SelectFont(TextBox fontBox, EventArgs e)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Font));
            var dialog = new FontDialog
            {
                FontMustExist = true,
                ShowColor = false,
                Font = (Font)converter.ConvertFromString(fontBox.Text)
            };
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                fontBox.Text = converter.ConvertToString(dialog.Font);
                OnDataChanged(e);
            }
        }

        // The panel's BackColor holds the chosen color, and GetTemplate converts it to XmlColor.
        // Confirming replaces the color and raises DataChanged even while _propagateUpdate is
        // false.
        private void SelectColor(Panel colorPanel, EventArgs e)
        {
            var dialog = new ColorDialog
            {
                Color = colorPanel.BackColor,
                FullOpen = true,
                AnyColor = true
            };
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                colorPanel.BackColor = dialog.Color;
                OnDataChanged(e);
            }
        }

        private void btnSelectTextFont_Click(object sender, EventArgs e)
        {
            SelectFont(tbTextFont, e);
        }

        private void btnSuffixFont_Click(object sender, EventArgs e)
        {
            SelectFont(tbSuffixFont, e);
        }

        private void btnPrefixFont_Click(object sender, EventArgs e)
        {
            SelectFont(tbPrefixFont, e);
        }

        private void pnlSuffixFont_Click(object sender, EventArgs e)
        {
            SelectColor(pnlSuffixFont, e);
        }

        private void pnlPrefixFont_Click(object sender, EventArgs e)
        {
            SelectColor(pnlPrefixFont, e);
        }

        private void pnlTextFontColor_Click(object sender, EventArgs e)
        {
            SelectColor(pnlTextFontColor, e);
        }

        private void pnlBackgroundColor_Click(object sender, EventArgs e)
        {
            SelectColor(pnlBackgroundColor, e);
        }

        // Every control event wired in the constructor passes through this gate.
        private void HandleDataChanged(object sender, EventArgs e)
        {
            if (_propagateUpdate)
                OnDataChanged(e);
        }

        // The control itself is always the sender, whichever child control caused the change.
        protected virtual void OnDataChanged(EventArgs e)
        {
            DataChanged?.Invoke(this, e);
        }

        // DataSource is cleared before Items.Clear because the Items of a bound ComboBox cannot be
        // changed. With no sources the box stays empty, and GetSelectedUid then falls back to the
        // template's BoundIdentifier. The BindingSource over the dictionary yields KeyValuePair
        // items, shown by Value and identified by Key. A blank or unknown uid leaves whatever
        // selection the binding made.
        private void BuildBindingSourceBox(string selectedUid)
        {
            cbBindingSource.DataSource = null;
            cbBindingSource.Items.Clear();
            if (textBindingSources.Count == 0)
                return;

            cbBindingSource.DisplayMember = "Value";
            cbBindingSource.ValueMember = "Key";
            cbBindingSource.DataSource = new BindingSource(textBindingSources, null);
            if (!string.IsNullOrWhiteSpace(selectedUid) && textBindingSources.ContainsKey(selectedUid))
                cbBindingSource.SelectedValue = selectedUid;
        }

        // Returns the stored template's BoundIdentifier when nothing is selected or the item is
        // not a KeyValuePair<string, string>. An empty list therefore keeps the existing binding.
        private string GetSelectedUid()
        {
            if (cbBindingSource.SelectedItem == null)
                return template.BoundIdentifier;

            try
            {
                return ((KeyValuePair<string, string>)cbBindingSource.SelectedItem).Key;
            }
            catch (Exception)
            {
                return template.BoundIdentifier;
            }
        }

        // The current selection is read before the dictionary is cleared, so it can be selected
        // again if that layer is still listed. Only layers whose Data is exactly InputTemplate are
        // included; the GetType comparison leaves out derived types. Labels use a 1-based index,
        // so Index 0 named Titel becomes "[1]: Titel". Dictionary.Add throws if two layers share
        // an Identifier.
        public void SetLayers(List<Layer> layers)
        {
            string selectedUid = GetSelectedUid();
            textBindingSources.Clear();
            foreach (Layer layer in layers.Where(x => x.Data.GetType() == typeof(InputTemplate)))
            {
                textBindingSources.Add(layer.Identifier, string.Format("[{0}]: {1}", layer.Index + 1, layer.Name));
            }
            BuildBindingSourceBox(selectedUid);
        }
    }
}
