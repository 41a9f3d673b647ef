
/*
 * Immutable row of per-period totals for one employee, location and punnet type.
 */
namespace Yummy.Packing.PunnetIssue;

/// <summary>
/// EmployerId alone among the ids may be null.
/// </summary>
public record PunnetPackingDashboardRow(
    DateTime PeriodStart,
    DateTime PeriodEnd,
    int EmployeeId,
    string EmployeeName,
    int ContractorId,
    string ContractorName,
    int? EmployerId,
    int LocationId,
    string LocationName,
    int PunnetTypeId,
    string PunnetTypeName,
    decimal Quantity,
    decimal RawPieceAmount,
    int SessionCount,
    int WorkDayCount);
