
/*
 * Cleans worker identity strings and compares them by the same rules. Every value is trimmed, and
 * a null or whitespace-only value becomes null; emails are also lowercased. Each Same method
 * cleans both sides first and returns false when either side is null, so a missing value never
 * counts as a match.
 */
namespace Talredex.Worker;

public static class WorkerIdentityNormalizer
{
    public static Employee Normalize(Employee employee)
    {
        // Passport and tax file numbers may stay null here, while the other cleaned fields fall
        // back to an empty string.
        return employee with
        {
            FirstName = CleanText(employee.FirstName) ?? string.Empty,
            LastName = CleanText(employee.LastName) ?? string.Empty,
            KnownAs = CleanText(employee.KnownAs) ?? string.Empty,
            Email = CleanEmail(employee.Email) ?? string.Empty,
            PassportNumber = CleanIdentityValue(employee.PassportNumber),
            TaxFileNumber = CleanIdentityValue(employee.TaxFileNumber),
            DriversLicense = CleanIdentityValue(employee.DriversLicense) ?? string.Empty,
        };
    }

    public static string? CleanText(string? value)
    {
        var trimmed = value?.Trim();
        // For example, " Ann " becomes "Ann", and "   " becomes null.
        return string.IsNullOrWhiteSpace(trimmed) ? null : trimmed;
    }

    public static string? CleanEmail(string? value)
    {
        var cleaned = CleanText(value);
        return cleaned?.ToLowerInvariant();
    }

    public static string? CleanIdentityValue(string? value)
    {
        return CleanText(value);
    }

    public static bool SameEmail(string? left, string? right)
    {
        var normalizedLeft = CleanEmail(left);
        var normalizedRight = CleanEmail(right);
        return normalizedLeft is not null && normalizedRight is not null && normalizedLeft == normalizedRight;
    }

    public static bool SameIdentityValue(string? left, string? right)
    {
        var normalizedLeft = CleanIdentityValue(left);
        var normalizedRight = CleanIdentityValue(right);
        // The comparison ignores case, so " ab12 " and "AB12" match.
        return normalizedLeft is not null && normalizedRight is not null && string.Equals(normalizedLeft, normalizedRight, StringComparison.OrdinalIgnoreCase);
    }

    public static bool SameText(string? left, string? right)
    {
        var normalizedLeft = CleanText(left);
        var normalizedRight = CleanText(right);
        return normalizedLeft is not null && normalizedRight is not null && string.Equals(normalizedLeft, normalizedRight, StringComparison.OrdinalIgnoreCase);
    }
}
