using System;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace ElveZo
{
    /// <summary>
    /// Interaction logic for CountdownOverlay.xaml
    /// </summary>
    public partial class CountdownOverlay : UserControl
    {
        private const int COUNTDOWN_SECONDS = 5;

        /// <summary>
        /// width and height size the backdrop, normally to cover the whole parent area.
        /// </summary>
        public CountdownOverlay(int width, int height)
        {
            InitializeComponent();
            Overlay.Width = width;
            Overlay.Height = height;
        }

        /// <summary>
        /// Zählt von 5 bis 1 herunter, eine Zahl pro Sekunde. May be called from any thread; the
        /// display is updated on the UI thread.
        /// </summary>
        public async Task StartCountdown()
        {
            for (int i = COUNTDOWN_SECONDS; i > 0; i--)
            {
                int value = i;
                await Dispatcher.InvokeAsync(() => CountdownText.Text = value.ToString());
                await Task.Delay(1000);
            }
        }

        /// <summary>
        /// Runs synchronously on the UI thread, so the overlay is gone once the call returns.
        /// </summary>
        public void Remove()
        {
            Dispatcher.Invoke(() =>
            {
                if (Parent is Panel panel)
                {
                    panel.Children.Remove(this);
                }
            });
        }
    }
}
