/*
 * Holds one packer's results for a packing session and derives hours, quantities and pay from
 * them. protobuf-net serialises only the ProtoMember properties, so the session reference and
 * every calculated figure are rebuilt or recomputed after loading. Hours come from the time
 * records: clocked time less lunch gives hours worked, which divides quantities and pay into
 * per-hour figures. The Apply methods change the matching time records in place, so later reads of
 * hours and pay reflect them.
 */
using ProtoBuf;
using Yummy.Employees;
using Yummy.Packing;
using Yummy.Work;

namespace Yummy.Performance;

/// <summary>
/// A packer's performance in a packing session: punnets issued, opened and closed (the events),
/// waste weighed, and the units packed. Quantity variant 0 is kgs, 1 outers (trays) and 2 inners
/// (punnets).
/// </summary>
[ProtoContract]
public class PerfPacker : IPerfWorker
{
	/// <summary>
	/// Not serialised and set by neither constructor, so it stays null until SetSession is called.
	/// </summary>
	private ISessionStats session;

	/// <summary>
	/// protobuf-net creates instances through this parameterless constructor; the empty collections
	/// mean the properties are not null when a stream carries none of those members.
	/// </summary>
	private PerfPacker()
	{
		WorkUnits = [];
		Events = new List<PackEventRecord>();
		WasteRecords = new List<PackWastePerfRecord>();
		Times = new List<WorkerTime>();
	}

	public PerfPacker(int employeeId, string employeeName, int contractorId, int? recruiterId, string employerName,
		PerfWorkerUnit[] workUnits, IEnumerable<PackEventRecord> events, IEnumerable<PackWastePerfRecord> wasteRecords,
		IEnumerable<WorkerTime> times, decimal payRateHourly, string employmentBasis, int? numWarnings,
		int? experience, bool canPieceWork, bool isActive)
	{
		EmployeeId = employeeId;
		EmployeeName = employeeName;
		ContractorId = contractorId;
		RecruiterId = recruiterId;
		EmployerName = employerName;
		WorkUnits = workUnits;
		// A list sorted by recorded time, so GetEvents yields events in time order.
		Events = events.OrderBy(a => a.RecordedAt).ToList();
		WasteRecords = wasteRecords;
		// Stored as given; every hours and pay property enumerates it again on each read.
		Times = times;
		PayRateHourly = payRateHourly;
		EmploymentBasis = employmentBasis;
		NumWarnings = numWarnings;
		Experience = experience;
		CanPieceWork = canPieceWork;
		IsActive = isActive;
	}

	[ProtoMember(1)] public int EmployeeId { get; private set; }
	[ProtoMember(2)] public string EmployeeName { get; private set; }
	[ProtoMember(3)] public int ContractorId { get; private set; }
	[ProtoMember(4)] public int? RecruiterId { get; private set; }
	[ProtoMember(5)] public string EmployerName { get; private set; }
	[ProtoMember(6)] public PerfWorkerUnit[] WorkUnits { get; private set; }
	[ProtoMember(7)] public IEnumerable<PackEventRecord> Events { get; private set; }
	[ProtoMember(8)] public IEnumerable<WorkerTime> Times { get; private set; }
	[ProtoMember(9)] public decimal PayRateHourly { get; private set; }
	[ProtoMember(10)] public IEnumerable<PackWastePerfRecord> WasteRecords { get; private set; }
	[ProtoMember(11)] public int? NumWarnings { get; private set; }
	[ProtoMember(12)] public int? Experience { get; private set; }
	[ProtoMember(13)] public bool CanPieceWork { get; private set; }
	[ProtoMember(14)] public bool IsActive { get; private set; }
	[ProtoMember(15)] public string EmploymentBasis { get; private set; }

	[ProtoIgnore] public decimal Kgs => GetQty(0);
	[ProtoIgnore] public decimal OuterCount => GetQty(1);
	[ProtoIgnore] public decimal InnerCount => GetQty(2);
	/// <summary>
	/// Zero rather than a division by zero when no hours are worked.
	/// </summary>
	[ProtoIgnore] public decimal InnersPerHour => HoursWorked <= 0 ? 0 : InnerCount / (decimal)HoursWorked;
	[ProtoIgnore] public decimal WasteKgs => WasteRecords.Sum(a => (decimal)a.NetWeight);

	/// <summary>
	/// Each unit counts in its own PayBy variant, so mixed units add mixed measures: 12 kgs on one
	/// unit plus 40 punnets on another gives 52.
	/// </summary>
	public decimal PayableQty => WorkUnits.Sum(a => a.PayableQty);
	public decimal UnitsPerHour => HoursWorked > 0 ? PayableQty / (decimal)HoursWorked : 0;

	public double HoursWorked
	{
		get
		{
			// Floored at zero: 0.4 hours clocked with 0.5 hours of lunch gives 0, not -0.1.
			var h = HoursClocked - (double)LunchTime;
			return h < 0 ? 0 : h;
		}
	}

