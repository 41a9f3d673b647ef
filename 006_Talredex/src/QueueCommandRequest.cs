/*
 * Numbers queued command progress kinds from 1 and tells renderers how to place each update.
 */
namespace Talredex;

public enum QueuedCommandProgressKind
{
    Started = 1,
    Status = 2,
    Detail = 3,
    Warning = 4,
    Error = 5,
    Completed = 6
}

public enum QueuedCommandProgressRenderHint
{
    NewLine = 1,
    Append = 2,
    Replace = 3
}
