
/*
 * Works out whether a contractor's Payday Super setup through OZEDI is ready and packs the result
 * into one status view. Evaluate reads the optional config once into a set of yes/no checks. It
 * turns each failed check into a missing-prerequisite entry, passes that list to DetermineStatus
 * to pick one readiness status, and maps each entry to a message with ToMessage. The OZEDI
 * environment comes only from the organisation code and is reported alongside the status without
 * changing it.
 */
namespace Talredex.Super;

public static class ContractorPaydaySuperReadiness
{
    public static ContractorSuperProviderStatusView Evaluate(
        int contractorId,
        ContractorSuperProviderConfig? config,
        string? organisationCode)
    {
        // An organisation code found in the test set selects Sandpit; any other code selects
        // Production.
        var environment = OzediConfiguration.TestOrganisationCodes.Contains(organisationCode)
            ? OzediApiEnvironment.Sandpit
            : OzediApiEnvironment.Production;
        var missing = new List<ContractorPaydaySuperMissingPrerequisite>();
        var hasProvider = config != null;
        var provider = config?.Provider ?? SuperProvider.Unknown;
        var providerStatus = config?.Status;
        // Comparing with true turns the null that `config?.` yields into false, so a missing
        // config reads as "not set" rather than null.
        var hasPaydaySuperBeginDate = config?.PaydaySuperBeginDate.HasValue == true;
        var hasOzediProvider = provider == SuperProvider.Ozedi;
        var hasClientId = !string.IsNullOrWhiteSpace(config?.ClientId);
        var hasAccountNumber = !string.IsNullOrWhiteSpace(config?.AccountNumber);
        // A source of Unknown counts the same as having no config at all.
        var hasPaymentBankSource = config != null
            && config.PaymentBankSource != PaymentBankSource.Unknown;
        var isPaymentSetupReady = config?.PaymentSetupStatus == ProviderPaymentSetupStatus.Ready;
        var hasLastValidatedAt = config?.LastValidatedAt.HasValue == true;

        // With no config only ProviderSetup is recorded, so the list then holds one entry rather
        // than all eight.
        if (!hasProvider)
        {
            missing.Add(ContractorPaydaySuperMissingPrerequisite.ProviderSetup);
        }
        else
        {
            // The order of these calls fixes the order of MissingPrerequisites and of the matching
            // messages; several entries can be added at once, e.g. a config with no client ID and
            // no validation time adds OzediClientId and LastValidatedAt.
            AddMissing(missing, !hasPaydaySuperBeginDate, ContractorPaydaySuperMissingPrerequisite.PaydaySuperBeginDate);
            AddMissing(missing, !hasOzediProvider, ContractorPaydaySuperMissingPrerequisite.OzediProvider);
            AddMissing(missing, !hasClientId, ContractorPaydaySuperMissingPrerequisite.OzediClientId);
            AddMissing(missing, !hasAccountNumber, ContractorPaydaySuperMissingPrerequisite.OzediAccountNumber);
            AddMissing(missing, !hasPaymentBankSource, ContractorPaydaySuperMissingPrerequisite.PaymentBankSource);
            AddMissing(missing, !isPaymentSetupReady, ContractorPaydaySuperMissingPrerequisite.PaymentSetupReady);
            AddMissing(missing, !hasLastValidatedAt, ContractorPaydaySuperMissingPrerequisite.LastValidatedAt);
        }

        // The status is derived from the same list that is returned, so IsReady and
        // MissingPrerequisites always agree.
        var status = DetermineStatus(providerStatus, missing);

        return new ContractorSuperProviderStatusView(
            ContractorId: contractorId,
            Provider: provider,
            ProviderStatus: providerStatus,
            ReadinessStatus: status,
            PaydaySuperBeginDate: config?.PaydaySuperBeginDate,
            ClientId: config?.ClientId,
            AccountNumber: config?.AccountNumber,
            PaymentBankSource: config?.PaymentBankSource ?? PaymentBankSource.Unknown,
            HasProviderSetup: hasProvider,
            HasPaydaySuperBeginDate: hasPaydaySuperBeginDate,
            IsOzediProviderSelected: hasOzediProvider,
            HasClientId: hasClientId,
            HasAccountNumber: hasAccountNumber,
            HasPaymentBankSource: hasPaymentBankSource,
            IsPaymentSetupReady: isPaymentSetupReady,
            HasBeenValidated: hasLastValidatedAt,
            IsTestOrganisation: environment == OzediApiEnvironment.Sandpit,
            OzediEnvironment: environment,
            IsReady: status == ContractorPaydaySuperReadinessStatus.Ready,
            MissingPrerequisites: missing,
            MissingPrerequisiteMessages: missing.Select(ToMessage).ToArray());
    }

