using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using OpenCvSharp;
using ElveZo.Models;

namespace ElveZo.Libraries
{
    /// <summary>
    /// This class owns one live VideoCapture per instance and pushes frames from a background
    /// thread. The device and resolution caches are static and shared by all instances.
    /// </summary>
    public class WebcamCapture : IDisposable
    {
        private VideoCapture? _capture = null;
        private Thread? _captureThread = null;
        /// <summary>
        /// This field is volatile because CaptureLoop reads it on its own thread while Stop and
        /// SignalToStop clear it from the caller's thread.
        /// </summary>
        private volatile bool _isRunning = false;
        private int _deviceIndex = 0;
        private int _frameWidth = 0;
        private int _frameHeight = 0;

        // Cache settings - Devices cache for 30 seconds, Resolutions cache for 60 seconds
        // Static caches that persist while the application runs
        private static List<VideoDeviceInfo>? _cachedDevices = null;
        private static DateTime _devicesCacheTime = DateTime.MinValue;
        private static readonly object _devicesCacheLock = new object();
        
        private static Dictionary<int, List<VideoResolution>> _cachedResolutions = new Dictionary<int, List<VideoResolution>>();
        private static Dictionary<int, DateTime> _resolutionsCacheTime = new Dictionary<int, DateTime>();
        private static readonly object _resolutionsCacheLock = new object();
        
        private const int DEVICES_CACHE_SECONDS = 30; // Cache devices for 30 seconds
        private const int RESOLUTIONS_CACHE_SECONDS = 60; // Cache resolutions for 60 seconds

        [DllImport("ole32.dll", EntryPoint = "CoCreateInstance")]
        private static extern int CoCreateInstance(ref Guid rclsid, nint pUnkOuter, uint dwClsContext, ref Guid riid, out nint ppv);

        public event EventHandler<WebcamFrameEventArgs>? NewFrame;
        
        public int DeviceIndex => _deviceIndex;
        public bool SkipFramesIfBusy { get; set; } = true;

        public WebcamCapture(int deviceIndex)
        {
            _deviceIndex = deviceIndex;
        }

        public void SetResolution(int width, int height)
        {
            _frameWidth = width;
            _frameHeight = height;
        }
        
        /// <summary>
        /// Applies camera settings (brightness, contrast, exposure, focus, etc.)
        /// Call this after Start() to apply settings to the running camera
        /// </summary>
        public Dictionary<string, bool> ApplyCameraSettings(CameraSettings settings)
        {
            var results = new Dictionary<string, bool>();
            
            // The result is an empty dictionary when no open capture exists, so callers must treat
            // a missing key as "not attempted".
            if (_capture == null || !_capture.IsOpened())
                return results;
                
            if (settings == null || !settings.Enabled)
                return results;
            
            // Apply settings using TrySetProperty for better error handling
            // OpenCV property ranges may vary by camera, but typically:
            // - Brightness: 0-255 (or -100 to 100 for some cameras)
            // - Contrast: 0-255
            // - Saturation: 0-255
            // - Gain: 0-100 (or higher for some cameras)
            // - Exposure: -13 to 0 (log scale, or 0-200 for some cameras)
            // - Focus: 0-250 (or 0-255)
            
            results["Brightness"] = TrySetProperty(VideoCaptureProperties.Brightness, settings.Brightness);
            results["Contrast"] = TrySetProperty(VideoCaptureProperties.Contrast, settings.Contrast);
            results["Saturation"] = TrySetProperty(VideoCaptureProperties.Saturation, settings.Saturation);
            results["Gain"] = TrySetProperty(VideoCaptureProperties.Gain, settings.Gain);
            
            // Exposure: Try manual mode first if AutoExposure is disabled
            if (!settings.AutoExposure)
            {
                // Many cameras use different values for manual mode:
                // Some use 0, some use 0.25
                results["AutoExposure"] = TrySetProperty(VideoCaptureProperties.AutoExposure, 0);
                // Try multiple auto exposure values for manual mode
                if (!results["AutoExposure"])
                {
                    // TrySetProperty accepts a read-back within 1.0 of the request, so 0.25 is
                    // treated as confirmed whenever the driver reports anything from -0.75 to
                    // 1.25.
                    results["AutoExposure"] = TrySetProperty(VideoCaptureProperties.AutoExposure, 0.25);
                }
                
                // Now try to set exposure value
                results["Exposure"] = TrySetProperty(VideoCaptureProperties.Exposure, settings.Exposure);
            }
            else
            {
                // Enable auto exposure - try different values
                results["AutoExposure"] = TrySetProperty(VideoCaptureProperties.AutoExposure, 1);
                // The same fallback applies for auto mode, where some backends expect 0.75 instead
                // of 1. Because the minimum tolerance is 1.0, a read-back of 0 also counts as
                // success for the request of 1.
                if (!results["AutoExposure"])
                {
                    results["AutoExposure"] = TrySetProperty(VideoCaptureProperties.AutoExposure, 0.75);
                }
            }
            
            // Focus
            if (!settings.AutoFocus)
            {
                // Auto focus is switched off before Focus is written, in the same order as for
                // exposure.
                results["AutoFocus"] = TrySetProperty(VideoCaptureProperties.AutoFocus, 0);
                results["Focus"] = TrySetProperty(VideoCaptureProperties.Focus, settings.Focus);
            }
            else
            {
                results["AutoFocus"] = TrySetProperty(VideoCaptureProperties.AutoFocus, 1);
            }
            
            // White Balance
            if (!settings.AutoWhiteBalance)
            {
                results["AutoWhiteBalance"] = TrySetProperty(VideoCaptureProperties.AutoWB, 0);
                // WhiteBalanceTemperature is written to the WhiteBalanceBlueU property, and the
                // result is stored under the key "WhiteBalanceTemperature".
                results["WhiteBalanceTemperature"] = TrySetProperty(VideoCaptureProperties.WhiteBalanceBlueU, settings.WhiteBalanceTemperature);
            }
            else
            {
                results["AutoWhiteBalance"] = TrySetProperty(VideoCaptureProperties.AutoWB, 1);
            }
            
            return results;
        }
        
