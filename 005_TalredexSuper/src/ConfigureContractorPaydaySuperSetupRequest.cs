
/*
 * Immutable request record; every field except PaymentBankSource is declared nullable.
 */
namespace Talredex.Super;

public record ConfigureContractorPaydaySuperSetupRequest(
    DateTime? PaydaySuperBeginDate,
    string? ClientId,
    string? AccountNumber,
    PaymentBankSource PaymentBankSource,
    string? Notes);
