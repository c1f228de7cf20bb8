using System;
using System.Collections.Concurrent;
using System.Windows.Threading;

namespace ElveZo.Libraries
{
    /// <summary>
    /// Simple device information structure.
    /// </summary>
    public class VideoDeviceInfo
    {
        /// <summary>
        /// Gets or sets the device index.
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// Gets or sets the device name.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the device path.
        /// </summary>
        public string DevicePath { get; set; }

        /// <summary>
        /// Returns the device name.
        /// </summary>
        /// <returns>The device name</returns>
        public override string ToString() => Name;
    }

    /// <summary>
    /// Represents a resolution and frame rate combination.
    /// </summary>
    public class VideoResolution
    {
        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        public int Height { get; set; }
        /// <summary>
        /// Gets or sets the frame rate.
        /// </summary>
        public int FrameRate { get; set; }

        /// <summary>
        /// Returns a string representation of this resolution.
        /// </summary>
        /// <returns>String in format "WidthxHeight@FrameRateFPS".</returns>
        public override string ToString() => $"{Width}x{Height}@{FrameRate}FPS";
    }

    /// <summary>
    /// Provides event data for webcam frame capture events.
    /// </summary>
    public class WebcamFrameEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the captured bitmap frame.
        /// </summary>
        public System.Drawing.Bitmap Frame { get; set; }

        /// <summary>
        /// Initializes event args with a frame.
        /// </summary>
        /// <param name="frame"></param>
        public WebcamFrameEventArgs(System.Drawing.Bitmap frame)
        {
            // The bitmap is stored by reference; these args do not copy it or dispose of it.
            Frame = frame;
        }
    }
}
