using ElveZo.Models;
using ElveZo.Libraries;
using System.Drawing;
using System.Xml.Serialization;

namespace ElveZo.Templates
{
    /// <summary>
    /// Marks the area a cutter will follow, taken from an HPGL file and scaled to Size.Width.
    /// </summary>
    public class CutlineTemplate : Template
    {
        public PointF Location { get; set; }
        public SizeF Size { get; set; }
        public string HPGLPath { get; set; }

        /// <summary>
        /// Cached HPGL bounding-box size; only a non-empty result is cached, so missing files are
        /// checked again on the next call.
        /// </summary>
        private SizeF? _originalSize;
        /// <summary>
        /// The HPGLPath the cached size was read from.
        /// </summary>
        private string _originalSizePath;

        /// <summary>
        /// Gets the original size from the HPGL file bounding box.
        /// </summary>
        private SizeF GetOriginalSize()
        {
            if (_originalSize.HasValue && _originalSizePath == HPGLPath)
                return _originalSize.Value;
                
            if (string.IsNullOrEmpty(HPGLPath) || !System.IO.File.Exists(HPGLPath))
                return SizeF.Empty;
                
            var boundingBox = HpglParser.GetBoundingBox(HPGLPath);
            if (boundingBox.IsEmpty)
                return SizeF.Empty;
                
            // Cached until HPGLPath changes.
            _originalSize = boundingBox.Size;
            _originalSizePath = HPGLPath;
            return _originalSize.Value;
        }

        public float GetAspectRatio()
        {
            var originalSize = GetOriginalSize();
            // Falls back to 1 so callers never divide by zero.
            return (originalSize.IsEmpty || originalSize.Height == 0) ? 1f : originalSize.Width / originalSize.Height;
        }

        /// <summary>
        /// Gets the scale factor to apply to HPGL content when cutting (1.0 = no scaling needed)
        /// </summary>
        public float GetScaleFactor()
        {
            var originalSize = GetOriginalSize();
            if (originalSize.IsEmpty || originalSize.Width == 0)
                return 1f;
            // Only width drives the scale; height follows through the aspect ratio. Example: 200
            // wide against an original 100 gives 2.
            return Size.Width / originalSize.Width;
        }

        public override void Render(Graphics g, object data, RenderingOptions options)
        {
            if (!Show) return;
            
            if (string.IsNullOrEmpty(HPGLPath) || !System.IO.File.Exists(HPGLPath))
            {
                return;
            }

            var aspectRatio = GetAspectRatio();
            // The drawn height comes from the aspect ratio, so Size.Height is ignored here.
            // Example: width 200 and ratio 2 give 100.
            var scaledHeight = Size.Width / aspectRatio;
            
            // Dashed border around the cutline area
            using (var borderPen = new Pen(Color.FromArgb(180, 156, 39, 176), 2f))
            {
                borderPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                g.DrawRectangle(borderPen, Location.X, Location.Y, Size.Width, scaledHeight);
            }
            
            // Add a subtle fill to indicate cutline area
            using (var fillBrush = new SolidBrush(Color.FromArgb(20, 156, 39, 176)))
            {
                g.FillRectangle(fillBrush, Location.X, Location.Y, Size.Width, scaledHeight);
            }
            
            // Add debug borders if requested
            if (options.ShowBorders)
            {
                using (var debugPen = new Pen(Color.Blue, 1f))
                {
                    g.DrawRectangle(debugPen, Location.X, Location.Y, Size.Width, scaledHeight);
                }
            }
        }

        /// <summary>
        /// The Skia path draws nothing for cutlines.
        /// </summary>
        public override void RenderSK(SkiaSharp.SKCanvas canvas, object data, RenderingOptions options)
        {
        }

        /// <summary>
        /// Gets the HPGL content scaled to match the cutline template size.
        /// Call this before sending to cutter.
        /// </summary>
        public string GetScaledHpglContent()
        {
            if (string.IsNullOrEmpty(HPGLPath) || !System.IO.File.Exists(HPGLPath))
                return null;
                
            var hpglContent = System.IO.File.ReadAllText(HPGLPath);
            var scaleFactor = GetScaleFactor();
            
            // Only scale if needed
            if (System.Math.Abs(scaleFactor - 1.0f) > 0.001f)
            {
                return HpglParser.ScaleHpgl(hpglContent, scaleFactor);
            }
            
            return hpglContent;
        }

        /// <summary>
        /// Initializes size from HPGL if size is empty
        /// </summary>
        public void InitializeSizeFromHpgl()
        {
            var originalSize = GetOriginalSize();
            // Only fills a size that is fully zero; a size set by the user is kept.
            if (!originalSize.IsEmpty && Size.Width == 0 && Size.Height == 0)
            {
                Size = originalSize;
            }
        }
    }
}
