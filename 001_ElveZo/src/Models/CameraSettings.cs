/*
 * Holds one camera's capture settings (brightness, contrast, saturation, exposure, gain, focus,
 * white balance, preferred resolution and device index) together with switches for enabling,
 * mirroring and software colour adjustment. Every value is a plain int, bool or float property
 * with a default. Reset writes back the same values the property initializers set, and Clone
 * copies every property into a new instance, so a caller can edit a copy and then discard it. A
 * new property has to be added to its initializer, to Reset and to Clone, or it keeps its old
 * value after Reset or falls back to its default in clones.
 */
namespace ElveZo.Models
{
    public class CameraSettings
    {
        public int Brightness { get; set; } = 128;
        public int Contrast { get; set; } = 128;
        public int Saturation { get; set; } = 128;
        public int Exposure { get; set; } = -6;
        public bool AutoExposure { get; set; } = true;
        public int Gain { get; set; } = 0;
        public int Focus { get; set; } = 0;
        public bool AutoFocus { get; set; } = true;
        public int WhiteBalanceTemperature { get; set; } = 4500;
        public bool AutoWhiteBalance { get; set; } = true;
        public int PreferredWidth { get; set; } = 0;
        public int PreferredHeight { get; set; } = 0;
        public bool UseHighResolutionPreview { get; set; } = false;
        /// <summary>
        /// The device index, like the other numeric values here, is stored as given with no range
        /// check.
        /// </summary>
        public int CameraIndex { get; set; } = 0;
        /// <summary>
        /// Whether the camera is enabled.
        /// </summary>
        public bool Enabled { get; set; } = false;
        /// <summary>
        /// If true, the camera preview will be mirrored (horizontally flipped).
        /// </summary>
        public bool MirrorPreview { get; set; } = false;

        /// <summary>
        /// Software Color Enhancement settings (applied after frame capture)
        /// </summary>
        public bool SoftwareEnhancementEnabled { get; set; } = false;

        /// <summary>
        /// Software brightness adjustment
        /// </summary>
        public float SoftwareBrightness { get; set; } = 0f;

        /// <summary>
        /// Software contrast adjustment
        /// </summary>
        public float SoftwareContrast { get; set; } = 0f;

        /// <summary>
        /// Software saturation adjustment
        /// </summary>
        public float SoftwareSaturation { get; set; } = 0f;

        /// <summary>
        /// Restores each of the 20 properties in place to its initializer value, so every holder of
        /// this instance sees the defaults without getting a new object.
        /// </summary>
        public void Reset()
        {
            Brightness = 128;
            Contrast = 128;
            Saturation = 128;
            Exposure = -6;
            AutoExposure = true;
            Gain = 0;
            Focus = 0;
            AutoFocus = true;
            WhiteBalanceTemperature = 4500;
            AutoWhiteBalance = true;
            PreferredWidth = 0;
            PreferredHeight = 0;
            UseHighResolutionPreview = false;
            CameraIndex = 0;
            Enabled = false;
            SoftwareEnhancementEnabled = false;
            SoftwareBrightness = 0f;
            SoftwareContrast = 0f;
            SoftwareSaturation = 0f;
            MirrorPreview = false;
        }

        /// <summary>
        /// Every property is an int, bool or float, so this member-wise copy shares no state with
        /// the original, and later changes to either one stay separate.
        /// </summary>
        public CameraSettings Clone()
        {
            return new CameraSettings
            {
                Brightness = this.Brightness,
                Contrast = this.Contrast,
                Saturation = this.Saturation,
                Exposure = this.Exposure,
                AutoExposure = this.AutoExposure,
                Gain = this.Gain,
                Focus = this.Focus,
                AutoFocus = this.AutoFocus,
                WhiteBalanceTemperature = this.WhiteBalanceTemperature,
                AutoWhiteBalance = this.AutoWhiteBalance,
                PreferredWidth = this.PreferredWidth,
                PreferredHeight = this.PreferredHeight,
                UseHighResolutionPreview = this.UseHighResolutionPreview,
                CameraIndex = this.CameraIndex,
                Enabled = this.Enabled,
                SoftwareEnhancementEnabled = this.SoftwareEnhancementEnabled,
                SoftwareBrightness = this.SoftwareBrightness,
                SoftwareContrast = this.SoftwareContrast,
                SoftwareSaturation = this.SoftwareSaturation,
                MirrorPreview = this.MirrorPreview
            };
        }
    }
}
