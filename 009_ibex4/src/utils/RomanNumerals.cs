/*
 * Converts a non-negative integer to upper-case Roman numerals by mapping each decimal digit
 * through a lookup table chosen by the digit's position.
 */
using ibex4.utils.helpers;
using System.Collections;
using System.Text;

namespace ibex4.utils
{
    internal class RomanNumerals
    {
        private static readonly string[] ones = { "", "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX" };

        private static readonly string[] tens = { "", "X", "XX", "XXX", "XL", "L", "LX", "LXX", "LXXX", "XC" };

        private static readonly string[] hundreds = { "", "C", "CC", "CCC", "CD", "D", "DC", "DCC", "DCCC", "CM" };

        private static readonly string[] thousands = { "", "M", "MM", "MMM", "MMMM" };

        /// <summary>
        /// Walks the decimal digits from the rightmost one and pushes each digit's numeral on a
        /// stack, then pops so the highest place comes first; 1994 pushes IV, XC, CM, M and pops as
        /// MCMXCIV, while 0 gives an empty string.
        /// </summary>
        public static string convert(int n)
        {
            StringBuilder ss = new StringBuilder();
            ss.Append(n);
            string sss = ss.ToString();
            Stack stk = new Stack();

            for (int i = 0; i < sss.Length; i++)
            {
                int pos = (sss.Length - i) - 1;
                int car = System.Convert.ToInt32(sss.Substring(pos, 1), ByteHelper.NZFormat);
                string[] lookAt = ones;
                switch (i)
                {
                    case 0: lookAt = ones; break;
                    case 1: lookAt = tens; break;
                    case 2: lookAt = hundreds; break;
                    // Positions past the fourth keep the ones table set at the top of the loop.
                    case 3: lookAt = thousands; break;
                }

                if (car >= 0 && car < lookAt.Length)
                {
                    stk.Push(lookAt[car]);
                }
                else
                {
                    // A thousands digit of 5 to 9 lies outside the table, so 5000 yields ERR.
                    stk.Push("ERR");
                }
            }

            StringBuilder output = new StringBuilder();
            while (stk.Count != 0)
            {
                string s = (string)stk.Pop();
                output.Append(s);
            }

            return output.ToString();
        }
    }
}
