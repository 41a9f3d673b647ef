/*
 * Turns a page or item number into text according to a format string, with one subclass per kind
 * of format. The base class holds the format and the number and yields an empty string. The Roman
 * and English subclasses defer to RomanNumerals and EnglishNumerals, and the default subclass
 * prints plain decimal digits. The complex subclass parses formats such as "(01)" into a prefix, a
 * zero-padded number and a suffix. Callers construct the right subclass and call GetResult.
 */
using System;
using System.Text;
using ibex4.formattingobjects;
using ibex4.logging;
using ibex4.renderer;

namespace ibex4.utils.helpers;

internal class FormatDiviner
{
    protected string NumberFormat;
    protected int Number;

    public FormatDiviner(string NumberFormat, int Number)
    {
        this.NumberFormat = NumberFormat;
        this.Number = Number;
    }

    public virtual string GetResult()
    {
        return "";
    }
}

internal class FormatDivinerRoman : FormatDiviner
{
    public FormatDivinerRoman(string NumberFormat, int Number) : base(NumberFormat, Number)
    {
    }

    /// <summary>
    /// Lowercases the numeral only when the format is exactly "i"; a null conversion falls back to
    /// the empty base result.
    /// </summary>
    public override string GetResult()
    {
        var res = RomanNumerals.convert(Number);
        if (res != null)
            if ("i".Equals(NumberFormat))
                return res.ToLower();
            else
                return res;
        return base.GetResult();
    }
}

internal class FormatDivinerEnglish : FormatDiviner
{
    public FormatDivinerEnglish(string NumberFormat, int Number) : base(NumberFormat, Number)
    {
    }

    /// <summary>
    /// Same pattern as the Roman case, lowercasing only for the format "e".
    /// </summary>
    public override string GetResult()
    {
        var res = EnglishNumerals.convert(Number);
        if (res != null)
            if ("e".Equals(NumberFormat))
                return res.ToLower();
            else
                return res;
        return base.GetResult();
    }
}

internal class FormatDivinerDefault : FormatDiviner
{
    public FormatDivinerDefault(int Number) : base("1", Number)
    {
    }

    /// <summary>
    /// Plain decimal digits of Number, with a leading '-' when it is negative; NumberFormat is
    /// ignored.
    /// </summary>
    public override string GetResult()
    {
        var result = new StringBuilder();
        result.Append(Number);

        return result.ToString();
    }
}

internal class FormatDivinerComplex : FormatDiviner
{
    private FRenderingContext m_rc;

    public FormatDivinerComplex(string NumberFormat, int Number, FRenderingContext rc) : base(NumberFormat, Number)
    {
        m_rc = rc;
    }

    private bool CharIsAlphaNumeric(char c)
    {
        if (c >= '0' && c <= '9')
            return true;
        if (c >= 'A' && c <= 'Z')
            return true;
        if (c >= 'a' && c <= 'z')
            return true;
        return false;
    }

    /// <summary>
    /// First splits the format into alternating runs of ASCII letters or digits and runs of other
    /// characters. Example: "(01)" becomes "(", "01", ")"; "Page 1." becomes "Page", " ", "1", ".".
    /// </summary>
    public override string GetResult()
    {
        m_rc.getBidiTypeResolver();

        var work = new ExtendedList<string>();
        var nextToken = "";
        var isAlpha = false;
        for (var i = 0; i < NumberFormat.Length; i++)
        {
            var currChar = NumberFormat[i];
            var currIsAlpha = CharIsAlphaNumeric(currChar);

            if (nextToken.Length == 0)
            {
                isAlpha = currIsAlpha;
                nextToken += currChar;
                continue;
            }

            if (isAlpha)
            {
                if (currIsAlpha)
                {
                    nextToken += currChar;
                }
                else
                {
                    work.Add(nextToken);
                    nextToken = "";
                    nextToken += currChar;
                    isAlpha = false;
                }
            }
            else
            {
                if (currIsAlpha)
                {
                    work.Add(nextToken);
                    nextToken = "";
                    nextToken += currChar;
                    isAlpha = true;
                    continue;
                }

                nextToken += currChar;
            }
        }

        if (nextToken.Length > 0)
        {
            work.Add(nextToken);
        }

        // Each token is classed as Format if it starts with a letter or digit, and as Separator
        // otherwise.
        var alpha = new bool[work.Count];
        var format_scantokens = new ETokenType[work.Count];
        for (var i = 0; i < format_scantokens.Length; i++)
        {
            if (work[i].Length > 0)
            {
                alpha[i] = CharIsAlphaNumeric(work[i][0]);
                if (alpha[i])
                    format_scantokens[i] = ETokenType.Format;
                else
                    format_scantokens[i] = ETokenType.Separator;
            }
        }

        var binding_prefix = "";
        var binding_suffix = "";
        var format = "";
        // The first Format token is the number pattern, and the separator directly before it
        // becomes the prefix. Later Format tokens are ignored, so "1.1" gives just "7" for 7.
        for (var i = 0; i < format_scantokens.Length; i++)
        {
            if (format_scantokens[i] == ETokenType.Format)
            {
                format = work[i];
                if (i <= 0)
                    break;
                binding_prefix = work[i - 1];
                format_scantokens[i - 1] = ETokenType.Prefix;
                break;
            }
        }

        // The separator right after the last Format token becomes the suffix.
        for (var i = format_scantokens.Length - 1; i >= 0; i--)
        {
            if (format_scantokens[i] == ETokenType.Format)
            {
                if (i + 1 >= format_scantokens.Length)
                    break;
                binding_suffix = work[i + 1];
                format_scantokens[i + 1] = ETokenType.Suffix;
                break;
            }
        }

        // A format made of a single separator wraps the number on both sides: "-" with 7 gives
        // "-7-".
        if (format.Length == 0 && format_scantokens.Length == 1)
        {
            binding_suffix = binding_prefix = work[0];
            format = "1";
        }

        if (format.Length == 0)
            return new FormatDivinerDefault(Number).GetResult();

        // Only patterns of zeros ending in a single 1 are handled. The number is left-padded with
        // zeros to the pattern's width, so "(01)" with 7 gives "(07)" and "001" with 7 gives
        // "007". A longer number is never cut, so 123 with "01" gives "123".
        if (format.EndsWith("1"))
        {
            var result = true;
            for (var i = 0; i < format.Length - 1; i++)
            {
                if (format[i] != '0')
                {
                    result = false;
                    break;
                }
            }

            // Patterns such as "21" end in 1 but fall back to plain digits, without prefix or
            // suffix.
            if (!result)
                return new FormatDivinerDefault(Number).GetResult();

            var builder = new StringBuilder();
            builder.Append(Number);
            var zero_pad = builder.ToString();
            for (; zero_pad.Length < format.Length; zero_pad = zero_pad.Insert(0, "0"))
            {
            }

            return binding_prefix + zero_pad + binding_suffix;
        }

        // Any other pattern, such as "Page" taken from "Page 1.", is logged and printed as plain
        // digits.
        Logger.getLogger().info("Unhandled number format \"" + NumberFormat + "\"");
        return new FormatDivinerDefault(Number).GetResult();
    }
}
