using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ElveZo.Libraries
{
    /// <summary>
    /// Mirrors the text of a TextBox onto a label placed in a panel.
    /// </summary>
    public class TextBoxMirrorManager
    {
        private TextBox Source { get; set; }
        private Panel Parent { get; set; }
        private int Width { get; set; }
        private int Height { get; set; }
        /// <summary>
        /// A single label is created per manager and moved between parents rather than created
        /// again.
        /// </summary>
        private Label Mirror { get; set; } = new Label();

        /// <summary>
        /// Optional condition to check before showing the Mirror.
        /// </summary>
        public Func<bool> ShouldShow { get; set; }

        public TextBoxMirrorManager()
        {
            Mirror.HorizontalAlignment = HorizontalAlignment.Center;
            Mirror.VerticalAlignment = VerticalAlignment.Top;
            Mirror.Name = "Mirror";
            Mirror.Content = "Mirror";
            Mirror.FontSize = 24;
            Mirror.Foreground = Brushes.White;
            Mirror.Background = Brushes.Black;
            Mirror.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Set the Text Box Source.
        /// </summary>
        public void SetSource(TextBox box)
        {
            // Unhooking the previous box first stops an old TextBox from still driving the label.
            UnregisterSource();
            box.TextChanged += Box_TextChanged;
            Source = box;
            UpdateMirror();
        }

        private void Box_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateMirror();
        }

        private void UnregisterSource()
        {
            if (Source != null)
            {
                Source.TextChanged -= Box_TextChanged;
                Source = null;
            }
        }

        /// <summary>
        /// Sets the parent panel that the Mirror belongs.
        /// </summary>
        public void SetParent(Panel parent, int width, int height)
        {
            // The label is taken out of its old panel before being added to a new one, because a
            // WPF element can have only one parent.
            if(Parent != null)
            {
                Parent.Children.Remove(Mirror);
            }

            Parent = parent;
            // Width is the span the label is centred across and sets its left margin.
            Width = width;
            Height = height;
            Parent.Children.Add(Mirror);
            UpdateMirror();
        }

        private void UpdateMirror()
        {
            // Check condition first
            bool showCondition = true;
            if (ShouldShow != null)
            {
                showCondition = ShouldShow();
            }

            if (Source == null || Parent == null || !showCondition)
            {
                Mirror.Visibility = Visibility.Hidden;
                return;
            }
            // Measure desired size
            Parent.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            Parent.Arrange(new Rect(0, 0, Parent.DesiredSize.Width, Parent.DesiredSize.Height));

            // Empty or whitespace-only text hides the label, but its content is still updated.
            Mirror.Visibility = String.IsNullOrWhiteSpace(Source.Text) ? Visibility.Hidden : Visibility.Visible;

            Mirror.Content = Source.Text;
            // Centring measures the label with its new content, so the width follows each change.
            Mirror.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            Mirror.Margin = new Thickness((Width - Mirror.DesiredSize.Width) / 2, 0, 0, 0);
        }

        /// <summary>
        /// This shared instance is built when the type is first used; the constructor above leaves
        /// the label hidden until both a source and a parent are set.
        /// </summary>
        public static TextBoxMirrorManager Instance { get; set; } = new TextBoxMirrorManager();
    }
}
