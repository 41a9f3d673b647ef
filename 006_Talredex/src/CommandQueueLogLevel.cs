/*
 * Numbers command queue log levels 1 to 5, from Trace through Success.
 */
namespace Talredex;

public enum CommandQueueLogLevel
{
    Trace = 1,
    Info = 2,
    Warning = 3,
    Error = 4,
    Success = 5
}
