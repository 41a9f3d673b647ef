/*
 * Describes a request for a report bundle across organisations and a date range, and a result that
 * holds either the finished file with its manifest or a coded failure message.
 */
namespace Talredex.Work.Reports;

public sealed record WorkReportBundleRequest
{
    public string? HomeOrgCode { get; init; }

    public string[] OrganisationCodes { get; init; } = Array.Empty<string>();

    public DateOnly StartDate { get; init; }

    public DateOnly EndDate { get; init; }

    public WorkReportArtifactKind ArtifactKind { get; init; }
}

public sealed record WorkReportBundleFailure(
    WorkReportBundleFailureCode Code,
    string Message);

public sealed record WorkReportBundleResult(
    WorkReportBundle? Bundle,
    WorkReportBundleFailure? Failure)
{
    /// <summary>
    /// True only when there is a bundle and no failure, so a result built through the public
    /// constructor with both or neither counts as failed.
    /// </summary>
    public bool Succeeded
        => Bundle is not null && Failure is null;

    /// <summary>
    /// Throws ArgumentNullException on a null bundle, so a result from this factory always has
    /// content.
    /// </summary>
    public static WorkReportBundleResult Success(WorkReportBundle bundle)
        => new(bundle ?? throw new ArgumentNullException(nameof(bundle)), null);

    public static WorkReportBundleResult Fail(
        WorkReportBundleFailureCode code,
        string message)
        => new(null, new WorkReportBundleFailure(code, message));
}

public sealed record WorkReportBundle(
    string FileName,
    string MediaType,
    byte[] Content,
    WorkReportBundleManifest Manifest);
