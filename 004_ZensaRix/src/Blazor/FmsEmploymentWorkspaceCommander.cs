/*
 * Turns employment workspace requests into commands and reports the outcome as result records with
 * user-facing messages. The Queue methods hand a command to the runtime's commander and return a
 * handle (command guid plus item count). The other write methods send a command over the message
 * stream and return only success and a message. GetBulkProgressAsync polls a handle for status,
 * new log lines and per-item failures, and FindActiveBulkTransitionsAsync rebuilds handles for
 * commands still processing in the current organisation. Every method reads the commander, message
 * stream and organisation from the shared host state at call time, and exceptions inside the try
 * blocks are logged and turned into a failure result or an empty list.
 */
using Talredex;
using Talredex.Client;
using Talredex.Worker;
using Talredex.Workplace.Employment;
using NorraRel.Farm.Contracts;
using Yummy.Employees;
using Yummy.Employees.Employment;
using Yummy.Logging;
using Yummy.Types;

namespace ZensaRix.Blazor;

/// <summary>Queues Employment commands from the FMS host.</summary>
public sealed class FmsEmploymentWorkspaceCommander : IEmploymentWorkspaceCommander
{
    /// <summary>
    /// Shared runtime state, read afresh on every call rather than copied in the constructor, so a
    /// farm loaded or unloaded after construction is seen by the next call.
    /// </summary>
    private readonly FmsBlazorHostState _hostState;
    private readonly ILoggerFacade _logger;

    public FmsEmploymentWorkspaceCommander(FmsBlazorHostState hostState, ILoggerFacade logger)
    {
        _hostState = hostState;
        _logger = logger;
    }

    /// <summary>
    /// Checks only the message stream, while the Queue and progress methods check the commander
    /// instead, so a true value here does not by itself mean those methods will find a commander.
    /// </summary>
    public bool CanSubmit => _hostState.Runtime.MessageStream is not null;

    /// <summary>
    /// Builds one AllocateEmployeesToHostCommand from the previewed items that are ready and queues
    /// it. The returned handle lets the caller poll GetBulkProgressAsync.
    /// </summary>
    public async Task<EmploymentBulkQueueResult> QueueHostAllocationAsync(HostAllocationPreviewPayload preview, CancellationToken cancellationToken = default)
    {
        var commander = _hostState.Runtime.Commander;
        if (commander is null)
        {
            return new(false, "No farm is loaded.", null);
        }

        // An item is sent only if it can queue, is not already allocated, and has a worker, an
        // expected employer and a host contractor id. For example, with five items where two are
        // already allocated and one lacks a host contractor, two are queued.
        var actionable = (preview.Items ?? [])
            .Where(item => item.CanQueue
                && !item.AlreadyAllocated
                && item.WorkerId.HasValue
                && item.ExpectedEmployerId.HasValue
                && item.HostContractorId.HasValue)
            .ToArray();
        // Counts already-allocated items across the whole preview, ignoring CanQueue, so the empty
        // case can tell apart "nothing left to do" and "nothing usable".
        var selectedAlreadyAllocated = (preview.Items ?? []).Count(item => item.AlreadyAllocated);
        if (actionable.Length == 0)
        {
            // When only already-allocated items remain, this reports success but with a null
            // handle, so there is nothing for the caller to monitor.
            return selectedAlreadyAllocated > 0
                ? new(true, $"{selectedAlreadyAllocated} selected worker(s) are already allocated.", null)
                : new(false, "No previewed workers are ready to allocate.", null);
        }

        try
        {
            var first = actionable[0];
            // The items carry no start date of their own, so a preview mixing start dates is refused.
            if (actionable.Any(item => item.EmploymentStartDate.Date != first.EmploymentStartDate.Date))
            {
                return new(false, "The preview contains more than one employment start date. Rescan before retrying.", null);
            }
            // Each item's Resolution is spread over four booleans. SwitchExisting sets only the
            // first flag, CreateHostEmploymentRecord sets only the second, AddAsNewHostEmployee
            // sets only the third, and UpdateExistingHostEmployeeAndCreateEmployment sets both the
            // second and the fourth. The null-forgiving operators rely on the HasValue filter
            // above.
            var command = new AllocateEmployeesToHostCommand(
                Guid.NewGuid(),
                preview.TargetHostOrganisationCode,
                first.EmploymentStartDate,
                actionable.Select(item => new AllocateEmployeeToHostItem(
                    Guid.NewGuid(),
                    item.HomeEmployeeId,
                    item.DisplayName,
                    item.WorkerId!.Value,
                    item.ExpectedEmployerId!.Value,
                    item.HostContractorId!.Value,
                    item.Resolution == HostAllocationResolution.SwitchExistingHostEmployeeToSelectedContractor,
                    item.Resolution is HostAllocationResolution.CreateHostEmploymentRecord or HostAllocationResolution.UpdateExistingHostEmployeeAndCreateEmployment,
                    item.Resolution == HostAllocationResolution.AddAsNewHostEmployee,
                    item.Resolution == HostAllocationResolution.UpdateExistingHostEmployeeAndCreateEmployment)).ToArray());
            var result = await commander.Queue(command);
            // The handle pairs the command's MessageGuid with the number of actionable items. When
            // the queue reports failure without a message, a fixed fallback text is used.
            return result.Success
                ? new(true, $"Queued {actionable.Length} Host allocation(s). Monitoring progress...", new(command.MessageGuid, actionable.Length))
                : new(false, result.Message ?? "The Host allocation command was not queued.", null);
        }
        catch (Exception ex)
        {
            _logger.Error(ex);
            return new(false, "The Host allocation command could not be queued.", null);
        }
    }

