using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ElveZo.Libraries;
using ElveZo.Models;
using ElveZo.Templates;

namespace ElveZo.Controls
{
    [Name("Wechsel Text", "*")]
    [KonfigurationsModus(KonfigurationsModus.Anzeige)]
    [CorrespondingType(typeof(ChangeTextTemplate))]
    public class ChangeTextTemplateControl : UserControl, ITemplateControl
    {

        private ChangeTextTemplate template = new ChangeTextTemplate();

        /// <summary>
        /// Assigning replaces the template and immediately loads it into the controls.
        /// </summary>
        public ChangeTextTemplate Template {
            get { return template; }
            set {
                template = value;
                ApplySettings(Template);
            }
        }

        private string title;
        public string Title {
            get { return title; }
            set {
                title = value;
                gbTextChangeText.Text = Title;
            }
        }

        private string checkboxText;
        public string CheckboxText
        {
            get { return checkboxText; }
            set
            {
                checkboxText = value;
                chkTextShow.Text = CheckboxText;
            }
        }

        /// <summary>
        /// False while ApplySettings fills the controls, so programmatic changes do not raise
        /// DataChanged.
        /// </summary>
        private bool _propagateUpdate = true;

        public ChangeTextTemplateControl(ChangeTextTemplate template) : this() {
            // Assigning Template already runs ApplySettings, which sets _propagateUpdate back to
            // true when it finishes.
            _propagateUpdate = false;
            this.Template = template;
            this.ApplySettings(Template);
            _propagateUpdate = true;
        }

        public ChangeTextTemplateControl()
        {
            InitializeComponent();

            chkTextShow.CheckedChanged += HandleDataChanged;
            nudTextX.ValueChanged += HandleDataChanged;
            nudTextY.ValueChanged += HandleDataChanged;
            nudTextChangeTime.ValueChanged += HandleDataChanged;
            // Text edits are reported once focus leaves the box, not on every keystroke.
            rtbTextChangeText.Leave += HandleDataChanged;
            // The maximums must be raised before any template is loaded, since NumericUpDown
            // throws when Value is set outside Minimum..Maximum.
            UpdateModus();
            AddValidation();
        }
        

        public void ApplySettings(Template tpl)
        {
            // Throws InvalidCastException for any other template type.
            ChangeTextTemplate template = (ChangeTextTemplate)tpl;

            _propagateUpdate = false;

            // Minimum keeps the NumericUpDown default of 0, so coordinates and speed must be
            // non-negative to load.
            nudTextX.Value = (decimal)template.Location.X;
            nudTextY.Value = (decimal)template.Location.Y;
            chkTextShow.Checked = template.Show;

            nudTextY.Unit = "px";
            nudTextX.Unit = "px";

            tbTextFont.Text = template.TextSettings.FontString;
            pnlTextFontColor.BackColor = template.TextSettings.FontColor;

            nudTextChangeTime.Value = template.ScrollSpeed;
            rtbTextChangeText.Text = template.Text;
            _propagateUpdate = true;

        }

        /// <summary>
        /// ZIndex and Identifier have no editor here and are copied from Template, which therefore
        /// must not be null.
        /// </summary>
        public Template GetTemplate()
        {
            return new ChangeTextTemplate()
            {
                Location = new Point((int)nudTextX.Value, (int)nudTextY.Value),
                Show = chkTextShow.Checked,
                ZIndex = Template.ZIndex,
                Identifier = Template.Identifier,
                TextSettings = new TextSettings()
                {
                    FontString = tbTextFont.Text,
                    FontColor = pnlTextFontColor.BackColor
                },
                Text = rtbTextChangeText.Text,
                ScrollSpeed = (int) nudTextChangeTime.Value
            };
        }

