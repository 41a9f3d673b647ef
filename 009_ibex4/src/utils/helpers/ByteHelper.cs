/*
 * Converts strings to bytes as ASCII, UTF-8 or big-endian UTF-16, and writes strings and numbers
 * to streams as ASCII text, with most write overloads returning the byte count. Numbers are
 * formatted with NZFormat, a number format built once in the static constructor with '.' as the
 * decimal separator and ',' as the group separator, so output does not follow the machine's
 * culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using ibex4.exceptions;
using ibex4.logging;

namespace ibex4.utils.helpers;

internal class ByteHelper
{
    public static readonly NumberFormatInfo NZFormat;
    private const string GODZONE = "en-NZ";

    /// <summary>
    /// If the culture cannot be created, the failure is logged and rethrown from the type
    /// initializer, so every later use of ByteHelper fails.
    /// </summary>
    static ByteHelper()
    {
        try
        {
            NZFormat = CultureInfo.CreateSpecificCulture(GODZONE).NumberFormat;
            NZFormat.NumberDecimalSeparator = ".";
            NZFormat.NumberGroupSeparator = ",";
            NZFormat.PercentDecimalSeparator = ".";
        }
        catch (Exception e)
        {
            Logger.getLogger().severe("CultureInfo.CreateSpecificCulture failed");
            throw new IbexException(e);
        }
    }

    private ByteHelper()
    {
    }

    public static byte[] getBytes(string s)
    {
        return Encoding.ASCII.GetBytes(s);
    }

    public static byte[] getBytesUTF8(string s)
    {
        return Encoding.UTF8.GetBytes(s);
    }

    public static byte[] getBytesBigEndianUnicode(string s)
    {
        return Encoding.BigEndianUnicode.GetBytes(s);
    }

    public static byte[] getBytes(StringBuilder s)
    {
        return Encoding.ASCII.GetBytes(s.ToString());
    }

    public static string getString(byte[] bytes)
    {
        if (bytes == null) return null;
        var chars = Encoding.ASCII.GetChars(bytes);
        return new string(chars);
    }

    public static int write(Stream os, StringBuilder s)
    {
        return write(os, s.ToString());
    }

    public static void writeUTF8(Stream os, StringBuilder s)
    {
        writeUTF8(os, s.ToString());
    }

    public static int write(Stream os, float i)
    {
        // Magnitudes below 0.00001 are written as 0 so tiny float noise never prints; anything
        // still formatted in exponent form, such as 1E+10, is rewritten through decimal as plain
        // digits.
        if (Math.Abs(i) < 0.00001f)
        {
            i = 0.0f;
        }

        var str = Convert.ToString(i, NZFormat);
        if (str.IndexOf('E') >= 0 || str.IndexOf('e') >= 0)
        {
            str = ((decimal)i).ToString(NZFormat);
        }

        return write(os, str);
    }

    /// <summary>
    /// ASCII encoding replaces characters outside 0–127 with '?', so non-ASCII text needs
    /// writeUTF8.
    /// </summary>
    public static int write(Stream os, string s)
    {
        var bytes = getBytes(s);
        os.Write(bytes, 0, bytes.Length);
        return bytes.Length;
    }

    public static int write(Stream os, byte[] ba)
    {
        // Returns 0 and writes nothing when either argument is null.
        if (ba == null || os == null) return 0;
        os.Write(ba, 0, ba.Length);
        return ba.Length;
    }

    public static void writeUTF8(Stream os, string s)
    {
        var bytes = getBytesUTF8(s);
        os.Write(bytes, 0, bytes.Length);
    }

    public static int write(Stream os, int i)
    {
        var s = Convert.ToString(i, NZFormat);
        return write(os, s);
    }

    public static int write(Stream os, long i)
    {
        var s = Convert.ToString(i, NZFormat);
        return write(os, s);
    }
}
