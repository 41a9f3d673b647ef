/*
 * Identifies a timesheet entry by organisation code and segment source, and derives from them a
 * flat four-string key that is rebuilt on each read and left out of JSON.
 */
using Talredex.Work.Time;
using System.Text.Json.Serialization;

namespace Talredex.Work.Timesheets;

public record WorkTimesheetIdentity
{
    public string OrganisationCode { get; init; } = "";
    public WorkTimeSegmentSource Source { get; init; } = new();

    /// <summary>
    /// Source-neutral operational reconciliation key, populated
    /// from generic source metadata.
    /// </summary>
    [JsonIgnore]
    public WorkTimesheetOperationalKey OperationalKey => new()
    {
        OrganisationCode = OrganisationCode,
        SourceSystem = Source.System,
        SourceKind = Source.Kind,
        SourceRecordId = Source.SourceRecordId ?? ""
    };
}

/// <summary>
/// Keys compare equal when all four strings match, and a null SourceRecordId becomes an empty
/// string, so entries of one organisation, system and kind that lack an id share a key.
/// </summary>
public record WorkTimesheetOperationalKey
{
    public string OrganisationCode { get; init; } = "";
    public string SourceSystem { get; init; } = "";
    public string SourceKind { get; init; } = "";
    public string SourceRecordId { get; init; } = "";
}
