/*
 * Defines two immutable command records: one carries a contractor's full super provider
 * configuration, the other records a provider validation result with its timestamp and who
 * validated it.
 */
using System;

namespace Talredex.Super;

public record ConfigureContractorSuperProviderCommand(
    Guid MessageGuid,
    int ContractorId,
    SuperProvider Provider,
    ContractorSuperProviderStatus Status,
    DateOnly? PaydaySuperBeginDate,
    string ClientId,
    string AccountNumber,
    PaymentBankSource PaymentBankSource,
    ProviderPaymentSetupStatus? PaymentSetupStatus,
    ProviderPaymentSetupStatus? RefundSetupStatus,
    bool AutoPayEnabled,
    bool AutoSendEnabled,
    string Notes) : ICommand;

/// <summary>
/// Unlike the configure command, both setup statuses here are required rather than nullable, and
/// the validation time keeps its UTC offset.
/// </summary>
public record RecordContractorSuperProviderValidationCommand(
    Guid MessageGuid,
    int ContractorId,
    SuperProvider Provider,
    string ClientId,
    string AccountNumber,
    ProviderPaymentSetupStatus PaymentSetupStatus,
    ProviderPaymentSetupStatus RefundSetupStatus,
    DateTimeOffset ValidatedAt,
    string ValidatedBy) : ICommand;
