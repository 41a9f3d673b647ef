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

/// <summary>
/// What was picked of one unit: its payable quantity (in the variant named), its weight and
/// container counts, and its cost once priced.
/// </summary>
public class PickUnitCost
{
	public PickUnitCost(string unitName, string unitDetail, string unitDescription, decimal unitQty, decimal kgs,
		decimal outers, string outerContName, decimal inners, string innerContName, bool isRubbish,
		decimal? cost = null, bool? isMaintenance = null)
	{
		UnitName = unitName;
		UnitDetail = unitDetail;
		PayableVariantName = unitDescription;
		PayableQty = unitQty;
		Kgs = kgs;
		OuterCount = outers;
		OuterName = outerContName;
		InnerCount = inners;
		InnerName = innerContName;
		IsRubbish = isRubbish;
		Cost = cost;
		IsMaintenance = isMaintenance;
	}

	public string UnitName { get; private set; }
	public string UnitDetail { get; private set; }
	public string PayableVariantName { get; private set; }
	public decimal PayableQty { get; private set; }
	public decimal Kgs { get; private set; }
	public decimal OuterCount { get; private set; }
	public string OuterName { get; private set; }
	public decimal InnerCount { get; private set; }
	public string InnerName { get; private set; }
	public bool IsRubbish { get; private set; }
	public bool? IsMaintenance { get; private set; }
	public decimal? Cost { get; private set; }

	public void SetCost(decimal cost)
	{
		Cost = cost;
	}
}
