/*
 * Immutable record of one active session's activity name, worker count, site label and time label.
 */
namespace NorraRel.Dashboard.Contracts;

public sealed record ActiveSessionSummary(
    string ActivityName,
    int WorkerCount,
    string SiteLabel,
    string TimeLabel);
