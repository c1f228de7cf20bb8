/*
 * Edits an ImageTemplate through a WinForms user control. ApplySettings copies a template's image
 * path, position, scale, visibility, sizing mode and size into the child inputs, and GetTemplate
 * builds a new ImageTemplate from those inputs, carrying ZIndex and Identifier over from the
 * current Template. User edits raise DataChanged through HandleDataChanged, which the
 * _propagateUpdate flag mutes while values are written from code. Modus switches the position and
 * size inputs between whole pixels and two-decimal millimetres. Validation rules registered at
 * construction only check fields that matter while the image is shown.
 */
using ElveZo.Controls;
using ElveZo.Libraries;
using ElveZo.Templates;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ElveZo
{
    [Name("Bild", "*")]
    [KonfigurationsModus(KonfigurationsModus.Anzeige, KonfigurationsModus.Drucken)]
    [CorrespondingType(typeof(ImageTemplate))]
    public class ImageTemplateControl : UserControl, ITemplateControl
    {
        /// <summary>
        /// Starts as a new ImageTemplate so GetTemplate can read ZIndex and Identifier before any
        /// template has been assigned.
        /// </summary>
        private ImageTemplate template = new ImageTemplate();
        public ImageTemplate Template
        {
            get => template;
            set
            {
                // Assigning a template pushes its values into the inputs at once, and
                // ApplySettings mutes DataChanged while it does so, so this assignment is not
                // reported as a user edit.
                template = value;
                ApplySettings(Template);
            }
        }

        private string title;
        public string Title
        {
            get => title;
            set
            {
                title = value;
                gbImageTemplate.Text = Title;
            }
        }

        private string checkboxText;
        public string CheckboxText
        {
            get => checkboxText;
            set
            {
                checkboxText = value;
                chkImageShow.Text = CheckboxText;
            }
        }
        /// <summary>
        /// Reference area used by FitWidth, FitHeight, CenterHorizontal and CenterVertical as the
        /// target size for fitting and centring.
        /// </summary>
        public float ReferenceWidth { get; set; } = -1;
        public float ReferenceHeight { get; set; } = -1;

        private KonfigurationsModus modus = KonfigurationsModus.Anzeige;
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
        /// While false, HandleDataChanged swallows the events of the child inputs, so values
        /// written from code do not raise DataChanged; ApplySettings clears it before writing and
        /// sets it again afterwards.
        /// </summary>
        private bool _propagateUpdate = true;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Chains to the parameterless constructor so the child controls exist and their handlers
        /// are wired before the template values are written into them.
        /// </summary>
        public ImageTemplateControl(ImageTemplate template): this()
        {
            _propagateUpdate = false;
            Template = template;
            ApplySettings(Template);
            _propagateUpdate = true;
        }

        /// <summary>
        /// Loads the file named in the path box to read its pixel dimensions and disposes the image
        /// right away; a blank path or a missing file yields (-1, -1), which callers skip through
        /// their positive-size check.
        /// </summary>
        Size GetImagePixelSize()
        {
            if (!string.IsNullOrWhiteSpace(tbImagePath.Text))
            {
                if (File.Exists(tbImagePath.Text))
                {
                    using var image = Image.FromFile(tbImagePath.Text);
                    return image.Size;
                }
            }
            return new Size(-1, -1);
        }

        void FitWidth()
        {
            var size = GetImagePixelSize();
            if (size.Width > 0 && size.Height > 0)
            {
                if (rbtnScale.Checked)
                {
                    // Scale percentage that makes the image as wide as the reference, rounded
                    // down: an 800 px wide image with a reference width of 600 gives floor(0.75 *
                    // 100) = 75. It only applies in scale mode.
                    nudImageScale.Value = (decimal)Math.Floor((ReferenceWidth / size.Width) * 100);
                }
            }
        }
        void FitHeight()
        {
            var size = GetImagePixelSize();
            if (size.Width > 0 && size.Height > 0)
            {
                if (rbtnScale.Checked)
                {
                    // Same as FitWidth for height: a 400 px tall image with a reference height of
                    // 300 gives floor(0.75 * 100) = 75.
                    nudImageScale.Value = (decimal)Math.Floor((ReferenceHeight / size.Height) * 100);
                }
            }
        }
        void CenterHorizontal()
        {
            var size = GetImagePixelSize();
            if (size.Width > 0 && size.Height > 0)
            {
                // Places the image centre at half the reference width using the unscaled pixel
                // width: reference 600 and width 200 give X = 300 - 100 = 200; size.Width / 2 is
                // integer division, so 201 / 2 is 100.
                nudImageX.Value = (decimal)(ReferenceWidth / 2 - size.Width / 2);
            }
        }
        void CenterVertical()
        {
            var size = GetImagePixelSize();
            if (size.Width > 0 && size.Height > 0)
            {
                nudImageY.Value = (decimal)(ReferenceHeight / 2 - size.Height / 2);
            }
        }

        void UpdateModus()
        {
            // Lifts the upper limits, and the lower limits for X and Y, so stored values are not
            // clamped by the input bounds; size and scale keep their existing minimum.
            nudImageX.Maximum = int.MaxValue;
            nudImageY.Maximum = int.MaxValue;
            nudImageX.Minimum = int.MinValue;
            nudImageY.Minimum = int.MinValue;
            nudAbsoluteHeight.Maximum = int.MaxValue;
            nudAbsoluteWidth.Maximum = int.MaxValue;
            nudImageScale.Maximum = int.MaxValue;
            // Scale stays a percentage in both modes, so only position and size depend on Modus.
            nudImageScale.Unit = "%";

            switch (Modus)
            {
                // Display mode uses whole pixel values stepping by 1.
                case KonfigurationsModus.Anzeige:
                    nudAbsoluteHeight.Unit = "px";
                    nudAbsoluteWidth.Unit = "px";
                    nudImageX.Unit = "px";
                    nudImageY.Unit = "px";
                    nudAbsoluteHeight.DecimalPlaces = 0;
                    nudAbsoluteWidth.DecimalPlaces = 0;
                    nudImageX.DecimalPlaces = 0;
                    nudImageY.DecimalPlaces = 0;
                    nudAbsoluteHeight.Increment = 1.0m;
                    nudAbsoluteWidth.Increment = 1.0m;
                    nudImageX.Increment = 1.0m;
                    nudImageY.Increment = 1.0m;

                    break;
                // Print mode uses millimetres with two decimals stepping by 0.1.
                case KonfigurationsModus.Drucken:
                    nudAbsoluteHeight.Unit = "mm";
                    nudAbsoluteWidth.Unit = "mm";
                    nudImageX.Unit = "mm";
                    nudImageY.Unit = "mm";
                    nudAbsoluteHeight.DecimalPlaces = 2;
                    nudAbsoluteWidth.DecimalPlaces = 2;
                    nudImageX.DecimalPlaces = 2;
                    nudImageY.DecimalPlaces = 2;
                    nudAbsoluteHeight.Increment = 0.1m;
                    nudAbsoluteWidth.Increment = 0.1m;
                    nudImageX.Increment = 0.1m;
                    nudImageY.Increment = 0.1m;
                    break;
            }
        }

        /// <summary>
        /// The checkbox and numeric inputs are wired to HandleDataChanged here, while the radio
        /// buttons get their own handlers in InitializeComponent. UpdateModus then applies the
        /// default display units before validation is registered.
        /// </summary>
        public ImageTemplateControl()
        {
            InitializeComponent();

            chkImageShow.CheckedChanged += HandleDataChanged;
            nudImageX.ValueChanged += HandleDataChanged;
            nudImageY.ValueChanged += HandleDataChanged;
            nudImageScale.ValueChanged += HandleDataChanged;
            nudAbsoluteHeight.ValueChanged += HandleDataChanged;
            nudAbsoluteWidth.ValueChanged += HandleDataChanged;

            UpdateModus();
            AddValidation();
        }

        public void ApplySettings(Template tpl)
        {
            // Throws InvalidCastException when given a Template that is not an ImageTemplate.
            var imgtpl = (ImageTemplate)tpl;
            // Programmatic writes below still fire ValueChanged and CheckedChanged, but
            // HandleDataChanged drops them while this is false, the radio button handlers included.
            _propagateUpdate = false;
            tbImagePath.Text = imgtpl.Image;
            nudImageX.Value = (decimal)imgtpl.Location.X;
            nudImageY.Value = (decimal)imgtpl.Location.Y;
            nudImageScale.Value = (decimal)imgtpl.Scale;
            chkImageShow.Checked = imgtpl.Show;
            // Only Absolute and Scale select a radio button; any other value leaves the current
            // choice. Checking one button unchecks the other in the same group box, and their
            // handlers still switch the visible sub-group while DataChanged stays muted.
            switch (imgtpl.SizingOptions)
            {
                case ImageSizingOptions.Absolute:
                    rbtnAbsolute.Checked = true;
                    break;
                case ImageSizingOptions.Scale:
                    rbtnScale.Checked = true;
                    break;
                default:
                    break;
            }

            nudAbsoluteWidth.Value = (decimal)imgtpl.Size.Width;
            nudAbsoluteHeight.Value = (decimal)imgtpl.Size.Height;
            _propagateUpdate = true;
        }
        /// <summary>
        /// Builds a fresh ImageTemplate instead of changing Template, so the caller decides whether
        /// to assign it. When neither radio button is checked, the sizing falls back to Absolute.
        /// </summary>
        public Template GetTemplate()
        {
            ImageSizingOptions sizingOptions = ImageSizingOptions.Absolute;

            if (rbtnAbsolute.Checked)
            {
                sizingOptions = ImageSizingOptions.Absolute;
            }
            else if (rbtnScale.Checked)
            {
                sizingOptions = ImageSizingOptions.Scale;
            }
            return new ImageTemplate
            {
                Image = tbImagePath.Text,
                Location = new PointF((float)nudImageX.Value, (float)nudImageY.Value),
                Scale = (float)nudImageScale.Value,
                Show = chkImageShow.Checked,
                ZIndex = Template.ZIndex,
                Identifier = Template.Identifier,
                Size = new SizeF((float)nudAbsoluteWidth.Value, (float)nudAbsoluteHeight.Value),
                SizingOptions = sizingOptions
            };
        }
        /// <summary>
        /// Every rule returns true while the image is not shown, so a hidden image always passes.
        /// The scale and size rules also apply only when their sizing mode is selected. The path
        /// rule is attached to the label, not to the read-only text box.
        /// </summary>
        public void AddValidation()
        {
            FormsExtension.AddValidation(nudImageX, () =>
            {
                if (chkImageShow.Checked)
                {
                    return nudImageX.Value >= 0;
                }
                return true;
            }, "Die X Position des Bild muss größer gleich 0 sein");
            FormsExtension.AddValidation(nudImageY, () =>
            {
                if (chkImageShow.Checked)
                {
                    return nudImageY.Value >= 0;
                }
                return true;
            }, "Die Y Position des Bild muss größer gleich 0 sein");
            FormsExtension.AddValidation(nudImageScale, () =>
            {
                if (chkImageShow.Checked && rbtnScale.Checked)
                {
                    return nudImageScale.Value > 0;
                }
                return true;
            }, "Die Skalierung des Bild muss größer 0% sein");
            FormsExtension.AddValidation(nudAbsoluteHeight, () =>
            {
                if (chkImageShow.Checked && rbtnAbsolute.Checked)
                {
                    return nudAbsoluteHeight.Value > 0;
                }
                return true;
            }, "Die Höhe des Bild muss größer 0 sein");
            FormsExtension.AddValidation(nudAbsoluteWidth, () =>
            {
                if (chkImageShow.Checked && rbtnAbsolute.Checked)
                {
                    return nudAbsoluteWidth.Value > 0;
                }
                return true;
            }, "Die Breite des Bild muss größer 0 sein");
            FormsExtension.AddValidation(lblImagePath, () =>
            {
                if (chkImageShow.Checked)
                {
                    return !string.IsNullOrWhiteSpace(tbImagePath.Text);
                }
                return true;
            }, "Es muss ein Bild ausgewählt werden");

        }

        private void btnImageSelect_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog()
            {
                Filter = "Bilder|*.png;*.jpeg;*.jpg",
                Title = "Bild auswählen...",
                CheckFileExists = true,
                CheckPathExists = true
            };

            // Opens the dialog in the folder of the current path, when there is one.
            if (!string.IsNullOrWhiteSpace(tbImagePath.Text))
            {
                dlg.InitialDirectory = Path.GetDirectoryName(tbImagePath.Text);
            }

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                tbImagePath.Text = dlg.FileName;
                // Raises DataChanged directly because the path text box has no change handler
                // wired to HandleDataChanged, so this event is not subject to _propagateUpdate.
                this.OnDataChanged(e);
            }
        }
        public event EventHandler DataChanged;

        void HandleDataChanged(object sender, EventArgs e)
        {
            if(_propagateUpdate) this.OnDataChanged(e);
        }

        protected virtual void OnDataChanged(EventArgs e)
        {
            DataChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Shows the group box for the selected sizing mode. Both groups start hidden in the
        /// designer, so neither appears while no radio button is checked.
        /// </summary>
        private void UpdateRadioButtonOptions()
        {
            if (rbtnAbsolute.Checked)
            {
                gbAbsolute.Visible = true;
                gbScale.Visible = false;
            }
            else if (rbtnScale.Checked)
            {
                gbScale.Visible = true;
                gbAbsolute.Visible = false;
            }
        }

        /// <summary>
        /// CheckedChanged fires on both the button being checked and the one being unchecked. Only
        /// the checked one forwards the event, so a mode switch raises DataChanged once.
        /// </summary>
        private void rbtnScale_CheckedChanged(object sender, EventArgs e)
        {
            UpdateRadioButtonOptions();
            if (rbtnScale.Checked) HandleDataChanged(sender, e);
        }

        private void rbtnAbsolute_CheckedChanged(object sender, EventArgs e)
        {
            UpdateRadioButtonOptions();
            if (rbtnAbsolute.Checked) HandleDataChanged(sender, e);
        }

        /// <summary>
        /// Sets Modus, whose setter reapplies units, ranges and step sizes to the inputs.
        /// </summary>
        public void UpdateModus(KonfigurationsModus modus)
        {
            this.Modus = modus;
            UpdateModus();
        }

        public void SetLayers(List<Layer> layers) { }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Detaches HandleDataChanged from the child inputs before base disposal tears down the
            // controls.
            chkImageShow.CheckedChanged -= HandleDataChanged;
            nudImageX.ValueChanged -= HandleDataChanged;
            nudImageY.ValueChanged -= HandleDataChanged;
            nudImageScale.ValueChanged -= HandleDataChanged;

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.gbImageTemplate = new System.Windows.Forms.GroupBox();
            this.nudImageY = new ElveZo.Controls.NumericUpDownWithUnit();
            this.nudImageX = new ElveZo.Controls.NumericUpDownWithUnit();
            this.gbAbsolute = new System.Windows.Forms.GroupBox();
            this.nudAbsoluteWidth = new ElveZo.Controls.NumericUpDownWithUnit();
            this.lblWidth = new System.Windows.Forms.Label();
            this.nudAbsoluteHeight = new ElveZo.Controls.NumericUpDownWithUnit();
            this.lblHeight = new System.Windows.Forms.Label();
            this.gbScale = new System.Windows.Forms.GroupBox();
            this.lblImageScale = new System.Windows.Forms.Label();
            this.nudImageScale = new ElveZo.Controls.NumericUpDownWithUnit();
            this.rbtnAbsolute = new System.Windows.Forms.RadioButton();
            this.rbtnScale = new System.Windows.Forms.RadioButton();
            this.lblImagePath = new System.Windows.Forms.Label();
            this.lblImageY = new System.Windows.Forms.Label();
            this.lblImageX = new System.Windows.Forms.Label();
            this.btnImageSelect = new System.Windows.Forms.Button();
            this.tbImagePath = new System.Windows.Forms.TextBox();
            this.chkImageShow = new System.Windows.Forms.CheckBox();
            this.gbImageTemplate.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudImageY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudImageX)).BeginInit();
            this.gbAbsolute.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudAbsoluteWidth)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudAbsoluteHeight)).BeginInit();
            this.gbScale.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudImageScale)).BeginInit();
            this.SuspendLayout();
            // 
            // gbImageTemplate
            // 
            this.gbImageTemplate.Controls.Add(this.nudImageY);
            this.gbImageTemplate.Controls.Add(this.nudImageX);
            this.gbImageTemplate.Controls.Add(this.gbAbsolute);
            this.gbImageTemplate.Controls.Add(this.gbScale);
            this.gbImageTemplate.Controls.Add(this.rbtnAbsolute);
            this.gbImageTemplate.Controls.Add(this.rbtnScale);
            this.gbImageTemplate.Controls.Add(this.lblImagePath);
            this.gbImageTemplate.Controls.Add(this.lblImageY);
            this.gbImageTemplate.Controls.Add(this.lblImageX);
            this.gbImageTemplate.Controls.Add(this.btnImageSelect);
            this.gbImageTemplate.Controls.Add(this.tbImagePath);
            this.gbImageTemplate.Controls.Add(this.chkImageShow);
            this.gbImageTemplate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbImageTemplate.Location = new System.Drawing.Point(0, 0);
            this.gbImageTemplate.Name = "gbImageTemplate";
            this.gbImageTemplate.Size = new System.Drawing.Size(192, 187);
            this.gbImageTemplate.TabIndex = 0;
            this.gbImageTemplate.TabStop = false;
            this.gbImageTemplate.Text = "Bild Einstellungen";
            // 
            // nudImageY
            // 
            this.nudImageY.Location = new System.Drawing.Point(128, 39);
            this.nudImageY.Name = "nudImageY";
            this.nudImageY.Size = new System.Drawing.Size(55, 20);
            this.nudImageY.TabIndex = 19;
            this.nudImageY.Unit = null;
            this.nudImageY.UnitFirst = false;
            // 
            // nudImageX
            // 
            this.nudImageX.Location = new System.Drawing.Point(25, 39);
            this.nudImageX.Name = "nudImageX";
            this.nudImageX.Size = new System.Drawing.Size(55, 20);
            this.nudImageX.TabIndex = 18;
            this.nudImageX.Unit = null;
            this.nudImageX.UnitFirst = false;
            // 
            // gbAbsolute
            // 
            this.gbAbsolute.Controls.Add(this.nudAbsoluteWidth);
            this.gbAbsolute.Controls.Add(this.lblWidth);
            this.gbAbsolute.Controls.Add(this.nudAbsoluteHeight);
            this.gbAbsolute.Controls.Add(this.lblHeight);
            this.gbAbsolute.Location = new System.Drawing.Point(3, 81);
            this.gbAbsolute.Name = "gbAbsolute";
            this.gbAbsolute.Size = new System.Drawing.Size(186, 63);
            this.gbAbsolute.TabIndex = 17;
            this.gbAbsolute.TabStop = false;
            this.gbAbsolute.Text = "Absolut";
            this.gbAbsolute.Visible = false;
            // 
            // nudAbsoluteWidth
            // 
            this.nudAbsoluteWidth.Location = new System.Drawing.Point(9, 32);
            this.nudAbsoluteWidth.Name = "nudAbsoluteWidth";
            this.nudAbsoluteWidth.Size = new System.Drawing.Size(69, 20);
            this.nudAbsoluteWidth.TabIndex = 16;
            this.nudAbsoluteWidth.Unit = null;
            this.nudAbsoluteWidth.UnitFirst = false;
            // 
            // lblWidth
            // 
            this.lblWidth.AutoSize = true;
            this.lblWidth.Location = new System.Drawing.Point(6, 17);
            this.lblWidth.Name = "lblWidth";
            this.lblWidth.Size = new System.Drawing.Size(34, 13);
            this.lblWidth.TabIndex = 12;
            this.lblWidth.Text = "Breite";
            // 
            // nudAbsoluteHeight
            // 
            this.nudAbsoluteHeight.Location = new System.Drawing.Point(111, 33);
            this.nudAbsoluteHeight.Name = "nudAbsoluteHeight";
            this.nudAbsoluteHeight.Size = new System.Drawing.Size(69, 20);
            this.nudAbsoluteHeight.TabIndex = 15;
            this.nudAbsoluteHeight.Unit = null;
            this.nudAbsoluteHeight.UnitFirst = false;
            // 
            // lblHeight
            // 
            this.lblHeight.AutoSize = true;
            this.lblHeight.Location = new System.Drawing.Point(108, 16);
            this.lblHeight.Name = "lblHeight";
            this.lblHeight.Size = new System.Drawing.Size(33, 13);
            this.lblHeight.TabIndex = 14;
            this.lblHeight.Text = "Höhe";
            // 
            // gbScale
            // 
            this.gbScale.Controls.Add(this.lblImageScale);
            this.gbScale.Controls.Add(this.nudImageScale);
            this.gbScale.Location = new System.Drawing.Point(3, 82);
            this.gbScale.Name = "gbScale";
            this.gbScale.Size = new System.Drawing.Size(186, 63);
            this.gbScale.TabIndex = 16;
            this.gbScale.TabStop = false;
            this.gbScale.Text = "Skalierung";
            this.gbScale.Visible = false;
            // 
            // lblImageScale
            // 
            this.lblImageScale.AutoSize = true;
            this.lblImageScale.Location = new System.Drawing.Point(6, 16);
            this.lblImageScale.Name = "lblImageScale";
            this.lblImageScale.Size = new System.Drawing.Size(43, 13);
            this.lblImageScale.TabIndex = 5;
            this.lblImageScale.Text = "Prozent";
            // 
            // nudImageScale
            // 
            this.nudImageScale.Location = new System.Drawing.Point(9, 33);
            this.nudImageScale.Name = "nudImageScale";
            this.nudImageScale.Size = new System.Drawing.Size(63, 20);
            this.nudImageScale.TabIndex = 6;
            this.nudImageScale.Unit = null;
            this.nudImageScale.UnitFirst = false;
            // 
            // rbtnAbsolute
            // 
            this.rbtnAbsolute.AutoSize = true;
            this.rbtnAbsolute.Location = new System.Drawing.Point(104, 65);
            this.rbtnAbsolute.Name = "rbtnAbsolute";
            this.rbtnAbsolute.Size = new System.Drawing.Size(60, 17);
            this.rbtnAbsolute.TabIndex = 11;
            this.rbtnAbsolute.TabStop = true;
            this.rbtnAbsolute.Text = "Absolut";
            this.rbtnAbsolute.UseVisualStyleBackColor = true;
            this.rbtnAbsolute.CheckedChanged += new System.EventHandler(this.rbtnAbsolute_CheckedChanged);
            // 
            // rbtnScale
            // 
            this.rbtnScale.AutoSize = true;
            this.rbtnScale.Location = new System.Drawing.Point(6, 65);
            this.rbtnScale.Name = "rbtnScale";
            this.rbtnScale.Size = new System.Drawing.Size(69, 17);
            this.rbtnScale.TabIndex = 10;
            this.rbtnScale.TabStop = true;
            this.rbtnScale.Text = "Skalieren";
            this.rbtnScale.UseVisualStyleBackColor = true;
            this.rbtnScale.CheckedChanged += new System.EventHandler(this.rbtnScale_CheckedChanged);
            // 
            // lblImagePath
            // 
            this.lblImagePath.AutoSize = true;
            this.lblImagePath.Location = new System.Drawing.Point(6, 146);
            this.lblImagePath.Name = "lblImagePath";
            this.lblImagePath.Size = new System.Drawing.Size(86, 13);
            this.lblImagePath.TabIndex = 7;
            this.lblImagePath.Text = "Datei auswählen";
            // 
            // lblImageY
            // 
            this.lblImageY.AutoSize = true;
            this.lblImageY.Location = new System.Drawing.Point(101, 41);
            this.lblImageY.Name = "lblImageY";
            this.lblImageY.Size = new System.Drawing.Size(17, 13);
            this.lblImageY.TabIndex = 3;
            this.lblImageY.Text = "Y:";
            // 
            // lblImageX
            // 
            this.lblImageX.AutoSize = true;
            this.lblImageX.Location = new System.Drawing.Point(2, 41);
            this.lblImageX.Name = "lblImageX";
            this.lblImageX.Size = new System.Drawing.Size(17, 13);
            this.lblImageX.TabIndex = 1;
            this.lblImageX.Text = "X:";
            // 
            // btnImageSelect
            // 
            this.btnImageSelect.Location = new System.Drawing.Point(135, 162);
            this.btnImageSelect.Name = "btnImageSelect";
            this.btnImageSelect.Size = new System.Drawing.Size(36, 23);
            this.btnImageSelect.TabIndex = 9;
            this.btnImageSelect.Text = "...";
            this.btnImageSelect.UseVisualStyleBackColor = true;
            this.btnImageSelect.Click += new System.EventHandler(this.btnImageSelect_Click);
            // 
            // tbImagePath
            // 
            this.tbImagePath.Location = new System.Drawing.Point(9, 163);
            this.tbImagePath.Name = "tbImagePath";
            this.tbImagePath.ReadOnly = true;
            this.tbImagePath.Size = new System.Drawing.Size(120, 20);
            this.tbImagePath.TabIndex = 8;
            // 
            // chkImageShow
            // 
            this.chkImageShow.AutoSize = true;
            this.chkImageShow.Location = new System.Drawing.Point(9, 19);
            this.chkImageShow.Name = "chkImageShow";
            this.chkImageShow.Size = new System.Drawing.Size(95, 17);
            this.chkImageShow.TabIndex = 0;
            this.chkImageShow.Text = "Bild anzeigen?";
            this.chkImageShow.UseVisualStyleBackColor = true;
            // 
            // ImageTemplateControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbImageTemplate);
            this.Name = "ImageTemplateControl";
            this.Size = new System.Drawing.Size(192, 187);
            this.gbImageTemplate.ResumeLayout(false);
            this.gbImageTemplate.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudImageY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudImageX)).EndInit();
            this.gbAbsolute.ResumeLayout(false);
            this.gbAbsolute.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudAbsoluteWidth)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudAbsoluteHeight)).EndInit();
            this.gbScale.ResumeLayout(false);
            this.gbScale.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudImageScale)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Child controls created in InitializeComponent; the NumericUpDownWithUnit inputs show the
        /// Unit suffix that UpdateModus assigns.
        /// </summary>
        private System.Windows.Forms.GroupBox gbImageTemplate;
        private System.Windows.Forms.Label lblImagePath;
        private System.Windows.Forms.Label lblImageScale;
        private System.Windows.Forms.Label lblImageY;
        private System.Windows.Forms.Label lblImageX;
        private System.Windows.Forms.Button btnImageSelect;
        private System.Windows.Forms.TextBox tbImagePath;
        private NumericUpDownWithUnit nudImageScale;
        private System.Windows.Forms.CheckBox chkImageShow;
        private System.Windows.Forms.GroupBox gbAbsolute;
        private NumericUpDownWithUnit nudAbsoluteWidth;
        private System.Windows.Forms.Label lblWidth;
        private NumericUpDownWithUnit nudAbsoluteHeight;
        private System.Windows.Forms.Label lblHeight;
        private System.Windows.Forms.GroupBox gbScale;
        private System.Windows.Forms.RadioButton rbtnAbsolute;
        private System.Windows.Forms.RadioButton rbtnScale;
        private NumericUpDownWithUnit nudImageY;
        private NumericUpDownWithUnit nudImageX;
    }
}