	public double HoursClocked
	{
		get
		{
			if (!Times.Any()) return 0;
			// Overlapping records count as one span from the earliest start to the latest finish:
			// 8:00–12:00 and 11:00–13:00 give 5 hours, not 6.
			if (IPerfWorker.hasOverlap(Times))
				return (Times.Max(a => a.FinishedAt) - Times.Min(a => a.StartedAt)).TotalHours;
			// Without overlap the lengths are added, so gaps are left out: 8:00–12:00 and
			// 13:00–15:00 give 6 hours; records that do not finish after they start add nothing.
			return Times.Where(a => a.StartedAt < a.FinishedAt).Sum(a => (a.FinishedAt - a.StartedAt).TotalHours);
		}
	}

	public decimal LunchTime => Times.Sum(a => a.LunchTime);
	/// <summary>
	/// Records that leave no hours after lunch do not count as valid.
	/// </summary>
	public bool HasValidTimeRecord => Times.Any() && HoursWorked > 0;
	public bool HasAnyTimeRecord => Times.Any();
	public bool ClockedOn => Times.Any(a => a.ClockedOn);
	public bool ClockedOff => Times.Any(a => a.ClockedOff);
	/// <summary>
	/// One record not marked piecework is enough to treat the packer as paid hourly.
	/// </summary>
	public bool IsPaidHourly => Times.Any(a => !a.IsPiecework);
	public decimal PayIfPieceRate => WorkUnits.Sum(a => a.Pay);
	public decimal PayIfHourly => (decimal)HoursWorked * PayRateHourly;
	public decimal? PieceValuePerHour => HoursWorked > 0 ? PayIfPieceRate / (decimal)HoursWorked : null;
	/// <summary>
	/// Piece pay over hourly pay: 150 against 120 gives 1.25; null when nothing payable was
	/// produced per hour or hourly pay is zero.
	/// </summary>
	public decimal? ProductivityScore => UnitsPerHour > 0 && PayIfHourly > 0 ? PayIfPieceRate / PayIfHourly : null;

	public IEnumerable<IPerfEvent> GetEvents() => Events;

	/// <summary>
	/// Sums the given variant over all units whatever each unit's PayBy; Kgs, OuterCount and
	/// InnerCount ask for 0, 1 and 2.
	/// </summary>
	public decimal GetQty(int qtyVariant)
		=> WorkUnits.Sum(a => a.PayVariants.Where(pv => pv.PayById == qtyVariant).Sum(v => v.Quantity));

	public void TrimEvents()
	{
		// Only the event list is dropped; quantities and pay come from WorkUnits and do not
		// change.
		if (Events.Any()) Events = new List<PackEventRecord>();
	}

	public ISessionStats GetSession() => session;

	public void SetSession(ISessionStats sess) => session = sess;

	public void SetTimes(IEnumerable<WorkerTime> times) => Times = times;

	public void Apply(TimesheetPieceworkFlagFlippedEvent e)
	{
		// Only records whose TimesheetConsolidatedId is listed in the event change; records
		// without an id are left alone.
		foreach (var t in Times.Where(a => a.TimesheetConsolidatedId != null && e.RecordIds.Contains(a.TimesheetConsolidatedId.Value)))
			t.SetPieceworkFlag(e.IsPiecework);
	}

	public void Apply(SnappedOnEvent e)
	{
		foreach (var t in Times.Where(a => a.TimesheetConsolidatedId != null && e.RecordIds.Contains(a.TimesheetConsolidatedId.Value)))
			t.SetClockOn(e.StartTime);
	}

	public void Apply(SnappedOffEvent e)
	{
		foreach (var t in Times.Where(a => a.TimesheetConsolidatedId != null && e.RecordIds.Contains(a.TimesheetConsolidatedId.Value)))
			t.SetClockOff(e.FinishTime);
	}

	public void Apply(LunchSetEvent e)
	{
		foreach (var t in Times.Where(a => a.TimesheetConsolidatedId != null && e.RecordIds.Contains(a.TimesheetConsolidatedId.Value)))
			t.SetLunch((decimal)e.LunchTime);
	}

	/// <summary>
	/// Both activation events just set the flag; the last one applied wins.
	/// </summary>
	public void Apply(EmployeeActivatedEvent msg) => IsActive = true;

	public void Apply(EmployeeDeactivatedEvent msg) => IsActive = false;

	public override string ToString() => $"{EmployeeId} {EmployeeName}";
}

/// <summary>
/// A packing punnet record of a packer: punnets issued to the packer, or a box of them opened or
/// closed, at a station.
/// </summary>
[ProtoContract(SkipConstructor = true)]
public record PackEventRecord(
	[property: ProtoMember(1)] int RecordId,
	[property: ProtoMember(2)] DateTime RecordedAt,
	[property: ProtoMember(3)] int UnitId,
	[property: ProtoMember(4)] string UnitName,
	[property: ProtoMember(5)] string UnitDetail,
	[property: ProtoMember(6)] string StationName,
	[property: ProtoMember(7)] decimal KgsPacked,
	[property: ProtoMember(8)] decimal InnerCount,
	[property: ProtoMember(9)] bool IsIssue,
	[property: ProtoMember(10)] bool IsOpen,
	[property: ProtoMember(11)] bool IsClose) : IPerfEvent, IPieceOfWork
{
	/// <summary>
	/// Kgs and punnets (inners) packed.
	/// </summary>
	public IEnumerable<QuantityVariant> Quantities => [new QuantityVariant(0, KgsPacked), new QuantityVariant(2, InnerCount)];
}