         public void AddValidation()
        {
            // Every rule holds only while the text is shown. A hidden text passes with any values.
            nudTextX.AddValidation(() =>
            {
                if (chkTextShow.Checked) return nudTextX.Value >= 0;

                return true;
            }, "Die X Position des Text muss größer gleich 0 sein");

            nudTextY.AddValidation(() =>
            {
                if (chkTextShow.Checked) return nudTextY.Value >= 0;

                return true;
            }, "Die Y Position des Text muss größer gleich 0 sein");

            nudTextChangeTime.AddValidation(() =>
            {
                if (chkTextShow.Checked) return nudTextChangeTime.Value > 0;

                return true;
            }, "Die Geschwindigkeit muss größer als 0 sein");

            // The font rule is attached to the label, because tbTextFont is read-only and is
            // filled only by the font dialog.
            lblTextFont.AddValidation(() =>
            {
                if (chkTextShow.Checked)
                {
                    return !string.IsNullOrWhiteSpace(tbTextFont.Text);
                }

                return true;
            }, "Es muss eine Schriftart ausgewählt werden");

            chkTextShow.AddValidation(() =>
             {
                 if (chkTextShow.Checked)
                 {
                     return !string.IsNullOrWhiteSpace(rtbTextChangeText.Text);
                 }

                 return true;
             }, "Es muss ein Text angegeben werden");
        }

        private void btnSelectTextFont_Click(object sender, EventArgs e)
        {
            // The font is stored as this converter's string form, and the same converter parses it
            // back for the dialog.
            System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(Font));

            using FontDialog fontDialog = new FontDialog();

            fontDialog.FontMustExist = true;
            fontDialog.ShowColor = false;
            // The current text must be a string this converter accepts, since it becomes the
            // dialog's starting font.
            fontDialog.Font = (Font)converter.ConvertFromString(tbTextFont.Text); ;

            if (fontDialog.ShowDialog() == DialogResult.OK)
            {
                tbTextFont.Text = converter.ConvertToString(fontDialog.Font);
                // Raised directly, bypassing _propagateUpdate, because the read-only text box has
                // no change subscription.
                OnDataChanged(e);
            }
        }

        public event EventHandler DataChanged;

        private void HandleDataChanged(object sender, EventArgs e)
        {
            if(_propagateUpdate) OnDataChanged(e);
        }

        protected virtual void OnDataChanged(EventArgs e)
        {
            EventHandler handler = DataChanged;
            if (handler != null) handler(this, e);
        }

        private void pnlTextFontColor_Click(object sender, EventArgs e)
        {
            using ColorDialog colorDialog = new ColorDialog();
            colorDialog.Color = pnlTextFontColor.BackColor;
            colorDialog.FullOpen = true;
            colorDialog.AnyColor = true;

            if (colorDialog.ShowDialog() == DialogResult.OK)
            {
                // The colour is kept only in the panel's BackColor, so the change is raised
                // explicitly.
                pnlTextFontColor.BackColor = colorDialog.Color;
                OnDataChanged(e);
            }
        }

        /// <summary>
        /// The mode is ignored, because the limits are the same in every mode.
        /// </summary>
        public void UpdateModus(KonfigurationsModus modus)
        {
            UpdateModus();
        }

        public void UpdateModus()
        {
            nudTextX.Maximum = int.MaxValue;
            nudTextY.Maximum = int.MaxValue;
            nudTextChangeTime.Maximum = 2147483;
        }

        /// <summary>
        /// Setzt die verfügbaren Ebenen für das Steuerelement
        /// </summary>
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

            // Handlers are detached whether or not disposing is true.
            chkTextShow.CheckedChanged -= HandleDataChanged;
            nudTextX.ValueChanged -= HandleDataChanged;
            nudTextY.ValueChanged -= HandleDataChanged;
            nudTextChangeTime.ValueChanged -= HandleDataChanged;
            rtbTextChangeText.Leave -= HandleDataChanged;

            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private GroupBox gbTextChangeText;