        /// <summary>
        /// Attempts to set a camera property and verifies it was applied (with tolerance for rounding)
        /// </summary>
        private bool TrySetProperty(VideoCaptureProperties property, double value)
        {
            try
            {
                if (_capture != null && _capture.IsOpened())
                {
                    bool setResult = _capture.Set(property, value);
                    if (setResult)
                    {
                        // Verify the value was actually set (with some tolerance)
                        double actualValue = _capture.Get(property);
                        // The tolerance is 10% of the requested value, but never less than 1.0.
                        // For example, a request of 200 accepts a read-back from 180 to 220, and a
                        // request of 5 accepts 4 to 6.
                        double tolerance = Math.Max(Math.Abs(value * 0.1), 1.0); // 10% tolerance or 1.0 minimum
                        // This returns false when Set succeeds but the driver clamps or ignores
                        // the value outside the tolerance, so a false entry does not always mean
                        // the property is unsupported.
                        return Math.Abs(actualValue - value) <= tolerance;
                    }
                }
            }
            catch (Exception)
            {
                // Property not supported or error occurred
            }
            
            // This is reached when the capture is closed, when Set returns false, or when the call
            // throws. The caller cannot tell these cases apart.
            return false;
        }
        
        /// <summary>
        /// Gets current camera settings to verify what's actually set
        /// </summary>
        public Dictionary<string, double> GetCurrentCameraSettings()
        {
            var settings = new Dictionary<string, double>();
            
            if (_capture == null || !_capture.IsOpened())
                return settings;
            
            try
            {
                settings["Brightness"] = _capture.Get(VideoCaptureProperties.Brightness);
                settings["Contrast"] = _capture.Get(VideoCaptureProperties.Contrast);
                settings["Saturation"] = _capture.Get(VideoCaptureProperties.Saturation);
                settings["Gain"] = _capture.Get(VideoCaptureProperties.Gain);
                settings["Exposure"] = _capture.Get(VideoCaptureProperties.Exposure);
                settings["AutoExposure"] = _capture.Get(VideoCaptureProperties.AutoExposure);
                settings["Focus"] = _capture.Get(VideoCaptureProperties.Focus);
                settings["AutoFocus"] = _capture.Get(VideoCaptureProperties.AutoFocus);
                settings["AutoWB"] = _capture.Get(VideoCaptureProperties.AutoWB);
                settings["WhiteBalance"] = _capture.Get(VideoCaptureProperties.WhiteBalanceBlueU);
            }
            catch (Exception)
            {
                // Error getting settings
            }
            
            return settings;
        }

