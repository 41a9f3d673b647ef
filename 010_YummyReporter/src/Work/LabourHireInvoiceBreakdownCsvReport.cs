/*
 * Builds the contractor-invoice CSV as an in-memory stream from a validated Recorded Work result.
 * Rows come from the projector's two steps, FromRecordedWork then Project. They are written after
 * the shared metadata block and a header line, with every field passed through
 * RecordedWorkCsvArtifactWriter.Csv. The returned stream is rewound to position zero and left open
 * for the caller to read and dispose.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Yummy.Work.Reporting;

namespace Yummy.Reporter.Work;

/// <summary>
/// Frozen contractor-invoice CSV artifact over the explicitly rated Recorded Work list.
/// </summary>
public static class LabourHireInvoiceBreakdownCsvReport
{
    public const string ArtifactVersion = "labour-hire-invoice-breakdown-csv-v4";
    /// <summary>
    /// Column order here must match the order of the values array built in CreateAsync, because
    /// both are joined positionally with commas; adding or moving a column means editing both.
    /// </summary>
    public static readonly IReadOnlyList<string> Headers =
    [
        "SourceStage",
        "WorkDate",
        "OrgCode",
        "ContractorId",
        "ContractorName",
        "DivisionCode",
        "ActivityId",
        "ActivityName",
        "LocationId",
        "LocationName",
        "UnitName",
        "QuantityBasis",
        "ReferenceRate",
        "EffectiveWorkerRate",
        "Rate",
        "RateProvenance",
        "RateStatus",
        "RateIsInvoiceAuthoritative",
        "WorkerCount",
        "SessionCount",
        "SourceLineCount",
        "Quantity",
        "CalculatedAmount",
        "CalculationBasis",
        "CalculationStatus",
        "PayrollRulesOutstanding",
        "ObservedRateAmount",
        "InvoiceReadyAmount",
        "ReviewCodes",
        "ReviewMessages",
    ];

    /// <summary>
    /// Exposes the same grouped rows the CSV writes, so callers can read them without serialising.
    /// </summary>
    public static IReadOnlyList<LabourHireInvoiceBreakdownRow> Rows(RecordedWorkReportResult result)
        => LabourHireInvoiceBreakdownProjector.Project(
            LabourHireInvoiceBreakdownProjector.FromRecordedWork(result));

    public static async Task<Stream> CreateAsync(
        RecordedWorkReportResult result,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(result);
        // Validation runs before the lens check, so a malformed result fails in Validate rather
        // than with the lens error; FromRecordedWork validates it again.
        result.Validate();
        if (result.Request.Lens != WorkReportLens.ContractorInvoice)
            throw new InvalidOperationException("The Labour Hire Invoice Breakdown CSV requires a ContractorInvoice Work-report result.");

        var rows = Rows(result);
        // The stream is the return value, and leaveOpen on the writer keeps the disposal in
        // finally from closing it.
        var output = new MemoryStream();
        // Every line the writer emits, metadata included, is UTF-8 without a byte-order mark and
        // ends in CRLF.
        var writer = new StreamWriter(output, new UTF8Encoding(false), 4096, leaveOpen: true)
        {
            NewLine = "\r\n",
        };
        try
        {
            await RecordedWorkCsvArtifactWriter.WriteMetadata(writer, result, ArtifactVersion, cancellationToken);
            await writer.WriteLineAsync(string.Join(",", Headers.Select(RecordedWorkCsvArtifactWriter.Csv)).AsMemory(), cancellationToken);
            foreach (var row in rows)
            {
                cancellationToken.ThrowIfCancellationRequested();
                // The EffectiveWorkerRate and Rate columns are both filled from row.Rate.
                // ReviewCodes joins codes with a bare pipe, while ReviewMessages uses a spaced
                // one; a row with no reviews gives two empty fields.
                string[] values =
                [
                    row.SourceStage,
                    RecordedWorkCsvArtifactWriter.Date(row.WorkDate),
                    row.OrgCode,
                    RecordedWorkCsvArtifactWriter.Integer(row.ContractorId),
                    row.ContractorName,
                    row.DivisionCode,
                    RecordedWorkCsvArtifactWriter.Integer(row.ActivityId),
                    row.ActivityName,
                    RecordedWorkCsvArtifactWriter.Integer(row.LocationId),
                    row.LocationName,
                    row.UnitName,
                    row.QuantityBasis,
                    RecordedWorkCsvArtifactWriter.Decimal(row.ReferenceRate),
                    RecordedWorkCsvArtifactWriter.Decimal(row.Rate),
                    RecordedWorkCsvArtifactWriter.Decimal(row.Rate),
                    row.RateProvenance,
                    row.RateStatus,
                    RecordedWorkCsvArtifactWriter.Boolean(row.RateIsInvoiceAuthoritative),
                    RecordedWorkCsvArtifactWriter.Integer(row.WorkerCount),
                    RecordedWorkCsvArtifactWriter.Integer(row.SessionCount),
                    RecordedWorkCsvArtifactWriter.Integer(row.SourceLineCount),
                    RecordedWorkCsvArtifactWriter.Decimal(row.Quantity),
                    RecordedWorkCsvArtifactWriter.Decimal(row.CalculatedAmount),
                    row.CalculationBasis.ToString(),
                    row.CalculationStatus,
                    row.PayrollRulesOutstanding,
                    RecordedWorkCsvArtifactWriter.Decimal(row.ObservedRateAmount),
                    RecordedWorkCsvArtifactWriter.Decimal(row.InvoiceReadyAmount),
                    string.Join("|", row.Reviews.Select(review => review.Code)),
                    string.Join(" | ", row.Reviews.Select(review => review.Message)),
                ];
                await writer.WriteLineAsync(string.Join(",", values.Select(RecordedWorkCsvArtifactWriter.Csv)).AsMemory(), cancellationToken);
            }
            // Flushing before the rewind puts every buffered character into the stream first, so
            // the disposal in finally has nothing left to write at the reset position.
            await writer.FlushAsync(cancellationToken);
            output.Position = 0;
            return output;
        }
        finally
        {
            if (writer is not null)
                await writer.DisposeAsync();
        }
    }
}
