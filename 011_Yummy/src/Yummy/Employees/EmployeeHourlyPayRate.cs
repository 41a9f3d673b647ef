namespace Yummy.Employees;

/// <summary>
/// An employee's hourly pay rate from its effective date on, as the pay rate sync keeps it (by Id).
/// </summary>
public record EmployeeHourlyPayRate(int Id, int EmployeeId, DateTime EffectiveDate, decimal HourlyRate);
