namespace Talredex.Work.Activity;

using Talredex.Work.Sessions;

/// <summary>
/// A host's active-session workers read request. This is the internal service
/// contract consumed by the read-side aggregator, and deliberately carries no
/// OrgUnitCode.
/// </summary>
public record WorkSessionWorkersRequest
{
    /// <summary>
    /// Defaults to a new instance, so a request built without an identity or key still has non-null
    /// members.
    /// </summary>
    public WorkSessionIdentity SessionIdentity { get; init; } = new();
    public WorkSessionKey SessionKey { get; init; } = new();
    /// <summary>
    /// Nullable, so readers must handle a request that has no home organisation code.
    /// </summary>
    public string? HomeOrgCode { get; init; }
}

/// <summary>
/// Request for a work-activity host coverage read. This is the internal service
/// contract consumed by the read-side aggregator, and deliberately carries no
/// OrgUnitCode. StartDate/EndDate bound the host's own attendance rows.
/// </summary>
public record WorkActivityHostRequest
{
    public OrganisationDisplay Organisation { get; init; } = new();
    /// <summary>
    /// StartDate and EndDate default to DateOnly.MinValue when not set, and nothing here checks
    /// that StartDate is not after EndDate.
    /// </summary>
    public DateOnly StartDate { get; init; }
    public DateOnly EndDate { get; init; }
    public bool HasFullOrganisationVisibility { get; init; }
    /// <summary>
    /// Defaults to an empty array, so an unset Employers list reads as covering no employers rather
    /// than as null.
    /// </summary>
    public EmployerDisplay[] Employers { get; init; } = [];
}

/// <summary>
/// Request for a session-head organisation's attendance read. This is the
/// internal service contract consumed by the read-side aggregator, and
/// deliberately carries no OrgUnitCode. Organisation is the host being
/// queried, HasFullOrganisationVisibility its worker-visibility switch, and
/// Employers the employers the read covers.
/// </summary>
public record WorkSessionHostWorkersRequest
{
    public WorkSessionIdentity SessionIdentity { get; init; } = new();
    public WorkSessionKey SessionKey { get; init; } = new();
    public OrganisationDisplay Organisation { get; init; } = new();
    public bool HasFullOrganisationVisibility { get; init; }
    public EmployerDisplay[] Employers { get; init; } = [];
    public string? HomeOrgCode { get; init; }
}
