/*
 * Parses #RGB, #RRGGBB and #AARRGGBB text into an immutable colour with 0–255 channels and formats
 * it back as hex or CSS. FromHex normalises the input to six or eight hex digits, then reads each
 * channel pair through ParseByte.
 */
using System.Globalization;

namespace Talredex.Theming;

public readonly record struct TalredexColor(byte Red, byte Green, byte Blue, byte Alpha = 255)
{
    public static TalredexColor FromHex(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            throw new ArgumentException("A color value is required.", nameof(value));

        string hex = value.Trim();
        if (hex.StartsWith("#", StringComparison.Ordinal))
            hex = hex[1..];

        // Three-digit shorthand doubles each digit, so "f0a" becomes "ff00aa"; four-digit input
        // has no such expansion and fails the length check.
        if (hex.Length == 3)
            hex = string.Concat(hex.Select(character => new string(character, 2)));

        if (hex.Length != 6 && hex.Length != 8)
            throw new FormatException("Colors must be #RGB, #RRGGBB, or #AARRGGBB.");

        // In eight-digit input alpha comes first, so colour pairs start at offset 2; "80FF0000"
        // gives alpha 128 and red 255.
        int offset = hex.Length == 8 ? 2 : 0;
        byte alpha = hex.Length == 8 ? ParseByte(hex[..2]) : (byte)255;
        byte red = ParseByte(hex.Substring(offset, 2));
        byte green = ParseByte(hex.Substring(offset + 2, 2));
        byte blue = ParseByte(hex.Substring(offset + 4, 2));

        return new TalredexColor(red, green, blue, alpha);
    }

    public string ToHexRgb()
        => $"#{Red:X2}{Green:X2}{Blue:X2}";

    public string ToHexArgb()
        => $"#{Alpha:X2}{Red:X2}{Green:X2}{Blue:X2}";

    public string ToCssRgba()
    {
        // Alpha 128 prints as 0.502, while opaque colours use the shorter #RRGGBB form.
        if (Alpha != 255)
            return FormattableString.Invariant($"rgba({Red}, {Green}, {Blue}, {Alpha / 255d:0.###})");

        return ToHexRgb();
    }

    /// <summary>
    /// A pair that is not hex makes byte.Parse throw a FormatException.
    /// </summary>
    private static byte ParseByte(string hex)
        => byte.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
}
