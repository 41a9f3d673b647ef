/*
 * Holds one worker's serialisable performance record: identity, work units, events and time
 * records. Hours, pay and productivity are recomputed from those on every read. Apply methods
 * change time records in place, matched by consolidated timesheet id. PerfWorkerPay wraps a worker
 * with a pay calculator, exposes pay figures and productivity bands, and raises change
 * notifications after each change. PerfWorkerPayPeriod combines daily wrappers: it sums pay and
 * top-up day by day and uses a combined worker for hours and the score.
 */
using Yummy.Employees;
using Yummy.Types;
using Yummy.Work;

using ProtoBuf;

namespace Yummy.Performance;

/// <summary>
/// The ProtoMember numbers are the wire keys, independent of declaration order; changing one
/// changes how already serialised data is read.
/// </summary>
[ProtoContract]
public class PerfWorker : IPerfWorker
{
	[ProtoMember(1)]
	public int EmployeeId { get; private set; }
	[ProtoMember(2)]
	public string EmployeeName { get; private set; }
	[ProtoMember(3)]
	public int ContractorId { get; private set; }
	[ProtoMember(4)]
	public int? RecruiterId { get; private set; }
	[ProtoMember(5)]
	public string EmployerName { get; private set; }

	[ProtoMember(6)]
	public PerfWorkerUnit[] WorkUnits { get; private set; }

	[ProtoMember(7)]
	public IEnumerable<PerfEventRecord> Events { get; private set; }

	[ProtoMember(8)]
	public IEnumerable<WorkerTime> Times { get; private set; }

	[ProtoMember(9)]
	public decimal PayRateHourly { get; private set; }

	[ProtoMember(14)]
	public string EmploymentBasis { get; private set; }
	[ProtoMember(10)]
	public int? NumWarnings { get; private set; }
	[ProtoMember(11)]
	public int? Experience { get; private set; }
	[ProtoMember(12)]
	public bool CanPieceWork { get; private set; }
	[ProtoMember(13)]
	public bool IsActive { get; private set; }

	public decimal PayableQty => WorkUnits.Sum(a => a.PayableQty);

	/// <summary>
	/// For example, 120 payable units over 8 worked hours gives 15. Zero hours gives 0 instead of
	/// dividing.
	/// </summary>
	public decimal UnitsPerHour => HoursWorked > 0 ? PayableQty / (decimal)HoursWorked : 0;

	public double HoursWorked
	{
		get
		{
			// Lunch is subtracted as hours, so 8.0 clocked with 0.5 lunch gives 7.5, and negatives
			// clamp to 0.
			var h = HoursClocked - (double)LunchTime;
			return h < 0 ? 0 : h;
		}
	}

	public double HoursClocked => calculateHoursClocked();

	public decimal LunchTime => Times.Sum(a => a.LunchTime);

	public bool HasValidTimeRecord
	{
		get
		{
			// Both conditions are needed, because records whose lunch cancels their clocked hours
			// do not count as valid.
			return Times.Count() > 0 && HoursWorked > 0;
		}
	}

	public bool HasAnyTimeRecord
	{
		get
		{
			return Times.Any();
		}
	}


	public bool ClockedOn
	{
		get
		{
			return Times.Any(a => a.ClockedOn);
		}
	}

	public bool ClockedOff
	{
		get
		{
			return Times.Any(a => a.ClockedOff);
		}
	}

	public bool IsPaidHourly
	{
		get
		{
			// A single non-piecework record makes the whole worker count as hourly.
			return Times.Any(a => !a.IsPiecework);
		}
	}

	public decimal PayIfPieceRate => WorkUnits.Sum(a => a.Pay);
	public decimal PayIfHourly => (decimal)HoursWorked * PayRateHourly;

	public decimal? PieceValuePerHour => HoursWorked > 0 ? PayIfPieceRate / (decimal)HoursWorked : null;

