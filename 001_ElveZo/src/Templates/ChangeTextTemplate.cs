/*
 * Shows a template's text one line at a time as a marquee: each line slides from the right edge of
 * a clipped box until it is past the left edge, and then the next line takes its place. Display
 * builds the Border, Canvas and TextBlock and starts the animation once the Border is loaded. Each
 * finished pass advances a line index and restarts itself on the UI thread. The line index and the
 * running storyboard sit in static dictionaries keyed by Identifier, so every instance with the
 * same Identifier shares them and they outlive any one element.
 */
using ElveZo.Models;
using ElveZo.Libraries;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace ElveZo.Templates
{
    public class ChangeTextTemplate : LabelTemplate
    {
        /// <summary>
        /// The running storyboard for each Identifier; it is replaced on every pass and removed by
        /// StopAnimation.
        /// </summary>
        private static Dictionary<string, System.Windows.Media.Animation.Storyboard> _storyboards = new Dictionary<string, System.Windows.Media.Animation.Storyboard>();
        /// <summary>
        /// The current line index for each Identifier; GetCount reads a missing key as 0.
        /// </summary>
        private static Dictionary<string, int> _indices = new Dictionary<string, int>();
        /// <summary>
        /// The scroll speed in pixels per second; StartMarqueeAnimation treats any value below 10
        /// as 10.
        /// </summary>
        public int ScrollSpeed { get; set; } = 100;
        /// <summary>
        /// Display applies these unconverted at first, and Update then replaces them with the
        /// converted and scaled size.
        /// </summary>
        public float Width { get; set; } = 400f;
        public float Height { get; set; } = 60f;
        public bool TransparentBackground { get; set; } = true;
        public XmlColor BackgroundColor { get; set; } = new XmlColor { Color = System.Drawing.Color.White };

        public int GetCount()
        {
            if (_indices.ContainsKey(Identifier))
            {
                return _indices[Identifier];
            }
            return 0;
        }

        public void SetCount(int count)
        {
            if (_indices.ContainsKey(Identifier))
            {
                _indices[Identifier] = count;
            }
            else
            {
                _indices.Add(Identifier, count);
            }
        }

        public string[] GetLines()
        {
            if (string.IsNullOrEmpty(Text))
                return new string[0];
            // Splits only on \n and drops empty entries, so blank lines never scroll; null or
            // empty Text gives no lines.
            return Text.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        public string GetCurrentText()
        {
            var lines = GetLines();
            if (lines.Length == 0) return string.Empty;
            var idx = GetCount() % lines.Length;
            return lines[idx];
        }

        public override UIElement Display(DisplayOptions options)
        {
            // A hidden template produces no element, so no animation starts for it.
            if (!Show) return null;
            
            // XmlColor reports alpha 255, so a background that is not transparent is always
            // opaque.
            System.Windows.Media.Brush bg = TransparentBackground 
                ? System.Windows.Media.Brushes.Transparent 
                : new SolidColorBrush(System.Windows.Media.Color.FromArgb(BackgroundColor.Color.A, BackgroundColor.Color.R, BackgroundColor.Color.G, BackgroundColor.Color.B));

            // ClipToBounds on both the Border and the Canvas hides the text while it lies outside
            // the box.
            var container = new Border
            {
                ClipToBounds = true,
                Background = bg,
                Width = Width,
                Height = Height
            };

            var canvas = new Canvas 
            { 
                ClipToBounds = true,
                Width = Width,
                Height = Height
            };

            var textBlock = new TextBlock 
            { 
                Text = GetCurrentText(),
                VerticalAlignment = VerticalAlignment.Center,
                TextWrapping = TextWrapping.NoWrap,
                Foreground = System.Windows.Media.Brushes.Black,
                FontSize = 24
            };
            // TextSettings, when present, replaces the black 24-size defaults set just above.
            ApplyTextSettings(textBlock);
            // The animation moves this transform's X rather than Canvas.Left, so the layout
            // position of the text stays at 0.
            var transform = new TranslateTransform(0, 0);
            textBlock.RenderTransform = transform;

            canvas.Children.Add(textBlock);
            Canvas.SetTop(textBlock, 0);

            container.Child = canvas;
            // Starting on Loaded lets the animation read the laid-out ActualWidth and
            // ActualHeight; before layout these are 0 and the code falls back to Width and Height.
            container.Loaded += (s, e) =>
            {
                StartMarqueeAnimation(container, canvas, textBlock, transform);
            };

            Update(container, options);

            return container;
        }

        private void ApplyTextSettings(TextBlock textBlock)
        {
            // Any exception from the font lookup or conversion is swallowed, and whatever was
            // applied before it stays in place.
            if (this.TextSettings != null)
            {
                // Apply font settings
                try
                {
                    var font = this.TextSettings.GetFont();
                    if (font != null)
                    {
                        textBlock.FontFamily = new System.Windows.Media.FontFamily(font.FontFamily.Name);
                        textBlock.FontSize = font.Size;
                        if (font.Bold)
                            textBlock.FontWeight = System.Windows.FontWeights.Bold;
                        if (font.Italic)
                            textBlock.FontStyle = System.Windows.FontStyles.Italic;
                    }

                    // Apply font color
                    if (this.TextSettings.FontColor != null)
                    {
                        var color = this.TextSettings.FontColor.Color;
                        textBlock.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
                    }
                }
                catch { }
            }
        }

        private void StartMarqueeAnimation(Border container, Canvas canvas, TextBlock textBlock, TranslateTransform transform)
        {
            // Clears any storyboard still registered for this Identifier before the next pass is
            // built.
            StopAnimation();

            // Measuring with unlimited space gives the unwrapped width of the line, which sets how
            // far the text has to travel.
            textBlock.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            double textWidth = textBlock.DesiredSize.Width;
            double containerWidth = container.ActualWidth > 0 ? container.ActualWidth : Width;
            double containerHeight = container.ActualHeight > 0 ? container.ActualHeight : Height;

            double textHeight = textBlock.DesiredSize.Height;
            // Centres the line vertically: a 60-high box and 32-high text give a top of 14.
            Canvas.SetTop(textBlock, (containerHeight - textHeight) / 2);

            double startX = containerWidth;
            double endX = -textWidth;

            // The text starts just beyond the right edge and ends fully past the left edge, so the
            // distance is the box width plus the text width; a 400 box, 200-wide text and
            // ScrollSpeed 100 give (400 + 200) / 100 = 6 seconds.
            double totalDistance = startX - endX;
            double durationSeconds = totalDistance / Math.Max(ScrollSpeed, 10);

            // With FillBehavior.Stop, X returns to its base value of 0 when the pass ends, and the
            // next pass starts again from the right edge.
            var animation = new System.Windows.Media.Animation.DoubleAnimation
            {
                From = startX,
                To = endX,
                Duration = TimeSpan.FromSeconds(durationSeconds),
                FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop
            };

            // Each completed pass moves the shared index forward by one, wrapping after the last
            // line (with 3 lines, index 2 becomes 0), sets the new text and starts another pass;
            // if Text has no lines left, the chain ends.
            animation.Completed += (s, e) =>
            {
                // Marshal to the UI thread
                container.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var lines = GetLines();
                    if (lines.Length > 0)
                    {
                        int idx = (GetCount() + 1) % lines.Length;
                        SetCount(idx);
                        textBlock.Text = lines[idx];
                        StartMarqueeAnimation(container, canvas, textBlock, transform);
                    }
                }));
            };

            var storyboard = new System.Windows.Media.Animation.Storyboard();
            storyboard.Children.Add(animation);
            System.Windows.Media.Animation.Storyboard.SetTarget(animation, textBlock);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(animation,
                new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));

            if (_storyboards.ContainsKey(Identifier))
            {
                _storyboards[Identifier].Stop();
                _storyboards.Remove(Identifier);
            }
            // Registers the new storyboard so that StopAnimation and Dispose can stop it later.
            _storyboards[Identifier] = storyboard;

            storyboard.Begin();
        }

        private void StopAnimation()
        {
            if (_storyboards.ContainsKey(Identifier))
            {
                // Exceptions from Stop are ignored so that the entry is still removed.
                try { _storyboards[Identifier].Stop(); }
                catch { }
                _storyboards.Remove(Identifier);
            }
        }

        public override void Update(UIElement element, DisplayOptions options)
        {
            // Elements other than a Border are left unchanged.
            if (element is Border container)
            {
                double x, y, w, h;
                if (options.ConvertMMToPX)
                {
                    // Location and size are converted to pixels while Offset is added as it is,
                    // and then the sum is multiplied by Scale: Offset.X 10, a converted location
                    // of 50 px and Scale 2 give an x of 120.
                    x = (options.Offset.X + Definitions.mmToPx(this.Location.X)) * options.Scale;
                    y = (options.Offset.Y + Definitions.mmToPx(this.Location.Y)) * options.Scale;
                    w = Definitions.mmToPx(this.Width) * options.Scale;
                    h = Definitions.mmToPx(this.Height) * options.Scale;
                }
                else
                {
                    x = (options.Offset.X + this.Location.X) * options.Scale;
                    y = (options.Offset.Y + this.Location.Y) * options.Scale;
                    w = this.Width * options.Scale;
                    h = this.Height * options.Scale;
                }

                // Only the left and top margins place the box; the right and bottom margins stay
                // 0.
                container.Margin = new Thickness(x, y, 0, 0);
                container.Width = w;
                container.Height = h;
                // The canvas that clips the text takes the same size.
                if (container.Child is Canvas canvas)
                {
                    canvas.Width = w;
                    canvas.Height = h;
                }
            }
        }

        /// <summary>
        /// Removing the index makes a later element with this Identifier start again at the first
        /// line.
        /// </summary>
        public override void Dispose()
        {
            StopAnimation();
            if (_indices.ContainsKey(Identifier))
            {
                _indices.Remove(Identifier);
            }
            base.Dispose();
        }
    }
}
