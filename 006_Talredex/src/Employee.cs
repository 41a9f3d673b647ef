using System.Globalization;
using System.Net.Mail;

namespace Talredex;

/// <summary>
/// An employee of one organisation, as the workplace query returns it. The static checks test the
/// payee fields that payroll reporting (STP) and the people screens need; each returns whether the
/// value passes and, when it fails, a message naming the field.
/// </summary>
public record Employee
{
    public string FirstName { get; init; } = string.Empty;
    public string LastName { get; init; } = string.Empty;
    public string KnownAs { get; init; } = string.Empty;
    public string Email { get; init; } = string.Empty;
    public DateTime? DateOfBirth { get; init; }
    public string? PassportNumber { get; init; }
    public string? TaxFileNumber { get; init; }
    public string DriversLicense { get; init; } = string.Empty;

    public Employee() { }

    /// <summary>
    /// An employee from an organisation's full record (Yummy's OrgEmployeeDto.ToEmployee); only
    /// the fields this record holds are kept.
    /// </summary>
    public Employee(long workerId, int employeeId, string? firstName, string? lastName, string? knownAs, string? gender,
        DateTime? dob, string? nat, string? passport, DateTime? specialVisaExpiry, DateTime? visaExpiry, int mainContractor,
        string? mainContractorName, string? phoneHome, string? phoneMob, string? email, string? addressLine1, string? addressLine2,
        string? state, string? pcode, string? countryCode, string? emergencyContactName, string? emergencyContactPhone,
        string? emergencyContactRelationship, string? emergencyContactNotes, string? awardCode, string? position,
        string? employmentType, string? classification, decimal? payRate, bool overtime, bool pieceRate, bool toil, bool flex,
        string? payrollID, decimal? hoursPerWeek, string? taxFileNumber, string? taxResidence, string? driversLicense,
        string? bankName, string? bankAccName, string? bankBsb, string? bankAccNum, string? superName, string? superUSI,
        string? superMemberNumber, string? notes, DateTimeOffset? created = null, string? creator = null,
        DateTimeOffset? modified = null, string? modifier = null, DateTime? startDate = null, DateTime? lastWorked = null)
    {
        (FirstName, LastName, KnownAs, Email) = (firstName ?? "", lastName ?? "", knownAs ?? "", email ?? "");
        (DateOfBirth, PassportNumber, TaxFileNumber, DriversLicense) = (dob, passport, taxFileNumber, driversLicense ?? "");
    }

    // State and territory codes payroll reporting accepts; OTH is for an address outside Australia.
    static readonly string[] StateCodes = ["ACT", "NSW", "NT", "QLD", "SA", "TAS", "VIC", "WA", "OTH"];
    static readonly (string Name, string Code)[] StateNames =
    [
        ("AUSTRALIAN CAPITAL TERRITORY", "ACT"), ("NEW SOUTH WALES", "NSW"), ("NORTHERN TERRITORY", "NT"),
        ("QUEENSLAND", "QLD"), ("SOUTH AUSTRALIA", "SA"), ("TASMANIA", "TAS"), ("VICTORIA", "VIC"),
        ("WESTERN AUSTRALIA", "WA"),
    ];

    // The codes the ATO accepts in place of a TFN: not quoted, applied for, under 18, pensioner,
    // exempt.
    static readonly string[] TfnExemptionCodes = ["000000000", "111111111", "333333333", "444444444", "987654321"];

    /// <summary>
    /// A TFN is 8 or 9 digits (spaces and dashes are ignored) whose weighted digit sum is a
    /// multiple of 11, or one of the ATO's exemption codes such as 111111111.
    /// </summary>
    public static (bool success, string message) ValidateTFN(string? tfn)
    {
        if (string.IsNullOrWhiteSpace(tfn)) return (false, "TFN is missing");
        var digits = new string(tfn.Where(c => c != ' ' && c != '-').ToArray());
        if (!digits.All(char.IsAsciiDigit) || (digits.Length != 8 && digits.Length != 9))
            return (false, $"TFN '{tfn}' must be 8 or 9 digits");
        if (TfnExemptionCodes.Contains(digits)) return (true, "");
        int[] weights = digits.Length == 9 ? [1, 4, 3, 7, 5, 8, 6, 9, 10] : [10, 7, 8, 4, 6, 3, 5, 1];
        var sum = digits.Select((c, i) => (c - '0') * weights[i]).Sum();
        return sum % 11 == 0 ? (true, "") : (false, $"TFN '{tfn}' is not a valid TFN");
    }

    /// <summary>
    /// A TFN held as a number; zero stands for "not quoted" (000000000).
    /// </summary>
    public static (bool success, string message) ValidateTFN(long? tfn)
        => ValidateTFN(tfn == 0 ? "000000000" : tfn?.ToString(CultureInfo.InvariantCulture));

    /// <summary>
    /// An Australian address (no country, or one that reads as Australia) needs a 4-digit
    /// postcode; an address abroad may have any postcode of up to 10 characters, or none.
    /// </summary>
    public static (bool success, string message) ValidatePostcode(string? postcode, string? country)
    {
        var value = postcode?.Trim() ?? "";
        var inAustralia = string.IsNullOrWhiteSpace(country)
            || (CountryCode.Parse(country, out var cc) && cc.Alpha2Code == "AU");
        if (inAustralia)
            return value.Length == 4 && value.All(char.IsAsciiDigit)
                ? (true, "")
                : (false, $"Postcode '{value}' must be 4 digits");
        return value.Length <= 10 ? (true, "") : (false, $"Postcode '{value}' is longer than 10 characters");
    }

