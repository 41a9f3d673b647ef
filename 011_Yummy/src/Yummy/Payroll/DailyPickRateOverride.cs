namespace Yummy.Payroll;

/// <summary>
/// A picking pay rate per kilo set by hand for one work day of a pay run week, in place of the
/// calculated one.
/// </summary>
public record DailyPickRateOverride(DateTime WorkDate, decimal PayPerKg);
