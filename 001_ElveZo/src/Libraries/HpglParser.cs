using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ElveZo.Libraries
{
    /// <summary>
    /// Utility class for parsing HPGL files and extracting geometric information.
    /// Used for HPGL preview rendering and position detection.
    /// </summary>
    public static class HpglParser
    {
        #region Constants

        /// <summary>
        /// HPGL coordinates are typically in units of 1/1016 inch.
        /// </summary>
        private const float HpglUnitsPerInch = 1016f;

        /// <summary>
        /// Millimeters per inch conversion factor.
        /// </summary>
        private const float MmPerInch = 25.4f;

        /// <summary>
        /// Standard HPGL resolution: 1 unit = 0.025mm (for most HPGL devices).
        /// </summary>
        private const float HpglUnitsToMm = 0.025f;

        /// <summary>
        /// Primera BravaLabel uses a specific scaling factor.
        /// This factor was calibrated to match the visual output.
        /// </summary>
        private const float HpglToPrimeraFactor = 0.984252f;

        /// <summary>
        /// Primera units per millimeter (from c_Primera.bas).
        /// </summary>
        private const float PrimeraUnitsPerMm = 39.37008f;

        #endregion

        #region Regex Patterns (Cached for Performance)

        /// <summary>
        /// Cached regex for Pen Up commands (PU x,y;).
        /// </summary>
        private static readonly Regex PenUpPattern = new Regex(
            @"PU\s*(-?\d+)[,\s]+(-?\d+)",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Cached regex for Pen Down commands (PD x,y;).
        /// </summary>
        private static readonly Regex PenDownPattern = new Regex(
            @"PD\s*(-?\d+)[,\s]+(-?\d+)",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Cached regex for Plot Absolute commands (PA x,y;).
        /// </summary>
        private static readonly Regex PlotAbsPattern = new Regex(
            @"PA\s*(-?\d+)[,\s]+(-?\d+)",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Cached regex for Circle/Ellipse commands (CI r;).
        /// </summary>
        private static readonly Regex CirclePattern = new Regex(
            @"CI\s*(\d+)",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        #endregion

        #region Public Methods

        /// <summary>
        /// Calculates the bounding box of HPGL path data.
        /// </summary>
        /// <param name="hpglPath">Path to the HPGL file.</param>
        /// <returns>Bounding box in mm, or empty rectangle if parsing fails.</returns>
        public static RectangleF GetBoundingBox(string hpglPath)
        {
            // A missing or empty path yields RectangleF.Empty rather than an exception, so callers
            // must treat a zero-size result as "no data".
            if (string.IsNullOrEmpty(hpglPath) || !File.Exists(hpglPath))
            {
                return RectangleF.Empty;
            }

            try
            {
                var content = File.ReadAllText(hpglPath);
                
                // Seeded with the opposite extremes so the first parsed point sets all four
                // bounds; the found flag guards against returning these sentinels.
                var minX = float.MaxValue;
                var minY = float.MaxValue;
                var maxX = float.MinValue;
                var maxY = float.MinValue;
                var found = false;

                // Parse all PU (pen up) commands
                var matches = PenUpPattern.Matches(content);

                // PU, PD and PA points all widen the box, so pen-up travel moves count toward the
                // size even when nothing is cut there.
                foreach (Match m in matches)
                {
                    UpdateBounds(m, ref minX, ref minY, ref maxX, ref maxY, ref found);
                }

                // Parse all PD (pen down) commands
                matches = PenDownPattern.Matches(content);
                foreach (Match m in matches)
                {
                    UpdateBounds(m, ref minX, ref minY, ref maxX, ref maxY, ref found);
                }

                // Parse all PA (plot absolute) commands
                matches = PlotAbsPattern.Matches(content);
                foreach (Match m in matches)
                {
                    UpdateBounds(m, ref minX, ref minY, ref maxX, ref maxY, ref found);
                }

                // A file with no parsable coordinates would leave min above max and give a
                // negative size, so it is reported as empty instead.
                if (!found)
                {
                    return RectangleF.Empty;
                }

                // Convert from HPGL units to mm
                // HPGL units: 1016 per inch = ~40 units per mm
                // Using 0.025mm per HPGL unit (1016 units per inch)
                var widthMm = (maxX - minX) * HpglUnitsToMm;
                // Example: X from 400 to 4400 units gives (4400 - 400) * 0.025 = 100 mm width.
                var heightMm = (maxY - minY) * HpglUnitsToMm;

                // Origin is always (0,0); only width and height carry information, since the
                // offset of the drawing is discarded.
                return new RectangleF(0, 0, widthMm, heightMm);
            }
            catch (Exception)
            {
                // Any read or parse failure is folded into the same empty result as "no data".
                return RectangleF.Empty;
            }
        }

        private static void UpdateBounds(Match m, ref float minX, ref float minY, ref float maxX, ref float maxY, ref bool found)
        {
            // Values are parsed with the current culture; the regex captures only optional minus
            // and digits, so group separators do not occur.
            if (m.Success && m.Groups.Count >= 3 &&
                float.TryParse(m.Groups[1].Value, out var x) &&
                float.TryParse(m.Groups[2].Value, out var y))
            {
                minX = Math.Min(minX, x);
                minY = Math.Min(minY, y);
                maxX = Math.Max(maxX, x);
                maxY = Math.Max(maxY, y);
                found = true;
            }
        }

        /// <summary>
        /// Scales HPGL coordinates for printing.
        /// </summary>
        /// <param name="content">HPGL content string.</param>
        /// <param name="scale">Scale factor (1.0 = no change).</param>
        /// <returns>Scaled HPGL content.</returns>
        public static string ScaleHpgl(string content, float scale)
        {
            // Null or empty content is passed through unchanged rather than replaced with an empty
            // string.
            if (string.IsNullOrEmpty(content)) return content;
            // Scales within 0.001 of 1 return the input untouched, avoiding rounding drift and
            // needless rewriting.
            if (Math.Abs(scale - 1.0f) < 0.001f) return content;

            try
            {
                // Each pass rewrites only the first coordinate pair after a command; further pairs
                // in the same command are left unscaled.
                var result = content;
                result = ScaleMatches(result, PenUpPattern, scale, "PU");
                result = ScaleMatches(result, PenDownPattern, scale, "PD");
                result = ScaleMatches(result, PlotAbsPattern, scale, "PA");
                // CI radius is scaled by the same factor so circles stay consistent with the
                // scaled line work.
                result = ScaleCircles(result, CirclePattern, scale);
                return result;
            }
            catch (Exception)
            {
                return content;
            }
        }

        private static string ScaleMatches(string content, Regex pattern, float scale, string cmd)
        {
            return pattern.Replace(content, match =>
            {
                // The patterns always define two groups, so this check only protects against a
                // pattern with fewer groups being passed in.
                if (match.Groups.Count < 3) return match.Value;

                // Parsed as int here, unlike the float parsing in the bounds code; a value outside
                // the int range keeps the original text.
                if (int.TryParse(match.Groups[1].Value, out int x) &&
                    int.TryParse(match.Groups[2].Value, out var y))
                {
                    // Example: 1000 * 0.5 = 500; 333 * 0.5 = 166.5 rounds to banker's-even 166
                    // with Math.Round's default mode.
                    var scaledX = (int)Math.Round(x * scale);
                    var scaledY = (int)Math.Round(y * scale);
                    // "PU100,200;" -> check separator
                    // Standard is "PU100,200;" or "PU100 200;"
                    var separator = match.Value.Contains(',') ? "," : " ";
                    // The rebuilt text drops any whitespace between the command and the first
                    // number and keeps only the separator style.
                    return $"{cmd}{scaledX}{separator}{scaledY}";
                }
                return match.Value;
            });
        }

        private static string ScaleCircles(string content, Regex pattern, float scale)
        {
            return pattern.Replace(content, match =>
            {
                if (match.Groups.Count < 2) return match.Value;
                // Only the radius is matched; an optional chord-angle argument after it is left as
                // it was.
                if (int.TryParse(match.Groups[1].Value, out int r))
                {
                    var scaledR = (int)Math.Round(r * scale);
                    return $"CI{scaledR}";
                }
                return match.Value;
            });
        }

        /// <summary>
        /// Converts HPGL file content to vector path data.
        /// </summary>
        /// <param name="hpglPath">Path to the HPGL file.</param>
        /// <returns>Path geometry in mm, or null if parsing fails.</returns>
        public static PathGeometry ConvertToPathGeometry(string hpglPath)
        {
            // Returns null, not an empty geometry, for a missing file or any parse failure, so
            // callers must null-check.
            if (string.IsNullOrEmpty(hpglPath) || !File.Exists(hpglPath))
            {
                return null;
            }

            try
            {
                var content = File.ReadAllText(hpglPath);
                var geometry = new PathGeometry();
                var figure = new PathFigure();

                // Only PU and PD points set the origin; PA commands are neither measured nor drawn
                // here.
                var minX = float.MaxValue;
                var minY = float.MaxValue;
                var maxX = float.MinValue;
                var maxY = float.MinValue;
                
                foreach (Match m in PenUpPattern.Matches(content))
                    UpdateBoundsForPath(m, ref minX, ref minY, ref maxX, ref maxY);
                
                foreach (Match m in PenDownPattern.Matches(content))
                    UpdateBoundsForPath(m, ref minX, ref minY, ref maxX, ref maxY);
                
                // Pass 2: Build geometry - Normalize coordinates relative to origin (minX, minY)
                bool penDown = false;
                // Before any PU, the first figure starts at (0,0), the normalised minimum corner.
                float curX = 0, curY = 0;
                
                // Process commands in the order they appear in the file
                var commands = new List<(string Type, float X, float Y, int Index)>();

                // Matches are gathered per command type, so they are merged and sorted by text
                // position to restore file order.
                foreach (Match m in PenUpPattern.Matches(content))
                {
                    if (m.Success && float.TryParse(m.Groups[1].Value, out var x) && float.TryParse(m.Groups[2].Value, out var y))
                        commands.Add(("PU", x, y, m.Index));
                }
                foreach (Match m in PenDownPattern.Matches(content))
                {
                    if (m.Success && float.TryParse(m.Groups[1].Value, out var x) && float.TryParse(m.Groups[2].Value, out var y))
                        commands.Add(("PD", x, y, m.Index));
                }
                
                // Sorting by match index is needed; without it all PU moves would be processed
                // before all PD lines and the outlines would be wrong.
                commands.Sort((a, b) => a.Index.CompareTo(b.Index));
                
                foreach (var cmd in commands)
                {
                    // Normalize: subtract min and convert units
                    var absX = (cmd.X - minX) * HpglUnitsToMm;
                    // Y is kept as in HPGL and mapped straight to WPF, where Y grows downward, so
                    // the preview appears mirrored vertically relative to plotter Y.
                    var absY = (cmd.Y - minY) * HpglUnitsToMm;
                    
                    if (cmd.Type == "PU")
                    {
                        // A pen-up after drawing closes the current figure so the move is not
                        // drawn as a stroke.
                        if (penDown && figure.Segments.Count > 0)
                        {
                            geometry.Figures.Add(figure);
                            figure = new PathFigure();
                        }
                        penDown = false;
                        curX = absX;
                        curY = absY;
                        // Repeated PU moves just overwrite the start point; only the last one
                        // before drawing matters.
                        figure.StartPoint = new System.Windows.Point(absX, absY);
                    }
                    else if (cmd.Type == "PD")
                    {
                        if (!penDown)
                        {
                            // Keeps the start point from the preceding PU; a figure that already
                            // has segments continues from where it is.
                            if (figure.Segments.Count == 0)
                                figure.StartPoint = new System.Windows.Point(curX, curY);
                            penDown = true;
                        }
                        
                        figure.Segments.Add(new LineSegment(new System.Windows.Point(absX, absY), true));
                        curX = absX;
                        curY = absY;
                    }
                }

                // The last figure is added only if it holds at least one line; a trailing bare PU
                // adds nothing.
                if (figure.Segments.Count > 0)
                {
                    geometry.Figures.Add(figure);
                }

                return geometry;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static void UpdateBoundsForPath(Match m, ref float minX, ref float minY, ref float maxX, ref float maxY)
        {
            if (m.Success && m.Groups.Count >= 3 &&
                float.TryParse(m.Groups[1].Value, out var x) &&
                float.TryParse(m.Groups[2].Value, out var y))
            {
                minX = Math.Min(minX, x);
                minY = Math.Min(minY, y);
                maxX = Math.Max(maxX, x);
                maxY = Math.Max(maxY, y);
            }
        }

        /// <summary>
        /// Prepares HPGL content for Primera BravaLabel printer.
        /// Uses Normalize-then-Scale approach to preserve vertically-centered content.
        /// Based on c_Primera.bas transformation: HPGL * 0.984252 + pixel_offset
        /// </summary>
        /// <param name="hpglContent">The HPGL content to prepare.</param>
        /// <param name="locationMm">Printer location offset in mm.</param>
        /// <param name="scaleFactor">Scale factor (currently not applied).</param>
        /// <returns>Prepared HPGL content string.</returns>
        public static string PrepareForPrimera(string hpglContent, PointF locationMm, float scaleFactor = 1.0f)
        {
            // Empty input gives an empty string, while input with no parsable PU/PD pairs gives
            // the bare "IN;EX;" frame.
            if (string.IsNullOrEmpty(hpglContent))
            {
                return string.Empty;
            }

            // Regex for PU;PD; path commands
            var pathPattern = new Regex(@"(PU|PD)\s*(-?\d+)[\s,]+(-?\d+)\s*;", RegexOptions.IgnoreCase);
            // Only PU/PD pairs followed by ';' are kept; every other command in the input is
            // dropped from the output.
            var matches = pathPattern.Matches(hpglContent);
            
            // The scaleFactor argument is never read; the fixed Primera factor is used instead.
            if (matches.Count == 0) return "IN;EX;";

            // 1. Find Bounding Box of the Normalized HPGL content
            float minX = float.MaxValue, minY = float.MaxValue;
            // Only the minimum is needed, because the content is shifted so its lowest corner
            // lands at the origin before scaling.
            foreach (Match m in matches)
            {
                if (float.TryParse(m.Groups[2].Value, out float x) && float.TryParse(m.Groups[3].Value, out float y))
                {
                    minX = Math.Min(minX, x);
                    minY = Math.Min(minY, y);
                }
            }
            
            // 2. Prepare Transformation
            // Calculate offset to normalize content to (0,0) BEFORE scaling
            // This ensures that scaling (e.g. 0.98) is applied relative to the content's origin,
            // preserving its relative position/alignment (Top/Center/Bottom) on the label.
            float offsetX = -minX;
            // Shifting before multiplying keeps the content's size scaled but its origin
            // unaffected by the factor.
            float offsetY = -minY;

            // Location offset in Primera units (from c_Primera.bas: * 39.37008)
            float primeraOffsetX = locationMm.X * PrimeraUnitsPerMm;
            // Example: a location of 2 mm gives 2 * 39.37008 = about 78.74 units, added after
            // scaling so the offset itself is not shrunk.
            float primeraOffsetY = locationMm.Y * PrimeraUnitsPerMm;

            var sb = new StringBuilder();
            
            // 3. Reconstruct Path
            sb.Append("IN;");
            foreach (Match m in matches)
            {
                // The command is upper-cased so lowercase input still yields valid output.
                string cmd = m.Groups[1].Value.ToUpper();
                if (float.TryParse(m.Groups[2].Value, out float x) && float.TryParse(m.Groups[3].Value, out float y))
                {
                    // Normalize (shift to 0,0) AND Scale
                    // Since offsets are applied inside multiplication, distances are scaled correctly
                    int finalX = (int)Math.Round((x + offsetX) * HpglToPrimeraFactor + primeraOffsetX);
                    // Example: y = 1100 with minY = 100 and no location: (1000 * 0.984252) rounds
                    // to 984.
                    int finalY = (int)Math.Round((y + offsetY) * HpglToPrimeraFactor + primeraOffsetY);
                    
                    sb.Append($"{cmd}{finalX},{finalY};");
                }
            }
            
            // Reset position
            sb.Append("PU0,0;");
            
            // Output always begins with "IN;" and ends with a pen-up to 0,0 followed by "EX;".
            sb.Append("EX;");

            return sb.ToString();
        }

        /// <summary>
        /// Prepares HPGL content for Primera BravaLabel printer (simple version).
        /// </summary>
        /// <param name="hpglContent">The HPGL content to prepare.</param>
        /// <returns>Prepared HPGL content string.</returns>
        public static string PrepareForPrinter(string hpglContent)
        {
            // Uses no location offset; the scale argument has no effect either way.
            return PrepareForPrimera(hpglContent, PointF.Empty, 1.0f);
        }

        /// <summary>
        /// Creates a complete Primera 16-byte header with height and width.
        /// </summary>
        /// <param name="widthInches">Label width in inches.</param>
        /// <param name="heightInches">Label height in inches.</param>
        /// <returns>16-byte Primera header.</returns>
        public static byte[] CreatePrimeraHeader(float widthInches, float heightInches)
        {
            byte[] header = new byte[16];
            
            // Fixed header bytes
            header[0] = 0x1B; // ESC
            header[1] = 0x2A; // '*'
            header[2] = 0x12; // DC2
            header[3] = 0x0C; // FF
            header[4] = 0x40; // '@'
            
            // Height in 1/100 inch (high byte, low byte)
            ushort height = (ushort)(heightInches * 100);
            // Values are stored big-endian: high byte first, then low byte.
            header[5] = (byte)(height >> 8);
            header[6] = (byte)(height & 0xFF);
            
            // Width in 1/100 inch (high byte, low byte)
            ushort width = (ushort)(widthInches * 100);
            header[7] = (byte)(width >> 8);
            header[8] = (byte)(width & 0xFF);
            
            // Unused bytes 9-14 are always zero
            header[9] = 0x00;
            header[10] = 0x00;
            header[11] = 0x00;
            header[12] = 0x00;
            header[13] = 0x00;
            header[14] = 0x00;
            
            // Simple checksum calculation (VB.NET bChkSum method)
            byte checksum = 0;
            // The checksum is the byte sum of the first 15 bytes, wrapping modulo 256 through byte
            // overflow.
            for (int i = 0; i < 15; i++)
            {
                checksum += header[i];
            }
            // The header is always exactly 16 bytes with the checksum last.
            header[15] = checksum;
            
            return header;
        }

        /// <summary>
        /// Creates complete Primera print job data (header + HPGL).
        /// </summary>
        /// <param name="hpglContent">HPGL commands.</param>
        /// <param name="widthInches">Label width in inches.</param>
        /// <param name="heightInches">Label height in inches.</param>
        /// <param name="locationMm">Printer location offset in mm.</param>
        /// <returns>Complete print job data.</returns>
        public static byte[] CreatePrimeraCutJob(string hpglContent, float widthInches, float heightInches,
                                                  PointF locationMm)
        {
            byte[] header = CreatePrimeraHeader(widthInches, heightInches);
            
            string preparedHpgl = PrepareForPrimera(hpglContent, locationMm, 1.0f);
            
            // Simple ASCII conversion without any encoding artifacts
            byte[] hpglBytes = System.Text.Encoding.ASCII.GetBytes(preparedHpgl);
            
            // Create minimal print data (only header + HPGL)
            byte[] result = new byte[header.Length + hpglBytes.Length];
            // The job is the 16-byte header immediately followed by the HPGL text, with no
            // separator or terminator.
            Array.Copy(header, 0, result, 0, header.Length);
            Array.Copy(hpglBytes, 0, result, header.Length, hpglBytes.Length);
            
            return result;
        }

        /// <summary>
        /// Creates complete Primera print job data (simple version without location offset).
        /// </summary>
        /// <param name="hpglContent">HPGL commands.</param>
        /// <param name="widthInches">Label width in inches.</param>
        /// <param name="heightInches">Label height in inches.</param>
        /// <returns>Complete print job data.</returns>
        public static byte[] CreatePrimeraCutJob(string hpglContent, float widthInches, float heightInches)
        {
            // Forwards with PointF.Empty, so the content is placed at the origin with no location
            // offset.
            return CreatePrimeraCutJob(hpglContent, widthInches, heightInches, PointF.Empty);
        }

        #endregion
    }
}