        /// <summary>
        /// Captures a high-resolution snapshot using the highest resolution found for the device.
        /// A running capture is stopped during the snapshot and restarted afterwards.
        /// </summary>
        public Bitmap? CaptureHighResSnapshot(CameraSettings? cameraSettings = null)
        {
            // Save current state and settings
            bool wasRunning = _isRunning;
            int savedWidth = _frameWidth;
            int savedHeight = _frameHeight;
            
            try
            {
                // Stop current capture if running
                if (wasRunning)
                {
                    // The live capture is stopped before the snapshot because the device is opened
                    // again below with a separate VideoCapture.
                    Stop();
                    // This pause gives the driver time to release the device before it is
                    // reopened.
                    Thread.Sleep(300);
                }
                
                // Determine target resolution - Set() request, camera will provide best available
                var resolutions = GetResolutions(_deviceIndex, forceRefresh: false);
                // These defaults of 640x480 apply only when no resolution was set and the
                // resolution scan found nothing.
                int captureWidth = savedWidth > 0 ? savedWidth : 640;
                int captureHeight = savedHeight > 0 ? savedHeight : 480;
                
                if (resolutions.Count > 0)
                {
                    // Use the highest resolution available
                    var highRes = resolutions[resolutions.Count - 1];
                    captureWidth = highRes.Width;
                    captureHeight = highRes.Height;
                }
                
                // Create a fresh capture object with forced resolution
                using (var tempCapture = new VideoCapture(_deviceIndex, VideoCaptureAPIs.DSHOW))
                {
                    if (!tempCapture.IsOpened())
                    {
                        return null;
                    }
                    
                    // Set Preferred Resolution
                    tempCapture.Set(VideoCaptureProperties.FrameWidth, captureWidth);
                    tempCapture.Set(VideoCaptureProperties.FrameHeight, captureHeight);
                    
                    // Apply camera settings if provided
                    if (cameraSettings != null && cameraSettings.Enabled)
                    {
                        ApplyCameraSettingsToCapture(tempCapture, cameraSettings);
                    }
                    
                    // Allow the camera to adapt
                    using (var warmupFrame = new Mat())
                    {
                        // Six reads about 100 ms apart, roughly 0.6 s in total, let exposure and
                        // white balance settle before the kept frame is read.
                        for (int i = 0; i < 6; i++)
                        {
                            tempCapture.Read(warmupFrame);
                            Thread.Sleep(100);
                        }
                    }
                    
                    // Read the actual frame to see what the camera gave us
                    using (var frame = new Mat())
                    {
                        if (tempCapture.Read(frame) && !frame.Empty())
                        {
                            // Return the full resolution bitmap
                            // This ensures clarity and maintains aspect ratio based on what camera actually gave us
                            return OpenCvSharp.Extensions.BitmapConverter.ToBitmap(frame);
                        }
                    }
                }
                
                return null;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                // Restore original state
                if (wasRunning)
                {
                    _frameWidth = savedWidth;
                    _frameHeight = savedHeight;
                    // Start can throw if the device cannot be reopened. The bitmap already produced
                    // is still returned, and the live stream then stays stopped.
                    try { Start(cameraSettings); } catch (Exception) { }
                }
            }
        }
        
        /// <summary>
        /// Applies camera settings to a specific VideoCapture instance
        /// </summary>
        private void ApplyCameraSettingsToCapture(VideoCapture capture, CameraSettings settings)
        {
            if (capture == null || settings == null || !settings.Enabled)
                return;
                
            try
            {
                capture.Set(VideoCaptureProperties.Brightness, settings.Brightness);
                capture.Set(VideoCaptureProperties.Contrast, settings.Contrast);
                capture.Set(VideoCaptureProperties.Saturation, settings.Saturation);
                capture.Set(VideoCaptureProperties.Gain, settings.Gain);
                
                // Exposure: 0 = manual mode with value, 1 = auto mode
                if (!settings.AutoExposure)
                {
                    capture.Set(VideoCaptureProperties.AutoExposure, 0);
                    capture.Set(VideoCaptureProperties.Exposure, settings.Exposure);
                }
                else
                {
                    capture.Set(VideoCaptureProperties.AutoExposure, 1.0);
                }
                
                // Focus
                if (!settings.AutoFocus)
                {
                    // Manual mode: disable auto focus, then set focus value
                    capture.Set(VideoCaptureProperties.AutoFocus, 0);
                    capture.Set(VideoCaptureProperties.Focus, settings.Focus);
                }
                else
                {
                    capture.Set(VideoCaptureProperties.AutoFocus, 1);
                }
                
                // White Balance
                if (!settings.AutoWhiteBalance)
                {
                    capture.Set(VideoCaptureProperties.AutoWB, 0);
                    capture.Set(VideoCaptureProperties.WhiteBalanceBlueU, settings.WhiteBalanceTemperature);
                }
                else
                {
                    capture.Set(VideoCaptureProperties.AutoWB, 1);
                }
            }
            catch
            {
                // Ignore setting errors
            }
        }
        

