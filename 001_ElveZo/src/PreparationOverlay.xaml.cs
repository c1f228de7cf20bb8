/*
 * Shows a sized overlay with a progress bar and a status line while work runs. UpdateProgress and
 * SetStatusText queue their UI changes on the dispatcher, so they can be called from other
 * threads, and Remove detaches the control from its parent panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ElveZo
{
    /// <summary>
    /// Interaction logic for PreparationOverlay.xaml
    /// </summary>
    public partial class PreparationOverlay : UserControl
    {
        public PreparationOverlay(int width, int height)
        {
            InitializeComponent();
            Overlay.Width = width;
            Overlay.Height = height;
        }

        public void UpdateProgress(int progress)
        {
            // Stelle sicher, dass der UI-Aufruf auf dem UI-Thread erfolgt
            Dispatcher.InvokeAsync(() =>
            {
                // Clamps to 0..100; 496 is the fill width at 100 percent, so 50 gives 248, and 150
                // is clamped to 100 and gives 496.
                progress = Math.Max(0, Math.Min(100, progress));
                // Animate the progress fill to avoid flicker
                double targetWidth = 496 * (progress / 100.0);
                var anim = new DoubleAnimation(targetWidth, TimeSpan.FromMilliseconds(200))
                {
                    EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
                };
                ProgressFill.BeginAnimation(WidthProperty, anim);

                ProgressText.Text = $"{progress}%";
            });
        }

        public void SetStatusText(string text)
        {
            Dispatcher.InvokeAsync(() =>
            {
                StatusText.Text = text;
            });
        }

        public void Remove()
        {
            // Runs synchronously, unlike the update methods, so the control is detached when
            // Remove returns; nothing happens if the parent is not a Panel.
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
