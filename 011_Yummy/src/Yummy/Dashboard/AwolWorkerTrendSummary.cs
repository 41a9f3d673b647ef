/*
 * Immutable record of one worker's missed-day counts and last-seen date, with labels set by
 * initializers.
 */
namespace Yummy.Dashboard;

public sealed record AwolWorkerTrendSummary(
    int ContractorId,
    string ContractorName,
    int EmployeeId,
    string WorkerName,
    DateOnly WorkDate,
    int MissedOnDaysInWindow,
    int CurrentMissedStreak,
    DateOnly? LastSeenDate)
{
	public string SourceOrgCode { get; init; }
	public string CohortRegion { get; init; }
	/// <summary>
	/// Starts empty, while the two labels above stay null unless set.
	/// </summary>
	public string SourceLabel { get; init; } = string.Empty;
}
