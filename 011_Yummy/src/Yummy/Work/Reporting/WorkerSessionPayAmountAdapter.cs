using Yummy.Payroll.LabourCosts;

namespace Yummy.Work.Reporting;

/// <summary>
/// Projects a complete session pay outcome into the Recorded-Work amount
/// contract. Payroll remains the only business calculator; this type maps its
/// stage, provenance, floor state and printable lines without changing
/// either amount Floor or awaiting Fair Work values.
/// </summary>
public static class WorkerSessionPayAmountAdapter
{
	public static RecordedWorkAmountAssessment Project(WorkerSessionPayOutcome outcome, WorkerSessionPayLens lens)
	{
		ArgumentNullException.ThrowIfNull(outcome);
		outcome.Validate();
		var lines = outcome.Select(lens);
		// An unknown stage throws rather than falling back to a default basis.
		var basis = outcome.Stage switch
		{
			WorkerSessionPayCalculationStage.PerformanceEstimate => RecordedWorkAmountBasis.MinimumFloorTestedEstimate,
			WorkerSessionPayCalculationStage.PayrollReady => RecordedWorkAmountBasis.PayrollCompatibleOutcome,
			WorkerSessionPayCalculationStage.CommittedPayroll => RecordedWorkAmountBasis.CommittedPayroll,
			_ => throw new ArgumentOutOfRangeException(nameof(outcome.Stage), outcome.Stage, null),
		};
		// Only a performance estimate still awaits award adjustments. Payroll-ready and committed
		// stages report nothing outstanding.
		var outstanding = outcome.Stage == WorkerSessionPayCalculationStage.PerformanceEstimate
			? new[] { RecordedWorkOutstandingRule.AwardAdjustments }
			: Array.Empty<RecordedWorkOutstandingRule>();
		var components = lines.Select(line => new RecordedWorkAmountComponent(
			line.Layer.ToString(),
			line.Kind.ToString(),
			line.Description,
			line.UnitName,
			line.UnitMeasure,
			line.Quantity,
			line.Rate,
			line.Hours,
			line.CalculatedAmount,
			line.PayableAmount,
			line.RoundingAdjustment,
			line.Rule)).ToArray();
		var identity = new RecordedWorkAmountIdentity(
			outcome.Identity.SourceOrgCode,
			outcome.Identity.SourceContractorId,
			outcome.Identity.EmployeeId,
			outcome.Identity.SessionId,
			outcome.Identity.WorkDate.Date);
		var assessment = new RecordedWorkAmountAssessment(
			identity,
			basis,
			lens.ToString(),
			components.Sum(component => component.PayableAmount),
			outcome.CalculationVersion,
			outcome.ObservedAt,
			outcome.IsFloored,
			outstanding,
			components);
		assessment.Validate();
		return assessment;
	}
}
