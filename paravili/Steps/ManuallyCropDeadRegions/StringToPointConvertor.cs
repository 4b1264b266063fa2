/*
 * Parses semicolon-separated x,y pairs into points, in order; for example "12,20; 4,2;" gives
 * (12,20) and (4,2), and the blank part after the last semicolon is skipped.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace paravili.Steps.ManuallyCropDeadRegions
{
    /// <summary>
    /// Converts a text like "12,20; 4,2" into points; empty parts are skipped.
    /// </summary>
    public class StringToPointConvertor
    {
        public Point[] ConvertFromString(string text)
        {
            var points = new List<Point>();
            // Null or empty text gives an empty array, not an error.
            if (string.IsNullOrEmpty(text))
                return points.ToArray();
            foreach (var part in text.Split(';'))
            {
                if (part.Trim().Length == 0)
                    continue;
                var coordinates = part.Split(',');
                // A part such as "5" or "1,2,3" throws rather than being skipped.
                if (coordinates.Length != 2)
                    throw new FormatException("'" + part + "' is not a point of the form x,y.");
                points.Add(new Point(ParseCoordinate(coordinates[0]), ParseCoordinate(coordinates[1])));
            }
            return points.ToArray();
        }

        private static int ParseCoordinate(string text)
        {
            // Uses the invariant culture and allows a leading sign; a non-number throws
            // FormatException.
            return int.Parse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }
    }
}
