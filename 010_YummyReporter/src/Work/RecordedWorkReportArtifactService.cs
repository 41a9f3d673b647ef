/*
 * Builds a deliverable report artifact from one of four report kinds. Each public CreateAsync
 * overload first checks that the request's ArtifactId belongs to the report kind it was given. It
 * then passes the request, the report's scope, a row count and a deferred CSV writer to the
 * private CreateAsync. That shared path validates the request and asks the authorizer about the
 * scope. Only then does it look up the catalogue definition, run the writer, reject content larger
 * than the delivery policy's MaximumBytes and wrap the stream with a descriptor.
 */
using Yummy.Work.Reporting;

namespace Yummy.Reporter.Work;

/// <summary>
/// Turns a report into the artifact the catalogue names for the request: the request must be
/// authorised for the report's scope and name an artifact of that report's kind, and the content
/// must fit the delivery policy's size limit.
/// </summary>
public sealed class RecordedWorkReportArtifactService
{
    private readonly IRecordedWorkReportArtifactAuthorizer authorizer;
    private readonly RecordedWorkReportArtifactDeliveryPolicy deliveryPolicy;

    /// <summary>
    /// Both dependencies are required, and the policy's Validate is called here, so anything it
    /// rejects surfaces when the service is built rather than on a request.
    /// </summary>
    public RecordedWorkReportArtifactService(IRecordedWorkReportArtifactAuthorizer authorizer, RecordedWorkReportArtifactDeliveryPolicy deliveryPolicy)
    {
        this.authorizer = authorizer ?? throw new ArgumentNullException(nameof(authorizer));
        this.deliveryPolicy = deliveryPolicy ?? throw new ArgumentNullException(nameof(deliveryPolicy));
        deliveryPolicy.Validate();
    }

    /// <summary>The production detail, the worker-session summary or the labour-hire invoice breakdown of a Work-report result.</summary>
    public Task<RecordedWorkReportArtifact> CreateAsync(RecordedWorkReportArtifactRequest request, RecordedWorkReportResult result, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(result);
        // A null request gives a null ArtifactId, which falls to the default arm and throws
        // Mismatch rather than a NullReferenceException. One result can feed three artifact ids.
        // Each row count is evaluated here, before authorisation; for the invoice breakdown this
        // means Rows(result) is computed separately from the writer.
        return request?.ArtifactId switch
        {
            RecordedWorkReportArtifactId.RecordedWorkProductionDetail => CreateAsync(request, result.Request.Scope, result.Report.ProductionDetail.Count,
                () => RecordedWorkProductionDetailCsvReport.CreateAsync(result, cancellationToken), cancellationToken),
            RecordedWorkReportArtifactId.RecordedWorkWorkerSessionSummary => CreateAsync(request, result.Request.Scope, result.Report.WorkerSessions.Count,
                () => RecordedWorkWorkerSessionCsvReport.CreateAsync(result, cancellationToken), cancellationToken),
            RecordedWorkReportArtifactId.LabourHireInvoiceBreakdown => CreateAsync(request, result.Request.Scope, LabourHireInvoiceBreakdownCsvReport.Rows(result).Count,
                () => LabourHireInvoiceBreakdownCsvReport.CreateAsync(result, cancellationToken), cancellationToken),
            _ => throw Mismatch(request)
        };
    }

    public Task<RecordedWorkReportArtifact> CreateAsync(RecordedWorkReportArtifactRequest request, PayrollReadyHostLabourReport report, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(report);
        // The null-conditional lets a null request reach Mismatch too, so a null request and a
        // wrong id both throw InvalidOperationException.
        if (request?.ArtifactId != RecordedWorkReportArtifactId.HostLabourCosts) throw Mismatch(request);
        return CreateAsync(request, report.Source.Scope, report.Rows.Count,
            () => PayrollReadyHostLabourCsvReport.CreateAsync(report, cancellationToken), cancellationToken);
    }

    public Task<RecordedWorkReportArtifact> CreateAsync(RecordedWorkReportArtifactRequest request, HostLabourReconciliationReport report, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(report);
        if (request?.ArtifactId != RecordedWorkReportArtifactId.HostLabourReconciliation) throw Mismatch(request);
        return CreateAsync(request, report.Source.Scope, report.Rows.Count,
            () => HostLabourReconciliationCsvReport.CreateAsync(report, cancellationToken), cancellationToken);
    }

    public Task<RecordedWorkReportArtifact> CreateAsync(RecordedWorkReportArtifactRequest request, HostLabourReconciliationDetailReport report, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(report);
        if (request?.ArtifactId != RecordedWorkReportArtifactId.HostLabourReconciliationDetail) throw Mismatch(request);
        return CreateAsync(request, report.Source.Scope, report.Rows.Count,
            () => HostLabourReconciliationDetailCsvReport.CreateAsync(report, cancellationToken), cancellationToken);
    }

    /// <summary>
    /// The writer is a delegate so that no report content is produced until Validate and
    /// authorisation have passed. The returned artifact takes ownership of the stream, except when
    /// the size check fails; in that case the stream is disposed here.
    /// </summary>
    private async Task<RecordedWorkReportArtifact> CreateAsync(RecordedWorkReportArtifactRequest request, RecordedWorkReportScope scope, int rowCount,
        Func<Task<Stream>> write, CancellationToken cancellationToken)
    {
        // request is non-null here, because each caller has already matched its ArtifactId, which
        // a null request cannot do.
        request.Validate();
        if (!await authorizer.AuthorizeAsync(request, scope, cancellationToken))
            throw new UnauthorizedAccessException("The recorded-work artifact request is not authorised for this scope.");

        var definition = RecordedWorkReportArtifactCatalog.Get(request.ArtifactId);
        var content = await write();
        // The size is checked only after the whole stream has been written. Content exactly
        // MaximumBytes long passes, and one byte more throws.
        if (content.Length > deliveryPolicy.MaximumBytes)
        {
            await content.DisposeAsync();
            throw new RecordedWorkReportArtifactTooLargeException(content.Length, deliveryPolicy.MaximumBytes);
        }

        // The name has the form slug-org-start-end plus the extension, with both dates as
        // yyyyMMdd, and it passes through FileTool.SafeFile before it goes into the descriptor.
        var fileName = $"{definition.Slug}-{scope.OrgCode}-{scope.PeriodStart:yyyyMMdd}-{scope.PeriodEnd:yyyyMMdd}{definition.FileExtension}";
        // The descriptor's row count is the one the caller supplied, not a count taken from the
        // stream; the byte size is content.Length and the creation time is in UTC.
        var descriptor = new RecordedWorkReportArtifactDescriptor(definition.Id, definition.ArtifactVersion, definition.DisplayName,
            definition.MediaType, FileTool.SafeFile(fileName), definition.RequiredLens, scope, DateTimeOffset.UtcNow, rowCount, content.Length);
        return new RecordedWorkReportArtifact(descriptor, content);
    }

    /// <summary>
    /// Serves both the null request and an id that belongs to another report kind; a null request
    /// leaves the id blank in the message.
    /// </summary>
    private static InvalidOperationException Mismatch(RecordedWorkReportArtifactRequest? request)
        => new($"The artifact {request?.ArtifactId} is not made from this kind of report.");
}
