namespace Yummy.Payroll.Reconciliation;

/// <summary>
/// Complete or grain-partial comparison between payroll and accepted STP for one employee FY.
/// </summary>
public sealed record EmployeeYtdComparison(
    EmployeeStpPositionKey Key,
    PayrollEmployeeYtdPosition? Payroll,
    AcceptedStpYtdPosition? AcceptedStp,
    string Classification,
    decimal? GrossDifference,
    decimal? PaygwDifference);
