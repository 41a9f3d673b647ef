/*
 * Routes employment timeline repairs either to a locally queued server command or to an inner
 * host-pay repairer, and merges active repair tracking from both sides. RepairAsync first looks
 * for rows carrying a local repair action; if any exist, only those rows are bundled into one
 * RepairLocalEmploymentTimelinesCommand queued through the host state's commander. Otherwise, rows
 * eligible for missing host employment repair are converted to HostPayDiscrepancyRow and forwarded
 * to the inner repairer. Progress polling always goes to the inner repairer.
 * FindActiveRepairsAsync adds commands the server reports as still processing for the current
 * organisation. The local paths read the commander and organisation code from the shared hostState
 * and stop when either is absent.
 */
using Talredex;
using Talredex.Client;
using Talredex.Workplace.Employment;
using NorraRel.Farm.Contracts;
using Yummy.Employees.Groups;
using Yummy.Logging;

namespace ZensaRix.Blazor
{
    public sealed class FmsEmploymentAlignmentRepairer(IHostPayDiscrepancyRepairer inner,
                                                       FmsBlazorHostState hostState,
                                                       ILoggerFacade logger) : IEmploymentAlignmentRepairer
    {
        public bool CanRepair => inner.CanRepair;

        public async Task<HostPayRepairResult> RepairAsync(IReadOnlyCollection<EmploymentTimelineIssueRow> rows, CancellationToken cancellationToken = default)
        {
            // Local repairs take priority over the inner path. With three rows, one marked
            // CreateMissingEmployment and two marked None, only the one local row is queued, and
            // the other two are not sent to the inner repairer in this call.
            var localRows = rows.Where(row => row.RepairAction != LocalEmploymentRepairAction.None).ToArray();
            if (localRows.Length > 0)
                return await QueueLocalRepairsAsync(localRows, cancellationToken);

            // Rows lacking an employer or work date are dropped here rather than failing the
            // batch, which makes the .Value reads below safe. The two empty strings and the
            // trailing true are passed as fixed values for every row.
            return await inner.RepairAsync(rows.Where(row => row.CanRepairMissingHostEmployment &&
                                                            row.EmployerId.HasValue &&
                                                            row.WorkDate.HasValue)
                                               .Select(row => new HostPayDiscrepancyRow(row.OrganisationCode,
                                                                                       row.EmployeeId,
                                                                                       row.WorkerId,
                                                                                       row.DisplayName,
                                                                                       row.EmployerId.Value,
                                                                                       row.ContractorName,
                                                                                       row.WorkDate.Value,
                                                                                       row.IssueSummary,
                                                                                       string.Empty,
                                                                                       string.Empty,
                                                                                       row.IssueCount,
                                                                                       true)).ToArray(), cancellationToken);
        }

        private async Task<HostPayRepairResult> QueueLocalRepairsAsync(IReadOnlyCollection<EmploymentTimelineIssueRow> rows, CancellationToken cancellationToken)
        {
            var commander = hostState.Runtime.Commander;
            var organisationCode = hostState.CurrentOrganisation?.Code;
            // Both values are needed: the command is queued through the commander, and the
            // returned tracking handle carries the organisation code.
            if (commander is null || string.IsNullOrWhiteSpace(organisationCode))
                return new HostPayRepairResult(false, 0, 0, "No farm is loaded.");

            // Every row needs a contractor id. Every action except CreateMissingEmployment also
            // needs an existing start date. Each Correct* action needs its matching proposed date.
            // Rows that fail these checks are left out without being reported; for example, a
            // CorrectFutureEmploymentTermination row with no ProposedEmploymentTerminationDate is
            // excluded.
            var valid = rows.Where(row => row.EmploymentContractorId.HasValue &&
                                         (row.RepairAction == LocalEmploymentRepairAction.CreateMissingEmployment || row.EmploymentStartDate.HasValue) &&
                                         (row.RepairAction != LocalEmploymentRepairAction.CorrectFutureEmploymentStart || row.ProposedEmploymentStartDate.HasValue) &&
                                         (row.RepairAction != LocalEmploymentRepairAction.CorrectFutureEmploymentTermination || row.ProposedEmploymentTerminationDate.HasValue) &&
                                         (row.RepairAction != LocalEmploymentRepairAction.CorrectFuturePayTransition || row.ProposedPayTransitionDate.HasValue))
                            .ToArray();
            // Reached when every local row was filtered out; the zero counts show that nothing was
            // queued.
            if (valid.Length == 0)
                return new HostPayRepairResult(false, 0, 0, "No local employment repairs were ready to queue.");

            try
            {
                // Cancellation is checked only here, because the Queue call below takes no token.
                // A cancellation thrown at this point is caught by the handler below and reported
                // as a failed queue.
                cancellationToken.ThrowIfCancellationRequested();
                // The command and each item get fresh Guids. The start date falls back to the
                // proposed start and then to today, so a CreateMissingEmployment row with neither
                // date gets DateTime.Today. The switch supplies the proposed date that matches the
                // action, and null for any other action.
                var command = new RepairLocalEmploymentTimelinesCommand(Guid.NewGuid(),
                    valid.Select(row => new LocalEmploymentRepairItem(Guid.NewGuid(),
                                                                      row.EmployeeId,
                                                                      row.DisplayName,
                                                                      row.RepairAction,
                                                                      row.EmploymentContractorId!.Value,
                                                                      row.EmploymentStartDate ?? row.ProposedEmploymentStartDate ?? DateTime.Today,
                                                                      row.RepairAction switch
                                                                      {
                                                                          LocalEmploymentRepairAction.CorrectFutureEmploymentStart => row.ProposedEmploymentStartDate,
                                                                          LocalEmploymentRepairAction.CorrectFutureEmploymentTermination => row.ProposedEmploymentTerminationDate,
                                                                          LocalEmploymentRepairAction.CorrectFuturePayTransition => row.ProposedPayTransitionDate,
                                                                          _ => null
                                                                      },
                                                                      DateTime.Today)).ToArray());
                var queued = await commander.Queue(command);
                if (!queued.Success)
                    return new HostPayRepairResult(false, 0, 0, queued.Message ?? "The employment repair command was not queued.");

                // The tracking handle uses command.MessageGuid. GetProgressAsync can therefore
                // poll this local command through the inner repairer, just like an inner repair.
                return new HostPayRepairResult(true,
                                               1,
                                               valid.Length,
                                               $"Queued {valid.Length} local employment repair(s). Monitoring progress...",
                                               [new HostPayRepairCommand(command.MessageGuid, organisationCode, 0, valid.Length)]);
            }
            catch (Exception exception)
            {
                logger.Error(exception);
                return new HostPayRepairResult(false, 0, 0, "The employment repair command could not be queued.");
            }
        }

        /// <summary>
        /// The local handle has the same HostPayRepairCommand type, so progress for both kinds of
        /// repair is delegated unchanged.
        /// </summary>
        public Task<HostPayRepairCommandProgress> GetProgressAsync(
            HostPayRepairCommand command,
            long? afterLogId = null,
            CancellationToken cancellationToken = default) =>
            inner.GetProgressAsync(command, afterLogId, cancellationToken);

        public async Task<IReadOnlyList<HostPayRepairCommand>> FindActiveRepairsAsync(
            CancellationToken cancellationToken = default)
        {
            // The inner list is fetched first, so it can be returned as-is when no farm is loaded
            // or the server peek throws.
            var existing = await inner.FindActiveRepairsAsync(cancellationToken);
            var commander = hostState.Runtime.Commander;
            var organisationCode = hostState.CurrentOrganisation?.Code;
            if (commander is null || string.IsNullOrWhiteSpace(organisationCode))
                return existing;

            try
            {
                var query = new QueuedCommandWebQuery(commander.ApiClient);
                var active = await query.PeekProcessingAsync(
                    organisationCode,
                    "ExpandEmploymentToRecordedWorkCommand");
                // Commands of both type names are peeked for this organisation. A peek that does
                // not succeed with a value adds an empty list instead of aborting the other one.
                var repairs = await query.PeekProcessingAsync(
                    organisationCode,
                    nameof(RepairLocalEmploymentTimelinesCommand));
                var commands = (active.SuccessWithValue ? active.Value : [])
                    .Concat(repairs.SuccessWithValue ? repairs.Value : []);
                // DistinctBy keeps the first entry for each CommandGuid. Inner entries therefore
                // win over peeked entries with the same guid. Peeked entries carry 0 and 0 because
                // the peek result supplies only the guid.
                return existing.Concat(commands.Select(info =>
                        new HostPayRepairCommand(info.MessageGuid,
                                                 organisationCode,
                                                 0,
                                                 0)))
                       .DistinctBy(command => command.CommandGuid)
                       .ToArray();
            }
            catch (Exception exception)
            {
                logger.Error(exception);
                return existing;
            }
        }
    }
}
