/*
 * Shows a print preview image over the template, together with printer status text and warnings,
 * and offers print and abort buttons. Both buttons search up the element tree for the owning
 * TemplateControl: printing hands it the preview image, and aborting resets its preview state.
 * Either way the overlay then removes itself from its panel.
 */
using static ElveZo.Libraries.PrinterStatusHelper;
using OpenCvSharp;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace ElveZo
{
    /// <summary>
    /// Interaction logic for PreviewOverlay.xaml
    /// </summary>
    public partial class PreviewOverlay : UserControl
    {
        /// <summary>
        /// Cached result of FindTemplateControlParent; it is set only when a TemplateControl was
        /// found, so a failed search is repeated on the next call.
        /// </summary>
        private TemplateControl? _parentTemplateControl;

        /// <summary>
        /// The image is only stored here; it is first shown when OnRender runs.
        /// </summary>
        public PreviewOverlay(System.Drawing.Image img, int width, int height, PrinterStatusData? data = null, List<string>? warnings = null)
        {
            this.Data = data;
            System.Windows.Forms.Application.EnableVisualStyles();
            this.previewImage = img;
            InitializeComponent();

            Overlay.Width = width;
            Overlay.Height = height;
            if (warnings != null)
            {
                this.Warnings.AddRange(warnings);
            }
        }

        public System.Drawing.Image? previewImage { get; set; }
        public PrinterStatusData? Data
        {
            get; set;
        }
        public List<string> Warnings
        {
            get; set;
        } = new List<string>();

        /// <summary>
        /// Walks upward from the logical parent, preferring the visual parent at each step and
        /// falling back to the logical parent when there is none. It stops at the first
        /// TemplateControl, or returns null when an element has neither parent.
        /// </summary>
        TemplateControl? FindTemplateControlParent()
        {
            if (_parentTemplateControl != null)
            {
                return _parentTemplateControl;
            }

            // Try visual tree first
            DependencyObject? cur = this.Parent;
            while (cur != null)
            {
                if (cur is TemplateControl tc)
                {
                    _parentTemplateControl = tc;
                    return tc;
                }

                // try visual parent for deeper hierarchies
                DependencyObject? vis = null;
                try
                {
                    vis = VisualTreeHelper.GetParent(cur);
                }
                catch
                {
                    // ignore (some elements not visual)
                }

                if (vis != null)
                {
                    cur = vis;
                    continue;
                }

                // fallback to logical parent
                if (cur is FrameworkElement fe)
                {
                    cur = fe.Parent;
                    continue;
                }

                break;
            }

            return null;
        }

        void RemoveFromParent()
        {
            if (this.Parent is Panel p)
            {
                p.Children.Remove(this);
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The control area is sized to 80 percent of the overlay, for example 1536 by 864 for
            // a 1920 by 1080 overlay.
            ControlOverlay.Width = Overlay.Width * 0.8;
            ControlOverlay.Height = Overlay.Height * 0.8;
            if (this.previewImage != null)
            {
                // The preview is converted to a WPF image on each render pass, not once in the
                // constructor.
                this.PreviewImage.Source = this.previewImage.ToWPFImage();
            }

            if (this.Data!=null)
            {
                // Printer status text goes at the top-left, and every extra warning at the same
                // point 100 units lower.
                this.Overlay.AddWarning(this.Data.ToString(), new System.Windows.Point(0,0));
            }

            foreach (var item in Warnings)
            {
                this.Overlay.AddWarning(item, new System.Windows.Point(0,100));
            }
            base.OnRender(drawingContext);
        }

        private void Abort_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CancelRender();
        }
        private void Print_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            PrintRender();
        }

        /// <summary>
        /// If no TemplateControl is found, nothing is printed but the overlay is still removed; no
        /// parent preview state is reset here.
        /// </summary>
        public void PrintRender()
        {
            var parent = FindTemplateControlParent();
            parent?.Print(this.previewImage!);
            RemoveFromParent();
        }

        /// <summary>
        /// Resets the parent's preview state before removal, so a new preview can be opened,
        /// disarms a pending single-press print, and discards the parent's prepared
        /// high-resolution images, so no later print takes them.
        /// </summary>
        public void CancelRender()
        {
            var parent = FindTemplateControlParent();
            if (parent != null)
            {
                parent._waitingForDoublePress = false;
                parent._previewOverlay = null;
                parent.IsInPreview = false;
                parent._preparedHighResImages?.Clear();
            }
            RemoveFromParent();
        }
    }
}
