namespace ElveZo
{
    partial class TextTemplateControl
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            this.chkTextShow.CheckedChanged -= new System.EventHandler(this.HandleDataChanged);
            this.nudTextX.ValueChanged -= new System.EventHandler(this.HandleDataChanged);
            this.nudTextY.ValueChanged -= new System.EventHandler(this.HandleDataChanged);
            this.nudTextW.ValueChanged -= new System.EventHandler(this.HandleDataChanged);
            this.nudTextH.ValueChanged -= new System.EventHandler(this.HandleDataChanged);
            this.chkTextTransparentBackground.CheckedChanged -= new System.EventHandler(this.HandleDataChanged);
            this.tbTextPlaceholder.Leave -= new System.EventHandler(this.HandleDataChanged);
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.gbTextTemplate = new System.Windows.Forms.GroupBox();
            this.lblBackgroundColor = new System.Windows.Forms.Label();
            this.pnlBackgroundColor = new System.Windows.Forms.Panel();
            this.lblBindingSource = new System.Windows.Forms.Label();
            this.cbBindingSource = new System.Windows.Forms.ComboBox();
            this.chkUseSuffix = new System.Windows.Forms.CheckBox();
            this.chkUsePrefix = new System.Windows.Forms.CheckBox();
            this.gbSuffix = new System.Windows.Forms.GroupBox();
            this.gbSuffixOffset = new System.Windows.Forms.GroupBox();
            this.lblSuffixOffsetY = new System.Windows.Forms.Label();
            this.nudSuffixOffsetY = new ElveZo.Controls.NumericUpDownWithUnit();
            this.lblSuffixOffsetX = new System.Windows.Forms.Label();
            this.nudSuffixOffsetX = new ElveZo.Controls.NumericUpDownWithUnit();
            this.lblSuffixOrientation = new System.Windows.Forms.Label();
            this.rbtnSuffixBottom = new System.Windows.Forms.RadioButton();
            this.rbtnSuffixMiddle = new System.Windows.Forms.RadioButton();
            this.rbtnSuffixTop = new System.Windows.Forms.RadioButton();
            this.lblSuffixText = new System.Windows.Forms.Label();
            this.tbSuffixText = new System.Windows.Forms.TextBox();
            this.pnlSuffixFont = new System.Windows.Forms.Panel();
            this.lblSuffixFont = new System.Windows.Forms.Label();
            this.btnSuffixFont = new System.Windows.Forms.Button();
            this.tbSuffixFont = new System.Windows.Forms.TextBox();
            this.gbPrefix = new System.Windows.Forms.GroupBox();
            this.gbPrefixOffset = new System.Windows.Forms.GroupBox();
            this.lblPrefixOffsetY = new System.Windows.Forms.Label();
            this.nudPrefixOffsetY = new ElveZo.Controls.NumericUpDownWithUnit();
            this.lblPrefixOffsetX = new System.Windows.Forms.Label();
            this.nudPrefixOffsetX = new ElveZo.Controls.NumericUpDownWithUnit();
            this.lblPrefixOrientation = new System.Windows.Forms.Label();
            this.rbtnPrefixBottom = new System.Windows.Forms.RadioButton();
            this.rbtnPrefixMiddle = new System.Windows.Forms.RadioButton();
            this.rbtnPrefixTop = new System.Windows.Forms.RadioButton();
            this.lblPrefixText = new System.Windows.Forms.Label();
            this.tbPrefixText = new System.Windows.Forms.TextBox();
            this.pnlPrefixFont = new System.Windows.Forms.Panel();
            this.lblPrefixFont = new System.Windows.Forms.Label();
            this.btnPrefixFont = new System.Windows.Forms.Button();
            this.tbPrefixFont = new System.Windows.Forms.TextBox();
            this.chkAutoDownscaling = new System.Windows.Forms.CheckBox();
            this.lblTextH = new System.Windows.Forms.Label();
            this.lblTextW = new System.Windows.Forms.Label();
            this.nudTextH = new ElveZo.Controls.NumericUpDownWithUnit();
            this.nudTextW = new ElveZo.Controls.NumericUpDownWithUnit();
            this.lblTextPlaceholder = new System.Windows.Forms.Label();
            this.tbTextPlaceholder = new System.Windows.Forms.TextBox();
            this.chkTextTransparentBackground = new System.Windows.Forms.CheckBox();
            this.pnlTextFontColor = new System.Windows.Forms.Panel();
            this.btnSelectTextFont = new System.Windows.Forms.Button();
            this.lblTextFont = new System.Windows.Forms.Label();
            this.tbTextFont = new System.Windows.Forms.TextBox();
            this.lblTextY = new System.Windows.Forms.Label();
            this.lblTextX = new System.Windows.Forms.Label();
            this.chkTextShow = new System.Windows.Forms.CheckBox();
            this.nudTextY = new ElveZo.Controls.NumericUpDownWithUnit();
            this.nudTextX = new ElveZo.Controls.NumericUpDownWithUnit();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.gbTextTemplate.SuspendLayout();
            this.gbSuffix.SuspendLayout();
            this.gbSuffixOffset.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudSuffixOffsetY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSuffixOffsetX)).BeginInit();
            this.gbPrefix.SuspendLayout();
            this.gbPrefixOffset.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudPrefixOffsetY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudPrefixOffsetX)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTextH)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTextW)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTextY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTextX)).BeginInit();
            this.SuspendLayout();
            // 
            // gbTextTemplate
            // 
            this.gbTextTemplate.Controls.Add(this.lblBackgroundColor);
            this.gbTextTemplate.Controls.Add(this.pnlBackgroundColor);
            this.gbTextTemplate.Controls.Add(this.lblBindingSource);
            this.gbTextTemplate.Controls.Add(this.cbBindingSource);
            this.gbTextTemplate.Controls.Add(this.chkUseSuffix);
            this.gbTextTemplate.Controls.Add(this.chkUsePrefix);
            this.gbTextTemplate.Controls.Add(this.gbSuffix);
            this.gbTextTemplate.Controls.Add(this.gbPrefix);
            this.gbTextTemplate.Controls.Add(this.chkAutoDownscaling);
            this.gbTextTemplate.Controls.Add(this.lblTextH);
            this.gbTextTemplate.Controls.Add(this.lblTextW);
            this.gbTextTemplate.Controls.Add(this.nudTextH);
            this.gbTextTemplate.Controls.Add(this.nudTextW);
            this.gbTextTemplate.Controls.Add(this.lblTextPlaceholder);
            this.gbTextTemplate.Controls.Add(this.tbTextPlaceholder);
            this.gbTextTemplate.Controls.Add(this.chkTextTransparentBackground);
            this.gbTextTemplate.Controls.Add(this.pnlTextFontColor);
            this.gbTextTemplate.Controls.Add(this.btnSelectTextFont);
            this.gbTextTemplate.Controls.Add(this.lblTextFont);
            this.gbTextTemplate.Controls.Add(this.tbTextFont);
            this.gbTextTemplate.Controls.Add(this.lblTextY);
            this.gbTextTemplate.Controls.Add(this.lblTextX);
            this.gbTextTemplate.Controls.Add(this.chkTextShow);
            this.gbTextTemplate.Controls.Add(this.nudTextY);
            this.gbTextTemplate.Controls.Add(this.nudTextX);
            this.gbTextTemplate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbTextTemplate.Location = new System.Drawing.Point(0, 0);
            this.gbTextTemplate.Name = "gbTextTemplate";
            this.gbTextTemplate.Size = new System.Drawing.Size(423, 392);
            this.gbTextTemplate.TabIndex = 0;
            this.gbTextTemplate.TabStop = false;
            this.gbTextTemplate.Text = "Text Einstellungen";
            // 
            // lblBackgroundColor
            // 
            this.lblBackgroundColor.AutoSize = true;
            this.lblBackgroundColor.Location = new System.Drawing.Point(210, 88);
            this.lblBackgroundColor.Name = "lblBackgroundColor";
            this.lblBackgroundColor.Size = new System.Drawing.Size(65, 13);
            this.lblBackgroundColor.TabIndex = 32;
            this.lblBackgroundColor.Text = "Hintergrund:";
            // 
            // pnlBackgroundColor
            // 
            this.pnlBackgroundColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlBackgroundColor.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pnlBackgroundColor.Location = new System.Drawing.Point(284, 86);
            this.pnlBackgroundColor.Name = "pnlBackgroundColor";
            this.pnlBackgroundColor.Size = new System.Drawing.Size(120, 20);
            this.pnlBackgroundColor.TabIndex = 15;
            this.pnlBackgroundColor.Click += new System.EventHandler(this.pnlBackgroundColor_Click);
            // 
            // lblBindingSource
            // 
            this.lblBindingSource.AutoSize = true;
            this.lblBindingSource.Location = new System.Drawing.Point(210, 113);
            this.lblBindingSource.Name = "lblBindingSource";
            this.lblBindingSource.Size = new System.Drawing.Size(67, 13);
            this.lblBindingSource.TabIndex = 22;
            this.lblBindingSource.Text = "Datenquelle:";
            // 
            // cbBindingSource
            // 
            this.cbBindingSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBindingSource.FormattingEnabled = true;
            this.cbBindingSource.Location = new System.Drawing.Point(284, 110);
            this.cbBindingSource.Name = "cbBindingSource";
            this.cbBindingSource.Size = new System.Drawing.Size(120, 21);
            this.cbBindingSource.TabIndex = 21;
            // 
            // chkUseSuffix
            // 
            this.chkUseSuffix.AutoSize = true;
            this.chkUseSuffix.Location = new System.Drawing.Point(212, 176);
            this.chkUseSuffix.Name = "chkUseSuffix";
            this.chkUseSuffix.Size = new System.Drawing.Size(104, 17);
            this.chkUseSuffix.TabIndex = 19;
            this.chkUseSuffix.Text = "Suffix anzeigen?";
            this.chkUseSuffix.UseVisualStyleBackColor = true;
            // 
            // chkUsePrefix
            // 
            this.chkUsePrefix.AutoSize = true;
            this.chkUsePrefix.Location = new System.Drawing.Point(6, 178);
            this.chkUsePrefix.Name = "chkUsePrefix";
            this.chkUsePrefix.Size = new System.Drawing.Size(104, 17);
            this.chkUsePrefix.TabIndex = 17;
            this.chkUsePrefix.Text = "Präfix anzeigen?";
            this.chkUsePrefix.UseVisualStyleBackColor = true;
            // 
            // gbSuffix
            // 
            this.gbSuffix.Controls.Add(this.gbSuffixOffset);
            this.gbSuffix.Controls.Add(this.lblSuffixOrientation);
            this.gbSuffix.Controls.Add(this.rbtnSuffixBottom);
            this.gbSuffix.Controls.Add(this.rbtnSuffixMiddle);
            this.gbSuffix.Controls.Add(this.rbtnSuffixTop);
            this.gbSuffix.Controls.Add(this.lblSuffixText);
            this.gbSuffix.Controls.Add(this.tbSuffixText);
            this.gbSuffix.Controls.Add(this.pnlSuffixFont);
            this.gbSuffix.Controls.Add(this.lblSuffixFont);
            this.gbSuffix.Controls.Add(this.btnSuffixFont);
            this.gbSuffix.Controls.Add(this.tbSuffixFont);
            this.gbSuffix.Location = new System.Drawing.Point(217, 201);
            this.gbSuffix.Name = "gbSuffix";
            this.gbSuffix.Size = new System.Drawing.Size(200, 185);
            this.gbSuffix.TabIndex = 20;
            this.gbSuffix.TabStop = false;
            this.gbSuffix.Text = "Suffix";
            // 
            // gbSuffixOffset
            // 
            this.gbSuffixOffset.Controls.Add(this.lblSuffixOffsetY);
            this.gbSuffixOffset.Controls.Add(this.nudSuffixOffsetY);
            this.gbSuffixOffset.Controls.Add(this.lblSuffixOffsetX);
            this.gbSuffixOffset.Controls.Add(this.nudSuffixOffsetX);
            this.gbSuffixOffset.Location = new System.Drawing.Point(4, 128);
            this.gbSuffixOffset.Name = "gbSuffixOffset";
            this.gbSuffixOffset.Size = new System.Drawing.Size(188, 51);
            this.gbSuffixOffset.TabIndex = 30;
            this.gbSuffixOffset.TabStop = false;
            this.gbSuffixOffset.Text = "Offset";
            // 
            // lblSuffixOffsetY
            // 
            this.lblSuffixOffsetY.AutoSize = true;
            this.lblSuffixOffsetY.Location = new System.Drawing.Point(98, 21);
            this.lblSuffixOffsetY.Name = "lblSuffixOffsetY";
            this.lblSuffixOffsetY.Size = new System.Drawing.Size(17, 13);
            this.lblSuffixOffsetY.TabIndex = 23;
            this.lblSuffixOffsetY.Text = "Y:";
            // 
            // nudSuffixOffsetY
            // 
            this.nudSuffixOffsetY.Location = new System.Drawing.Point(121, 19);
            this.nudSuffixOffsetY.Name = "nudSuffixOffsetY";
            this.nudSuffixOffsetY.Size = new System.Drawing.Size(55, 20);
            this.nudSuffixOffsetY.TabIndex = 24;
            this.nudSuffixOffsetY.Unit = null;
            this.nudSuffixOffsetY.UnitFirst = false;
            // 
            // lblSuffixOffsetX
            // 
            this.lblSuffixOffsetX.AutoSize = true;
            this.lblSuffixOffsetX.Location = new System.Drawing.Point(7, 21);
            this.lblSuffixOffsetX.Name = "lblSuffixOffsetX";
            this.lblSuffixOffsetX.Size = new System.Drawing.Size(17, 13);
            this.lblSuffixOffsetX.TabIndex = 21;
            this.lblSuffixOffsetX.Text = "X:";
            // 
            // nudSuffixOffsetX
            // 
            this.nudSuffixOffsetX.Location = new System.Drawing.Point(30, 19);
            this.nudSuffixOffsetX.Name = "nudSuffixOffsetX";
            this.nudSuffixOffsetX.Size = new System.Drawing.Size(55, 20);
            this.nudSuffixOffsetX.TabIndex = 22;
            this.nudSuffixOffsetX.Unit = null;
            this.nudSuffixOffsetX.UnitFirst = false;
            // 
            // lblSuffixOrientation
            // 
            this.lblSuffixOrientation.AutoSize = true;
            this.lblSuffixOrientation.Location = new System.Drawing.Point(6, 45);
            this.lblSuffixOrientation.Name = "lblSuffixOrientation";
            this.lblSuffixOrientation.Size = new System.Drawing.Size(107, 13);
            this.lblSuffixOrientation.TabIndex = 24;
            this.lblSuffixOrientation.Text = "Vertikale Ausrichtung";
            // 
            // rbtnSuffixBottom
            // 
            this.rbtnSuffixBottom.AutoSize = true;
            this.rbtnSuffixBottom.Location = new System.Drawing.Point(117, 65);
            this.rbtnSuffixBottom.Name = "rbtnSuffixBottom";
            this.rbtnSuffixBottom.Size = new System.Drawing.Size(54, 17);
            this.rbtnSuffixBottom.TabIndex = 23;
            this.rbtnSuffixBottom.TabStop = true;
            this.rbtnSuffixBottom.Text = "Unten";
            this.rbtnSuffixBottom.UseVisualStyleBackColor = true;
            // 
            // rbtnSuffixMiddle
            // 
            this.rbtnSuffixMiddle.AutoSize = true;
            this.rbtnSuffixMiddle.Location = new System.Drawing.Point(63, 65);
            this.rbtnSuffixMiddle.Name = "rbtnSuffixMiddle";
            this.rbtnSuffixMiddle.Size = new System.Drawing.Size(48, 17);
            this.rbtnSuffixMiddle.TabIndex = 22;
            this.rbtnSuffixMiddle.TabStop = true;
            this.rbtnSuffixMiddle.Text = "Mitte";
            this.rbtnSuffixMiddle.UseVisualStyleBackColor = true;
            // 
            // rbtnSuffixTop
            // 
            this.rbtnSuffixTop.AutoSize = true;
            this.rbtnSuffixTop.Location = new System.Drawing.Point(6, 65);
            this.rbtnSuffixTop.Name = "rbtnSuffixTop";
            this.rbtnSuffixTop.Size = new System.Drawing.Size(51, 17);
            this.rbtnSuffixTop.TabIndex = 21;
            this.rbtnSuffixTop.TabStop = true;
            this.rbtnSuffixTop.Text = "Oben";
            this.rbtnSuffixTop.UseVisualStyleBackColor = true;
            // 
            // lblSuffixText
            // 
            this.lblSuffixText.AutoSize = true;
            this.lblSuffixText.Location = new System.Drawing.Point(3, 22);
            this.lblSuffixText.Name = "lblSuffixText";
            this.lblSuffixText.Size = new System.Drawing.Size(28, 13);
            this.lblSuffixText.TabIndex = 0;
            this.lblSuffixText.Text = "Text";
            // 
            // tbSuffixText
            // 
            this.tbSuffixText.Location = new System.Drawing.Point(37, 19);
            this.tbSuffixText.Name = "tbSuffixText";
            this.tbSuffixText.Size = new System.Drawing.Size(100, 20);
            this.tbSuffixText.TabIndex = 1;
            // 
            // pnlSuffixFont
            // 
            this.pnlSuffixFont.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlSuffixFont.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pnlSuffixFont.Location = new System.Drawing.Point(136, 103);
            this.pnlSuffixFont.Name = "pnlSuffixFont";
            this.pnlSuffixFont.Size = new System.Drawing.Size(17, 20);
            this.pnlSuffixFont.TabIndex = 4;
            this.pnlSuffixFont.Click += new System.EventHandler(this.pnlSuffixFont_Click);
            // 
            // lblSuffixFont
            // 
            this.lblSuffixFont.AutoSize = true;
            this.lblSuffixFont.Location = new System.Drawing.Point(3, 86);
            this.lblSuffixFont.Name = "lblSuffixFont";
            this.lblSuffixFont.Size = new System.Drawing.Size(49, 13);
            this.lblSuffixFont.TabIndex = 2;
            this.lblSuffixFont.Text = "Schriftart";
            // 
            // btnSuffixFont
            // 
            this.btnSuffixFont.Location = new System.Drawing.Point(159, 101);
            this.btnSuffixFont.Name = "btnSuffixFont";
            this.btnSuffixFont.Size = new System.Drawing.Size(28, 23);
            this.btnSuffixFont.TabIndex = 5;
            this.btnSuffixFont.Text = "...";
            this.btnSuffixFont.UseVisualStyleBackColor = true;
            this.btnSuffixFont.Click += new System.EventHandler(this.btnSuffixFont_Click);
            // 
            // tbSuffixFont
            // 
            this.tbSuffixFont.Location = new System.Drawing.Point(6, 103);
            this.tbSuffixFont.Name = "tbSuffixFont";
            this.tbSuffixFont.ReadOnly = true;
            this.tbSuffixFont.Size = new System.Drawing.Size(133, 20);
            this.tbSuffixFont.TabIndex = 3;
            // 
            // gbPrefix
            // 
            this.gbPrefix.Controls.Add(this.gbPrefixOffset);
            this.gbPrefix.Controls.Add(this.lblPrefixOrientation);
            this.gbPrefix.Controls.Add(this.rbtnPrefixBottom);
            this.gbPrefix.Controls.Add(this.rbtnPrefixMiddle);
            this.gbPrefix.Controls.Add(this.rbtnPrefixTop);
            this.gbPrefix.Controls.Add(this.lblPrefixText);
            this.gbPrefix.Controls.Add(this.tbPrefixText);
            this.gbPrefix.Controls.Add(this.pnlPrefixFont);
            this.gbPrefix.Controls.Add(this.lblPrefixFont);
            this.gbPrefix.Controls.Add(this.btnPrefixFont);
            this.gbPrefix.Controls.Add(this.tbPrefixFont);
            this.gbPrefix.Location = new System.Drawing.Point(6, 201);
            this.gbPrefix.Name = "gbPrefix";
            this.gbPrefix.Size = new System.Drawing.Size(200, 185);
            this.gbPrefix.TabIndex = 18;
            this.gbPrefix.TabStop = false;
            this.gbPrefix.Text = "Präfix";
            // 
            // gbPrefixOffset
            // 
            this.gbPrefixOffset.Controls.Add(this.lblPrefixOffsetY);
            this.gbPrefixOffset.Controls.Add(this.nudPrefixOffsetY);
            this.gbPrefixOffset.Controls.Add(this.lblPrefixOffsetX);
            this.gbPrefixOffset.Controls.Add(this.nudPrefixOffsetX);
            this.gbPrefixOffset.Location = new System.Drawing.Point(6, 128);
            this.gbPrefixOffset.Name = "gbPrefixOffset";
            this.gbPrefixOffset.Size = new System.Drawing.Size(188, 51);
            this.gbPrefixOffset.TabIndex = 29;
            this.gbPrefixOffset.TabStop = false;
            this.gbPrefixOffset.Text = "Offset";
            // 
            // lblPrefixOffsetY
            // 
            this.lblPrefixOffsetY.AutoSize = true;
            this.lblPrefixOffsetY.Location = new System.Drawing.Point(98, 21);
            this.lblPrefixOffsetY.Name = "lblPrefixOffsetY";
            this.lblPrefixOffsetY.Size = new System.Drawing.Size(17, 13);
            this.lblPrefixOffsetY.TabIndex = 23;
            this.lblPrefixOffsetY.Text = "Y:";
            // 
            // nudPrefixOffsetY
            // 
            this.nudPrefixOffsetY.Location = new System.Drawing.Point(121, 19);
            this.nudPrefixOffsetY.Name = "nudPrefixOffsetY";
            this.nudPrefixOffsetY.Size = new System.Drawing.Size(55, 20);
            this.nudPrefixOffsetY.TabIndex = 24;
            this.nudPrefixOffsetY.Unit = null;
            this.nudPrefixOffsetY.UnitFirst = false;
            // 
            // lblPrefixOffsetX
            // 
            this.lblPrefixOffsetX.AutoSize = true;
            this.lblPrefixOffsetX.Location = new System.Drawing.Point(7, 21);
            this.lblPrefixOffsetX.Name = "lblPrefixOffsetX";
            this.lblPrefixOffsetX.Size = new System.Drawing.Size(17, 13);
            this.lblPrefixOffsetX.TabIndex = 21;
            this.lblPrefixOffsetX.Text = "X:";
            // 
            // nudPrefixOffsetX
            // 
            this.nudPrefixOffsetX.Location = new System.Drawing.Point(30, 19);
            this.nudPrefixOffsetX.Name = "nudPrefixOffsetX";
            this.nudPrefixOffsetX.Size = new System.Drawing.Size(55, 20);
            this.nudPrefixOffsetX.TabIndex = 22;
            this.nudPrefixOffsetX.Unit = null;
            this.nudPrefixOffsetX.UnitFirst = false;
            // 
            // lblPrefixOrientation
            // 
            this.lblPrefixOrientation.AutoSize = true;
            this.lblPrefixOrientation.Location = new System.Drawing.Point(6, 43);
            this.lblPrefixOrientation.Name = "lblPrefixOrientation";
            this.lblPrefixOrientation.Size = new System.Drawing.Size(107, 13);
            this.lblPrefixOrientation.TabIndex = 28;
            this.lblPrefixOrientation.Text = "Vertikale Ausrichtung";
            // 
            // rbtnPrefixBottom
            // 
            this.rbtnPrefixBottom.AutoSize = true;
            this.rbtnPrefixBottom.Location = new System.Drawing.Point(117, 63);
            this.rbtnPrefixBottom.Name = "rbtnPrefixBottom";
            this.rbtnPrefixBottom.Size = new System.Drawing.Size(54, 17);
            this.rbtnPrefixBottom.TabIndex = 27;
            this.rbtnPrefixBottom.TabStop = true;
            this.rbtnPrefixBottom.Text = "Unten";
            this.rbtnPrefixBottom.UseVisualStyleBackColor = true;
            // 
            // rbtnPrefixMiddle
            // 
            this.rbtnPrefixMiddle.AutoSize = true;
            this.rbtnPrefixMiddle.Location = new System.Drawing.Point(63, 63);
            this.rbtnPrefixMiddle.Name = "rbtnPrefixMiddle";
            this.rbtnPrefixMiddle.Size = new System.Drawing.Size(48, 17);
            this.rbtnPrefixMiddle.TabIndex = 26;
            this.rbtnPrefixMiddle.TabStop = true;
            this.rbtnPrefixMiddle.Text = "Mitte";
            this.rbtnPrefixMiddle.UseVisualStyleBackColor = true;
            // 
            // rbtnPrefixTop
            // 
            this.rbtnPrefixTop.AutoSize = true;
            this.rbtnPrefixTop.Location = new System.Drawing.Point(6, 63);
            this.rbtnPrefixTop.Name = "rbtnPrefixTop";
            this.rbtnPrefixTop.Size = new System.Drawing.Size(51, 17);
            this.rbtnPrefixTop.TabIndex = 25;
            this.rbtnPrefixTop.TabStop = true;
            this.rbtnPrefixTop.Text = "Oben";
            this.rbtnPrefixTop.UseVisualStyleBackColor = true;
            // 
            // lblPrefixText
            // 
            this.lblPrefixText.AutoSize = true;
            this.lblPrefixText.Location = new System.Drawing.Point(3, 22);
            this.lblPrefixText.Name = "lblPrefixText";
            this.lblPrefixText.Size = new System.Drawing.Size(28, 13);
            this.lblPrefixText.TabIndex = 0;
            this.lblPrefixText.Text = "Text";
            // 
            // tbPrefixText
            // 
            this.tbPrefixText.Location = new System.Drawing.Point(37, 19);
            this.tbPrefixText.Name = "tbPrefixText";
            this.tbPrefixText.Size = new System.Drawing.Size(100, 20);
            this.tbPrefixText.TabIndex = 1;
            // 
            // pnlPrefixFont
            // 
            this.pnlPrefixFont.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlPrefixFont.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pnlPrefixFont.Location = new System.Drawing.Point(136, 101);
            this.pnlPrefixFont.Name = "pnlPrefixFont";
            this.pnlPrefixFont.Size = new System.Drawing.Size(17, 20);
            this.pnlPrefixFont.TabIndex = 4;
            this.pnlPrefixFont.Click += new System.EventHandler(this.pnlPrefixFont_Click);
            // 
            // lblPrefixFont
            // 
            this.lblPrefixFont.AutoSize = true;
            this.lblPrefixFont.Location = new System.Drawing.Point(3, 84);
            this.lblPrefixFont.Name = "lblPrefixFont";
            this.lblPrefixFont.Size = new System.Drawing.Size(49, 13);
            this.lblPrefixFont.TabIndex = 2;
            this.lblPrefixFont.Text = "Schriftart";
            // 
            // btnPrefixFont
            // 
            this.btnPrefixFont.Location = new System.Drawing.Point(159, 99);
            this.btnPrefixFont.Name = "btnPrefixFont";
            this.btnPrefixFont.Size = new System.Drawing.Size(28, 23);
            this.btnPrefixFont.TabIndex = 5;
            this.btnPrefixFont.Text = "...";
            this.btnPrefixFont.UseVisualStyleBackColor = true;
            this.btnPrefixFont.Click += new System.EventHandler(this.btnPrefixFont_Click);
            // 
            // tbPrefixFont
            // 
            this.tbPrefixFont.Location = new System.Drawing.Point(6, 101);
            this.tbPrefixFont.Name = "tbPrefixFont";
            this.tbPrefixFont.ReadOnly = true;
            this.tbPrefixFont.Size = new System.Drawing.Size(133, 20);
            this.tbPrefixFont.TabIndex = 3;
            // 
            // chkAutoDownscaling
            // 
            this.chkAutoDownscaling.AutoSize = true;
            this.chkAutoDownscaling.Location = new System.Drawing.Point(6, 139);
            this.chkAutoDownscaling.Name = "chkAutoDownscaling";
            this.chkAutoDownscaling.Size = new System.Drawing.Size(173, 17);
            this.chkAutoDownscaling.TabIndex = 16;
            this.chkAutoDownscaling.Text = "Textgröße auf Breite skalieren?";
            this.chkAutoDownscaling.UseVisualStyleBackColor = true;
            // 
            // lblTextH
            // 
            this.lblTextH.AutoSize = true;
            this.lblTextH.Location = new System.Drawing.Point(110, 67);
            this.lblTextH.Name = "lblTextH";
            this.lblTextH.Size = new System.Drawing.Size(36, 13);
            this.lblTextH.TabIndex = 8;
            this.lblTextH.Text = "Höhe:";
            // 
            // lblTextW
            // 
            this.lblTextW.AutoSize = true;
            this.lblTextW.Location = new System.Drawing.Point(6, 67);
            this.lblTextW.Name = "lblTextW";
            this.lblTextW.Size = new System.Drawing.Size(37, 13);
            this.lblTextW.TabIndex = 6;
            this.lblTextW.Text = "Breite:";
            // 
            // nudTextH
            // 
            this.nudTextH.Location = new System.Drawing.Point(152, 65);
            this.nudTextH.Name = "nudTextH";
            this.nudTextH.Size = new System.Drawing.Size(55, 20);
            this.nudTextH.TabIndex = 9;
            this.nudTextH.Unit = null;
            this.nudTextH.UnitFirst = false;
            // 
            // nudTextW
            // 
            this.nudTextW.Location = new System.Drawing.Point(49, 65);
            this.nudTextW.Name = "nudTextW";
            this.nudTextW.Size = new System.Drawing.Size(55, 20);
            this.nudTextW.TabIndex = 7;
            this.nudTextW.Unit = null;
            this.nudTextW.UnitFirst = false;
            // 
            // lblTextPlaceholder
            // 
            this.lblTextPlaceholder.AutoSize = true;
            this.lblTextPlaceholder.Location = new System.Drawing.Point(218, 63);
            this.lblTextPlaceholder.Name = "lblTextPlaceholder";
            this.lblTextPlaceholder.Size = new System.Drawing.Size(59, 13);
            this.lblTextPlaceholder.TabIndex = 10;
            this.lblTextPlaceholder.Text = "Platzhalter:";
            // 
            // tbTextPlaceholder
            // 
            this.tbTextPlaceholder.Location = new System.Drawing.Point(284, 60);
            this.tbTextPlaceholder.Name = "tbTextPlaceholder";
            this.tbTextPlaceholder.Size = new System.Drawing.Size(120, 20);
            this.tbTextPlaceholder.TabIndex = 11;
            // 
            // chkTextTransparentBackground
            // 
            this.chkTextTransparentBackground.AutoSize = true;
            this.chkTextTransparentBackground.Location = new System.Drawing.Point(227, 37);
            this.chkTextTransparentBackground.Name = "chkTextTransparentBackground";
            this.chkTextTransparentBackground.Size = new System.Drawing.Size(156, 17);
            this.chkTextTransparentBackground.TabIndex = 1;
            this.chkTextTransparentBackground.Text = "Transparenter Hintergrund?";
            this.chkTextTransparentBackground.UseVisualStyleBackColor = true;
            // 
            // pnlTextFontColor
            // 
            this.pnlTextFontColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlTextFontColor.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pnlTextFontColor.Location = new System.Drawing.Point(138, 112);
            this.pnlTextFontColor.Name = "pnlTextFontColor";
            this.pnlTextFontColor.Size = new System.Drawing.Size(17, 20);
            this.pnlTextFontColor.TabIndex = 14;
            this.pnlTextFontColor.Click += new System.EventHandler(this.pnlTextFontColor_Click);
            // 
            // btnSelectTextFont
            // 
            this.btnSelectTextFont.Location = new System.Drawing.Point(161, 110);
            this.btnSelectTextFont.Name = "btnSelectTextFont";
            this.btnSelectTextFont.Size = new System.Drawing.Size(28, 23);
            this.btnSelectTextFont.TabIndex = 15;
            this.btnSelectTextFont.Text = "...";
            this.btnSelectTextFont.UseVisualStyleBackColor = true;
            this.btnSelectTextFont.Click += new System.EventHandler(this.btnSelectTextFont_Click);
            // 
            // lblTextFont
            // 
            this.lblTextFont.AutoSize = true;
            this.lblTextFont.Location = new System.Drawing.Point(5, 92);
            this.lblTextFont.Name = "lblTextFont";
            this.lblTextFont.Size = new System.Drawing.Size(49, 13);
            this.lblTextFont.TabIndex = 12;
            this.lblTextFont.Text = "Schriftart";
            // 
            // tbTextFont
            // 
            this.tbTextFont.Location = new System.Drawing.Point(6, 112);
            this.tbTextFont.Name = "tbTextFont";
            this.tbTextFont.ReadOnly = true;
            this.tbTextFont.Size = new System.Drawing.Size(133, 20);
            this.tbTextFont.TabIndex = 13;
            // 
            // lblTextY
            // 
            this.lblTextY.AutoSize = true;
            this.lblTextY.Location = new System.Drawing.Point(125, 41);
            this.lblTextY.Name = "lblTextY";
            this.lblTextY.Size = new System.Drawing.Size(17, 13);
            this.lblTextY.TabIndex = 4;
            this.lblTextY.Text = "Y:";
            // 
            // lblTextX
            // 
            this.lblTextX.AutoSize = true;
            this.lblTextX.Location = new System.Drawing.Point(26, 41);
            this.lblTextX.Name = "lblTextX";
            this.lblTextX.Size = new System.Drawing.Size(17, 13);
            this.lblTextX.TabIndex = 2;
            this.lblTextX.Text = "X:";
            // 
            // chkTextShow
            // 
            this.chkTextShow.AutoSize = true;
            this.chkTextShow.Location = new System.Drawing.Point(9, 19);
            this.chkTextShow.Name = "chkTextShow";
            this.chkTextShow.Size = new System.Drawing.Size(99, 17);
            this.chkTextShow.TabIndex = 0;
            this.chkTextShow.Text = "Text anzeigen?";
            this.chkTextShow.UseVisualStyleBackColor = true;
            // 
            // nudTextY
            // 
            this.nudTextY.Location = new System.Drawing.Point(152, 39);
            this.nudTextY.Name = "nudTextY";
            this.nudTextY.Size = new System.Drawing.Size(55, 20);
            this.nudTextY.TabIndex = 5;
            this.nudTextY.Unit = null;
            this.nudTextY.UnitFirst = false;
            // 
            // nudTextX
            // 
            this.nudTextX.Location = new System.Drawing.Point(49, 39);
            this.nudTextX.Name = "nudTextX";
            this.nudTextX.Size = new System.Drawing.Size(55, 20);
            this.nudTextX.TabIndex = 3;
            this.nudTextX.Unit = null;
            this.nudTextX.UnitFirst = false;
            // 
            // TextTemplateControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbTextTemplate);
            this.Name = "TextTemplateControl";
            this.Size = new System.Drawing.Size(423, 392);
            this.gbTextTemplate.ResumeLayout(false);
            this.gbTextTemplate.PerformLayout();
            this.gbSuffix.ResumeLayout(false);
            this.gbSuffix.PerformLayout();
            this.gbSuffixOffset.ResumeLayout(false);
            this.gbSuffixOffset.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudSuffixOffsetY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudSuffixOffsetX)).EndInit();
            this.gbPrefix.ResumeLayout(false);
            this.gbPrefix.PerformLayout();
            this.gbPrefixOffset.ResumeLayout(false);
            this.gbPrefixOffset.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudPrefixOffsetY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudPrefixOffsetX)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTextH)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTextW)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTextY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTextX)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.GroupBox gbTextTemplate;
        private System.Windows.Forms.Label lblTextY;
        private System.Windows.Forms.Label lblTextX;
        private System.Windows.Forms.CheckBox chkTextShow;
        private Controls.NumericUpDownWithUnit nudTextY;
        private Controls.NumericUpDownWithUnit nudTextX;
        private System.Windows.Forms.Panel pnlTextFontColor;
        private System.Windows.Forms.Button btnSelectTextFont;
        private System.Windows.Forms.Label lblTextFont;
        private System.Windows.Forms.TextBox tbTextFont;
        private System.Windows.Forms.CheckBox chkTextTransparentBackground;
        private System.Windows.Forms.Label lblTextPlaceholder;
        private System.Windows.Forms.TextBox tbTextPlaceholder;
        private System.Windows.Forms.Label lblTextH;
        private System.Windows.Forms.Label lblTextW;
        private Controls.NumericUpDownWithUnit nudTextH;
        private Controls.NumericUpDownWithUnit nudTextW;
        private System.Windows.Forms.CheckBox chkAutoDownscaling;
        private System.Windows.Forms.GroupBox gbPrefix;
        private System.Windows.Forms.Label lblPrefixText;
        private System.Windows.Forms.TextBox tbPrefixText;
        private System.Windows.Forms.Panel pnlPrefixFont;
        private System.Windows.Forms.Label lblPrefixFont;
        private System.Windows.Forms.Button btnPrefixFont;
        private System.Windows.Forms.TextBox tbPrefixFont;
        private System.Windows.Forms.GroupBox gbSuffix;
        private System.Windows.Forms.Label lblSuffixText;
        private System.Windows.Forms.TextBox tbSuffixText;
        private System.Windows.Forms.Panel pnlSuffixFont;
        private System.Windows.Forms.Label lblSuffixFont;
        private System.Windows.Forms.Button btnSuffixFont;
        private System.Windows.Forms.TextBox tbSuffixFont;
        private System.Windows.Forms.CheckBox chkUseSuffix;
        private System.Windows.Forms.CheckBox chkUsePrefix;
        private System.Windows.Forms.Label lblSuffixOrientation;
        private System.Windows.Forms.RadioButton rbtnSuffixBottom;
        private System.Windows.Forms.RadioButton rbtnSuffixMiddle;
        private System.Windows.Forms.RadioButton rbtnSuffixTop;
        private System.Windows.Forms.Label lblPrefixOrientation;
        private System.Windows.Forms.RadioButton rbtnPrefixBottom;
        private System.Windows.Forms.RadioButton rbtnPrefixMiddle;
        private System.Windows.Forms.RadioButton rbtnPrefixTop;
        private System.Windows.Forms.GroupBox gbSuffixOffset;
        private System.Windows.Forms.Label lblSuffixOffsetY;
        private Controls.NumericUpDownWithUnit nudSuffixOffsetY;
        private System.Windows.Forms.Label lblSuffixOffsetX;
        private Controls.NumericUpDownWithUnit nudSuffixOffsetX;
        private System.Windows.Forms.GroupBox gbPrefixOffset;
        private System.Windows.Forms.Label lblPrefixOffsetY;
        private Controls.NumericUpDownWithUnit nudPrefixOffsetY;
        private System.Windows.Forms.Label lblPrefixOffsetX;
        private Controls.NumericUpDownWithUnit nudPrefixOffsetX;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.Label lblBindingSource;
        private System.Windows.Forms.ComboBox cbBindingSource;
        private System.Windows.Forms.Label lblBackgroundColor;
        private System.Windows.Forms.Panel pnlBackgroundColor;
    }
}
