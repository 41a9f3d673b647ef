/*
 * Lists active employees who report under an STP-enabled employer but have no tax file number
 * recorded. Contractors are loaded first to find the STP-enabled employers, roster summaries are
 * narrowed to those employers, and only then are the detailed records fetched to check the tax
 * file number. CountAsync reuses the full listing.
 */
using NorraRel.Farm.Contracts;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.Employees.Groups;
using Yummy.Logging;

namespace ZensaRix.Blazor;

public sealed class FmsMissingTfnGroupSource(FmsBlazorHostState hostState, ILoggerFacade logger) : IPeopleGroupSource
{
    public string GroupId => "missing-tfn";

    public async Task<PeopleGroupListResult> ListAsync(PeopleGroupRequest request, CancellationToken cancellationToken = default)
    {
        var runtime = hostState.Runtime;
        var employeeQuery = runtime.EmployeeQuery;
        if (employeeQuery is null) return PeopleGroupListResult.Failed("No farm is loaded.");
        var contractors = await FmsPeopleGroupData.GetContractorsAsync(runtime.ContractorQuery, logger);
        var stpContractorIds = contractors.Where(c => c.StpEnabled).Select(c => c.Id).ToHashSet();
        // Having no STP-enabled employer gives an empty list with an explanatory message, not a
        // failed result.
        if (stpContractorIds.Count == 0)
            return new([], "No STP-enabled employers found, so no employees are in scope for TFN checks.");
        // The entire roster is one list() call; filter the summaries down to the employees
        // reporting under an STP-enabled employer before fetching their private DTOs.
        var all = await employeeQuery.GetAllAsync();
        var summaries = (all ?? []).Where(s => s.IsActive && stpContractorIds.Contains(s.ContractorId)).ToList();
        var (dtosById, error) = await FmsPeopleGroupData.GetDtosAsync(employeeQuery, summaries.Select(s => s.EmployeeId).ToList(), logger);
        if (dtosById is null) return PeopleGroupListResult.Failed(error);
        // Employees whose detailed record was not returned are dropped rather than counted as
        // missing a number; rows are sorted by display name, ignoring case under the current
        // culture.
        var rows = summaries
            .Where(s => dtosById.TryGetValue(s.EmployeeId, out var dto) && !dto.TaxFileNumber.HasValue)
            .Select(s =>
            {
                var dto = dtosById[s.EmployeeId];
                var (stpName, contractorName) = FmsPeopleGroupData.GetEmployerNames(s, contractors);
                return (Yummy.Employees.Groups.IPeopleGroupMember)new MissingTfnRow(s.EmployeeId, s.FirstName, s.LastName, s.KnownAs, stpName, contractorName, s.WorkerId, dto.TaxType, dto.Email, dto.PhoneMobile);
            })
            .OrderBy(r => r.DisplayName, StringComparer.CurrentCultureIgnoreCase)
            .ToList();
        return new(rows, null);
    }

    public async Task<PeopleGroupCountResult> CountAsync(PeopleGroupRequest request, CancellationToken cancellationToken = default)
    {
        // Counting runs the whole listing, so it costs as much as ListAsync and passes on its
        // status message.
        var result = await ListAsync(request, cancellationToken);
        return new(result.Rows.Count, DateTimeOffset.Now, result.StatusMessage);
    }
}
