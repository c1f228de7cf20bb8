/*
 * Edits one WebcamTemplate through a WinForms panel. ApplySettings copies a template's position,
 * scale, rotation, show and background flags, camera, resolution and bound data source into the
 * controls, and GetTemplate reads them back into a new template. Changing Modus switches the
 * position boxes between whole pixels and millimetres with two decimals. It also swaps the camera
 * and resolution boxes for a data-source box, which SetLayers fills from the webcam layers.
 * Control change events are forwarded as DataChanged only while _propagateUpdate is true, so
 * filling the controls from a template raises nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElveZo.Controls;
using ElveZo.Libraries;
using ElveZo.Templates;

namespace ElveZo
{
    [Name("Webcam", "*")]
    [KonfigurationsModus(KonfigurationsModus.Anzeige, KonfigurationsModus.Drucken)]
    [CorrespondingType(typeof(WebcamTemplate))]
    public class WebcamTemplateControl : UserControl, ITemplateControl
    {
        #region Fields

        private string title;
        private string checkboxText;
        private bool showBackgroundRemoval;
        /// <summary>
        /// Read by the camera validation rule: when false, the camera box is hidden and no camera
        /// selection is required.
        /// </summary>
        private bool showDisplaySettings = true;
        private WebcamTemplate template = new WebcamTemplate();

        private KonfigurationsModus modus;
        /// <summary>
        /// Maps each camera box item index, as returned by Items.Add, to its device. GetTemplate
        /// and the resolution lookup index it with cbWebcam.SelectedIndex.
        /// </summary>
        private Dictionary<int, VideoDeviceInfo> videoDevices = new Dictionary<int, VideoDeviceInfo>();
        /// <summary>
        /// While false, HandleDataChanged swallows control events, so filling the controls in
        /// ApplySettings does not raise DataChanged.
        /// </summary>
        private bool _propagateUpdate = true;
        /// <summary>
        /// Maps a layer Identifier to its label; for example, a layer at index 0 named Cam gives
        /// "[1]: Cam". This dictionary feeds the data-source box.
        /// </summary>
        private Dictionary<string, string> webcamBindingSources = new Dictionary<string, string>();

        #endregion

        #region Properties

        public KonfigurationsModus Modus
        {
            get => modus;
            set
            {
                modus = value;
                UpdateModus();
            }
        }

        /// <summary>
        ///     Zeigt die Datenquellen-Auswahl
        /// </summary>
        /// <param name="show"></param>
        public void ShowBindingSource(bool show)
        {
            lblBindingSource.Visible = show;
            cbBindingSource.Visible = show;
        }

        /// <summary>
        ///     Zeigt die Hintergrundentfernung
        /// </summary>
        /// <param name="show"></param>
        public void ShowRemoveWebcam(bool show)
        {
            chkWebcamRemoveBackground.Visible = show;
        }

        /// <summary>
        ///     Zeigt die Anzeige-Einstellungen
        /// </summary>
        /// <param name="show"></param>
        public void ShowDisplaySettings(bool show)
        {
            showDisplaySettings = show;
            cbWebcam.Visible = show;
            lblWebcamSelection.Visible = show;
            cbResolutionSelection.Visible = show;
            lblResolutionSelection.Visible = show;

            // The data-source box is shown exactly when the camera and resolution boxes are
            // hidden.
            ShowBindingSource(!show);
        }

        /// <summary>
        ///     Aktualisiert alle Visual-Controls entsprechend des aktuellen Modus
        /// </summary>
        private void UpdateModus()
        {
            // The limits are widened to the full int range before any value is set, because
            // assigning a NumericUpDown value outside its limits throws.
            nudWebcamX.Maximum = Int32.MaxValue;
            nudWebcamY.Maximum = Int32.MaxValue;
            nudWebcamX.Minimum = Int32.MinValue;
            nudWebcamY.Minimum = Int32.MinValue;

            nudWebcamScale.Unit = "%";

            switch (Modus)
            {
                // Display mode uses whole pixels in steps of 1, offers no background removal, and
                // lets the user pick the camera and resolution directly.
                case KonfigurationsModus.Anzeige:
                    nudWebcamX.Unit = "px";
                    nudWebcamY.Unit = "px";

                    nudWebcamX.DecimalPlaces = 0;
                    nudWebcamY.DecimalPlaces = 0;

                    nudWebcamX.Increment = 1.0m;
                    nudWebcamY.Increment = 1.0m;

                    chkWebcamRemoveBackground.Visible = false;

                    ShowDisplaySettings(true);

                    break;
                // Print mode uses millimetres with two decimals in 0.1 steps and offers background
                // removal. The webcam is chosen through a data source instead of a device.
                case KonfigurationsModus.Drucken:
                    nudWebcamX.Unit = "mm";
                    nudWebcamY.Unit = "mm";

                    nudWebcamX.DecimalPlaces = 2;
                    nudWebcamY.DecimalPlaces = 2;

                    nudWebcamX.Increment = 0.1m;
                    nudWebcamY.Increment = 0.1m;

                    chkWebcamRemoveBackground.Visible = true;
                    ShowDisplaySettings(false);
                    break;
            }
        }

        public WebcamTemplate Template
        {
            get => template;
            set
            {
                template = value;
                // ApplySettings also reassigns the field from its argument and leaves
                // _propagateUpdate true when it returns.
                ApplySettings(Template);
            }
        }

        public string Title
        {
            get => title;
            set
            {
                title = value;
                gbWebcamTemplate.Text = Title;
            }
        }

        public string CheckboxText
        {
            get => checkboxText;
            set
            {
                checkboxText = value;
                chkWebcamShow.Text = CheckboxText;
            }
        }

        /// <summary>
        /// Konvertiert eine Vorlage in die äquivalente Unoberfdläche
        /// </summary>
        /// <param name="template"></param>
        public WebcamTemplateControl(WebcamTemplate template) : this()
        {
            _propagateUpdate = false;

            Template = template;

            ApplySettings(Template);

            _propagateUpdate = true;
        }

        public WebcamTemplateControl()
        {
            // The controls must exist before the device list is filled and the handlers are
            // attached. The resolution refill handler is attached inside InitializeComponent,
            // before HandleDataChanged, so on a camera change the resolution list is rebuilt
            // before DataChanged is raised.
            InitializeComponent();

            RefreshVideoDevices();
            chkWebcamShow.CheckedChanged += HandleDataChanged;

            nudWebcamX.ValueChanged += HandleDataChanged;
            nudWebcamY.ValueChanged += HandleDataChanged;
            nudWebcamScale.ValueChanged += HandleDataChanged;

            cbWebcam.SelectedIndexChanged += HandleDataChanged;
            cbResolutionSelection.SelectedIndexChanged += HandleDataChanged;

            chkWebcamRemoveBackground.CheckedChanged += HandleDataChanged;

            nudWebcamRotation.ValueChanged += HandleDataChanged;
            UpdateModus();
            AddValidation();
        }

        public void RefreshVideoDevices()
        {
            videoDevices.Clear();
            cbWebcam.Items.Clear();

            foreach (VideoDeviceInfo f in WebcamCapture.GetVideoDevices())
            {
                // Items.Add returns the new item's index. Since both collections were just
                // cleared, the keys run 0..n-1 in device order and match the box positions.
                videoDevices.Add(cbWebcam.Items.Add(f.Name), f);
            }
        }
        #endregion

        #region Methods

        public void ApplySettings(Template tpl)
        {
            // Throws InvalidCastException for any other template type.
            template = (WebcamTemplate)tpl;
            _propagateUpdate = false;

            nudWebcamX.Value = (decimal)template.Location.X;
            nudWebcamY.Value = (decimal)template.Location.Y;

            nudWebcamScale.Value = (decimal)template.Scale;

            chkWebcamShow.Checked = template.Show;

            nudWebcamRotation.Value = template.Rotation;
            chkWebcamRemoveBackground.Checked = template.RemoveBackground;

            #region Webcam

            // Webcam
            var firstFoundWebcam = videoDevices.Where(x => x.Value.DevicePath.Equals(template.WebcamMoniker));
            // Matching is by device path. If no connected device matches, the camera and
            // resolution selections are left as they were.
            if (firstFoundWebcam.Any())
            {
                // When the index changes, this runs cbWebcam_SelectedIndexChanged, which refills
                // the resolution list for this device, so the count check below sees that device's
                // resolutions.
                cbWebcam.SelectedIndex = firstFoundWebcam.First().Key;

                // Resolution
                if (cbResolutionSelection.Items.Count > template.ResolutionIndex)
                {
                    // Applied only if in range: with three resolutions listed, index 2 is selected
                    // and index 3 is skipped, while -1 clears the selection.
                    cbResolutionSelection.SelectedIndex = template.ResolutionIndex;
                }
            }

            #endregion

            // Die Datenquelle der Vorlage wählen, auch wenn die Liste schon gefüllt ist (z.B. beim Duplizieren)
            BuildBindingSourceBox(template.BoundIdentifier);

            _propagateUpdate = true;
        }

        public Template GetTemplate()
        {
            // Builds a fresh template on each call. ZIndex and Identifier have no controls and are
            // carried over from the current Template. An empty camera selection yields a null
            // moniker, and an empty resolution selection yields ResolutionIndex -1.
            var template = new WebcamTemplate
            {
                Location = new PointF((float)nudWebcamX.Value, (float)nudWebcamY.Value),
                Scale = (float)nudWebcamScale.Value,
                Show = chkWebcamShow.Checked,
                ZIndex = Template.ZIndex,
                Identifier = Template.Identifier,
                RemoveBackground = chkWebcamRemoveBackground.Checked,
                // Webcam
                WebcamMoniker = cbWebcam.SelectedIndex < 0 ? null : videoDevices[cbWebcam.SelectedIndex].DevicePath,
                ResolutionIndex = cbResolutionSelection.SelectedIndex,
                Rotation = (int)nudWebcamRotation.Value,
                // Binding
                BoundIdentifier = GetSelectedUid(),
            };
            return template;
        }

        public void AddValidation()
        {
            // Each rule has the form (shown and condition) or not shown, so values are checked
            // only while the webcam is shown; for example, X = -5 passes when the box is
            // unchecked.
            FormsExtension.AddValidation(nudWebcamX, () => chkWebcamShow.Checked && nudWebcamX.Value >= 0 || !chkWebcamShow.Checked, "Die X Position der Webcam muss größer gleich 0 sein");
            FormsExtension.AddValidation(nudWebcamY, () => chkWebcamShow.Checked && nudWebcamY.Value >= 0 || !chkWebcamShow.Checked, "Die Y Position der Webcam muss größer gleich 0 sein");
            FormsExtension.AddValidation(nudWebcamScale, () => chkWebcamShow.Checked && nudWebcamScale.Value > 0 || !chkWebcamShow.Checked, "Die Skalierung der Webcam muss größer 0 sein");
            // SelectedIndex -1 is never a key, so an unselected or empty camera list fails this
            // rule. It applies only where the camera box is shown; a label's webcam is bound by its
            // data source.
            FormsExtension.AddValidation(cbWebcam, () => chkWebcamShow.Checked && videoDevices.ContainsKey(cbWebcam.SelectedIndex) && videoDevices.Count > 0 || !chkWebcamShow.Checked || !showDisplaySettings, "Es muss eine korrekte Webcam ausgewählt werden");
        }

        public event EventHandler DataChanged;

        private void HandleDataChanged(object sender, EventArgs e)
        {
            // Single sink for every control event subscribed in the constructor.
            if (_propagateUpdate) OnDataChanged(e);
        }

        protected virtual void OnDataChanged(EventArgs e)
        {
            // Raises the event with this control as sender and does nothing when there are no
            // subscribers.
            DataChanged?.Invoke(this, e);
        }
        #endregion

        private void cbWebcam_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Cleared first so that a deselected or unknown camera leaves an empty resolution
            // list.
            cbResolutionSelection.Items.Clear();

            if (cbWebcam.SelectedIndex >= 0 && videoDevices.ContainsKey(cbWebcam.SelectedIndex))
            {
                // Resolutions are queried by the device's own Index, not by its box position, and
                // each one shows as, for example, 1280x720@30FPS.
                foreach (var videoCapability in WebcamCapture.GetResolutions(videoDevices[cbWebcam.SelectedIndex].Index))
                {
                    cbResolutionSelection.Items.Add(string.Format("{0}x{1}@{2}FPS", videoCapability.Width,
                        videoCapability.Height, videoCapability.FrameRate));
                }
            }
        }

        public void UpdateModus(KonfigurationsModus modus)
        {
            Modus = modus;
            UpdateModus();
        }

        private string GetSelectedUid()
        {
            // Falls back to the template's stored identifier when nothing is selected or the item
            // is not a string pair, so an empty or unbound box keeps the existing binding.
            if (cbBindingSource.SelectedItem == null)
            {
                return template.BoundIdentifier;
            }
            else
            {
                try
                {
                    // Items of a BindingSource over the dictionary are
                    // KeyValuePair<string,string>. The unboxing cast throws for anything else,
                    // which is caught below.
                    var selected = (KeyValuePair<string, string>)cbBindingSource.SelectedItem;
                    return selected.Key;
                }
                catch (Exception)
                {
                    return template.BoundIdentifier;
                }
            }
        }

        public void SetLayers(List<Layer> layers)
        {
            // Captured before the dictionary is cleared so that the rebuilt box can restore the
            // same layer if it is still present.
            string selected = GetSelectedUid();

            webcamBindingSources.Clear();

            // Uses an exact runtime type match, so subclasses of WebcamTemplate are not listed. A
            // repeated Identifier makes Add throw.
            foreach (var layer in layers.Where(x => x.Data.GetType() == typeof(WebcamTemplate)))
            {
                webcamBindingSources.Add(layer.Identifier, string.Format("[{0}]: {1}", layer.Index + 1, layer.Name));
            }

            BuildBindingSourceBox(selected);
        }

        private void BuildBindingSourceBox(string selectedUid)
        {
            // DataSource is cleared first because Items.Clear throws while a data source is bound.
            cbBindingSource.DataSource = null;
            cbBindingSource.Items.Clear();

            // With no webcam layers, the box stays empty and unbound.
            if (webcamBindingSources.Count > 0)
            {
                // Set before DataSource so the bound items show the label and return the
                // identifier as SelectedValue.
                cbBindingSource.DisplayMember = "Value";
                cbBindingSource.ValueMember = "Key";
                cbBindingSource.DataSource = new BindingSource(webcamBindingSources, null);

                // An identifier that is not in the list is ignored rather than selected.
                if (!string.IsNullOrWhiteSpace(selectedUid))
                {
                    if (webcamBindingSources.ContainsKey(selectedUid))
                    {
                        cbBindingSource.SelectedValue = selectedUid;
                    }
                }
            }
        }

        #region Designer Stuff

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }


            // Detaches the forwarding handlers on the show, position, scale, camera and background
            // controls before the base class disposes the children.
            chkWebcamShow.CheckedChanged -= HandleDataChanged;

            nudWebcamX.ValueChanged -= HandleDataChanged;
            nudWebcamY.ValueChanged -= HandleDataChanged;
            nudWebcamScale.ValueChanged -= HandleDataChanged;

            cbWebcam.SelectedIndexChanged -= HandleDataChanged;

            chkWebcamRemoveBackground.CheckedChanged -= HandleDataChanged;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the group box and its child controls with fixed positions, tab order and labels,
        /// and sets the rotation box limits. The numeric boxes are wrapped in BeginInit/EndInit so
        /// their values are applied after setup.
        /// </summary>
        private void InitializeComponent()
        {
            this.gbWebcamTemplate = new System.Windows.Forms.GroupBox();
            this.lblWebcamRotation = new System.Windows.Forms.Label();
            this.lblResolutionSelection = new System.Windows.Forms.Label();
            this.cbResolutionSelection = new System.Windows.Forms.ComboBox();
            this.lblTextY = new System.Windows.Forms.Label();
            this.lblTextX = new System.Windows.Forms.Label();
            this.chkWebcamRemoveBackground = new System.Windows.Forms.CheckBox();
            this.lblWebcamSelection = new System.Windows.Forms.Label();
            this.cbWebcam = new System.Windows.Forms.ComboBox();
            this.lblWebcamScale = new System.Windows.Forms.Label();
            this.chkWebcamShow = new System.Windows.Forms.CheckBox();
            this.nudWebcamRotation = new ElveZo.Controls.NumericUpDownWithUnit();
            this.nudWebcamY = new ElveZo.Controls.NumericUpDownWithUnit();
            this.nudWebcamX = new ElveZo.Controls.NumericUpDownWithUnit();
            this.nudWebcamScale = new ElveZo.Controls.NumericUpDownWithUnit();
            this.cbBindingSource = new System.Windows.Forms.ComboBox();
            this.lblBindingSource = new System.Windows.Forms.Label();
            this.gbWebcamTemplate.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudWebcamRotation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudWebcamY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudWebcamX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudWebcamScale)).BeginInit();
            this.SuspendLayout();
            // 
            // gbWebcamTemplate
            // 
            this.gbWebcamTemplate.Controls.Add(this.lblBindingSource);
            this.gbWebcamTemplate.Controls.Add(this.cbBindingSource);
            this.gbWebcamTemplate.Controls.Add(this.lblWebcamRotation);
            this.gbWebcamTemplate.Controls.Add(this.nudWebcamRotation);
            this.gbWebcamTemplate.Controls.Add(this.lblResolutionSelection);
            this.gbWebcamTemplate.Controls.Add(this.cbResolutionSelection);
            this.gbWebcamTemplate.Controls.Add(this.lblTextY);
            this.gbWebcamTemplate.Controls.Add(this.lblTextX);
            this.gbWebcamTemplate.Controls.Add(this.nudWebcamY);
            this.gbWebcamTemplate.Controls.Add(this.nudWebcamX);
            this.gbWebcamTemplate.Controls.Add(this.chkWebcamRemoveBackground);
            this.gbWebcamTemplate.Controls.Add(this.lblWebcamSelection);
            this.gbWebcamTemplate.Controls.Add(this.cbWebcam);
            this.gbWebcamTemplate.Controls.Add(this.lblWebcamScale);
            this.gbWebcamTemplate.Controls.Add(this.nudWebcamScale);
            this.gbWebcamTemplate.Controls.Add(this.chkWebcamShow);
            this.gbWebcamTemplate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbWebcamTemplate.Location = new System.Drawing.Point(0, 0);
            this.gbWebcamTemplate.Name = "gbWebcamTemplate";
            this.gbWebcamTemplate.Size = new System.Drawing.Size(403, 215);
            this.gbWebcamTemplate.TabIndex = 0;
            this.gbWebcamTemplate.TabStop = false;
            this.gbWebcamTemplate.Text = "Webcam Einstellungen";
            // 
            // cbBindingSource
            // 
            this.cbBindingSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBindingSource.FormattingEnabled = true;
            this.cbBindingSource.Location = new System.Drawing.Point(263, 71);
            this.cbBindingSource.Name = "cbBindingSource";
            this.cbBindingSource.Size = new System.Drawing.Size(134, 21);
            this.cbBindingSource.TabIndex = 14;
            // 
            // lblBindingSource
            // 
            this.lblBindingSource.AutoSize = true;
            this.lblBindingSource.Location = new System.Drawing.Point(190, 74);
            this.lblBindingSource.Name = "lblBindingSource";
            this.lblBindingSource.Size = new System.Drawing.Size(67, 13);
            this.lblBindingSource.TabIndex = 15;
            this.lblBindingSource.Text = "Datenquelle:";
            // 
            // lblWebcamRotation
            // 
            this.lblWebcamRotation.AutoSize = true;
            this.lblWebcamRotation.Location = new System.Drawing.Point(14, 157);
            this.lblWebcamRotation.Name = "lblWebcamRotation";
            this.lblWebcamRotation.Size = new System.Drawing.Size(50, 13);
            this.lblWebcamRotation.TabIndex = 13;
            this.lblWebcamRotation.Text = "Rotation:";
            // 
            // lblResolutionSelection
            // 
            this.lblResolutionSelection.AutoSize = true;
            this.lblResolutionSelection.Location = new System.Drawing.Point(11, 130);
            this.lblResolutionSelection.Name = "lblResolutionSelection";
            this.lblResolutionSelection.Size = new System.Drawing.Size(57, 13);
            this.lblResolutionSelection.TabIndex = 10;
            this.lblResolutionSelection.Text = "Auflösung:";
            // 
            // cbResolutionSelection
            // 
            this.cbResolutionSelection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbResolutionSelection.FormattingEnabled = true;
            this.cbResolutionSelection.Location = new System.Drawing.Point(70, 127);
            this.cbResolutionSelection.Name = "cbResolutionSelection";
            this.cbResolutionSelection.Size = new System.Drawing.Size(114, 21);
            this.cbResolutionSelection.TabIndex = 11;
            // 
            // lblTextY
            // 
            this.lblTextY.AutoSize = true;
            this.lblTextY.Location = new System.Drawing.Point(102, 48);
            this.lblTextY.Name = "lblTextY";
            this.lblTextY.Size = new System.Drawing.Size(17, 13);
            this.lblTextY.TabIndex = 3;
            this.lblTextY.Text = "Y:";
            // 
            // lblTextX
            // 
            this.lblTextX.AutoSize = true;
            this.lblTextX.Location = new System.Drawing.Point(2, 48);
            this.lblTextX.Name = "lblTextX";
            this.lblTextX.Size = new System.Drawing.Size(17, 13);
            this.lblTextX.TabIndex = 1;
            this.lblTextX.Text = "X:";
            // 
            // chkWebcamRemoveBackground
            // 
            this.chkWebcamRemoveBackground.AutoSize = true;
            this.chkWebcamRemoveBackground.Location = new System.Drawing.Point(70, 192);
            this.chkWebcamRemoveBackground.Name = "chkWebcamRemoveBackground";
            this.chkWebcamRemoveBackground.Size = new System.Drawing.Size(135, 17);
            this.chkWebcamRemoveBackground.TabIndex = 9;
            this.chkWebcamRemoveBackground.Text = "Hintergrund entfernen?";
            this.chkWebcamRemoveBackground.UseVisualStyleBackColor = true;
            // 
            // lblWebcamSelection
            // 
            this.lblWebcamSelection.AutoSize = true;
            this.lblWebcamSelection.Location = new System.Drawing.Point(12, 103);
            this.lblWebcamSelection.Name = "lblWebcamSelection";
            this.lblWebcamSelection.Size = new System.Drawing.Size(53, 13);
            this.lblWebcamSelection.TabIndex = 7;
            this.lblWebcamSelection.Text = "Webcam:";
            // 
            // cbWebcam
            // 
            this.cbWebcam.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbWebcam.FormattingEnabled = true;
            this.cbWebcam.Location = new System.Drawing.Point(71, 100);
            this.cbWebcam.Name = "cbWebcam";
            this.cbWebcam.Size = new System.Drawing.Size(113, 21);
            this.cbWebcam.TabIndex = 8;
            this.cbWebcam.SelectedIndexChanged += new System.EventHandler(this.cbWebcam_SelectedIndexChanged);
            // 
            // lblWebcamScale
            // 
            this.lblWebcamScale.AutoSize = true;
            this.lblWebcamScale.Location = new System.Drawing.Point(5, 74);
            this.lblWebcamScale.Name = "lblWebcamScale";
            this.lblWebcamScale.Size = new System.Drawing.Size(60, 13);
            this.lblWebcamScale.TabIndex = 5;
            this.lblWebcamScale.Text = "Skalierung:";
            // 
            // chkWebcamShow
            // 
            this.chkWebcamShow.AutoSize = true;
            this.chkWebcamShow.Location = new System.Drawing.Point(9, 19);
            this.chkWebcamShow.Name = "chkWebcamShow";
            this.chkWebcamShow.Size = new System.Drawing.Size(121, 17);
            this.chkWebcamShow.TabIndex = 0;
            this.chkWebcamShow.Text = "Webcam anzeigen?";
            this.chkWebcamShow.UseVisualStyleBackColor = true;
            // 
            // nudWebcamRotation
            // 
            this.nudWebcamRotation.Location = new System.Drawing.Point(70, 155);
            this.nudWebcamRotation.Maximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
            this.nudWebcamRotation.Minimum = new decimal(new int[] {
            360,
            0,
            0,
            -2147483648});
            this.nudWebcamRotation.Name = "nudWebcamRotation";
            this.nudWebcamRotation.Size = new System.Drawing.Size(120, 20);
            this.nudWebcamRotation.TabIndex = 12;
            this.nudWebcamRotation.Unit = "°";
            this.nudWebcamRotation.UnitFirst = false;
            // 
            // nudWebcamY
            // 
            this.nudWebcamY.Location = new System.Drawing.Point(129, 46);
            this.nudWebcamY.Name = "nudWebcamY";
            this.nudWebcamY.Size = new System.Drawing.Size(55, 20);
            this.nudWebcamY.TabIndex = 4;
            this.nudWebcamY.Unit = null;
            this.nudWebcamY.UnitFirst = false;
            // 
            // nudWebcamX
            // 
            this.nudWebcamX.Location = new System.Drawing.Point(25, 46);
            this.nudWebcamX.Name = "nudWebcamX";
            this.nudWebcamX.Size = new System.Drawing.Size(55, 20);
            this.nudWebcamX.TabIndex = 2;
            this.nudWebcamX.Unit = null;
            this.nudWebcamX.UnitFirst = false;
            // 
            // nudWebcamScale
            // 
            this.nudWebcamScale.Location = new System.Drawing.Point(71, 72);
            this.nudWebcamScale.Name = "nudWebcamScale";
            this.nudWebcamScale.Size = new System.Drawing.Size(113, 20);
            this.nudWebcamScale.TabIndex = 6;
            this.nudWebcamScale.Unit = null;
            this.nudWebcamScale.UnitFirst = false;
            // 
            // WebcamTemplateControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbWebcamTemplate);
            this.Name = "WebcamTemplateControl";
            this.Size = new System.Drawing.Size(403, 215);
            this.gbWebcamTemplate.ResumeLayout(false);
            this.gbWebcamTemplate.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudWebcamRotation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudWebcamY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudWebcamX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudWebcamScale)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox gbWebcamTemplate;
        private System.Windows.Forms.Label lblWebcamScale;
        /// <summary>
        /// Holds the scale in percent, the unit set in UpdateModus.
        /// </summary>
        private NumericUpDownWithUnit nudWebcamScale;
        private System.Windows.Forms.CheckBox chkWebcamShow;
        private System.Windows.Forms.Label lblWebcamSelection;
        private System.Windows.Forms.ComboBox cbWebcam;
        private System.Windows.Forms.CheckBox chkWebcamRemoveBackground;
        private System.Windows.Forms.Label lblTextY;
        private System.Windows.Forms.Label lblTextX;
        private NumericUpDownWithUnit nudWebcamY;
        private NumericUpDownWithUnit nudWebcamX;
        private System.Windows.Forms.Label lblResolutionSelection;
        private System.Windows.Forms.ComboBox cbResolutionSelection;
        private NumericUpDownWithUnit nudWebcamRotation;
        private System.Windows.Forms.Label lblWebcamRotation;
        private System.Windows.Forms.Label lblBindingSource;
        private System.Windows.Forms.ComboBox cbBindingSource;
    }
}
