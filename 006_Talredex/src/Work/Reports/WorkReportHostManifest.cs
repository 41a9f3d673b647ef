using Talredex.Work.Activity;

namespace Talredex.Work.Reports;

/// <summary>
/// Records one host's report content details inside a bundle.
/// </summary>
public sealed record WorkReportHostManifest
{
    /// <summary>
    /// Identifies the host's organisation.
    /// </summary>
    public OrganisationDisplay Organisation { get; init; } = new();

    /// <summary>
    /// Records the visibility prevailing for that host.
    /// </summary>
    public WorkReportOrganisationVisibility Visibility { get; init; }

    /// <summary>
    /// Counts the employer rows associated with the host.
    /// </summary>
    public int EmployerCount { get; init; }

    /// <summary>
    /// Records whether the host completed or failed.
    /// </summary>
    public WorkReportHostStatus Status { get; init; }

    /// <summary>
    /// Identifies the report contract version for output.
    /// </summary>
    public string ArtifactVersion { get; init; } = "";

    /// <summary>
    /// Names the host's report file.
    /// </summary>
    public string FileName { get; init; } = "";

    /// <summary>
    /// Counts how many data rows the tabular content contains.
    /// </summary>
    public int RowCount { get; init; }

    /// <summary>
    /// Records the tabular content length.
    /// </summary>
    public long ContentLength { get; init; }

    /// <summary>
    /// Explains a failure or unavailable record.
    /// </summary>
    public string Message { get; init; } = "";
}
