/*
 * Reports where pay setup differs between two employment timeline states for one employer, only on
 * days where their periods overlap, and changes neither state. Compare keeps each normalized
 * state's periods for the employer (host periods also limited to the given contractor IDs). It
 * clips each overlapping home and host pair to their shared window and splits that window at pay
 * transition dates from either state. PayAt resolves both setups at each split, and
 * MergeContiguous joins adjacent equal differences.
 */
namespace Talredex.Workplace.Employment;

/// <summary>
///     Compares overlapping home- and host-owned employment timelines without
///     mutating either state. Employer-record reconciliation remains the owner of
///     Employee-to-Employer mapping and row-targeted remediation.
/// </summary>
public static class EmploymentPayTimelineComparer
{
	public static IReadOnlyList<EmploymentPayTimelineDifference> Compare(
		EmploymentTimelineState homeState,
		EmploymentTimelineState hostState,
		int employerId,
		IReadOnlySet<int> relevantHostContractorIds)
	{
		ArgumentNullException.ThrowIfNull(homeState);
		ArgumentNullException.ThrowIfNull(hostState);
		ArgumentNullException.ThrowIfNull(relevantHostContractorIds);

		var normalizedHome = homeState.Normalize();
		var normalizedHost = hostState.Normalize();
		var hostPeriods = normalizedHost.Periods
			.Where(period => period.EmployerId == employerId
				&& relevantHostContractorIds.Contains(period.ContractorId))
			.ToArray();
		var homePeriods = normalizedHome.Periods
			.Where(period => period.EmployerId == employerId)
			.ToArray();

		var differences = new List<EmploymentPayTimelineDifference>();
		foreach (var hostPeriod in hostPeriods)
		{
			foreach (var homePeriod in homePeriods.Where(period => Overlaps(period, hostPeriod)))
			{
				// The shared window runs from the later start to the earlier end; a period with no
				// termination ends at the maximum date.
				var start = Later(homePeriod.StartDate, hostPeriod.StartDate);
				var end = Earlier(End(homePeriod), End(hostPeriod));
				// Segment starts are the window start plus each transition date from either state
				// inside the window, made distinct and sorted.
				var boundaries = normalizedHome.PayTransitions
					.Concat(normalizedHost.PayTransitions)
					.Select(transition => transition.EffectiveDate.Date)
					.Where(date => date >= start && date <= end)
					.Append(start)
					.Distinct()
					.OrderBy(date => date)
					.ToArray();

				for (var index = 0; index < boundaries.Length; index++)
				{
					var boundary = boundaries[index];
					// A segment ends the day before the next start, so starts on days 10 and 20
					// give a first segment through day 19; the last segment takes the window end,
					// or null when that is open-ended.
					var effectiveThrough = index + 1 < boundaries.Length
						? boundaries[index + 1].AddDays(-1)
						: end == DateTime.MaxValue.Date
							? (DateTime?)null
							: end;
					var home = PayAt(normalizedHome, homePeriod, boundary);
					var host = PayAt(normalizedHost, hostPeriod, boundary);
					// A segment where either side has no pay transition yet within its period is
					// skipped, not reported.
					if (home is null || host is null)
						continue;

					AddDifference("TaxTypeMismatch", host.TaxType, home.TaxType);
					AddDifference("EmploymentBasisMismatch", host.EmploymentBasis, home.EmploymentBasis);
					AddDifference("ClassificationLevelMismatch", host.ClassificationLevel, home.ClassificationLevel);

					var hostValue = Format(host.HourlyRateBase);
					var homeValue = Format(home.HourlyRateBase);
					// Rates compare as decimals, so 25.50 equals 25.5; a null on one side only is
					// a mismatch.
					if (host.HourlyRateBase != home.HourlyRateBase)
					{
						differences.Add(new EmploymentPayTimelineDifference(
							"CustomHourlyRateMismatch", boundary, hostValue, homeValue, effectiveThrough));
					}

					void AddDifference(string code, string? hostValue, string? homeValue)
					{
						// Text matches after trimming and ignoring case, but the stored values
						// keep their original text, with null stored as empty.
						if (!string.Equals(hostValue?.Trim(), homeValue?.Trim(), StringComparison.OrdinalIgnoreCase))
						{
							differences.Add(new EmploymentPayTimelineDifference(
								code, boundary, hostValue ?? string.Empty, homeValue ?? string.Empty, effectiveThrough));
						}
					}
				}
			}
		}

		return MergeContiguous(differences)
			.OrderBy(difference => difference.EffectiveDate)
			.ThenBy(difference => difference.Code)
			.ToArray();
	}

	private static IReadOnlyList<EmploymentPayTimelineDifference> MergeContiguous(
		IEnumerable<EmploymentPayTimelineDifference> source)
	{
		var merged = new List<EmploymentPayTimelineDifference>();
		foreach (var difference in source
			.OrderBy(item => item.Code)
			.ThenBy(item => item.HostValue)
			.ThenBy(item => item.HomeValue)
			.ThenBy(item => item.EffectiveDate))
		{
			var previous = merged.LastOrDefault(item => item.Code == difference.Code
				&& item.HostValue == difference.HostValue && item.HomeValue == difference.HomeValue);
			// A new span starts when no earlier span has the same code and values, or when days
			// lie between them: through day 19 merges with a start on day 20 but not day 21.
			if (previous is null || (previous.EffectiveThrough is not null
				&& previous.EffectiveThrough.Value.AddDays(1) < difference.EffectiveDate))
			{
				merged.Add(difference);
				continue;
			}

			var index = merged.IndexOf(previous);
			// The merged span keeps the later end, and stays open-ended if either part is.
			var effectiveThrough = previous.EffectiveThrough is null || difference.EffectiveThrough is null
				? null
				: previous.EffectiveThrough.Value >= difference.EffectiveThrough.Value
					? previous.EffectiveThrough
					: difference.EffectiveThrough;
			merged[index] = previous with { EffectiveThrough = effectiveThrough };
		}

		return merged;
	}

	/// <summary>
	/// Uses the latest transition for the period's employee dated from the period start up to the
	/// given date; null if there is none.
	/// </summary>
	private static EmploymentPaySetup? PayAt(
		EmploymentTimelineState state, EmploymentTimelinePeriod period, DateTime date) =>
		state.PayTransitions
			.Where(transition => transition.EmployeeId == period.EmployeeId
				&& transition.EffectiveDate >= period.StartDate && transition.EffectiveDate <= date)
			.OrderByDescending(transition => transition.EffectiveDate)
			.Select(transition => transition.Setup)
			.FirstOrDefault();

	private static bool Overlaps(EmploymentTimelinePeriod left, EmploymentTimelinePeriod right) =>
		left.StartDate <= End(right) && right.StartDate <= End(left);

	private static DateTime End(EmploymentTimelinePeriod period) =>
		period.TerminationDate ?? DateTime.MaxValue.Date;

	private static DateTime Later(DateTime left, DateTime right) => left >= right ? left.Date : right.Date;

	private static DateTime Earlier(DateTime left, DateTime right) => left <= right ? left.Date : right.Date;

	/// <summary>
	/// Keeps at most four decimals, so 25.5000 becomes "25.5"; a null rate becomes fixed
	/// placeholder text.
	/// </summary>
	private static string Format(decimal? value) => value?.ToString("0.####") ?? "configured rate";
}
