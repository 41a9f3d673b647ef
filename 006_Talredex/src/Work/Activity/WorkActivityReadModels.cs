namespace Talredex.Work.Activity;

using Talredex.ReadModels;
using Talredex.Work.Sessions;

/// <summary>
/// Accepted read payload for the work-activity service endpoint. Deliberately
/// carries no OrgUnitCode. Freshness is whole-request aggregate; the per-host
/// coverage grain lives on OrganisationWorkActivityResult.
/// </summary>
public record WorkActivitySnapshot
{
    /// <summary>
    /// The snapshot repeats the requested range so a consumer can tell which window the counts
    /// describe.
    /// </summary>
    public DateOnly StartDate { get; init; }
    public DateOnly EndDate { get; init; }
    /// <summary>
    /// Set once when the record is built, and a copy made with 'with' keeps the original time.
    /// </summary>
    public DateTimeOffset GeneratedAt { get; init; } = DateTimeOffset.UtcNow;
    /// <summary>
    /// A single freshness value for the whole request. Per-host freshness on Hosts can differ from
    /// it.
    /// </summary>
    public ReadModelFreshness Freshness { get; init; } = new();
    public WorkActivitySummary Summary { get; init; } = new();
    public OrganisationDisplay[] Organisations { get; init; } = [];
    public EmployerDisplay[] Employers { get; init; } = [];
    public OrganisationWorkActivityResult[] Hosts { get; init; } = [];
    /// <summary>
    /// Top-level rows sit beside the per-host rows in Hosts, so summing both lists can count a
    /// location twice.
    /// </summary>
    public WorkActivityLocationSummary[] Locations { get; init; } = [];
    public WorkSessionSummary[] Sessions { get; init; } = [];
    public WorkActivityError[] Errors { get; init; } = [];
}

/// <summary>
/// One organisation's coverage entry: its work activity status, errors,
/// summary counters, and its own location-level attendance rows. Carries its
/// own Freshness rather than the parent snapshot's single aggregate timestamp.
/// Location rows are nested under each host, so one freshness watermark covers
/// the status and the rows it describes.
/// </summary>
public record OrganisationWorkActivityResult
{
    public OrganisationDisplay Organisation { get; init; } = new();
    public ReadModelFreshness Freshness { get; init; } = new();
    /// <summary>
    /// When not set, this holds the enum's zero value.
    /// </summary>
    public WorkActivityHostStatus Status { get; init; }
    public OrganisationWorkActivitySummary Summary { get; init; } = new();
    /// <summary>
    /// These rows share this entry's Freshness, not the snapshot's.
    /// </summary>
    public WorkActivityLocationSummary[] Locations { get; init; } = [];
    public WorkSessionSummary[] Sessions { get; init; } = [];
    public WorkActivityError[] Errors { get; init; } = [];
}
