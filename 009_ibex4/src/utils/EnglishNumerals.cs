using System.Text;

namespace ibex4.utils
{
    /// <summary>
    /// Spells a number out in English words, in capitals like RomanNumerals: 123 gives
    /// "ONE HUNDRED TWENTY-THREE". The "e" page-number format lower-cases the result.
    /// </summary>
    internal class EnglishNumerals
    {
        private static readonly string[] units = { "ZERO", "ONE", "TWO", "THREE", "FOUR", "FIVE", "SIX", "SEVEN", "EIGHT", "NINE",
            "TEN", "ELEVEN", "TWELVE", "THIRTEEN", "FOURTEEN", "FIFTEEN", "SIXTEEN", "SEVENTEEN", "EIGHTEEN", "NINETEEN" };

        private static readonly string[] tens = { "", "", "TWENTY", "THIRTY", "FORTY", "FIFTY", "SIXTY", "SEVENTY", "EIGHTY", "NINETY" };

        private static readonly string[] scales = { "", " THOUSAND", " MILLION", " BILLION" };

        public static string convert(int n)
        {
            if (n == 0)
            {
                return units[0];
            }
            long value = n;
            StringBuilder sb = new StringBuilder();
            if (value < 0)
            {
                sb.Append("MINUS ");
                value = -value;
            }
            string result = "";
            for (int scale = 0; value > 0; scale++, value /= 1000)
            {
                int group = (int)(value % 1000);
                if (group != 0)
                {
                    string words = belowThousand(group) + scales[scale];
                    result = result.Length == 0 ? words : words + " " + result;
                }
            }
            return sb.Append(result).ToString();
        }

        private static string belowThousand(int n)
        {
            StringBuilder sb = new StringBuilder();
            if (n >= 100)
            {
                sb.Append(units[n / 100]).Append(" HUNDRED");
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
