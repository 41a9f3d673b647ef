/*
 * Positional record grouping a contractor's organisation, contact and bank details.
 */
namespace Talredex.Super;

/// <summary>
/// DefaultFundUsi is optional and defaults to null.
/// </summary>
public record PaydaySuperEmployerContext(
    int ContractorId,
    string? Abn,
    string OrganisationName,
    string ContactName,
    string ContactEmail,
    string ContactPhone,
    string? BankBsb,
    string? BankAccountNumber,
    string? BankAccountName,
    string? DefaultFundUsi = null);