    /// <summary>
    /// A date of birth is required, not in the future and not before 1900.
    /// </summary>
    public static (bool success, string message) ValidateDoB(DateTime? dateOfBirth)
    {
        if (!dateOfBirth.HasValue) return (false, "Date of birth is missing");
        if (dateOfBirth.Value.Date > DateTime.Today) return (false, "Date of birth is in the future");
        if (dateOfBirth.Value.Year < 1900) return (false, "Date of birth is before 1900");
        return (true, "");
    }

    /// <summary>
    /// The first address line is required, at most 38 characters.
    /// </summary>
    public static (bool success, string message) ValidateAddress(string? line1)
    {
        if (string.IsNullOrWhiteSpace(line1)) return (false, "Address is missing");
        return line1.Trim().Length <= 38 ? (true, "") : (false, "Address line 1 is longer than 38 characters");
    }

    /// <summary>
    /// The second address line is optional, at most 38 characters.
    /// </summary>
    public static (bool success, string message) ValidateAddress2(string? line2)
        => (line2?.Trim().Length ?? 0) <= 38 ? (true, "") : (false, "Address line 2 is longer than 38 characters");

    /// <summary>
    /// The state must be one of the codes ACT, NSW, NT, QLD, SA, TAS, VIC, WA or OTH.
    /// </summary>
    public static (bool success, string message) ValidateState(string? state)
        => state != null && StateCodes.Contains(state.Trim().ToUpperInvariant())
            ? (true, "")
            : (false, $"State '{state}' is not a state code");

    /// <summary>
    /// Reads a state code or a state's full name, in any case, into its code. Text that is
    /// neither gives (false, "").
    /// </summary>
    public static (bool success, string value) ParseState(string? state)
    {
        var text = state?.Trim().ToUpperInvariant() ?? "";
        if (StateCodes.Contains(text)) return (true, text);
        foreach (var (name, code) in StateNames)
        {
            if (text == name) return (true, code);
        }
        return (false, "");
    }

    /// <summary>
    /// The suburb (locality) is required, at most 46 characters.
    /// </summary>
    public static (bool success, string message) ValidateSuburb(string? suburb)
    {
        if (string.IsNullOrWhiteSpace(suburb)) return (false, "Suburb is missing");
        return suburb.Trim().Length <= 46 ? (true, "") : (false, "Suburb is longer than 46 characters");
    }

    /// <summary>
    /// An email is optional: blank passes. A given one must be a single plain address
    /// (name@domain.tld) of at most 200 characters, with no display name.
    /// </summary>
    public static (bool success, string message) ValidateEmail(string? email)
    {
        if (string.IsNullOrWhiteSpace(email)) return (true, "");
        var value = email.Trim();
        if (value.Length > 200) return (false, "Email is longer than 200 characters");
        if (!MailAddress.TryCreate(value, out var address) || address.Address != value)
            return (false, $"Email '{value}' is not a valid address");
        var at = value.LastIndexOf('@');
        var domain = value[(at + 1)..];
        if (!domain.Contains('.') || domain.StartsWith('.') || domain.EndsWith('.') || value.Any(char.IsWhiteSpace))
            return (false, $"Email '{value}' is not a valid address");
        return (true, "");
    }

    /// <summary>
    /// A name must hold at least one letter and at most 40 characters; when not required, a
    /// blank name passes.
    /// </summary>
    public static (bool success, string message) ValidateName(string? name, bool required)
    {
        if (string.IsNullOrWhiteSpace(name)) return required ? (false, "Name is missing") : (true, "");
        var value = name.Trim();
        if (!value.Any(char.IsLetter)) return (false, $"Name '{value}' has no letters");
        return value.Length <= 40 ? (true, "") : (false, $"Name '{value}' is longer than 40 characters");
    }

    /// <summary>
    /// A home country (for example of a working holiday maker) must read as a known country;
    /// the prefix begins the failure message.
    /// </summary>
    public static (bool success, string message) ValidateHomeCountry(string? country, string prefix)
    {
        if (string.IsNullOrWhiteSpace(country)) return (false, prefix + "home country is missing");
        return CountryCode.Parse(country, out _) ? (true, "") : (false, prefix + $"home country '{country}' is not recognised");
    }

    /// <summary>
    /// A bank account needs a 6-digit BSB (a dash or spaces may separate its halves) and an
    /// account number of 1 to 9 digits.
    /// </summary>
    public static (bool success, string message) ValidateBankAccount(string? bsb, string? accountNumber)
    {
        var bsbDigits = new string((bsb ?? "").Where(c => c != '-' && c != ' ').ToArray());
        if (bsbDigits.Length != 6 || !bsbDigits.All(char.IsAsciiDigit))
            return (false, $"BSB '{bsb}' must be 6 digits");
        var account = (accountNumber ?? "").Trim();
        if (account.Length is < 1 or > 9 || !account.All(char.IsAsciiDigit))
            return (false, $"Account number '{accountNumber}' must be 1 to 9 digits");
        return (true, "");
    }
}
