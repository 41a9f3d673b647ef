/*
 * Immutable result types for a punnet packing dashboard: a whole-week total, per-packer rows,
 * per-punnet-type rows and location choices. Each class takes its values through a primary
 * constructor and exposes them as get-only properties, so an instance never changes after it is
 * built. None of them calculates anything; all values arrive ready-made from the caller.
 */
namespace ZensaRix.Performance.Pack;

/// <summary>
/// Week-wide totals, with quantity and hours as decimal and the distinct counts of packers, types,
/// locations, sessions and days as int.
/// </summary>
public class PackPunnetDashboardWeekSummary(
    int packerCount,
    int punnetTypeCount,
    int locationCount,
    decimal quantity,
    decimal hoursWorked,
    int sessionCount,
    int workDayCount)
{
    public int PackerCount { get; } = packerCount;

    public int PunnetTypeCount { get; } = punnetTypeCount;

    public int LocationCount { get; } = locationCount;

    public decimal Quantity { get; } = quantity;

    public decimal HoursWorked { get; } = hoursWorked;

    public int SessionCount { get; } = sessionCount;

    public int WorkDayCount { get; } = workDayCount;
}

public class PackPunnetDashboardPackerSummary(
    string packerName,
    decimal quantity,
    decimal hoursWorked,
    int sessionCount,
    int workDayCount,
    string locationName)
{
    public string PackerName { get; } = packerName;

    public decimal Quantity { get; } = quantity;

    public decimal HoursWorked { get; } = hoursWorked;

    public int SessionCount { get; } = sessionCount;

    public int WorkDayCount { get; } = workDayCount;

    public string LocationName { get; } = locationName;
}

/// <summary>
/// RawPieceAmount is kept beside Quantity as a separate figure, and nothing here derives one from
/// the other.
/// </summary>
public class PackPunnetDashboardTypeSummary(
    int punnetTypeId,
    string punnetTypeName,
    decimal quantity,
    decimal rawPieceAmount,
    int sessionCount,
    int workDayCount)
{
    public int PunnetTypeId { get; } = punnetTypeId;

    public string PunnetTypeName { get; } = punnetTypeName;

    public decimal Quantity { get; } = quantity;

    public decimal RawPieceAmount { get; } = rawPieceAmount;

    public int SessionCount { get; } = sessionCount;

    public int WorkDayCount { get; } = workDayCount;
}

/// <summary>
/// LocationId is nullable, so an option can be built without an id and still carry a name and
/// counts.
/// </summary>
public class PackPunnetDashboardLocationOption(
    int? locationId,
    string locationName,
    int packerCount,
    int uniqueDaysWorked)
{
    public int? LocationId { get; } = locationId;

    public string LocationName { get; } = locationName;

    public int PackerCount { get; } = packerCount;

    public int UniqueDaysWorked { get; } = uniqueDaysWorked;
}
