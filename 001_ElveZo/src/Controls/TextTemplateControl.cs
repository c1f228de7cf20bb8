using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ElveZo.Libraries;
using ElveZo.Models;
using ElveZo.Templates;

namespace ElveZo.Controls
{
    [Name("Text", "*")]
    [KonfigurationsModus(KonfigurationsModus.Anzeige)]
    [CorrespondingType(typeof(LabelTemplate))]
    public class TextTemplateControl : UserControl, ITemplateControl
    {
        private LabelTemplate template = new LabelTemplate();
        public LabelTemplate Template { get {
                return template;
            } set {
                template = value;
                ApplySettings(Template);
            } }

        private string title;
        public string Title { get { return title; } set {
                title = value;
                gbShowText.Text = Title;
            } }

        private string checkboxText;
        public string CheckboxText
        {
            get { return checkboxText; }
            set
            {
                checkboxText = value;
                chkShowText.Text = CheckboxText;
            }
        }

        private bool _propagateUpdate = true;

        public TextTemplateControl(LabelTemplate template) : this() {
            _propagateUpdate = false;
            this.Template = template;
            this.ApplySettings(Template);
            _propagateUpdate = true;
        }

        public TextTemplateControl() {
            InitializeComponent();

            chkShowText.CheckedChanged += HandleDataChanged;
            nudTextX.ValueChanged += HandleDataChanged;
            nudTextY.ValueChanged += HandleDataChanged;
            rtbText.Leave += HandleDataChanged;
            UpdateModus();
            AddValidation();
        }

        public void ApplySettings(Template tpl) {
            LabelTemplate template = (LabelTemplate)tpl;

            _propagateUpdate = false;

            nudTextX.Value = (decimal)template.Location.X;
            nudTextY.Value = (decimal)template.Location.Y;
            chkShowText.Checked = template.Show;

            nudTextY.Unit = DEFINE.UNIT_MEASUREMENT;
            nudTextX.Unit = DEFINE.UNIT_MEASUREMENT;

            tbTextFont.Text = template.TextSettings.FontString;
            pnlTextFontColor.BackColor = template.TextSettings.FontColor;

            rtbText.Text = template.Text;

            _propagateUpdate = true;
        }

        public Template GetTemplate() {
            return new LabelTemplate() {
                Location = new Point((int)nudTextX.Value, (int)nudTextY.Value),
                Show = chkShowText.Checked,
                ZIndex = Template.ZIndex,
                Identifier = Template.Identifier,
                TextSettings = new TextSettings() {
                    FontString = tbTextFont.Text,
                    FontColor = pnlTextFontColor.BackColor
                },
                Text = rtbText.Text
            };
        }

        public void AddValidation() {
            nudTextX.AddValidation(() => {
                if (chkShowText.Checked) return nudTextX.Value >= 0;

                return true;
            }, DEFINE.ERROR_TEXT_X);

            nudTextY.AddValidation(() => {
                if (chkShowText.Checked) return nudTextY.Value >= 0;

                return true;
            }, DEFINE.ERROR_TEXT_Y);

            lblTextFont.AddValidation(() => {
                if (chkShowText.Checked) {
                    return !string.IsNullOrWhiteSpace(tbTextFont.Text);
                }

                return true;
            }, DEFINE.ERROR_TEXT_FONT);

            chkShowText.AddValidation(() => {
                if (chkShowText.Checked) {
                    return !string.IsNullOrWhiteSpace(rtbText.Text);
                }

                return true;
            }, DEFINE.ERROR_TEXT_TEXT);
        }

        #region Designer

        public void UpdateModus(KonfigurationsModus modus)
        {
            UpdateModus();
        }

        public void UpdateModus()
        {
            nudTextX.Maximum = int.MaxValue;
            nudTextY.Maximum = int.MaxValue;
        }

        private void btnSelectTextFont_Click(object sender, EventArgs e) {
            System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(Font));

            FontDialog fontDialog = new FontDialog();

            fontDialog.FontMustExist = true;
            fontDialog.ShowColor = false;
            fontDialog.Font = (Font)converter.ConvertFromString(tbTextFont.Text); ;

            if (fontDialog.ShowDialog() == DialogResult.OK) {
                tbTextFont.Text = converter.ConvertToString(fontDialog.Font);
                OnDataChanged(e);
            }
        }

