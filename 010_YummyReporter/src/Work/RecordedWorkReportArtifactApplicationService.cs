/*
 * Builds a recorded-work report artifact for a scoped request once runtime policy allows it. The
 * request is first normalized and validated, then policy is resolved, and a denial returns at once
 * with no artifact. When allowed, the artifact comes from one of three paths. Host labour cost
 * rows are projected to payroll, and a reconciliation source is projected to summary or detail;
 * each of these runs only if its optional query was supplied. Otherwise the general report runs
 * under the resolved execution policy. Each path creates a fresh artifact service whose authorizer
 * accepts only the artifact ID and scope of this resolved request.
 */
using Punfai.Report;
using Yummy.Work.Reporting;

namespace Yummy.Reporter.Work;

/// <summary>
/// The complete set of scope values selected by compiled Host UI wiring.
/// This contains no caller-asserted ownership, role, catalogue ID, or download
/// target.
/// </summary>
public sealed record RecordedWorkReportArtifactApplicationRequest(
    RecordedWorkReportScope Scope,
    RecordedWorkReportArtifactId ArtifactId)
{
    /// <summary>
    /// A null Scope stays null here and is left for Validate to reject with its own message.
    /// </summary>
    public RecordedWorkReportArtifactApplicationRequest Normalize() =>
        this with { Scope = Scope?.Normalize()! };

    /// <summary>
    /// The catalogue lookup's result is discarded; the call exists only for whatever check Get
    /// applies to ArtifactId.
    /// </summary>
    public void Validate()
    {
        if (Scope is null) throw new InvalidOperationException("A recorded-work artifact scope is required.");
        Scope.Validate();
        _ = RecordedWorkReportArtifactCatalog.Get(ArtifactId);
    }

    /// <summary>
    /// Validates first, then takes the lens from the catalogue entry for ArtifactId rather than
    /// from the caller.
    /// </summary>
    public RecordedWorkReportRequest ReportRequest()
    {
        Validate();
        return new RecordedWorkReportRequest(Scope, RecordedWorkReportArtifactCatalog.Get(ArtifactId).RequiredLens);
    }
}

public sealed record RecordedWorkReportArtifactApplicationResult(
    RecordedWorkApplicationPolicyResolution PolicyResolution,
    RecordedWorkReportArtifact Artifact)
{
    /// <summary>
    /// Both conditions are needed because a denied resolution comes with a null artifact.
    /// </summary>
    public bool Succeeded => PolicyResolution?.Allowed == true && Artifact is not null;
}

/// <summary>
/// Compiled Host boundary for artifact generation. Runtime policy is resolved
/// first and only the server catalogue entry is passed to the port-agnostic
/// transformer. Hidden artifacts, unknown artifact IDs, unapproved TODGO report
/// costs, binary rendering detail, and handler details remain inaccessible.
/// </summary>
public sealed class RecordedWorkReportApplicationService : IRecordedWorkReportApplicationService
{
    private readonly RecordedWorkApplicationPolicyAdapter policyAdapter;
    private readonly RecordedWorkReportService reportService;
    private readonly RecordedWorkReportArtifactDeliveryPolicy deliveryPolicy;
    /// <summary>
    /// Both queries are optional; when either is null, its artifact IDs fall through to the general
    /// report path.
    /// </summary>
    private readonly IHostLabourCostQuery? hostLabourCostQuery;
    private readonly IHostLabourCostReconciliationQuery? hostLabourCostReconciliationQuery;

    public RecordedWorkReportApplicationService(
        RecordedWorkApplicationPolicyAdapter policyAdapter,
        RecordedWorkReportService reportService,
        RecordedWorkReportArtifactDeliveryPolicy deliveryPolicy,
        IHostLabourCostQuery? hostLabourCostQuery = null,
        IHostLabourCostReconciliationQuery? hostLabourCostReconciliationQuery = null)
    {
        this.policyAdapter = policyAdapter ?? throw new ArgumentNullException(nameof(policyAdapter));
        this.reportService = reportService ?? throw new ArgumentNullException(nameof(reportService));
        this.deliveryPolicy = deliveryPolicy ?? throw new ArgumentNullException(nameof(deliveryPolicy));
        this.hostLabourCostQuery = hostLabourCostQuery;
        this.hostLabourCostReconciliationQuery = hostLabourCostReconciliationQuery;
        // The delivery policy is checked once, here at construction, rather than on each request.
        deliveryPolicy.Validate();
    }

