/*
 * Builds English plural forms using suffix rules, and chooses singular or plural for a numeric
 * quantity.
 */
namespace Talredex.Language;

public static class EnglishWords
{
    public static string Pluralise(string word)
    {
        if (string.IsNullOrEmpty(word))
        {
            return word;
        }

        // Suffixes are matched on a lowercased copy, but the original word is extended, so "City"
        // becomes "Cities".
        var lower = word.ToLowerInvariant();
        if (lower.EndsWith("ss", System.StringComparison.Ordinal) ||
            lower.EndsWith("ch", System.StringComparison.Ordinal) ||
            lower.EndsWith("sh", System.StringComparison.Ordinal))
        {
            return $"{word}es";
        }

        // A word ending in a single s is returned unchanged, e.g. "bus" stays "bus".
        if (lower.EndsWith('s'))
        {
            return word;
        }

        if (lower.EndsWith('x') || lower.EndsWith('z'))
        {
            return $"{word}es";
        }

        // Consonant plus y becomes "ies", e.g. "city" gives "cities", while "day" gives "days";
        // the length check makes a lone "y" become "ys".
        if (lower.EndsWith('y') && lower.Length > 1 && !IsVowel(lower[lower.Length - 2]))
        {
            return $"{word[..^1]}ies";
        }

        return $"{word}s";
    }

    /// <summary>
    /// Only a quantity equal to 1 keeps the singular; 0 or 1.5 give the plural.
    /// </summary>
    public static string ForCount(string singular, decimal quantity)
    {
        return quantity == 1m ? singular : Pluralise(singular);
    }

    private static bool IsVowel(char value) =>
        value == 'a' || value == 'e' || value == 'i' || value == 'o' || value == 'u';
}
