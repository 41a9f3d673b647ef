/*
 * Turns a worker's session into a WorkerSessionPayOutcome made of pay lines, by one of two paths.
 * FromPerformance estimates base pay from performance data: one hourly or minimum-floor line, or
 * one piece-rate line per work unit with the hours shared among the units. FromGeneratedPayItems
 * groups pay items that were already generated into one outcome per worker/session identity and
 * classifies each item by its payslip type. Both paths attach hours evidence and validate each
 * outcome before returning it.
 */
namespace Yummy.Payroll.LabourCosts;

using Yummy.Performance;

/// <summary>
/// Creates draft worker/session outcomes from the same worker-perf observation used by
/// Business Central. This type is deliberately not TalreDex/BC-runtime specific, so
/// performance replay proofs and Junos can evaluate the outcome without a BC install.
/// </summary>
public static class WorkerSessionPayOutcomeProjector
{
    /// <summary>
    /// The worker must be attached to a session. The session's stats supply the session, work date,
    /// activity and location for the identity, and a missing session throws
    /// InvalidOperationException.
    /// </summary>
    public static WorkerSessionPayOutcome FromPerformance(
        string sourceOrgCode,
        PerfWorkerPay worker,
        string calculationVersion,
        DateTimeOffset observedAt)
    {
        ArgumentNullException.ThrowIfNull(worker);
        var perfWorker = worker.Perf;
        var stats = perfWorker.GetSession()
            ?? throw new InvalidOperationException("A PerfWorkerPay must be attached to a session before it can produce a pay outcome.");
        var identity = new WorkerSessionPayIdentity(
            sourceOrgCode,
            perfWorker.ContractorId,
            perfWorker.EmployeeId,
            stats.SessionId,
            stats.WorkDate.Date,
            stats.ActivityId,
            stats.LocationId);

        var lines = new List<WorkerSessionPayLine>();
        var hours = RoundHours((decimal)perfWorker.HoursWorked);

        // The branches are tested in order: an hourly-paid worker gets an hourly line even if
        // IsFloored is set. Hourly and floor lines both use the rounded hours as quantity and as
        // hours, so 7.5 hours at 30.00 gives 225.00.
        if (perfWorker.IsPaidHourly)
        {
            lines.Add(CreateLine(identity, WorkerSessionPayLayer.BaseSessionPay, WorkerSessionPayKind.Hourly,
                PayslipItemTypes.HourlyWage, "Hourly Wage", "Session paid hourly",
                "hour", null, hours, perfWorker.PayRateHourly, hours,
                "hours x employee hourly rate"));
        }
        else if (worker.IsFloored)
        {
            lines.Add(CreateLine(identity, WorkerSessionPayLayer.BaseSessionPay, WorkerSessionPayKind.MinimumFloor,
                PayslipItemTypes.PieceRateMinFloor, "Piecework Minimum Floor", "Piece-rate earnings replaced by hourly minimum floor",
                "hour", null, hours, perfWorker.PayRateHourly, hours,
                "hours x employee hourly floor rate"));
        }
        else
        {
            // A null WorkUnits list counts as empty, which throws.
            var units = perfWorker.WorkUnits ?? [];
            if (units.Length == 0) throw new InvalidOperationException("A piece-rate worker/session outcome requires at least one payable unit.");
            var totalPayableQuantity = units.Sum(a => a.PayableQty);
            foreach (var unit in units)
            {
                // Hours are shared in proportion to payable quantity, so 8 hours over units of 30
                // and 10 gives 6 and 2. When every quantity is zero the hours are split evenly: 10
                // hours over 3 units gives 3.3333 each, so the rounded shares can miss the session
                // total.
                var allocatedHours = totalPayableQuantity == 0m
                    ? RoundHours(hours / units.Length)
                    : RoundHours(hours * unit.PayableQty / totalPayableQuantity);
                lines.Add(CreateLine(identity, WorkerSessionPayLayer.BaseSessionPay,
                    WorkerSessionPayKind.PieceRateUnit, PayslipItemTypes.PieceRateWage,
                    "Piecework Wage", unit.GetUnitNameVariantString(), unit.UnitName, unit.PayableVariantName,
                    unit.PayableQty, unit.Rate, allocatedHours,
                    "payable unit quantity x personalised unit rate"));
            }
        }

        // The same hours evidence goes into the outcome and into the payable policy check, so both
        // rest on one set of figures.
        var sourceHours = WorkerSessionHoursEvidenceProjector.FromPerformance(perfWorker);
        var outcome = new WorkerSessionPayOutcome(identity, WorkerSessionPayCalculationStage.PerformanceEstimate,
            calculationVersion, observedAt, worker.IsFloored, lines.ToArray(),
            sourceHours, WorkerSessionPayablePolicy.Evaluate(perfWorker, sourceHours));
        outcome.Validate();
        return outcome;
    }

    /// <summary>
    /// Groups generated pay items by worker/session identity into payroll-ready outcomes.
    /// </summary>
    public static IReadOnlyList<WorkerSessionPayOutcome> FromGeneratedPayItems(
        string sourceOrgCode,
        IEnumerable<PayItem> payItems,
        string calculationVersion,
        DateTimeOffset observedAt)
    {
        ArgumentNullException.ThrowIfNull(payItems);
        // Items share an outcome only when their identities compare equal. A missing WorkDate
        // becomes default(DateTime).
        return [.. payItems.ToArray().GroupBy(a => new WorkerSessionPayIdentity(
            sourceOrgCode, a.ContractorId, a.EmployeeId, a.SessionId, a.WorkDate?.Date ?? default, a.ActivityId, a.LocationId))
            .Select(group =>
            {
                var lines = group.Select(item => FromGeneratedPayItem(group.Key, item)).ToArray();
                // The floor flag is true if any line is a minimum floor, false if any line is a
                // piece-rate unit, and null otherwise, for example when there are only hourly or
                // adjustment lines.
                bool? floor = lines.Any(a => a.Kind == WorkerSessionPayKind.MinimumFloor) ? true :
                    lines.Any(a => a.Kind == WorkerSessionPayKind.PieceRateUnit) ? false : null;
                var outcome = new WorkerSessionPayOutcome(group.Key, WorkerSessionPayCalculationStage.PayrollReady,
                    calculationVersion, observedAt, floor, lines,
                    WorkerSessionHoursEvidenceProjector.FromGeneratedLines(lines), null);
                outcome.Validate();
                return outcome;
            })];
    }

