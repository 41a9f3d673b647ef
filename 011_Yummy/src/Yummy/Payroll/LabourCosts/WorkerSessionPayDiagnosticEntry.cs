/*
 * Holds one session's diagnostic status, its performance and payroll-ready outcomes, their
 * comparison and an explanation.
 */
namespace Yummy.Payroll.LabourCosts;

public sealed record WorkerSessionPayDiagnosticEntry(
	WorkerSessionPayIdentity Identity,
	WorkerSessionPayDiagnosticStatus Status,
	IReadOnlyList<WorkerSessionPayOutcome> PerformanceOutcomes,
	IReadOnlyList<WorkerSessionPayOutcome> PayrollReadyOutcomes,
	WorkerSessionPayOutcomeComparison Comparison,
	string Explanation);