    /// <summary>
    /// Queues a single-item ReverseAllocateHostEmployeesCommand for one host employee, so the
    /// handle count is always 1.
    /// </summary>
    public async Task<EmploymentBulkQueueResult> QueueReverseHostAllocationAsync(HostAllocationHomeGap employee, HostAllocationReverseSelection action, DateTime employmentStartDate, CancellationToken cancellationToken = default)
    {
        var commander = _hostState.Runtime.Commander;
        if (commander is null)
        {
            return new(false, "No farm is loaded.", null);
        }

        // Refuses the request when the selection was made for a different host employee than the
        // one passed in, which guards against a stale pick.
        if (employee.HostEmployeeId != action.HostEmployeeId)
        {
            return new(false, "The selected Host employee changed before the action was queued.", null);
        }
        // The pattern both rejects a missing home contractor and unwraps the value into
        // homeContractorId for the item below.
        if (action.HomeContractorId is not { } homeContractorId)
        {
            return new(false, "Choose the Home Contractor before continuing.", null);
        }

        try
        {
            // The start date is cut to its date part for both the command and the item. The
            // selected worker and home employee ids are passed only for LinkExistingWorker. Both
            // create resolutions set the first and third creation flags, and only
            // CreateSeparateWorkerAndHomeEmployee sets the second. HomePlacementResolution maps
            // onto the last four flags the same way as in forward allocation.
            var command = new ReverseAllocateHostEmployeesCommand(
                Guid.NewGuid(),
                employee.HostOrganisationCode,
                employmentStartDate.Date,
                [new(
                    Guid.NewGuid(),
                    employee.HostEmployeeId,
                    employee.DisplayName,
                    employee.EmployerId,
                    homeContractorId,
                    employmentStartDate.Date,
                    employee.WorkerId,
                    action.Resolution == HostAllocationReverseResolution.LinkExistingWorker ? action.SelectedWorkerId : null,
                    action.Resolution == HostAllocationReverseResolution.LinkExistingWorker ? action.SelectedHomeEmployeeId : null,
                    action.Resolution is HostAllocationReverseResolution.CreateWorkerAndHomeEmployee or HostAllocationReverseResolution.CreateSeparateWorkerAndHomeEmployee,
                    action.Resolution == HostAllocationReverseResolution.CreateSeparateWorkerAndHomeEmployee,
                    action.Resolution is HostAllocationReverseResolution.CreateWorkerAndHomeEmployee or HostAllocationReverseResolution.CreateSeparateWorkerAndHomeEmployee,
                    action.HomePlacementResolution == HostAllocationResolution.SwitchExistingHostEmployeeToSelectedContractor,
                    action.HomePlacementResolution is HostAllocationResolution.CreateHostEmploymentRecord or HostAllocationResolution.UpdateExistingHostEmployeeAndCreateEmployment,
                    action.HomePlacementResolution == HostAllocationResolution.AddAsNewHostEmployee,
                    action.HomePlacementResolution == HostAllocationResolution.UpdateExistingHostEmployeeAndCreateEmployment)]);
            var result = await commander.Queue(command);
            return result.Success
                ? new(true, "Queued the Home allocation action. Monitoring progress...", new(command.MessageGuid, 1))
                : new(false, result.Message ?? "The reverse allocation command was not queued.", null);
        }
        catch (Exception ex)
        {
            _logger.Error(ex);
            return new(false, "The reverse allocation command could not be queued.", null);
        }
    }

