/*
 * Holds a worker summary and derives display names and a compact worker code from it. The instance
 * methods forward to static overloads, so callers with only loose name fields get the same rules.
 * GetWorkerCode and GetWorkerId convert between the numeric id and its Base62 text.
 */
namespace Talredex.Worker;

public record WorkerSumm(
    long WorkerId,
    string? FirstName,
    string? LastName,
    string? KnownAs,
    DateTime? DateOfBirth,
    string? PhoneMobile,
    string? Email,
    DateTimeOffset? CreatedAt)
{
    public const string NoEmailSuffix = "@passport.com";

    public string GetDisplayName()
        => GetDisplayName(FirstName, LastName, KnownAs);

    public string GetShortName()
        => GetShortName(FirstName, LastName, KnownAs);

    /// <summary>
    /// Returns the first non-blank value among known-as, first name and last name, and treats
    /// whitespace-only values as missing.
    /// </summary>
    public static string GetShortName(string? FirstName, string? LastName, string? KnownAs)
    {
        if (!string.IsNullOrWhiteSpace(KnownAs))
            return KnownAs!;
        if (!string.IsNullOrWhiteSpace(FirstName))
            return FirstName!;
        if (!string.IsNullOrWhiteSpace(LastName))
            return LastName!;

        return "[no name]";
    }

    public static string GetDisplayName(string? FirstName, string? LastName, string? KnownAs)
    {
        bool hasFirstName = !string.IsNullOrWhiteSpace(FirstName);
        bool hasLastName = !string.IsNullOrWhiteSpace(LastName);
        bool hasKnownAs = !string.IsNullOrWhiteSpace(KnownAs);

        // Known-as leads and the real names follow in brackets, so Ann, Lee, Annie gives "Annie
        // (Ann Lee)"; names are used untrimmed.
        if (hasFirstName)
        {
            if (hasLastName)
            {
                return hasKnownAs
                    ? $"{KnownAs} ({FirstName} {LastName})"
                    : $"{FirstName} {LastName}";
            }

            return hasKnownAs
                ? $"{KnownAs} ({FirstName})"
                : $"{FirstName}";
        }

        if (hasLastName)
        {
            return hasKnownAs
                ? $"{KnownAs} ({LastName})"
                : $"{LastName}";
        }

        if (hasKnownAs)
            return $"{KnownAs}";

        return $"[no name]";
    }

    public string GetWorkerCode()
        => GetWorkerCode(WorkerId);

    public static string GetWorkerCode(long? workerId)
    {
        // A null id yields an empty string rather than an exception.
        if (!workerId.HasValue)
            return "";

        return Base62.ToString62(workerId.Value);
    }

    /// <summary>
    /// Returns null instead of throwing when the code does not parse.
    /// </summary>
    public static long? GetWorkerId(string workerCode)
    {
        if (Base62.Int64TryParseBase62(workerCode, out long workerId))
        {
            return workerId;
        }

        return null;
    }
}
