using System;
using System.Linq;
using System.Windows;

namespace ZensaRix.Utils
{
    public class WpfUnits
    {
        /// <summary>
        /// 25.4 mm per inch and 96 WPF units per inch, so 1 mm is about 3.78 units and 10 mm is
        /// about 37.8 units.
        /// </summary>
        private const double mmPerInch = 25.4;
        private const double wpfDpi = 96.0;

        // Convert a single value from device-independent units to millimeters.
        public static double DotsToMm(double dots)
        {
            return dots * mmPerInch / wpfDpi;
        }

        /// <summary>
        /// Inverse of DotsToMm; 96 units come back as 25.4 mm, independent of the monitor's
        /// physical DPI.
        /// </summary>
        public static double MmToDots(double mm)
        {
            return mm * wpfDpi / mmPerInch;
        }

        // Apply the conversion over the Size structure.
        public static Size MmToDots(Size mm)
        {
            return new Size(MmToDots(mm.Width), MmToDots(mm.Height));
        }

        public static Size DotsToMm(Size dots)
        {
            return new Size(DotsToMm(dots.Width), DotsToMm(dots.Height));
        }

        // Apply the conversion over the Thickness structure.
        public static Thickness MmToDots(Thickness mm)
        {
            return new Thickness(MmToDots(mm.Left), MmToDots(mm.Top), MmToDots(mm.Right), MmToDots(mm.Bottom));
        }

        public static Thickness DotsToMm(Thickness dots)
        {
            return new Thickness(DotsToMm(dots.Left), DotsToMm(dots.Top), DotsToMm(dots.Right), DotsToMm(dots.Bottom));
        }

        /// <summary>
        /// Uses WPF's own converter, which accepts the 1, 2 or 4 value forms and units; bad or null
        /// text throws instead of defaulting.
        /// </summary>
        public static Thickness ParseThicknessConverter1(string input)
        {
            var ptc = new ThicknessConverter();
           
            return (Thickness)ptc.ConvertFromString(input);
        }

        /// <summary>
        /// Lenient parser: never throws on malformed text, and any value that fails to parse
        /// becomes 0 (null input still fails on Split).
        /// </summary>
        public static Thickness ParseThickness(string input)
        {
            // Parsing uses the current culture, so a comma decimal separator would collide with
            // the comma used as a separator here.
            double left, top, right, bottom;

            // Split the string using whitespace or comma as separators
            string[] parts = input.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);

            // Convert each part into a double
            if (parts.Length == 1)
            {
                // Input has only one value - convert it into all four parts
                if (!double.TryParse(parts[0], out left)) left = 0;
                // One value sets all four sides, so "5" gives 5,5,5,5.
                right = left;
                top = left;
                bottom = left;
            }
            else if (parts.Length == 2)
            {
                // Input has two values - convert them into left/right (first value) and top/bottom (second value)
                if (!double.TryParse(parts[0], out left)) left = 0;
                // Two values pair horizontally then vertically, so "2 4" gives left and right 2,
                // top and bottom 4.
                right = left;
                if (!double.TryParse(parts[1], out top)) top = 0;
                bottom = top;
            }
            else if (parts.Length == 4)
            {
                // Input has four values - convert them into standard order left,top,right,bottom
                if (!double.TryParse(parts[0], out left)) left = 0;
                if (!double.TryParse(parts[1], out top)) top = 0;
                if (!double.TryParse(parts[2], out right)) right = 0;
                // Three values, or five or more, fall through to an all-zero thickness rather than
                // a partial one.
                if (!double.TryParse(parts[3], out bottom)) bottom = 0;
            }
            else
            {
                // Invalid format, provide a default
                left = top = right = bottom = 0;
            }

            // Create and return the Thickness object
            return new Thickness(left, top, right, bottom);
        }
    }
}
