/*
 * Stands in for an employment workspace source in a host without employment support. Each method
 * does no lookup and returns a finished payload with empty collections and a message saying the
 * feature is unavailable, so callers can show an empty workspace with that message. No state is
 * shared, calls need no order, and the cancellation token is never checked. Only
 * DeepScanEmployeeAsync builds on another method here.
 */
using Yummy.Employees.Employment;
using NorraRel.Farm.Contracts;
namespace NorraRel.Farm.Services;
public sealed class NotSupportedEmploymentWorkspaceSource : IEmploymentWorkspaceSource
{
    public Task<HostAllocationOptionsPayload> GetHostAllocationOptionsAsync(CancellationToken cancellationToken = default)
        => Task.FromResult(new HostAllocationOptionsPayload([], "Host allocation is unavailable in this host."));

    public Task<HostAllocationCohortPayload> GetHostAllocationCohortAsync(HostAllocationCohortRequest request, CancellationToken cancellationToken = default)
        => Task.FromResult(new HostAllocationCohortPayload([], request.From, DateTime.Today, "Host allocation is unavailable in this host."));

    public Task<HostAllocationPreviewPayload> PreviewHostAllocationAsync(HostAllocationPreviewRequest request, CancellationToken cancellationToken = default)
        => Task.FromResult(new HostAllocationPreviewPayload(string.Empty, request.Cohort.TargetHostOrganisationCode, [], "Host allocation is unavailable in this host."));

    public Task<HostAllocationHomeGapCountsPayload> GetHomeGapCountsAsync(DateTime from, CancellationToken cancellationToken = default)
        => Task.FromResult(new HostAllocationHomeGapCountsPayload([], DateTime.Today, "Home-gap scanning is unavailable in this host."));

    public Task<HostAllocationHomeGapScanPayload> ScanHomeGapsAsync(string hostOrganisationCode, DateTime from, CancellationToken cancellationToken = default)
        => Task.FromResult(new HostAllocationHomeGapScanPayload(hostOrganisationCode, [], DateTime.Today, "Home-gap scanning is unavailable in this host."));

    public Task<HostAllocationReversePreviewPayload> PreviewReverseAllocationAsync(HostAllocationReversePreviewRequest request, CancellationToken cancellationToken = default)
        => Task.FromResult(new HostAllocationReversePreviewPayload(string.Empty, request.HostOrganisationCode, [], "Reverse allocation is unavailable in this host."));

    public Task<EmploymentBulkOptionsPayload> GetBulkOptionsAsync(CancellationToken cancellationToken = default)
        => Task.FromResult(new EmploymentBulkOptionsPayload([], "Bulk employment is unavailable in this host."));
    public Task<EmploymentBulkCandidatesPayload> GetBulkCandidatesAsync(EmploymentBulkCohort cohort, DateTime from, int? sourceContractorId, CancellationToken cancellationToken = default)
        => Task.FromResult(new EmploymentBulkCandidatesPayload([], "Bulk employment is unavailable in this host."));
    public Task<EmploymentConditionsCandidatesPayload> GetConditionsCandidatesAsync(DateTime periodFrom, DateTime periodThrough, DateTime effectiveDate, int? sourceContractorId, CancellationToken cancellationToken = default)
        => Task.FromResult(new EmploymentConditionsCandidatesPayload([], periodFrom, periodThrough, effectiveDate, "Employment conditions are unavailable in this host."));
    public Task<EmploymentBulkPreviewPayload> PreviewBulkTransitionAsync(EmploymentBulkPreviewRequest request, CancellationToken cancellationToken = default)
        => Task.FromResult(new EmploymentBulkPreviewPayload([], "Bulk employment is unavailable in this host."));
    public Task<EmploymentTerminationPreviewPayload> PreviewTerminationAsync(EmploymentTerminationPreviewRequest request, CancellationToken cancellationToken = default)
        => Task.FromResult(new EmploymentTerminationPreviewPayload([], "Employment termination is unavailable in this host."));
    public Task<EmploymentConditionsPreviewPayload> PreviewConditionsAsync(EmploymentConditionsPreviewRequest request, CancellationToken cancellationToken = default)
        => Task.FromResult(new EmploymentConditionsPreviewPayload([], "Employment conditions are unavailable in this host."));
    public Task<EmploymentWorkspaceEmployeeSearchPayload> SearchEmployeesAsync(string search, CancellationToken cancellationToken = default)
        => Task.FromResult(new EmploymentWorkspaceEmployeeSearchPayload([], "Employment search is unavailable in this host."));
    public Task<EmploymentWorkspaceDetailPayload> GetEmployeeAsync(int employeeId, CancellationToken cancellationToken = default)
        => Task.FromResult(new EmploymentWorkspaceDetailPayload(string.Empty, new EmploymentWorkspaceEmployee(employeeId, null, string.Empty, string.Empty, string.Empty, null, null, string.Empty, true, string.Empty, string.Empty, string.Empty, null, null, null), [], [], [], [], "Employment detail is unavailable in this host."));
    /// <summary>
    /// Awaits GetEmployeeAsync, so the deep-scan result wraps that placeholder detail, then adds an
    /// empty list, the current local time and its own message. The wrapped detail keeps the message
    /// GetEmployeeAsync set.
    /// </summary>
    public async Task<EmployeeEmploymentDeepScanPayload> DeepScanEmployeeAsync(int employeeId, CancellationToken cancellationToken = default)
        => new(await GetEmployeeAsync(employeeId, cancellationToken), [], DateTimeOffset.Now, "Employment detail is unavailable in this host.");
}
