/*
 * Combines one worker's performances across several sessions into a single worker over the period.
 * Identity fields come from the first session and rate, basis, experience and activity from the
 * last, in the order the sessions were given. Hours, quantities and pay are summed, and per-hour
 * figures are recomputed from those totals. Events, sessions and time records are forwarded to
 * each session's worker.
 */
using Yummy.Employees;
using Yummy.Work;

namespace Yummy.Performance;

/// <summary>
/// A worker's performance over several sessions, such as the days of a pay week: quantities,
/// hours and pay are the sums of the daily workers, and events change each of them.
/// </summary>
public class PerfWorkerPeriod : IPerfWorkerPeriod
{
	private readonly IPerfWorker[] perfWorkers;

	public PerfWorkerPeriod(IEnumerable<IPerfWorker> perfWorkers)
	{
		// Copied to an array so the order, and so first and last, stay fixed; First and [^1] need
		// at least one element.
		this.perfWorkers = perfWorkers.ToArray();
		if (this.perfWorkers.Length == 0)
			throw new ArgumentException("a period needs at least one worker", nameof(perfWorkers));
	}

	public IEnumerable<IPerfWorker> PerfWorkers => perfWorkers;

	private IPerfWorker First => perfWorkers[0];

	public int EmployeeId => First.EmployeeId;
	public string EmployeeName => First.EmployeeName;
	public int ContractorId => First.ContractorId;
	public int? RecruiterId => First.RecruiterId;
	public string EmployerName => First.EmployerName;
	public PerfWorkerUnit[] WorkUnits => [.. perfWorkers.SelectMany(a => a.WorkUnits)];
	public IEnumerable<WorkerTime> Times => perfWorkers.SelectMany(a => a.Times);
	/// <summary>
	/// The rate of the latest session.
	/// </summary>
	public decimal PayRateHourly => perfWorkers[^1].PayRateHourly;
	public string EmploymentBasis => perfWorkers[^1].EmploymentBasis;
	/// <summary>
	/// Sum over nullable ints skips nulls: null, 2 and 1 give 3, and all nulls give 0.
	/// </summary>
	public int? NumWarnings => perfWorkers.Sum(a => a.NumWarnings);
	public int? Experience => perfWorkers[^1].Experience;
	/// <summary>
	/// Piecework is allowed for the period only if every session allows it.
	/// </summary>
	public bool CanPieceWork => perfWorkers.All(a => a.CanPieceWork);
	public bool IsActive => perfWorkers[^1].IsActive;

	public decimal PayableQty => perfWorkers.Sum(a => a.PayableQty);
	/// <summary>
	/// From totals, not an average of rates: 100 units in 4 hours and 50 in 1 hour give 150 / 5 =
	/// 30, not 37.5.
	/// </summary>
	public decimal UnitsPerHour => HoursWorked > 0 ? PayableQty / (decimal)HoursWorked : 0;
	/// <summary>
	/// Each session's hours are already floored at zero before being added.
	/// </summary>
	public double HoursWorked => perfWorkers.Sum(a => a.HoursWorked);
	public double HoursClocked => perfWorkers.Sum(a => a.HoursClocked);
	public decimal LunchTime => perfWorkers.Sum(a => a.LunchTime);
	public bool HasValidTimeRecord => perfWorkers.Any(a => a.HasValidTimeRecord);
	public bool HasAnyTimeRecord => perfWorkers.Any(a => a.HasAnyTimeRecord);
	public bool ClockedOn => perfWorkers.Any(a => a.ClockedOn);
	public bool ClockedOff => perfWorkers.Any(a => a.ClockedOff);
	public bool IsPaidHourly => perfWorkers.Any(a => a.IsPaidHourly);
	public decimal PayIfPieceRate => perfWorkers.Sum(a => a.PayIfPieceRate);
	public decimal PayIfHourly => perfWorkers.Sum(a => a.PayIfHourly);
	public decimal? PieceValuePerHour => HoursWorked > 0 ? PayIfPieceRate / (decimal)HoursWorked : null;
	public decimal? ProductivityScore => UnitsPerHour > 0 && PayIfHourly > 0 ? PayIfPieceRate / PayIfHourly : null;

	/// <summary>
	/// Events in session order, then each session's own order.
	/// </summary>
	public IEnumerable<IPerfEvent> GetEvents() => perfWorkers.SelectMany(a => a.GetEvents());

	public decimal GetQty(int qtyVariant) => perfWorkers.Sum(a => a.GetQty(qtyVariant));

	public void TrimEvents()
	{
		foreach (var p in perfWorkers) p.TrimEvents();
	}

	/// <summary>
	/// A period has no single session; it hands back the latest.
	/// </summary>
	public ISessionStats GetSession() => perfWorkers[^1].GetSession();

	public void SetSession(ISessionStats sess)
	{
		// Every session's worker gets the same session object.
		foreach (var p in perfWorkers) p.SetSession(sess);
	}

	/// <summary>
	/// Each session takes the time records that start on its own work day.
	/// </summary>
	public void SetTimes(IEnumerable<WorkerTime> times)
	{
		foreach (var p in perfWorkers)
		{
			// Uses the session's current times, or else its first event; with neither the day is
			// null and the session gets no records.
			var day = p.GetStartTime()?.Date;
			// Two sessions starting on the same date both receive that date's records.
			p.SetTimes(times.Where(a => a.StartedAt.Date == day).ToList());
		}
	}

	/// <summary>
	/// Each session matches the event's record ids against its own time records.
	/// </summary>
	public void Apply(TimesheetPieceworkFlagFlippedEvent e) { foreach (var p in perfWorkers) p.Apply(e); }
	public void Apply(SnappedOnEvent e) { foreach (var p in perfWorkers) p.Apply(e); }
	public void Apply(SnappedOffEvent e) { foreach (var p in perfWorkers) p.Apply(e); }
	public void Apply(LunchSetEvent e) { foreach (var p in perfWorkers) p.Apply(e); }
	public void Apply(EmployeeActivatedEvent msg) { foreach (var p in perfWorkers) p.Apply(msg); }
	public void Apply(EmployeeDeactivatedEvent msg) { foreach (var p in perfWorkers) p.Apply(msg); }

	public override string ToString() => $"{EmployeeId} {EmployeeName}";
}
