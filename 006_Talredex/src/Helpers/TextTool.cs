/*
 * Parses text as an int only when every character is a digit.
 */
namespace Talredex.Helpers;

public static class TextTool
{
    public static bool TryReadAsInt(string text, out int number)
    {
        number = -1;

        // The digit check rejects signs and spaces, so "-5" and " 7" fail; "99999999999" passes
        // here, then int.TryParse overflows and number becomes 0.
        foreach (var ch in text)
        {
            if (char.IsDigit(ch) == false)
                return false;
        }

        return int.TryParse(text, out number);
    }
}
