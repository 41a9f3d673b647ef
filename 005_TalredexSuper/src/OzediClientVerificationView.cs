/*
 * Holds the result of checking a contractor's Ozedi client setup as one positional record, with
 * each individual check kept as its own flag next to the overall status and messages.
 */
using System.Collections.Generic;

namespace Talredex.Super;

/// <summary>
/// IsVerified is a separate field from Status, and nothing in this record keeps the two in step.
/// </summary>
public record OzediClientVerificationView(
    int ContractorId,
    OzediApiEnvironment Environment,
    OzediClientVerificationStatus Status,
    bool IsVerified,
    string? ClientId,
    string? AccountNumber,
    bool ClientFound,
    bool ClientIsActive,
    bool AccountNumberMatches,
    bool PaymentConfigurationFound,
    OzediPaymentMethod PaymentMethod,
    ProviderPaymentSetupStatus PaymentSetupStatus,
    ProviderPaymentSetupStatus RefundSetupStatus,
    IReadOnlyList<string> Messages);