	/// <summary>
	/// Piece pay divided by hourly pay, so 300 piece pay against 7.5 h at 30 (225) gives about
	/// 1.33. The result is null when there are no units per hour or no hourly pay.
	/// </summary>
	public decimal? ProductivityScore => UnitsPerHour > 0 && PayIfHourly > 0 ? PayIfPieceRate / PayIfHourly : null;

	/// <summary>
	/// Used by the serialiser; starting with empty collections keeps the derived properties working
	/// when members are absent from the data.
	/// </summary>
	private PerfWorker()
	{
		WorkUnits = new PerfWorkerUnit[0];
		Events = new List<PerfEventRecord>();
		Times = new List<WorkerTime>();
	}

	public PerfWorker(int employeeId, string employeeName, int contractorId, int? recruiterId,
		string employerName, PerfWorkerUnit[] workUnits,
		IEnumerable<PerfEventRecord> events, IEnumerable<WorkerTime> times,
		decimal payRateHourly, string employmentBasis, int? numWarnings,
		int? experience, bool canPieceWork, bool isActive)
	{
		EmployeeId = employeeId;
		EmployeeName = employeeName;
		ContractorId = contractorId;
		RecruiterId = recruiterId;
		EmployerName = employerName;
		WorkUnits = workUnits;

		// Events are sorted by RecordedAt and copied, while times below are kept as the caller's
		// sequence, so Apply changes those same WorkerTime objects.
		Events = events.OrderBy(a => a.RecordedAt).ToList();

		Times = times;
		PayRateHourly = payRateHourly;
		EmploymentBasis = employmentBasis;
		NumWarnings = numWarnings;
		Experience = experience;
		CanPieceWork = canPieceWork;
		IsActive = isActive;
	}

	/// <summary>
	/// Returns 0 with no records. Overlapping records give one span from the earliest start to the
	/// latest finish, so 07:00–12:00 and 11:00–15:00 give 8 h. Otherwise it sums only the records
	/// whose finish is after their start.
	/// </summary>
	protected double calculateHoursClocked()
	{
		var times = Times;
		var events = GetEvents();

		if (!times.Any())
		{
			return 0;
		}

		if (IPerfWorker.hasOverlap(times))
		{
			return (times.Max(a => a.FinishedAt) - times.Min(a => a.StartedAt)).TotalHours;
		}

		return times.Where(a => a.StartedAt < a.FinishedAt).Sum(a => (a.FinishedAt - a.StartedAt).TotalHours);
	}

	public IEnumerable<IPerfEvent> GetEvents()
	{
		return Events;
	}

	public decimal GetQty(int qtyVariant)
	{
		// Sums quantities across the pay variants of every unit whose PayById matches.
		return WorkUnits.Sum(a => a.PayVariants.Where(pv => pv.PayById == qtyVariant)
			.Sum(v => v.Quantity));
	}

	public void TrimEvents()
	{
		if (Events.Count() == 0)
		{
			return;
		}

		// Replaces the list instead of clearing it.
		Events = new List<PerfEventRecord>();
	}

	/// <summary>
	/// Has no ProtoMember, so it is not serialised and is null after deserialisation until
	/// SetSession runs.
	/// </summary>
	private ISessionStats session;

	public ISessionStats GetSession() => session;

	public void SetSession(ISessionStats sess)
	{
		session = sess;
	}

	public void SetTimes(IEnumerable<WorkerTime> times)
	{
		Times = times;
	}

	public void Apply(TimesheetPieceworkFlagFlippedEvent e)
	{
		// Records without a consolidated id are skipped, and every record whose id is listed is
		// updated.
		foreach (var t in Times.Where(a => a.TimesheetConsolidatedId != null))
		{
			if (e.RecordIds.Contains(t.TimesheetConsolidatedId.Value))
			{
				t.SetPieceworkFlag(e.IsPiecework);
				continue;
			}
		}
	}

	public void Apply(SnappedOnEvent e)
	{
		foreach (var t in Times.Where(a => a.TimesheetConsolidatedId != null))
		{
			if (e.RecordIds.Contains(t.TimesheetConsolidatedId.Value))
			{
				t.SetClockOn(e.StartTime);
				continue;
			}
		}
	}