    private static WorkerSessionPayLine FromGeneratedPayItem(WorkerSessionPayIdentity identity, PayItem item)
    {
        var (layer, kind) = Classify((PayslipItemTypes)item.PayItemTypeId);
        // The amount is recomputed as quantity times rate when both are present; otherwise the
        // source Amount is used. The difference records the source's rounding: 3.333 x 25 = 83.325
        // against a source 83.33 leaves 0.005.
        var calculatedAmount = item.Quantity.HasValue && item.Rate.HasValue ? item.Quantity.Value * item.Rate.Value : item.Amount;
        return new WorkerSessionPayLine(identity, layer, kind, item.PayItemTypeId,
            ((PayslipItemTypes)item.PayItemTypeId).ToString(), item.Description, item.UnitName, item.UnitMeasure,
            item.Quantity, item.Rate, calculatedAmount, item.Amount, item.Amount - calculatedAmount,
            item.HoursWorked, item.Quantity.HasValue && item.Rate.HasValue
                ? "source quantity x source rate, followed by source rounding" : "source supplied amount");
    }

    /// <summary>
    /// Named types are matched first, and the default branch places all other types by range.
    /// </summary>
    private static (WorkerSessionPayLayer Layer, WorkerSessionPayKind Kind) Classify(PayslipItemTypes type)
    {
        switch (type)
        {
            case PayslipItemTypes.HourlyWage: return (WorkerSessionPayLayer.BaseSessionPay, WorkerSessionPayKind.Hourly);
            case PayslipItemTypes.PieceRateWage: return (WorkerSessionPayLayer.BaseSessionPay, WorkerSessionPayKind.PieceRateUnit);
            case PayslipItemTypes.PieceRateMinFloor: return (WorkerSessionPayLayer.BaseSessionPay, WorkerSessionPayKind.MinimumFloor);
            case PayslipItemTypes.PublicHoliday:
            case PayslipItemTypes.AfternoonShift:
            case PayslipItemTypes.NightShift: return (WorkerSessionPayLayer.AwardAdjustment, WorkerSessionPayKind.Shift);
            case PayslipItemTypes.OvertimeWage:
            case PayslipItemTypes.ToilOvertimeCashout:
            case PayslipItemTypes.OvertimeSuperable: return (WorkerSessionPayLayer.AwardAdjustment, WorkerSessionPayKind.Overtime);
            case PayslipItemTypes.ToilAccrued:
            case PayslipItemTypes.FlexTime:
            case PayslipItemTypes.ToilOte: return (WorkerSessionPayLayer.AwardAdjustment, WorkerSessionPayKind.ToilOrFlex);
            case PayslipItemTypes.Tax: return (WorkerSessionPayLayer.PayrollOnly, WorkerSessionPayKind.Tax);
            case PayslipItemTypes.SuperGuarantee:
            case PayslipItemTypes.SuperSalarySacrifice:
            case PayslipItemTypes.SuperEmployerContribution: return (WorkerSessionPayLayer.PayrollOnly, WorkerSessionPayKind.Super);
            default:
                // The deduction range is tested before the MaxGross bound, so a type in that range
                // is always a deduction. Other types up to MaxGross are earnings, and the rest are
                // payroll-only.
                if (type is >= PayslipItemTypes.Deduction and <= PayslipItemTypes.DeductionUserMax) return (WorkerSessionPayLayer.PayrollOnly, WorkerSessionPayKind.Deduction);
                if (type <= PayslipItemTypes.MaxGross) return (WorkerSessionPayLayer.AwardAdjustment, WorkerSessionPayKind.OtherEarning);
                return (WorkerSessionPayLayer.PayrollOnly, WorkerSessionPayKind.OtherPayroll);
        }
    }

    private static WorkerSessionPayLine CreateLine(WorkerSessionPayIdentity identity,
        WorkerSessionPayLayer layer, WorkerSessionPayKind kind, PayslipItemTypes type, string typeName,
        string description, string unitName, string unitMeasure, decimal? quantity, decimal? rate,
        decimal? hours, string rule)
    {
        // A missing quantity or rate counts as zero. The unrounded product is kept beside the
        // rounded amount, so 12.345 becomes 12.35 with a 0.005 difference.
        var calculated = (quantity ?? 0m) * (rate ?? 0m);
        var rounded = RoundMoney(calculated);
        return new WorkerSessionPayLine(identity, layer, kind, (int)type, typeName, description, unitName, unitMeasure,
            quantity, rate, calculated, rounded, rounded - calculated, hours, rule);
    }

    /// <summary>
    /// AwayFromZero rounds exact halves outward: 2.345 becomes 2.35, and 1.23455 hours become
    /// 1.2346.
    /// </summary>
    private static decimal RoundMoney(decimal amount) => Math.Round(amount, 2, MidpointRounding.AwayFromZero);
    private static decimal RoundHours(decimal hours) => Math.Round(hours, 4, MidpointRounding.AwayFromZero);
}
