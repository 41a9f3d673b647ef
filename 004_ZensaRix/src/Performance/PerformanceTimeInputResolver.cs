/*
 * Chooses the start or finish time used as input to the piece-rate calculation, tolerating
 * malformed session and record data. A declared time on the session wins outright. Otherwise, for
 * the sources that read records, candidate times are gathered from every record and reduced by
 * MiniPieceRateCalculatorViewModel.Aggregate. Reads that throw one of the listed data exceptions
 * are skipped and reported through ignoredBadData instead of failing the resolution.
 */
using Yummy.App;
using Yummy.Performance;

namespace ZensaRix.Performance;

internal static class PerformanceTimeInputResolver
{
    public static DateTime? Resolve(
        ISessionStats? session,
        IEnumerable<PerfWorkerPay> records,
        MiniPieceRateTimeSource source,
        MiniPieceRateTimeAggregation aggregation,
        bool start,
        out bool ignoredBadData)
    {
        ignoredBadData = false;
        // Without a session there is nothing to resolve, and the flag stays false.
        if (session is null)
            return null;

        try
        {
            var explicitTime = start ? session.DeclaredStartTime : session.DeclaredFinishTime;
            if (explicitTime is not null)
                return explicitTime.Value.DateTime;
        }
        catch (Exception ex) when (IsBadDataException(ex))
        {
            ignoredBadData = true;
        }

        // Manual and DeclaredSession rely only on the declared time, so reaching this point with
        // either of them means there is no time to use.
        if (source is MiniPieceRateTimeSource.Manual or MiniPieceRateTimeSource.DeclaredSession)
            return null;

        var values = new List<DateTime>();
        // A null record collection is treated as empty. An exception while reading one record
        // stops only that record, and values gathered before it are kept.
        foreach (var record in records ?? Array.Empty<PerfWorkerPay>())
        {
            try
            {
                // WorkerTimes gives at most one time per record; PerformanceEvents gives every
                // event time, which the aggregation then reduces.
                if (source == MiniPieceRateTimeSource.WorkerTimes)
                {
                    var selected = start ? record?.Perf?.GetStartTime() : record?.Perf?.GetFinishTime();
                    if (selected is not null)
                        values.Add(selected.Value);
                }
                else if (source == MiniPieceRateTimeSource.PerformanceEvents)
                {
                    values.AddRange(record?.Perf?.GetEvents()?
                        .Where(perfEvent => perfEvent is not null)
                        .Select(perfEvent => perfEvent.RecordedAt) ?? Array.Empty<DateTime>());
                }
            }
            catch (Exception ex) when (IsBadDataException(ex))
            {
                ignoredBadData = true;
            }
        }

        return MiniPieceRateCalculatorViewModel.Aggregate(values, aggregation);
    }

    /// <summary>
    /// Any exception type not in this list propagates out of Resolve.
    /// </summary>
    private static bool IsBadDataException(Exception ex) =>
        ex is ArithmeticException
          or ArgumentException
          or InvalidOperationException
          or NullReferenceException
          or IndexOutOfRangeException
          or FormatException
          or KeyNotFoundException;
}