        private NumericUpDownWithUnit nudTextChangeTime;
        private System.Windows.Forms.RichTextBox rtbTextChangeText;
        private System.Windows.Forms.Label lblTextChangeTime;
        private System.Windows.Forms.Panel pnlTextFontColor;
        private System.Windows.Forms.Button btnSelectTextFont;
        private System.Windows.Forms.Label lblTextFont;
        private System.Windows.Forms.TextBox tbTextFont;
        private System.Windows.Forms.Label lblTextY;
        private System.Windows.Forms.Label lblTextX;
        private System.Windows.Forms.CheckBox chkTextShow;
        private NumericUpDownWithUnit nudTextX;
        private NumericUpDownWithUnit nudTextY;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.gbTextChangeText = new System.Windows.Forms.GroupBox();
            this.lblTextChangeTime = new System.Windows.Forms.Label();
            this.pnlTextFontColor = new System.Windows.Forms.Panel();
            this.btnSelectTextFont = new System.Windows.Forms.Button();
            this.lblTextFont = new System.Windows.Forms.Label();
            this.tbTextFont = new System.Windows.Forms.TextBox();
            this.lblTextY = new System.Windows.Forms.Label();
            this.lblTextX = new System.Windows.Forms.Label();
            this.chkTextShow = new System.Windows.Forms.CheckBox();
            this.nudTextY = new ElveZo.Controls.NumericUpDownWithUnit();
            this.nudTextX = new ElveZo.Controls.NumericUpDownWithUnit();
            this.nudTextChangeTime = new ElveZo.Controls.NumericUpDownWithUnit();
            this.rtbTextChangeText = new System.Windows.Forms.RichTextBox();
            this.gbTextChangeText.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudTextY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTextX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTextChangeTime)).BeginInit();
            this.SuspendLayout();
            // 
            // gbTextChangeText
            // 
            this.gbTextChangeText.Controls.Add(this.lblTextChangeTime);
            this.gbTextChangeText.Controls.Add(this.pnlTextFontColor);
            this.gbTextChangeText.Controls.Add(this.btnSelectTextFont);
            this.gbTextChangeText.Controls.Add(this.lblTextFont);
            this.gbTextChangeText.Controls.Add(this.tbTextFont);
            this.gbTextChangeText.Controls.Add(this.lblTextY);
            this.gbTextChangeText.Controls.Add(this.lblTextX);
            this.gbTextChangeText.Controls.Add(this.chkTextShow);
            this.gbTextChangeText.Controls.Add(this.nudTextY);
            this.gbTextChangeText.Controls.Add(this.nudTextX);
            this.gbTextChangeText.Controls.Add(this.nudTextChangeTime);
            this.gbTextChangeText.Controls.Add(this.rtbTextChangeText);
            this.gbTextChangeText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbTextChangeText.Location = new System.Drawing.Point(0, 0);
            this.gbTextChangeText.Name = "gbTextChangeText";
            this.gbTextChangeText.Size = new System.Drawing.Size(325, 273);
            this.gbTextChangeText.TabIndex = 0;
            this.gbTextChangeText.TabStop = false;
            this.gbTextChangeText.Text = "Wechseltext";
            // 
            // lblTextChangeTime
            // 
            this.lblTextChangeTime.AutoSize = true;
            this.lblTextChangeTime.Location = new System.Drawing.Point(152, 81);
            this.lblTextChangeTime.Name = "lblTextChangeTime";
            this.lblTextChangeTime.Size = new System.Drawing.Size(65, 13);
            this.lblTextChangeTime.TabIndex = 9;
            this.lblTextChangeTime.Text = "Geschwindigkeit";
            // 
            // pnlTextFontColor
            // 
            this.pnlTextFontColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlTextFontColor.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pnlTextFontColor.Location = new System.Drawing.Point(262, 52);
            this.pnlTextFontColor.Name = "pnlTextFontColor";
            this.pnlTextFontColor.Size = new System.Drawing.Size(17, 20);
            this.pnlTextFontColor.TabIndex = 7;
            this.pnlTextFontColor.Click += new System.EventHandler(this.pnlTextFontColor_Click);
            // 
            // btnSelectTextFont
            // 
            this.btnSelectTextFont.Location = new System.Drawing.Point(285, 50);
            this.btnSelectTextFont.Name = "btnSelectTextFont";
            this.btnSelectTextFont.Size = new System.Drawing.Size(28, 23);
            this.btnSelectTextFont.TabIndex = 8;
            this.btnSelectTextFont.Text = "...";
            this.btnSelectTextFont.UseVisualStyleBackColor = true;
            this.btnSelectTextFont.Click += new System.EventHandler(this.btnSelectTextFont_Click);
            // 
            // lblTextFont
            // 
            this.lblTextFont.AutoSize = true;
            this.lblTextFont.Location = new System.Drawing.Point(127, 34);
            this.lblTextFont.Name = "lblTextFont";
            this.lblTextFont.Size = new System.Drawing.Size(103, 13);
            this.lblTextFont.TabIndex = 5;
            this.lblTextFont.Text = "Schriftart auswählen";
            // 
            // tbTextFont
            // 
            this.tbTextFont.Location = new System.Drawing.Point(130, 52);
            this.tbTextFont.Name = "tbTextFont";
            this.tbTextFont.ReadOnly = true;
            this.tbTextFont.Size = new System.Drawing.Size(133, 20);
            this.tbTextFont.TabIndex = 6;
            // 
            // lblTextY
            // 
            this.lblTextY.AutoSize = true;
            this.lblTextY.Location = new System.Drawing.Point(3, 67);
            this.lblTextY.Name = "lblTextY";
            this.lblTextY.Size = new System.Drawing.Size(17, 13);
            this.lblTextY.TabIndex = 3;
            this.lblTextY.Text = "Y:";
            // 
            // lblTextX
            // 
            this.lblTextX.AutoSize = true;
            this.lblTextX.Location = new System.Drawing.Point(3, 39);
            this.lblTextX.Name = "lblTextX";
            this.lblTextX.Size = new System.Drawing.Size(17, 13);
            this.lblTextX.TabIndex = 1;
            this.lblTextX.Text = "X:";
            // 
            // chkTextShow
            // 
            this.chkTextShow.AutoSize = true;
            this.chkTextShow.Location = new System.Drawing.Point(6, 19);
            this.chkTextShow.Name = "chkTextShow";
            this.chkTextShow.Size = new System.Drawing.Size(99, 17);
            this.chkTextShow.TabIndex = 0;
            this.chkTextShow.Text = "Text anzeigen?";
            this.chkTextShow.UseVisualStyleBackColor = true;
            // 
            // nudTextY
            // 
            this.nudTextY.Location = new System.Drawing.Point(33, 65);
            this.nudTextY.Name = "nudTextY";
            this.nudTextY.Size = new System.Drawing.Size(73, 20);
            this.nudTextY.TabIndex = 4;
            this.nudTextY.Unit = "px";
            this.nudTextY.UnitFirst = false;
            // 
            // nudTextX
            // 
            this.nudTextX.Location = new System.Drawing.Point(33, 37);
            this.nudTextX.Name = "nudTextX";
            this.nudTextX.Size = new System.Drawing.Size(73, 20);
            this.nudTextX.TabIndex = 2;
            this.nudTextX.Unit = "px";
            this.nudTextX.UnitFirst = false;
            // 
            // nudTextChangeTime
            // 
            this.nudTextChangeTime.Location = new System.Drawing.Point(223, 79);
            this.nudTextChangeTime.Name = "nudTextChangeTime";
            this.nudTextChangeTime.Size = new System.Drawing.Size(90, 20);
            this.nudTextChangeTime.TabIndex = 10;
            this.nudTextChangeTime.Unit = "px/s";
            this.nudTextChangeTime.UnitFirst = false;
            // 
            // rtbTextChangeText
            // 
            this.rtbTextChangeText.DetectUrls = false;
            this.rtbTextChangeText.Location = new System.Drawing.Point(6, 107);
            this.rtbTextChangeText.Name = "rtbTextChangeText";
            this.rtbTextChangeText.Size = new System.Drawing.Size(307, 153);
            this.rtbTextChangeText.TabIndex = 11;
            this.rtbTextChangeText.Text = "";
            // 
            // ChangeTextTemplateControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbTextChangeText);
            this.Name = "ChangeTextTemplateControl";
            this.Size = new System.Drawing.Size(325, 273);
            this.gbTextChangeText.ResumeLayout(false);
            this.gbTextChangeText.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudTextY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTextX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTextChangeTime)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
