using Yummy.Payroll.LabourCosts;

namespace Yummy.Payroll;

/// <summary>
/// Dimensional rows discarded by the legacy contractor/date/category total.
/// </summary>
public enum EmployeePayEarningDimension
{
    /// <summary>
    /// Explicit values are persisted and must stay fixed.
    /// </summary>
    Activity = 0,
    PayItem = 1
}
