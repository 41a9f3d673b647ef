namespace Talredex.Work.Sessions;

using System.Text.Json.Serialization;

/// <summary>
/// NativeCode never reaches the operational key, so it does not tell two sessions apart.
/// </summary>
public record WorkSessionSource
{
    public string System { get; init; } = "";
    public string Kind { get; init; } = "";
    public string? NativeCode { get; init; }
}

public record WorkSessionIdentity
{
    public string OrganisationCode { get; init; } = "";
    /// <summary>
    /// Defaults to an empty source, so a read of Source.System or Source.Kind in OperationalKey
    /// finds a value even when Source is never set.
    /// </summary>
    public WorkSessionSource Source { get; init; } = new();

    /// <summary>The unit-of-work's own ID — held in the document, never encoded into this identity. Null for MERNIESOFT, whose source still carries the old packed identity; <see cref="OperationalKey"/> falls back to the scalar cut.</summary>
    public string? SourceSessionId { get; init; }

    /// <summary>Always materialised. For sources without a per-session ID this is the real scalar anchor; for MERNIESOFT it is the date carved out of the packed old identity, so existing sessions migrate without a rescrape.</summary>
    public DateOnly WorkDate { get; init; }

    /// <summary>Scalar-cut material: it disambiguates two activities for the same section on the same day.</summary>
    public string? Title { get; init; } = "";

    public string DivisionCode { get; init; } = "";

    /// <summary>Part of the scalar cut — MERNIESOFT overlays the same worker on the same date across sites with no shared key.</summary>
    public string? LocationId { get; init; }
    public string? ActivityId { get; init; }

    /// <summary>
    /// Derived on every read and left out of JSON, so it is never stored and always follows the
    /// current field values.
    /// </summary>
    [JsonIgnore]
    public WorkSessionOperationalKey OperationalKey
        => string.IsNullOrWhiteSpace(SourceSessionId)
            ? new() {
                OrganisationCode = OrganisationCode,
                SourceSystem = Source.System,
                SourceKind = Source.Kind,
                WorkDate = WorkDate,
                Title = Title,
                DivisionCode = DivisionCode,
                LocationId = LocationId,
                ActivityId = ActivityId }
            : new() {
                OrganisationCode = OrganisationCode,
                SourceSystem = Source.System,
                SourceKind = Source.Kind,
                SourceSessionId = SourceSessionId };
}
/// <summary>
/// Record value equality compares every property, so two keys match only when the same branch built
/// them with the same values.
/// </summary>
public record WorkSessionOperationalKey
{
    public string OrganisationCode { get; init; } = "";
    public string SourceSystem { get; init; } = "";
    public string SourceKind { get; init; } = "";

    /// <summary>Null only on MERNIESOFT rows that have not yet been re-read — their ID is still the packed identity.</summary>
    public string? SourceSessionId { get; init; }

    /// <summary>
    /// Nullable so that keys built from a session ID leave the descriptive fields unset instead of
    /// holding a default date or empty strings.
    /// </summary>
    public DateOnly? WorkDate { get; init; }
    public string? Title { get; init; }
    public string? DivisionCode { get; init; }

    /// <summary>Worklog-private. MERNIESOFT overlays the same worker on the same date across the tenant's sites; a scalar cut without this collides them on <c>SourceSessionId</c>.</summary>
    public string? LocationId { get; init; }
    public string? ActivityId { get; init; }
}

/// <summary>The one activity shape behind every source — what a session holds, whichever system read it.</summary>
public record WorkSessionActivity
{
    public string Id { get; init; } = "";
    public string Code { get; init; } = "";
    public string Name { get; init; } = "";
}

public record WorkSessionLocation
{
    public string Id { get; init; } = "";
    public string Code { get; init; } = "";
    public string Name { get; init; } = "";

    /// <summary>MERNIESOFT evaluates activity days in the site's own zone, not the Olson id.</summary>
    public string? TimeZone { get; init; }
}

/// <summary>MERNIESOFT only — the other sources have no input to set one.</summary>
public record WorkSessionDivision
{
    public string Code { get; init; } = "";
    public string Name { get; init; } = "";
}
