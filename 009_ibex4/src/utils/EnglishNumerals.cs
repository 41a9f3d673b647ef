/*
 * Spells an int by splitting its magnitude into three-digit groups from the right. Each non-zero
 * group is written with belowThousand plus its scale word. The groups are then joined with spaces
 * from the highest down, and zero groups are left out.
 */
using System.Text;

namespace ibex4.utils
{
    /// <summary>
    /// Spells a number out in English words with capitals ("One Hundred Twenty-Three"), for the
    /// "E" page-number format; "e" lower-cases the result.
    /// </summary>
    internal class EnglishNumerals
    {
        /// <summary>
        /// Indexed directly for 0 to 19, and also for the hundreds digit in belowThousand.
        /// </summary>
        private static readonly string[] units = { "Zero", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine",
            "Ten", "Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen" };

        /// <summary>
        /// Indexed by the tens digit. The first two slots are empty because numbers below 20 are
        /// taken from units.
        /// </summary>
        private static readonly string[] tens = { "", "", "Twenty", "Thirty", "Forty", "Fifty", "Sixty", "Seventy", "Eighty", "Ninety" };

        /// <summary>
        /// Scale word for each group index. Four groups cover every int, since 2,147,483,647 has
        /// four three-digit groups.
        /// </summary>
        private static readonly string[] scales = { "", " Thousand", " Million", " Billion" };

        public static string convert(int n)
        {
            if (n == 0)
            {
                return units[0];
            }
            StringBuilder result = new StringBuilder();
            // Widened to long so negating int.MinValue does not overflow: -2147483648 becomes
            // 2147483648, which still fits in four groups.
            long value = n;
            if (value < 0)
            {
                result.Append("Minus ");
                value = -value;
            }
            string[] groups = new string[4];
            for (int scale = 0; value > 0; scale++)
            {
                int group = (int)(value % 1000);
                // Zero groups are left null and skipped when joining. For 1,000,005, groups[1]
                // stays null, which gives "One Million Five".
                if (group != 0)
                {
                    groups[scale] = belowThousand(group) + scales[scale];
                }
                value /= 1000;
            }
            bool first = true;
            for (int scale = groups.Length - 1; scale >= 0; scale--)
            {
                if (groups[scale] == null)
                {
                    continue;
                }
                if (!first)
                {
                    result.Append(' ');
                }
                result.Append(groups[scale]);
                first = false;
            }
            return result.ToString();
        }

        private static string belowThousand(int n)
        {
            StringBuilder sb = new StringBuilder();
            if (n >= 100)
            {
                // For 123 this writes "One Hundred", then goes on with the remainder 23.
                sb.Append(units[n / 100]).Append(" Hundred");
                n %= 100;
                if (n != 0)
                {
                    sb.Append(' ');
                }
            }
            if (n >= 20)
            {
                sb.Append(tens[n / 10]);
                if (n % 10 != 0)
                {
                    // The units digit is joined with a hyphen, so 23 gives "Twenty-Three", while
                    // 20 gives just "Twenty".
                    sb.Append('-').Append(units[n % 10]);
                }
            }
            else if (n > 0)
            {
                sb.Append(units[n]);
            }
            return sb.ToString();
        }
    }
}
