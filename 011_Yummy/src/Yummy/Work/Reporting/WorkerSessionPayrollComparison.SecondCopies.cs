using Yummy.Payroll.LabourCosts;

namespace Yummy.Work.Reporting;

/// <summary>
/// Identifies the kind of difference observed between the Home payroll-ready
/// calculation and the row imported from Host.
/// </summary>
public enum HomeHostPayrollReadyDifferenceKind
{
    /// <summary>Host and Home produce different payroll-ready earnings.</summary>
    EarningsAmount,
    /// <summary>Host and Home disagree about payroll floor application.</summary>
    FloorState,
    /// <summary>Either side lacks the inputs required for the calculation.</summary>
    CalculationCoverage,
    /// <summary>The workers do not correspond exactly between the two sessions.</summary>
    WorkerCoverage
}