    /// <summary>
    /// Queues a caller-built command unchanged, and the handle counts it as a single item.
    /// </summary>
    public async Task<EmploymentBulkQueueResult> QueueHostIdentityCorrectionAsync(CorrectHostAllocationIdentityCommand command, CancellationToken cancellationToken = default)
    {
        var commander = _hostState.Runtime.Commander;
        if (commander is null)
        {
            return new(false, "No farm is loaded.", null);
        }

        try
        {
            var result = await commander.Queue(command);
            return result.Success
                ? new(true, "Queued the Host identity correction. Monitoring progress...", new(command.MessageGuid, 1))
                : new(false, result.Message ?? "The Host identity correction was not queued.", null);
        }
        catch (Exception ex)
        {
            _logger.Error(ex);
            return new(false, "The Host identity correction could not be queued.", null);
        }
    }

    /// <summary>
    /// Like the identity correction, this queues the caller's command as-is and reports a handle
    /// with a count of 1.
    /// </summary>
    public async Task<EmploymentBulkQueueResult> QueueHostEmployeeIdentityLinkAsync(LinkHostEmployeeToHomeWorkerCommand command, CancellationToken cancellationToken = default)
    {
        var commander = _hostState.Runtime.Commander;
        if (commander is null)
        {
            return new(false, "No farm is loaded.", null);
        }

        try
        {
            var result = await commander.Queue(command);
            return result.Success
                ? new(true, "Queued the Host identity link. Monitoring progress...", new(command.MessageGuid, 1))
                : new(false, result.Message ?? "The Host identity link was not queued.", null);
        }
        catch (Exception ex)
        {
            _logger.Error(ex);
            return new(false, "The Host identity link could not be queued.", null);
        }
    }

    /// <summary>
    /// Sends a BeginEmploymentCommand directly over the message stream rather than queueing it, so
    /// no progress handle is returned. The new employment is built from the employee's fallback
    /// contractor and fallback pay setup.
    /// </summary>
    public async Task<EmploymentWorkspaceCommandResult> MaterializeLegacyEmploymentAsync(EmploymentWorkspaceDetailPayload detail, CancellationToken cancellationToken = default)
    {
        var messageStream = _hostState.Runtime.MessageStream;
        var employee = detail.Employee;
        if (messageStream is null)
        {
            return new(false, "No farm is loaded.");
        }
        // Proceeds only while the employee still relies on the legacy fallback and has no
        // employment periods. Otherwise the detail the caller holds is out of date.
        if (!employee.UsesLegacyFallback || detail.Periods.Count != 0)
        {
            return new(false, "The employee now has explicit employment. Reload before making another change.");
        }
        // Both the fallback contractor and the suggested start are needed because they become the
        // command's contractor and start date.
        if (!employee.FallbackContractorId.HasValue || !employee.SuggestedEmploymentStartDate.HasValue)
        {
            return new(false, "The fallback contractor or proposed employment start could not be resolved.");
        }

        try
        {
            var command = new BeginEmploymentCommand(
                Guid.NewGuid(),
                employee.EmployeeId,
                employee.SuggestedEmploymentStartDate.Value,
                employee.FallbackContractorId.Value,
                employee.FallbackTaxType,
                employee.FallbackEmploymentBasis,
                employee.FallbackClassificationLevel,
                employee.FallbackCustomHourlyRateBase);
            var result = await messageStream.SendAsync<BeginEmploymentCommand>(command);
            // On success a fixed message is used; on failure the server's message is passed
            // through.
            return new(result.Success, result.Success ? "Employment and its same-date pay setup were created." : result.Message);
        }
        catch (Exception ex)
        {
            _logger.Error(ex);
            return new(false, "The employment command could not reach the server.");
        }
    }

    /// <summary>
    /// Identifies the transition to remove only by employee id and effective date, and sends the
    /// command directly rather than queueing it.
    /// </summary>
    public async Task<EmploymentWorkspaceCommandResult> RemovePayTransitionAsync(int employeeId, DateTime effectiveDate, CancellationToken cancellationToken = default)
    {
        var messageStream = _hostState.Runtime.MessageStream;
        if (messageStream is null)
        {
            return new(false, "No farm is loaded.");
        }

        try
        {
            var result = await messageStream.SendAsync(new RemoveEmploymentPayTransitionCommand(Guid.NewGuid(), employeeId, effectiveDate));
            return new(result.Success, result.Success ? "The redundant pay transition was removed." : result.Message);
        }
        catch (Exception ex)
        {
            _logger.Error(ex);
            return new(false, "The pay transition command could not reach the server.");
        }
    }

