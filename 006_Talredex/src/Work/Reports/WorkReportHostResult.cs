using Talredex.Work.Activity;

namespace Talredex.Work.Reports;

/// <summary>
/// Records one host's complete or failed report attempt.
/// </summary>
public sealed record WorkReportHostResult
{
    /// <summary>
    /// Identifies the host being described.
    /// </summary>
    public OrganisationDisplay Organisation { get; init; } = new();

    /// <summary>
    /// Records whether the host produced an artifact.
    /// </summary>
    public WorkReportHostStatus Status { get; init; }

    /// <summary>
    /// Receives the versioned report artifact after successful generation.
    /// </summary>
    public WorkReportHostArtifact? Artifact { get; init; }

    /// <summary>
    /// Explains an incomplete host attempt.
    /// </summary>
    public string Message { get; init; } = "";
}
