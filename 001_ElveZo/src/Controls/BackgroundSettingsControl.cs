using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElveZo.Controls
{
    /// <summary>
    /// Bearbeitet eine BackgroundSettings: Bild oder Film, Pfad, Wiederholen, Ton, Anzeigen und optional die Hintergrundfarbe.
    /// </summary>
    public class BackgroundSettingsControl : UserControl
    {
        private readonly RadioButton rbtnBild = new RadioButton() { Text = "Bild", Location = new Point(6, 6), AutoSize = true, Checked = true };
        private readonly RadioButton rbtnFilm = new RadioButton() { Text = "Film", Location = new Point(80, 6), AutoSize = true };
        private readonly Label lblPfad = new Label() { Text = "Pfad", Location = new Point(6, 38), AutoSize = true };
        private readonly TextBox tbPfad = new TextBox() { Location = new Point(80, 35), Width = 380 };
        private readonly Button btnPfad = new Button() { Text = "...", Location = new Point(466, 33), Width = 40 };
        private readonly CheckBox chkRepeated = new CheckBox() { Text = "Wiederholen", Location = new Point(6, 66), AutoSize = true };
        private readonly CheckBox chkSound = new CheckBox() { Text = "Ton", Location = new Point(120, 66), AutoSize = true };
        private readonly CheckBox chkShow = new CheckBox() { Text = "Anzeigen", Location = new Point(200, 66), AutoSize = true };
        private readonly Label lblBackgroundColor = new Label() { Text = "Hintergrundfarbe", Location = new Point(6, 98), AutoSize = true };
        private readonly Button btnBackgroundColor = new Button() { Location = new Point(120, 93), Width = 60 };
        /// <summary>
        /// While true, HandleDataChanged swallows control events, so ApplySettings can load values
        /// without them being reported as user edits.
        /// </summary>
        private bool _preventDataChanged;

        public event EventHandler DataChanged;

        private bool showBackgroundColor = true;
        /// <summary>
        /// Only hides the colour row. GetSettings still returns the button's current BackColor as
        /// BackgroundColor.
        /// </summary>
        public bool ShowBackgroundColor
        {
            get { return showBackgroundColor; }
            set
            {
                showBackgroundColor = value;
                lblBackgroundColor.Visible = value;
                btnBackgroundColor.Visible = value;
            }
        }

        /// <summary>
        /// Each read builds a new BackgroundSettings from the controls, so changing the returned
        /// object does not affect the control.
        /// </summary>
        public BackgroundSettings Settings
        {
            get { return GetSettings(); }
            set { ApplySettings(value); }
        }

        public BackgroundSettingsControl()
        {
            Controls.AddRange(new Control[] { rbtnBild, rbtnFilm, lblPfad, tbPfad, btnPfad, chkRepeated, chkSound, chkShow, lblBackgroundColor, btnBackgroundColor });
            // Switching between Bild and Film fires CheckedChanged on both buttons, so listeners
            // get DataChanged twice per switch.
            rbtnBild.CheckedChanged += HandleDataChanged;
            rbtnFilm.CheckedChanged += HandleDataChanged;
            tbPfad.TextChanged += HandleDataChanged;
            chkRepeated.CheckedChanged += HandleDataChanged;
            chkSound.CheckedChanged += HandleDataChanged;
            chkShow.CheckedChanged += HandleDataChanged;
            btnPfad.Click += BtnPfad_Click;
            btnBackgroundColor.Click += BtnBackgroundColor_Click;
        }

        public BackgroundSettings GetSettings()
        {
            return new BackgroundSettings()
            {
                Modus = rbtnFilm.Checked ? BackgroundModus.Film : BackgroundModus.Bild,
                Pfad = tbPfad.Text,
                Repeated = chkRepeated.Checked,
                Sound = chkSound.Checked,
                Show = chkShow.Checked,
                BackgroundColor = btnBackgroundColor.BackColor
            };
        }

        public void ApplySettings(BackgroundSettings settings)
        {
            // A null argument resets every field to the defaults of a new BackgroundSettings.
            settings = settings ?? new BackgroundSettings();
            _preventDataChanged = true;
            // Both buttons are set explicitly so that exactly one ends up checked. Any mode other
            // than Film loads as Bild.
            rbtnFilm.Checked = settings.Modus == BackgroundModus.Film;
            rbtnBild.Checked = settings.Modus != BackgroundModus.Film;
            tbPfad.Text = settings.Pfad;
            chkRepeated.Checked = settings.Repeated;
            chkSound.Checked = settings.Sound;
            chkShow.Checked = settings.Show;
            btnBackgroundColor.BackColor = settings.BackgroundColor;
            _preventDataChanged = false;
        }

        private void BtnPfad_Click(object sender, EventArgs e)
        {
            // Filter and title follow the mode that is selected when the dialog opens.
            OpenFileDialog dlg = new OpenFileDialog()
            {
                Filter = rbtnFilm.Checked ? "Filme|*.mp4;*.wmv;*.avi;*.mov" : "Bilder|*.png;*.jpeg;*.jpg;*.gif;*.bmp",
                Title = rbtnFilm.Checked ? "Film auswählen..." : "Bild auswählen...",
                CheckFileExists = true,
                CheckPathExists = true
            };
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // No explicit DataChanged is needed here, because the new text raises
                // tbPfad.TextChanged.
                tbPfad.Text = dlg.FileName;
            }
        }

        private void BtnBackgroundColor_Click(object sender, EventArgs e)
        {
            ColorDialog dlg = new ColorDialog() { Color = btnBackgroundColor.BackColor };
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                btnBackgroundColor.BackColor = dlg.Color;
                // The colour lives only in the button's BackColor, which has no change
                // subscription, so the change is reported by hand.
                HandleDataChanged(sender, e);
            }
        }

        private void HandleDataChanged(object sender, EventArgs e)
        {
            if (!_preventDataChanged)
                DataChanged?.Invoke(this, e);
        }
    }
}
