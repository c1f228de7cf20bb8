/*
 * Carries the pixel offset, scale factor and millimetre-to-pixel switch that a template's Display
 * and Update use to place its element.
 */
namespace ElveZo.Models
{
    public class DisplayOptions
    {
        public System.Drawing.Point Offset { get; set; } = new System.Drawing.Point(0, 0);
        public float Scale { get; set; } = 1f;
        public bool ConvertMMToPX { get; set; } = false;
        public int FromDPI { get; set; }
        public int ToDPI { get; set; }
    }
}
