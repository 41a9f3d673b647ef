namespace Talredex.Workplace.Employment;

/// <summary>Employment window of one current home-employer Employee row.</summary>
public sealed record HostEmploymentWindow(long WorkerId, DateTime StartDate, DateTime? TerminationDate);

/// <summary>Current home-employer Employee rows in one post-change recalculation date.</summary>
public sealed record HostEmploymentReconciliationBatch(DateTime ReconcileDate, IReadOnlyList<long> WorkerIds);

/// <summary>
///     Plans post-propagation date batches for current home-employer Employee rows.
///     Callers retain IDs that were stabilized before or during propagation; IDs are
///     not regenerated or shortened.
/// </summary>
public static class EmploymentPropagationPlanner
{
	public static IReadOnlyList<HostEmploymentReconciliationBatch> Plan(
		DateTime effectiveDate,
		IEnumerable<HostEmploymentWindow> windows)
	{
		var changeDate = effectiveDate.Date;
		// A null sequence yields no batches; rows without a positive worker ID or terminated
		// before the change date are dropped.
		return (windows ?? [])
			.Where(row => row.WorkerId > 0
				&& (!row.TerminationDate.HasValue || row.TerminationDate.Value.Date >= changeDate))
			.Select(row => new
			{
				row.WorkerId,
				ReconcileDate = row.StartDate.Date <= changeDate ? changeDate : row.StartDate.Date
			})
			.GroupBy(row => row.ReconcileDate)
			.OrderBy(group => group.Key)
			.Select(group => new HostEmploymentReconciliationBatch(
				group.Key,
				group.Select(row => row.WorkerId).Distinct().Order().ToArray()))
			.ToArray();
	}
}
