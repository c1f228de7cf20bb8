/*
 * Draws a dashed frame and eight resize handles around an element in the editor and turns handle
 * drags into events. Pressing a handle captures the mouse and raises HandleDragStarted. Each move
 * raises HandleDragging with the offset since the previous move, and release raises
 * HandleDragCompleted. The handles, the ResizeHandle values and the positions in ArrangeOverride
 * share one order, TopLeft through Left.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;

namespace ElveZo.Libraries.Editor
{
	/// <summary>
	/// Adorner-Ebene für Auswahlrahmen und Resize-Handles im TemplateEditor.
	///
	/// Zeigt: Gestrichelter Rahmen um Element + 8 Handles für Größenänderung.
	/// </summary>
	public class SelectionAdorner : Adorner
	{
		/// <summary>Größe der Resize-Handles in Pixeln</summary>
		private const double HandleSize = 8;
		/// <summary>
		/// Half the handle size: subtracting it from an edge or corner point centers the handle on
		/// that point.
		/// </summary>
		private const double HandleHalfSize = HandleSize / 2;

		/// <summary>
		/// Holds the frame and handles as visual children; the overrides of VisualChildrenCount and
		/// GetVisualChild expose them so WPF lays out, draws and hit-tests them.
		/// </summary>
		private readonly VisualCollection _visuals;
		private Rectangle _selectionRect;
		private Rectangle[] _handles;
		private ResizeHandle _activeHandle;
		/// <summary>
		/// Moved to the latest mouse position on every move, so each reported delta is incremental
		/// rather than measured from the press point.
		/// </summary>
		private Point _dragStart;
		private bool _isDragging;

		public event EventHandler<ResizeHandle> HandleDragStarted;
		public event EventHandler<ResizeDragEventArgs> HandleDragging;
		public event EventHandler<ResizeHandle> HandleDragCompleted;

		/// <summary>
		/// Initialisiert den SelectionAdorner.
		/// </summary>
		/// <param name="adornedElement">Das zu umrahmende UI-Element</param>
		public SelectionAdorner(UIElement adornedElement) : base(adornedElement)
		{
			_visuals = new VisualCollection(this);
			// Hit-testing stays on so the handles can receive mouse input; the frame itself turns
			// it off.
			IsHitTestVisible = true;

			CreateSelectionRect();
			CreateHandles();
		}

		/// <summary>Anzahl der Visual-Kinder</summary>
		protected override int VisualChildrenCount => _visuals.Count;

		/// <summary>Gibt das Visual-Kind am Index zurück</summary>
		protected override Visual GetVisualChild(int index) => _visuals[index];

		/// <summary>Erstellt den Auswahlrahmen</summary>
		private void CreateSelectionRect()
		{
			_selectionRect = new Rectangle
			{
				Stroke = new SolidColorBrush(Color.FromRgb(0, 120, 215)),
				StrokeThickness = 2,
				StrokeDashArray = new DoubleCollection { 4, 2 },
				Fill = Brushes.Transparent,
				IsHitTestVisible = false
			};
			// Added first so that the handles, added later, are drawn above the frame.
			_visuals.Add(_selectionRect);
		}

		/// <summary>Erstellt die Resize-Handles (8 Stück)</summary>
		private void CreateHandles()
		{
			_handles = new Rectangle[8];

			for (int i = 0; i < 8; i++)
			{
				// Tag i + 1 maps index 0..7 to ResizeHandle 1..8 (TopLeft..Left), which must match
				// the order of the positions array in ArrangeOverride.
				var handle = new Rectangle
				{
					Width = HandleSize,
					Height = HandleSize,
					Fill = Brushes.White,
					Stroke = new SolidColorBrush(Color.FromRgb(0, 120, 215)),
					StrokeThickness = 1,
					Tag = (ResizeHandle)(i + 1)
				};

				// Event-Handler
				handle.MouseLeftButtonDown += Handle_MouseLeftButtonDown;
				handle.MouseLeftButtonUp += Handle_MouseLeftButtonUp;
				handle.MouseMove += Handle_MouseMove;
				handle.MouseEnter += Handle_MouseEnter;
				handle.MouseLeave += Handle_MouseLeave;

				_handles[i] = handle;
				_visuals.Add(handle);
			}
		}

		/// <summary>Positioniert den Rahmen und Handles</summary>
		protected override Size ArrangeOverride(Size finalSize)
		{
			var element = AdornedElement as FrameworkElement;
			if (element == null) return finalSize;

			double width = element.ActualWidth;
			double height = element.ActualHeight;

			// Grows the frame by 1 on each side, so it extends one pixel beyond the element's
			// edges.
			_selectionRect.Arrange(new Rect(-1, -1, width + 2, height + 2));

			// Handle-Positionen (8 Handles: TL, T, TR, R, BR, B, BL, Left)
			var positions = new[]
			{
				new Point(-HandleHalfSize, -HandleHalfSize),                         // TopLeft
				new Point(width / 2 - HandleHalfSize, -HandleHalfSize),              // Top
				new Point(width - HandleHalfSize, -HandleHalfSize),                  // TopRight
				new Point(width - HandleHalfSize, height / 2 - HandleHalfSize),      // Right
				new Point(width - HandleHalfSize, height - HandleHalfSize),          // BottomRight
				new Point(width / 2 - HandleHalfSize, height - HandleHalfSize),      // Bottom
				new Point(-HandleHalfSize, height - HandleHalfSize),                 // BottomLeft
				new Point(-HandleHalfSize, height / 2 - HandleHalfSize)               // Left
			};

			for (int i = 0; i < 8; i++)
			{
				// Each handle is placed at positions[i], so handle i sits at the point its Tag
				// names. Example: for a 100x50 element, the Right handle goes to (96, 21).
				_handles[i].Arrange(new Rect(positions[i], new Size(HandleSize, HandleSize)));
			}

			return finalSize;
		}

		/// <summary>Render-Methode (leer, Handles sind Visual-Kinder)</summary>
		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);
		}

		private void Handle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var handle = sender as Rectangle;
			if (handle == null) return;

			_activeHandle = (ResizeHandle)handle.Tag;
			_dragStart = e.GetPosition(this);
			_isDragging = true;

			// Capture keeps move and button-up events coming to this handle even when the cursor
			// leaves it during a drag.
			handle.CaptureMouse();
			HandleDragStarted?.Invoke(this, _activeHandle);

			e.Handled = true;
		}

		private void Handle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			var handle = sender as Rectangle;
			// Ignores a button release that was not preceded by a press on a handle.
			if (handle == null || !_isDragging) return;

			_isDragging = false;
			handle.ReleaseMouseCapture();
			HandleDragCompleted?.Invoke(this, _activeHandle);
			// Reset to None so stray MouseMove events raise nothing until the next press.
			_activeHandle = ResizeHandle.None;

			e.Handled = true;
		}

		private void Handle_MouseMove(object sender, MouseEventArgs e)
		{
			if (!_isDragging || _activeHandle == ResizeHandle.None) return;

			var currentPos = e.GetPosition(this);
			var delta = currentPos - _dragStart;
			// Example: a press at (10, 10) and a move to (13, 8) give a delta of (3, -2); the next
			// delta is measured from (13, 8).
			_dragStart = currentPos;

			HandleDragging?.Invoke(this, new ResizeDragEventArgs(delta.X, delta.Y));
			e.Handled = true;
		}

		private void Handle_MouseEnter(object sender, MouseEventArgs e)
		{
			var handle = sender as Rectangle;
			if (handle == null) return;

			var handleType = (ResizeHandle)handle.Tag;
			// Mouse.OverrideCursor applies to the whole application, not only the handle, until it
			// is set back to null.
			Mouse.OverrideCursor = GetCursorForHandle(handleType);
		}

		private void Handle_MouseLeave(object sender, MouseEventArgs e)
		{
			// During a drag the resize cursor stays, even when the pointer slips off the captured
			// handle.
			if (!_isDragging)
				Mouse.OverrideCursor = null;
		}

		private Cursor GetCursorForHandle(ResizeHandle handle) => handle switch
		{
			ResizeHandle.TopLeft or ResizeHandle.BottomRight => Cursors.SizeNWSE,
			ResizeHandle.TopRight or ResizeHandle.BottomLeft => Cursors.SizeNESW,
			ResizeHandle.Top or ResizeHandle.Bottom => Cursors.SizeNS,
			ResizeHandle.Left or ResizeHandle.Right => Cursors.SizeWE,
			_ => Cursors.Arrow
		};
	}

	/// <summary>Resize-Handle-Position</summary>
	public enum ResizeHandle
	{
		/// <summary>
		/// None = 0 marks "no active handle"; 1..8 follow the order in which CreateHandles builds
		/// the handles.
		/// </summary>
		None = 0,
		TopLeft = 1,
		Top = 2,
		TopRight = 3,
		Right = 4,
		BottomRight = 5,
		Bottom = 6,
		BottomLeft = 7,
		Left = 8
	}

	/// <summary>Event-Argumente für Resize-Drag</summary>
	public class ResizeDragEventArgs : EventArgs
	{
		public double DeltaX { get; }
		public double DeltaY { get; }

		public ResizeDragEventArgs(double deltaX, double deltaY)
		{
			DeltaX = deltaX;
			DeltaY = deltaY;
		}
	}
}
