/*
 * Immutable records describe queued commands: their completion status, a summary for listings, and
 * progress events with optional percent, counts, render hint and item key.
 */
namespace Talredex;

public record QueuedCommandStatus(bool Handled, bool Failed, string Message)
{
    /// <summary>
    /// A command counts as running only when it is neither handled nor failed; (false, false, "")
    /// is running, while (true, false, "") is not.
    /// </summary>
    public bool IsRunning => !Handled && !Failed;
}

public record QueuedCommandInfo(
    Guid MessageGuid,
    string CommandType,
    string StatusMessage,
    string OrgCode,
    DateTimeOffset CreatedAt);

public record QueuedCommandProgressEvent(
    Guid CommandGuid,
    DateTimeOffset Timestamp,
    QueuedCommandProgressKind Kind,
    string Message,
    int? Percent = null,
    int? ProgressCurrent = null,
    int? ProgressTotal = null,
    QueuedCommandProgressRenderHint? RenderHint = null,
    string? ItemKey = null,
    string? OrgCode = null);
