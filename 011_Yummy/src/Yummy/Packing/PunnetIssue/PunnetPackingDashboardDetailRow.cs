/*
 * Immutable record for one punnet packing dashboard line, combining worker, place, activity and
 * punnet type with quantity, rate, hours and amount.
 */
namespace Yummy.Packing.PunnetIssue;

/// <summary>
/// Employer, session and payslip values may be null.
/// </summary>
public record PunnetPackingDashboardDetailRow(
   DateTime WorkDate,
   int EmployeeId,
   string EmployeeName,
   int ContractorId,
   string ContractorName,
   int? EmployerId,
   int LocationId,
   string LocationName,
   int ActivityId,
   string ActivityName,
   int? SessionId,
   string? SessionTitle,
   int PunnetTypeId,
   string PunnetTypeName,
   string UnitMeasure,
   decimal Quantity,
   decimal Rate,
   decimal HoursWorked,
   decimal RawPieceAmount,
   int? PayslipId
);
