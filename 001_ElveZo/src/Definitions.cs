/*
 * Holds shared enums and constants: background and configuration modes, loading-screen and preview
 * kinds, relative text orientation, software identifiers and one struct laid out for native
 * interop.
 */
using System.Runtime.InteropServices;

#pragma warning disable
#nullable disable

namespace ElveZo {
    public enum BackgroundModus {
        Bild = 0,
        Film = 1,
    }

    public static class ElveZoDefinitions {
        public const int SOFTWARE_ID = 3;
        public const string SOFTWARE_NAME = "ElveZo-License";
    }

    public enum KonfigurationsModus {
        Anzeige = 0,
        Drucken = 1,
    }

    /// <summary>
    /// Sequential layout keeps cbSize before dwTime, as in the Win32 LASTINPUTINFO struct; cbSize
    /// must hold the struct size, 8 bytes, before the struct is passed to GetLastInputInfo.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct LASTINPUTINFO {
        public uint cbSize;
        public uint dwTime;
    }

    public enum LoadingScreenType {
        None = 0,
        Animation = 1,
        Movie_Image = 2,
    }

    public enum PreviewModes {
        Preview = 0,
        Approve = 1,
    }

    public enum RelativeTextOrientation {
        Top = 0,
        Middle = 1,
        Bottom = 2,
    }
}
