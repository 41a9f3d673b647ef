using Talredex.Work.Activity;

namespace Talredex.Work.Reports;

/// <summary>
/// Carries one host's report request.
/// </summary>
public sealed record WorkReportHostRequest
{
    /// <summary>
    /// Identifies the host whose data produced the request.
    /// </summary>
    public OrganisationDisplay Organisation { get; init; } = new();

    /// <summary>
    /// Starts the report interval.
    /// </summary>
    public DateOnly StartDate { get; init; }

    /// <summary>
    /// Ends the report interval.
    /// </summary>
    public DateOnly EndDate { get; init; }

    /// <summary>
    /// Selects the artifact the host should generate.
    /// </summary>
    public WorkReportArtifactKind ArtifactKind { get; init; }

    /// <summary>
    /// Records the organisation visibility applying to this host.
    /// </summary>
    public WorkReportOrganisationVisibility Visibility { get; init; }

    /// <summary>
    /// Contains the employers from this host the report may use.
    /// </summary>
    public EmployerDisplay[] Employers { get; init; } = [];
}
