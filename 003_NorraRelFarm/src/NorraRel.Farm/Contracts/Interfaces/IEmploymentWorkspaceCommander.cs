using Talredex.Worker;
using Yummy.Employees.Employment;

namespace NorraRel.Farm.Contracts;

public interface IEmploymentWorkspaceCommander
{
    bool CanSubmit { get; }

    Task<EmploymentBulkQueueResult> QueueHostAllocationAsync(HostAllocationPreviewPayload preview, CancellationToken cancellationToken = default);

    Task<EmploymentBulkQueueResult> QueueReverseHostAllocationAsync(HostAllocationHomeGap employee, HostAllocationReverseSelection action, DateTime employmentStartDate, CancellationToken cancellationToken = default);

    Task<EmploymentBulkQueueResult> QueueHostIdentityCorrectionAsync(CorrectHostAllocationIdentityCommand command, CancellationToken cancellationToken = default);

    Task<EmploymentBulkQueueResult> QueueHostEmployeeIdentityLinkAsync(LinkHostEmployeeToHomeWorkerCommand command, CancellationToken cancellationToken = default);

    Task<EmploymentWorkspaceCommandResult> MaterializeLegacyEmploymentAsync(EmploymentWorkspaceDetailPayload detail, CancellationToken cancellationToken = default);

    Task<EmploymentWorkspaceCommandResult> RemovePayTransitionAsync(int employeeId, DateTime effectiveDate, CancellationToken cancellationToken = default);

    Task<EmploymentWorkspaceCommandResult> ReconcilePayTimelineAsync(EmploymentPayTimelineReconciliationRequest request, CancellationToken cancellationToken = default);

    Task<EmploymentWorkspaceCommandResult> PrepareConditionsComparisonAsync(int homeEmployeeId, int expectedEmployerId, CancellationToken cancellationToken = default);

    Task<EmploymentBulkQueueResult> QueueBulkTransitionAsync(EmploymentBulkPreviewPayload preview, CancellationToken cancellationToken = default);

    Task<EmploymentBulkQueueResult> QueueTerminationsAsync(EmploymentTerminationPreviewPayload preview, CancellationToken cancellationToken = default);

    Task<EmploymentBulkQueueResult> QueueConditionsAsync(EmploymentConditionsPreviewPayload preview, CancellationToken cancellationToken = default);

    Task<HostPayRepairCommandProgress> GetBulkProgressAsync(EmploymentBulkQueuedCommand command, long? afterLogId = null, CancellationToken cancellationToken = default);

    Task<IReadOnlyList<EmploymentBulkQueuedCommand>> FindActiveBulkTransitionsAsync(CancellationToken cancellationToken = default);
}
