/*
 * Immutable records hold a SAFF contribution file's header, sender and payer details. A header's
 * message action defaults to a contribution transaction request when none is given.
 */
namespace Talredex.Super.Saff;

public record SaffFileHeader(
    string Version,
    bool NegativesSupported,
    string FileId,
    SaffMessageActionType MessageActionType = SaffMessageActionType.ContributionTransactionRequest);

public record SaffSender(
    string Abn,
    string OrganisationName,
    string ContactFamilyName,
    string ContactGivenName,
    string ContactOtherGivenName,
    string ContactEmail,
    string ContactPhone);

public record SaffPayer(
    string Abn,
    string OrganisationName,
    string Bsb,
    string AccountNumber,
    string BankAccountName);