    public async Task<EmploymentWorkspaceCommandResult> ReconcilePayTimelineAsync(EmploymentPayTimelineReconciliationRequest request, CancellationToken cancellationToken = default)
    {
        var messageStream = _hostState.Runtime.MessageStream;
        if (messageStream is null)
        {
            return new(false, "No farm is loaded.");
        }

        try
        {
            // Every desired transition is stamped with the request's employee id and wrapped with
            // its own pay setup, so the command carries the complete desired timeline for that
            // employee.
            var transitions = request.DesiredTransitions
                .Select(transition => new EmploymentPayTransition(
                    request.EmployeeId,
                    transition.EffectiveDate,
                    new EmploymentPaySetup(
                        transition.TaxType,
                        transition.EmploymentBasis,
                        transition.ClassificationLevel,
                        transition.HourlyRateBase)))
                .ToArray();
            var command = new ReconcileEmploymentPayTimelineCommand(
                Guid.NewGuid(),
                request.EmployeeId,
                request.ExpectedEmployerId,
                request.EmploymentStartDate,
                transitions);
            var result = await messageStream.SendAsync<ReconcileEmploymentPayTimelineCommand>(command);
            return new(
                result.Success,
                result.Success ? "The Home conditions timeline was saved and linked Hosts were aligned." : result.Message);
        }
        catch (Exception ex)
        {
            // Unlike most methods here, the exception's own message is returned to the caller
            // instead of a fixed text.
            _logger.Error(ex);
            return new(false, ex.Message);
        }
    }

    /// <summary>
    /// Sends a direct command built from the home employee and expected employer ids. On failure,
    /// the server's message or the exception message is returned.
    /// </summary>
    public async Task<EmploymentWorkspaceCommandResult> PrepareConditionsComparisonAsync(
        int homeEmployeeId,
        int expectedEmployerId,
        CancellationToken cancellationToken = default)
    {
        var messageStream = _hostState.Runtime.MessageStream;
        if (messageStream is null)
        {
            return new(false, "No farm is loaded.");
        }

        try
        {
            var result = await messageStream.SendAsync(
                new PrepareEmploymentConditionsComparisonCommand(Guid.NewGuid(), homeEmployeeId, expectedEmployerId));
            return new(
                result.Success,
                result.Success ? "Legacy employment prerequisites were prepared from each farm's own data." : result.Message);
        }
        catch (Exception ex)
        {
            _logger.Error(ex);
            return new(false, ex.Message);
        }
    }

    /// <summary>
    /// Besides a commander, this needs a non-blank current organisation code, although the command
    /// built below does not carry that code.
    /// </summary>
    public async Task<EmploymentBulkQueueResult> QueueBulkTransitionAsync(EmploymentBulkPreviewPayload preview, CancellationToken cancellationToken = default)
    {
        var commander = _hostState.Runtime.Commander;
        var organisation = _hostState.CurrentOrganisation?.Code;
        if (commander is null || string.IsNullOrWhiteSpace(organisation))
        {
            return new(false, "No farm is loaded.", null);
        }

        // Only items marked CanApply are sent. An empty preview or one with no applicable items is
        // refused before anything is queued.
        var actionable = (preview.Items ?? []).Where(item => item.CanApply).ToArray();
        if (actionable.Length == 0)
        {
            return new(false, "No previewed workers are ready to change.", null);
        }

        var first = actionable[0];
        // The command holds one target contractor and one start date, so every item must match the
        // first. For example, contractors 7, 7 and 9 are refused, as is a single differing start
        // day. The target employer is taken from the first item.
        if (actionable.Any(item => item.TargetContractorId != first.TargetContractorId || item.StartDate.Date != first.StartDate.Date))
        {
            return new(false, "The preview contains more than one target Contractor or start date. Rescan before retrying.", null);
        }

        try
        {
            // Each item keeps its own expected source contractor and its own pay setup, while the
            // contractor, employer and start date are shared at command level.
            var command = new BeginEmployeesUnderContractorCommand(
                Guid.NewGuid(),
                first.TargetContractorId,
                first.TargetEmployerId,
                first.StartDate,
                actionable.Select(item => new BeginEmployeeUnderContractorItem(
                    Guid.NewGuid(),
                    item.EmployeeId,
                    item.DisplayName,
                    item.ExpectedSourceContractorId,
                    new EmploymentPaySetup(item.TaxType, item.EmploymentBasis, item.ClassificationLevel, item.HourlyRateBase))).ToArray());

            var result = await commander.Queue(command);
            return result.Success
                ? new(true, $"Queued {actionable.Length} local employment transition(s). Monitoring progress...", new(command.MessageGuid, actionable.Length))
                : new(false, result.Message ?? "The employment command was not queued.", null);
        }
        catch (Exception ex)
        {
            _logger.Error(ex);
            return new(false, "The employment command could not be queued.", null);
        }
    }

