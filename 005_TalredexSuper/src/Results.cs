/*
 * Defines the enums for payday super: providers, run types and statuses, line statuses and
 * inclusion decisions, block reasons and who raised them, contractor and employee readiness, Ozedi
 * environments and verification outcomes, payment setup and methods, artifact kinds and lifecycle,
 * and provider attempts. No member sets an explicit value, so each member's number is its position
 * counted from zero, and default(T) is the first member, for example Unknown for SuperProvider,
 * Draft for PaydaySuperRunStatus and Sandpit for OzediApiEnvironment. Inserting or reordering
 * members therefore shifts the numbers of every member that follows.
 */
namespace Talredex.Super
{
    public enum SuperProvider
    {
        Unknown,
        Ozedi,
        SingleTouch
    }

    public enum PaydaySuperRunType
    {
        Weekly,
        AdHoc,
        Onboarding,
        SweepUp,
        Monthly
    }

    /// <summary>
    /// Numbers run from Draft = 0 to Failed = 12 in declaration order.
    /// </summary>
    public enum PaydaySuperRunStatus
    {
        Draft,
        NeedsAttention,
        ReadyForExport,
        Exported,
        CheckOnlyInProgress,
        CheckOnlyPassed,
        SubmitInProgress,
        UploadReady,
        PaymentPending,
        Completed,
        CompletedPartial,
        Cancelled,
        Failed
    }

    public enum PaydaySuperLineStatus
    {
        Included,
        Blocked,
        OnHold,
        Exported,
        Submitted,
        Accepted,
        Rejected,
        Remediated,
        Cancelled
    }

    public enum PaydaySuperInclusionDecision
    {
        Included,
        ExcludedSystem,
        ExcludedUser,
        Deferred,
        OnHold
    }

    /// <summary>
    /// None is 0, so a default-initialised reason means no block; the values run up to
    /// EmployeePhoneInvalid = 21.
    /// </summary>
    public enum PaydaySuperBlockReason
    {
        None,
        TfnMissing,
        TfnInvalid,
        EmployeeNameMissing,
        EmployeeDateOfBirthMissing,
        EmployeeAddressMissing,
        FundMissing,
        FundUsiMissing,
        MemberNumberMissing,
        OnHoldSuperDetails,
        OnHoldPendingMvr,
        OnHoldFundChange,
        MvrFundNotReady,
        MvrFailedDetailsMismatch,
        SmsfAbnMissing,
        SmsfEsaMissing,
        SmsfBankMissing,
        NegativeAmount,
        ZeroAmount,
        EmployeeSexMissing,
        MemberNumberInvalid,
        EmployeePhoneInvalid
    }

    public enum PaydaySuperBlockSource
    {
        Unknown,
        Talredex,
        Provider,
        User
    }

    public enum ContractorPaydaySuperReadinessStatus
    {
        NotSetUp,
        NeedsLocalPrerequisites,
        NeedsOzediClientId,
        NeedsVerification,
        PaymentSetupPending,
        Ready,
        Suspended,
        Archived
    }

    /// <summary>
    /// There is no Unknown or None member here, so the default value is ProviderSetup = 0.
    /// </summary>
    public enum ContractorPaydaySuperMissingPrerequisite
    {
        ProviderSetup,
        PaydaySuperBeginDate,
        OzediProvider,
        OzediClientId,
        OzediAccountNumber,
        PaymentBankSource,
        PaymentSetupReady,
        LastValidatedAt
    }

    public enum EmployeeSuperReadinessStatus
    {
        Unknown,
        Ready,
        Warning,
        Blocked,
        OnHold
    }

    public enum ContractorSuperProviderStatus
    {
        NotStarted,
        NeedsSetup,
        Ready,
        Suspended,
        Archived
    }

    /// <summary>
    /// Sandpit is 0, so an environment left unset defaults to Sandpit rather than Production.
    /// </summary>
    public enum OzediApiEnvironment
    {
        Sandpit,
        Production
    }

    public enum OzediClientVerificationStatus
    {
        Unknown,
        LocalSetupIncomplete,
        ClientLookupFailed,
        ClientInactive,
        AccountNumberMismatch,
        PaymentConfigurationMissing,
        PaymentSetupPending,
        ReadyToRecord
    }

    public enum ProviderPaymentSetupStatus
    {
        Unknown,
        NotConfigured,
        Pending,
        Ready,
        Failed
    }

    public enum OzediPaymentMethod
    {
        Unknown,
        Manual,
        ZeptoPayTo,
        ZeptoTransfer,
        RewardPay
    }

    public enum PaymentBankSource
    {
        Unknown,
        Contractor,
        ProviderPortal,
        Manual,
        ClientDirect,
        OzediLimitedClearingAccount
    }

    public enum PaydaySuperArtifactType
    {
        ContributionUpload,
        PaymentFile
    }

    public enum PaydaySuperArtifactPurpose
    {
        Validation,
        Submission,
        Payment
    }

    public enum PaydaySuperArtifactFormat
    {
        Saff,
        OzediJson,
        Csv,
        Aba
    }

    public enum PaydaySuperArtifactLifecycleStatus
    {
        Generated,
        Exported,
        Rejected,
        Accepted,
        Superseded,
        Abandoned
    }

    public enum ProviderAttemptKind
    {
        PortalExport,
        CheckOnly,
        Submit,
        StatusPoll,
        PaymentFileDownload,
        Webhook,
        MemberVerification
    }

    public enum ProviderAttemptStatus
    {
        Pending,
        InProgress,
        Passed,
        Accepted,
        Rejected,
        Failed,
        Superseded,
        Abandoned
    }
}