	public void Apply(SnappedOffEvent e)
	{
		foreach (var t in Times.Where(a => a.TimesheetConsolidatedId != null))
		{
			if (e.RecordIds.Contains(t.TimesheetConsolidatedId.Value))
			{
				t.SetClockOff(e.FinishTime);
				continue;
			}
		}
	}

	public void Apply(LunchSetEvent e)
	{
		foreach (var t in Times.Where(a => a.TimesheetConsolidatedId != null))
		{
			if (e.RecordIds.Contains(t.TimesheetConsolidatedId.Value))
			{
				t.SetLunch((decimal)e.LunchTime);
				continue;
			}
		}
	}

	public void Apply(EmployeeActivatedEvent msg)
	{
		IsActive = true;
	}

	public void Apply(EmployeeDeactivatedEvent msg)
	{
		IsActive = false;
	}

	public override string ToString() => $"{EmployeeId} {EmployeeName}";
}

public class PerfWorkerPay : BindableBase
{
	protected readonly IPerfWorker perf;
	protected readonly IPayCalculator calculator;

	public PerfWorkerPay(IPerfWorker perf, IPayCalculator calculator)
	{
		this.perf = perf;
		this.calculator = calculator;
	}

	public IPayCalculator Calculator => calculator;
	public IPerfWorker Perf => perf;

	public bool IsActive => perf.IsActive;

	public bool AboveCompetent { get; private set; }
	public bool AboveHourly { get; private set; }
	public bool AboveBad { get; private set; }
	public bool BelowBad { get; private set; }

	/// <summary>
	/// Recomputed through the calculator on each read, never cached.
	/// </summary>
	public virtual decimal Pay
	{
		get
		{
			return calculator.CalculatePay(perf);
		}
	}

	/// <summary>
	/// Hourly workers are never floored; otherwise this asks the award floor whether it changed the
	/// pay.
	/// </summary>
	public virtual bool IsFloored =>
		!perf.IsPaidHourly && HortAward2022.ApplyMinimumFloor(perf).didAdjust;

	public virtual decimal? PayPerHour
	{
		get
		{
			// Returns 0 rather than null when no hours were worked.
			return perf.HoursWorked != 0 ? Pay / (decimal)perf.HoursWorked : 0;
		}
	}

	/// <summary>
	/// For piecework, the amount the calculated pay exceeds piece pay, so 250 pay against 220 piece
	/// pay gives 30.
	/// </summary>
	public virtual decimal TopUp => !perf.IsPaidHourly ? Pay - perf.PayIfPieceRate : 0;


	public virtual decimal? ProductivityScore
	{
		get
		{
			return perf.UnitsPerHour > 0 && perf.PayIfHourly > 0 ? perf.PayIfPieceRate / perf.PayIfHourly : null;
		}
	}

	/// <summary>
	/// The bands are refreshed only here, after the calculator has the rates.
	/// </summary>
	public void SetPayRate(IEnumerable<UnitRate> rates, decimal referenceRate)
	{
		calculator.SetPayRates(perf, rates);
		SetPayScore();
	}


	/// <summary>
	/// A score of exactly 1.5 is AboveCompetent and 0.9 is AboveBad. A null score leaves all four
	/// false, because lifted comparisons with null are false.
	/// </summary>
	private void SetPayScore()
	{
		AboveCompetent = ProductivityScore >= 1.50m;
		AboveHourly = ProductivityScore >= 1 && ProductivityScore < 1.5m;
		AboveBad = ProductivityScore >= 0.85m && ProductivityScore < 1.0m;
		BelowBad = ProductivityScore < 0.85m;
		raise();
	}


	/// <summary>
	/// The bands keep their values from the last SetPayRate call.
	/// </summary>
	public void SetTimes(IEnumerable<WorkerTime> times)
	{
		Perf.SetTimes(times);

		raise();
	}

