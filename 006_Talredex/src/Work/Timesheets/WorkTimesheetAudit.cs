/*
 * Holds optional audit details: the capture station, and who last edited, when and why.
 */
namespace Talredex.Work.Timesheets;

public record WorkTimesheetAudit
{
    public string? CaptureStation { get; init; }
    public DateTimeOffset? LastEditedAt { get; init; }
    public string? LastEditedBy { get; init; }
    public string? EditReason { get; init; }
}
