/*
 * Builds a CSV stream with one row per worker session from a production-detail work report,
 * written after metadata and a fixed header row. Each session's production lines are grouped into
 * production groups, which are serialized as JSON into a column and feed the group and unit
 * counts. The same lines are also projected into rated values that drive the rate, amount and
 * status columns. Amount totals appear only when every line has a calculated amount, and text
 * lists are deduplicated and sorted before joining with " | ".
 */
using System.Text;
using System.Text.Json;
using Talredex.Language;
using Yummy.Work.Reporting;

namespace Yummy.Reporter.Work;

public static class RecordedWorkWorkerSessionCsvReport
{
    /// <summary>
    /// Passed to WriteMetadata together with the result, ahead of the header row.
    /// </summary>
    public const string ArtifactVersion = "recorded-work-worker-session-csv-v5";
    /// <summary>
    /// Positional: its 32 names must stay in the same order as the 32 cells built per row in
    /// CreateAsync, or values land under the wrong header.
    /// </summary>
    public static readonly IReadOnlyList<string> Headers = new[]
    {
        "WorkDate","OrgCode","ContractorId","ContractorName","EmployeeId","EmployeeName","SessionId","Source",
        "OperationalHours","PayableHours","LunchHours","ProductionLineCount","ProductionGroupCount",
        "DistinctUnitCount","DivisionCodes","ActivityNames","LocationNames","QuantitySummary",
        "RateSummary","RateStatus","CalculatedAmount","CalculationBasis","CalculationStatus",
        "PayrollRulesOutstanding","ObservedRateAmount","InvoiceReadyAmount","AllRatesSupportInternalEstimate",
        "AllRatesSupportPayrollCompatibility","AllRatesSupportContractorInvoice",
        "ProductionGroupsJson","ReviewCodes","ReviewMessages"
    };

