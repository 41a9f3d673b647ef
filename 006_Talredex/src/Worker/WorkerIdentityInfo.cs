
namespace Talredex.Worker;

public record WorkerIdentityInfo(long WorkerId, string FirstName, string LastName, string KnownAs, DateTime? DateOfBirth, string PhoneMobile, string Email, string TaxFileNumber, string PassportNumber, string DriversLicence)
{
    /// <summary>
    /// Returns <c>true</c> when the email matches the stored value and at least one further identity field matches,
    /// checked in this order: (FirstName + LastName) → Date of Birth → Tax File Number → Passport Number → Driver's Licence Number.
    ///
    /// A null/empty value is treated as "not provided" and never matches.
    /// </summary>
    public bool ThatsMe(
        string? email,
        string? firstName,
        string? lastName,
        DateTime? dob,
        string? tfn,
        string? passportNumber,
        string? driversLicence)
    {
        // A blank or null email on either side always fails, so no other field can succeed on its
        // own.
        if (!WorkerIdentityNormalizer.SameEmail(this.Email, email))
        {
            return false;
        }

        if (WorkerIdentityNormalizer.SameText(this.FirstName, firstName) && WorkerIdentityNormalizer.SameText(this.LastName, lastName))
        {
            return true;
        }

        // Without the HasValue check, a missing dob and a stored null DateOfBirth would compare
        // equal and count as a match. Only the day is compared; time of day is ignored.
        if (dob.HasValue && DateOfBirth?.Date == dob?.Date) return true;
        if (WorkerIdentityNormalizer.SameIdentityValue(this.TaxFileNumber, tfn)) return true;
        if (WorkerIdentityNormalizer.SameIdentityValue(this.PassportNumber, passportNumber)) return true;
        if (WorkerIdentityNormalizer.SameIdentityValue(this.DriversLicence, driversLicence)) return true;
        return false;
    }

    /// <summary>
    /// Unlike the longer overload, email is not required here: any one of email, TFN or passport
    /// matching is enough.
    /// </summary>
    public bool ThatsMe(
        string? email,
        string? tfn,
        string? passportNumber)
    {
        if (WorkerIdentityNormalizer.SameEmail(this.Email, email)) return true;
        if (WorkerIdentityNormalizer.SameIdentityValue(this.TaxFileNumber, tfn)) return true;
        if (WorkerIdentityNormalizer.SameIdentityValue(this.PassportNumber, passportNumber)) return true;
        return false;
    }
}
