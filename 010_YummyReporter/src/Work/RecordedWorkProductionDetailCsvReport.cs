/*
 * Writes a recorded-work result of the production-detail lens as a CSV artifact held in memory.
 * The metadata records come first, then the header row, then one row per production detail line,
 * all in the shared writer's invariant field forms. CreateAsync checks the result before writing
 * anything and returns the stream rewound to its start.
 */
using System.Text;
using Yummy.Work.Reporting;

namespace Yummy.Reporter.Work;

/// <summary>
/// One row per recorded production line, with its worker, quantity, unit, activity and location
/// evidence where supplied. Only the line that owns its session's hours carries them, so the hours
/// columns add up without counting a session twice.
/// </summary>
public static class RecordedWorkProductionDetailCsvReport
{
    /// <summary>
    /// Written as the "#artifact" record at the head of the file.
    /// </summary>
    public const string ArtifactVersion = "recorded-work-production-detail-csv-v5";
    /// <summary>
    /// This order fixes the column order, and the values array in CreateAsync must keep the same
    /// order and count.
    /// </summary>
    public static readonly IReadOnlyList<string> Headers = new[]
    {
        "WorkDate","OrgCode","ContractorId","ContractorName","EmployeeId","EmployeeName","SessionId","Source","SourceUnitKey",
        "DivisionCode","ActivityId","ActivityName","LocationId","LocationName","UnitName","UnitMeasure",
        "RecordedQuantity","Kilograms","OuterCount","InnerCount","CountsWorkerSessionHours",
        "OperationalHours","PayableHours","LunchHours","Rate","RateProvenance","RateStatus",
        "CalculatedAmount","CalculationBasis","CalculationStatus","ReviewCodes","ReviewMessages"
    };

    /// <summary>
    /// Throws on a null or invalid result and on the wrong lens, and throws an
    /// OperationCanceledException when cancelled.
    /// </summary>
    public static async Task<Stream> CreateAsync(RecordedWorkReportResult result, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(result);
        result.Validate();
        if (result.Request.Lens != WorkReportLens.ProductionDetail)
            throw new InvalidOperationException("The Production Detail CSV requires a ProductionDetail Work-report result.");
        // The caller owns the returned stream; leaveOpen keeps it usable after the writer is disposed.
        var output = new MemoryStream();
        // Writing no byte order mark and using CRLF line ends on every platform keeps the bytes
        // the same wherever the file is written.
        var writer = new StreamWriter(output, new UTF8Encoding(false), bufferSize: 4096, leaveOpen: true)
            { NewLine = "\r\n" };
        try
        {
            await RecordedWorkCsvArtifactWriter.WriteMetadata(writer, result, ArtifactVersion, cancellationToken);
            await writer.WriteLineAsync(string.Join(",", Headers.Select(RecordedWorkCsvArtifactWriter.Csv)).AsMemory(), cancellationToken);
            foreach (var row in result.Report.ProductionDetail)
            {
                // Checked on each row so that a long report can stop between rows.
                cancellationToken.ThrowIfCancellationRequested();
                var fact = row.Fact;
                // Rate and amount are projected against the source context's observed time, which
                // is the same for every row, rather than against the time of writing.
                var rated = RecordedWorkRatedValueProjector.Project(fact, result.Report.SourceContext.ObservedAt);
                // Each cell lines up by position with Headers.
                var values = new[]
                {
                    RecordedWorkCsvArtifactWriter.Date(fact.WorkDate), fact.Identity.OrgCode,
                    RecordedWorkCsvArtifactWriter.Integer(fact.Identity.ContractorId), fact.ContractorName,
                    RecordedWorkCsvArtifactWriter.Integer(fact.Identity.EmployeeId), fact.EmployeeName,
                    RecordedWorkCsvArtifactWriter.Integer(fact.Identity.SessionId), fact.Identity.Source.ToString(),
                    fact.Identity.SourceUnitKey, fact.DivisionCode, RecordedWorkCsvArtifactWriter.Integer(fact.ActivityId),
                    fact.ActivityName, RecordedWorkCsvArtifactWriter.Integer(fact.LocationId), fact.LocationName,
                    fact.UnitName, fact.UnitMeasure,
                    RecordedWorkCsvArtifactWriter.Decimal(fact.RecordedQuantity), RecordedWorkCsvArtifactWriter.Decimal(fact.Kilograms),
                    RecordedWorkCsvArtifactWriter.Decimal(fact.OuterCount), RecordedWorkCsvArtifactWriter.Decimal(fact.InnerCount),
                    RecordedWorkCsvArtifactWriter.Boolean(row.CountsWorkerSessionHours),
                    RecordedWorkCsvArtifactWriter.Decimal(row.OperationalHoursContribution),
                    RecordedWorkCsvArtifactWriter.Decimal(row.PayableHoursContribution),
                    RecordedWorkCsvArtifactWriter.Decimal(row.LunchHoursContribution),
                    RecordedWorkCsvArtifactWriter.Decimal(rated.Rate), fact.RateProvenance?.ToString(), rated.RateStatus,
                    RecordedWorkCsvArtifactWriter.Decimal(rated.CalculatedAmount), rated.AmountBasis.ToString(), rated.CalculationStatus,
                    string.Join("|", fact.Reviews.Select(review => review.Code)),
                    string.Join(" | ", fact.Reviews.Select(review => review.Message))
                };
                // Review codes are joined with "|" and messages with " | ", and a fact with no
                // reviews leaves both fields empty. Csv quotes a field only when it holds a comma,
                // quote or line break.
                await writer.WriteLineAsync(string.Join(",", values.Select(RecordedWorkCsvArtifactWriter.Csv)).AsMemory(), cancellationToken);
            }
            // Flushed before the rewind, or the last buffered rows would not yet be in the stream
            // the caller reads.
            await writer.FlushAsync(cancellationToken);
            // Rewound so that the caller reads from the first byte.
            output.Position = 0;
            return output;
        }
        finally { await writer.DisposeAsync(); }
    }
}
