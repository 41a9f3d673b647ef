namespace Talredex.Super.Saff;

/// <summary>
/// SAFF v1.0 employee record. SAFF record type code "024" per the SAFF Guide
/// Release 1.0 file layout.
///
/// <para>v1.0 vs v2.0:</para>
/// <list type="bullet">
///   <item><description>v1.0 carries DOB as a top-level employee field (this record).</description></item>
///   <item><description>v2.0 (December 2019) moved DOB into the entitlement record
///   (Talredex.Super.Saff20.SaffEntitlement.EntitlementDob).</description></item>
///   <item><description>v1.0's TFN-or-employee-ID field is K23L(9) per spec — could
///   carry either value. v2.0's EmployeeId is K24L(40), so v2.0 may rely on a
///   separate TFN-only top-level field where v1.0 had the dual TFN/ID slot.</description></item>
/// </list>
/// </summary>
public record SaffEmployee(
    string? TfnOrEmployeeId, // K23L(9)
    string? NameTitle, // K24L(30)
    string? NameSuffix, // K25L(30)
    string? FamilyName, // K26L(40) — required
    string? GivenName, // K27L(40)
    string? OtherGivenName, // K28L(40)
    SaffSexCode? Sex, // K29L(1)
    DateOnly? BirthDate, // K30D — DOB (v1.0 location; v2.0 moved to entitlement K14D)
    string? AddressUsageCode, // K31L(3)
    string? AddressLine1, // K32L(40)
    string? AddressLine2, // K33L(40)
    string? AddressLine3, // K34L(40)
    string? AddressLine4, // K35L(40)
    string? Suburb, // K36L(40)
    string? Postcode, // K37L(4)
    string? StateCode, // K38L(3)
    string? CountryCode, // K39L(2)
    string? Email, // K40L(50)
    string? PhoneLandline, // K41L(30)
    string? PhoneMobile, // K42L(30)
    string? FundMemberNumber, // K43L(20)
    string? PayrollEmployeeNumber, // K44L(12)
    DateOnly? EmploymentEndDate = null, // K45D
    string? EmploymentEndReason = null) // K46L(2)
{
    /// <summary>Address usage code for a residential address.</summary>
    public const string ResidentialAddressUsageCode = "RES";

    /// <summary>Country code for Australia.</summary>
    public const string AustraliaCountryCode = "au";
}
