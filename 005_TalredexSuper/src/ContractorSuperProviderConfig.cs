// =============================================================================
// SAFF — THE CONTRACTOR SUPERANNUATION FUND MODULE
// =============================================================================
// NAMESPACE:   Talredex.Super
// =============================================================================
// PURPOSE:     Domain shape of the per-provider payment configuration — identity
//              plus payment-method detail (client ID, account number, payment
//              bank, payment setup / setup-missing-for-refunds status).
// =============================================================================

using System;

namespace Talredex.Super;

/// <summary>
/// One provider this contractor actively remits super to, with that provider's
/// payment preferences.
/// </summary>
public record ContractorSuperProviderConfig(
    int ContractorId,
    SuperProvider Provider,
    ContractorSuperProviderStatus Status,
    DateOnly? PaydaySuperBeginDate,
    string? ClientId,
    string? AccountNumber,
    PaymentBankSource PaymentBankSource,
    ProviderPaymentSetupStatus? PaymentSetupStatus,
    ProviderPaymentSetupStatus? RefundSetupStatus,
    bool AutoPayEnabled,
    bool AutoSendEnabled,
    DateTimeOffset? LastValidatedAt,
    string? Notes);
