/*
 * Converts integers to and from text in any base from 2 to 36, using the digits 0-9 then A-Z. The
 * int and uint overloads widen to long and ulong, and the 32-bit parsers parse at 64 bits and then
 * range-check. All real work therefore happens in two formatters and two parsers. An optional
 * baseOffset shifts which slice of the digit string is used, so base 10 with offset 10 writes
 * digits as A-J. The TryParse forms wrap the parsers and turn argument, format and overflow
 * exceptions into false with a zero result.
 */
namespace Yummy.Hardware;

public static class Base36
{
    public const string Base36Characters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    public static string ToStringWithBase(this int value, int baseValue)
    {
        return ToStringWithBase(value, baseValue, 0);
    }

    public static string ToStringWithBase(this int value, int baseValue, int baseOffset)
    {
        return ToStringWithBase((long)value, baseValue, baseOffset);
    }

    public static string ToStringWithBase(this uint value, int baseValue)
    {
        return ToStringWithBase(value, baseValue, 0);
    }

    public static string ToStringWithBase(this uint value, int baseValue, int baseOffset)
    {
        return ToStringWithBase((ulong)value, baseValue, baseOffset);
    }

    public static string ToStringWithBase(this long value, int baseValue)
    {
        return ToStringWithBase(value, baseValue, 0);
    }

    public static string ToStringWithBase(this long value, int baseValue, int baseOffset)
    {
        if (baseOffset < 0) throw new ArgumentOutOfRangeException("baseOffset", "baseOffset must be >= 0");
        // The digit window Base36Characters[baseOffset .. baseOffset+baseValue-1] must fit in the
        // 36 characters; e.g. base 16 with offset 20 ends at index 35 and is allowed, while offset
        // 21 throws.
        if (baseValue < 2 || baseValue + baseOffset > 36)
            throw new ArgumentOutOfRangeException("baseValue", "baseValue+baseOffset must range from 2 to 36");
        // Zero is handled up front because the digit loop below would produce an empty string for
        // it.
        if (value == 0) return "0";

        var valueArray = new List<char>();
        var isNeg = value < 0;

        while (value != 0)
        {
            // For a negative value % gives a remainder between -(baseValue-1) and 0, so Abs yields
            // the digit and the sign is added at the end. E.g. -10 in base 16 gives remainder -10,
            // digit 'A', and the result "-A". Working on the negative value directly avoids
            // negating long.MinValue, which has no positive counterpart.
            var remainder = baseOffset + Math.Abs((int)(value % baseValue));
            valueArray.Add(Base36Characters[remainder]);
            value /= baseValue;
        }

        // Digits come out least significant first, so the list is reversed before the string is
        // built.
        valueArray.Reverse();
        var valueString = new string(valueArray.ToArray());

        if (!isNeg) return valueString;
        return "-" + valueString;
    }

    public static string ToStringWithBase(this ulong value, int baseValue)
    {
        return ToStringWithBase(value, baseValue, 0);
    }

    public static string ToStringWithBase(this ulong value, int baseValue, int baseOffset)
    {
        if (baseOffset < 0) throw new ArgumentOutOfRangeException("baseOffset", "baseOffset must be >= 0");
        if (baseValue < 2 || baseValue + baseOffset > 36)
            throw new ArgumentOutOfRangeException("baseValue", "baseValue+baseOffset must range from 2 to 36");
        if (value == 0) return "0";

        var valueArray = new List<char>();

        while (value != 0)
        {
            // Same digit extraction as the signed version but with no sign; e.g. 255 in base 16
            // yields F then F, giving "FF".
            var remainder = baseOffset + (int)(value % (uint)baseValue);
            valueArray.Add(Base36Characters[remainder]);
            value /= (ulong)baseValue;
        }

        valueArray.Reverse();
        return new string(valueArray.ToArray());
    }


    public static int Int32ParseWithBase(string str, int baseValue)
    {
        return Int32ParseWithBase(str, baseValue, 0);
    }

    public static int Int32ParseWithBase(string str, int baseValue, int baseOffset)
    {
        var val = Int64ParseWithBase(str, baseValue, baseOffset);
        // The full 64-bit parse runs first, so a string that is valid as a long but outside the
        // int range throws OverflowException here.
        if (val < 0 ? val < int.MinValue : val > int.MaxValue) throw new OverflowException();
        return (int)val;
    }


    public static uint UInt32ParseWithBase(string str, int baseValue)
    {
        return UInt32ParseWithBase(str, baseValue, 0);
    }

    public static uint UInt32ParseWithBase(string str, int baseValue, int baseOffset)
    {
        var val = UInt64ParseWithBase(str, baseValue, baseOffset);

        if (val > uint.MaxValue) throw new OverflowException();
        return (uint)val;
    }


    public static long Int64ParseWithBase(string str, int baseValue)
    {
        return Int64ParseWithBase(str, baseValue, 0);
    }

