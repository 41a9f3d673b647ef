/*
 * Turns a season's packing rows into summary, weekly and daily pacing rows, and derives the page's
 * status and freshness text. It also keeps the division and location filters consistent. Filter
 * option lists come from seasonRows, and the selections are checked against them. ApplyFilters
 * then produces filteredRows and productionSummary, which the visual rebuild works from. Loads
 * share one loadCts, so starting a new load cancels the token that any earlier load or chart
 * preparation is still using.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Talredex.ReadModels;
using Yummy.Packing.PunnetIssue;
using Yummy.Types;
using NorraRel.Farm.Contracts;
using System;
using System.IO.Compression;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Threading;

namespace NorraRel.Farm.Pages;

public partial class Production : ComponentBase, IDisposable
{
    /// <summary>
    /// Groups rows by punnet type name and detail, ordered by total kilograms packed, largest
    /// first. A blank detail falls back to the type name, so a row named "X" with no detail groups
    /// with rows whose detail is "X". Null keys become "Unit" and "Unspecified".
    /// </summary>
    private static IReadOnlyList<UnitProductionRow> BuildUnitRows(IReadOnlyList<PunnetPackingSeasonPerformanceDay> rows)
    {
        return rows
            .GroupBy(row => (
                PunnetTypeName: row.PunnetTypeName,
                Detail: string.IsNullOrWhiteSpace(row.PunnetTypeDetail) ? row.PunnetTypeName : row.PunnetTypeDetail))
            .OrderByDescending(group => group.Sum(row => row.KgsPacked))
            .Select(group => new UnitProductionRow(
                group.Key.PunnetTypeName ?? "Unit",
                group.Key.Detail ?? "Unspecified",
                SelectMainContainerName(group, row => row.OuterContainerName, "box"),
                SelectMainContainerName(group, row => row.InnerContainerName, "punnet"),
                group.Sum(row => row.KgsPacked),
                group.Sum(row => row.OuterCount),
                group.Sum(row => row.InnerCount)))
            .ToArray();
    }

    /// <summary>
    /// Sorts only by week start. Types within the same week keep the order in which their keys
    /// first appear in the input, because GroupBy preserves first-appearance order and OrderBy is
    /// stable.
    /// </summary>
    private static IReadOnlyList<WeeklyUnitProductionRow> BuildWeeklyUnitRows(IReadOnlyList<PunnetPackingSeasonPerformanceDay> rows)
    {
        return rows
            .GroupBy(row =>
            {
                // Each row is assigned to the week that contains its work date, and that week's
                // year, number and start date become part of the key.
                var week = YummyWeek.FromDate(row.WorkDate.Date);
                return (
                    Year: week.Year,
                    Week: week.Week,
                    WeekStart: week.Date,
                    PunnetTypeName: row.PunnetTypeName,
                    Detail: string.IsNullOrWhiteSpace(row.PunnetTypeDetail) ? row.PunnetTypeName : row.PunnetTypeDetail);
            })
            .OrderBy(group => group.Key.WeekStart)
            .Select(group => new WeeklyUnitProductionRow(
                group.Key.Year,
                group.Key.Week,
                group.Key.WeekStart,
                group.Key.PunnetTypeName ?? "Unit",
                group.Key.Detail ?? "Unspecified",
                group.Sum(row => row.KgsPacked)))
            .ToArray();
    }

    private static IReadOnlyList<DailyPacingRow> BuildDailyPacingRows(IReadOnlyList<PunnetPackingSeasonPerformanceDay> rows)
    {
        // Produces one entry per work date that has rows. Packers is the count of distinct
        // employee ids on that date.
        var dailyRows = rows
            .GroupBy(row => row.WorkDate.Date)
            .OrderBy(group => group.Key)
            .Select(group => (
                WorkDate: group.Key,
                Kgs: group.Sum(row => row.KgsPacked),
                Punnets: group.Sum(row => row.InnerCount),
                Packers: group.Select(row => row.EmployeeId).Distinct().Count()))
            .ToArray();

        return dailyRows.Select((row, index) =>
        {
            // Averages over the current day and up to six earlier entries. Index 2 takes entries 0
            // to 2 and divides by 3; index 10 takes entries 4 to 10 and divides by 7. Entries are
            // days with data, not calendar days, so gaps in dates stretch the window.
            var window = dailyRows.Skip(Math.Max(0, index - 6)).Take(index - Math.Max(0, index - 6) + 1).ToArray();
            return new DailyPacingRow(
                row.WorkDate,
                row.Kgs,
                row.Punnets,
                row.Packers,
                window.Sum(item => item.Kgs) / window.Length);
        }).ToArray();
    }

    private string StatusMessage
    {
        get
        {
            // Shows the first non-blank message in priority order: load error, export message,
            // freshness message, then a loading or ready text.
            if (!string.IsNullOrWhiteSpace(loadError))
            {
                return loadError;
            }

            if (!string.IsNullOrWhiteSpace(exportMessage))
            {
                return exportMessage;
            }

            var freshnessMessage = read?.Freshness.Message;
            if (!string.IsNullOrEmpty(freshnessMessage))
            {
                return freshnessMessage;
            }

            return isLoading ? "Loading packing production..." : "Ready.";
        }
    }

    /// <summary>
    /// A null read, or a state without its own arm, falls to the default arm, which shows "Loading"
    /// while a load runs and "Unknown" otherwise.
    /// </summary>
    private string FreshnessLabel => read?.Freshness.State switch
    {
        ReadModelFreshnessState.Fresh => "Fresh",
        ReadModelFreshnessState.Stale => "Stale",
        ReadModelFreshnessState.Assembling => "Loading",
        ReadModelFreshnessState.Partial => "Partial",
        ReadModelFreshnessState.Failed => "Failed",
        ReadModelFreshnessState.NotAvailable => "Missing",
        _ => isLoading ? "Loading" : "Unknown",
    };

    /// <summary>
    /// NotAvailable has no arm here, so it gets the default class rather than a class of its own.
    /// </summary>
    private string FreshnessCss => read?.Freshness.State switch
    {
        ReadModelFreshnessState.Fresh => "fresh",
        ReadModelFreshnessState.Stale => "stale",
        ReadModelFreshnessState.Assembling => "working",
        ReadModelFreshnessState.Partial => "stale",
        ReadModelFreshnessState.Failed => "failed",
        _ => isLoading ? "working" : "unknown",
    };

    /// <summary>
    /// Age is measured from the local current time back to DataAsOf; without a DataAsOf it shows
    /// "n/a".
    /// </summary>
    private string FreshnessAge => read?.Freshness.DataAsOf is { } dataAsOf
        ? FormatAge(DateTimeOffset.Now - dataAsOf)
        : "n/a";

    private string RefreshGlyph => isLoading ? "..." : "R";

    protected override async Task OnInitializedAsync()
    {
        // The handler is attached before the first load, so an organisation change during start-up
        // triggers a fresh load.
        OrganisationSelection.Changed += OnOrganisationChanged;
        await WorkspaceSession.EnsureStartedAsync();
        await LoadAsync(force: false);
    }

    protected override void OnAfterRender(bool firstRender)
    {
        renderCount++;
        // Logs the first twelve renders, then only renders that happen while loading or preparing
        // the season chart, to keep log volume bounded.
        if (renderCount <= 12 || isLoading || isPreparingSeasonChart)
        {
            Diagnostics.Info(
                "FMS Production page: rendered render={0} first={1} state={2} rows={3:N0} weeklyRows={4:N0} unitRows={5:N0} isLoading={6} preparing={7}",
                renderCount,
                firstRender,
                read?.Freshness.State.ToString() ?? "null",
                Rows.Count,
                weeklyUnitRows.Count,
                unitRows.Count,
                isLoading,
                isPreparingSeasonChart);
        }
    }

    private async void OnOrganisationChanged()
    {
        // The event may be raised outside the component's render context, so the reload is
        // marshalled through InvokeAsync.
        await InvokeAsync(async () =>
        {
            await StartLoadAsync(false);
        });
    }

    private async Task ChangeSeasonAsync(int delta)
    {
        // A delta of -1 moves to the previous season and +1 to the next, followed by a non-forced
        // load.
        seasonYear += delta;
        await StartLoadAsync(force: false);
    }

    private async Task LoadAsync(bool force)
    {
        await StartLoadAsync(force);
    }

    private async Task OnDivisionChangedAsync(ChangeEventArgs args)
    {
        selectedDivisionCode = args.Value?.ToString() ?? "";
        RefreshVisibleLocationOptions();
        // After a division change, a selected location that no longer appears under that division
        // is reset to 0, meaning all locations.
        if (selectedLocationId != 0 && !visibleLocationOptions.Any(option => option.Id == selectedLocationId))
        {
            selectedLocationId = 0;
        }

        await RebuildFilteredSeasonAsync();
    }

    private async Task OnLocationChangedAsync(ChangeEventArgs args)
    {
        // An empty or non-numeric value parses to 0, which means all locations.
        selectedLocationId = int.TryParse(args.Value?.ToString(), out var id) ? id : 0;
        await RebuildFilteredSeasonAsync();
    }

    private async Task StartLoadAsync(bool force)
    {
        // Cancelling before replacing the token source signals any earlier load still running to
        // stop, so its results do not overwrite the new one.
        loadCts?.Cancel();
        loadCts?.Dispose();
        loadCts = new CancellationTokenSource();
        await LoadOnceAsync(loadCts.Token, startPolling: true);
    }

    /// <summary>
    /// Polling continues while the read model reports a refresh in progress or is still assembling.
    /// </summary>
    private bool ShouldPoll =>
        (read?.Freshness.RefreshInProgress ?? false) ||
        read?.Freshness.State == ReadModelFreshnessState.Assembling;

    private void ResetSeasonVisuals()
    {
        // Clears the filtered data, summary, prediction and visible locations; the shared chart
        // state is cleared by ResetVisualOutputs.
        filteredRows = [];
        unitRows = [];
        weeklyUnitRows = [];
        dailyPacingRows = [];
        productionSummary = ProductionSummary.Empty();
        prediction = null;
        predictionTimingMessage = null;
        visibleLocationOptions = [];
        ResetVisualOutputs();
    }

    private void ResetVisualOutputs()
    {
        unitRows = [];
        weeklyUnitRows = [];
        dailyPacingRows = [];
        // Charts are replaced with empty figures rather than null, so the page always has a figure
        // to render.
        weeklyUnitChart = EmptyPlotlyFigure();
        pacingChart = EmptyPlotlyFigure();
        chartTimingMessage = null;
    }

    private async Task RebuildFilteredSeasonAsync()
    {
        var stopwatch = System.Diagnostics.Stopwatch.StartNew();
        exportMessage = null;
        // Filters are applied before the outputs are cleared, so the diagnostic line reports the
        // new filtered count.
        ApplyFilters();
        ResetVisualOutputs();
        Diagnostics.Info(
            "FMS Production page: filters changed division={0} location={1} rows={2:N0} filteredRows={3:N0}",
            selectedDivisionCode,
            selectedLocationId,
            seasonRows.Count,
            Rows.Count);
        if (Rows.Count > 0)
        {
            // Uses the current load's token, so a new load started while charts are being prepared
            // cancels that preparation. With no load yet, the preparation cannot be cancelled.
            await PrepareSeasonVisualsAsync(loadCts?.Token ?? CancellationToken.None, includePrediction: true);
        }
        else
        {
            // With no matching rows there is nothing to chart, so only a re-render is requested to
            // show the cleared outputs.
            await InvokeAsync(StateHasChanged);
        }

        Diagnostics.Info(
            "FMS Production page: filter rebuild completed division={0} location={1} filteredRows={2:N0} elapsedMs={3:N0}",
            selectedDivisionCode,
            selectedLocationId,
            Rows.Count,
            stopwatch.ElapsedMilliseconds);
    }

    private void BuildFilterOptions()
    {
        // Division codes are cleaned with the fallback "GENERAL" and grouped case-insensitively.
        // Each option takes its display name from the group's first row, and options are sorted by
        // name.
        divisionOptions = seasonRows
            .GroupBy(row => CleanFilterCode(row.DivisionCode, "GENERAL"), StringComparer.OrdinalIgnoreCase)
            .Select(group => new FilterOption<string>(group.Key, group.Select(row => CleanFilterName(row.DivisionName, group.Key)).FirstOrDefault() ?? group.Key))
            .OrderBy(option => option.Name)
            .ToArray();

        // One option per location id, named from the first row or "Location {id}" when the name is
        // blank.
        locationOptions = seasonRows
            .GroupBy(row => row.LocationId)
            .Select(group => new FilterOption<int>(group.Key, group.Select(row => CleanFilterName(row.LocationName, $"Location {group.Key}")).FirstOrDefault() ?? $"Location {group.Key}"))
            .OrderBy(option => option.Name)
            .ToArray();
        RefreshVisibleLocationOptions();
    }

    private void EnsureValidFilterSelections()
    {
        // After a reload, a previously selected division that no longer exists in the options is
        // cleared, and the location is then checked against the refreshed list.
        if (selectedDivisionCode != "" &&
            !divisionOptions.Any(option => string.Equals(option.Id, selectedDivisionCode, StringComparison.OrdinalIgnoreCase)))
        {
            selectedDivisionCode = "";
        }

        RefreshVisibleLocationOptions();

        if (selectedLocationId != 0 && !visibleLocationOptions.Any(option => option.Id == selectedLocationId))
        {
            selectedLocationId = 0;
        }
    }

    private void RefreshVisibleLocationOptions()
    {
        // An empty division code means all divisions, so every location is visible.
        if (selectedDivisionCode == "")
        {
            visibleLocationOptions = locationOptions;
            return;
        }

        // Collects the ids of locations that have at least one row in the selected division, using
        // the same cleaning and case-insensitive match as the division options.
        var visibleLocationIds = seasonRows
            .Where(row => string.Equals(CleanFilterCode(row.DivisionCode, "GENERAL"), selectedDivisionCode, StringComparison.OrdinalIgnoreCase))
            .Select(row => row.LocationId)
            .ToHashSet();

        visibleLocationOptions = locationOptions
            .Where(option => visibleLocationIds.Contains(option.Id))
            .ToArray();
    }

    private void ApplyFilters()
    {
        var rows = seasonRows.AsEnumerable();
        if (selectedDivisionCode != "")
        {
            // Uses the same cleaned code and comparison as BuildFilterOptions, so selecting an
            // option always matches the rows that produced it.
            rows = rows.Where(row => string.Equals(CleanFilterCode(row.DivisionCode, "GENERAL"), selectedDivisionCode, StringComparison.OrdinalIgnoreCase));
        }

        if (selectedLocationId != 0)
        {
            rows = rows.Where(row => row.LocationId == selectedLocationId);
        }

        // Materialised once, so the summary and later visuals do not re-run the filter.
        filteredRows = rows.ToArray();
        productionSummary = BuildProductionSummary(filteredRows);
    }

}
