/*
 * Fund search goes through the farm's API client, while setting a fund and applying each
 * employer's default go through the commander as one command covering all selected employee ids.
 * Every method returns a result object with a message for the page instead of throwing: a missing
 * client or commander gives "No farm is loaded.", a failed command passes on the server's message,
 * and an exception is logged and turned into a failure with zero employees updated.
 */
using NorraRel.Farm.Contracts;
using Talredex.Super;
using Talredex.Workplace;
using Yummy.Logging;

namespace ZensaRix.Blazor;

/// <summary>
/// Finds super funds in the fund catalogue of the loaded farm's server and sets the chosen fund,
/// or each employer's default fund, on the selected employees through the commander.
/// </summary>
public sealed class FmsPeopleGroupFundEditor(FmsBlazorHostState hostState, ILoggerFacade logger) : IPeopleGroupFundEditor
{
    /// <summary>
    /// Only the commander decides this; SearchFundsAsync checks the API client on its own.
    /// </summary>
    public bool CanEdit => hostState.Runtime.Commander is not null;

    public async Task<PeopleGroupFundSearchResult> SearchFundsAsync(string text, CancellationToken cancellationToken = default)
    {
        var api = hostState.Runtime.ApiClient;
        if (api is null) return new([], "No farm is loaded.");
        try
        {
            // The text is escaped so spaces or '&' in a fund name stay inside the text parameter,
            // and max=20 limits the matches returned; a null response counts as no rows.
            var rows = await api.GetSystemTextJsonAsync<List<SuperFundCatalogRow>>($"super/funds/search?text={Uri.EscapeDataString(text)}&max=20", 30);
            var funds = (rows ?? []).Select(row => new PeopleGroupFundOption(row.Usi, row.Name, row.Abn, row.Status)).ToList();
            // The message stays null when funds are found, so the page only has something to show
            // when the list is empty.
            return new(funds, funds.Count == 0 ? "No funds matched." : null);
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return new([], "The fund search could not reach the server.");
        }
    }

    public async Task<PeopleGroupFundSetResult> SetFundAsync(IReadOnlyCollection<int> employeeIds, string usi, CancellationToken cancellationToken = default)
    {
        var commander = hostState.Runtime.Commander;
        if (commander is null) return new(false, 0, "No farm is loaded.");
        try
        {
            var result = await commander.Post(new SetEmployeeSuperFundCommand(Guid.NewGuid(), employeeIds.ToArray(), usi));
            if (!result.Success) return new(false, 0, result.Message);
            var outcome = result.GetPayloadAs<SetEmployeeSuperFundOutcome>();
            // If no outcome payload comes back, the count falls back to the number of ids sent, so
            // 3 selected employees report 3 updated, and the message names the USI instead of the
            // fund name.
            var updated = outcome?.EmployeesUpdated ?? employeeIds.Count;
            return new(true, updated, $"Set {outcome?.FundName ?? usi} for {updated} employee(s).");
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return new(false, 0, "The fund change could not reach the server.");
        }
    }

    public async Task<PeopleGroupFundSetResult> ApplyEmployerDefaultFundAsync(IReadOnlyCollection<int> employeeIds, CancellationToken cancellationToken = default)
    {
        var commander = hostState.Runtime.Commander;
        if (commander is null) return new(false, 0, "No farm is loaded.");
        try
        {
            var result = await commander.Post(new ApplyDefaultSuperFundCommand(Guid.NewGuid(), employeeIds.ToArray()));
            if (!result.Success) return new(false, 0, result.Message);
            var outcome = result.GetPayloadAs<ApplyDefaultSuperFundOutcome>();
            var updated = outcome?.EmployeesUpdated ?? employeeIds.Count;
            // For example, 5 updated with 2 ids in EmployeesWithoutDefault gives the longer
            // message naming those 2.
            var without = outcome?.EmployeesWithoutDefault?.Length ?? 0;
            return new(true, updated, without == 0
                ? $"Applied the employer's default fund for {updated} employee(s)."
                : $"Applied the employer's default fund for {updated} employee(s); {without} have an employer with no default fund.");
        }
        catch (Exception ex)
        {
            logger.Error(ex);
            return new(false, 0, "The fund change could not reach the server.");
        }
    }
}
