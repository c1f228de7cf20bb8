/*
 * Renders the templates of a DesignTemplate as placeholder visuals on a WPF canvas and lets the
 * user select, drag, resize and nudge them. Setting DesignTemplate or EditMode rebuilds everything
 * through RefreshTemplates: it sizes the canvas to the paper (print mode) or to the display
 * resolution, picks the template list, adds the background, adds one element per template in
 * ZIndex order, then draws the grid and the print guides. Two dictionaries keyed by template
 * Identifier link each element to its template object. Mouse drags, adorner resize handles and
 * arrow keys write new Location and Size back into the template in its own units (mm in print
 * mode, px in display mode), then call UpdateTemplate to move the element. TemplateSelected
 * reports selection, and TemplateChanged reports finished moves and resizes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Linq;
using ElveZo.Libraries.Editor;
using ElveZo.Templates;

namespace ElveZo.Libraries.Editor
{
    /// <summary>
    /// Canvas for editing print/display designs with templates
    /// </summary>
    public class EditorCanvas : Canvas
    {
        #region Dependency Properties

        /// <summary>
        /// Any new DesignTemplate rebuilds the canvas through RefreshTemplates. WPF raises the
        /// callback only when the value changes, so editing the lists of the same instance needs an
        /// explicit RefreshTemplates call.
        /// </summary>
        public static readonly DependencyProperty DesignTemplateProperty =
            DependencyProperty.Register(
                nameof(DesignTemplate),
                typeof(DesignTemplate),
                typeof(EditorCanvas),
                new PropertyMetadata(null, OnDesignTemplateChanged));

        /// <summary>
        /// A change here only rebuilds the selection adorner. TemplateSelected is raised by
        /// SelectTemplate and ClearSelection, not by setting this property directly.
        /// </summary>
        public static readonly DependencyProperty SelectedTemplateProperty =
            DependencyProperty.Register(
                nameof(SelectedTemplate),
                typeof(Template),
                typeof(EditorCanvas),
                new PropertyMetadata(null, OnSelectedTemplateChanged));

        /// <summary>
        /// Drucken switches the whole canvas to paper size and millimetre coordinates, and a change
        /// triggers a full rebuild. Every other value, including the default Anzeige, is treated as
        /// display mode by the checks below.
        /// </summary>
        public static readonly DependencyProperty EditModeProperty =
            DependencyProperty.Register(
                nameof(EditMode),
                typeof(KonfigurationsModus),
                typeof(EditorCanvas),
                new PropertyMetadata(KonfigurationsModus.Anzeige, OnEditModeChanged));

        /// <summary>
        /// The unit follows the mode: pixels in display mode and millimetres in print mode, both
        /// for drawing in DrawGrid and for snapping in OnMouseMove. There is no change callback, so
        /// a new value is drawn only at the next DrawGrid call (ShowGrid change, refresh or
        /// Loaded).
        /// </summary>
        public static readonly DependencyProperty GridSizeProperty =
            DependencyProperty.Register(
                nameof(GridSize),
                typeof(double),
                typeof(EditorCanvas),
                new PropertyMetadata(10.0));

        /// <summary>
        /// Toggling this property redraws or removes the grid overlay at once.
        /// </summary>
        public static readonly DependencyProperty ShowGridProperty =
            DependencyProperty.Register(
                nameof(ShowGrid),
                typeof(bool),
                typeof(EditorCanvas),
                new PropertyMetadata(true, OnShowGridChanged));

        /// <summary>
        /// Only mouse drags read this flag. Resize handles and arrow keys move templates without
        /// snapping.
        /// </summary>
        public static readonly DependencyProperty SnapToGridProperty =
            DependencyProperty.Register(
                nameof(SnapToGrid),
                typeof(bool),
                typeof(EditorCanvas),
                new PropertyMetadata(true));

        /// <summary>
        /// Read when a webcam element is positioned and when it is resized. Without a change
        /// callback, a new value shows only after the next UpdateTemplate or RefreshTemplates.
        /// </summary>
        public static readonly DependencyProperty MaintainWebcamAspectRatioProperty =
            DependencyProperty.Register(
                nameof(MaintainWebcamAspectRatio),
                typeof(bool),
                typeof(EditorCanvas),
                new PropertyMetadata(true));

        /// <summary>
        /// The value becomes the scale of the canvas LayoutTransform. OnHandleDragging also divides
        /// the adorner's drag deltas by it.
        /// </summary>
        public static readonly DependencyProperty ZoomLevelProperty =
            DependencyProperty.Register(
                nameof(ZoomLevel),
                typeof(double),
                typeof(EditorCanvas),
                new PropertyMetadata(1.0, OnZoomLevelChanged));

        #endregion

        #region Properties

        public DesignTemplate DesignTemplate
        {
            get => (DesignTemplate)GetValue(DesignTemplateProperty);
            set => SetValue(DesignTemplateProperty, value);
        }

        public Template SelectedTemplate
        {
            get => (Template)GetValue(SelectedTemplateProperty);
            set => SetValue(SelectedTemplateProperty, value);
        }

        public KonfigurationsModus EditMode
        {
            get => (KonfigurationsModus)GetValue(EditModeProperty);
            set => SetValue(EditModeProperty, value);
        }

        public double GridSize
        {
            get => (double)GetValue(GridSizeProperty);
            set => SetValue(GridSizeProperty, value);
        }

        public bool ShowGrid
        {
            get => (bool)GetValue(ShowGridProperty);
            set => SetValue(ShowGridProperty, value);
        }

        public bool SnapToGrid
        {
            get => (bool)GetValue(SnapToGridProperty);
            set => SetValue(SnapToGridProperty, value);
        }

        public bool MaintainWebcamAspectRatio
        {
            get => (bool)GetValue(MaintainWebcamAspectRatioProperty);
            set => SetValue(MaintainWebcamAspectRatioProperty, value);
        }

        public double ZoomLevel
        {
            get => (double)GetValue(ZoomLevelProperty);
            set => SetValue(ZoomLevelProperty, value);
        }

        /// <summary>
        /// Gets the dynamic display width from Settings (HorizontalResolution).
        /// </summary>
        public static double DisplayWidth => GeneralOptions.Current?.DisplayWidth ?? 1920;

        /// <summary>
        /// Gets the dynamic display height from Settings (VerticalResolution).
        /// </summary>
        public static double DisplayHeight => GeneralOptions.Current?.DisplayHeight ?? 1080;

        #endregion

        #region Events

        /// <summary>
        /// Carries the selected template, or null when the selection is cleared.
        /// </summary>
        public event EventHandler<TemplateSelectedEventArgs> TemplateSelected;
        /// <summary>
        /// Raised once on mouse-up after a drag (Move), once at the end of a handle drag (Resize),
        /// and once for each handled arrow key (Move). During a drag the template object is changed
        /// on every mouse move without this event.
        /// </summary>
        public event EventHandler<TemplateChangedEventArgs> TemplateChanged;

        #endregion

        #region Private Fields

        /// <summary>
        /// Maps Identifier to rendered element, and each element's Tag holds the same Identifier,
        /// so lookups work in both directions. For a duplicated Identifier only the last element is
        /// kept here.
        /// </summary>
        private Dictionary<string, FrameworkElement> _templateElements = new Dictionary<string, FrameworkElement>();
        /// <summary>
        /// Maps Identifier to template object, so a clicked element's Tag can be turned back into
        /// the template to select.
        /// </summary>
        private Dictionary<string, Template> _templateMap = new Dictionary<string, Template>();
        /// <summary>
        /// Null whenever nothing is selected or no adorner layer exists. It is replaced on every
        /// UpdateSelectionAdorner call.
        /// </summary>
        private SelectionAdorner _selectionAdorner;
        /// <summary>
        /// Canvas position of the mouse-down. Each mouse move measures its total offset from this
        /// point.
        /// </summary>
        private Point _dragStartPoint;
        /// <summary>
        /// Template Location in its own units (mm or px) at drag or resize start. During a resize
        /// it is advanced after every step.
        /// </summary>
        private Point _originalLocation;
        private bool _isDragging;
        private bool _isResizing;
        /// <summary>
        /// Handle being dragged. It decides which edges move in OnHandleDragging and is reset to
        /// None when the drag completes.
        /// </summary>
        private ResizeHandle _activeHandle;
        /// <summary>
        /// Template size in its own units at resize start. After each resize step it becomes the
        /// new baseline.
        /// </summary>
        private System.Drawing.SizeF _originalSize;
        /// <summary>
        /// The single rectangle that carries the grid drawing. DrawGrid removes and replaces it.
        /// </summary>
        private Rectangle _gridOverlay;
        /// <summary>
        /// One instance is kept so that zoom changes only update its ScaleX and ScaleY.
        /// </summary>
        private ScaleTransform _scaleTransform;
        /// <summary>
        /// Present only in display mode when a background file loaded. UpdateBackground removes it
        /// before adding a new one.
        /// </summary>
        private Image _backgroundImage;
        private Rectangle _paperBoundary; // Red border for paper edge (print mode)
        private Rectangle _printSafeArea; // Blue safe area inside paper (print mode)

        #endregion

        #region Constructor

        public EditorCanvas()
        {
            // UpdateBackground later switches this brush to Transparent when a background image is
            // shown.
            Background = Brushes.White;
            ClipToBounds = true;
            // Must be focusable to receive KeyDown. Mouse-down calls Focus() so arrow keys reach
            // the canvas after a click.
            Focusable = true;

            _scaleTransform = new ScaleTransform(1, 1);
            // LayoutTransform scales the layout size as well, so the surrounding container sees
            // the zoomed size.
            LayoutTransform = _scaleTransform;

            // Mouse events
            MouseLeftButtonDown += OnMouseLeftButtonDown;
            MouseLeftButtonUp += OnMouseLeftButtonUp;
            MouseMove += OnMouseMove;
            KeyDown += OnKeyDown;

            // The first grid is drawn once the canvas is in the visual tree, even if no
            // DesignTemplate has been set yet.
            Loaded += (s, e) => DrawGrid();
        }

        #endregion

        #region Static Property Change Handlers

        private static void OnDesignTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var canvas = (EditorCanvas)d;
            // Rebuilds elements, size, background and guides for the new design.
            canvas.RefreshTemplates();
        }

        private static void OnSelectedTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var canvas = (EditorCanvas)d;
            // Only the adorner follows the new selection; no element is rebuilt.
            canvas.UpdateSelectionAdorner();
        }

        private static void OnEditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var canvas = (EditorCanvas)d;
            // A mode switch changes canvas size, units and the template list, so everything is
            // rebuilt.
            canvas.RefreshTemplates();
        }

        private static void OnShowGridChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var canvas = (EditorCanvas)d;
            // DrawGrid itself decides between drawing and only removing the overlay.
            canvas.DrawGrid();
        }

        private static void OnZoomLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var canvas = (EditorCanvas)d;
            // Mutates the shared transform in place, so no new LayoutTransform has to be assigned.
            canvas._scaleTransform.ScaleX = canvas.ZoomLevel;
            canvas._scaleTransform.ScaleY = canvas.ZoomLevel;
        }

        #endregion

        #region Template Rendering

        /// <summary>
        /// Refresh all templates from the current DesignTemplate
        /// </summary>
        public void RefreshTemplates()
        {
            // Clearing runs before the null check, so a null DesignTemplate still empties the
            // canvas of template elements and the adorner.
            ClearTemplateElements();

            if (DesignTemplate == null)
                return;

            // Determine which templates to show based on mode
            List<Template> templates;

            // Print mode sizes the canvas to the paper in pixels. Template coordinates are then
            // treated as millimetres by ConvertX, ConvertY and ConvertSize.
            if (EditMode == KonfigurationsModus.Drucken)
            {
                // PRINT MODE:
                // Set canvas size to PAPER SIZE (not display resolution)
                if (DesignTemplate.PaperSize != null)
                {
                    // Paper sizes are read as hundredths of an inch and converted at 96 px per
                    // inch. For example, 850 by 1100 gives 816 by 1056 px.
                    double paperWidthPx = (DesignTemplate.PaperSize.Width / 100.0) * 96.0;  // 100th inch to px @ 96 DPI
                    double paperHeightPx = (DesignTemplate.PaperSize.Height / 100.0) * 96.0;

                    // Apply landscape if needed
                    if (DesignTemplate.PrintLandscape)
                    {
                        // Swap width and height for landscape mode
                        var temp = paperWidthPx;
                        // With the example above, landscape turns 816 by 1056 into 1056 by 816 px.
                        paperWidthPx = paperHeightPx;
                        paperHeightPx = temp;
                    }

                    // Grid, paper boundary, safe area, background image and the drag and resize
                    // limits all read these explicit Width and Height values.
                    Width = paperWidthPx;
                    Height = paperHeightPx;
                }
                else
                {
                    // Fallback: use default print dimensions
                    Width = 400;  // Default print size
                    // Used when the design has no paper size; these numbers are canvas pixels.
                    Height = 200;
                }

                // The print list is used as it is and may be null. The null check further down
                // handles that case.
                templates = DesignTemplate.PrintTemplates;
            }
            else
            {
                // DISPLAY MODE:
                // Set canvas size to DISPLAY RESOLUTION (from Settings)
                Width = DisplayWidth;
                // Display mode uses the configured resolution, 1920 by 1080 when no options are
                // loaded.
                Height = DisplayHeight;

                // ToList makes a copy, so adding merged print inputs below does not change
                // DisplayTemplates.
                templates = DesignTemplate.DisplayTemplates?.ToList() ?? new List<Template>();

                // Handle "Display Like Label" - merge inputs only shown in print mode
                if (DesignTemplate.DisplayLikeLabel && DesignTemplate.PrintTemplates != null)
                {
                    // Get identifiers of inputs already in display templates
                    var existingInputIds = new HashSet<string>(
                        templates.OfType<InputTemplate>().Select(x => x.Identifier));

                    // Add inputs from print templates that aren't already in display templates
                    foreach (var printInput in DesignTemplate.PrintTemplates.OfType<InputTemplate>())
                    {
                        // A print input is left out when its Identifier, or a non-empty
                        // BoundIdentifier, matches an input already in the display list. For
                        // example, with display input "A": print input "A" is skipped, "B" bound
                        // to "A" is skipped, and unbound "C" is added.
                        bool wouldBeMergedInGui = existingInputIds.Contains(printInput.Identifier);
                        bool wouldBeMergedInBackend = !string.IsNullOrEmpty(printInput.BoundIdentifier) && existingInputIds.Contains(printInput.BoundIdentifier);

                        // Added print inputs are positioned in display mode like everything else
                        // here, so their Location and size values are taken as pixels.
                        if (!wouldBeMergedInGui && !wouldBeMergedInBackend)
                        {
                            templates.Add(printInput);
                        }
                    }
                }
            }

            // Runs after Width and Height are set, because the background image takes the canvas
            // size at creation time.
            UpdateBackground();

            // Only reachable in print mode when PrintTemplates is null. The grid and print guides
            // are then not redrawn.
            if (templates == null)
                return;

            // Add all templates
            foreach (var template in templates.OrderBy(t => t.ZIndex))
            {
                // Panel.SetZIndex sets the stacking order. The sorted insertion only decides the
                // order among templates with equal ZIndex, which WPF stacks by child order.
                AddTemplateElement(template);
            }

            // Grid and guides are redrawn because the canvas size or mode may have changed.
            DrawGrid();
            DrawPaperBoundary(); // Draw paper boundary (red border) in print mode
            DrawPrintSafeArea(); // Draw print safe area (blue dashed border) in print mode
        }

        /// <summary>
        /// Clear all rendered template elements
        /// </summary>
        private void ClearTemplateElements()
        {
            // Only tracked template elements are removed. The grid, background and guides are
            // replaced by their own draw methods.
            foreach (var element in _templateElements.Values)
            {
                Children.Remove(element);
            }
            _templateElements.Clear();
            _templateMap.Clear();
            // The adorned element is gone, so the adorner is removed too. SelectedTemplate itself
            // is left set, and the adorner comes back only on the next UpdateSelectionAdorner.
            RemoveSelectionAdorner();
        }

        /// <summary>
        /// Update the background image/color based on DesignTemplate setting and Mode
        /// </summary>
        private void UpdateBackground()
        {
            // Always clear existing background image first
            if (_backgroundImage != null)
            {
                // The old image is removed first so repeated refreshes do not stack images.
                Children.Remove(_backgroundImage);
                _backgroundImage = null;
            }

            // Without a design the viewport stays plain white.
            if (DesignTemplate == null)
            {
                Background = Brushes.White; // Default viewport color
                return;
            }

            // Select background to show based on current mode
            BackgroundSettings bg = null;
            // Only display mode uses the design background. In print mode bg stays null and the
            // canvas is white.
            if (EditMode == KonfigurationsModus.Anzeige)
            {
                bg = DesignTemplate.Background;
            }

            // Check if we have a valid background image for the current mode
            if (bg != null && bg.Show && !string.IsNullOrEmpty(bg.Pfad) && System.IO.File.Exists(bg.Pfad))
            {
                // Exceptions while building the bitmap are caught and the canvas falls back to
                // white. A relative path that passes File.Exists still fails in the absolute Uri
                // constructor and lands in the catch.
                try
                {
                    var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri(bg.Pfad, UriKind.Absolute);
                    // OnLoad decodes the whole file at EndInit. Errors therefore surface inside
                    // this try, and the file is not held open afterwards.
                    bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    bitmap.EndInit();

                    // The image takes the canvas size at this moment and Fill stretches it to that
                    // size without keeping its proportions. It is not resized later unless the
                    // canvas is refreshed.
                    _backgroundImage = new Image
                    {
                        Source = bitmap,
                        Stretch = System.Windows.Media.Stretch.Fill,
                        Width = Width,
                        Height = Height,
                        IsHitTestVisible = false
                    };

                    Canvas.SetLeft(_backgroundImage, 0);
                    Canvas.SetTop(_backgroundImage, 0);
                    // -2000 puts the image below the grid (-1000), the safe area (-600) and the
                    // paper boundary (-500).
                    Panel.SetZIndex(_backgroundImage, -2000); // Bottom-most
                    Children.Add(_backgroundImage);

                    // Hide canvas background so image shows (clear white viewport)
                    Background = Brushes.Transparent;
                }
                catch
                {
                    Background = Brushes.White; // Fallback
                }
            }
            else
            {
                Background = Brushes.White; // White viewport for no background
            }
        }

        /// <summary>
        /// Add a template element to the canvas
        /// </summary>
        private void AddTemplateElement(Template template)
        {
            // This guard skips templates whose factory returns no element.
            FrameworkElement element = CreateElementForTemplate(template);
            if (element == null)
                return;

            // The Tag is how FindTemplateAtPoint and mouse-down find their way back from a visual
            // to its template.
            element.Tag = template.Identifier;
            _templateElements[template.Identifier] = element;
            _templateMap[template.Identifier] = template;

            // Position the element
            PositionElement(element, template);

            // Set Z-Index
            Panel.SetZIndex(element, template.ZIndex);

            Children.Add(element);
        }

        /// <summary>
        /// Create a visual element for a template
        /// </summary>
        private FrameworkElement CreateElementForTemplate(Template template)
        {
            // Cases are tried top to bottom and the first match wins, so a type must come before
            // any base type. ChangeTextTemplate and InputTemplate are listed ahead of their base
            // LabelTemplate.
            switch (template)
            {
                case ImageButtonTemplate btn:
                    return CreateImageButtonElement(btn);

                case WebcamTemplate webcam:
                    return CreateWebcamElement(webcam);

                case ImageTemplate image:
                    return CreateImageElement(image);

                case ChangeTextTemplate changeText:
                    return CreateChangeTextElement(changeText);

                case InputTemplate input:
                    return CreateInputElement(input);

                case LabelTemplate label:
                    return CreateLabelElement(label);

                case CutlineTemplate cutline:
                    return CreateCutlineElement(cutline);

                default:
                    // Unknown template types get a grey box showing their type name.
                    return CreatePlaceholderElement(template);
            }
        }

        private FrameworkElement CreateImageElement(ImageTemplate template)
        {
            // The grey box with a name is what remains when no image can be shown.
            var border = new Border
            {
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(1),
                Background = Brushes.LightGray
            };

            // Try to load image
            if (!string.IsNullOrEmpty(template.Image) && System.IO.File.Exists(template.Image))
            {
                try
                {
                    var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                    bitmap.BeginInit();
                    // An absolute Uri is required here. A relative path makes the constructor
                    // throw, and the catch shows the name instead.
                    bitmap.UriSource = new Uri(template.Image, UriKind.Absolute);
                    bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    bitmap.EndInit();

                    var img = new Image
                    {
                        Source = bitmap,
                        Stretch = System.Windows.Media.Stretch.Fill
                    };
                    border.Child = img;
                    border.Background = Brushes.Transparent;
                    // Once the image loads, the frame and grey fill are dropped so only the
                    // picture is visible.
                    border.BorderThickness = new Thickness(0);
                }
                catch
                {
                    // The file exists but could not be decoded or opened, so the template name is
                    // shown.
                    border.Child = new TextBlock
                    {
                        Text = template.Name ?? "Bild",
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center
                    };
                }
            }
            else
            {
                border.Child = new TextBlock
                {
                    Text = template.Name ?? "Bild (nicht gefunden)",
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
            }

            return border;
        }

        private FrameworkElement CreateInputElement(InputTemplate template)
        {
            // Use semi-transparent gray background for inputs to represent "transparent printing field"
            // E.g. plate field where text appears next to the plate (transparent background)
            Brush bgBrush;
            // Background precedence is TransparentBackground first, then BackgroundColor, then
            // white. UpdateTemplate repeats the same order.
            if (template.TransparentBackground)
            {
                bgBrush = new SolidColorBrush(Color.FromArgb(30, 200, 200, 200)); // Light gray 30% opacity
            }
            else if (template.BackgroundColor != null)
            {
                bgBrush = new SolidColorBrush(template.BackgroundColor.ToMediaColor());
            }
            else
            {
                bgBrush = Brushes.White;
            }

            // The blue border sets inputs apart from labels (green) and change texts (purple).
            var border = new Border
            {
                BorderBrush = new SolidColorBrush(Color.FromArgb(180, 0, 120, 215)), // Blue border
                BorderThickness = new Thickness(1),
                Background = bgBrush
            };

            // Use placeholder text or name
            string displayText = !string.IsNullOrEmpty(template.Placeholder)
                ? template.Placeholder
                : "[Eingabe]";

            // CharacterEllipsis cuts long placeholders to fit the fixed input width instead of
            // wrapping.
            var textBlock = new TextBlock
            {
                Text = displayText,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                TextTrimming = TextTrimming.CharacterEllipsis
            };

            // Font, size, weight, style and colour from the template replace the TextBlock
            // defaults. UpdateTemplate reapplies them after edits, so both places must stay in
            // line.
            ApplyTextSettings(textBlock, template.TextSettings);

            border.Child = textBlock;
            return border;
        }

        private FrameworkElement CreateLabelElement(LabelTemplate template)
        {
            // An empty label text shows "[Label]" so the element stays visible and clickable.
            string displayText = string.IsNullOrEmpty(template.Text) ? "[Label]" : template.Text;

            var textBlock = new TextBlock
            {
                Text = displayText,
                Background = Brushes.Transparent,
                TextWrapping = TextWrapping.Wrap
            };

            // Labels wrap inside the box that PositionElement gives them.
            ApplyTextSettings(textBlock, template.TextSettings);

            var border = new Border
            {
                BorderBrush = new SolidColorBrush(Color.FromArgb(100, 76, 175, 80)), // Green border
                BorderThickness = new Thickness(1),
                Child = textBlock,
                Padding = new Thickness(2),
                Background = new SolidColorBrush(Color.FromArgb(20, 76, 175, 80)) // Very faint green tint
            };

            return border;
        }

        private FrameworkElement CreateWebcamElement(WebcamTemplate template)
        {
            // A webcam is shown as a fixed red box; no camera image is rendered here.
            var border = new Border
            {
                BorderBrush = Brushes.Red,
                BorderThickness = new Thickness(2),
                Background = new SolidColorBrush(Color.FromArgb(50, 255, 0, 0))
            };

            var textBlock = new TextBlock
            {
                Text = "[Webcam]",
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                FontSize = 14,
                Foreground = Brushes.DarkRed
            };

            border.Child = textBlock;
            return border;
        }

        private FrameworkElement CreateImageButtonElement(ImageButtonTemplate template)
        {
            // The orange border marks buttons. It is kept only while the placeholder is shown.
            var border = new Border
            {
                BorderBrush = Brushes.Orange,
                BorderThickness = new Thickness(2),
                Background = Brushes.Transparent
            };

            // Try to load button image
            if (!string.IsNullOrEmpty(template.Image) && System.IO.File.Exists(template.Image))
            {
                try
                {
                    var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                    bitmap.BeginInit();
                    bitmap.UriSource = new Uri(template.Image, UriKind.Absolute);
                    bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    bitmap.EndInit();

                    var img = new Image
                    {
                        Source = bitmap,
                        Stretch = System.Windows.Media.Stretch.Fill
                    };

                    border.Child = img;
                    // With a loaded image the border is dropped so only the button image is
                    // visible.
                    border.BorderThickness = new Thickness(0);
                }
                catch
                {
                    // Any load error falls back to the drawn placeholder button.
                    border.Child = CreateButtonPlaceholder(template);
                }
            }
            else
            {
                border.Child = CreateButtonPlaceholder(template);
            }

            return border;
        }

        private FrameworkElement CreateButtonPlaceholder(ImageButtonTemplate template)
        {
            // The Grid stacks the rounded rectangle and the centred text in the same cell.
            var grid = new Grid();

            // Button background
            var rect = new Rectangle
            {
                Fill = new SolidColorBrush(Color.FromArgb(100, 255, 165, 0)),
                RadiusX = 8,
                RadiusY = 8
            };
            grid.Children.Add(rect);

            // Button text
            var text = new TextBlock
            {
                Text = template.Name ?? "[Button]",
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                FontSize = 14,
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.DarkOrange
            };
            grid.Children.Add(text);

            return grid;
        }

        private FrameworkElement CreateChangeTextElement(ChangeTextTemplate template)
        {
            // Extract first text from segments
            string displayText = "[Wechseltext]";
            if (!string.IsNullOrEmpty(template.Text))
            {
                // Only the first non-empty line is previewed. For "\nFirst\nSecond" the split
                // gives "First" and "Second" and shows "First". With "\r\n" line ends the first
                // entry keeps its trailing '\r'.
                var segments = template.Text.Split('\n', StringSplitOptions.RemoveEmptyEntries);
                if (segments.Length > 0)
                {
                    displayText = segments[0]; // Show first text
                }
            }

            var textBlock = new TextBlock
            {
                Text = displayText,
                Background = Brushes.Transparent,
                TextWrapping = TextWrapping.NoWrap
            };

            // NoWrap keeps the preview on one line; the purple border shows the box taken from the
            // template's Width and Height.
            ApplyTextSettings(textBlock, template.TextSettings);

            var border = new Border
            {
                BorderBrush = new SolidColorBrush(Color.FromArgb(150, 128, 0, 128)), // Purple border
                BorderThickness = new Thickness(2),
                Child = textBlock,
                Padding = new Thickness(4),
                Background = new SolidColorBrush(Color.FromArgb(20, 128, 0, 128))
            };

            return border;
        }

        private FrameworkElement CreateCutlineElement(CutlineTemplate template)
        {
            // The dashed purple rectangle fills the grid cell and marks the cutline area even when
            // no path can be drawn.
            var grid = new Grid();

            // Background
            var rect = new Rectangle
            {
                Stroke = new SolidColorBrush(Color.FromArgb(180, 156, 39, 176)), // Purple
                StrokeThickness = 2,
                StrokeDashArray = new DoubleCollection { 4, 2 },
                Fill = new SolidColorBrush(Color.FromArgb(30, 156, 39, 176))
            };
            grid.Children.Add(rect);

            // Path Preview
            var pathGeometry = HpglParser.ConvertToPathGeometry(template.HPGLPath);
            // When the HPGL data yields at least one figure the path is drawn; otherwise the
            // template name is shown.
            if (pathGeometry != null && pathGeometry.Figures.Count > 0)
            {
                // We want to draw the path to fit in the ViewBox/Canvas
                var viewbox = new Viewbox
                {
                    Stretch = System.Windows.Media.Stretch.Uniform,
                    Margin = new Thickness(5)
                };

                var pathElement = new System.Windows.Shapes.Path
                {
                    Data = pathGeometry,
                    Stroke = new SolidColorBrush(Color.FromArgb(220, 156, 39, 176)),
                    StrokeThickness = 1.5,
                    Fill = Brushes.Transparent
                };

                viewbox.Child = pathElement;
                grid.Children.Add(viewbox);
            }
            else
            {
                var text = new TextBlock
                {
                    Text = template.Name ?? "Cutline",
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    FontSize = 10,
                    Foreground = new SolidColorBrush(Color.FromArgb(200, 156, 39, 176)),
                    FontWeight = FontWeights.Bold
                };
                grid.Children.Add(text);
            }

            return grid;
        }

        private FrameworkElement CreatePlaceholderElement(Template template)
        {
            // Generic grey frame for template types that have no dedicated visual.
            var border = new Border
            {
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(1),
                Background = new SolidColorBrush(Color.FromArgb(30, 128, 128, 128))
            };

            var text = new TextBlock
            {
                Text = template.GetType().Name,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                FontSize = 12
            };
            border.Child = text;

            return border;
        }

        /// <summary>
        /// Position an element on the canvas based on template location
        /// </summary>
        private void PositionElement(FrameworkElement element, Template template)
        {
            // The result is always in canvas pixels. Each template type has its own origin
            // convention and size source, and the mode decides whether its values are millimetres
            // or pixels.
            double x, y, w, h;

            // Determine coordinate system
            // Print templates: MM
            // Display templates: Pixels

            // Access properties via pattern matching
            if (template is ImageTemplate imgTemplate)
            {
                // Image and webcam locations are the top-left corner.
                x = ConvertX(imgTemplate.Location.X);
                y = ConvertY(imgTemplate.Location.Y);

                if (imgTemplate.SizingOptions == ImageSizingOptions.Absolute)
                {
                    w = ConvertSize(imgTemplate.Size.Width);
                    if (template is WebcamTemplate)
                    {
                        // Special: If webcam doesn't maintain aspect ratio, use template height
                        // If it maintains aspect ratio, calculate height from Settings
                        if (!MaintainWebcamAspectRatio && imgTemplate.Size.Height > 0)
                        {
                            // Without aspect locking, a webcam with a positive stored height uses
                            // that height.
                            h = ConvertSize(imgTemplate.Size.Height);
                        }
                        else
                        {
                            // Calculate proportional height from Settings AspectRatio
                            var cameraSettings = GeneralOptions.Current?.CameraSettings;
                            float aspectRatio = 16f / 9f; // Default fallback

                            if (cameraSettings != null && cameraSettings.PreferredWidth > 0 && cameraSettings.PreferredHeight > 0)
                            {
                                // Height comes from width divided by the camera ratio. For
                                // example, 640 px wide with a 1280 by 720 camera (ratio about
                                // 1.78) gives 360 px high; in print mode a 160 mm width gives 90
                                // mm before conversion.
                                aspectRatio = (float)cameraSettings.PreferredWidth / cameraSettings.PreferredHeight;
                            }

                            if (aspectRatio <= 0) aspectRatio = 16f / 9f; // Safety fallback

                            // Use template width or default, calculate proportional height
                            float heightMm = imgTemplate.Size.Width / aspectRatio;
                            h = ConvertSize(heightMm);
                        }
                    }
                    else
                    {
                        // For images, use template size
                        h = ConvertSize(imgTemplate.Size.Height);
                    }
                }
                else
                {
                    // Relative sizing - use Scale
                    w = 100 * (imgTemplate.Scale / 100.0);
                    h = 100 * (imgTemplate.Scale / 100.0);
                }
            }
            else if (template is ChangeTextTemplate changeTextTemplate)
            {
                // ChangeTextTemplate is checked before InputTemplate and LabelTemplate because it
                // is also a LabelTemplate. Its Location is the top-left corner.
                x = ConvertX(changeTextTemplate.Location.X);
                y = ConvertY(changeTextTemplate.Location.Y);
                w = ConvertSize(changeTextTemplate.Width);
                h = ConvertSize(changeTextTemplate.Height);
            }
            else if (template is InputTemplate inputTemplate)
            {
                // InputTemplate has Width/Height as float (not Size).
                // Convert Center coordinates to Top-Left for Canvas positioning.
                w = ConvertSize(inputTemplate.Width);
                h = ConvertSize(inputTemplate.Height);

                // Location is Center. Canvas.Left/Top is Top-Left.
                x = ConvertX(inputTemplate.Location.X) - (w / 2);
                // Example in display mode: centre (200, 100), size 120 by 40 gives left 140 and
                // top 80.
                y = ConvertY(inputTemplate.Location.Y) - (h / 2);
            }
            else if (template is LabelTemplate labelTemplate)
            {
                // Location is Top-Left
                x = ConvertX(labelTemplate.Location.X);
                y = ConvertY(labelTemplate.Location.Y);

                // Hardcoded/Default size for Label since no width/height properties
                // We let the element auto-size (NaN)
                w = double.NaN;
                // These NaN values are caught by the checks below, so a plain label always ends up
                // 100 by 50 px.
                h = double.NaN;
            }
            else if (template is CutlineTemplate cutlineTemplate)
            {
                x = ConvertX(cutlineTemplate.Location.X);
                y = ConvertY(cutlineTemplate.Location.Y);

                // Calculate visual size from HPGL
                w = ConvertSize(cutlineTemplate.Size.Width);
                // The stored Size.Height is not used. Height comes from the width and the HPGL
                // aspect ratio; for example, 100 mm wide with ratio 2 gives 50 mm high.
                float aspectRatio = cutlineTemplate.GetAspectRatio();

                // Ensure safe division
                if (aspectRatio <= 0) aspectRatio = 1.0f;

                float heightMm = cutlineTemplate.Size.Width / aspectRatio;
                h = ConvertSize(heightMm);
            }
            else
            {
                // Default fallback
                x = 50;
                y = 50;
                w = 100;
                h = 50;
            }

            // Safety check: ensure valid dimensions
            if (double.IsNaN(w) || double.IsInfinity(w))
            {
                w = 100; // Fallback minimum width
            }
            else
            {
                w = Math.Max(w, 20); // Minimum width
            }

            if (double.IsNaN(h) || double.IsInfinity(h))
            {
                h = 50; // Fallback minimum height
            }
            else
            {
                h = Math.Max(h, 20); // Minimum height
            }

            // Left and Top are not range-checked, so elements may sit partly outside the canvas,
            // where ClipToBounds cuts them off.
            Canvas.SetLeft(element, x);
            Canvas.SetTop(element, y);
            element.Width = w;
            element.Height = h;
        }

        /// <summary>
        /// In print mode values are millimetres converted to pixels through Definitions.mmToPx. In
        /// display mode they pass through unchanged.
        /// </summary>
        private double ConvertX(float value)
        {
            // If in Print Mode, coordinates are MM -> convert to Pixels
            if (EditMode == KonfigurationsModus.Drucken)
            {
                return Definitions.mmToPx(value);
            }
            return value;
        }

        private double ConvertY(float value)
        {
            if (EditMode == KonfigurationsModus.Drucken)
            {
                return Definitions.mmToPx(value);
            }
            return value;
        }

        /// <summary>
        /// Sizes use the same conversion as positions, so a box keeps its proportions in both
        /// modes.
        /// </summary>
        private double ConvertSize(float value)
        {
            if (EditMode == KonfigurationsModus.Drucken)
            {
                return Definitions.mmToPx(value);
            }
            return value;
        }

        // Returns value in MM for Print Mode, or Px for Display Mode
        private float ConvertBackX(double value)
        {
            if (EditMode == KonfigurationsModus.Drucken)
            {
                return Definitions.pxToMm((float)value);
            }
            return (float)value;
        }

        /// <summary>
        /// Same as ConvertBackX for the vertical axis.
        /// </summary>
        private float ConvertBackY(double value)
        {
            if (EditMode == KonfigurationsModus.Drucken)
            {
                return Definitions.pxToMm((float)value);
            }
            return (float)value;
        }

        /// <summary>
        /// Apply text settings (Font, Color) to a TextBlock
        /// </summary>
        private void ApplyTextSettings(TextBlock textBlock, TextSettings settings)
        {
            // The defaults are Segoe UI, 14, normal weight and style, black. Each is kept when
            // settings are null or the font cannot be read.
            if (textBlock == null) return;

            double fontSize = 14;
            FontFamily fontFamily = new FontFamily("Segoe UI");
            FontWeight fontWeight = FontWeights.Normal;
            FontStyle fontStyle = FontStyles.Normal;
            Brush foreground = Brushes.Black;

            if (settings != null)
            {
                try
                {
                    // Family name, size, bold and italic are copied from the font GetFont returns.
                    // The size is used as the WPF FontSize without any unit conversion.
                    var gdiFont = settings.GetFont();
                    if (gdiFont != null)
                    {
                        fontFamily = new FontFamily(gdiFont.FontFamily.Name);
                        fontSize = gdiFont.Size;
                        if (gdiFont.Bold) fontWeight = FontWeights.Bold;
                        if (gdiFont.Italic) fontStyle = FontStyles.Italic;
                    }
                }
                catch { }

                if (settings.FontColor != null)
                {
                    foreground = new SolidColorBrush(settings.FontColor.ToMediaColor());
                }
            }

            // All five values are always written, so reusing a TextBlock in UpdateTemplate resets
            // anything from an earlier setting.
            textBlock.FontFamily = fontFamily;
            textBlock.FontSize = fontSize;
            textBlock.FontWeight = fontWeight;
            textBlock.FontStyle = fontStyle;
            textBlock.Foreground = foreground;
        }

        #endregion

        #region Grid and Boundaries

        private void DrawGrid()
        {
            // Remove existing grid overlay if any
            if (_gridOverlay != null)
            {
                // The old overlay is removed first, so a hidden grid or an invalid size leaves no
                // grid at all.
                Children.Remove(_gridOverlay);
                _gridOverlay = null;
            }

            if (!ShowGrid || Width <= 0 || Height <= 0)
                return;

            // All lines go into one DrawingVisual, which is shown through a VisualBrush on a
            // single rectangle instead of as many child elements.
            var drawingVisual = new DrawingVisual();
            using (var dc = drawingVisual.RenderOpen())
            {
                var pen = new Pen(new SolidColorBrush(Color.FromArgb(40, 0, 0, 0)), 1);
                // Freezing the pen lets WPF treat it as immutable while the lines are rendered.
                pen.Freeze();

                // Calculate grid spacing in pixels (based on current coordinate system)
                double gridPixelSize = GridSize;

                // GridSize is in millimetres in print mode, so it is converted to pixels only for
                // drawing. Snapping still uses the raw millimetre value.
                if (EditMode == KonfigurationsModus.Drucken)
                {
                    // In Print Mode, GridSize is in MM, convert to px for drawing
                    gridPixelSize = Definitions.mmToPx((float)GridSize);
                }

                // Vertical lines
                for (double x = gridPixelSize; x < Width; x += gridPixelSize)
                {
                    dc.DrawLine(pen, new Point(x, 0), new Point(x, Height));
                }

                // Horizontal lines
                for (double y = gridPixelSize; y < Height; y += gridPixelSize)
                {
                    dc.DrawLine(pen, new Point(0, y), new Point(Width, y));
                }
            }

            // With Stretch None the drawing is painted at its own size instead of being scaled to
            // the rectangle.
            var gridBrush = new VisualBrush(drawingVisual)
            {
                TileMode = TileMode.None,
                Stretch = System.Windows.Media.Stretch.None
            };

            // IsHitTestVisible false lets clicks pass through the grid to templates and to the
            // canvas.
            _gridOverlay = new Rectangle
            {
                Width = Width,
                Height = Height,
                Fill = gridBrush,
                IsHitTestVisible = false
            };

            Canvas.SetLeft(_gridOverlay, 0);
            Canvas.SetTop(_gridOverlay, 0);
            // -1000 keeps the grid above the background image (-2000) and below the guides and
            // templates.
            Panel.SetZIndex(_gridOverlay, -1000); // Behind all templates

            Children.Add(_gridOverlay);
        }

        /// <summary>
        /// Draw red border at paper edge in print mode
        /// </summary>
        private void DrawPaperBoundary()
        {
            // Remove existing boundary if any
            if (_paperBoundary != null)
            {
                // The old border is removed first so mode changes and refreshes leave at most one.
                Children.Remove(_paperBoundary);
                _paperBoundary = null;
            }

            // Only show paper boundary in print mode
            if (EditMode != KonfigurationsModus.Drucken || Width <= 0 || Height <= 0)
                return;

            // The border matches the canvas, which in print mode is the paper size.
            _paperBoundary = new Rectangle
            {
                Width = Width,
                Height = Height,
                Stroke = new SolidColorBrush(Color.FromArgb(180, 255, 0, 0)), // Semi-transparent red
                StrokeThickness = 2,
                StrokeDashArray = new DoubleCollection { 5, 3 }, // Dashed line
                Fill = Brushes.Transparent,
                IsHitTestVisible = false
            };

            // Dashes and partial transparency keep template content under the edge visible.
            Canvas.SetLeft(_paperBoundary, 0);
            Canvas.SetTop(_paperBoundary, 0);
            Panel.SetZIndex(_paperBoundary, -500); // Above grid, below templates

            Children.Add(_paperBoundary);
        }

        /// <summary>
        /// Draw print safe area (blue dashed border) inside paper in print mode
        /// </summary>
        private void DrawPrintSafeArea()
        {
            // Remove existing safe area if any
            if (_printSafeArea != null)
            {
                // The old rectangle is removed first, as with the paper boundary.
                Children.Remove(_printSafeArea);
                _printSafeArea = null;
            }

            // Only show safe area in print mode
            if (EditMode != KonfigurationsModus.Drucken || Width <= 0 || Height <= 0)
                return;

            // 5mm margin from paper edge
            double marginPx = Definitions.mmToPx(5.0f);

            // Safe area dimensions
            double safeAreaWidth = Math.Max(0, Width - (2 * marginPx));
            double safeAreaHeight = Math.Max(0, Height - (2 * marginPx));

            // Only draw if area is meaningful
            if (safeAreaWidth <= 0 || safeAreaHeight <= 0)
                return;

            _printSafeArea = new Rectangle
            {
                Width = safeAreaWidth,
                Height = safeAreaHeight,
                Stroke = new SolidColorBrush(Color.FromArgb(100, 0, 150, 255)), // Semi-transparent blue
                StrokeThickness = 1,
                StrokeDashArray = new DoubleCollection { 2, 2 }, // Fine dashed line
                Fill = Brushes.Transparent,
                IsHitTestVisible = false
            };

            // The offset puts the safe area the same margin in from every paper edge.
            Canvas.SetLeft(_printSafeArea, marginPx);
            Canvas.SetTop(_printSafeArea, marginPx);
            Panel.SetZIndex(_printSafeArea, -600); // Above grid, below paper boundary and templates

            Children.Add(_printSafeArea);
        }

        #endregion

        #region Selection and Interaction

        private void UpdateSelectionAdorner()
        {
            // The adorner is rebuilt from scratch each time, and its event handlers are detached
            // and attached again with it.
            RemoveSelectionAdorner();

            // Nothing is shown when the selected template has no rendered element, for example
            // because it is not in the current mode's list.
            if (SelectedTemplate == null || !_templateElements.ContainsKey(SelectedTemplate.Identifier))
                return;

            var element = _templateElements[SelectedTemplate.Identifier];
            // GetAdornerLayer returns null when no adorner layer sits above the canvas. There is
            // then no selection frame and no resize handles.
            var adornerLayer = AdornerLayer.GetAdornerLayer(this);

            if (adornerLayer != null)
            {
                // The adorner's handle events drive the resize methods at the end of the class.
                _selectionAdorner = new SelectionAdorner(element);

                // Connect resize events
                _selectionAdorner.HandleDragStarted += OnHandleDragStarted;
                _selectionAdorner.HandleDragging += OnHandleDragging;
                _selectionAdorner.HandleDragCompleted += OnHandleDragCompleted;

                adornerLayer.Add(_selectionAdorner);
            }
        }

        private void RemoveSelectionAdorner()
        {
            if (_selectionAdorner != null)
            {
                // The layer is looked up again; if none is found, the adorner is still detached
                // from its handlers and dropped.
                var adornerLayer = AdornerLayer.GetAdornerLayer(this);
                if (adornerLayer != null)
                {
                    adornerLayer.Remove(_selectionAdorner);
                }

                // Detaching the handlers keeps a dropped adorner from reaching the canvas with
                // late drag events.
                _selectionAdorner.HandleDragStarted -= OnHandleDragStarted;
                _selectionAdorner.HandleDragging -= OnHandleDragging;
                _selectionAdorner.HandleDragCompleted -= OnHandleDragCompleted;
                _selectionAdorner = null;
            }
        }

        /// <summary>
        /// Select a template programmatically
        /// </summary>
        public void SelectTemplate(Template template)
        {
            // The dependency property callback builds the adorner. The event is raised even when
            // the same template is selected again, which does not fire the callback.
            SelectedTemplate = template;
            TemplateSelected?.Invoke(this, new TemplateSelectedEventArgs(template));
        }

        /// <summary>
        /// Clear selection
        /// </summary>
        public void ClearSelection()
        {
            // Setting null already removes the adorner through the callback. The explicit removal
            // covers the case where the property was already null.
            SelectedTemplate = null;
            RemoveSelectionAdorner();
            TemplateSelected?.Invoke(this, new TemplateSelectedEventArgs(null));
        }

        /// <summary>
        /// Update a template's visual representation
        /// </summary>
        public void UpdateTemplate(Template template)
        {
            // The element is found by Identifier. A template that is not rendered is ignored.
            if (template == null || !_templateElements.TryGetValue(template.Identifier, out var element))
                return;

            // Position and size are re-read from the template every time. Only inputs also get
            // their text and colours refreshed; other types keep their content until
            // RefreshTemplates.
            PositionElement(element, template);

            // Update content for input templates
            if (template is InputTemplate input && element is Border border &&
                border.Child is TextBlock textBlock)
            {
                // Same text, font and background rules as CreateInputElement, so an edited input
                // looks as if it had just been created.
                string displayText = !string.IsNullOrEmpty(input.Placeholder)
                    ? input.Placeholder
                    : "[Eingabe]";
                textBlock.Text = displayText;

                ApplyTextSettings(textBlock, input.TextSettings);

                // Update background color
                if (input.TransparentBackground)
                {
                    border.Background = new SolidColorBrush(Color.FromArgb(30, 200, 200, 200));
                }
                else if (input.BackgroundColor != null)
                {
                    border.Background = new SolidColorBrush(input.BackgroundColor.ToMediaColor());
                }
                else
                {
                    border.Background = Brushes.White;
                }
            }

            // During a resize the adorner is kept. Rebuilding it would detach the handlers of the
            // handle being dragged. Mouse drags do rebuild it on every move.
            if (!_isResizing)
                UpdateSelectionAdorner();
        }

        #endregion

        #region Mouse Events

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Focus lets arrow keys work right after a click.
            Focus();

            // The position is in the canvas's own untransformed coordinates, the same space as
            // Canvas.Left and Top.
            var pos = e.GetPosition(this);

            // First check if we clicked on the currently selected element directly
            // This handles overlapping elements better - keeps current selection if you click within its bounds
            FrameworkElement clickedElement = null;
            // A click inside the selected element's rectangle keeps that selection even when
            // another element is drawn on top. Only clicks outside it fall through to the hit
            // test.
            if (SelectedTemplate != null && _templateElements.ContainsKey(SelectedTemplate.Identifier))
            {
                var currentElement = _templateElements[SelectedTemplate.Identifier];
                if (IsPointInElementBounds(pos, currentElement))
                {
                    clickedElement = currentElement;
                }
            }

            // If current element wasn't clicked, do a hit test for other elements
            if (clickedElement == null)
            {
                // The hit test returns the topmost template element under the pointer, or null on
                // empty canvas.
                clickedElement = FindTemplateAtPoint(pos);
            }

            if (clickedElement != null)
            {
                // The element's Tag is looked up in _templateMap to get the template to select.
                if (clickedElement.Tag is string identifier && _templateMap.TryGetValue(identifier, out var template))
                {
                    // Selecting also raises TemplateSelected, so listeners are told before the
                    // drag starts.
                    SelectTemplate(template);
                    // These values are the fixed reference for OnMouseMove. ChangeTextTemplate and
                    // InputTemplate are LabelTemplates too.
                    _dragStartPoint = pos;

                    // Store original location
                    if (SelectedTemplate is ImageTemplate imageTemplate)
                    {
                        // The start Location is stored in template units, mm or px, so moves are
                        // added in the same units.
                        _originalLocation = new Point(imageTemplate.Location.X, imageTemplate.Location.Y);
                    }
                    else if (SelectedTemplate is InputTemplate inputTemplate)
                    {
                        _originalLocation = new Point(inputTemplate.Location.X, inputTemplate.Location.Y);
                    }
                    else if (SelectedTemplate is LabelTemplate labelTemplate)
                    {
                        _originalLocation = new Point(labelTemplate.Location.X, labelTemplate.Location.Y);
                    }
                    else if (SelectedTemplate is CutlineTemplate cutlineTemplate)
                    {
                        _originalLocation = new Point(cutlineTemplate.Location.X, cutlineTemplate.Location.Y);
                    }

                    // The element captures the mouse, and MouseMove and MouseLeftButtonUp bubble
                    // up to this canvas, so the drag keeps working when the pointer leaves the
                    // element.
                    _isDragging = true;
                    clickedElement.CaptureMouse();
                }
            }
            else
            {
                // A click on empty canvas clears the selection and raises TemplateSelected with
                // null.
                ClearSelection();
            }

            // Marking the event handled stops the click from reaching parent elements.
            e.Handled = true;
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Capture is released and one Move event is raised, even if the mouse did not move
            // between down and up.
            if (_isDragging)
            {
                _isDragging = false;
                Mouse.Capture(null);

                if (SelectedTemplate != null)
                {
                    TemplateChanged?.Invoke(this, new TemplateChangedEventArgs(SelectedTemplate, ChangeType.Move));
                }
            }



            e.Handled = true;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!_isDragging || SelectedTemplate == null)
                return;

            // The delta is measured from the fixed start point, not from the last move, so
            // snapping and clamping do not build up errors.
            Vector delta = e.GetPosition(this) - _dragStartPoint;

            // Validate delta values to prevent NaN or infinity
            if (double.IsNaN(delta.X) || double.IsNaN(delta.Y) ||
                double.IsInfinity(delta.X) || double.IsInfinity(delta.Y) ||
                Math.Abs(delta.X) > 10000 || Math.Abs(delta.Y) > 10000)
            {
                return; // Ignore invalid delta values
            }

            // Calculate raw new position in Canvas coordinates (Pixels or MM)
            // Ensure delta conversion respects mode
            double newX = _originalLocation.X + ConvertBackX(delta.X);
            double newY = _originalLocation.Y + ConvertBackY(delta.Y);

            // Apply snap to grid in native units
            if (SnapToGrid)
            {
                double gridSize = GridSize;

                // Grid Size logic:
                // In Print Mode (MM): GridSize is in MM (e.g. 10mm)
                // In Display Mode (Px): GridSize is in Px (e.g. 10px)

                newX = Math.Round(newX / gridSize) * gridSize;
                newY = Math.Round(newY / gridSize) * gridSize;
            }

            // Constrain to canvas bounds (allow some overflow for images)
            // In Print Mode (MM) vs Display Mode (Px) limits need to match template units

            float maxWidthLimit;
            float maxHeightLimit;
            float minOverflow;

            // Convert Canvas Dimensions (Px) to template units
            // Canvas (this) is always in Px for UI rendering
            if (EditMode == KonfigurationsModus.Drucken)
            {
                // Print limits are the paper size in millimetres, and the location may come no
                // closer than 5 mm to the right and bottom edge.
                maxWidthLimit = Definitions.pxToMm((float)Width);
                maxHeightLimit = Definitions.pxToMm((float)Height);
                minOverflow = 5.0f; // Allow few mm
            }
            else
            {
                // Display limits come from the configured resolution, not the current Width and
                // Height, with a 20 px margin.
                maxWidthLimit = (float)DisplayWidth;
                maxHeightLimit = (float)DisplayHeight;
                minOverflow = 20.0f; // Allow 20px
            }

            // Special handling for webcam: only constrain top-left corner
            if (SelectedTemplate is WebcamTemplate)
            {
                // For webcam, only ensure the position (top-left) is within bounds
                // Size can extend beyond canvas if needed
                double maxPosX = maxWidthLimit;
                // A webcam's top-left corner may range from minus to plus the canvas size on each
                // axis, so it can be pushed partly off the canvas.
                double maxPosY = maxHeightLimit;
                double minX = -maxWidthLimit; // Allow partial off-screen positioning
                double minY = -maxHeightLimit;

                newX = Math.Clamp(newX, minX, maxPosX);
                newY = Math.Clamp(newY, minY, maxPosY);
            }
            else
            {
                // Other templates keep their Location inside [0, limit - margin]. With 1920 by
                // 1080 that is x 0 to 1900 and y 0 to 1060. For an input the centre is clamped,
                // not its edges.
                double minX = 0;
                double minY = 0;
                double maxX = maxWidthLimit - minOverflow;
                double maxY = maxHeightLimit - minOverflow;

                newX = Math.Clamp(newX, minX, maxX);
                newY = Math.Clamp(newY, minY, maxY);
            }

            // Ensure no NaN or infinity values before setting
            if (double.IsNaN(newX) || double.IsNaN(newY) ||
                double.IsInfinity(newX) || double.IsInfinity(newY))
            {
                // A non-finite result skips this move and leaves the previous position in place.
                return; // Skip this update
            }

            // Update template location (stores back in Template's native unit: MM or Px)
            if (SelectedTemplate is ImageTemplate imgTemplate)
            {
                // Location is written back in template units. A ChangeTextTemplate is handled by
                // the LabelTemplate branch.
                imgTemplate.Location = new System.Drawing.PointF((float)newX, (float)newY);
            }
            else if (SelectedTemplate is InputTemplate inputTemplate)
            {
                inputTemplate.Location = new System.Drawing.PointF((float)newX, (float)newY);
            }
            else if (SelectedTemplate is LabelTemplate labelTemplate)
            {
                labelTemplate.Location = new System.Drawing.PointF((float)newX, (float)newY);
            }
            else if (SelectedTemplate is CutlineTemplate cutlineTemplate)
            {
                cutlineTemplate.Location = new System.Drawing.PointF((float)newX, (float)newY);
            }

            // Update visual
            UpdateTemplate(SelectedTemplate);
        }

        private FrameworkElement FindTemplateAtPoint(Point point)
        {
            // Overlays with IsHitTestVisible false (background, grid, guides) are not returned by
            // the hit test.
            var hitResult = VisualTreeHelper.HitTest(this, point);

            if (hitResult == null)
                return null;

            var current = hitResult.VisualHit;
            // The walk goes up the parents from the hit visual, such as a TextBlock inside a
            // Border, until it reaches an element whose Tag is a known Identifier. It stops at the
            // canvas itself.
            while (current != null && current != this)
            {
                if (current is FrameworkElement element && element.Tag is string identifier)
                {
                    // Checking the dictionary ignores elements whose string Tag is not a rendered
                    // template's Identifier.
                    if (_templateElements.ContainsKey(identifier))
                        return element;
                }
                current = VisualTreeHelper.GetParent(current);
            }

            return null;
        }

        /// <summary>
        /// Check if a point is within an element's bounds
        /// </summary>
        private bool IsPointInElementBounds(Point point, FrameworkElement element)
        {
            if (element == null)
                return false;

            // Uses the Left and Top set by PositionElement and the laid-out ActualWidth and
            // ActualHeight. Edges count as inside.
            var left = Canvas.GetLeft(element);
            var top = Canvas.GetTop(element);
            var width = element.ActualWidth;
            var height = element.ActualHeight;

            // Check if point is within element bounds
            return point.X >= left && point.X <= left + width &&
                   point.Y >= top && point.Y <= top + height;
        }

        #endregion

        #region Resize Events

        private void OnHandleDragStarted(object sender, ResizeHandle handle)
        {
            // Snapshots the baseline in template units. Only these four template kinds are
            // resized; for any other the snapshot keeps earlier values and nothing is written back
            // later.
            _isResizing = true;
            _activeHandle = handle;

            if (SelectedTemplate is ImageTemplate imgTemplate)
            {
                _originalSize = imgTemplate.Size;
                _originalLocation = new Point(imgTemplate.Location.X, imgTemplate.Location.Y);
            }
            else if (SelectedTemplate is ChangeTextTemplate changeTextTemplate)
            {
                // ChangeTextTemplate is tested before InputTemplate, and both store Width and
                // Height as separate floats.
                _originalSize = new System.Drawing.SizeF(changeTextTemplate.Width, changeTextTemplate.Height);
                _originalLocation = new Point(changeTextTemplate.Location.X, changeTextTemplate.Location.Y);
            }
            else if (SelectedTemplate is InputTemplate inputTemplate)
            {
                _originalSize = new System.Drawing.SizeF(inputTemplate.Width, inputTemplate.Height);
                _originalLocation = new Point(inputTemplate.Location.X, inputTemplate.Location.Y);
            }
            else if (SelectedTemplate is CutlineTemplate cutlineTemplate)
            {
                _originalSize = cutlineTemplate.Size;
                _originalLocation = new Point(cutlineTemplate.Location.X, cutlineTemplate.Location.Y);
            }
        }

        private void OnHandleDragging(object sender, ResizeDragEventArgs e)
        {
            // Events arriving after the drag ended, or with nothing selected, are ignored.
            if (!_isResizing || SelectedTemplate == null)
                return;

            // Validate drag values are finite (not NaN or infinity) - critical check before processing
            if (double.IsNaN(e.DeltaX) || double.IsNaN(e.DeltaY) ||
                double.IsInfinity(e.DeltaX) || double.IsInfinity(e.DeltaY))
            {
                return; // Ignore NaN or infinite values
            }

            // Also check for unreasonably large values that might cause issues
            if (Math.Abs(e.DeltaX) > 10000 || Math.Abs(e.DeltaY) > 10000)
            {
                return; // Ignore unreasonably large drag values
            }

            // Ensure ZoomLevel is valid to prevent division by zero
            if (ZoomLevel <= 0)
            {
                return; // Cannot process drag with invalid zoom level
            }

            // Handle deltas are divided by the zoom. For example, DeltaX 40 at zoom 2 becomes 20
            // canvas pixels before conversion to mm or px.
            double deltaXCanvas = e.DeltaX / ZoomLevel;
            double deltaYCanvas = e.DeltaY / ZoomLevel;

            // Convert to proper coordinate system (MM for Print, Px for Display)
            double deltaX = ConvertBackX(deltaXCanvas);
            double deltaY = ConvertBackY(deltaYCanvas);

            // The baseline is replaced at the end of every call, so each event's delta is applied
            // on top of the previous result.
            float newWidth = _originalSize.Width;
            float newHeight = _originalSize.Height;
            float newX = (float)_originalLocation.X;
            float newY = (float)_originalLocation.Y;

            // Calculate canvas bounds
            float canvasWidth, canvasHeight;
            // WebcamTemplate allows position (including size) to exceed canvas bounds
            float allowOverflowMultiplier = (SelectedTemplate is WebcamTemplate) ? 2.0f : 1.0f;

            if (EditMode == KonfigurationsModus.Drucken)
            {
                // Canvas is in Pixels, convert to MM
                // Apply multiplier to allow overflow
                canvasWidth = Definitions.pxToMm((float)Width) * allowOverflowMultiplier;
                canvasHeight = Definitions.pxToMm((float)Height) * allowOverflowMultiplier;
            }
            else
            {
                // Canvas is in Pixels (from DisplayWidth/Height)
                canvasWidth = (float)DisplayWidth * allowOverflowMultiplier;
                canvasHeight = (float)DisplayHeight * allowOverflowMultiplier;
            }

            // Check if we need to preserve aspect ratio (Webcam or Cutline)
            bool maintainAspectRatio = false;
            float aspectRatio = 1.0f;

            // Webcams lock to the camera ratio (16:9 when none is configured) only while
            // MaintainWebcamAspectRatio is set.
            if (SelectedTemplate is WebcamTemplate && MaintainWebcamAspectRatio)
            {
                maintainAspectRatio = true;
                var cameraSettings = GeneralOptions.Current?.CameraSettings;
                if (cameraSettings != null && cameraSettings.PreferredWidth > 0 && cameraSettings.PreferredHeight > 0)
                {
                    aspectRatio = (float)cameraSettings.PreferredWidth / cameraSettings.PreferredHeight;
                }
                else
                {
                    aspectRatio = 16f / 9f;
                }

                // Safety check for aspect ratio
                if (aspectRatio <= 0) aspectRatio = 16f / 9f;
            }
            else if (SelectedTemplate is CutlineTemplate cutlineTemplate)
            {
                // Cutline: Always maintain aspect ratio derived from HPGL
                maintainAspectRatio = true;
                // Cutlines always lock to their HPGL ratio, with 1 when the ratio is not positive.
                aspectRatio = cutlineTemplate.GetAspectRatio();
                if (aspectRatio <= 0) aspectRatio = 1.0f;
            }

            // The minimum size is 5 mm in print mode or 20 px in display mode.
            float minSizeLimit = (EditMode == KonfigurationsModus.Drucken) ? 5.0f : 20.0f;

            // Apply resize based on handle
            if (maintainAspectRatio)
            {
                // With a locked ratio, side and corner handles drive the width and top or bottom
                // handles drive the height. The other dimension is derived from it, so the
                // vertical delta of a corner handle is ignored.
                switch (_activeHandle)
                {
                    case ResizeHandle.TopLeft:
                    case ResizeHandle.BottomLeft:
                    case ResizeHandle.Left:
                        // Drag Left (Negative X) -> Increase Width (Vertical edges fixed)
                        newWidth = Math.Max(minSizeLimit, _originalSize.Width - (float)deltaX);
                        // The left edge follows the pointer. The width grows by the same amount as
                        // newX moves left.
                        newX = (float)_originalLocation.X + (float)deltaX;
                        break;

                    case ResizeHandle.TopRight:
                    case ResizeHandle.Right:
                    case ResizeHandle.BottomRight:
                        // Drag Right (Positive X) -> Increase Width
                        newWidth = Math.Max(minSizeLimit, _originalSize.Width + (float)deltaX);
                        break;

                    case ResizeHandle.Top:
                    case ResizeHandle.Bottom:
                        // Drag Vertical (Up/Down Y) -> Increase Height
                        // Top: Drag Up (Negative Y) increases Height & Moves Y
                        float dy = (_activeHandle == ResizeHandle.Top) ? -(float)deltaY : (float)deltaY;
                        // Example with ratio 16/9 and a 160 by 90 size: dragging the top handle up
                        // by 18 gives height 108 and width 192, and Y moves up 18.
                        newHeight = Math.Max(minSizeLimit, _originalSize.Height + dy);

                        newWidth = newHeight * aspectRatio;

                        if (_activeHandle == ResizeHandle.Top)
                        {
                            newY = (float)_originalLocation.Y + (float)deltaY;
                        }
                        break;
                }

                // Enforce 1:1 or aspect ratio scaling from Horizontal changes
                if (_activeHandle != ResizeHandle.Top && _activeHandle != ResizeHandle.Bottom)
                {
                    // Example: dragging the right handle by +32 on 160 by 90 gives width 192 and
                    // height 192 / (16/9) = 108.
                    if (aspectRatio > 0)
                        newHeight = newWidth / aspectRatio;
                    else
                        newHeight = newWidth;
                }
            }
            else
            {
                // Without a ratio, width and height change independently. The first switch handles
                // the horizontal edge and the second the vertical edge.
                switch (_activeHandle)
                {
                    case ResizeHandle.TopLeft:
                    case ResizeHandle.BottomLeft:
                    case ResizeHandle.Left:
                        newWidth = Math.Max(minSizeLimit, _originalSize.Width - (float)deltaX);
                        newX = (float)_originalLocation.X + (float)deltaX;
                        break;

                    case ResizeHandle.TopRight:
                    case ResizeHandle.Right:
                    case ResizeHandle.BottomRight:
                        newWidth = Math.Max(minSizeLimit, _originalSize.Width + (float)deltaX);
                        break;
                }

                switch (_activeHandle)
                {
                    case ResizeHandle.TopLeft:
                    case ResizeHandle.TopRight:
                    case ResizeHandle.Top:
                        newHeight = Math.Max(minSizeLimit, _originalSize.Height - (float)deltaY);
                        // Example: dragging TopLeft by (-10, -5) from 100 by 50 at (20, 30) gives
                        // 110 by 55 at (10, 25).
                        newY = (float)_originalLocation.Y + (float)deltaY;
                        break;

                    case ResizeHandle.BottomLeft:
                    case ResizeHandle.BottomRight:
                    case ResizeHandle.Bottom:
                        newHeight = Math.Max(minSizeLimit, _originalSize.Height + (float)deltaY);
                        break;
                }
            }

            // Validate calculated values are reasonable
            if (float.IsInfinity(canvasWidth) || float.IsNaN(canvasWidth) || canvasWidth <= 0)
            {
                // A non-finite or non-positive limit falls back to 1000 units so the clamps below
                // still have a valid range.
                canvasWidth = 1000; // Fallback safe value
            }
            if (float.IsInfinity(canvasHeight) || float.IsNaN(canvasHeight) || canvasHeight <= 0)
            {
                canvasHeight = 1000; // Fallback safe value
            }

            // Ensure min/max sizes and bounds
            newWidth = Math.Clamp(newWidth, minSizeLimit, canvasWidth);
            newHeight = Math.Clamp(newHeight, minSizeLimit, canvasHeight);

            // Special handling for webcam: only constrain position (top-left)
            if (SelectedTemplate is WebcamTemplate)
            {
                // As in OnMouseMove, a webcam's top-left corner may lie anywhere from minus to
                // plus the canvas size.
                float maxPosX = (EditMode == KonfigurationsModus.Drucken) ? Definitions.pxToMm((float)Width) : (float)DisplayWidth;
                float maxPosY = (EditMode == KonfigurationsModus.Drucken) ? Definitions.pxToMm((float)Height) : (float)DisplayHeight;
                float minPosX = -maxPosX;
                // Allow starting off-screen
                newX = Math.Clamp(newX, minPosX, maxPosX);
                newY = Math.Clamp(newY, -maxPosY, maxPosY);
            }
            else
            {
                // Other templates keep their Location between 0 and the limit minus the minimum
                // size.
                newX = Math.Clamp(newX, 0, canvasWidth - minSizeLimit);
                newY = Math.Clamp(newY, 0, canvasHeight - minSizeLimit);
            }

            // Final safety check: ensure no NaN or infinity values before applying
            if (float.IsNaN(newX) || float.IsNaN(newY) || float.IsNaN(newWidth) || float.IsNaN(newHeight) ||
                float.IsInfinity(newX) || float.IsInfinity(newY) || float.IsInfinity(newWidth) || float.IsInfinity(newHeight))
            {
                // Non-finite results drop this step, and the baseline stays as it was.
                return; // Skip this update if values are invalid
            }

            if (SelectedTemplate is ImageTemplate imgTemplate)
            {
                imgTemplate.Size = new System.Drawing.SizeF(newWidth, newHeight);
                // Any resize turns relative sizing into absolute, so the new Size is what
                // PositionElement uses.
                imgTemplate.SizingOptions = ImageSizingOptions.Absolute;

                // Location is written back only for handles that move the top or left edge. For
                // right and bottom handles only the size changes.
                if (_activeHandle == ResizeHandle.TopLeft ||
                    _activeHandle == ResizeHandle.Left ||
                    _activeHandle == ResizeHandle.BottomLeft ||
                    _activeHandle == ResizeHandle.Top ||
                    _activeHandle == ResizeHandle.TopRight)
                {
                    imgTemplate.Location = new System.Drawing.PointF(newX, newY);
                }
            }
            else if (SelectedTemplate is ChangeTextTemplate changeTextTemplate)
            {
                // ChangeTextTemplate has Width and Height as separate float properties
                changeTextTemplate.Width = newWidth;
                changeTextTemplate.Height = newHeight;

                if (_activeHandle == ResizeHandle.TopLeft ||
                    _activeHandle == ResizeHandle.Left ||
                    _activeHandle == ResizeHandle.BottomLeft ||
                    _activeHandle == ResizeHandle.Top ||
                    _activeHandle == ResizeHandle.TopRight)
                {
                    changeTextTemplate.Location = new System.Drawing.PointF(newX, newY);
                }
            }
            else if (SelectedTemplate is InputTemplate inputTemplate)
            {
                // InputTemplate has Width and Height as float properties
                inputTemplate.Width = newWidth;
                // Width and Height are stored directly; the centre is moved below.
                inputTemplate.Height = newHeight;

                // Its Location is the centre: it moves by half the change in size, towards the
                // dragged edge, so the opposite edge stays where it was.
                int directionX = _activeHandle is ResizeHandle.TopLeft or ResizeHandle.Left or ResizeHandle.BottomLeft ? -1
                    : _activeHandle is ResizeHandle.TopRight or ResizeHandle.Right or ResizeHandle.BottomRight ? 1 : 0;
                int directionY = _activeHandle is ResizeHandle.TopLeft or ResizeHandle.Top or ResizeHandle.TopRight ? -1
                    : _activeHandle is ResizeHandle.BottomLeft or ResizeHandle.Bottom or ResizeHandle.BottomRight ? 1 : 0;
                // Example: the right handle widening 120 to 140 moves the centre +10, the left
                // handle moves it -10, and the top handle growing 40 to 50 moves it -5 in Y.
                newX = (float)_originalLocation.X + directionX * (newWidth - _originalSize.Width) / 2;
                newY = (float)_originalLocation.Y + directionY * (newHeight - _originalSize.Height) / 2;
                inputTemplate.Location = new System.Drawing.PointF(newX, newY);
            }
            else if (SelectedTemplate is CutlineTemplate cutlineTemplate)
            {
                // Only Size.Width shapes the cutline visual, because PositionElement derives the
                // height from the HPGL ratio.
                cutlineTemplate.Size = new System.Drawing.SizeF(newWidth, newHeight);

                if (_activeHandle == ResizeHandle.TopLeft ||
                    _activeHandle == ResizeHandle.Left ||
                    _activeHandle == ResizeHandle.BottomLeft ||
                    _activeHandle == ResizeHandle.Top)
                {
                    cutlineTemplate.Location = new System.Drawing.PointF(newX, newY);
                }
            }

            // The result becomes the baseline for the next drag event.
            _originalSize = new System.Drawing.SizeF(newWidth, newHeight);
            _originalLocation = new Point(newX, newY);

            // Because _isResizing is set, this repositions the element without rebuilding the
            // adorner.
            UpdateTemplate(SelectedTemplate);
        }

        private void OnHandleDragCompleted(object sender, ResizeHandle handle)
        {
            // The flags are cleared before the event, so handlers that call UpdateTemplate rebuild
            // the adorner normally.
            _isResizing = false;
            _activeHandle = ResizeHandle.None;

            if (SelectedTemplate != null)
            {
                // One Resize event is raised per handle drag, however many steps it had.
                TemplateChanged?.Invoke(this, new TemplateChangedEventArgs(SelectedTemplate, ChangeType.Resize));
            }
        }

        #endregion

        #region Keyboard Events

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (SelectedTemplate == null)
                return;

            // Steps are 1 px, or 10 with Shift, in display mode, and 0.1 mm, or 1 with Shift, in
            // print mode. Keys neither snap nor clamp.
            double step = e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift) ? 10 : 1; // px
            if (EditMode == KonfigurationsModus.Drucken)
            {
                // Print mode works in mm
                step = e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift) ? 1 : 0.1;
            }

            bool handled = false;

            // Handle ImageTemplate
            if (SelectedTemplate is ImageTemplate imgTemplate)
            {
                // Only image, input and cutline templates move by keys. ChangeTextTemplate and
                // plain labels are ignored here.
                switch (e.Key)
                {
                    case Key.Left:
                        imgTemplate.Location = new System.Drawing.PointF(imgTemplate.Location.X - (float)step, imgTemplate.Location.Y);
                        handled = true;
                        break;
                    case Key.Right:
                        imgTemplate.Location = new System.Drawing.PointF(imgTemplate.Location.X + (float)step, imgTemplate.Location.Y);
                        handled = true;
                        break;
                    case Key.Up:
                        imgTemplate.Location = new System.Drawing.PointF(imgTemplate.Location.X, imgTemplate.Location.Y - (float)step);
                        handled = true;
                        break;
                    case Key.Down:
                        imgTemplate.Location = new System.Drawing.PointF(imgTemplate.Location.X, imgTemplate.Location.Y + (float)step);
                        handled = true;
                        break;
                }
            }
            // Handle InputTemplate
            else if (SelectedTemplate is InputTemplate inputTemplate)
            {
                // An input's Location is its centre, so the whole box shifts by the step.
                switch (e.Key)
                {
                    case Key.Left:
                        inputTemplate.Location = new System.Drawing.PointF(inputTemplate.Location.X - (float)step, inputTemplate.Location.Y);
                        handled = true;
                        break;
                    case Key.Right:
                        inputTemplate.Location = new System.Drawing.PointF(inputTemplate.Location.X + (float)step, inputTemplate.Location.Y);
                        handled = true;
                        break;
                    case Key.Up:
                        inputTemplate.Location = new System.Drawing.PointF(inputTemplate.Location.X, inputTemplate.Location.Y - (float)step);
                        handled = true;
                        break;
                    case Key.Down:
                        inputTemplate.Location = new System.Drawing.PointF(inputTemplate.Location.X, inputTemplate.Location.Y + (float)step);
                        handled = true;
                        break;
                }
            }
            // Handle CutlineTemplate
            else if (SelectedTemplate is CutlineTemplate cutlineTemplate)
            {
                switch (e.Key)
                {
                    case Key.Left:
                        cutlineTemplate.Location = new System.Drawing.PointF(cutlineTemplate.Location.X - (float)step, cutlineTemplate.Location.Y);
                        handled = true;
                        break;
                    case Key.Right:
                        cutlineTemplate.Location = new System.Drawing.PointF(cutlineTemplate.Location.X + (float)step, cutlineTemplate.Location.Y);
                        handled = true;
                        break;
                    case Key.Up:
                        cutlineTemplate.Location = new System.Drawing.PointF(cutlineTemplate.Location.X, cutlineTemplate.Location.Y - (float)step);
                        handled = true;
                        break;
                    case Key.Down:
                        cutlineTemplate.Location = new System.Drawing.PointF(cutlineTemplate.Location.X, cutlineTemplate.Location.Y + (float)step);
                        handled = true;
                        break;
                }
            }

            // Each handled key raises its own Move event. Marking the key handled keeps arrow keys
            // from moving focus away.
            if (handled)
            {
                UpdateTemplate(SelectedTemplate);
                TemplateChanged?.Invoke(this, new TemplateChangedEventArgs(SelectedTemplate, ChangeType.Move));
                e.Handled = true;
            }
        }

        #endregion
    }
}
