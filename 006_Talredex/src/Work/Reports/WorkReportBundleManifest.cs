namespace Talredex.Work.Reports;

/// <summary>
/// Identifies the host files inside a report bundle.
/// </summary>
public sealed record WorkReportBundleManifest
{
    /// <summary>
    /// Names the current bundle contract version.
    /// </summary>
    public const string CurrentVersion = "work-report-bundle-v1";

    /// <summary>
    /// Identifies the bundle format contract inside the container.
    /// </summary>
    public string ContractVersion { get; init; } = CurrentVersion;

    /// <summary>
    /// Starts the shared report interval.
    /// </summary>
    public DateOnly StartDate { get; init; }

    /// <summary>
    /// Ends the shared report interval.
    /// </summary>
    public DateOnly EndDate { get; init; }

    /// <summary>
    /// Identifies the report shape stored in every completed host entry.
    /// </summary>
    public WorkReportArtifactKind ArtifactKind { get; init; }

    /// <summary>
    /// Records when the manifest was created.
    /// </summary>
    public DateTimeOffset GeneratedAt { get; init; } = DateTimeOffset.UtcNow;

    /// <summary>
    /// Records the entry of every host in the bundle.
    /// </summary>
    public WorkReportHostManifest[] Hosts { get; init; } = [];
}
