/*
 * Blazor component logic that loads a snapshot of Picking resource lists for the currently
 * selected organisation, keeps one list selected and exports that list as an xlsx download through
 * JavaScript interop. Loading runs once on initialisation and again whenever the shared
 * organisation selection raises Changed. That handler is subscribed in OnInitializedAsync and
 * removed in Dispose. A failed load replaces the snapshot with an empty one that carries the
 * exception message.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using NorraRel.Dashboard.Components;
using NorraRel.Farm.Contracts;
using NorraRel.Farm.Services;
using NorraRel.Services;

namespace NorraRel.Farm.Components.Picking;

public partial class PickingResourcesContent : IDisposable
{
    /// <summary>
    /// Starts as an empty snapshot so the markup has something to read before the first load
    /// finishes.
    /// </summary>
    private PickingResourcesPageSnapshot snapshot = PickingResourcesPageSnapshot.Empty(null);
    private PickingResourceList? selectedList;
    private string? selectedKey;
    private string? statusMessage;
    private bool isLoading;

    [Inject]
    private IJSRuntime JS { get; set; } = default!;

    [Inject]
    private OrganisationSelectionState OrganisationSelection { get; set; } = default!;

    [Inject]
    private IPickingResourcesPageQuery PickingResourcesQuery { get; set; } = default!;

    private string HeroCopy =>
        OrganisationSelection.Current is { } organisation
            ? $"Loaded through the current authenticated session for {organisation.Name}."
            : "Select a Farm organisation to load yapi-backed Picking resource data.";

    private string SelectedTitle =>
        selectedList?.Title ?? "None";

    private int SelectedRowCount =>
        selectedList?.Rows.Count ?? 0;

    protected override async Task OnInitializedAsync()
    {
        OrganisationSelection.Changed += HandleOrganisationChanged;
        await LoadAsync();
    }

    private async Task LoadAsync()
    {
        // Drops overlapping loads rather than queueing them, e.g. an organisation change that
        // arrives while the initial load is still awaiting is skipped.
        if (isLoading)
        {
            return;
        }

        isLoading = true;
        statusMessage = "Loading Picking resources.";

        try
        {
            snapshot = await PickingResourcesQuery.GetAsync(OrganisationSelection.Current);
            // Prefers the first list that has rows, then any first list: with lists [A (0 rows), B
            // (3 rows)] B is chosen, and with no lists the key is null.
            selectedKey = snapshot.Lists.FirstOrDefault(list => list.Rows.Count > 0)?.Key
                ?? snapshot.Lists.FirstOrDefault()?.Key;
            SelectCurrentList();
            statusMessage = snapshot.Message ?? $"Loaded {snapshot.Lists.Count} resource lists.";
        }
        catch (Exception exception)
        {
            snapshot = PickingResourcesPageSnapshot.Empty(exception.Message);
            selectedList = null;
            selectedKey = null;
            statusMessage = exception.Message;
        }
        finally
        {
            // Cleared even after an exception so later loads are not blocked.
            isLoading = false;
        }
    }

    private void SelectCurrentList()
    {
        // Falls back to the first list when no key matches, so the selection is null only when
        // there are no lists.
        selectedList = snapshot.Lists.FirstOrDefault(list => list.Key == selectedKey)
            ?? snapshot.Lists.FirstOrDefault();
    }

    private async Task ExportAsync()
    {
        if (selectedList is null || selectedList.Rows.Count == 0)
        {
            return;
        }

        var bytes = PickingResourcesXlsxExporter.Export(selectedList);
        // A short code "AB/1" with list key "main" gives "ab-1-main.xlsx"; with no organisation
        // the prefix is "farm".
        var fileName = $"{SanitizeFileName(OrganisationSelection.Current?.ShortCode ?? "farm")}-{selectedList.Key}.xlsx";
        await JS.InvokeVoidAsync(
            "NorraRelFarmPickingResources.download",
            fileName,
            Convert.ToBase64String(bytes));
    }

    private static string SanitizeFileName(string value)
    {
        var invalid = Path.GetInvalidFileNameChars();
        return new string(value.Select(ch => invalid.Contains(ch) ? '-' : ch).ToArray()).ToLowerInvariant();
    }

    private void HandleOrganisationChanged()
    {
        // Runs the reload on the component's dispatcher, and StateHasChanged is needed because
        // this event path does not re-render by itself.
        _ = InvokeAsync(async () =>
        {
            await LoadAsync();
            StateHasChanged();
        });
    }

    public void Dispose()
    {
        // Stops the shared selection state from calling back into a disposed component.
        OrganisationSelection.Changed -= HandleOrganisationChanged;
    }
}
