/*
 * Builds a CSV report of host labour reconciliation detail rows in memory and returns it as a
 * readable stream. The report is validated first. Four "#" metadata records come next (artifact
 * version, org code, period start and period end), then one header line and one line per row, in
 * the order of report.Rows. Every field goes through the shared RecordedWorkCsvArtifactWriter
 * helpers for dates, integers, decimals and CSV escaping. Lines end with CRLF, and the text is
 * UTF-8 without a byte order mark.
 */
using System.Globalization;
using System.Linq;
using System.Text;

namespace Yummy.Reporter.Work;

/// <summary>Writes the host labour reconciliation detail rows as CSV.</summary>
public static class HostLabourReconciliationDetailCsvReport
{
    /// <summary>
    /// Written as the value of the leading "#artifact" record.
    /// </summary>
    public const string ArtifactVersion = "host-labour-reconciliation-detail-csv-v2";

    /// <summary>
    /// The caller owns the returned MemoryStream and must dispose it; the writer only borrows it.
    /// </summary>
    public static async Task<Stream> CreateAsync(
        HostLabourReconciliationDetailReport report,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(report);
        // Runs before any output is allocated, so a report it rejects produces no stream.
        report.Validate();
        MemoryStream output = new();
        // The final true is leaveOpen, so disposing the writer in finally does not close the
        // stream being returned.
        StreamWriter writer = new(output, new UTF8Encoding(false), 4096, true) { NewLine = "\r\n" };
        try
        {
            // The metadata records go before the header, so a reader must skip lines starting with
            // "#" before reading the column names.
            await RecordedWorkCsvArtifactWriter.WriteRecord(
                writer,
                cancellationToken,
                ["#artifact", ArtifactVersion]);
            await RecordedWorkCsvArtifactWriter.WriteRecord(
                writer,
                cancellationToken,
                ["#org", report.Source.Scope.OrgCode]);
            await RecordedWorkCsvArtifactWriter.WriteRecord(
                writer,
                cancellationToken,
                ["#period_start", RecordedWorkCsvArtifactWriter.Date(
                    report.Source.Scope.PeriodStart)]);
            await RecordedWorkCsvArtifactWriter.WriteRecord(
                writer,
                cancellationToken,
                ["#period_end", RecordedWorkCsvArtifactWriter.Date(
                    report.Source.Scope.PeriodEnd)]);
            // The header has 38 columns, and their order must match the values array below
            // position by position. Adding or moving a column means editing both lists.
            string[] headers =
            [
                "WorkDate", "OrgCode", "HostOrgCode", "ContractorId", "ContractorName",
                "EmployerId", "ComparisonKey", "DivisionCode", "ActivityId",
                "ActivityName", "LocationId", "LocationName", "PayOutcome",
                "Rate", "WorkerId", "EmployeeName", "HostSessionIds",
                "ImportedSessionIds", "PayslipSessionIds", "HostPayOutcomes",
                "ImportedPayOutcomes", "PayslipPayOutcomes", "HostRates",
                "ImportedRates", "PayslipRates", "HostQuantity", "ImportedQuantity",
                "PayslipQuantity", "HostHours", "ImportedHours", "PayslipHours",
                "HostWorkAmount", "ImportedWorkAmount", "ImportDifference",
                "PayslipAmount", "PayslipDifference", "Status", "Cause"
            ];
            // Each cell goes through Csv before joining, so commas or quotes inside a name cannot
            // shift later columns.
            await writer.WriteLineAsync(string.Join(
                ",",
                headers.Select(RecordedWorkCsvArtifactWriter.Csv)).AsMemory(),
                cancellationToken);
            // Rows are written as given, without sorting or filtering. An empty Rows list yields
            // only the metadata and header lines.
            foreach (HostLabourReconciliationDetailRow row in report.Rows)
            {
                // A null WorkerId becomes an empty cell. For example, 42 gives "42" in every
                // culture.
                string[] values =
                [
                    RecordedWorkCsvArtifactWriter.Date(row.WorkDate), row.OrgCode,
                    row.HostOrgCode, RecordedWorkCsvArtifactWriter.Integer(row.ContractorId),
                    row.ContractorName,
                    RecordedWorkCsvArtifactWriter.Integer(row.EmployerId),
                    row.ComparisonKey, row.DivisionCode,
                    RecordedWorkCsvArtifactWriter.Integer(row.ActivityId),
                    row.ActivityName, RecordedWorkCsvArtifactWriter.Integer(row.LocationId),
                    row.LocationName, row.PayOutcome,
                    RecordedWorkCsvArtifactWriter.Decimal(row.Rate),
                    row.WorkerId?.ToString(CultureInfo.InvariantCulture) ?? "",
                    row.EmployeeName, row.HostSessionIds, row.ImportedSessionIds,
                    row.PayslipSessionIds,
                    row.HostPayOutcomes, row.ImportedPayOutcomes, row.PayslipPayOutcomes,
                    row.HostRates, row.ImportedRates, row.PayslipRates,
                    RecordedWorkCsvArtifactWriter.Decimal(row.HostQuantity),
                    RecordedWorkCsvArtifactWriter.Decimal(row.ImportedQuantity),
                    RecordedWorkCsvArtifactWriter.Decimal(row.PayslipQuantity),
                    RecordedWorkCsvArtifactWriter.Decimal(row.HostHours),
                    RecordedWorkCsvArtifactWriter.Decimal(row.ImportedHours),
                    RecordedWorkCsvArtifactWriter.Decimal(row.PayslipHours),
                    RecordedWorkCsvArtifactWriter.Decimal(row.HostWorkAmount),
                    RecordedWorkCsvArtifactWriter.Decimal(row.ImportedWorkAmount),
                    RecordedWorkCsvArtifactWriter.Decimal(row.ImportDifference),
                    RecordedWorkCsvArtifactWriter.Decimal(row.PayslipAmount),
                    RecordedWorkCsvArtifactWriter.Decimal(row.PayslipDifference),
                    row.Status, row.Cause
                ];
                await writer.WriteLineAsync(string.Join(
                    ",",
                    values.Select(RecordedWorkCsvArtifactWriter.Csv)).AsMemory(),
                    cancellationToken);
            }
            // Flushing before rewinding makes sure buffered text is in the stream before Position
            // is reset.
            await writer.FlushAsync(cancellationToken);
            // Rewound so the caller can read from the first byte without seeking.
            output.Position = 0;
            return output;
        }
        finally
        {
            await writer.DisposeAsync();
        }
    }
}
