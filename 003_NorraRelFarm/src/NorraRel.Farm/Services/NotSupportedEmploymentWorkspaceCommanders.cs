/*
 * Refuses every employment workspace command. CanSubmit is false, each queue or command method
 * returns a result with a false flag and a fixed message, and the status and lookup calls report
 * nothing active. No input is read except the command GUID for progress, and every task is already
 * completed when returned.
 */
using Talredex.Worker;
using Yummy.Employees.Employment;
using NorraRel.Farm.Contracts;

namespace NorraRel.Farm.Services;

/// <summary>
/// Keeps Employees API-only until Framework exposes Employees commands through a
/// Farm-safe service. The API command services are deliberately not injected here
/// because they depend on WorkerCommandHost / API defaults, which Farm must not
/// pull into the NorraRel Experience Framework dependency graph.
/// </summary>
public sealed class NotSupportedEmploymentWorkspaceCommander : IEmploymentWorkspaceCommander
{
    /// <summary>
    /// False lets callers check before calling the queue methods. The class does not enforce this,
    /// and every method still returns a refusal if called.
    /// </summary>
    public bool CanSubmit => false;

    /// <summary>
    /// Host allocation and the three methods after it each carry a message naming their own
    /// operation. The generic commands below share one wording.
    /// </summary>
    public Task<EmploymentBulkQueueResult> QueueHostAllocationAsync(
        HostAllocationPreviewPayload preview,
        CancellationToken cancellationToken = default)
        => NotSupportedAsync<EmploymentBulkQueueResult>(
            new EmploymentBulkQueueResult(
                false,
                "Host allocation is unavailable in this host.",
                null));

    /// <summary>
    /// employmentStartDate is not checked, so any DateTime, including default, gives the same
    /// refusal.
    /// </summary>
    public Task<EmploymentBulkQueueResult> QueueReverseHostAllocationAsync(
        HostAllocationHomeGap employee,
        HostAllocationReverseSelection action,
        DateTime employmentStartDate,
        CancellationToken cancellationToken = default)
        => NotSupportedAsync<EmploymentBulkQueueResult>(
            new EmploymentBulkQueueResult(
                false,
                "Reverse allocation is unavailable in this host.",
                null));

    public Task<EmploymentBulkQueueResult> QueueHostIdentityCorrectionAsync(
        CorrectHostAllocationIdentityCommand command,
        CancellationToken cancellationToken = default)
        => NotSupportedAsync<EmploymentBulkQueueResult>(
            new EmploymentBulkQueueResult(
                false,
                "Host identity correction is unavailable in this host.",
                null));

    public Task<EmploymentBulkQueueResult> QueueHostEmployeeIdentityLinkAsync(
        LinkHostEmployeeToHomeWorkerCommand command,
        CancellationToken cancellationToken = default)
        => NotSupportedAsync<EmploymentBulkQueueResult>(
            new EmploymentBulkQueueResult(
                false,
                "Host identity linking is unavailable in this host.",
                null));

    /// <summary>
    /// Workspace command results carry only a flag and a message, while the bulk queue results also
    /// have a third value, left null.
    /// </summary>
    public Task<EmploymentWorkspaceCommandResult> MaterializeLegacyEmploymentAsync(
        EmploymentWorkspaceDetailPayload detail,
        CancellationToken cancellationToken = default)
        => NotSupportedAsync<EmploymentWorkspaceCommandResult>(
            new EmploymentWorkspaceCommandResult(
                false,
                "Employment commands are unavailable in this host."));

    /// <summary>
    /// employeeId and effectiveDate are ignored, so a zero or unknown id returns the same result.
    /// </summary>
    public Task<EmploymentWorkspaceCommandResult> RemovePayTransitionAsync(
        int employeeId,
        DateTime effectiveDate,
        CancellationToken cancellationToken = default)
        => NotSupportedAsync<EmploymentWorkspaceCommandResult>(
            new EmploymentWorkspaceCommandResult(
                false,
                "Employment commands are unavailable in this host."));

    public Task<EmploymentWorkspaceCommandResult> ReconcilePayTimelineAsync(
        EmploymentPayTimelineReconciliationRequest request,
        CancellationToken cancellationToken = default)
        => NotSupportedAsync<EmploymentWorkspaceCommandResult>(
            new EmploymentWorkspaceCommandResult(
                false,
                "Employment commands are unavailable in this host."));

    /// <summary>
    /// Neither id is looked up, and no comparison is prepared for any pair.
    /// </summary>
    public Task<EmploymentWorkspaceCommandResult> PrepareConditionsComparisonAsync(
        int homeEmployeeId,
        int expectedEmployerId,
        CancellationToken cancellationToken = default)
        => NotSupportedAsync<EmploymentWorkspaceCommandResult>(
            new EmploymentWorkspaceCommandResult(
                false,
                "Employment commands are unavailable in this host."));

    /// <summary>
    /// Bulk transitions, terminations and conditions share the generic message, so callers cannot
    /// tell these refusals apart by their text.
    /// </summary>
    public Task<EmploymentBulkQueueResult> QueueBulkTransitionAsync(
        EmploymentBulkPreviewPayload preview,
        CancellationToken cancellationToken = default)
        => NotSupportedAsync<EmploymentBulkQueueResult>(
            new EmploymentBulkQueueResult(
                false,
                "Employment commands are unavailable in this host.",
                null));

    public Task<EmploymentBulkQueueResult> QueueTerminationsAsync(
        EmploymentTerminationPreviewPayload preview,
        CancellationToken cancellationToken = default)
        => NotSupportedAsync<EmploymentBulkQueueResult>(
            new EmploymentBulkQueueResult(
                false,
                "Employment commands are unavailable in this host.",
                null));

    public Task<EmploymentBulkQueueResult> QueueConditionsAsync(
        EmploymentConditionsPreviewPayload preview,
        CancellationToken cancellationToken = default)
        => NotSupportedAsync<EmploymentBulkQueueResult>(
            new EmploymentBulkQueueResult(
                false,
                "Employment commands are unavailable in this host.",
                null));

    /// <summary>
    /// Reuses the repair progress type with the command's own GUID, so command must not be null.
    /// The flags match the repairer's progress reply, and afterLogId is echoed back with no log
    /// lines.
    /// </summary>
    public Task<NorraRel.Farm.Contracts.HostPayRepairCommandProgress> GetBulkProgressAsync(
        EmploymentBulkQueuedCommand command,
        long? afterLogId = null,
        CancellationToken cancellationToken = default)
        => Task.FromResult(new NorraRel.Farm.Contracts.HostPayRepairCommandProgress(
            command.CommandGuid,
            false,
            true,
            "Employment command status is unavailable in this host.",
            afterLogId,
            Array.Empty<string>()));

    /// <summary>
    /// Returns an empty list, so this host never reports an active queued bulk transition.
    /// </summary>
    public Task<IReadOnlyList<EmploymentBulkQueuedCommand>> FindActiveBulkTransitionsAsync(
        CancellationToken cancellationToken = default)
        => Task.FromResult<IReadOnlyList<EmploymentBulkQueuedCommand>>(Array.Empty<EmploymentBulkQueuedCommand>());

    /// <summary>
    /// Wraps a prebuilt result in a completed task. Each caller builds a new result object per
    /// call, so no state is shared between calls.
    /// </summary>
    private static Task<T> NotSupportedAsync<T>(T result)
        => Task.FromResult(result);
}
