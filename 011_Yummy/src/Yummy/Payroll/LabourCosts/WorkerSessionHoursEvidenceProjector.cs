namespace Yummy.Payroll.LabourCosts;

/// <summary>
/// Projects normalized work times into payable-hour evidence without performing pay calculation or
/// changing any existing operational or payroll projection.
/// </summary>
public static class WorkerSessionHoursEvidenceProjector
{
	/// <summary>
	/// Exact elapsed operational hours used by the existing performance projection.
	/// </summary>
	public const string OperationalPolicy = "perf-exact-elapsed-v1";

	/// <summary>
	/// Two-decimal payroll-equivalent calculation currently used per timesheet row.
	/// </summary>
	public const string PayrollPolicy = "timesheet-per-row-2dp-v1";

	/// <summary>
	/// Stored final pay-row hours used by generated pay lines.
	/// </summary>
	public const string GeneratedPolicy = "generate-pay-items-output-v1";

	/// <summary>
	/// Projects operational and payroll-equivalent evidence from a performance worker.
	/// </summary>
	public static WorkerSessionHoursEvidence FromPerformance(Yummy.Performance.IPerfWorker worker)
	{
		ArgumentNullException.ThrowIfNull(worker);

		return FromTimes(worker.Times, (decimal)worker.HoursWorked, worker.DoTimesOverlap());
	}

	/// <summary>
	/// Projects operational and payroll-equivalent evidence from worker times and explicit state.
	/// </summary>
	public static WorkerSessionHoursEvidence FromTimes(
		IEnumerable<Yummy.Work.WorkerTime> times,
		decimal operationalHours,
		bool hasOverlappingTimes = false)
	{
		ArgumentNullException.ThrowIfNull(times);

		WorkerTimeHoursEvidence[] timeEvidence = times.Select(CreateTimeEvidence).ToArray();
		// An empty sequence yields zero payroll hours, not a missing value.
		decimal payrollHours = timeEvidence.Sum(static evidence => evidence.PayrollRoundedWorkedHours);

		// Always resolved here; overlap is carried as a flag and left to the payable policy to act
		// on.
		return new WorkerSessionHoursEvidence(
			ConsistencyDecision: WorkerSessionHoursConsistencyDecision.Resolved,
			OperationalPolicyVersion: OperationalPolicy,
			PayrollPolicyVersion: PayrollPolicy,
			OperationalHours: operationalHours,
			PayrollEquivalentHours: payrollHours,
			Difference: payrollHours - operationalHours,
			HasOverlappingTimes: hasOverlappingTimes,
			Times: timeEvidence);
	}

	/// <summary>
	/// Projects the already stored payroll-equivalent base hours from generated pay lines.
	/// </summary>
	public static WorkerSessionHoursEvidence FromGeneratedLines(
		IEnumerable<WorkerSessionPayLine> lines)
	{
		ArgumentNullException.ThrowIfNull(lines);

		// Only base session pay lines count, and a line without hours adds zero.
		decimal baseHours = lines
			.Where(static line => line.Layer == WorkerSessionPayLayer.BaseSessionPay)
			.Sum(static line => line.Hours ?? 0m);

		// Generated lines carry no operational side, so operational hours, variance and per-time
		// evidence stay empty.
		return new WorkerSessionHoursEvidence(
			ConsistencyDecision: WorkerSessionHoursConsistencyDecision.Resolved,
			OperationalPolicyVersion: null,
			PayrollPolicyVersion: GeneratedPolicy,
			OperationalHours: null,
			PayrollEquivalentHours: baseHours,
			Difference: null,
			HasOverlappingTimes: false,
			Times: []);
	}

	private static WorkerTimeHoursEvidence CreateTimeEvidence(Yummy.Work.WorkerTime time)
	{
		decimal operationalHours = time.GetHoursWorked();
		// Whole seconds are taken from each timestamp before subtracting, so sub-second parts drop
		// out; hours and lunch are then cut to float, so these hours can differ slightly from the
		// exact elapsed hours.
		float rawStoredHours = (float)(
			(time.FinishedAt.Ticks / TimeSpan.TicksPerSecond -
			 time.StartedAt.Ticks / TimeSpan.TicksPerSecond) / 3600d)
			- (float)time.LunchTime;
		// Negative results, as when lunch exceeds the elapsed span, become zero. The float goes
		// through double before decimal.
		decimal rawPaidHours = Math.Max(0m, (decimal)(double)rawStoredHours);
		// Each row is rounded to two decimals on its own before summing, so 1.005 becomes 1.01 and
		// the session total can drift from rounding the sum once.
		decimal roundedHours = Math.Round(
			rawPaidHours,
			decimals: 2,
			mode: MidpointRounding.AwayFromZero);

		// Variance is rounded row hours minus exact elapsed hours; a positive value means the row
		// pays more than was worked.
		return new WorkerTimeHoursEvidence(
			TimesheetConsolidatedId: time.TimesheetConsolidatedId,
			StartedAt: time.StartedAt,
			FinishedAt: time.FinishedAt,
			LunchHours: time.LunchTime,
			ExactWorkedHours: operationalHours,
			PayrollUnroundedWorkedHours: rawPaidHours,
			PayrollRoundedWorkedHours: roundedHours,
			Difference: roundedHours - operationalHours);
	}
}
