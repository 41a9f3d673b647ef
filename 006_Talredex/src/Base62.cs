/*
 * Converts non-negative integers to and from base-62 text using the digits 0–9, then A–Z, then
 * a–z. Formatting builds digits least significant first and reverses them at the end. Parsing
 * first validates the characters, then accumulates the value digit by digit with an overflow
 * guard. The Try variants wrap the parsers and turn their exceptions into false.
 */
using System.Linq;

namespace Talredex;

public static class Base62 {
    public const string ValidChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

    public static string ToString62(this int value) => ToString62((long)value);
    public static string ToString62(this long value) {
        const int ZERO = 0; // the decimal value of the first digit
        const int RADIX = 62;

        if (value < 0)
            throw new ArgumentOutOfRangeException(nameof(value), "value must be >= 0");

        if (value == 0)
            return "0";

        List<char> digits = [];

        // Peels off the lowest digit on each pass. For example, 125 gives 125 % 62 = 1 ('1') and
        // then 2 ('2'), which reverse to "21".
        while (value != 0) {
            int digitValue = ZERO + (int)(value % RADIX);
            digits.Add(ValidChars[digitValue]);
            value = value / RADIX;
        }

        digits.Reverse();

        return new string(digits.ToArray());
    }

    public static int Int32ParseBase62(string str) {
        long l = Int64ParseBase62(str);

        if (l < int.MinValue || l > int.MaxValue)
            throw new OverflowException();

        return (int)l;
    }

    public static long Int64ParseBase62(string str) {
        if (str == null)
            throw new ArgumentNullException(nameof(str));

        // An empty string passes this check and the loop below, so it parses as 0.
        if (str.Except(ValidChars).Count() > 0)
            throw new FormatException("String contains invalid characters for base 62");

        const int RADIX = 62; // base conversion

        long val = 0;
        long limit = long.MaxValue;

        foreach (char c in str) {
            int digit = ValidChars.IndexOf(c);

            // Throws before the update if val * 62 + digit would exceed long.MaxValue.
            if ((limit - digit) / RADIX < val)
                throw new OverflowException();

            val = val * RADIX + digit;
        }

        return val;
    }

    public static bool Int32TryParseBase62(string str, out int val) {
        try {
            val = Int32ParseBase62(str);
            return true;
        } catch (ArgumentException) {
            val = default;
            return false;
        } catch (FormatException) {
            val = default;
            return false;
        } catch (OverflowException) {
            val = default;
            return false;
        }
    }

    public static bool Int64TryParseBase62(string str, out long val) {
        try {
            val = Int64ParseBase62(str);
            return true;
        } catch (ArgumentException) {
            val = default;
            return false;
        } catch (FormatException) {
            val = default;
            return false;
        } catch (OverflowException) {
            val = default;
            return false;
        }
    }
}
