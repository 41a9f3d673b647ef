/*
 * Builds the Production page's Plotly chart JSON, loads the day's packing prediction, polls for
 * fresher data and turns season rows into CSV export cells, file names and display text. The
 * prediction and polling methods take a cancellation token and use it to decide whether to touch
 * the shared fields (prediction, isLoadingPrediction, pollTask) once they finish. The export
 * helpers work as a pair: BuildUnitExportColumns fixes the column order, and AddUnitMeasureValues
 * must then fill values in that same order. Dispose unsubscribes from organisation changes and
 * cancels loadCts.
 */
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Text.Json;
using Yummy.Packing.PunnetIssue;
using Yummy.Types;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using NorraRel.Components.Charts;
using NorraRel.Farm.Contracts;
using NorraRel.Services;

namespace NorraRel.Farm.Pages;

public partial class Production : ComponentBase, IDisposable
{
	/// <summary>
	/// Takes the axis range from the first and last rows, so it relies on rows already being in
	/// WorkDate order.
	/// </summary>
	private static AgrPlotlyFigure BuildPacingChart(IReadOnlyList<DailyPacingRow> rows)
	{
		// First() would throw on an empty list, so an empty list gets a blank transparent figure
		// instead.
		if (rows.Count == 0)
		{
			return EmptyPlotlyFigure();
		}

		var firstDay = rows.First().WorkDate;
		// The range end is the day after the last row, so if the last row is on day 20 the axis
		// ends on day 21 and the final bar stays inside the plot.
		var lastDayExclusive = rows.Last().WorkDate.AddDays(1);
		// With dtick M1, anchoring tick0 on the first of the month puts ticks on month boundaries.
		// A first row on the 17th still anchors on the 1st.
		var monthStart = new DateTime(firstDay.Year, firstDay.Month, 1);
		// Invariant yyyy-MM-dd strings let Plotly parse the x values as dates in any server
		// culture. Both traces share this one array, so bars and pace line stay aligned.
		var dayValues = rows
		.Select(row => row.WorkDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))
		.ToArray();
		var data = new object[]
		{
			new Dictionary<string, object?>
			{
				// The bar hover shows each row's customdata string (units and packers) beneath the
				// kg value, and <extra></extra> hides the trace-name box.
				["type"] = "bar",
				["name"] = "Packed",
				["x"] = dayValues,
				["y"] = rows.Select(row => row.KgsPacked).ToArray(),
				["marker"] = new Dictionary<string, object?>
				{
					["color"] = "rgba(15, 118, 110, 0.68)",
					["line"] = new Dictionary<string, object?>
					{
						["color"] = "rgb(15, 118, 110)",
						["width"] = 1
					}
				},
				["customdata"] = rows
				.Select(row => $"{FormatNumber(row.InnerCount)} {PluraliseContainerName("unit", row.InnerCount)} | {FormatNumber(row.PackerCount)} packers")
				.ToArray(),
				["hovertemplate"] = "%{x}<br>%{y:,.0f} kg<br>%{customdata}<extra></extra>"
			},
			new Dictionary<string, object?>
			{
				["type"] = "scatter",
				["mode"] = "lines",
				["name"] = "7 day pace",
				["x"] = dayValues,
				["y"] = rows.Select(row => row.TrailingAverageKgs).ToArray(),
				["line"] = new Dictionary<string, object?>
				{
					["color"] = "rgb(37, 99, 235)",
					["width"] = 2
				},
				["hovertemplate"] = "%{x}<br>%{y:,.0f} kg average<extra></extra>"
			}
		};
		// A fixed 260 px height with transparent backgrounds, and a horizontal legend anchored
		// just above the plot area. The %b tick format labels each monthly tick with the short
		// month name.
		var layout = new Dictionary<string, object?>
		{
			["height"] = 260,
			["autosize"] = true,
			["margin"] = new Dictionary<string, object?>
			{
				["l"] = 70,
				["r"] = 14,
				["t"] = 8,
				["b"] = 34,
				["pad"] = 0
			},
			["paper_bgcolor"] = "rgba(0,0,0,0)",
			["plot_bgcolor"] = "rgba(0,0,0,0)",
			["showlegend"] = true,
			["legend"] = new Dictionary<string, object?>
			{
				["orientation"] = "h",
				["x"] = 0,
				["xanchor"] = "left",
				["y"] = 1.08,
				["yanchor"] = "bottom",
				["font"] = new Dictionary<string, object?>
				{
					["size"] = 10
				}
			},
			["xaxis"] = new Dictionary<string, object?>
			{
				["type"] = "date",
				["range"] = new[]
				{
					firstDay.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
					lastDayExclusive.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
				},
				["tick0"] = monthStart.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
				["dtick"] = "M1",
				["tickformat"] = "%b",
				["showgrid"] = true,
				["gridcolor"] = "rgba(31, 41, 51, .12)"
			},
			["yaxis"] = new Dictionary<string, object?>
			{
				["title"] = "kg packed",
				["rangemode"] = "tozero",
				["showgrid"] = true,
				["gridcolor"] = "rgba(31, 41, 51, .12)"
			}
		};

