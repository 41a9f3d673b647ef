namespace Yummy.Picking;

/// <summary>
/// A batch of a picker's pick records (picks close together in one block), with the hours worked
/// up to the batch's last pick and what was picked, unit by unit.
/// </summary>
public class PickEventPerformance
{
	public PickEventPerformance(int employeeId, DateTime recordedAt, int blockId, string stationName,
		decimal stationHoursBeforeFinished, PickUnitCost[] units)
	{
		EmployeeId = employeeId;
		RecordedAt = recordedAt;
		BlockId = blockId;
		StationName = stationName;
		HoursWorked = stationHoursBeforeFinished;
		Units = units;
	}

	public int EmployeeId { get; private set; }
	public DateTime RecordedAt { get; private set; }
	public int BlockId { get; private set; }
	public string StationName { get; private set; }
	public decimal HoursWorked { get; private set; }
	public PickUnitCost[] Units { get; private set; }

	public decimal KgsPicked => Units.Sum(a => a.Kgs);
	public decimal RubbishKgs => Units.Where(a => a.IsRubbish).Sum(a => a.Kgs);
	public decimal ContainerCount => Units.Sum(a => a.OuterCount);
	public decimal InnerCount => Units.Sum(a => a.InnerCount);
	public decimal KgsPerHour => HoursWorked == 0 ? 0 : KgsPicked / HoursWorked;

	/// <summary>
	/// Null until a unit is costed.
	/// </summary>
	public decimal? Cost => Units.Any(a => a.Cost != null) ? Units.Sum(a => a.Cost ?? 0) : null;

	/// <summary>
	/// Takes up to the given hours (such as a lunch break) off this batch and gives back the part
	/// it could not absorb: 0.5 taken from a 0.3 hour batch leaves it at 0 and returns 0.2.
	/// </summary>
	public decimal SubtractHours(decimal hours)
	{
		var taken = Math.Min(hours, HoursWorked);
		HoursWorked -= taken;
		return hours - taken;
	}
}
