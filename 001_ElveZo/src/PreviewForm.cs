/*
 * Shows an image in a fixed tool window, either on its own or with buttons to accept or cancel.
 * Assigning Image rebuilds every child control through AutoResize using the current Modus, so the
 * mode must be set before the image, and changing Modus alone does not rebuild the layout. In
 * Approve mode the two buttons set DialogResult to OK or Cancel and close the form, so a caller
 * that shows it as a dialog gets the choice back.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ElveZo
{
    public partial class PreviewForm : Form
    {
        private Image image;
        public Image Image
        {
            get { return image; }
            set
            {
                image = value;
                // Every assignment, null included, rebuilds the layout.
                AutoResize();
            }
        }
        public PreviewModes Modus { get; set; } = PreviewModes.Preview;
        public PreviewForm(Image img, PreviewModes modus = PreviewModes.Preview)
        {
            Application.EnableVisualStyles();
            InitializeComponent();
            // Set before Image because the Image setter lays out the form for whatever mode is
            // current.
            Modus = modus;
            Image = img;
        }
        private void AutoResize()
        {
            // Removes all controls, the designer's picture box too, going backwards so the
            // remaining indices stay valid.
            for (int i = Controls.Count - 1; i >= 0; i--)
                Controls.Remove(Controls[i]);
            if (Modus == PreviewModes.Preview)
            {
                PictureBox previewpb = new PictureBox();
                previewpb.Dock = DockStyle.Fill;
                if (Image != null)
                {
                    previewpb.Image = Image;
                    // Fits the client area to the image; with a null image the previous size is
                    // kept.
                    ClientSize = new Size(Image.Width, Image.Height);
                }
                Controls.Add(previewpb);
                int currDPI = this.DeviceDpi;
            }
            else if (Modus == PreviewModes.Approve)
            {
                PictureBox previewpb = new PictureBox();
                if (Image != null)
                {
                    previewpb.Image = Image;
                    previewpb.Width = Image.Width;
                    previewpb.Height = Image.Height;
                    // The 43 extra pixels hold the separator at image height + 1 and the 20-pixel
                    // buttons at image height + 13.
                    ClientSize = new Size(Image.Width, (Image.Height + 43));
                }
                previewpb.Location = new Point(0, 0);
                Controls.Add(previewpb);
                Label hLine = new Label();
                hLine.Text = string.Empty;
                hLine.BorderStyle = BorderStyle.Fixed3D;
                hLine.AutoSize = false;
                hLine.Height = 2;
                hLine.Width = this.Width;
                hLine.Location = new Point(0, ((Image?.Height ?? 0) + 1));
                Controls.Add(hLine);
                // Buttons sit 10% of the client width in from each edge: for width 500, approve is
                // at x=50 and deny at x=500-(50+100)=350.
                var buttonMargin = (int)(ClientSize.Width * 0.10f);
                Button approveBtn = new Button();
                approveBtn.Width = 100;
                approveBtn.Height = 20;
                approveBtn.Location = new Point(buttonMargin, ((Image?.Height ?? 0) + 3 + 10));
                approveBtn.Text = "Drucken";
                approveBtn.Click += new System.EventHandler(Approve_Click);
                Controls.Add(approveBtn);
                Button denyBtn = new Button();
                denyBtn.Width = 100;
                denyBtn.Height = 20;
                denyBtn.Location = new Point((ClientSize.Width - (buttonMargin + denyBtn.Width)), ((Image?.Height ?? 0) + 3 + 10));
                denyBtn.Text = "Abbrechen";
                denyBtn.Click += new System.EventHandler(Deny_Click);
                Controls.Add(denyBtn);
            }
        }
        private void Deny_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        private void Approve_Click(object sender, System.EventArgs e)
        {
            // ShowDialog returns this value once the form closes.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
