using Yummy.Employees.Employment;

namespace NorraRel.Farm.Contracts;

public interface IEmploymentWorkspaceSource
{
    Task<HostAllocationOptionsPayload> GetHostAllocationOptionsAsync(CancellationToken cancellationToken = default);

    Task<HostAllocationCohortPayload> GetHostAllocationCohortAsync(HostAllocationCohortRequest request, CancellationToken cancellationToken = default);

    Task<HostAllocationPreviewPayload> PreviewHostAllocationAsync(HostAllocationPreviewRequest request, CancellationToken cancellationToken = default);

    Task<HostAllocationHomeGapCountsPayload> GetHomeGapCountsAsync(DateTime from, CancellationToken cancellationToken = default);

    Task<HostAllocationHomeGapScanPayload> ScanHomeGapsAsync(string hostOrganisationCode, DateTime from, CancellationToken cancellationToken = default);

    Task<HostAllocationReversePreviewPayload> PreviewReverseAllocationAsync(HostAllocationReversePreviewRequest request, CancellationToken cancellationToken = default);

    Task<EmploymentBulkOptionsPayload> GetBulkOptionsAsync(CancellationToken cancellationToken = default);

    Task<EmploymentBulkCandidatesPayload> GetBulkCandidatesAsync(EmploymentBulkCohort cohort, DateTime from, int? sourceContractorId, CancellationToken cancellationToken = default);

    Task<EmploymentConditionsCandidatesPayload> GetConditionsCandidatesAsync(DateTime periodFrom, DateTime periodThrough, DateTime effectiveDate, int? sourceContractorId, CancellationToken cancellationToken = default);

    Task<EmploymentBulkPreviewPayload> PreviewBulkTransitionAsync(EmploymentBulkPreviewRequest request, CancellationToken cancellationToken = default);

    Task<EmploymentTerminationPreviewPayload> PreviewTerminationAsync(EmploymentTerminationPreviewRequest request, CancellationToken cancellationToken = default);

    Task<EmploymentConditionsPreviewPayload> PreviewConditionsAsync(EmploymentConditionsPreviewRequest request, CancellationToken cancellationToken = default);

    Task<EmploymentWorkspaceEmployeeSearchPayload> SearchEmployeesAsync(string search, CancellationToken cancellationToken = default);

    Task<EmploymentWorkspaceDetailPayload> GetEmployeeAsync(int employeeId, CancellationToken cancellationToken = default);

    Task<EmployeeEmploymentDeepScanPayload> DeepScanEmployeeAsync(int employeeId, CancellationToken cancellationToken = default);
}
