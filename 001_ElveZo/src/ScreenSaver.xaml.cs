/*
 * Fills a fixed-size grid with the background described by a BackgroundSettings: the fill color
 * always, plus a film or a picture when its file exists. Update builds this content and is run
 * once by the constructor; each call adds a new child to the grid. Films loop through the
 * MediaEnded handler when Repeated is set, and Dispose cancels the token source.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace ElveZo
{
    /// <summary>
    /// Interaction logic for ScreenSaver.xaml
    /// </summary>
    public partial class ScreenSaver : UserControl, IDisposable
    {
        private CancellationTokenSource _cts { get; set; } = new CancellationTokenSource();

        public ScreenSaver(BackgroundSettings options, int width, int height)
        {
            ParentWidth = width;
            ParentHeight = height;
            this.Options = options;
            InitializeComponent();
            Update();
        }

        private Thread? _idleCheckThread { get; set; }

        public int ParentWidth { get; set; }
        public int ParentHeight { get; set; }

        public BackgroundSettings Options { get; set; }

        public void Update()
        {
            this.Width = this.ParentWidth;
            this.Height = this.ParentHeight;
            this.BaseGrid.Width = this.Width;
            this.BaseGrid.Height = this.Height;
            // Copies the System.Drawing color channel by channel into a WPF color, keeping its
            // alpha, so a transparent setting leaves the grid see-through.
            this.BaseGrid.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(Options.BackgroundColor.A, Options.BackgroundColor.R, Options.BackgroundColor.G, Options.BackgroundColor.B));
            FrameworkElement? content = null;
            // As in the picture mode, a film is only shown when its file exists; new Uri requires
            // an absolute path.
            if (Options.Modus == BackgroundModus.Film && File.Exists(Options.Pfad))
            {
                MediaElement element = new MediaElement();

                element.Source = new Uri(Path.GetFullPath(Options.Pfad));
                element.Width = ParentWidth;
                element.Height = ParentHeight;
                // UniformToFill covers the whole area and crops the overflow, keeping the aspect
                // ratio.
                element.Stretch = Stretch.UniformToFill;
                element.MediaEnded += Media_MediaEnded;
                if (!Options.Sound)
                {
                    element.Volume = 0;
                    element.IsMuted = true;
                }
                content = element;
            }
            else if (Options.Modus == BackgroundModus.Bild)
            {
                if (!string.IsNullOrWhiteSpace(Options.Pfad) && File.Exists(Options.Pfad))
                {
                    var image = ImageExtensions.FromByteArray(File.ReadAllBytes(Options.Pfad));
                    Image element = new Image();
                    // A picture keeps its pixel size and is not scaled to the screen.
                    element.Width = image.Width;
                    element.Height = image.Height;
                    element.Margin = new Thickness(0, 0,0,0);
                    element.Source = image.ToWPFImage();
                    element.Visibility = Visibility.Visible;
                    content = element;
                }
            }

            if (content != null)
            {
                
                if (Options.Modus == BackgroundModus.Bild)
                {
                    // Centers the picture through its top-left margin once its size is known. For
                    // example, in a 1920-wide grid a 1280-wide picture gets a left margin of 320;
                    // a picture larger than the grid gets a negative margin.
                    content.SizeChanged += (object o, SizeChangedEventArgs e) =>
                    {
                        content.Margin = new Thickness((this.BaseGrid.ActualWidth - content.ActualWidth) / 2, (this.BaseGrid.ActualHeight - content.ActualHeight) / 2, 0, 0);
                    };
                }

                this.BaseGrid.Children.Add(content);
            }
        }

        /// <summary>
        /// Setting the position back to zero makes the film play again from the start; without
        /// Repeated it stays at its end.
        /// </summary>
        private void Media_MediaEnded(object sender, RoutedEventArgs e)
        {
            MediaElement? element = sender as MediaElement;
            if (Options.Repeated)
            {
                element!.Position = new TimeSpan(0, 0, 0, 0, 0);
            }
        }

        public void Dispose()
        {
            if (_cts != null)
            {
                _cts.Cancel();
            }
        }
    }
}