    /// <summary>
    /// Termination items carry their own contractor, employer, start and termination dates, so
    /// unlike the bulk transition there is no check that items agree.
    /// </summary>
    public async Task<EmploymentBulkQueueResult> QueueTerminationsAsync(EmploymentTerminationPreviewPayload preview, CancellationToken cancellationToken = default)
    {
        var commander = _hostState.Runtime.Commander;
        if (commander is null)
        {
            return new(false, "No farm is loaded.", null);
        }

        var actionable = (preview.Items ?? []).Where(item => item.CanApply).ToArray();
        if (actionable.Length == 0)
        {
            return new(false, "No previewed workers are ready to terminate.", null);
        }

        try
        {
            var command = new TerminateEmployeesCommand(
                Guid.NewGuid(),
                actionable.Select(item => new TerminateEmployeeItem(
                    Guid.NewGuid(),
                    item.EmployeeId,
                    item.DisplayName,
                    item.ContractorId,
                    item.EmployerId,
                    item.EmploymentStartDate,
                    item.TerminationDate)).ToArray());

            var result = await commander.Queue(command);
            return result.Success
                ? new(true, $"Queued {actionable.Length} employment termination(s). Monitoring progress...", new(command.MessageGuid, actionable.Length))
                : new(false, result.Message ?? "The termination command was not queued.", null);
        }
        catch (Exception ex)
        {
            _logger.Error(ex);
            return new(false, "The termination command could not be queued.", null);
        }
    }

    /// <summary>
    /// Queues one pay-conditions change for every applicable item.
    /// </summary>
    public async Task<EmploymentBulkQueueResult> QueueConditionsAsync(EmploymentConditionsPreviewPayload preview, CancellationToken cancellationToken = default)
    {
        var commander = _hostState.Runtime.Commander;
        if (commander is null)
        {
            return new(false, "No farm is loaded.", null);
        }

        var actionable = (preview.Items ?? []).Where(item => item.CanApply).ToArray();
        if (actionable.Length == 0)
        {
            return new(false, "No previewed workers are ready to change.", null);
        }

        var first = actionable[0];
        try
        {
            // The command-level effective date and pay setup come from the first item, while each
            // item also carries its own date and setup. Nothing here checks that the items agree
            // with the first.
            var command = new ChangeEmployeesPayConditionsCommand(
                Guid.NewGuid(),
                first.EffectiveDate,
                new EmploymentPaySetup(first.TaxType, first.EmploymentBasis, first.ClassificationLevel, first.HourlyRateBase),
                actionable.Select(item => new ChangeEmployeePayConditionsItem(
                    Guid.NewGuid(),
                    item.EmployeeId,
                    item.DisplayName,
                    item.ContractorId,
                    item.EmployerId,
                    item.EmploymentStartDate,
                    item.EffectiveDate,
                    new EmploymentPaySetup(
                        item.TaxType,
                        item.EmploymentBasis,
                        item.ClassificationLevel,
                        item.HourlyRateBase))).ToArray());

            var result = await commander.Queue(command);
            return result.Success
                ? new(true, $"Queued conditions for {actionable.Length} employee(s). Monitoring progress...", new(command.MessageGuid, actionable.Length))
                : new(false, result.Message ?? "The conditions command was not queued.", null);
        }
        catch (Exception ex)
        {
            _logger.Error(ex);
            return new(false, "The conditions command could not be queued.", null);
        }
    }