        /// <summary>
        /// Captures a high-resolution snapshot using the preferred or highest available resolution.
        /// This method can be used without starting a live capture stream.
        /// </summary>
        public static Bitmap? CaptureHighResSnapshotStatic(int deviceIndex, CameraSettings? cameraSettings = null)
        {
            try
            {
                // Determine target resolution
                // If preferred resolution is saved in settings, use it exactly
                // Otherwise, use the highest resolution from supported list
                
                int captureWidth = 1920; // Default fallback
                int captureHeight = 1080; // Default fallback
                
                // A preferred size is used only when both dimensions are positive. Otherwise the
                // largest scanned resolution is used, and 1920x1080 is the fallback when the scan
                // is empty.
                if (cameraSettings != null && cameraSettings.PreferredWidth > 0 && cameraSettings.PreferredHeight > 0)
                {
                    captureWidth = cameraSettings.PreferredWidth;
                    captureHeight = cameraSettings.PreferredHeight;
                }
                else
                {
                    var resolutions = GetResolutions(deviceIndex, forceRefresh: false);
                    if (resolutions.Count > 0)
                    {
                        // List is sorted ascending, so the last entry is the highest resolution
                        var highRes = resolutions[resolutions.Count - 1];
                        captureWidth = highRes.Width;
                        captureHeight = highRes.Height;
                    }
                }
                
                // Create camera with high resolution settings
                using (var capture = new VideoCapture(deviceIndex, VideoCaptureAPIs.DSHOW))
                {
                    if (!capture.IsOpened())
                    {
                        return null;
                    }
                    
                    // CRITICAL: Set resolution BEFORE applying other settings or reading
                    // This ensures the camera starts with high resolution from the beginning
                    capture.Set(VideoCaptureProperties.FrameWidth, captureWidth);
                    capture.Set(VideoCaptureProperties.FrameHeight, captureHeight);
                    
                    // Read back the resolution
                    double setWidth = capture.Get(VideoCaptureProperties.FrameWidth);
                    double setHeight = capture.Get(VideoCaptureProperties.FrameHeight);
                    
                    // Apply camera settings if provided (after resolution is set)
                    if (cameraSettings != null && cameraSettings.Enabled)
                    {
                        // Use instance method through static context
                        using (var tempCamera = new WebcamCapture(deviceIndex))
                        {
                            tempCamera.ApplyCameraSettingsToCapture(capture, cameraSettings);
                        }
                    }
                    
                    // Take multiple warm-up frames to allow camera to adjust
                    // This also gives the camera time to stabilize at high resolution
                    using (var warmupFrame = new Mat())
                    {
                        // Read several frames to let camera adjust
                        for (int i = 0; i < 6; i++)
                        {
                            capture.Read(warmupFrame);
                            System.Threading.Thread.Sleep(100); // Give camera time between frames at high resolution
                        }
                    }
                    
                    // Now capture the actual high-resolution frame
                    using (var frame = new Mat())
                    {
                        if (capture.Read(frame) && !frame.Empty())
                        {
                            return OpenCvSharp.Extensions.BitmapConverter.ToBitmap(frame);
                        }
                    }
                    
                }
                
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void Start(CameraSettings? cameraSettings = null)
        {
            // A second Start is ignored while the stream is running. It does not apply new
            // settings or a new resolution.
            if (_isRunning)
                return;

            _capture = new VideoCapture(_deviceIndex, VideoCaptureAPIs.DSHOW);
            
            // The capture is disposed before the throw so that a failed open does not keep the
            // native handle.
            if (!_capture.IsOpened())
            {
                _capture.Dispose();
                _capture = null;
                throw new InvalidOperationException($"Kamera mit Index {_deviceIndex} konnte nicht geoeffnet werden.");
            }
            
            // Set resolution if specified
            if (_frameWidth > 0 && _frameHeight > 0)
            {
                _capture.Set(VideoCaptureProperties.FrameWidth, _frameWidth);
                _capture.Set(VideoCaptureProperties.FrameHeight, _frameHeight);
            }
            
            // Apply camera settings if provided
            if (cameraSettings != null && cameraSettings.Enabled)
            {
                // Settings are applied after the resolution request and before the loop starts,
                // because ApplyCameraSettings needs the open _capture.
                ApplyCameraSettings(cameraSettings);
            }
            
            _isRunning = true;
            _captureThread = new Thread(CaptureLoop)
            {
                IsBackground = true,
                Name = $"WebcamCapture_{_deviceIndex}"
            };
            _captureThread.Start();
        }

        /// <summary>
        /// This only clears the flag and does not wait or release the capture, so it is safe to
        /// call from a NewFrame handler on the capture thread. Stop must still be called to free
        /// the device.
        /// </summary>
        public void SignalToStop()
        {
            _isRunning = false;
        }

        public void Stop()
        {
            _isRunning = false;
            if (_captureThread != null && _captureThread.IsAlive)
            {
                // Join waits at most 1 s. If the loop is still inside Read after that, the capture
                // is released under it anyway, and the loop's catch absorbs the resulting error.
                _captureThread.Join(1000);
            }
            _capture?.Release();
            _capture?.Dispose();
            _capture = null;
        }

        private void CaptureLoop()
        {
            using (var frame = new Mat())
            {
                while (_isRunning)
                {
                    try
                    {
                        if (_capture == null || !_capture.IsOpened())
                            break;

                        if (_capture.Read(frame) && !frame.Empty())
                        {
                            // A new Bitmap is created for every frame and handed to the listeners.
                            // This loop never disposes it.
                            var bitmap = OpenCvSharp.Extensions.BitmapConverter.ToBitmap(frame);
                            OnNewFrame(new WebcamFrameEventArgs(bitmap));
                        }
                    }
                    catch (Exception)
                    {
                        // Error reading frame, continue
                    }
                    
                    // The 10 ms pause caps the loop at about 100 iterations per second, and it
                    // also runs after failed reads so that the loop does not spin.
                    Thread.Sleep(10); // ~100 FPS max
                }
            }
        }

        protected virtual void OnNewFrame(WebcamFrameEventArgs e)
        {
            // Handlers run synchronously on the capture thread, so a slow handler delays the next
            // Read.
            NewFrame?.Invoke(this, e);
        }

        public void Dispose()
        {
            Stop();
        }

        public static List<VideoDeviceInfo> GetVideoDevices(bool forceRefresh = false)
        {
            lock (_devicesCacheLock)
            {
                // Return cached data if still valid
                if (!forceRefresh && _cachedDevices != null)
                {
                    // This uses the local DateTime.Now, so a change to the clock can make the
                    // cache expire early or persist longer than 30 s.
                    var cacheAge = DateTime.Now - _devicesCacheTime;
                    if (cacheAge.TotalSeconds < DEVICES_CACHE_SECONDS)
                    {
                        // Return a copy to avoid external modifications
                        return new List<VideoDeviceInfo>(_cachedDevices);
                    }
                }

                // Scan for devices
                var devices = ScanVideoDevices();
                
                // Update cache
                _cachedDevices = devices;
                _devicesCacheTime = DateTime.Now;
                
                // Return a copy to avoid external modifications
                return new List<VideoDeviceInfo>(devices);
            }
        }

        public static void ClearDeviceCache()
        {
            lock (_devicesCacheLock)
            {
                _cachedDevices = null;
                _devicesCacheTime = DateTime.MinValue;
            }
            lock (_resolutionsCacheLock)
            {
                _cachedResolutions.Clear();
                _resolutionsCacheTime.Clear();
            }
        }

        private static List<VideoDeviceInfo> ScanVideoDevices()
        {
            var devices = new List<VideoDeviceInfo>();

            // Für OpenCV verwenden wir Indizes als Gerätepfad
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    using (var capture = new VideoCapture(i, VideoCaptureAPIs.DSHOW))
                    {
                        if (capture.IsOpened())
                        {
                            string name = $"Kamera {i}";
                            // The backend name is fetched but not used, so every device is named
                            // only by its index.
                            capture.GetBackendName();
                            
                            devices.Add(new VideoDeviceInfo
                            {
                                Index = i,
                                Name = name,
                                DevicePath = i.ToString()
                            });
                        }
                        else
                        {
                            break; // Keine weiteren Geräte gefunden
                        }
                    }
                }
                catch
                {
                    break;
                }
            }

            return devices;
        }

