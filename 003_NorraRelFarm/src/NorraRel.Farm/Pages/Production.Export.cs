/*
 * Turns the page's production rows into a CSV file download in one of three layouts. ExportAsync
 * checks CanExport and that rows exist, sets isExporting and a progress message, and re-renders.
 * It then picks a row builder by kind, encodes the result as UTF-8 CSV with a byte order mark, and
 * passes it as base64 to a JavaScript download function. The daily and weekly builders group by
 * date or week, division and location, and share the unit measure columns from
 * BuildUnitExportColumns and AddUnitMeasureValues. The unit builder groups by location and punnet
 * type instead. Each builder puts its header row first, and the row count reported afterwards
 * subtracts that one row.
 */
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using NorraRel.Farm.Contracts;
using NorraRel.Services;
using Yummy.Packing.PunnetIssue;
using Yummy.Types;

namespace NorraRel.Farm.Pages
{
    public partial class Production : IDisposable
    {
        private async Task ExportAsync(ProductionExportKind kind)
        {
            if (!CanExport)
                return;

            // Rows is copied into an array once, so the grouping and the logged source count both
            // work from the same set across the awaits that follow.
            var rows = Rows.ToArray();
            if (rows.Length == 0)
                return;

            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            isExporting = true;
            exportMessage = "Preparing " + GetExportLabel(kind) + "...";
            // Re-rendering here shows the busy flag and the "Preparing" message before the export
            // work begins.
            await InvokeAsync(StateHasChanged);

            try
            {
                // An unrecognised kind produces an empty list, so BuildCsv receives no header and
                // no data.
                var exportRows = kind switch
                {
                    ProductionExportKind.Daily => BuildDailyExportRows(rows),
                    ProductionExportKind.Weekly => BuildWeeklyExportRows(rows),
                    ProductionExportKind.Unit => BuildUnitExportRows(rows),
                    _ => Array.Empty<IReadOnlyList<object?>>()
                };

                var csv = BuildCsv(exportRows);
                // The UTF-8 preamble is placed ahead of the encoded text so programs that open the
                // file read it as UTF-8.
                var bytes = System.Text.Encoding.UTF8.GetPreamble()
                    .Concat(System.Text.Encoding.UTF8.GetBytes(csv))
                    .ToArray();

                var fileName = BuildExportFileName(kind);
                // The bytes cross the JavaScript interop as a base64 string and are decoded on the
                // browser side together with the given file name and MIME type.
                await JS.InvokeVoidAsync(
                    "NorraRelFarmPickingResources.download",
                    fileName,
                    Convert.ToBase64String(bytes),
                    "text/csv;charset=utf-8");

                // Subtracting one leaves out the header row, so one header plus 12 grouped rows
                // reads "12 rows".
                exportMessage = $"Exported {GetExportLabel(kind)} ({exportRows.Count - 1:N0} rows).";
                // The logged export count is clamped at zero so that an empty row list never logs
                // -1.
                Diagnostics.Info(
                    "FMS Production page: exported {0} report org={1} season={2} sourceRows={3:N0} exportRows={4:N0} elapsedMs={5:N0}",
                    kind,
                    OrganisationSelection.Current?.Code ?? "none",
                    seasonYear,
                    rows.Length,
                    Math.Max(0, exportRows.Count - 1),
                    stopwatch.ElapsedMilliseconds);
            }
            catch (Exception ex)
            {
                // The exception text becomes the page message, and the finally block still clears
                // the busy flag.
                exportMessage = "Export failed: " + ex.Message;
                Diagnostics.Error(
                    ex,
                    "FMS Production page: export failed report={0} org={1} season={2} rows={3:N0} elapsedMs={4:N0}",
                    kind,
                    OrganisationSelection.Current?.Code ?? "none",
                    seasonYear,
                    rows.Length,
                    stopwatch.ElapsedMilliseconds);
            }
            finally
            {
                // This runs on both success and failure, so the page always leaves the exporting
                // state and re-renders.
                isExporting = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Builds one row per date, division and location, summing kilograms, hours and pay and
        /// counting distinct packers and sessions.
        /// </summary>
        private IReadOnlyList<IReadOnlyList<object?>> BuildDailyExportRows(IReadOnlyList<PunnetPackingSeasonPerformanceDay> rows)
        {
            var unitColumns = BuildUnitExportColumns(rows);
            var exportRows = new List<IReadOnlyList<object?>>();
            var header = new List<object?>
            {
                "Date", "Day", "DivisionCode", "DivisionName", "LocationId", "LocationName",
                "KgsPacked", "PackerCount", "SessionCount", "HoursWorked", "PayQuantity"
            };
            // Each unit column adds two header cells, its outer heading and then its inner
            // heading. The same unitColumns list is passed to AddUnitMeasureValues for every data
            // row.
            header.AddRange(unitColumns.SelectMany(column => new[] { column.OuterHeading, column.InnerHeading }));
            exportRows.Add(header);

            // The group key uses cleaned codes and names with fallbacks, so rows with a blank
            // division end up under GENERAL or General. Groups are ordered by date, then division
            // name, then location name.
            exportRows.AddRange(rows
                .GroupBy(row => new { WorkDate = row.WorkDate.Date, DivisionCode = CleanFilterCode(row.DivisionCode, "GENERAL"), DivisionName = CleanFilterName(row.DivisionName, "General"), LocationId = row.LocationId, LocationName = CleanFilterName(row.LocationName, "Location " + row.LocationId) })
                .OrderBy(group => group.Key.WorkDate)
                .ThenBy(group => group.Key.DivisionName)
                .ThenBy(group => group.Key.LocationName)
                .Select(group =>
                {
                    // PackerCount counts distinct employee ids and SessionCount counts distinct
                    // non-null session ids, so one packer on several rows of the same day counts
                    // once. Day is the day of the year, so 1 February gives 32.
                    var values = new List<object?>
                    {
                        group.Key.WorkDate,
                        group.Key.WorkDate.DayOfYear,
                        group.Key.DivisionCode,
                        group.Key.DivisionName,
                        group.Key.LocationId,
                        group.Key.LocationName,
                        group.Sum(row => row.KgsPacked),
                        group.Select(row => row.EmployeeId).Distinct().Count(),
                        group.Select(row => row.SessionId).Where(id => id.HasValue).Distinct().Count(),
                        group.Sum(row => row.HoursWorked),
                        group.Sum(row => row.PayQuantity)
                    };
                    AddUnitMeasureValues(values, group, unitColumns);
                    return values;
                }));

            return exportRows;
        }

        private IReadOnlyList<IReadOnlyList<object?>> BuildWeeklyExportRows(IReadOnlyList<PunnetPackingSeasonPerformanceDay> rows)
        {
            var unitColumns = BuildUnitExportColumns(rows);
            var exportRows = new List<IReadOnlyList<object?>>();
            var header = new List<object?>
            {
                "Week", "WeekStart", "WeekEnd", "DivisionCode", "DivisionName", "LocationId", "LocationName",
                "KgsPacked", "PackerCount", "SessionCount", "HoursWorked", "PayQuantity"
            };
            header.AddRange(unitColumns.SelectMany(column => new[] { column.OuterHeading, column.InnerHeading }));
            exportRows.Add(header);

            exportRows.AddRange(rows
                .GroupBy(row =>
                {
                    // Year and week come from YummyWeek rather than from the calendar date, and
                    // rows in the same week, division and location share one group.
                    var week = YummyWeek.FromDate(row.WorkDate.Date);
                    return new { Year = week.Year, Week = week.Week, WeekStart = week.Date.Date, DivisionCode = CleanFilterCode(row.DivisionCode, "GENERAL"), DivisionName = CleanFilterName(row.DivisionName, "General"), LocationId = row.LocationId, LocationName = CleanFilterName(row.LocationName, "Location " + row.LocationId) };
                })
                .OrderBy(group => group.Key.WeekStart)
                .ThenBy(group => group.Key.DivisionName)
                .ThenBy(group => group.Key.LocationName)
                .Select(group =>
                {
                    // The week label pads the year to four digits and the week to two, so year
                    // 2024 week 5 becomes "2024W05". WeekEnd is six days after WeekStart.
                    var values = new List<object?>
                    {
                        $"{group.Key.Year:0000}W{group.Key.Week:00}",
                        group.Key.WeekStart,
                        group.Key.WeekStart.AddDays(6),
                        group.Key.DivisionCode,
                        group.Key.DivisionName,
                        group.Key.LocationId,
                        group.Key.LocationName,
                        group.Sum(row => row.KgsPacked),
                        group.Select(row => row.EmployeeId).Distinct().Count(),
                        group.Select(row => row.SessionId).Where(id => id.HasValue).Distinct().Count(),
                        group.Sum(row => row.HoursWorked),
                        group.Sum(row => row.PayQuantity)
                    };
                    AddUnitMeasureValues(values, group, unitColumns);
                    return values;
                }));

            return exportRows;
        }

        /// <summary>
        /// Builds one row per date, location, unit name and unit detail, with no division columns.
        /// It adds outer and inner counts and container names to the usual totals.
        /// </summary>
        private IReadOnlyList<IReadOnlyList<object?>> BuildUnitExportRows(IReadOnlyList<PunnetPackingSeasonPerformanceDay> rows)
        {
            var exportRows = new List<IReadOnlyList<object?>>
            {
                ExportRow("Date", "Day", "LocationId", "LocationName", "UnitName", "UnitDetail", "KgsPacked", "OuterCount", "OuterContainerName", "InnerCount", "InnerContainerName", "PackerCount", "SessionCount", "HoursWorked", "PayQuantity", "RawPieceAmount")
            };

            // When the detail is blank, UnitDetail uses the punnet type name in its place.
            // "Unspecified" is passed as the fallback for when that name is blank as well. Groups
            // are ordered by date, location, unit name and then detail.
            exportRows.AddRange(rows
                .GroupBy(row => new { WorkDate = row.WorkDate.Date, row.LocationId, LocationName = CleanFilterName(row.LocationName, "Location " + row.LocationId), UnitName = CleanFilterName(row.PunnetTypeName, "Unit"), UnitDetail = CleanFilterName(string.IsNullOrWhiteSpace(row.PunnetTypeDetail) ? row.PunnetTypeName : row.PunnetTypeDetail, "Unspecified") })
                .OrderBy(group => group.Key.WorkDate)
                .ThenBy(group => group.Key.LocationName)
                .ThenBy(group => group.Key.UnitName)
                .ThenBy(group => group.Key.UnitDetail)
                .Select(group => ExportRow(
                    group.Key.WorkDate,
                    group.Key.WorkDate.DayOfYear,
                    group.Key.LocationId,
                    group.Key.LocationName,
                    group.Key.UnitName,
                    group.Key.UnitDetail,
                    group.Sum(row => row.KgsPacked),
                    group.Sum(row => row.OuterCount),
                    SelectMainContainerName(group, row => row.OuterContainerName, "box"),
                    group.Sum(row => row.InnerCount),
                    SelectMainContainerName(group, row => row.InnerContainerName, "punnet"),
                    group.Select(row => row.EmployeeId).Distinct().Count(),
                    group.Select(row => row.SessionId).Where(id => id.HasValue).Distinct().Count(),
                    group.Sum(row => row.HoursWorked),
                    group.Sum(row => row.PayQuantity),
                    group.Sum(row => row.RawPieceAmount))));

            return exportRows;
        }
    }
}
