/*
 * Lets the user give the selected employees a super fund, either by searching the fund catalog and
 * applying one chosen fund or by applying the employer default fund. The three actions share
 * isBusy, which blocks overlapping calls and is cleared in finally even when the editor throws.
 * They also share editorMessage, which each action clears before showing the editor's reply. A
 * search replaces fundOptions and clears selectedUsi, so a fund must be picked again before
 * ApplyAsync runs. NotifyDataChangedAsync is awaited only after a successful update that changed
 * at least one employee.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using NorraRel.Farm.Contracts;
using Yummy.Employees.Groups;

namespace NorraRel.Farm.Components.People;

/// <summary>
/// The employees whose super fund is not set.
/// <para>
/// Free-text fund entry is deliberately not offered — a super fund is fixed
/// by choosing from the validated fund catalog.
/// </para>
/// </summary>
public partial class MissingSuperFundGroupView : PeopleGroupViewBase
{
    [Inject] private IPeopleGroupFundEditor FundEditor { get; set; } = default!;

    private string searchText = string.Empty;
    private string? selectedUsi;
    private IReadOnlyList<PeopleGroupFundOption> fundOptions = Array.Empty<PeopleGroupFundOption>();
    private bool isBusy;
    private string? editorMessage;

    private async Task SearchAsync()
    {
        if (string.IsNullOrWhiteSpace(searchText) || isBusy)
        {
            return;
        }

        isBusy = true;
        editorMessage = null;
        // Dropping the previous pick keeps ApplyAsync from sending a USI that may not appear in
        // the new results.
        selectedUsi = null;
        try
        {
            var result = await FundEditor.SearchFundsAsync(searchText.Trim());
            fundOptions = result.Funds;
            // The editor's status message takes precedence, and the catalog hint is shown only
            // when there is none and no funds came back.
            editorMessage = result.StatusMessage
                ?? (fundOptions.Count == 0
                    ? "No funds matched — check the catalog has been refreshed."
                    : null);
        }
        finally
        {
            isBusy = false;
        }
    }

    private async Task ApplyDefaultAsync()
    {
        if (SelectedIds.Count == 0 || isBusy)
        {
            return;
        }

        isBusy = true;
        editorMessage = null;
        try
        {
            var result = await FundEditor.ApplyEmployerDefaultFundAsync(SelectedIds);
            editorMessage = result.Message;
            if (result.Success && result.EmployeesUpdated > 0)
            {
                await NotifyDataChangedAsync();
            }
        }
        finally
        {
            isBusy = false;
        }
    }

    private async Task ApplyAsync()
    {
        if (selectedUsi is null || SelectedIds.Count == 0 || isBusy)
        {
            return;
        }

        isBusy = true;
        editorMessage = null;
        try
        {
            var result = await FundEditor.SetFundAsync(SelectedIds, selectedUsi);
            editorMessage = result.Message;
            if (result.Success && result.EmployeesUpdated > 0)
            {
                await NotifyDataChangedAsync();
            }
        }
        finally
        {
            isBusy = false;
        }
    }

    private static string Display(string? value)
        => string.IsNullOrWhiteSpace(value) ? "—" : value;
}