    public async Task<RecordedWorkReportArtifactApplicationResult> CreateArtifactAsync(
        RecordedWorkReportArtifactApplicationRequest request,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(request);
        // Normalizing before validation means the checks, the policy resolution and the
        // authorizer's scope comparison all see the normalized scope.
        request = request.Normalize();
        request.Validate();
        cancellationToken.ThrowIfCancellationRequested();

        var reportRequest = request.ReportRequest();
        var resolution = await policyAdapter.ResolveAsync(reportRequest, cancellationToken);
        // No query, report or artifact work runs for a denied request.
        if (!resolution.Allowed) return new(resolution, null!);

        if (request.ArtifactId == RecordedWorkReportArtifactId.HostLabourCosts
            && hostLabourCostQuery is not null)
        {
            var rows = await hostLabourCostQuery.GetAsync(request.Scope, cancellationToken);
            var payroll = PayrollReadyHostLabourProjector.Project(rows);
            var payrollService = new RecordedWorkReportArtifactService(
                new ResolvedRequestAuthorizer(request),
                deliveryPolicy);
            var payrollArtifact = await payrollService.CreateAsync(
                new RecordedWorkReportArtifactRequest(request.ArtifactId), payroll, cancellationToken);
            return new(resolution, payrollArtifact);
        }

        // Both reconciliation artifact IDs share one source fetch; the ID then selects the summary
        // or the detail projector.
        if ((request.ArtifactId == RecordedWorkReportArtifactId.HostLabourReconciliation
            || request.ArtifactId == RecordedWorkReportArtifactId.HostLabourReconciliationDetail)
            && hostLabourCostReconciliationQuery is not null)
        {
            var reconciliationSource = await hostLabourCostReconciliationQuery.GetReconciliationAsync(request.Scope, cancellationToken);
            var reconciliationService = new RecordedWorkReportArtifactService(
                new ResolvedRequestAuthorizer(request),
                deliveryPolicy);
            var reconciliationArtifact = request.ArtifactId == RecordedWorkReportArtifactId.HostLabourReconciliation
                ? await reconciliationService.CreateAsync(
                    new RecordedWorkReportArtifactRequest(request.ArtifactId),
                    HostLabourReconciliationProjector.Project(reconciliationSource),
                    cancellationToken)
                : await reconciliationService.CreateAsync(
                    new RecordedWorkReportArtifactRequest(request.ArtifactId),
                    HostLabourReconciliationDetailProjector.Project(reconciliationSource),
                    cancellationToken);
            return new(resolution, reconciliationArtifact);
        }

        // The execution policy is derived from the resolved policy for the lens that the catalogue
        // assigned.
        var result = await reportService.ExecuteAsync(
            reportRequest, resolution.Policy.ExecutionPolicy(reportRequest.Lens), cancellationToken);
        var recordedWorkService = new RecordedWorkReportArtifactService(
            new ResolvedRequestAuthorizer(request),
            deliveryPolicy);
        var artifact = await recordedWorkService.CreateAsync(
            new RecordedWorkReportArtifactRequest(request.ArtifactId), result, cancellationToken);
        return new(resolution, artifact);
    }

    /// <summary>
    /// Binds artifact authorization to the request that policy already approved, so the artifact
    /// service can only produce that artifact for that exact scope.
    /// </summary>
    private sealed class ResolvedRequestAuthorizer : IRecordedWorkReportArtifactAuthorizer
    {
        private readonly RecordedWorkReportArtifactApplicationRequest resolvedRequest;

        public ResolvedRequestAuthorizer(RecordedWorkReportArtifactApplicationRequest resolvedRequest)
            => this.resolvedRequest = resolvedRequest;

        public Task<bool> AuthorizeAsync(
            RecordedWorkReportArtifactRequest request,
            RecordedWorkReportScope scope,
            CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var requested = resolvedRequest.Scope;
            // The incoming scope is normalized so it compares like the requested scope, which was
            // normalized on entry.
            scope = scope?.Normalize()!;
            // OrgCode is matched case-insensitively, the period bounds exactly, and contractor IDs
            // element by element in order.
            var scopeMatches = scope is not null
                && string.Equals(scope.OrgCode, requested.OrgCode, StringComparison.OrdinalIgnoreCase)
                && scope.PeriodStart == requested.PeriodStart
                && scope.PeriodEnd == requested.PeriodEnd
                && scope.ContractorIds.SequenceEqual(requested.ContractorIds);
            // A null request gives a null ArtifactId, which never equals the resolved ID, so it is
            // refused.
            return Task.FromResult(request?.ArtifactId == resolvedRequest.ArtifactId && scopeMatches);
        }
    }
}