    /// <summary>
    /// Picks one status by checking in a fixed priority, and the first match wins. Archived and
    /// Suspended come from the stored provider status and are checked before the missing list, so
    /// an archived config with gaps still reports Archived. For the earlier example with
    /// OzediClientId and LastValidatedAt missing, the client-ID check is reached first and gives
    /// NeedsOzediClientId.
    /// </summary>
    private static ContractorPaydaySuperReadinessStatus DetermineStatus(
        ContractorSuperProviderStatus? providerStatus,
        IReadOnlyCollection<ContractorPaydaySuperMissingPrerequisite> missing)
    {
        if (providerStatus == ContractorSuperProviderStatus.Archived)
        {
            return ContractorPaydaySuperReadinessStatus.Archived;
        }

        if (providerStatus == ContractorSuperProviderStatus.Suspended)
        {
            return ContractorPaydaySuperReadinessStatus.Suspended;
        }

        if (missing.Contains(ContractorPaydaySuperMissingPrerequisite.ProviderSetup))
        {
            return ContractorPaydaySuperReadinessStatus.NotSetUp;
        }

        // Begin date, provider choice and payment source are grouped as local setup and outrank
        // every OZEDI-side gap.
        if (missing.Contains(ContractorPaydaySuperMissingPrerequisite.PaydaySuperBeginDate)
            || missing.Contains(ContractorPaydaySuperMissingPrerequisite.OzediProvider)
            || missing.Contains(ContractorPaydaySuperMissingPrerequisite.PaymentBankSource))
        {
            return ContractorPaydaySuperReadinessStatus.NeedsLocalPrerequisites;
        }

        if (missing.Contains(ContractorPaydaySuperMissingPrerequisite.OzediClientId)
            || missing.Contains(ContractorPaydaySuperMissingPrerequisite.OzediAccountNumber))
        {
            return ContractorPaydaySuperReadinessStatus.NeedsOzediClientId;
        }

        if (missing.Contains(ContractorPaydaySuperMissingPrerequisite.PaymentSetupReady))
        {
            return ContractorPaydaySuperReadinessStatus.PaymentSetupPending;
        }

        if (missing.Contains(ContractorPaydaySuperMissingPrerequisite.LastValidatedAt))
        {
            return ContractorPaydaySuperReadinessStatus.NeedsVerification;
        }

        // Each of the eight prerequisite kinds is tested above, so Ready is reached only with an
        // empty list and a status that is neither archived nor suspended.
        return ContractorPaydaySuperReadinessStatus.Ready;
    }

    private static void AddMissing(
        ICollection<ContractorPaydaySuperMissingPrerequisite> missing,
        bool condition,
        ContractorPaydaySuperMissingPrerequisite prerequisite)
    {
        if (condition)
        {
            missing.Add(prerequisite);
        }
    }

    /// <summary>
    /// The default arm only covers enum values outside the eight listed kinds.
    /// </summary>
    private static string ToMessage(ContractorPaydaySuperMissingPrerequisite prerequisite)
        => prerequisite switch
        {
            ContractorPaydaySuperMissingPrerequisite.ProviderSetup => "Contractor Payday Super provider setup has not been created.",
            ContractorPaydaySuperMissingPrerequisite.PaydaySuperBeginDate => "Payday Super begin date is not set.",
            ContractorPaydaySuperMissingPrerequisite.OzediProvider => "OZEDI is not selected as the Payday Super provider.",
            ContractorPaydaySuperMissingPrerequisite.OzediClientId => "OZEDI Client ID is not set.",
            ContractorPaydaySuperMissingPrerequisite.OzediAccountNumber => "OZEDI account number is not set.",
            ContractorPaydaySuperMissingPrerequisite.PaymentBankSource => "Payment source or mode is not known.",
            ContractorPaydaySuperMissingPrerequisite.PaymentSetupReady => "Payment setup is not marked ready.",
            ContractorPaydaySuperMissingPrerequisite.LastValidatedAt => "OZEDI setup has not been verified.",
            _ => "Unknown Payday Super prerequisite is missing."
        };
}