	public IEnumerable<Yummy.Picking.PickEventPerformance> GetPickPayEvents()
	{
		var records = new List<Yummy.Picking.PickEventPerformance>();

		var session = Perf.GetSession();

		// Only pickers yield events, priced by the calculator against this wrapper; other workers
		// return an empty list.
		if (Perf is Yummy.Picking.PerfPicker pp)
		{
			var pps = pp.GetPerformanceEvents();

			records.AddRange(pps);

			calculator.SetEventCosts(records, this);
		}


		return records;
	}


	public void Apply(TimesheetPieceworkFlagFlippedEvent e)
	{
		Perf.Apply(e);
		raise();
	}

	public void Apply(SnappedOnEvent e)
	{
		Perf.Apply(e);
		raise();
	}

	public void Apply(SnappedOffEvent e)
	{
		Perf.Apply(e);
		raise();
	}

	public void Apply(LunchSetEvent e)
	{
		Perf.Apply(e);
		raise();
	}

	public void Apply(EmployeeActivatedEvent e)
	{
		Perf.Apply(e);
		raise();
	}

	public void Apply(EmployeeDeactivatedEvent e)
	{
		Perf.Apply(e);
		raise();
	}

	/// <summary>
	/// Every exposed figure is computed rather than stored, so all are announced after any change.
	/// </summary>
	private void raise()
	{
		OnPropertyChanged("Perf");
		OnPropertyChanged("Pay");
		OnPropertyChanged("IsFloored");
		OnPropertyChanged("PayPerHour");
		OnPropertyChanged("TopUp");
		OnPropertyChanged("ProductivityScore");
		OnPropertyChanged("AboveCompetent");
		OnPropertyChanged("AboveHourly");
		OnPropertyChanged("AboveBad");
		OnPropertyChanged("BelowBad");
		OnPropertyChanged("IsActive");
	}

}

public class PerfWorkerPayPeriod : PerfWorkerPay
{
	private readonly PerfWorkerPay[] dailyPerfWorkers;

	/// <summary>
	/// Validation runs first because the base call reads element 0.
	/// </summary>
	public PerfWorkerPayPeriod(IEnumerable<PerfWorkerPay> dailyPerfWorkers) : this(ToArray(dailyPerfWorkers))
	{
	}

	/// <summary>
	/// The combined period worker supplies hours, and the first day's calculator serves the whole
	/// period.
	/// </summary>
	private PerfWorkerPayPeriod(PerfWorkerPay[] dailyPerfWorkers) : base(
		new PerfWorkerPeriod(dailyPerfWorkers.Select(a => a.Perf)),
		dailyPerfWorkers[0].Calculator)
	{
		this.dailyPerfWorkers = dailyPerfWorkers;
	}

	public IEnumerable<PerfWorkerPay> DailyPerfWorkers => dailyPerfWorkers;


	/// <summary>
	/// Summing daily pay applies each day's calculation and floor separately instead of once over
	/// the combined hours.
	/// </summary>
	public override decimal Pay => dailyPerfWorkers.Sum(a => a.Pay);

	public override bool IsFloored => dailyPerfWorkers.Any(a => a.IsFloored);


	public override decimal? PayPerHour
	{
		get
		{
			return Perf.HoursWorked != 0 ? Pay / (decimal)Perf.HoursWorked : 0;
		}
	}

	public override decimal TopUp => dailyPerfWorkers.Sum(a => a.TopUp);

	

	public override decimal? ProductivityScore
	{
		get
		{
			// Unlike the daily version, this depends only on combined hourly pay being positive.
			return Perf.PayIfHourly > 0 ? Perf.PayIfPieceRate / Perf.PayIfHourly : null;
		}
	}

	/// <summary>
	/// Throws on a null or empty list.
	/// </summary>
	private static PerfWorkerPay[] ToArray(IEnumerable<PerfWorkerPay> dailyPerfWorkers)
	{
		if (dailyPerfWorkers == null)
		{
			throw new ArgumentNullException(nameof(dailyPerfWorkers));
		}

		var array = dailyPerfWorkers.ToArray();
		if (array.Length == 0)
		{
			throw new ArgumentException("daily perf worker list cannot be empty", nameof(dailyPerfWorkers));
		}

		return array;
	}
}
