/*
 * Declares the asynchronous contracts behind payday super: contractor provider setup and its
 * verification against Ozedi, the Ozedi maintenance API, a super fund catalog, payday super runs
 * and the gateways that send their artifacts to a provider, plus liability and employee readiness
 * sources. Every method takes an optional CancellationToken and reports its outcome through a
 * Result, Result<T> or CommandResult wrapper. The types link the steps: the
 * PaydaySuperArtifactSummary that IPaydaySuperRunStore.GenerateArtifactAsync returns is what
 * ISuperProviderGateway checks or submits, and each gateway call yields a ProviderAttemptSummary.
 */
namespace Talredex.Super
{
    /// <summary>
    /// Reads a contractor's payday super status by contractor id alone, whereas
    /// IContractorSuperProviderStore.GetStatusAsync returns the same view type but also needs an
    /// organisation code.
    /// </summary>
    public interface IContractorPaydaySuperStatusQuery
    {
        System.Threading.Tasks.Task<Result<ContractorSuperProviderStatusView>> GetPaydaySuperStatusAsync(
            int contractorId,
            System.Threading.CancellationToken cancellationToken = default);
    }

    public interface IContractorPaydaySuperSetupClient
    {
        /// <summary>
        /// Returns a plain Result with no payload, so callers learn only whether applying the setup
        /// request for that contractor succeeded.
        /// </summary>
        System.Threading.Tasks.Task<Result> ConfigurePaydaySuperSetupAsync(
            int contractorId,
            ConfigureContractorPaydaySuperSetupRequest request,
            System.Threading.CancellationToken cancellationToken = default);
    }

    public interface IContractorPaydaySuperVerificationClient
    {
        /// <summary>
        /// Returns the same OzediClientVerificationView as
        /// IContractorOzediSetupVerifier.VerifyExistingClientAsync but takes only the contractor
        /// id, with no organisation code.
        /// </summary>
        System.Threading.Tasks.Task<Result<OzediClientVerificationView>> VerifyExistingPaydaySuperClientAsync(
            int contractorId,
            System.Threading.CancellationToken cancellationToken = default);
    }

