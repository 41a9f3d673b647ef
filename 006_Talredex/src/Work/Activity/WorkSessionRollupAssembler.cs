/*
 * Combines the contributions of the given workers into one session rollup. The input is copied to
 * an array once, so every count, sum and the quality check read the same workers. Clocked, worked
 * and lunch hours are summed. Payment modes are merged with Unknown removed. Payable outputs that
 * share a key are merged into one line each. The overall quality is then picked from the workers'
 * time qualities by a fixed precedence.
 */
using Talredex.Work.Performance;
using Talredex.Work.Sessions;
using Talredex.Work.Time;

namespace Talredex.Work.Activity;

public static class WorkSessionRollupAssembler
{
    public static WorkSessionRollup FromAccessibleContributions(
        IEnumerable<WorkSessionWorker> workers)
    {
        // Copying to an array once keeps a lazy or one-pass input from being enumerated again by
        // each aggregate below.
        WorkSessionWorker[] accessibleWorkers = workers.ToArray();
        WorkTimeQuality[] qualities = accessibleWorkers
            .Select(static worker => worker.WorkTime.Quality)
            .ToArray();
        WorkSessionOutputRollup[] payableOutputs = accessibleWorkers
            .SelectMany(static worker => worker.Performance.PayableOutputs)
            .GroupBy(static output => output.Key)
            .Select(static group =>
            {
                // Unit and measure names come from the first output in each key group; the other
                // outputs in the group are not compared against it.
                WorkPayableOutput representative = group.First();
                // A piecework total is kept only when every output in the group has a value. For
                // example, values 5 and null give null with the complete flag false, not a partial
                // total of 5.
                bool hasCompletePieceworkValue = group.All(
                    static output => output.PieceworkValue.HasValue);
                WorkSessionOutputRollup output = new()
                {
                    Key = group.Key,
                    UnitName = representative.UnitName,
                    MeasureName = representative.MeasureName,
                };
                output.Quantity = group.Sum(static output => output.Quantity);
                output.PieceworkValue = hasCompletePieceworkValue
                    ? group.Sum(static output => output.PieceworkValue!.Value)
                    : null;
                output.IsPieceworkValueComplete = hasCompletePieceworkValue;
                return output;
            })
            .OrderBy(static output => output.UnitName, StringComparer.OrdinalIgnoreCase)
            .ThenBy(static output => output.MeasureName, StringComparer.OrdinalIgnoreCase)
            .ToArray();

        // IsEstimated and Quality are separate results. For [Estimated, Questionable], IsEstimated
        // is true but Quality is Questionable.
        return new WorkSessionRollup
        {
            Coverage = WorkSessionRollupCoverage.AccessibleContributions,
            ParticipantCount = accessibleWorkers.Length,
            PaymentModes = accessibleWorkers
                .SelectMany(static worker => worker.WorkTime.PaymentModes)
                .Where(static mode => mode != WorkPaymentMode.Unknown)
                .Distinct()
                .OrderBy(static mode => mode)
                .ToArray(),
            Time = new WorkSessionTimeRollup
            {
                HoursClocked = accessibleWorkers.Sum(static worker => worker.WorkTime.HoursClocked),
                HoursWorked = accessibleWorkers.Sum(static worker => worker.WorkTime.HoursWorked),
                LunchHours = accessibleWorkers.Sum(static worker => worker.WorkTime.LunchHours),
                OpenParticipantCount = accessibleWorkers.Count(static worker =>
                    worker.WorkTime.State == WorkTimeState.Open),
                QuestionableParticipantCount = accessibleWorkers.Count(static worker =>
                    worker.WorkTime.Quality == WorkTimeQuality.Questionable),
                IsEstimated = qualities.Any(static quality => quality == WorkTimeQuality.Estimated),
            },
            HasPayableOutputTotals = true,
            PayableOutputs = payableOutputs,
            Quality = RollupQuality(qualities),
        };
    }

    private static WorkSessionRollupQuality RollupQuality(WorkTimeQuality[] qualities)
    {
        // Any Questionable wins first. Next, no workers or any Unknown gives Unknown. Then any
        // Estimated gives Estimated. Otherwise the result is Reliable. For example, [Estimated,
        // Unknown] gives Unknown.
        return qualities.Any(static quality => quality == WorkTimeQuality.Questionable)
            ? WorkSessionRollupQuality.Questionable
            : qualities.Length == 0 || qualities.Any(static quality => quality == WorkTimeQuality.Unknown)
                ? WorkSessionRollupQuality.Unknown
                : qualities.Any(static quality => quality == WorkTimeQuality.Estimated)
                    ? WorkSessionRollupQuality.Estimated
                    : WorkSessionRollupQuality.Reliable;
    }
}
