/*
 * Lists the active employees of the loaded farm as people-group members, optionally limited to
 * those whose record was created within a date range. With no "from" or "to" parameter, each
 * active summary becomes a row sorted by display name, with no created time and no per-employee
 * fetch. If either bound is given, full records are fetched for all active employees to read their
 * Created value, rows outside the inclusive range are dropped, and the rest are sorted newest
 * first. Contractors are loaded once and shared by every row to derive labour type and contractor
 * names. CountAsync counts by running the full listing.
 */
using NorraRel.Farm.Contracts;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.Employees.Groups;
using Yummy.Logging;

namespace ZensaRix.Blazor;

public sealed class FmsCreatedOnGroupSource : IPeopleGroupSource
{
    private readonly FmsBlazorHostState hostState;
    private readonly ILoggerFacade logger;

    public FmsCreatedOnGroupSource(FmsBlazorHostState hostState, ILoggerFacade logger)
    {
        this.hostState = hostState;
        this.logger = logger;
    }

    public string GroupId => "created-on";

    public async Task<PeopleGroupListResult> ListAsync(PeopleGroupRequest request, CancellationToken cancellationToken = default)
    {
        var runtime = hostState.Runtime;
        var employeeQuery = runtime.EmployeeQuery;
        // A null employee query stands for no loaded farm and ends the call before any data is
        // read.
        if (employeeQuery == null)
            return PeopleGroupListResult.Failed("No farm is loaded.");

        // A null list from GetAllAsync is treated as empty, and inactive employees are filtered
        // out before both branches.
        var summaries = (await employeeQuery.GetAllAsync())?.Where(s => s.IsActive).ToList()
                        ?? new List<EmployeeSummary>();
        var contractors = await FmsPeopleGroupData.GetContractorsAsync(runtime.ContractorQuery, logger);
        var from = PeopleGroupParameterValues.GetDate(request, "from");
        var to = PeopleGroupParameterValues.GetDate(request, "to");

        // Only the case with both bounds absent skips the record fetch; a single bound leaves the
        // other end open.
        if (from is null && to is null)
        {
            var rows = summaries
                .Select(s => ToRow(s, contractors, null))
                .OrderBy(r => r.DisplayName, StringComparer.CurrentCultureIgnoreCase)
                .ToList();

            return new PeopleGroupListResult(rows);
        }

        var (dtosById, failureMessage) = await FmsPeopleGroupData.GetDtosAsync(
            employeeQuery,
            summaries.Select(s => s.EmployeeId).ToList(),
            logger);
        // A null dictionary is the helper's failure signal, and its message is passed through.
        if (dtosById == null)
            return PeopleGroupListResult.Failed(failureMessage);

        var membershipRows = summaries
            .Select(s =>
            {
                // An employee missing from the dictionary gets a null created time, which
                // IsInRange then excludes from the filtered list.
                dtosById.TryGetValue(s.EmployeeId, out var dto);
                return ToRow(s, contractors, dto?.Created);
            })
            .Where(r => IsInRange(r.CreatedLocalDate, from, to))
            .OrderByDescending(r => r.Created);

        return new PeopleGroupListResult(membershipRows.Cast<IPeopleGroupMember>().ToList());
    }

    /// <summary>
    /// The whole list, including the record fetch when a range is set, is built just to count it,
    /// and the count is stamped with the local current time.
    /// </summary>
    public async Task<PeopleGroupCountResult> CountAsync(PeopleGroupRequest request, CancellationToken cancellationToken = default)
    {
        var list = await ListAsync(request, cancellationToken);

        return new PeopleGroupCountResult(list.Rows.Count, DateTimeOffset.Now, list.StatusMessage);
    }

    /// <summary>
    /// Both bounds are inclusive and each is optional. For example, from the 1st to the 10th keeps
    /// a record created on the 10th and drops one created on the 11th. A null created date is
    /// always excluded.
    /// </summary>
    private static bool IsInRange(DateOnly? createdLocalDate, DateOnly? from, DateOnly? to)
    {
        if (createdLocalDate is not { } askedLocal)
            return false;

        if (from is { } lower && askedLocal < lower)
            return false;

        if (to is { } upper && askedLocal > upper)
            return false;

        return true;
    }

    private static NewStarterRow ToRow(
        EmployeeSummary summary,
        IReadOnlyList<Contractor> contractors,
        DateTimeOffset? created)
    {
        var (labourType, contractor) = FmsPeopleGroupData.GetEmployerNames(summary, contractors);

        return new NewStarterRow(
            summary.EmployeeId,
            summary.FirstName,
            summary.LastName,
            summary.KnownAs,
            labourType,
            contractor,
            summary.WorkerId,
            created);
    }
}
