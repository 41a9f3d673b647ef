/*
 * Holds one worker's identifying details and compares them with details supplied from elsewhere,
 * at two levels of certainty. ThatLooksLikeMe requires a matching email and then accepts a name,
 * birth date or document match. ThatsMeForSure accepts any one non-blank matching email, TFN or
 * passport on its own. Name formatting is handed to WorkerSumm.
 */
namespace Talredex.Worker;

public record WorkerIdentification(
    long WorkerId,
    string? FirstName,
    string? LastName,
    string? KnownAs,
    DateTime? DateOfBirth,
    string? PhoneMobile,
    string? Email,
    string? TaxFileNumber,
    string? PassportNumber,
    string? DriversLicence)
{
    public string GetDisplayName() => WorkerSumm.GetDisplayName(FirstName, LastName, KnownAs);

    public string GetShortName() => WorkerSumm.GetShortName(FirstName, LastName, KnownAs);

    public bool ThatLooksLikeMe(string? email, string? firstName, string? lastName, DateTime? dob, string? tfn, string? passportNumber, string? driversLicence)
    {
        // Email is compared exactly and is a precondition for every later check here. Two null
        // emails count as equal, so a worker with no email can still pass.
        if (Email != email) return false;
        // Names are trimmed and lower-cased on both sides, so " Ann " matches "ann". A null stored
        // first or last name fails the pattern and falls through to the birth date and document
        // checks.
        if (FirstName?.Trim().ToLower() is string f && f == firstName?.Trim().ToLower()
                 && LastName?.Trim().ToLower() is string l && l == lastName?.Trim().ToLower()) return true;  // first and last name, but not likely to be a unique identifier
        if (dob != null && DateOfBirth?.Date == dob?.Date) return true;                     // Date of birth and email match this time, so we'll take a chance that they re-registered
        else if (!string.IsNullOrWhiteSpace(tfn)
                 && TaxFileNumber == tfn
                ) return true;                                                              // TFN
        else if (!string.IsNullOrWhiteSpace(passportNumber)
                 && PassportNumber == passportNumber
                ) return true;
        else if (!string.IsNullOrWhiteSpace(driversLicence)
                 && DriversLicence == driversLicence
                ) return true;
        return false;
    }

    public bool ThatsMeForSure(string email, string tfn, string passportNumber)
    {
        if (!string.IsNullOrWhiteSpace(email)
            && Email == email
           ) return true;                                   // Email is a primary key
        else if (!string.IsNullOrWhiteSpace(tfn)
            && TaxFileNumber == tfn
           ) return true;
        else if (!string.IsNullOrWhiteSpace(passportNumber)
            && PassportNumber == passportNumber
           ) return true;
        return false;                                       // Email, TFN and passport all mismatched
    }
}
