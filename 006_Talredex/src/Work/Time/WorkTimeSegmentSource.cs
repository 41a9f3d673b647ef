/*
 * Identifies where a work time segment came from; both strings default to empty.
 */
namespace Talredex.Work.Time;

public record WorkTimeSegmentSource
{
    public string System { get; init; } = "";
    public string Kind { get; init; } = "";
    public string? SourceRecordId { get; init; }
}
