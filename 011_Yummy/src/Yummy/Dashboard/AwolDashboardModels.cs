/*
 * Immutable records carry per-contractor attendance counts for a dashboard, plus one worker's
 * attendance state on a given date; the positional values come from the constructor, and the extra
 * properties can only be set in an object initializer.
 */
using System;

namespace Yummy.Dashboard
{
	public sealed record AwolTileContractorSummary(
		int ContractorId,
		string ContractorName,
		bool IsOnDay,
		bool IsMuted,
		int AwolCount,
		int PresentWorkerCount,
		int SeasonalWorkerCount,
		string OnDayStrength)
	{
		public string SourceOrgCode { get; init; }
		public string CohortRegion { get; init; }
		/// <summary>
		/// Defaults to empty, unlike the two code properties above, which stay null if they are not
		/// set.
		/// </summary>
		public string SourceLabel { get; init; } = string.Empty;
	}

	public sealed record AwolContractorSummary(
		int ContractorId,
		string ContractorName,
		bool IsOnDay,
		bool IsMuted,
		int SeasonalWorkerCount,
		int PresentWorkerCount,
		int AwolCount)
	{
		public int OnDayPrimaryWorkerCount { get; init; }
		public int TypicalPrimaryWorkerCount { get; init; }
		public int MaxPrimaryWorkerCount { get; init; }
		public int BaselineStrongOnDayCount { get; init; }
		public bool HasReliableBaseline { get; init; }
		/// <summary>
		/// Defaults to "Off" when not set, whereas the tile record requires this value as a
		/// constructor argument.
		/// </summary>
		public string OnDayStrength { get; init; } = "Off";
		public string SourceOrgCode { get; init; }
		public string CohortRegion { get; init; }
		public string SourceLabel { get; init; } = string.Empty;
	}

	public sealed record AwolWorkerAttendanceDay(
		DateOnly WorkDate,
		AwolWorkerAttendanceDayState State);
}
