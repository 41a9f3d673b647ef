using Yummy.Employees;
using Yummy.Work;

namespace Yummy.Performance;

/// <summary>
/// A worker's performance in a work session (or, as IPerfWorkerPeriod, over several): the units
/// worked, the pick or pack events, the time records, and the pay either way, by the piece or by
/// the hour. PerfWorker, PerfPicker and PerfPacker are the kinds.
/// </summary>
public interface IPerfWorker
{
	int EmployeeId { get; }
	string EmployeeName { get; }
	int ContractorId { get; }
	int? RecruiterId { get; }
	string EmployerName { get; }
	PerfWorkerUnit[] WorkUnits { get; }
	IEnumerable<WorkerTime> Times { get; }
	decimal PayRateHourly { get; }
	string EmploymentBasis { get; }
	int? NumWarnings { get; }
	int? Experience { get; }
	bool CanPieceWork { get; }
	bool IsActive { get; }

	decimal PayableQty { get; }
	decimal UnitsPerHour { get; }
	double HoursWorked { get; }
	double HoursClocked { get; }
	decimal LunchTime { get; }
	bool HasValidTimeRecord { get; }
	bool HasAnyTimeRecord { get; }
	bool ClockedOn { get; }
	bool ClockedOff { get; }
	bool IsPaidHourly { get; }
	decimal PayIfPieceRate { get; }
	decimal PayIfHourly { get; }
	decimal? PieceValuePerHour { get; }
	decimal? ProductivityScore { get; }

	IEnumerable<IPerfEvent> GetEvents();
	decimal GetQty(int qtyVariant);
	void TrimEvents();
	ISessionStats GetSession();
	void SetSession(ISessionStats sess);
	void SetTimes(IEnumerable<WorkerTime> times);

	void Apply(TimesheetPieceworkFlagFlippedEvent e);
	void Apply(SnappedOnEvent e);
	void Apply(SnappedOffEvent e);
	void Apply(LunchSetEvent e);
	void Apply(EmployeeActivatedEvent msg);
	void Apply(EmployeeDeactivatedEvent msg);

	/// <summary>
	/// The earliest start of the time records, or else the first event; null with neither.
	/// </summary>
	DateTime? GetStartTime() => Times.Any() ? Times.Min(a => a.StartedAt)
		: GetEvents().Any() ? GetEvents().Min(a => a.RecordedAt) : null;

	/// <summary>
	/// The latest finish of the time records, or else the last event; null with neither.
	/// </summary>
	DateTime? GetFinishTime() => Times.Any() ? Times.Max(a => a.FinishedAt)
		: GetEvents().Any() ? GetEvents().Max(a => a.RecordedAt) : null;

	bool DoTimesOverlap() => hasOverlap(Times);

	/// <summary>
	/// True when any two time records share some time. Records that only touch (one finishes when
	/// the next starts) do not overlap.
	/// </summary>
	static bool hasOverlap(IEnumerable<WorkerTime> times)
	{
		var sorted = times.OrderBy(a => a.StartedAt).ToArray();
		for (int i = 1; i < sorted.Length; i++)
		{
			if (sorted[i].StartedAt < sorted.Take(i).Max(a => a.FinishedAt))
				return true;
		}
		return false;
	}
}
