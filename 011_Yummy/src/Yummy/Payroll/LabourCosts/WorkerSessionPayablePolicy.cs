/*
 * Decides a worker session's pay from hours evidence. Overlapping times or missing
 * payroll-equivalent hours give an unavailable evaluation with no payable figures. Otherwise it
 * chooses between the hourly amount, a strict minimum floor and piece earnings, and records every
 * intermediate figure with the rule text.
 */
namespace Yummy.Payroll.LabourCosts;

public sealed record WorkerSessionPayablePolicyEvaluation(
	string PolicyVersion,
	WorkerSessionPayablePolicyStatus Status,
	decimal? OperationalHours,
	decimal? PayableHours,
	decimal HourlyFloorRate,
	decimal PieceRateEarnings,
	decimal PieceRatePayableEarnings,
	decimal? HourlyFloorCalculatedAmount,
	WorkerSessionPayKind? PolicyKind,
	decimal? PolicyCalculatedAmount,
	decimal? PolicyPayableAmount,
	string Rule)
{
	public bool CanUseResult => Status == WorkerSessionPayablePolicyStatus.Evaluated;
}

public static class WorkerSessionPayablePolicy
{
	public const string Version = "payroll-hours-strict-floor-v1";

	public static WorkerSessionPayablePolicyEvaluation Evaluate(
		Yummy.Performance.IPerfWorker worker,
		WorkerSessionHoursEvidence hours)
	{
		ArgumentNullException.ThrowIfNull(worker);
		ArgumentNullException.ThrowIfNull(hours);

		decimal pieceEarnings = worker.PayIfPieceRate;
		// Payable piece earnings are rebuilt per unit as quantity times rate, rounded to cents per
		// unit; a null product or a null unit list counts as zero.
		decimal piecePayableEarnings = worker.WorkUnits?.Sum(
			static unit => RoundMoney(unit.PayableQty * unit.Rate ?? 0m))
			?? 0m;

		// Overlap is checked before missing hours, so a session with both reports
		// ReviewOverlappingTimes.
		if (hours.HasOverlappingTimes)
		{
			return Unavailable(
				WorkerSessionPayablePolicyStatus.ReviewOverlappingTimes,
				worker,
				hours,
				pieceEarnings,
				piecePayableEarnings,
				"Overlapping times require review before a payable result can be promised.");
		}

		if (!hours.PayrollEquivalentHours.HasValue)
		{
			return Unavailable(
				WorkerSessionPayablePolicyStatus.MissingPayrollEquivalentHours,
				worker,
				hours,
				pieceEarnings,
				piecePayableEarnings,
				"Payroll-equivalent hours are required before a payable result can be promised.");
		}

		decimal payableHours = hours.PayrollEquivalentHours.Value;
		decimal hourlyFloorAmount = payableHours * worker.PayRateHourly;
		WorkerSessionPayKind selectedKind;
		decimal selectedAmount;
		string rule;

		// Hourly workers and those who cannot do piece work always take the hourly amount.
		// Otherwise the floor applies only when hours are positive and piece earnings are strictly
		// below it: at 8 h and a rate of 20 the floor is 160, so 159.99 takes the floor and 160
		// keeps piece rate.
		if (worker.IsPaidHourly || !worker.CanPieceWork)
		{
			selectedKind = WorkerSessionPayKind.Hourly;
			selectedAmount = hourlyFloorAmount;
			rule = "payroll-equivalent hours x hourly rate";
		}
		else if (payableHours > 0m && pieceEarnings < hourlyFloorAmount)
		{
			selectedKind = WorkerSessionPayKind.MinimumFloor;
			selectedAmount = hourlyFloorAmount;
			rule = "piece earnings strictly below payroll-equivalent hours x hourly floor rate";
		}
		else
		{
			selectedKind = WorkerSessionPayKind.PieceRateUnit;
			selectedAmount = pieceEarnings;
			rule = payableHours <= 0m
				? "zero payable hours retain piece earnings"
				: "piece earnings equal or exceed the payroll-equivalent hourly floor";
		}

		// Piece-rate results report the per-unit rounded sum instead of rounding pieceEarnings;
		// hourly and floor results round the selected amount to cents.
		return new WorkerSessionPayablePolicyEvaluation(
			Version,
			WorkerSessionPayablePolicyStatus.Evaluated,
			hours.OperationalHours,
			payableHours,
			worker.PayRateHourly,
			pieceEarnings,
			piecePayableEarnings,
			hourlyFloorAmount,
			selectedKind,
			selectedAmount,
			selectedKind == WorkerSessionPayKind.PieceRateUnit
				? piecePayableEarnings
				: RoundMoney(selectedAmount),
			rule);
	}

	/// <summary>
	/// Keeps the inputs for diagnostics but leaves payable hours, amounts and kind null.
	/// </summary>
	private static WorkerSessionPayablePolicyEvaluation Unavailable(
		WorkerSessionPayablePolicyStatus status,
		Yummy.Performance.IPerfWorker worker,
		WorkerSessionHoursEvidence hours,
		decimal pieceEarnings,
		decimal piecePayableEarnings,
		string rule)
	{
		return new WorkerSessionPayablePolicyEvaluation(
			Version,
			status,
			hours.OperationalHours,
			null,
			worker.PayRateHourly,
			pieceEarnings,
			piecePayableEarnings,
			null,
			null,
			null,
			null,
			rule);
	}

	/// <summary>
	/// Halves go away from zero, so 12.345 becomes 12.35 and -12.345 becomes -12.35.
	/// </summary>
	private static decimal RoundMoney(decimal amount)
	{
		return Math.Round(
			amount,
			decimals: 2,
			mode: MidpointRounding.AwayFromZero);
	}
}
