/*
 * Converts between millimetres and WPF device-independent units at 96 per inch, for single values,
 * sizes and thicknesses. It also parses thickness strings in two ways. ParseThicknessConverter1
 * hands the string to WPF's ThicknessConverter. ParseThickness splits the string itself and turns
 * any part it cannot read into zero.
 */
using System;
using System.Windows;

namespace ZensaRix.Shell.Print
{
    public class WpfUnits
    {
        const double mmPerInch = 25.4;
        const double wpfDpi = 96.0;

        public static double DotsToMm(double dots)
        {
            // Example: 96 units are one inch, so 96 * 25.4 / 96 = 25.4 mm.
            return dots * mmPerInch / wpfDpi;
        }
        public static double MmToDots(double mm)
        {
            // Example: 10 mm gives 10 * 96 / 25.4 ≈ 37.8 units.
            return mm * wpfDpi / mmPerInch;
        }
        public static Size MmToDots(Size mm)
        {
            return new Size(MmToDots(mm.Width), MmToDots(mm.Height));
        }
        public static Size DotsToMm(Size dots)
        {
            return new Size(DotsToMm(dots.Width), DotsToMm(dots.Height));
        }
        public static Thickness MmToDots(Thickness mm)
        {
            // Each side is converted on its own.
            return new Thickness(MmToDots(mm.Left), MmToDots(mm.Top), MmToDots(mm.Right), MmToDots(mm.Bottom));
        }
        public static Thickness DotsToMm(Thickness dots)
        {
            return new Thickness(DotsToMm(dots.Left), DotsToMm(dots.Top), DotsToMm(dots.Right), DotsToMm(dots.Bottom));
        }
        public static Thickness ParseThicknessConverter1(string input)
        {
            var ctc = new ThicknessConverter();
            return (Thickness)ctc.ConvertFromString(input);
        }
        public static Thickness ParseThickness(string input)
        {
            double left;
            double top;
            double right;
            double bottom;

            // Null counts as empty and yields zero parts, which falls to the all-zero default.
            // Spaces and commas both separate values and empty pieces are dropped, so "1, 2" gives
            // two parts.
            var parts = (input ?? string.Empty)
                .Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);

            switch (parts.Length)
            {
                case 1:
                    // Parsing uses the current culture's number format. A part that cannot be read
                    // becomes 0 rather than failing.
                    if (!double.TryParse(parts[0], out left))
                        left = 0d;
                    right = top = bottom = left; // all sides
                    break;

                // Example: "2 4" gives left and right 2, top and bottom 4.
                case 2:
                    if (!double.TryParse(parts[0], out left))
                        left = 0d;
                    right = left;                // horizontal
                    if (!double.TryParse(parts[1], out top))
                        top = 0d;
                    bottom = top;                // vertical
                    break;

                // Example: "1 2 3 4" gives left 1, top 2, right 3, bottom 4.
                case 4:
                    // left, top, right, bottom
                    if (!double.TryParse(parts[0], out left))
                        left = 0d;
                    if (!double.TryParse(parts[1], out top))
                        top = 0d;
                    if (!double.TryParse(parts[2], out right))
                        right = 0d;
                    if (!double.TryParse(parts[3], out bottom))
                        bottom = 0d;
                    break;

                // Three parts, or more than four, give all zeros. For example, "1 2 3" yields a
                // zero thickness.
                default:
                    left = top = right = bottom = 0d;
                    break;
            }

            return new Thickness(left, top, right, bottom);
        }
    }
}
