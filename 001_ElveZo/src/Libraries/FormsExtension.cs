using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DrawingPixelFormat = System.Drawing.Imaging.PixelFormat;
using MediaPixelFormat = System.Windows.Media.PixelFormat;
using PixelFormats = System.Windows.Media.PixelFormats;

namespace ElveZo.Libraries
{
    /// <summary>
    /// Erweiterungen für Windows Forms: Validierungsregeln mit Fehleranzeige, Thread-Wechsel und Skalierung.
    /// </summary>
    public static class FormsExtension
    {
        private class ValidationRule
        {
            public Control Control;
            public Func<bool> IsValid;
            public string Message;
            public bool Failing;
        }

        private static readonly List<ValidationRule> _rules = new List<ValidationRule>();
        private static readonly ErrorProvider _errorProvider = new ErrorProvider() { BlinkStyle = ErrorBlinkStyle.NeverBlink };

        /// <summary>
        /// Registriert eine Regel: bei jeder Validierung des Controls wird sie geprüft und die Meldung am Control
        /// angezeigt, solange sie verletzt ist. Die Regel gilt, bis das Control verworfen wird.
        /// </summary>
        public static void AddValidation(this Control control, Func<bool> isValid, string message)
        {
            var rule = new ValidationRule() { Control = control, IsValid = isValid, Message = message };
            lock (_rules)
            {
                _rules.Add(rule);
            }

            control.Validating += (s, e) =>
            {
                rule.Failing = !rule.IsValid();
                _errorProvider.SetError(control, string.Join(Environment.NewLine, GetErrors(x => x.Control == control)));
            };
            control.Disposed += (s, e) =>
            {
                lock (_rules)
                {
                    _rules.Remove(rule);
                }
            };
        }

        /// <summary>
        /// Regeln, die bei der letzten Validierung verletzt waren und es noch sind: eine Regel, die inzwischen gilt
        /// (etwa an einem deaktivierten Control, das nicht mehr validiert wird), zählt nicht mehr.
        /// </summary>
        private static List<string> GetErrors(Func<ValidationRule, bool> filter)
        {
            lock (_rules)
            {
                return _rules.Where(x => x.Failing && !x.Control.IsDisposed && filter(x) && !x.IsValid()).Select(x => x.Message).ToList();
            }
        }

        /// <summary>
        /// Die Meldungen aller Regeln, die bei der letzten Validierung verletzt waren und es noch sind.
        /// </summary>
        public static List<string> GetAllErrors()
        {
            return GetErrors(x => true);
        }

        public static List<string> GetChildErrors(this Control control)
        {
            return GetErrors(x => x.Control == control || control.Contains(x.Control));
        }

        public static void InvokeIfRequired(this Control control, Action action)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Skalierung der Anzeige (DPI / 96).
        /// </summary>
        public static float GetScalingFactor()
        {
            using (var g = Graphics.FromHwnd(IntPtr.Zero))
            {
                return g.DpiX / 96f;
            }
        }

        public static MediaPixelFormat Convert(this DrawingPixelFormat format)
        {
            switch (format)
            {
                case DrawingPixelFormat.Format1bppIndexed: return PixelFormats.Indexed1;
                case DrawingPixelFormat.Format4bppIndexed: return PixelFormats.Indexed4;
                case DrawingPixelFormat.Format8bppIndexed: return PixelFormats.Indexed8;
                case DrawingPixelFormat.Format16bppGrayScale: return PixelFormats.Gray16;
                case DrawingPixelFormat.Format16bppRgb555: return PixelFormats.Bgr555;
                case DrawingPixelFormat.Format16bppRgb565: return PixelFormats.Bgr565;
                case DrawingPixelFormat.Format24bppRgb: return PixelFormats.Bgr24;
                case DrawingPixelFormat.Format32bppRgb: return PixelFormats.Bgr32;
                case DrawingPixelFormat.Format32bppPArgb: return PixelFormats.Pbgra32;
                case DrawingPixelFormat.Format48bppRgb: return PixelFormats.Rgb48;
                case DrawingPixelFormat.Format64bppArgb: return PixelFormats.Rgba64;
                case DrawingPixelFormat.Format64bppPArgb: return PixelFormats.Prgba64;
                default: return PixelFormats.Bgra32;
            }
        }
    }
}
