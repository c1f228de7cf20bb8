using System;
using System.Drawing;
using System.Collections.Generic;
using ElveZo.Models;
using System.Collections;
using System.Windows;
using SkiaSharp;
using System.Xml.Serialization;

namespace ElveZo.Templates
{
    /// <summary>
    /// XmlInclude lets lists typed as Template serialize and deserialize each listed subclass.
    /// </summary>
    [XmlInclude(typeof(ImageTemplate))]
    [XmlInclude(typeof(WebcamTemplate))]
    [XmlInclude(typeof(InputTemplate))]
    [XmlInclude(typeof(ImageButtonTemplate))]
    [XmlInclude(typeof(ChangeTextTemplate))]
    [XmlInclude(typeof(LabelTemplate))]
    [XmlInclude(typeof(CutlineTemplate))]
    public class Template : IDisposable
    {
        public string Identifier { get; set; }

        public string Name { get; set; }

        public int ZIndex { get; set; } = 0;

        public bool Show { get; set; }

        public virtual void Dispose()
        {
        }
        /// <summary>
        /// Yields validation messages; an empty sequence means the template is valid.
        /// </summary>
        public virtual IEnumerable<string> Validate()
        {
            yield break;
        }

        /// <summary>
        /// Creates an image based on the given template and displays it on the given graphics object
        /// </summary>
        /// <param name="g">The drawing surface to render upon</param>
        public virtual void Render(Graphics g, RenderingOptions options)
        {
        }

        /// <summary>
        /// Creates an image based on the given template and displays it on the given graphics object
        /// </summary>
        /// <param name="g">The drawing surface to render upon</param>
        /// <param name="data">Any additional data to consider while creating the image</param>
        /// <param name="options">Rendering Options</param>
        public virtual void Render(Graphics g, object data, RenderingOptions options)
        {
        }

        /// <summary>
        /// Creates an image based on the given template and displays it on the given canvas
        /// </summary>
        /// <param name="canvas">The drawing surface to render upon</param>
        public virtual void RenderSK(SKCanvas canvas, RenderingOptions options)
        {
        }

        /// <summary>
        /// Creates an image based on the given template and displays it on the given canvas
        /// </summary>
        /// <param name="canvas">The drawing surface to render upon</param>
        /// <param name="data">Any additional data to consider while creating the image</param>
        /// <param name="options">Rendering Options</param>
        public virtual void RenderSK(SKCanvas canvas, object data, RenderingOptions options)
        {
        }
        /// <summary>
        /// Returns the on-screen element for the template, or null when there is nothing to show.
        /// </summary>
        public virtual UIElement Display(DisplayOptions options)
        {
            return null;
        }

        /// <summary>
        /// Repositions or resizes an element that Display returned earlier.
        /// </summary>
        public virtual void Update(UIElement el, DisplayOptions options)
        {
        }
    }
}
