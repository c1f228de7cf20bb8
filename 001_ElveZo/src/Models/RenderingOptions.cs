/*
 * Holds the flags and target resolution passed to template Render calls; CutlineTemplate, for
 * instance, draws an extra blue outline when ShowBorders is set.
 */
using System.Windows;
using SkiaSharp;

namespace ElveZo.Models
{
    public class RenderingOptions
    {
        public bool ShowBorders { get; set; } = false;
        public float TargetDPIX { get; set; } = 300;
        public float TargetDPIY { get; set; } = 300;
        public bool UseCache { get; set; } = false;
        public bool DataSelfBinding { get; set; } = false;
    }
}