    public static async Task<Stream> CreateAsync(RecordedWorkReportResult result, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(result);
        // Validation runs before the lens check, so an invalid result fails there even when its
        // lens is also wrong.
        result.Validate();
        if (result.Request.Lens != WorkReportLens.ProductionDetail)
            throw new InvalidOperationException("The Worker/Session CSV requires a ProductionDetail Work-report result.");
        var output = new MemoryStream();
        // UTF8Encoding(false) writes no byte order mark, and leaveOpen keeps the MemoryStream
        // usable after the writer is disposed in the finally block.
        var writer = new StreamWriter(output, new UTF8Encoding(false), bufferSize: 4096, leaveOpen: true)
            { NewLine = "\r\n" };
        try
        {
            await RecordedWorkCsvArtifactWriter.WriteMetadata(writer, result, ArtifactVersion, cancellationToken);
            await writer.WriteLineAsync(string.Join(",", Headers.Select(RecordedWorkCsvArtifactWriter.Csv)).AsMemory(), cancellationToken);
            foreach (var row in result.Report.WorkerSessions)
            {
                // Checked once per session row, in addition to the token handed to each write
                // call.
                cancellationToken.ThrowIfCancellationRequested();
                var productionGroups = ProductionGroups(row.ProductionLines);
                // Projected once per session using the report's ObservedAt, so every rate and
                // amount column reads the same array.
                var rated = row.ProductionLines.Select(line =>
                    RecordedWorkRatedValueProjector.Project(line, result.Report.SourceContext.ObservedAt)).ToArray();
                var values = new[]
                {
                    RecordedWorkCsvArtifactWriter.Date(row.WorkDate), row.Identity.OrgCode,
                    RecordedWorkCsvArtifactWriter.Integer(row.Identity.ContractorId), row.ContractorName,
                    RecordedWorkCsvArtifactWriter.Integer(row.Identity.EmployeeId), row.EmployeeName,
                    RecordedWorkCsvArtifactWriter.Integer(row.Identity.SessionId), row.Identity.Source.ToString(),
                    RecordedWorkCsvArtifactWriter.Decimal(row.OperationalHours),
                    RecordedWorkCsvArtifactWriter.Decimal(row.PayableHours),
                    RecordedWorkCsvArtifactWriter.Decimal(row.LunchHours),
                    RecordedWorkCsvArtifactWriter.Integer(row.ProductionLines.Count),
                    RecordedWorkCsvArtifactWriter.Integer(productionGroups.Count),
                    RecordedWorkCsvArtifactWriter.Integer(productionGroups.Select(group => new
                        { group.UnitName, group.UnitMeasure }).Distinct().Count()),
                    Join(row.ProductionLines.Select(line => line.DivisionCode)),
                    Join(row.ProductionLines.Select(line => line.ActivityName)),
                    Join(row.ProductionLines.Select(line => line.LocationName)),
                    QuantitySummary(row.ProductionLines),
                    Join(rated.Where(value => value.Rate.HasValue).Select(value =>
                        RecordedWorkCsvArtifactWriter.Decimal(value.Rate))), SessionRateStatus(rated),
                    RecordedWorkCsvArtifactWriter.Decimal(SumOnlyWhenComplete(rated.Select(value => value.CalculatedAmount))),
                    Join(rated.Select(value => value.AmountBasis.ToString())),
                    rated.All(value => value.CalculatedAmount.HasValue) ? "Estimate" : "Unavailable",
                    Join(rated.SelectMany(value => value.OutstandingRules).Select(rule => rule.ToString())),
                    RecordedWorkCsvArtifactWriter.Decimal(SumOnlyWhenComplete(rated.Select(value => value.CalculatedAmount))),
                    RecordedWorkCsvArtifactWriter.Decimal(rated.All(value => value.RateApproved)
                        ? SumOnlyWhenComplete(rated.Select(value => value.CalculatedAmount)) : null),
                    RecordedWorkCsvArtifactWriter.Boolean(row.ProductionLines.All(line => line.RateSupportsInternalEstimate)),
                    RecordedWorkCsvArtifactWriter.Boolean(row.ProductionLines.All(line => line.RateSupportsPayrollCompatibility)),
                    RecordedWorkCsvArtifactWriter.Boolean(row.ProductionLines.All(line => line.RateSupportsContractorInvoice)),
                    JsonSerializer.Serialize(productionGroups),
                    string.Join("|", row.Reviews.Select(review => review.Code).Distinct().OrderBy(code => code)),
                    string.Join(" | ", row.Reviews.Select(review => review.Message).Distinct())
                };
                await writer.WriteLineAsync(string.Join(",", values.Select(RecordedWorkCsvArtifactWriter.Csv)).AsMemory(), cancellationToken);
            }
            // Flushing pushes buffered text into the MemoryStream before rewinding it, so the
            // caller reads the whole CSV from the start.
            await writer.FlushAsync(cancellationToken);
            output.Position = 0;
            return output;
        }
        finally { await writer.DisposeAsync(); }
    }
    /// <summary>
    /// Null input is treated as empty. Lines are grouped on seven key fields, but ordering uses
    /// only unit name, measure and division code (ordinal) and then activity and location ids.
    /// Quantity sums come from SumOrNull, and the rates, pay-by codes and provenances are distinct
    /// and sorted.
    /// </summary>
    public static IReadOnlyList<RecordedWorkProductionGroupCsvValue> ProductionGroups(
        IReadOnlyList<RecordedWorkFact> lines) =>
        (lines ?? [])
            .GroupBy(line => new { line.UnitName, line.UnitMeasure, line.DivisionCode,
                                   line.ActivityId, line.ActivityName, line.LocationId, line.LocationName })
            .OrderBy(group => group.Key.UnitName, StringComparer.Ordinal)
            .ThenBy(group => group.Key.UnitMeasure, StringComparer.Ordinal)
            .ThenBy(group => group.Key.DivisionCode, StringComparer.Ordinal)
            .ThenBy(group => group.Key.ActivityId)
            .ThenBy(group => group.Key.LocationId)
            .Select(group => new RecordedWorkProductionGroupCsvValue(
                group.Key.UnitName, group.Key.UnitMeasure, group.Key.DivisionCode,
                group.Key.ActivityId, group.Key.ActivityName, group.Key.LocationId, group.Key.LocationName,
                group.Count(), SumOrNull(group, line => line.RecordedQuantity), SumOrNull(group, line => line.Kilograms),
                SumOrNull(group, line => line.OuterCount), SumOrNull(group, line => line.InnerCount),
                group.Where(line => line.SourceRate.HasValue).Select(line => line.SourceRate!.Value).Distinct()
                    .OrderBy(rate => rate).ToArray(),
                group.Where(line => line.RatePayBy.HasValue).Select(line => line.RatePayBy!.Value).Distinct()
                    .OrderBy(code => code).ToArray(),
                group.Where(line => line.RateProvenance.HasValue).Select(line => line.RateProvenance!.Value)
                    .Distinct().OrderBy(provenance => provenance).ToArray()))
            .ToArray();
    /// <summary>
    /// Skips missing values and returns null only when none are present: [2, null, 3] gives 5, and
    /// [null, null] gives null.
    /// </summary>
    private static decimal? SumOrNull(IEnumerable<RecordedWorkFact> lines,
                                      Func<RecordedWorkFact, decimal?> selector)
    {
        var values = lines.Select(selector).Where(value => value.HasValue).ToArray();
        return values.Length == 0 ? null : values.Sum(value => value!.Value);
    }
    /// <summary>
    /// All-or-nothing, unlike SumOrNull: an empty input or any null gives null, so [2, null] gives
    /// null and [2, 3] gives 5.
    /// </summary>
    private static decimal? SumOnlyWhenComplete(IEnumerable<decimal?> values)
    {
        var cells = values.ToArray();
        return cells.Length == 0 || !cells.All(value => value.HasValue)
            ? null : cells.Sum(value => value!.Value);
    }
    /// <summary>
    /// Blank entries are dropped, duplicates are removed ignoring case (the first spelling is
    /// kept), and the rest is sorted case-insensitively, e.g. ["b", "A", "a", ""] gives "A | b".
    /// </summary>
    private static string Join(IEnumerable<string> values) =>
        string.Join(" | ", values.Where(value => !string.IsNullOrWhiteSpace(value))
            .Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(value => value,
                StringComparer.OrdinalIgnoreCase));
    private static string SessionRateStatus(IReadOnlyList<RecordedWorkRatedValue> values)
    {
        // Not set when the session has no lines or no line has a rate. Otherwise Approved requires
        // every value to be approved, including values without a rate.
        if (values.Count == 0 || values.All(value => !value.Rate.HasValue)) return "Not set";
        return values.All(value => value.RateApproved) ? "Approved" : "Not approved";
    }
    /// <summary>
    /// Projects each line without the observed timestamp used in CreateAsync, keeps only lines with
    /// a quantity, and sums per unit name and quantity basis.
    /// </summary>
    private static string QuantitySummary(IEnumerable<RecordedWorkFact> lines) =>
        string.Join(" | ", lines
            .Select(line => new { line.UnitName, Rated = RecordedWorkRatedValueProjector.Project(line) })
            .Where(value => value.Rated.Quantity is not null)
            .GroupBy(value => new { value.UnitName, value.Rated.QuantityBasis })
            .OrderBy(group => group.Key.UnitName, StringComparer.OrdinalIgnoreCase)
            .ThenBy(group => group.Key.QuantityBasis, StringComparer.OrdinalIgnoreCase)
            .Select(group => QuantityText(group.Key.UnitName, group.Key.QuantityBasis,
                group.Sum(value => value.Rated.Quantity!.Value))));
    /// <summary>
    /// The 0.##### format drops trailing zeros, so 12.50 prints as 12.5 and 3 as 3. Trim removes
    /// the trailing space left when the unit is empty.
    /// </summary>
    private static string QuantityText(string unit, string basis, decimal amount) =>
        $"{amount:0.#####} {EnglishWords.ForCount(basis, amount)} {unit}".Trim();
}
