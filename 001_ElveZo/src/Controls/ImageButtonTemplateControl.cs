using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ElveZo.Libraries;
using ElveZo.Models;
using ElveZo.Templates;

namespace ElveZo.Controls
{
    [Name("Bild Knopf", "*")]
    [KonfigurationsModus(KonfigurationsModus.Anzeige)]
    [CorrespondingType(typeof(ImageButtonTemplate))]
    public class ImageButtonTemplateControl : UserControl, ITemplateControl
    {
        private ImageButtonTemplate template = new ImageButtonTemplate();

        /// <summary>
        /// Assigning replaces the template and immediately loads it into the controls.
        /// </summary>
        public ImageButtonTemplate Template {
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
                gbImageButtonTemplate.Text = Title;
            }
        }

        private string checkboxText;
        public string CheckboxText
        {
            get { return checkboxText; }
            set
            {
                checkboxText = value;
                chkImageButtonShow.Text = CheckboxText;
            }
        }

        /// <summary>
        /// False while ApplySettings fills the controls, so programmatic changes do not raise
        /// DataChanged.
        /// </summary>
        private bool _propagateUpdate = true;

        public ImageButtonTemplateControl(ImageButtonTemplate template) : this() {
            _propagateUpdate = false;
            // Assigning Template already runs ApplySettings, which sets _propagateUpdate back to
            // true when it finishes.
            this.Template = template;
            this.ApplySettings(Template);
            _propagateUpdate = true;
        }

        public ImageButtonTemplateControl()
        {
            InitializeComponent();

            // functionMap must be filled before it is bound as the combo box data source below.
            BuildFunctionComboBox();

            chkImageButtonShow.CheckedChanged += HandleDataChanged;
            nudImageButtonX.ValueChanged += HandleDataChanged;
            nudImageButtonY.ValueChanged += HandleDataChanged;
            nudImageButtonScale.ValueChanged += HandleDataChanged;
            cbChooseFunction.SelectedIndexChanged += HandleDataChanged;
            // Minimum and Maximum must be widened before any template is loaded, since setting
            // Value outside the range throws.
            UpdateModus();
            AddValidation();
            // These name the KeyValuePair members of functionMap. The combo shows the display
            // names, and SelectedValue is the ButtonFunctions key.
            cbChooseFunction.DisplayMember = "Value";
            cbChooseFunction.ValueMember = "Key";
            // Binding may raise SelectedIndexChanged. Inside the constructor, DataChanged has no
            // subscribers yet.
            cbChooseFunction.DataSource = new BindingSource(this.functionMap, null);
        }

        public void ApplySettings(Template tpl)
        {
            // Throws InvalidCastException for any other template type.
            ImageButtonTemplate template = (ImageButtonTemplate)tpl;

            _propagateUpdate = false;

            tbImageButtonPath.Text = template.Image;
            nudImageButtonX.Value = (decimal)template.Location.X;
            nudImageButtonY.Value = (decimal)template.Location.Y;
            nudImageButtonScale.Value = (decimal)template.Scale;
            chkImageButtonShow.Checked = template.Show;

            // The units are set here because the designer leaves them null.
            nudImageButtonScale.Unit = "%";
            nudImageButtonX.Unit = "px";
            nudImageButtonY.Unit = "px";

            // Selects the entry whose key equals the template's function.
            cbChooseFunction.SelectedValue = (template.Function);

            _propagateUpdate = true;

        }

        public Template GetTemplate()
        {
            // ZIndex and Identifier have no editor here and are copied from Template, which
            // therefore must not be null.
            return new ImageButtonTemplate() {
                Image = tbImageButtonPath.Text,
                Location = new Point((int)nudImageButtonX.Value, (int)nudImageButtonY.Value),
                Scale = (float)nudImageButtonScale.Value,
                Show = chkImageButtonShow.Checked,
                ZIndex = Template.ZIndex,
                Identifier = Template.Identifier,
                Function = (ButtonFunctions)(cbChooseFunction.SelectedValue ?? ButtonFunctions.None)
            };
        }

