/*
 * Extends the image template with a ButtonFunctions value, None by default, and sets Printable to
 * false in its constructor.
 */
using System.Windows;
using System.Windows.Controls;
using ElveZo.Models;
using ElveZo.Libraries;

namespace ElveZo.Templates
{
    public class ImageButtonTemplate: ImageTemplate
    {
        public ButtonFunctions Function { get; set; } = ButtonFunctions.None;

        public ImageButtonTemplate()
        {
            Printable = false;
        }
    }
}