    /// <summary>
    /// Polls one queued command. Status and log are fetched in parallel, log entries are sorted by
    /// id, and non-blank messages are collected. The id of the last entry is returned so the caller
    /// can pass it back as afterLogId on the next poll.
    /// </summary>
    public async Task<HostPayRepairCommandProgress> GetBulkProgressAsync(EmploymentBulkQueuedCommand command, long? afterLogId = null, CancellationToken cancellationToken = default)
    {
        var commander = _hostState.Runtime.Commander;
        if (commander is null)
        {
            // With no farm loaded, the command is reported as not running and failed, which ends
            // the caller's polling.
            return new(command.CommandGuid, false, true, "No farm is loaded.", afterLogId, []);
        }

        try
        {
            var query = new QueuedCommandWebQuery(commander.ApiClient);
            var statusTask = query.GetStatusAsync(command.CommandGuid);
            var logTask = query.GetLogAsync(command.CommandGuid, afterLogId, 200);
            await Task.WhenAll(statusTask, logTask);

            // A failed log fetch yields no entries rather than an error, so a status can still be
            // reported.
            var entries = logTask.Result.SuccessWithValue
                ? logTask.Result.Value.OrderBy(entry => entry.Id).ToArray()
                : [];
            var messages = entries
                .Select(entry => entry.Message)
                .Where(message => !string.IsNullOrWhiteSpace(message))
                .Select(message => message!)
                .ToList();
            // When no new entries arrived, the previous cursor is kept, so the next poll starts
            // from the same point.
            var lastLogId = entries.Length == 0 ? afterLogId : entries[^1].Id;

            // A failed status fetch is reported as still running and not failed, so the caller
            // keeps polling instead of treating the command as finished.
            if (!statusTask.Result.SuccessWithValue)
            {
                return new(command.CommandGuid, true, false, statusTask.Result.Message, lastLogId, messages);
            }

            var status = statusTask.Result.Value;
            // Only after the command stops running is its LocalEmploymentBulkResult payload read.
            // Each failed item is appended as "DisplayName: Message" after the log lines.
            if (!status.IsRunning)
            {
                var result = await query.GetPayloadAsync<LocalEmploymentBulkResult>(command.CommandGuid, nameof(LocalEmploymentBulkResult), 1000);
                if (result.SuccessWithValue)
                {
                    messages.AddRange(result.Value.Items.Where(item => !item.Success).Select(item => $"{item.DisplayName}: {item.Message}"));
                }
            }

            return new(command.CommandGuid, status.IsRunning, status.Failed, status.Message, lastLogId, messages);
        }
        catch (Exception ex)
        {
            _logger.Error(ex);
            // Connection errors are also reported as still running, with the caller's original
            // cursor and no messages, so the next poll retries the same range.
            return new(command.CommandGuid, true, false, "The employment command status could not reach the server. Retrying...", afterLogId, []);
        }
    }

    /// <summary>
    /// Finds commands of this workspace's queued types still processing for the current
    /// organisation, so their progress can be picked up again after a reload.
    /// </summary>
    public async Task<IReadOnlyList<EmploymentBulkQueuedCommand>> FindActiveBulkTransitionsAsync(CancellationToken cancellationToken = default)
    {
        var commander = _hostState.Runtime.Commander;
        var organisation = _hostState.CurrentOrganisation?.Code;
        if (commander is null || string.IsNullOrWhiteSpace(organisation))
        {
            return [];
        }

        try
        {
            var query = new QueuedCommandWebQuery(commander.ApiClient);
            // These are the seven command types the Queue methods submit. A newly queued command
            // type must be added here, or its in-flight runs will not be found again.
            string[] commandTypes =
            [
                nameof(BeginEmployeesUnderContractorCommand),
                nameof(TerminateEmployeesCommand),
                nameof(ChangeEmployeesPayConditionsCommand),
                nameof(AllocateEmployeesToHostCommand),
                nameof(ReverseAllocateHostEmployeesCommand),
                nameof(CorrectHostAllocationIdentityCommand),
                nameof(LinkHostEmployeeToHomeWorkerCommand)
            ];
            // One peek per type runs in parallel. Peeks that fail are skipped, and duplicates are
            // merged by message guid. The item count is set to 0 because the peek results used
            // here carry none.
            var tasks = commandTypes.Select(type => query.PeekProcessingAsync(organisation, type)).ToArray();
            await Task.WhenAll(tasks);
            return tasks
                .Where(task => task.Result.SuccessWithValue)
                .SelectMany(task => task.Result.Value)
                .DistinctBy(info => info.MessageGuid)
                .Select(info => new EmploymentBulkQueuedCommand(info.MessageGuid, 0))
                .ToArray();
        }
        catch (Exception ex)
        {
            _logger.Error(ex);
            return [];
        }
    }
}