        /// <summary>
        /// Every rule holds only while the button is shown. A hidden button passes with any values.
        /// </summary>
        public void AddValidation()
        {
            nudImageButtonX.AddValidation(() =>
            {
                if (chkImageButtonShow.Checked) return nudImageButtonX.Value >= 0;

                return true;
            }, "Die X Position des Knopf muss größer gleich 0 sein");

            nudImageButtonY.AddValidation(() =>
            {
                if (chkImageButtonShow.Checked) return nudImageButtonY.Value >= 0;

                return true;
            }, "Die Y Position des Knopf muss größer gleich 0 sein");

            nudImageButtonScale.AddValidation(() =>
            {
                if (chkImageButtonShow.Checked) return nudImageButtonScale.Value > 0;

                return true;
            }, "Die Skalierung des Knopf muss größer 0% sein");

            // The path rule is attached to the label, because tbImageButtonPath is read-only and
            // is filled only by the file dialog.
            lblImageButtonPath.AddValidation(() =>
            {
                if (chkImageButtonShow.Checked)
                {
                    return !string.IsNullOrWhiteSpace(tbImageButtonPath.Text);
                }

                return true;
            }, "Es muss ein Bild ausgewählt werden");
        }

        private void btnImageButtonSelect_Click(object sender, EventArgs e)
        {
            using OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.Filter = "Bilder|*.png;*.gif;*.jpg;*.jpeg";
            openFileDialog.Title = "Bild auswählen...";
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;

            // Starts the dialog in the folder of the current image when one is set.
            if (!string.IsNullOrWhiteSpace(tbImageButtonPath.Text))
            {
                openFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(tbImageButtonPath.Text);
            }

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                tbImageButtonPath.Text = openFileDialog.FileName;
                // Raised directly, bypassing _propagateUpdate, because the read-only path box has
                // no change subscription.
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

        #region Designer

        public void UpdateModus(KonfigurationsModus modus)
        {
            UpdateModus();
        }

        public void UpdateModus()
        {
            nudImageButtonX.Maximum = int.MaxValue;
            nudImageButtonY.Maximum = int.MaxValue;

            // Negative coordinates can be loaded, and the validation rules report them while the
            // button is shown.
            nudImageButtonX.Minimum = int.MinValue;
            nudImageButtonY.Minimum = int.MinValue;
        }       

        private void BuildFunctionComboBox()
        {
            // Clearing first means a rebuild leaves exactly one entry per enum name.
            functionMap.Clear();

            // Enum.GetNames orders the names by their underlying values, which sets the order of
            // the combo entries.
            string[] funcs = Enum.GetNames(typeof(ButtonFunctions));

            foreach(var f in funcs)
            {
                var func = Enum.Parse(typeof(ButtonFunctions), f);

                // Each display text comes from Definitions.ButtonFunctionNameMap. Two names
                // sharing one value would make Add throw on the duplicate key.
                functionMap.Add(((ButtonFunctions)func), Definitions.ButtonFunctionNameMap[func]);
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

            // Handlers are detached whether or not disposing is true.
            chkImageButtonShow.CheckedChanged -= HandleDataChanged;
            nudImageButtonX.ValueChanged -= HandleDataChanged;
            nudImageButtonY.ValueChanged -= HandleDataChanged;
            nudImageButtonScale.ValueChanged -= HandleDataChanged;

            base.Dispose(disposing);
        }

        #region Generated Code

        private GroupBox gbImageButtonTemplate;
        private Label lblImageButtonPath;
        private Label lblImageButtonScale;
        private Label lblImageButtonY;
        private Label lblImageButtonX;
        private Button btnImageButtonSelect;
        private TextBox tbImageButtonPath;
        private NumericUpDownWithUnit nudImageButtonScale;
        private CheckBox chkImageButtonShow;
        private NumericUpDownWithUnit nudImageButtonY;
        private NumericUpDownWithUnit nudImageButtonX;
        private Label lblChooseFunction;
        private ComboBox cbChooseFunction;

        private Dictionary<ButtonFunctions, string> functionMap = new Dictionary<ButtonFunctions, string>();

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
            this.gbImageButtonTemplate = new System.Windows.Forms.GroupBox();
            this.lblImageButtonPath = new System.Windows.Forms.Label();
            this.lblImageButtonScale = new System.Windows.Forms.Label();
            this.lblImageButtonY = new System.Windows.Forms.Label();
            this.lblImageButtonX = new System.Windows.Forms.Label();
            this.btnImageButtonSelect = new System.Windows.Forms.Button();
            this.tbImageButtonPath = new System.Windows.Forms.TextBox();
            this.nudImageButtonScale = new ElveZo.Controls.NumericUpDownWithUnit();
            this.chkImageButtonShow = new System.Windows.Forms.CheckBox();
            this.nudImageButtonY = new ElveZo.Controls.NumericUpDownWithUnit();
            this.nudImageButtonX = new ElveZo.Controls.NumericUpDownWithUnit();
            this.cbChooseFunction = new System.Windows.Forms.ComboBox();
            this.lblChooseFunction = new System.Windows.Forms.Label();
            this.gbImageButtonTemplate.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudImageButtonScale)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudImageButtonY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudImageButtonX)).BeginInit();
            this.SuspendLayout();
            // 
            // gbImageButtonTemplate
            // 
            this.gbImageButtonTemplate.Controls.Add(this.lblChooseFunction);
            this.gbImageButtonTemplate.Controls.Add(this.cbChooseFunction);
            this.gbImageButtonTemplate.Controls.Add(this.lblImageButtonPath);
            this.gbImageButtonTemplate.Controls.Add(this.lblImageButtonScale);
            this.gbImageButtonTemplate.Controls.Add(this.lblImageButtonY);
            this.gbImageButtonTemplate.Controls.Add(this.lblImageButtonX);
            this.gbImageButtonTemplate.Controls.Add(this.btnImageButtonSelect);
            this.gbImageButtonTemplate.Controls.Add(this.tbImageButtonPath);
            this.gbImageButtonTemplate.Controls.Add(this.nudImageButtonScale);
            this.gbImageButtonTemplate.Controls.Add(this.chkImageButtonShow);
            this.gbImageButtonTemplate.Controls.Add(this.nudImageButtonY);
            this.gbImageButtonTemplate.Controls.Add(this.nudImageButtonX);
            this.gbImageButtonTemplate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbImageButtonTemplate.Location = new System.Drawing.Point(0, 0);
            this.gbImageButtonTemplate.Name = "gbImageButtonTemplate";
            this.gbImageButtonTemplate.Size = new System.Drawing.Size(192, 175);
            this.gbImageButtonTemplate.TabIndex = 0;
            this.gbImageButtonTemplate.TabStop = false;
            this.gbImageButtonTemplate.Text = "Knopf Einstellungen";
            // 
            // lblImageButtonPath
            // 
            this.lblImageButtonPath.AutoSize = true;
            this.lblImageButtonPath.Location = new System.Drawing.Point(2, 88);
            this.lblImageButtonPath.Name = "lblImageButtonPath";
            this.lblImageButtonPath.Size = new System.Drawing.Size(86, 13);
            this.lblImageButtonPath.TabIndex = 7;
            this.lblImageButtonPath.Text = "Datei auswählen";
            // 
            // lblImageButtonScale
            // 
            this.lblImageButtonScale.AutoSize = true;
            this.lblImageButtonScale.Location = new System.Drawing.Point(2, 67);
            this.lblImageButtonScale.Name = "lblImageButtonScale";
            this.lblImageButtonScale.Size = new System.Drawing.Size(60, 13);
            this.lblImageButtonScale.TabIndex = 5;
            this.lblImageButtonScale.Text = "Skalierung:";
            // 
            // lblImageButtonY
            // 
            this.lblImageButtonY.AutoSize = true;
            this.lblImageButtonY.Location = new System.Drawing.Point(101, 41);
            this.lblImageButtonY.Name = "lblImageButtonY";
            this.lblImageButtonY.Size = new System.Drawing.Size(17, 13);
            this.lblImageButtonY.TabIndex = 3;
            this.lblImageButtonY.Text = "Y:";
            // 
            // lblImageButtonX
            // 
            this.lblImageButtonX.AutoSize = true;
            this.lblImageButtonX.Location = new System.Drawing.Point(2, 41);
            this.lblImageButtonX.Name = "lblImageButtonX";
            this.lblImageButtonX.Size = new System.Drawing.Size(17, 13);
            this.lblImageButtonX.TabIndex = 1;
            this.lblImageButtonX.Text = "X:";
            // 
            // btnImageButtonSelect
            // 
            this.btnImageButtonSelect.Location = new System.Drawing.Point(131, 105);
            this.btnImageButtonSelect.Name = "btnImageButtonSelect";
            this.btnImageButtonSelect.Size = new System.Drawing.Size(36, 23);
            this.btnImageButtonSelect.TabIndex = 9;
            this.btnImageButtonSelect.Text = "...";
            this.btnImageButtonSelect.UseVisualStyleBackColor = true;
            this.btnImageButtonSelect.Click += new System.EventHandler(this.btnImageButtonSelect_Click);
            // 
            // tbImageButtonPath
            // 
            this.tbImageButtonPath.Location = new System.Drawing.Point(5, 107);
            this.tbImageButtonPath.Name = "tbImageButtonPath";
            this.tbImageButtonPath.ReadOnly = true;
            this.tbImageButtonPath.Size = new System.Drawing.Size(120, 20);
            this.tbImageButtonPath.TabIndex = 8;
            // 
            // nudImageButtonScale
            // 
            this.nudImageButtonScale.Location = new System.Drawing.Point(68, 65);
            this.nudImageButtonScale.Name = "nudImageButtonScale";
            this.nudImageButtonScale.Size = new System.Drawing.Size(55, 20);
            this.nudImageButtonScale.TabIndex = 6;
            this.nudImageButtonScale.Unit = null;
            this.nudImageButtonScale.UnitFirst = false;
            // 
            // chkImageButtonShow
            // 
            this.chkImageButtonShow.AutoSize = true;
            this.chkImageButtonShow.Location = new System.Drawing.Point(9, 19);
            this.chkImageButtonShow.Name = "chkImageButtonShow";
            this.chkImageButtonShow.Size = new System.Drawing.Size(106, 17);
            this.chkImageButtonShow.TabIndex = 0;
            this.chkImageButtonShow.Text = "Knopf anzeigen?";
            this.chkImageButtonShow.UseVisualStyleBackColor = true;
            // 
            // nudImageButtonY
            // 
            this.nudImageButtonY.Location = new System.Drawing.Point(128, 39);
            this.nudImageButtonY.Name = "nudImageButtonY";
            this.nudImageButtonY.Size = new System.Drawing.Size(55, 20);
            this.nudImageButtonY.TabIndex = 4;
            this.nudImageButtonY.Unit = null;
            this.nudImageButtonY.UnitFirst = false;
            // 
            // nudImageButtonX
            // 
            this.nudImageButtonX.Location = new System.Drawing.Point(25, 39);
            this.nudImageButtonX.Name = "nudImageButtonX";
            this.nudImageButtonX.Size = new System.Drawing.Size(55, 20);
            this.nudImageButtonX.TabIndex = 2;
            this.nudImageButtonX.Unit = null;
            this.nudImageButtonX.UnitFirst = false;
            // 
            // cbChooseFunction
            // 
            this.cbChooseFunction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbChooseFunction.FormattingEnabled = true;
            this.cbChooseFunction.Location = new System.Drawing.Point(6, 150);
            this.cbChooseFunction.Name = "cbChooseFunction";
            this.cbChooseFunction.Size = new System.Drawing.Size(121, 21);
            this.cbChooseFunction.TabIndex = 10;
            // 
            // lblChooseFunction
            // 
            this.lblChooseFunction.AutoSize = true;
            this.lblChooseFunction.Location = new System.Drawing.Point(6, 132);
            this.lblChooseFunction.Name = "lblChooseFunction";
            this.lblChooseFunction.Size = new System.Drawing.Size(102, 13);
            this.lblChooseFunction.TabIndex = 11;
            this.lblChooseFunction.Text = "Funktion auswählen";
            // 
            // ImageButtonTemplateControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbImageButtonTemplate);
            this.Name = "ImageButtonTemplateControl";
            this.Size = new System.Drawing.Size(192, 175);
            this.gbImageButtonTemplate.ResumeLayout(false);
            this.gbImageButtonTemplate.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudImageButtonScale)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudImageButtonY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudImageButtonX)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
