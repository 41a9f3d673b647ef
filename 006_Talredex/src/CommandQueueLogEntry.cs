/*
 * Holds one persisted log row about a queued device command: a level, phase, event code and
 * message about a keyed subject, optional progress counts and render hint, and an optional typed,
 * versioned JSON payload.
 */
namespace Talredex;

/// <summary>
/// Represents a persisted structured log entry for queued device command execution.
/// </summary>
public class CommandQueueLogEntry
{
    public long Id { get; set; }
    public Guid MessageGuid { get; set; }
    public DateTimeOffset CreatedAt { get; set; }
    public CommandQueueLogLevel Level { get; set; }
    /// <summary>
    /// The null! initializers only silence nullable warnings, so these strings stay null until they
    /// are assigned.
    /// </summary>
    public string Phase { get; set; } = null!;
    public string EventCode { get; set; } = null!;
    public string Message { get; set; } = null!;
    public string SubjectType { get; set; } = null!;
    public string SubjectKey { get; set; } = null!;
    public string? ParentSubjectKey { get; set; }
    public int? ProgressCurrent { get; set; }
    public int? ProgressTotal { get; set; }
    public int? Percent { get; set; }
    public QueuedCommandProgressRenderHint? RenderHint { get; set; }
    public string? PayloadType { get; set; }
    /// <summary>
    /// Starts at 1 even when no payload is set.
    /// </summary>
    public int PayloadVersion { get; set; } = 1;
    public string? PayloadJson { get; set; }
}
