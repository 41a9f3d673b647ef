/*
 * Converts non-negative integers to and from base-62 text using the digits 0-9, A-Z and a-z, so
 * letter case matters. Formatting uses the same digit loop as Base36 but has no sign handling.
 * Parsing builds a long with an overflow check, and the 32-bit and Try forms sit on top of the
 * 64-bit parse.
 */
namespace Yummy.Hardware;

/// <summary>
///     using 62 chars [0-9][A-Z][a-z]
/// </summary>
public static class Base62
{
    public const string ValidChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

    public static string ToString62(this int value)
    {
        return ToString62((long)value);
    }

    public static string ToString62(this long value)
    {
        var baseOffset = 0;
        var baseValue = 62;

        // Only non-negative values can be formatted; there is no sign character in this scheme.
        if (value < 0) throw new ArgumentOutOfRangeException("value", "value must be >= 0");
        if (value == 0) return "0";

        var valueArray = new List<char>();

        while (value != 0)
        {
            // E.g. 62 gives remainder 0 and then 1, which reversed reads "10".
            var remainder = baseOffset + (int)(value % baseValue);
            valueArray.Add(ValidChars[remainder]);
            value /= baseValue;
        }

        valueArray.Reverse();
        var valueString = new string(valueArray.ToArray());

        return valueString;
    }

    public static int Int32ParseBase62(string str)
    {
        var val = Int64ParseBase62(str);
        // No sign is read, so the parsed value is never negative and only the upper bound can
        // trip.
        if (val < 0 ? val < int.MinValue : val > int.MaxValue) throw new OverflowException();
        return (int)val;
    }

    public static long Int64ParseBase62(string str)
    {
        if (str == null) throw new ArgumentNullException("str");

        // Case is not folded here, unlike Base36, so "a" and "A" are different digits (36 and 10).
        if ((from c in str select c).Except(ValidChars).Count() > 0)
            throw new FormatException("String contains invalid characters for base 62");

        long result = 0;
        var limitVal = long.MaxValue;


        foreach (var c in str)
        {
            var newdigitVal = ValidChars.IndexOf(c);

            // Rejects a digit when result*62+digit would pass long.MaxValue, tested before the
            // multiply so the value cannot wrap.
            if ((limitVal - newdigitVal) / 62 < result) throw new OverflowException();

            // E.g. "zz" gives 61*62+61 = 3843.
            result = (result * 62) + newdigitVal;
        }

        return result;
    }

    public static bool Int32TryParseBase62(string str, out int val)
    {
        try
        {
            val = Int32ParseBase62(str);
            return true;
        }
        catch (ArgumentException)
        {
            val = 0;
            return false;
        }
        catch (FormatException)
        {
            val = 0;
            return false;
        }
        catch (OverflowException)
        {
            val = 0;
            return false;
        }
    }

    public static bool Int64TryParseBase62(string str, out long val)
    {
        try
        {
            val = Int64ParseBase62(str);
            return true;
        }
        catch (ArgumentException)
        {
            val = 0;
            return false;
        }
        catch (FormatException)
        {
            val = 0;
            return false;
        }
        catch (OverflowException)
        {
            val = 0;
            return false;
        }
    }
}
