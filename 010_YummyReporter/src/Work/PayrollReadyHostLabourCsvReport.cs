/*
 * Turns a validated payroll-ready host labour report into an in-memory UTF-8 CSV stream. It writes
 * eight "#" metadata records from the report's source scope, then the header row, then one line
 * per report row. Every field goes through RecordedWorkCsvArtifactWriter.Csv and is matched to
 * Headers only by position. The stream is returned rewound to the start.
 */
using System.Globalization;
using System.Text;
using Yummy.Payroll.LabourCosts;
using Yummy.Work.Reporting;

namespace Yummy.Reporter.Work;
/// <summary>Payroll CSV export for host labour costs.</summary>
public static class PayrollReadyHostLabourCsvReport
{
    public const string ArtifactVersion = "host-labour-costs-csv-v1";
    /// <summary>
    /// Column order here must match the order of values in each data row, because nothing ties a
    /// value to its header except its position; both lists hold 33 entries.
    /// </summary>
    public static readonly IReadOnlyList<string> Headers =
    [
        "SourceStage", "WorkDate", "OrgCode", "HostOrgCode", "ContractorId", "ContractorName", "DivisionCode", "ActivityId",
        "ActivityName", "LocationId", "LocationName", "PayOutcome", "PayItemTypeId", "PayItemTypeName", "UnitName", "QuantityBasis",
        "EffectiveWorkerRate", "Rate", "RateStatus", "WorkerCount", "SessionCount", "SourceLineCount", "Quantity", "PayableHours",
        "CalculatedAmount", "CalculationBasis", "CalculationStatus", "PayrollRulesOutstanding", "RoundingAdjustment",
        "IsFloored", "InvoiceReadyAmount", "ReviewCodes", "ReviewMessages"
    ];

    /// <summary>Creates a CSV artifact from a payroll report.</summary>
    public static async Task<Stream> CreateAsync(PayrollReadyHostLabourReport report, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(report);
        // Validation runs before anything is written, so an invalid report throws and no stream is
        // built.
        report.Validate();
        var output = new MemoryStream();
        // The writer is created with leaveOpen set to true, so disposing it at method exit leaves
        // the MemoryStream open for the caller. UTF8Encoding(false) writes no byte-order mark, and
        // lines end in CRLF.
        await using var writer = new StreamWriter(output, new UTF8Encoding(false), 4096, true) { NewLine = "\r\n" };
        await RecordedWorkCsvArtifactWriter.WriteRecord(writer, cancellationToken, "#artifact", ArtifactVersion);
        await RecordedWorkCsvArtifactWriter.WriteRecord(writer, cancellationToken, "#org", report.Source.Scope.OrgCode);
        await RecordedWorkCsvArtifactWriter.WriteRecord(writer, cancellationToken, "#period_start", RecordedWorkCsvArtifactWriter.Date(report.Source.Scope.PeriodStart));
        await RecordedWorkCsvArtifactWriter.WriteRecord(writer, cancellationToken, "#period_end", RecordedWorkCsvArtifactWriter.Date(report.Source.Scope.PeriodEnd));
        // Contractor ids are joined with "|" into one field; an empty list gives an empty value.
        await RecordedWorkCsvArtifactWriter.WriteRecord(writer, cancellationToken, "#contractor_ids", string.Join("|", report.Source.Scope.ContractorIds));
        await RecordedWorkCsvArtifactWriter.WriteRecord(writer, cancellationToken, "#source_stage", report.Source.SourceStage);
        await RecordedWorkCsvArtifactWriter.WriteRecord(writer, cancellationToken, "#calculation_version", report.Source.CalculationVersion);
        await RecordedWorkCsvArtifactWriter.WriteRecord(writer, cancellationToken, "#observed_at", report.Source.ObservedAt.ToString("O", CultureInfo.InvariantCulture));
        // The header row comes after the metadata records, so a reader must pass over the "#"
        // lines to reach it.
        await writer.WriteLineAsync(string.Join(",", Headers.Select(RecordedWorkCsvArtifactWriter.Csv)).AsMemory(), cancellationToken);
        // Basis and status are chosen once for the whole report: Payslip stage gives
        // CommittedPayroll and "Payslip", and any other stage gives WorkCalculationReview and
        // "Work calculation".
        var calculationBasis = report.Source.CalculationStage == WorkerSessionPayCalculationStage.Payslip
            ? RecordedWorkAmountBasis.CommittedPayroll : RecordedWorkAmountBasis.WorkCalculationReview;
        var calculationStatus = report.Source.CalculationStage == WorkerSessionPayCalculationStage.Payslip ? "Payslip" : "Work calculation";
        // Row values map to headers by position. Rate fills both EffectiveWorkerRate and Rate, a
        // null rate gives RateStatus "Not set", CalculatedAmount fills both CalculatedAmount and
        // InvoiceReadyAmount, and the remaining three columns are written empty.
        foreach (var row in report.Rows)
            await writer.WriteLineAsync(string.Join(",", new[]
            {
                row.SourceStage, RecordedWorkCsvArtifactWriter.Date(row.WorkDate), row.OrgCode, row.HostOrgCode,
                RecordedWorkCsvArtifactWriter.Integer(row.ContractorId), row.ContractorName, row.DivisionCode, RecordedWorkCsvArtifactWriter.Integer(row.ActivityId),
                row.ActivityName, RecordedWorkCsvArtifactWriter.Integer(row.LocationId), row.LocationName, row.PayOutcome,
                RecordedWorkCsvArtifactWriter.Integer(row.PayItemTypeId), row.PayItemTypeName, row.UnitName, row.QuantityBasis,
                RecordedWorkCsvArtifactWriter.Decimal(row.Rate), RecordedWorkCsvArtifactWriter.Decimal(row.Rate),
                row.Rate == null ? "Not set" : "Payroll calculated", RecordedWorkCsvArtifactWriter.Integer(row.WorkerCount), RecordedWorkCsvArtifactWriter.Integer(row.SessionCount),
                RecordedWorkCsvArtifactWriter.Integer(row.SourceLineCount), RecordedWorkCsvArtifactWriter.Decimal(row.Quantity),
                RecordedWorkCsvArtifactWriter.Decimal(row.PayableHours), RecordedWorkCsvArtifactWriter.Decimal(row.CalculatedAmount),
                calculationBasis.ToString(), calculationStatus, "",
                RecordedWorkCsvArtifactWriter.Decimal(row.RoundingAdjustment), RecordedWorkCsvArtifactWriter.Boolean(row.IsFloored),
                RecordedWorkCsvArtifactWriter.Decimal(row.CalculatedAmount), "", ""
            }.Select(RecordedWorkCsvArtifactWriter.Csv)).AsMemory(), cancellationToken);
        // Buffered text has to be flushed into the MemoryStream before rewinding, or the caller
        // would read a truncated stream.
        await writer.FlushAsync(cancellationToken);
        output.Position = 0;
        return output;
    }
}