        public static List<VideoResolution> GetResolutions(int deviceIndex, bool forceRefresh = false)
        {
            lock (_resolutionsCacheLock)
            {
                // Return cached data if still valid
                if (!forceRefresh && _cachedResolutions.ContainsKey(deviceIndex) && _resolutionsCacheTime.ContainsKey(deviceIndex))
                {
                    var cacheAge = DateTime.Now - _resolutionsCacheTime[deviceIndex];
                    if (cacheAge.TotalSeconds < RESOLUTIONS_CACHE_SECONDS)
                    {
                        // Return a copy to avoid external modifications
                        return new List<VideoResolution>(_cachedResolutions[deviceIndex]);
                    }
                }

                // Scan for resolutions
                var resolutions = ScanResolutions(deviceIndex);
                
                // Update cache
                _cachedResolutions[deviceIndex] = resolutions;
                _resolutionsCacheTime[deviceIndex] = DateTime.Now;
                
                // Return a copy to avoid external modifications
                return new List<VideoResolution>(resolutions);
            }
        }

        private static List<VideoResolution> ScanResolutions(int deviceIndex)
        {
            var resolutions = new List<VideoResolution>();
            
            // Teste Standard-Auflösungen
            var testResolutions = new[]
            {
                (320, 240),
                (640, 480),
                (800, 600),
                (1024, 768),
                (1280, 720),
                (1280, 960),
                (1600, 1200),
                (1920, 1080),
                (2560, 1440),
                (3840, 2160)
            };

            try
            {
                // Erstelle ein temporäres Capture-Objekt nur für die Auflösungsabfrage
                // (kein Konflikt mit _capture, da wir ein lokales Objekt verwenden)
                using (var capture = new VideoCapture(deviceIndex, VideoCaptureAPIs.DSHOW))
                {
                    if (!capture.IsOpened())
                        return resolutions;

                    // Versuche die aktuelle Auflösung zu holen
                    int currentWidth = (int)capture.Get(VideoCaptureProperties.FrameWidth);
                    int currentHeight = (int)capture.Get(VideoCaptureProperties.FrameHeight);
                    int currentFps = (int)capture.Get(VideoCaptureProperties.Fps);
                    // A reported FPS of 0 or less is recorded as 30, so FrameRate is not always a
                    // measured value.
                    if (currentFps <= 0) currentFps = 30;

                    if (currentWidth > 0 && currentHeight > 0)
                    {
                        resolutions.Add(new VideoResolution
                        {
                            Width = currentWidth,
                            Height = currentHeight,
                            FrameRate = currentFps
                        });
                    }

                    // Teste andere Auflösungen
                    foreach (var (width, height) in testResolutions)
                    {
                        // Überspringe, wenn bereits hinzugefügt
                        if (width == currentWidth && height == currentHeight)
                            continue;

                        // Each requested size may be snapped to the nearest supported mode.
                        // Whatever the camera reports back is recorded, with duplicates dropped.
                        capture.Set(VideoCaptureProperties.FrameWidth, width);
                        capture.Set(VideoCaptureProperties.FrameHeight, height);

                        int actualWidth = (int)capture.Get(VideoCaptureProperties.FrameWidth);
                        int actualHeight = (int)capture.Get(VideoCaptureProperties.FrameHeight);

                        int fps = (int)capture.Get(VideoCaptureProperties.Fps);
                        if (fps <= 0) fps = 30;

                        // Only add if we actually got a resolution (even if different from requested)
                        // This allows discovery of what the camera can actually do
                        if (actualWidth > 0 && actualHeight > 0)
                        {
                            // Check if this resolution is already in the list
                            if (!resolutions.Exists(r => r.Width == actualWidth && r.Height == actualHeight))
                            {
                                resolutions.Add(new VideoResolution
                                {
                                    Width = actualWidth,
                                    Height = actualHeight,
                                    FrameRate = fps
                                });
                            }
                        }
                    }
                }
            }
            catch
            {
                // Fehler beim Auflösungstest
            }

            // Sortiere nach Auflösung (aufsteigend)
            resolutions.Sort((a, b) => 
            {
                // The product stays within int range for the tested sizes. For example, 3840 times
                // 2160 is 8,294,400.
                int aSize = a.Width * a.Height;
                int bSize = b.Width * b.Height;
                return aSize.CompareTo(bSize);
            });

            return resolutions;
        }
    }
}