        public event EventHandler DataChanged;

        private void HandleDataChanged(object sender, EventArgs e)
        {
            if (_propagateUpdate) OnDataChanged(e);
        }

        protected virtual void OnDataChanged(EventArgs e)
        {
            EventHandler handler = DataChanged;
            if (handler != null) handler(this, e);
        }

        private void pnlTextFontColor_Click(object sender, EventArgs e) {
            ColorDialog colorDialog = new ColorDialog();
            colorDialog.Color = pnlTextFontColor.BackColor;
            colorDialog.FullOpen = true;
            colorDialog.AnyColor = true;

            if (colorDialog.ShowDialog() == DialogResult.OK) {
                pnlTextFontColor.BackColor = colorDialog.Color;
                OnDataChanged(e);
            }
        }

        #endregion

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

            chkShowText.CheckedChanged -= HandleDataChanged;
            nudTextX.ValueChanged -= HandleDataChanged;
            nudTextY.ValueChanged -= HandleDataChanged;
            rtbText.Leave -= HandleDataChanged;

            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private GroupBox gbShowText;
        private Label lblTextY;
        private Label lblTextX;
        private CheckBox chkShowText;
        private NumericUpDownWithUnit nudTextX;
        private NumericUpDownWithUnit nudTextY;
        private Label lblTextFont;
        private TextBox tbTextFont;
        private Label lblHintTextDynamic;
        private RichTextBox rtbText;
        private Button btnSelectTextFont;
        private Panel pnlTextFontColor;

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
            this.gbShowText = new System.Windows.Forms.GroupBox();
            this.lblHintTextDynamic = new System.Windows.Forms.Label();
            this.btnSelectTextFont = new System.Windows.Forms.Button();
            this.pnlTextFontColor = new System.Windows.Forms.Panel();
            this.lblTextFont = new System.Windows.Forms.Label();
            this.tbTextFont = new System.Windows.Forms.TextBox();
            this.lblTextY = new System.Windows.Forms.Label();
            this.lblTextX = new System.Windows.Forms.Label();
            this.chkShowText = new System.Windows.Forms.CheckBox();
            this.nudTextY = new ElveZo.Controls.NumericUpDownWithUnit();
            this.nudTextX = new ElveZo.Controls.NumericUpDownWithUnit();
            this.rtbText = new System.Windows.Forms.RichTextBox();
            this.gbShowText.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudTextY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTextX)).BeginInit();
            this.SuspendLayout();
            // 
            // gbShowText
            // 
            this.gbShowText.Controls.Add(this.rtbText);
            this.gbShowText.Controls.Add(this.lblHintTextDynamic);
            this.gbShowText.Controls.Add(this.btnSelectTextFont);
            this.gbShowText.Controls.Add(this.pnlTextFontColor);
            this.gbShowText.Controls.Add(this.lblTextFont);
            this.gbShowText.Controls.Add(this.tbTextFont);
            this.gbShowText.Controls.Add(this.lblTextY);
            this.gbShowText.Controls.Add(this.lblTextX);
            this.gbShowText.Controls.Add(this.chkShowText);
            this.gbShowText.Controls.Add(this.nudTextY);
            this.gbShowText.Controls.Add(this.nudTextX);
            this.gbShowText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbShowText.Location = new System.Drawing.Point(0, 0);
            this.gbShowText.Name = "gbShowText";
            this.gbShowText.Size = new System.Drawing.Size(331, 241);
            this.gbShowText.TabIndex = 0;
            this.gbShowText.TabStop = false;
            this.gbShowText.Text = "Text";
            // 
            // lblHintTextDynamic
            // 
            this.lblHintTextDynamic.AutoSize = true;
            this.lblHintTextDynamic.Location = new System.Drawing.Point(6, 79);
            this.lblHintTextDynamic.Name = "lblHintTextDynamic";
            this.lblHintTextDynamic.Size = new System.Drawing.Size(172, 13);
            this.lblHintTextDynamic.TabIndex = 9;
            this.lblHintTextDynamic.Text = "Switch/Charaketristik (Beispiel: 1234)";
            // 
            // btnSelectTextFont
            // 
            this.btnSelectTextFont.Location = new System.Drawing.Point(297, 50);
            this.btnSelectTextFont.Name = "btnSelectTextFont";
            this.btnSelectTextFont.Size = new System.Drawing.Size(28, 23);
            this.btnSelectTextFont.TabIndex = 8;
            this.btnSelectTextFont.Text = "...";
            this.btnSelectTextFont.UseVisualStyleBackColor = true;
            this.btnSelectTextFont.Click += new System.EventHandler(this.btnSelectTextFont_Click);
            // 
            // pnlTextFontColor
            // 
            this.pnlTextFontColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlTextFontColor.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pnlTextFontColor.Location = new System.Drawing.Point(274, 52);
            this.pnlTextFontColor.Name = "pnlTextFontColor";
            this.pnlTextFontColor.Size = new System.Drawing.Size(17, 20);
            this.pnlTextFontColor.TabIndex = 7;
            this.pnlTextFontColor.Click += new System.EventHandler(this.pnlTextFontColor_Click);
            // 
            // lblTextFont
            // 
            this.lblTextFont.AutoSize = true;
            this.lblTextFont.Location = new System.Drawing.Point(6, 34);
            this.lblTextFont.Name = "lblTextFont";
            this.lblTextFont.Size = new System.Drawing.Size(103, 13);
            this.lblTextFont.TabIndex = 5;
            this.lblTextFont.Text = "Schriftart auswählen";
            // 
            // tbTextFont
            // 
            this.tbTextFont.Location = new System.Drawing.Point(9, 52);
            this.tbTextFont.Name = "tbTextFont";
            this.tbTextFont.ReadOnly = true;
            this.tbTextFont.Size = new System.Drawing.Size(262, 20);
            this.tbTextFont.TabIndex = 6;
            // 
            // lblTextY
            // 
            this.lblTextY.AutoSize = true;
            this.lblTextY.Location = new System.Drawing.Point(136, 16);
            this.lblTextY.Name = "lblTextY";
            this.lblTextY.Size = new System.Drawing.Size(17, 13);
            this.lblTextY.TabIndex = 3;
            this.lblTextY.Text = "Y:";
            // 
            // lblTextX
            // 
            this.lblTextX.AutoSize = true;
            this.lblTextX.Location = new System.Drawing.Point(12, 16);
            this.lblTextX.Name = "lblTextX";
            this.lblTextX.Size = new System.Drawing.Size(17, 13);
            this.lblTextX.TabIndex = 1;
            this.lblTextX.Text = "X:";
            // 
            // chkShowText
            // 
            this.chkShowText.AutoSize = true;
            this.chkShowText.Location = new System.Drawing.Point(202, 14);
            this.chkShowText.Name = "chkShowText";
            this.chkShowText.Size = new System.Drawing.Size(99, 17);
            this.chkShowText.TabIndex = 0;
            this.chkShowText.Text = "Text anzeigen?";
            this.chkShowText.UseVisualStyleBackColor = true;
            // 
            // nudTextY
            // 
            this.nudTextY.Location = new System.Drawing.Point(159, 14);
            this.nudTextY.Name = "nudTextY";
            this.nudTextY.Size = new System.Drawing.Size(37, 20);
            this.nudTextY.TabIndex = 4;
            this.nudTextY.Unit = "px";
            this.nudTextY.UnitFirst = false;
            // 
            // nudTextX
            // 
            this.nudTextX.Location = new System.Drawing.Point(35, 14);
            this.nudTextX.Name = "nudTextX";
            this.nudTextX.Size = new System.Drawing.Size(37, 20);
            this.nudTextX.TabIndex = 2;
            this.nudTextX.Unit = "px";
            this.nudTextX.UnitFirst = false;
            // 
            // rtbText
            // 
            this.rtbText.DetectUrls = false;
            this.rtbText.Location = new System.Drawing.Point(9, 95);
            this.rtbText.Name = "rtbText";
            this.rtbText.Size = new System.Drawing.Size(316, 140);
            this.rtbText.TabIndex = 10;
            this.rtbText.Text = "";
            // 
            // TextTemplateControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbShowText);
            this.Name = "TextTemplateControl";
            this.Size = new System.Drawing.Size(331, 241);
            this.gbShowText.ResumeLayout(false);
            this.gbShowText.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudTextY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTextX)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
