using Yummy.Work.Reporting;

namespace Yummy.Reporter.Work;

/// <summary>
/// The outcome of resolving a report request against the caller's access and the organisation's
/// Work-report policy. Only an allowed outcome carries a policy.
/// </summary>
public sealed record RecordedWorkApplicationPolicyResolution(
    RecordedWorkApplicationPolicyDecision Decision,
    RecordedWorkOrganisationPolicy? Policy)
{
    public bool Allowed => Decision == RecordedWorkApplicationPolicyDecision.Allowed && Policy is not null;
}

/// <summary>
/// Resolves the runtime policy of a report request: first whether the caller may run it (signed in,
/// in the organisation, with the permission), then the organisation's policy, which is read only
/// for an allowed caller.
/// </summary>
public sealed class RecordedWorkApplicationPolicyAdapter
{
    private readonly Func<RecordedWorkReportRequest, CancellationToken, Task<RecordedWorkApplicationPolicyDecision>> authorize;
    private readonly IRecordedWorkOrganisationPolicySource policySource;

    public RecordedWorkApplicationPolicyAdapter(
        Func<RecordedWorkReportRequest, CancellationToken, Task<RecordedWorkApplicationPolicyDecision>> authorize,
        IRecordedWorkOrganisationPolicySource policySource)
    {
        this.authorize = authorize ?? throw new ArgumentNullException(nameof(authorize));
        this.policySource = policySource ?? throw new ArgumentNullException(nameof(policySource));
    }

    public async Task<RecordedWorkApplicationPolicyResolution> ResolveAsync(RecordedWorkReportRequest request, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(request);
        var decision = await authorize(request, cancellationToken);
        if (decision != RecordedWorkApplicationPolicyDecision.Allowed)
            return new(decision, null);
        var policy = await policySource.GetAsync(request.Scope.OrgCode, cancellationToken);
        policy.Validate();
        return new(decision, policy);
    }
}
