/*
 * Holds the Production page's load state, the private row records its other parts fill, and the
 * chart palette. LoadOnceAsync drives each load: it reads the season's performance rows, rebuilds
 * the filter options, checks the current selections against them, and applies them to produce
 * Rows. It then resets the visuals, prepares the season visuals when any rows remain, and prepares
 * the prediction. A cancelled token stops a superseded load from writing state or ending the
 * loading flag. Polling starts at most once, and only while ShouldPoll holds.
 */
using System.Text.Json;
using NorraRel.Components.Charts;
using NorraRel.Farm.Contracts;
using Yummy.Packing.PunnetIssue;
using Yummy.Types;

namespace NorraRel.Farm.Pages;

/// <summary>
/// The page's load state and the rows, options and visuals its other parts build.
/// </summary>
public partial class Production
{
	private enum ProductionExportKind
	{
		Daily,
		Weekly,
		Unit
	}

	private sealed record FilterOption<T>(T Id, string Name);

	/// <summary>
	/// One row per packing unit, totalling kilos packed and counts of outer and inner containers.
	/// </summary>
	private sealed record UnitProductionRow(
		string Name,
		string Detail,
		string OuterContainerName,
		string InnerContainerName,
		decimal KgsPacked,
		decimal OuterCount,
		decimal InnerCount);

	private sealed record WeeklyUnitProductionRow(
		int Year,
		int Week,
		DateTime WeekStart,
		string Name,
		string Detail,
		decimal KgsPacked);

	/// <summary>
	/// One day of packing: kilos, inner count, packer count and a trailing average of kilos.
	/// </summary>
	private sealed record DailyPacingRow(
		DateTime WorkDate,
		decimal KgsPacked,
		decimal InnerCount,
		int PackerCount,
		decimal TrailingAverageKgs);

	private sealed record UnitExportColumn(
		string UnitName,
		string UnitDetail,
		string OuterHeading,
		string InnerHeading);

	private sealed partial record SeasonVisuals(
		IReadOnlyList<UnitProductionRow> UnitRows,
		IReadOnlyList<WeeklyUnitProductionRow> WeeklyUnitRows,
		IReadOnlyList<DailyPacingRow> DailyPacingRows,
		AgrPlotlyFigure WeeklyUnitChart,
		AgrPlotlyFigure PacingChart);

	/// <summary>
	/// A single default options instance, shared by every serialisation on the page.
	/// </summary>
	private static readonly JsonSerializerOptions JsonOptions = new();

	/// <summary>
	/// Pairs of a translucent fill and a solid line in the same colour, one pair per chart series.
	/// </summary>
	private static readonly (string Fill, string Line)[] ChartPalette =
	[
		("rgba(15, 118, 110, 0.68)", "rgb(15, 118, 110)"),
		("rgba(37, 99, 235, 0.62)", "rgb(37, 99, 235)"),
		("rgba(217, 119, 6, 0.62)", "rgb(217, 119, 6)"),
		("rgba(190, 24, 93, 0.58)", "rgb(190, 24, 93)"),
		("rgba(101, 163, 13, 0.62)", "rgb(101, 163, 13)"),
		("rgba(124, 58, 237, 0.58)", "rgb(124, 58, 237)"),
	];

	/// <summary>
	/// Null when no organisation is chosen or when the query returned nothing.
	/// </summary>
	private PunnetPackingSeasonPerformanceWindowRead? read;
	private CancellationTokenSource? loadCts;
	/// <summary>
	/// Set by the first load that starts polling; while it is non-null, later loads do not start a
	/// second poll loop.
	/// </summary>
	private Task? pollTask;
	private PackingProductionPrediction? prediction;
	private int selectedLocationId;
	private int renderCount;
	private bool isLoading;
	private bool isLoadingPrediction;
	private bool isPreparingSeasonChart;
	private bool isExporting;
	private string? loadError;
	private string? exportMessage;
	private string? chartTimingMessage;
	private string? predictionTimingMessage;

	/// <summary>The season's rows after the division and location filters.</summary>
	private IReadOnlyList<PunnetPackingSeasonPerformanceDay> Rows => filteredRows;

	/// <summary>
	/// Exporting needs a finished load, no export already running, and at least one filtered row.
	/// </summary>
	private bool CanExport => !isLoading && !isExporting && Rows.Count > 0;

	private bool LiveDayMetricsRelevant => productionSummary.LiveDayMetricsRelevant;

	/// <summary>
	/// Reads the selected season for the selected organisation, rebuilds the filters, summary,
	/// visuals and prediction, and starts polling while the read model is still refreshing.
	/// </summary>
	private async Task LoadOnceAsync(CancellationToken token, bool startPolling = false, bool showLoading = true)
	{
		var organisation = OrganisationSelection.Current;
		// A background reload passes false, which keeps the current view and leaves any earlier
		// loadError until the load ends.
		if (showLoading)
		{
			isLoading = true;
			loadError = null;
			await InvokeAsync(StateHasChanged);
		}

		try
		{
			// Even with no organisation the finally block still clears isLoading and renders the
			// message.
			if (organisation is null)
			{
				read = null;
				seasonRows = [];
				ResetSeasonVisuals();
				loadError = "Choose a Farm organisation to load packing production.";
				return;
			}

			var season = new YummySeason(new YummyYear(seasonYear), 1);
			var loaded = await ProductionQuery.GetSeasonPerformanceAsync(organisation, season, token);
			// Stops before any field is overwritten if a newer load has cancelled this one during
			// the query.
			token.ThrowIfCancellationRequested();
			read = loaded;
			seasonRows = loaded?.Rows.ToArray() ?? [];
			// The order matters: options come from seasonRows, selections are validated against
			// those options, and only then do the filters produce Rows.
			BuildFilterOptions();
			EnsureValidFilterSelections();
			ApplyFilters();
			ResetVisualOutputs();
			prediction = null;
			Diagnostics.Info("FMS Production page: loaded org={0} season={1} rows={2:N0}", organisation.Code, seasonYear, seasonRows.Count);

			// Skips chart preparation when the filters leave no rows; the visuals were already
			// reset above.
			if (Rows.Count > 0)
			{
				await PrepareSeasonVisualsAsync(token, notifyPreparing: false);
			}

			await PreparePredictionAsync(token);

			if (startPolling && pollTask is null && ShouldPoll)
			{
				pollTask = PollUntilCompleteAsync(token);
			}
		}
		catch (OperationCanceledException)
		{
		}
		catch (Exception ex)
		{
			loadError = "Packing production could not be loaded: " + ex.Message;
			Diagnostics.Error(ex, "FMS Production page: load failed org={0} season={1}", organisation?.Code ?? "none", seasonYear);
		}
		finally
		{
			// A cancelled load leaves isLoading to the load that replaced it, so the spinner does
			// not stop early.
			if (!token.IsCancellationRequested)
			{
				isLoading = false;
				await InvokeAsync(StateHasChanged);
			}
		}
	}
}
