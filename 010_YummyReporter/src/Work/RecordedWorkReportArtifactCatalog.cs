/*
 * Defines a fixed catalog of recorded-work report artifacts, each with its version string, display
 * name, slug, media type, extension and required lens, plus records built around it. A request
 * validates by looking its id up in the catalog, which throws for unknown ids. A delivery policy
 * bounds the byte size, and a generated artifact pairs a descriptor with a readable content stream
 * that the artifact disposes. The too-large exception carries both the content length and the
 * limit.
 */
using Yummy.Work.Reporting;

namespace Yummy.Reporter.Work;

public sealed record RecordedWorkReportArtifactDefinition(
    RecordedWorkReportArtifactId Id,
    string ArtifactVersion,
    string DisplayName,
    string Slug,
    string MediaType,
    string FileExtension,
    WorkReportLens RequiredLens);

public static class RecordedWorkReportArtifactCatalog
{
    /// <summary>
    /// Get scans this list, so ids must stay unique. A duplicate id would make SingleOrDefault
    /// throw InvalidOperationException instead of the catalog's own error. Lenses may repeat: both
    /// production-detail and worker-session entries require ProductionDetail.
    /// </summary>
    public static IReadOnlyList<RecordedWorkReportArtifactDefinition> All { get; } =
    [
        new(
            RecordedWorkReportArtifactId.RecordedWorkProductionDetail,
            "recorded-work-production-detail-csv-v5",
            "Recorded Work - Production Detail",
            "production-detail",
            "text/csv; charset=utf-8",
            ".csv",
            WorkReportLens.ProductionDetail),
        new(
            RecordedWorkReportArtifactId.RecordedWorkWorkerSessionSummary,
            "recorded-work-worker-session-csv-v5",
            "Recorded Work - Worker Session Summary",
            "worker-session-summary",
            "text/csv; charset=utf-8",
            ".csv",
            WorkReportLens.ProductionDetail),
        new(
            RecordedWorkReportArtifactId.LabourHireInvoiceBreakdown,
            "labour-hire-invoice-breakdown-csv-v4",
            "Recorded Work - Labour Hire Invoice Breakdown",
            "labour-hire-invoice-breakdown",
            "text/csv; charset=utf-8",
            ".csv",
            WorkReportLens.ContractorInvoice),
        new(
            RecordedWorkReportArtifactId.HostLabourCosts,
            "host-labour-costs-csv-v1",
            "Host Labour Costs - Payroll Ready",
            "host-labour-costs",
            "text/csv; charset=utf-8",
            ".csv",
            WorkReportLens.Financial),
        new(
            RecordedWorkReportArtifactId.HostLabourReconciliation,
            "host-labour-reconciliation-csv-v3",
            "Host Labour - Work and Payslips Comparison",
            "host-labour-work-payslips-comparison",
            "text/csv; charset=utf-8",
            ".csv",
            WorkReportLens.Financial),
        new(
            RecordedWorkReportArtifactId.HostLabourReconciliationDetail,
            "host-labour-reconciliation-detail-csv-v2",
            "Host Labour - Discrepancy Detail",
            "host-labour-discrepancy-detail",
            "text/csv; charset=utf-8",
            ".csv",
            WorkReportLens.Financial)
    ];

    /// <summary>
    /// A linear scan of All. A missing id yields null, which the null-coalescing throw turns into
    /// ArgumentOutOfRangeException carrying the offending id value.
    /// </summary>
    public static RecordedWorkReportArtifactDefinition Get(RecordedWorkReportArtifactId id) =>
        All.SingleOrDefault(definition => definition.Id == id)
        ?? throw new ArgumentOutOfRangeException(nameof(id), id, "Unknown recorded-work report artifact.");
}

public sealed record RecordedWorkReportArtifactRequest(RecordedWorkReportArtifactId ArtifactId)
{
    /// <summary>
    /// The looked-up definition is discarded. The call is made only so that an unknown ArtifactId
    /// throws.
    /// </summary>
    public void Validate() => RecordedWorkReportArtifactCatalog.Get(ArtifactId);
}

public sealed record RecordedWorkReportArtifactDeliveryPolicy(long MaximumBytes)
{
    /// <summary>
    /// 20 × 1024 × 1024 = 20,971,520 bytes. It must stay within AbsoluteMaximumBytes, or a policy
    /// built from it would fail Validate.
    /// </summary>
    public const long DefaultMaximumBytes = 20L * 1024L * 1024L;
    /// <summary>
    /// 100 × 1024 × 1024 = 104,857,600 bytes, the upper bound Validate accepts.
    /// </summary>
    public const long AbsoluteMaximumBytes = 100L * 1024L * 1024L;

    public void Validate()
    {
        // The accepted range is inclusive at both ends, 1 to 104,857,600. For example, 0 fails,
        // while exactly 104,857,600 passes.
        if (MaximumBytes <= 0 || MaximumBytes > AbsoluteMaximumBytes)
            throw new InvalidOperationException($"Recorded-work artifact maximum bytes must be between 1 and {AbsoluteMaximumBytes}.");
    }
}

public sealed record RecordedWorkReportArtifactDescriptor(
    RecordedWorkReportArtifactId Id,
    string ArtifactVersion,
    string DisplayName,
    string MediaType,
    string FileName,
    WorkReportLens Lens,
    RecordedWorkReportScope Scope,
    DateTimeOffset GeneratedAt,
    int RowCount,
    long ContentLength);

public sealed class RecordedWorkReportArtifact : IAsyncDisposable
{
    public RecordedWorkReportArtifact(
        RecordedWorkReportArtifactDescriptor descriptor,
        Stream content)
    {
        Descriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
        Content = content ?? throw new ArgumentNullException(nameof(content));

        // Readability is checked once at construction, so a write-only or already-closed stream is
        // rejected before any consumer tries to read it.
        if (!content.CanRead)
            throw new InvalidOperationException("Recorded-work artifact content must be readable.");
    }

    public RecordedWorkReportArtifactDescriptor Descriptor { get; }

    public Stream Content { get; }

    /// <summary>
    /// Disposing the artifact disposes its stream, so the artifact owns Content. The stream must
    /// not be used after the artifact is disposed.
    /// </summary>
    public ValueTask DisposeAsync() => Content.DisposeAsync();
}

/// <summary>
/// The message embeds both values. For example, 25000000 and 20971520 read as a 25000000-byte
/// artifact against a 20971520-byte limit.
/// </summary>
public sealed class RecordedWorkReportArtifactTooLargeException(
    long contentLength,
    long maximumBytes)
    : InvalidOperationException($"Recorded-work artifact is {contentLength} bytes; the delivery limit is {maximumBytes} bytes.")
{
    public long ContentLength { get; } = contentLength;
    public long MaximumBytes { get; } = maximumBytes;
}
