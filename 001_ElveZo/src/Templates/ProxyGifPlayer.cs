/*
 * Plays an animated GIF into a WPF Image by copying one decoded frame at a time into a single
 * WriteableBitmap. Load stops playback, decodes the file through Gif.Load and creates a bitmap of
 * the GIF's size, which becomes the Image source. Start then launches a background thread that
 * polls every 10 ms and, once a frame's delay has passed, writes the next frame through
 * InvokeIfRequired on the Image. The frame index, the next due time and the cancellation source
 * are fields shared by the worker and the UI side, and Stop cancels the current token and rewinds
 * the index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ElveZo.Templates
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using ElveZo.Libraries;

    public class ProxyGifPlayer : IDisposable
    {
        public Gif GifImage { get; set; }

        /// <summary>
        /// When true, playback repeats even if the GIF itself is not marked as looping.
        /// </summary>
        private bool _forceLoop = true;
        public bool ForceLoop
        {
            get
            {
                return _forceLoop;
            }
            set
            {
                _forceLoop = value;
            }
        }

        private Thread _playerThread { get; set; }

        private WriteableBitmap _bitmap { get; set; }

        /// <summary>
        /// The index of the next frame to write; Start and Stop both reset it to 0.
        /// </summary>
        private int _index { get; set; }

        /// <summary>
        /// The local-clock time in milliseconds at which the next frame is due; it starts at 0, so
        /// the first tick of a new player writes a frame at once.
        /// </summary>
        private long NextRun { get; set; }

        private CancellationTokenSource _cancellationTokenSource { get; set; }

        private System.Windows.Controls.Image _image { get; set; }

        public ProxyGifPlayer(System.Windows.Controls.Image img)
        {
            _image = img;
        }
        public void SetImage(System.Windows.Controls.Image img)
        {
            _image = img;
        }
        /// <summary>
        /// Later frames are written into this same bitmap, so the source is assigned only once per
        /// Load.
        /// </summary>
        private void UpdateImage()
        {
            _image.InvokeIfRequired(() => _image.Source = _bitmap);
        }

        public void Load(string image)
        {
            // Loading does not start playback; Start has to be called afterwards.
            this.Stop();
            this.GifImage = Gif.Load(image);

            if (this.GifImage != null)
            {
                // Copies the GIF palette into WPF colors; an empty palette falls back to the
                // built-in 256-colour halftone palette with transparency.
                var colors = new List<System.Windows.Media.Color>();
                foreach (var c in this.GifImage.Palette.Entries)
                {
                    colors.Add(System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B));
                }

                BitmapPalette pal;

                if (colors.Count > 0)
                {
                    pal = new BitmapPalette(colors);
                }
                else
                {
                    pal = BitmapPalettes.Halftone256Transparent;
                }

                this._bitmap = new WriteableBitmap(
                     GifImage.Size.Width,
                     GifImage.Size.Height,
                     this.GifImage.DpiX,
                     this.GifImage.DpiY,
                     // Die Frames sind als 32-Bit-ARGB kopiert (Gif.Load)
                     PixelFormats.Bgra32,
                     pal);
                this.UpdateImage();
            }
        }

        /// <summary>
        /// Creates a fresh token and thread on each call; calling Start twice without Stop leaves
        /// two threads playing the same bitmap. Without a loaded GIF nothing is played.
        /// </summary>
        public void Start()
        {
            if (GifImage == null) return;
            // Each Start plays from the first frame.
            _index = 0;
            _cancellationTokenSource = new CancellationTokenSource();
            CancellationToken token = _cancellationTokenSource.Token;
            _playerThread = new Thread(() => Work(token)) { IsBackground = true };
            _playerThread.Start();
        }

        public void Stop()
        {
            if (_cancellationTokenSource != null)
            {
                // Only signals cancellation: the worker thread ends at its next check, and Stop
                // does not wait for it.
                _cancellationTokenSource.Cancel();
            }
            _index = 0;
        }

        /// <summary>
        /// Runs until cancellation, until Tick reports that playback is over, or until the index
        /// reaches the frame count; the 10 ms sleep sets how often a due frame is noticed, so a
        /// frame can appear up to about 10 ms late.
        /// </summary>
        private void Work(CancellationToken token)
        {
            while (!token.IsCancellationRequested && _index < GifImage.Frames.Count)
            {
                try
                {
                    token.ThrowIfCancellationRequested();
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                if (!Tick(token))
                    break;
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Returns true to keep polling and false to end the worker; before the due time it does
        /// nothing and returns true.
        /// </summary>
        private bool Tick(CancellationToken token)
        {
            if (NextRun <= CurrentMillis())
            {
                // Without a target Image the worker ends.
                if (_image != null)
                {
                    // Check for cancellation before updating UI
                    try
                    {
                        token.ThrowIfCancellationRequested();
                    }
                    catch (OperationCanceledException)
                    {
                        return false;
                    }

                    try
                    {
                        _image.InvokeIfRequired(() =>
                        {
                            // Stop runs on the UI thread too: a stopped worker writes no frame
                            // into the bitmap of a GIF loaded since.
                            if (token.IsCancellationRequested) return;
                            var frame = GifImage.Frames[_index];
                            // Bgra32 uses 4 bytes per pixel, so a frame 100 pixels wide has a row
                            // stride of 400 bytes.
                            var stride = GifImage.Size.Width * 4;
                            _bitmap.WritePixels(
                                new Int32Rect(0, 0, GifImage.Size.Width, GifImage.Size.Height),
                                frame.Raw,
                                stride,
                                0);
                            // The next due time counts from the moment this frame was written, so
                            // a delay of 100 puts the next frame 100 ms later plus up to one
                            // polling sleep.
                            NextRun = CurrentMillis() + frame.Delay;
                        });
                    }
                    catch (Exception)
                    {
                        // A failure while writing the frame ends playback instead of escaping from
                        // the thread.
                        return false;
                    }

                    // A Stop that arrives during the write keeps the index from advancing.
                    if (token.IsCancellationRequested) return false;
                    _index += 1;
                    // After the last frame, playback wraps to frame 0 if the GIF loops or
                    // ForceLoop is set; otherwise the worker ends and the last frame stays
                    // displayed.
                    if (_index >= GifImage.Frames.Count)
                    {
                        if (GifImage.IsLooped || ForceLoop)
                        {
                            _index = 0;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    return true;
                }
                return false;
            }
            return true;
        }

        public long CurrentMillis()
        {
            // Milliseconds derived from DateTime.Now ticks, so frame timing follows the local wall
            // clock.
            return (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond);
        }

        public void Dispose()
        {
            // Cancels playback and drops the thread and bitmap references; the Image keeps the
            // bitmap it was given as its source.
            this.Stop();
            this._playerThread = null;
            this._bitmap = null;
        }
    }
}
