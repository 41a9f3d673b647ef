using Talredex.Super.Saff;

namespace Talredex.Super;

/// <summary>Employee superannuation profile.</summary>
public record SuperEmployeeProfile(
    int EmployeeId,
    string FamilyName,
    string GivenName,
    string? OtherGivenName,
    SaffSexCode? Sex,
    DateOnly? BirthDate,
    string? TaxFileNumber,
    string? AddressLine1,
    string? Suburb,
    string? Postcode,
    string? StateCode,
    string? CountryCode,
    string? Email,
    string? PhoneLandline,
    string? PhoneMobile,
    string? SuperFundName,
    string? SuperFundUsi,
    string? SuperFundMemberNumber);
