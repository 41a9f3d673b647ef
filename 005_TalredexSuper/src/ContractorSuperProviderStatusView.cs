
/*
 * Read-only snapshot of a contractor's super provider setup that pairs raw values with Has/Is
 * flags and the missing prerequisites.
 */
namespace Talredex.Super;

/// <summary>
/// Record equality compares both lists by reference, so views with equal list contents are still
/// unequal unless they share list instances.
/// </summary>
public record ContractorSuperProviderStatusView(
    int ContractorId,
    SuperProvider Provider,
    ContractorSuperProviderStatus? ProviderStatus,
    ContractorPaydaySuperReadinessStatus ReadinessStatus,
    DateOnly? PaydaySuperBeginDate,
    string? ClientId,
    string? AccountNumber,
    PaymentBankSource PaymentBankSource,
    bool HasProviderSetup,
    bool HasPaydaySuperBeginDate,
    bool IsOzediProviderSelected,
    bool HasClientId,
    bool HasAccountNumber,
    bool HasPaymentBankSource,
    bool IsPaymentSetupReady,
    bool HasBeenValidated,
    bool IsTestOrganisation,
    OzediApiEnvironment OzediEnvironment,
    bool IsReady,
    IReadOnlyList<ContractorPaydaySuperMissingPrerequisite> MissingPrerequisites,
    IReadOnlyList<string> MissingPrerequisiteMessages);