    public interface IContractorSuperProviderStore
    {
        /// <summary>
        /// Configuration is looked up by both contractor id and SuperProvider value.
        /// </summary>
        System.Threading.Tasks.Task<Result<ContractorSuperProviderConfig>> GetAsync(
            int contractorId,
            SuperProvider provider,
            System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<Result<ContractorSuperProviderStatusView>> GetStatusAsync(
            int contractorId,
            string organisationCode,
            System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Writes take command objects and return CommandResult, while the reads in this interface
        /// return Result&lt;T&gt;.
        /// </summary>
        System.Threading.Tasks.Task<CommandResult> ConfigureAsync(
            ConfigureContractorSuperProviderCommand command,
            System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<CommandResult> RecordValidationAsync(
            RecordContractorSuperProviderValidationCommand command,
            System.Threading.CancellationToken cancellationToken = default);
    }

    public interface IContractorOzediSetupVerifier
    {
        System.Threading.Tasks.Task<Result<OzediClientVerificationView>> VerifyExistingClientAsync(
            string organisationCode,
            int contractorId,
            System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Same inputs as VerifyExistingClientAsync plus validatedBy; both return the verification
        /// view.
        /// </summary>
        System.Threading.Tasks.Task<Result<OzediClientVerificationView>> VerifyAndRecordExistingClientAsync(
            string organisationCode,
            int contractorId,
            string validatedBy,
            System.Threading.CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Every call takes an OzediApiEnvironment, so one client serves both Sandpit and Production,
    /// and client lookups identify the client by a string id.
    /// </summary>
    public interface IOzediMaintenanceClient
    {
        System.Threading.Tasks.Task<Result<OzediAuthenticationResult>> AuthenticateAsync(
            OzediApiEnvironment environment,
            System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<Result<OzediClientInfo>> RegisterClientAsync(
            OzediApiEnvironment environment,
            OzediClientRegistrationRequest request,
            System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<Result<OzediClientInfo>> GetClientInfoAsync(
            OzediApiEnvironment environment,
            string clientId,
            System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<Result<OzediPaymentConfiguration>> GetPaymentConfigurationAsync(
            OzediApiEnvironment environment,
            string clientId,
            System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns the downloaded CSV as one string rather than as parsed rows.
        /// </summary>
        System.Threading.Tasks.Task<Result<string>> DownloadFundValidationCsvAsync(
            OzediApiEnvironment environment,
            System.Threading.CancellationToken cancellationToken = default);
    }

    public interface ISuperFundCatalogQuery
    {
        System.Threading.Tasks.Task<Result<SuperFundCatalogRow>> ResolveUsiAsync(
            string usi,
            System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// maxResults defaults to 20 when the caller omits it.
        /// </summary>
        System.Threading.Tasks.Task<Result<System.Collections.Generic.IReadOnlyList<SuperFundCatalogRow>>> SearchAsync(
            string text,
            int maxResults = 20,
            System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<Result<SuperFundCatalogStatus>> GetStatusAsync(
            System.Threading.CancellationToken cancellationToken = default);
    }

    public interface ISuperFundCatalogStore
    {
        /// <summary>
        /// Takes the whole record list with a single fvsFileDate and returns refresh statistics for
        /// the batch.
        /// </summary>
        System.Threading.Tasks.Task<Result<SuperFundCatalogRefreshStats>> UpsertAsync(
            System.Collections.Generic.IReadOnlyList<SuperFundCatalogRecord> records,
            System.DateTime fvsFileDate,
            System.Threading.CancellationToken cancellationToken = default);
    }

    public interface ISuperProviderGateway
    {
        /// <summary>
        /// Identifies the SuperProvider value this gateway serves.
        /// </summary>
        SuperProvider Provider { get; }

        System.Threading.Tasks.Task<Result<ProviderAttemptSummary>> CheckOnlyAsync(
            PaydaySuperArtifactSummary artifact,
            System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<Result<ProviderAttemptSummary>> SubmitAsync(
            PaydaySuperArtifactSummary artifact,
            System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes only an externalReference string rather than the artifact summary the other two
        /// calls use.
        /// </summary>
        System.Threading.Tasks.Task<Result<ProviderAttemptSummary>> PollStatusAsync(
            string externalReference,
            System.Threading.CancellationToken cancellationToken = default);
    }

    public interface IPaydaySuperRunStore
    {
        /// <summary>
        /// Runs are addressed by Guid here, while the contractor-facing interfaces use int ids.
        /// </summary>
        System.Threading.Tasks.Task<Result<PaydaySuperRunReview>> GetRunReviewAsync(
            System.Guid paydaySuperRunGuid,
            System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<CommandResult> BuildRunAsync(
            BuildPaydaySuperRunCommand command,
            System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<Result<PaydaySuperArtifactSummary>> GenerateArtifactAsync(
            GeneratePaydaySuperArtifactCommand command,
            System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<CommandResult> RecordProviderAttemptAsync(
            RecordProviderAttemptCommand command,
            System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<CommandResult> ApplyProviderStatusAsync(
            ApplyProviderStatusCommand command,
            System.Threading.CancellationToken cancellationToken = default);
    }

    public interface ISuperLiabilitySource
    {
        /// <summary>
        /// Reads liability lines for one contractor between two DateOnly bounds, which carry no
        /// time part.
        /// </summary>
        System.Threading.Tasks.Task<Result<System.Collections.Generic.IReadOnlyList<SuperLiabilityLine>>> ReadLiabilitiesAsync(
            int contractorId,
            System.DateOnly liabilityStartDate,
            System.DateOnly liabilityEndDate,
            System.Threading.CancellationToken cancellationToken = default);
    }

    public interface ISuperReadinessService
    {
        /// <summary>
        /// Readiness is evaluated for one employee of one contractor as at asOfDate.
        /// </summary>
        System.Threading.Tasks.Task<Result<EmployeeSuperReadiness>> GetEmployeeSuperReadinessAsync(
            int contractorId,
            int employeeId,
            System.DateOnly asOfDate,
            System.Threading.CancellationToken cancellationToken = default);
    }
}