		// Data, layout and config are serialised separately because the figure holds three JSON
		// strings.
		return new AgrPlotlyFigure(ToJson(data), ToJson(layout), ToJson(DefaultPlotlyConfig));
	}

	/// <summary>
	/// Does nothing when read is null. Otherwise it shows the loading state first, then replaces
	/// prediction with the engine's result or a NotAvailable value.
	/// </summary>
	private async Task PreparePredictionAsync(CancellationToken token)
	{
		if (read is null)
		{
			return;
		}

		// Started before the first render so the reported time includes that render.
		var timing = Stopwatch.StartNew();
		isLoadingPrediction = true;
		predictionTimingMessage = null;
		await InvokeAsync(StateHasChanged);

		// "none" is used only in log messages; the engine still gets the possibly null Current.
		var organisationCode = OrganisationSelection.Current?.Code ?? "none";
		Diagnostics.Info("FMS Production page: preparing prediction org={0} season={1}", organisationCode, seasonYear);

		try
		{
			var season = new YummySeason(new YummyYear(seasonYear), 1);
			prediction = await PredictionEngine.PredictTodayAsync(OrganisationSelection.Current, season, read, token);
			// If cancellation arrives after the engine returns, prediction has already been
			// assigned, but the timing message and success log are skipped.
			token.ThrowIfCancellationRequested();
			predictionTimingMessage = $"{prediction.Confidence} in {timing.ElapsedMilliseconds:N0} ms";
			Diagnostics.Info(
				"FMS Production page: prediction prepared org={0} season={1} available={2} harvestKgs={3:N0} actualKgs={4:N0} projectedKgs={5:N0} elapsedMs={6:N0}",
				organisationCode,
				seasonYear,
				prediction.IsAvailable,
				prediction.HarvestKgs,
				prediction.ActualPackedKgs,
				prediction.ProjectedPackedKgs,
				timing.ElapsedMilliseconds);
		}
		catch (OperationCanceledException)
		{
			Diagnostics.Info("FMS Production page: prediction cancelled org={0} season={1} elapsedMs={2:N0}", organisationCode, seasonYear, timing.ElapsedMilliseconds);
		}
		catch (Exception ex)
		{
			// Any failure other than cancellation becomes a NotAvailable prediction carrying the
			// exception message, so the page shows "Unavailable" rather than failing.
			prediction = PackingProductionPrediction.NotAvailable(DateTime.Today, ex.Message);
			predictionTimingMessage = "Unavailable";
			Diagnostics.Error(ex, "FMS Production page: prediction failed org={0} season={1} elapsedMs={2:N0}", organisationCode, seasonYear, timing.ElapsedMilliseconds);
		}
		finally
		{
			// A cancelled run leaves isLoadingPrediction as it is and does not re-render.
			if (!token.IsCancellationRequested)
			{
				isLoadingPrediction = false;
				await InvokeAsync(StateHasChanged);
			}
		}
	}

	/// <summary>
	/// Keeps reloading quietly (showLoading false) while ShouldPoll holds. Each pass waits for the
	/// delay that read suggests.
	/// </summary>
	private async Task PollUntilCompleteAsync(CancellationToken token)
	{
		try
		{
			while (!token.IsCancellationRequested && ShouldPoll)
			{
				// Defaults to 3 s when read is null and is floored at 1 s, so a suggested 250 ms
				// becomes 1 s.
				var delay = read?.Freshness.SuggestedRetryDelay ?? TimeSpan.FromSeconds(3);
				if (delay < TimeSpan.FromSeconds(1))
				{
					delay = TimeSpan.FromSeconds(1);
				}

				// When the token is cancelled, Task.Delay throws a TaskCanceledException, which
				// the empty catch below absorbs.
				await Task.Delay(delay, token);
				if (!token.IsCancellationRequested)
				{
					await LoadOnceAsync(token, showLoading: false);
				}
			}
		}
		catch (OperationCanceledException)
		{
		}
		finally
		{
			// pollTask is cleared only when the loop ended on its own, so it can be started again.
			if (!token.IsCancellationRequested)
			{
				pollTask = null;
			}
		}
	}

	/// <summary>
	/// N0 rounds and uses the current culture, so in en-US 12345.6 becomes "12,346 kg".
	/// </summary>
	private static string FormatKilos(decimal value)
	{
		return $"{value:N0} kg";
	}

	private static string FormatNumber(decimal value)
	{
		return value.ToString("N0");
	}

	private static string FormatDecimal(decimal value)
	{
		return value.ToString("N1");
	}

	/// <summary>
	/// Shows "n/a" instead of the number whenever LiveDayMetricsRelevant is false.
	/// </summary>
	private string FormatLiveNumber(decimal value)
	{
		return LiveDayMetricsRelevant ? FormatNumber(value) : "n/a";
	}

	private string FormatLiveDecimal(decimal value)
	{
		return LiveDayMetricsRelevant ? FormatDecimal(value) : "n/a";
	}

	/// <summary>
	/// P0 multiplies by 100; in en-US, 0.25 gives "+25%" and -0.1 gives "-10%". The minus sign
	/// comes from the format, so only positives get a sign added.
	/// </summary>
	private static string FormatSignedPercent(decimal? value)
	{
		if (!value.HasValue)
		{
			return "n/a";
		}

		if (value.Value == 0)
		{
			return "no change";
		}

		var sign = value.Value > 0 ? "+" : string.Empty;
		return $"{sign}{value.Value:P0}";
	}

	/// <summary>
	/// Null and zero both map to "neutral".
	/// </summary>
	private static string DeltaCss(decimal? value)
	{
		if (!value.HasValue)
		{
			return "neutral";
		}

		if (value.Value > 0)
		{
			return "positive";
		}

		return value.Value < 0 ? "negative" : "neutral";
	}


	/// <summary>
	/// Names that differ only in case collapse to one, so "Punnet" and "punnet" give "Punnet",
	/// while "Punnet" and "500g" give "Punnet - 500g".
	/// </summary>
	private static string FormatUnitLabel(string name, string detail)
	{
		return string.Equals(name, detail, StringComparison.OrdinalIgnoreCase)
		? name
		: $"{name} - {detail}";
	}

	private static string FormatContainerName(string containerName, decimal count)
	{
		return PluraliseContainerName(CleanContainerName(containerName, "units"), count);
	}

	/// <summary>
	/// Groups by trimmed name without regard to case and returns the name with the most kg packed.
	/// Ties go to the group seen first because the sort is stable, and with no rows the result is
	/// fallback.
	/// </summary>
	private static string SelectMainContainerName<T>(IEnumerable<T> rows, Func<T, string> selector, string fallback)
	where T : PunnetPackingSeasonPerformanceDay
	{
		return rows
		.GroupBy(row => CleanContainerName(selector(row), fallback), StringComparer.OrdinalIgnoreCase)
		.OrderByDescending(group => group.Sum(row => row.KgsPacked))
		.Select(group => group.Key)
		.FirstOrDefault() ?? fallback;
	}

	private static string CleanContainerName(string? containerName, string fallback)
	{
		return string.IsNullOrWhiteSpace(containerName) ? fallback : containerName.Trim();
	}

	private static string CleanFilterCode(string? value, string fallback)
	{
		return string.IsNullOrWhiteSpace(value) ? fallback : value.Trim();
	}

	private static string CleanFilterName(string? value, string fallback)
	{
		return string.IsNullOrWhiteSpace(value) ? fallback : value.Trim();
	}

	/// <summary>
	/// A count of exactly 1 keeps the singular, and any other count, including 0, appends "s"
	/// unless the name already ends in s: "punnet" becomes "punnets", "units" stays "units".
	/// </summary>
	private static string PluraliseContainerName(string containerName, decimal count)
	{
		if (count == 1)
		{
			return containerName;
		}

		return containerName.EndsWith("s", StringComparison.OrdinalIgnoreCase)
		? containerName
		: containerName + "s";
	}

	/// <summary>
	/// Duration() turns negative ages positive. Math.Round rounds halves to even, so 17.5 days is
	/// 2.5 weeks and shows "2w", while 10.4 days shows "10d" and 20 minutes shows "20m".
	/// </summary>
	private static string FormatAge(TimeSpan age)
	{
		age = age.Duration();
		if (age.TotalDays >= 14)
		{
			return $"{Math.Round(age.TotalDays / 7):0}w";
		}

		if (age.TotalDays >= 1)
		{
			return $"{Math.Round(age.TotalDays):0}d";
		}

		return age.TotalHours >= 1
		? $"{Math.Round(age.TotalHours):0}h"
		: $"{Math.Max(0, Math.Round(age.TotalMinutes)):0}m";
	}

	/// <summary>
	/// Upper-invariant keys merge unit names and details that differ only in case. Columns are
	/// ordered by total kg and then by name, but labels keep the first row's casing. Each column
	/// gets two headers, outer then inner, always in plural form.
	/// </summary>
	private static IReadOnlyList<UnitExportColumn> BuildUnitExportColumns(IReadOnlyList<PunnetPackingSeasonPerformanceDay> rows)
	{
		return rows
		.GroupBy(row => new
		{
			UnitName = CleanUnitName(row).ToUpperInvariant(),
			UnitDetail = CleanUnitDetail(row).ToUpperInvariant()
		})
		.OrderByDescending(group => group.Sum(row => row.KgsPacked))
		.ThenBy(group => group.Key.UnitName, StringComparer.OrdinalIgnoreCase)
		.ThenBy(group => group.Key.UnitDetail, StringComparer.OrdinalIgnoreCase)
		.Select(group =>
		{
			var unitName = CleanUnitName(group.First());
			var unitDetail = CleanUnitDetail(group.First());
			var unitLabel = FormatUnitLabel(unitName, unitDetail);
			var mainOuterContainerName = SelectMainContainerName(group, row => row.OuterContainerName, "box");
			var mainInnerContainerName = SelectMainContainerName(group, row => row.InnerContainerName, "punnet");
			return new UnitExportColumn(
			unitName,
			unitDetail,
			unitLabel + " " + PluraliseContainerName(mainOuterContainerName, 2),
			unitLabel + " " + PluraliseContainerName(mainInnerContainerName, 2));
		})
		.ToArray();
	}

	/// <summary>
	/// Adds two values per column, the outer sum then the inner sum, matching the header pairs from
	/// BuildUnitExportColumns. A column with no matching rows adds two zeros, and rows is
	/// enumerated again for every column.
	/// </summary>
	private static void AddUnitMeasureValues(List<object?> values, IEnumerable<PunnetPackingSeasonPerformanceDay> rows, IReadOnlyList<UnitExportColumn> unitColumns)
	{
		foreach (var column in unitColumns)
		{
			var matchingRows = rows
			.Where(row =>
				string.Equals(CleanUnitName(row), column.UnitName, StringComparison.OrdinalIgnoreCase)
				&& string.Equals(CleanUnitDetail(row), column.UnitDetail, StringComparison.OrdinalIgnoreCase))
			.ToArray();
			values.Add(matchingRows.Sum(row => row.OuterCount));
			values.Add(matchingRows.Sum(row => row.InnerCount));
		}
	}

	private static string CleanUnitName(PunnetPackingSeasonPerformanceDay row)
	{
		return CleanFilterName(row.PunnetTypeName, "Unit");
	}

	private static string CleanUnitDetail(PunnetPackingSeasonPerformanceDay row)
	{
		// A blank detail falls back to the type name, and "Unspecified" is used only when both are
		// blank. A name-only unit therefore has detail equal to its name, and FormatUnitLabel
		// prints it once.
		return CleanFilterName(string.IsNullOrWhiteSpace(row.PunnetTypeDetail) ? row.PunnetTypeName : row.PunnetTypeDetail, "Unspecified");
	}

	/// <summary>
	/// Produces, for example, "production-weekly-nr-farm-&lt;seasonYear&gt;-north.csv" for
	/// organisation "NR Farm" with division "North".
	/// </summary>
	private string BuildExportFileName(ProductionExportKind kind)
	{
		var organisation = CleanFilePart(OrganisationSelection.Current?.Code ?? "farm");
		var filterSuffix = BuildExportFilterSuffix();
		return $"production-{kind.ToString().ToLowerInvariant()}-{organisation}-{seasonYear}{filterSuffix}.csv";
	}

	private string BuildExportFilterSuffix()
	{
		var parts = new List<string>();
		// An empty division code means no division filter, so it adds nothing to the name.
		if (selectedDivisionCode != "")
		{
			parts.Add(CleanFilePart(selectedDivisionCode));
		}

		if (selectedLocationId != 0)
		{
			// Falls back to "location-{id}" when the selected id is not in locationOptions.
			var location = locationOptions.FirstOrDefault(option => option.Id == selectedLocationId)?.Name
			?? $"location-{selectedLocationId}";
			parts.Add(CleanFilePart(location));
		}

		return parts.Count == 0 ? string.Empty : "-" + string.Join("-", parts);
	}

	/// <summary>
	/// Each row becomes one comma-joined line ending in Environment.NewLine.
	/// </summary>
	private static string BuildCsv(IReadOnlyList<IReadOnlyList<object?>> rows)
	{
		var builder = new StringBuilder();
		foreach (var row in rows)
		{
			builder.AppendJoin(',', row.Select(FormatCsvCell));
			builder.AppendLine();
		}

		return builder.ToString();
	}

	private static IReadOnlyList<object?> ExportRow(params object?[] values)
	{
		return values;
	}

	/// <summary>
	/// Values are written in invariant culture; decimals get up to three places with trailing zeros
	/// dropped, so 12.50 becomes "12.5".
	/// </summary>
	private static string FormatCsvCell(object? value)
	{
		var text = value switch
		{
			null => string.Empty,
			DateTime dateTime => dateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
			DateTimeOffset dateTimeOffset => dateTimeOffset.ToString("yyyy-MM-dd HH:mm:ss zzz", CultureInfo.InvariantCulture),
			decimal decimalValue => decimalValue.ToString("0.###", CultureInfo.InvariantCulture),
			double doubleValue => doubleValue.ToString("0.###", CultureInfo.InvariantCulture),
			float floatValue => floatValue.ToString("0.###", CultureInfo.InvariantCulture),
			IFormattable formattable => formattable.ToString(null, CultureInfo.InvariantCulture),
			_ => value.ToString() ?? string.Empty
		};

		// Cells containing a quote, comma or line break are wrapped in quotes with inner quotes
		// doubled, so a,b is written as "a,b".
		if (text.Contains('"', StringComparison.Ordinal)
		|| text.Contains(',', StringComparison.Ordinal)
		|| text.Contains('\n', StringComparison.Ordinal)
		|| text.Contains('\r', StringComparison.Ordinal))
		{
			return "\"" + text.Replace("\"", "\"\"", StringComparison.Ordinal) + "\"";
		}

		return text;
	}

	/// <summary>
	/// Lowercases the value, turns every non letter or digit into '-', trims dashes and collapses
	/// runs, so "North / East" becomes "north-east". A value with no letters or digits becomes
	/// "all".
	/// </summary>
	private static string CleanFilePart(string value)
	{
		var builder = new StringBuilder(value.Length);
		var normalised = value.Trim().ToLowerInvariant();
		foreach (var character in normalised)
		{
			builder.Append(char.IsLetterOrDigit(character) ? character : '-');
		}

		var cleaned = builder.ToString().Trim('-');
		while (cleaned.Contains("--", StringComparison.Ordinal))
		{
			cleaned = cleaned.Replace("--", "-", StringComparison.Ordinal);
		}

		return string.IsNullOrWhiteSpace(cleaned) ? "all" : cleaned;
	}

	/// <summary>
	/// Any kind not listed falls back to the generic "report".
	/// </summary>
	private static string GetExportLabel(ProductionExportKind kind)
	{
		return kind switch
		{
			ProductionExportKind.Daily => "daily report",
			ProductionExportKind.Weekly => "weekly report",
			ProductionExportKind.Unit => "unit report",
			_ => "report"
		};
	}

	public void Dispose()
	{
		OrganisationSelection.Changed -= OnOrganisationChanged;
		// Cancel comes before Dispose because calling Cancel on a disposed source throws.
		loadCts?.Cancel();
		loadCts?.Dispose();
	}

	/// <summary>
	/// A figure with zero traces and transparent backgrounds, used both at startup and for empty
	/// data.
	/// </summary>
	private static AgrPlotlyFigure EmptyPlotlyFigure()
	{
		return new AgrPlotlyFigure(
		ToJson(Array.Empty<object>()),
		ToJson(new Dictionary<string, object?>
		{
			["paper_bgcolor"] = "rgba(0,0,0,0)",
			["plot_bgcolor"] = "rgba(0,0,0,0)"
		}),
		ToJson(DefaultPlotlyConfig));
	}

	/// <summary>
	/// Being an expression-bodied property, each access builds a fresh dictionary, so callers never
	/// share one instance. The mode bar and logo are hidden.
	/// </summary>
	private static Dictionary<string, object?> DefaultPlotlyConfig => new()
	{
		["responsive"] = true,
		["displaylogo"] = false,
		["displayModeBar"] = false
	};

	private static string ToJson(object value)
	{
		return JsonSerializer.Serialize(value, JsonOptions);
	}

	/// <summary>
	/// Counts the top-level entries of the data array and returns 0 for null or malformed JSON
	/// instead of throwing.
	/// </summary>
	private static int CountPlotlyTraces(AgrPlotlyFigure figure)
	{
		try
		{
			return JsonSerializer.Deserialize<object?[]>(figure.DataJson, JsonOptions)?.Length ?? 0;
		}
		catch (JsonException)
		{
			return 0;
		}
	}

	/// <summary>
	/// Set by Blazor dependency injection; default! only silences the nullable warning until then.
	/// </summary>
	[Inject]
	private IJSRuntime JS { get; set; } = default!;

	[Inject]
	private IFarmPageDiagnostics Diagnostics { get; set; } = default!;

	[Inject]
	private IPackingProductionPredictionEngine PredictionEngine { get; set; } = default!;

	[Inject]
	private IPackingProductionSeasonQuery ProductionQuery { get; set; } = default!;

	[Inject]
	private IWorkspaceSession WorkspaceSession { get; set; } = default!;

	[Inject]
	private OrganisationSelectionState OrganisationSelection { get; set; } = default!;

	/// <summary>
	/// Taken from the clock when the component is created.
	/// </summary>
	private int seasonYear = DateTime.Today.Year;
	private IReadOnlyList<PunnetPackingSeasonPerformanceDay> seasonRows = Array.Empty<PunnetPackingSeasonPerformanceDay>();
	private IReadOnlyList<PunnetPackingSeasonPerformanceDay> filteredRows = Array.Empty<PunnetPackingSeasonPerformanceDay>();
	private IReadOnlyList<FilterOption<string>> divisionOptions = Array.Empty<FilterOption<string>>();
	private IReadOnlyList<FilterOption<int>> locationOptions = Array.Empty<FilterOption<int>>();
	private IReadOnlyList<FilterOption<int>> visibleLocationOptions = Array.Empty<FilterOption<int>>();
	private IReadOnlyList<UnitProductionRow> unitRows = Array.Empty<UnitProductionRow>();
	private IReadOnlyList<WeeklyUnitProductionRow> weeklyUnitRows = Array.Empty<WeeklyUnitProductionRow>();
	private IReadOnlyList<DailyPacingRow> dailyPacingRows = Array.Empty<DailyPacingRow>();
	private ProductionSummary productionSummary = ProductionSummary.Empty();
	private AgrPlotlyFigure weeklyUnitChart = EmptyPlotlyFigure();
	private AgrPlotlyFigure pacingChart = EmptyPlotlyFigure();
	/// <summary>
	/// The empty string stands for "all divisions", which is how BuildExportFilterSuffix tests it.
	/// </summary>
	private string selectedDivisionCode = "";
}