    public static long Int64ParseWithBase(string str, int baseValue, int baseOffset)
    {
        if (str == null) throw new ArgumentNullException("str");
        if (baseOffset < 0) throw new ArgumentOutOfRangeException("baseOffset", "baseOffset must be >= 0");
        if (baseValue < 2 || baseValue + baseOffset > 36)
            throw new ArgumentOutOfRangeException("baseValue", "baseValue+baseOffset must range from 2 to 36");

        // Upper-casing lets lowercase letters stand for the same digits, e.g. "ff" parses like
        // "FF" in base 16.
        str = str.ToUpper();

        // An empty string makes Substring throw ArgumentOutOfRangeException; the TryParse wrappers
        // catch it as an ArgumentException and report false.
        var isNeg = str.Substring(0, 1) == "-";

        if (isNeg) str = str.Substring(1);

        // Except compares characters as sets, so any character outside the allowed digit window
        // rejects the whole string before any arithmetic is done. A second '-' counts as such a
        // character.
        if ((from c in str select c).Except(Base36Characters.Substring(baseOffset, baseValue)).Count() > 0)
            throw new FormatException("String contains invalid characters for base");

        long result = 0;
        // Negative numbers build up as negative values toward long.MinValue, so
        // "-8000000000000000" in base 16 reaches long.MinValue exactly instead of overflowing on
        // the positive side.
        var mult = isNeg ? -1 : 1;
        var limitVal = isNeg ? long.MinValue : long.MaxValue;


        foreach (var c in str)
        {
            var newdigitVal = mult * (Base36Characters.IndexOf(c) - baseOffset);

            // Overflow is tested before the multiply: result*baseValue+digit passes the limit
            // exactly when result is beyond (limit-digit)/baseValue. Multiplying both sides by
            // mult turns the comparison around for negative accumulation.
            if (mult * ((limitVal - newdigitVal) / baseValue) < mult * result) throw new OverflowException();

            result = (result * baseValue) + newdigitVal;
        }

        return result;
    }


    public static ulong UInt64ParseWithBase(string str, int baseValue)
    {
        return UInt64ParseWithBase(str, baseValue, 0);
    }

    public static ulong UInt64ParseWithBase(string str, int baseValue, int baseOffset)
    {
        if (str == null) throw new ArgumentNullException("str");
        if (baseOffset < 0) throw new ArgumentOutOfRangeException("baseOffset", "baseOffset must be >= 0");
        if (baseValue < 2 || baseValue + baseOffset > 36)
            throw new ArgumentOutOfRangeException("baseValue", "baseValue+baseOffset must range from 2 to 36");

        str = str.ToUpper();

        // No sign is accepted, so a leading '-' fails this character check; an empty string passes
        // it and returns 0.
        if ((from c in str select c).Except(Base36Characters.Substring(baseOffset, baseValue)).Count() > 0)
            throw new FormatException("String contains invalid characters for base");

        ulong result = 0;

        foreach (var c in str)
        {
            var newdigitVal = (ulong)(Base36Characters.IndexOf(c) - baseOffset);

            // Checks that result*baseValue+digit fits in a ulong before computing it; e.g.
            // "10000000000000000" in base 16 (2^64) is rejected at its last digit.
            if ((ulong.MaxValue - newdigitVal) / (ulong)baseValue < result) throw new OverflowException();

            result = (result * (ulong)baseValue) + newdigitVal;
        }

        return result;
    }

    public static bool Int32TryParseWithBase(string str, int baseValue, out int val)
    {
        return Int32TryParseWithBase(str, baseValue, 0, out val);
    }

    /// <summary>
    /// The three catches cover null input and out-of-range base arguments (ArgumentException
    /// subclasses), bad characters, and values too large for the type.
    /// </summary>
    public static bool Int32TryParseWithBase(string str, int baseValue, int baseOffset, out int val)
    {
        try
        {
            val = Int32ParseWithBase(str, baseValue, baseOffset);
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

    public static bool UInt32TryParseWithBase(string str, int baseValue, out uint val)
    {
        return UInt32TryParseWithBase(str, baseValue, 0, out val);
    }

    public static bool UInt32TryParseWithBase(string str, int baseValue, int baseOffset, out uint val)
    {
        try
        {
            val = UInt32ParseWithBase(str, baseValue, baseOffset);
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

    public static bool Int64TryParseWithBase(string str, int baseValue, out long val)
    {
        return Int64TryParseWithBase(str, baseValue, 0, out val);
    }
    
    public static bool Int64TryParseWithBase(string str, int baseValue, int baseOffset, out long val)
    {
        try
        {
            val = Int64ParseWithBase(str, baseValue, baseOffset);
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

    public static bool UInt64TryParseWithBase(string str, int baseValue, out ulong val)
    {
        return UInt64TryParseWithBase(str, baseValue, 0, out val);
    }
    
    public static bool UInt64TryParseWithBase(string str, int baseValue, int baseOffset, out ulong val)
    {
        try
        {
            val = UInt64ParseWithBase(str, baseValue, baseOffset);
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
