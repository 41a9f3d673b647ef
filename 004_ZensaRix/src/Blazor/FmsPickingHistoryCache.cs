using NorraRel.Farm.Contracts;
using NorraRel.Farm.Services;
using Talredex.Central;
using Yummy.Client.Performance;
using Yummy.Logging;
using Yummy.Picking;
using Yummy.Picking.Crunch;

namespace ZensaRix.Blazor;

/// <summary>
/// The Picking history tabs: a sync reads the picking sessions of each day of a range, and each
/// session's pickers, through the loaded farm's picking session web query and holds them for the
/// organisation while the program runs. Status, rankings, trends and unit details are worked out
/// from what is held. The score, regression and operational dashboard reports are not worked out
/// here and answer as the Farm module's placeholder does.
/// </summary>
public sealed class FmsPickingHistoryCache(FmsBlazorHostState hostState, ILoggerFacade logger) : IPickingHistoryCache
{
    /// <summary>Days of a picker's own rolling average, and of the recent average in rankings.</summary>
    private const int RecentDays = 7;

    private readonly object gate = new();
    private readonly Dictionary<string, History> histories = [];
    private readonly NotImplementedPickingHistoryCache noSource = new();

    private sealed class History
    {
        public Dictionary<DateOnly, List<PickSession>> Days { get; } = [];
        /// <summary>Each session's pickers, by the session key 011's cruncher caches under.</summary>
        public Dictionary<string, List<PerfPicker>> Pickers { get; } = [];
        public HashSet<string> Failed { get; } = [];
        public DateTimeOffset? LastSyncedAt { get; set; }
        public bool IsSyncRunning { get; set; }
    }

    /// <summary>One picker's kilos and hours in one session.</summary>
    private sealed record PickerSession(DateOnly WorkDate, string SessionKey, int EmployeeId, string EmployeeName, string EmployerName, decimal Kgs, decimal Hours)
    {
        public decimal KgsPerHour => Hours == 0 ? 0 : Kgs / Hours;
    }

    public Task<PickingHistoryCacheStatus> GetStatusAsync(OrgSumm organisation, DateOnly startDate, DateOnly endDate, CancellationToken cancellationToken = default)
    {
        if (hostState.Runtime.ApiClient is null)
            return Task.FromResult(new PickingHistoryCacheStatus(false, "No farm is open.", startDate, endDate, 0, 0, 0, 0, null));
        lock (gate)
        {
            var history = Get(organisation);
            var keys = SessionsIn(history, startDate, endDate).Select(s => Key(organisation, s)).ToList();
            var withPickers = keys.Count(history.Pickers.ContainsKey);
            var failed = keys.Count(history.Failed.Contains);
            var message = history.IsSyncRunning ? $"Syncing: {withPickers} of {keys.Count} sessions held with their pickers."
                : keys.Count == 0 ? "No Picking history is held for this range yet; Start Sync reads it."
                : $"{withPickers} of {keys.Count} sessions held with their pickers.";
            return Task.FromResult(new PickingHistoryCacheStatus(true, message, startDate, endDate, keys.Count, keys.Count, withPickers, failed, history.LastSyncedAt, history.IsSyncRunning));
        }
    }

    /// <summary>
    /// Days after today are never read; today and yesterday only when the options include them.
    /// A day already held is read again only with ForceRefresh, and a session's pickers only when
    /// not yet held or with RedownloadPerfPickerValues. A failed day stops the sync with its
    /// message; a failed session is counted and the sync goes on.
    /// </summary>
    public async Task StartSyncAsync(OrgSumm organisation, DateOnly startDate, DateOnly endDate, PickingHistorySyncOptions options, CancellationToken cancellationToken = default)
    {
        if (hostState.Runtime.ApiClient is not { } apiClient) throw new InvalidOperationException("No farm is open.");
        var query = new PickSessionWebQuery(apiClient);
        History history;
        lock (gate)
        {
            history = Get(organisation);
            if (history.IsSyncRunning) return;
            history.IsSyncRunning = true;
        }
        try
        {
            var today = DateOnly.FromDateTime(DateTime.Today);
            for (var day = startDate; day <= endDate && day <= today; day = day.AddDays(1))
            {
                if ((day == today && !options.IncludeToday) || (day == today.AddDays(-1) && !options.IncludeYesterday)) continue;
                lock (gate) if (history.Days.ContainsKey(day) && !options.ForceRefresh) continue;
                cancellationToken.ThrowIfCancellationRequested();
                var result = await query.GetSessionsAsync(day.ToDateTime(TimeOnly.MinValue));
                if (!result.Success) throw new InvalidOperationException($"Picking sessions of {day:yyyy-MM-dd}: {result.Message}");
                lock (gate) history.Days[day] = [.. result.Result!.OfType<PickSession>()];
            }

            if (!options.IncludePerfSessions) return;
            List<PickSession> sessions;
            lock (gate) sessions = SessionsIn(history, startDate, endDate).ToList();
            foreach (var session in sessions)
            {
                var key = Key(organisation, session);
                lock (gate) if (history.Pickers.ContainsKey(key) && !options.RedownloadPerfPickerValues) continue;
                cancellationToken.ThrowIfCancellationRequested();
                var result = await query.GetSessionDataAsync(session.GetVars());
                lock (gate)
                {
                    if (result.Success)
                    {
                        var pickers = result.Result!.OfType<PerfPicker>().ToList();
                        foreach (var picker in pickers) picker.SetSession(session);
                        history.Pickers[key] = pickers;
                        history.Failed.Remove(key);
                    }
                    else
                    {
                        history.Failed.Add(key);
                        logger.Info("FMS picking history: pickers of {0} not read: {1}", key, result.Message);
                    }
                }
            }
        }
        finally
        {
            lock (gate)
            {
                history.IsSyncRunning = false;
                history.LastSyncedAt = DateTimeOffset.Now;
            }
        }
    }

    /// <summary>
    /// One row a picker, fastest first: the average is kilos over hours of the range; the recent
    /// average that of the range's last seven days; the trend the least-squares slope of the
    /// picker's daily rate (kg/h a day); the percentile the share of the other pickers with a lower
    /// average.
    /// </summary>
    public Task<IReadOnlyList<PickerRankingRow>> GetPickerRankingsAsync(OrgSumm organisation, PickingHistoryReportFilter filter, CancellationToken cancellationToken = default)
    {
        var rows = PickerSessions(organisation, filter).Where(p => Wanted(filter, p)).GroupBy(p => p.EmployeeId).ToList();
        var averages = rows.Select(g => Rate(g)).ToList();
        var recentStart = filter.EndDate.AddDays(1 - RecentDays);
        IReadOnlyList<PickerRankingRow> rankings =
        [
            .. rows.Select(g =>
            {
                var average = Rate(g);
                var recent = g.Where(p => p.WorkDate >= recentStart).ToList();
                var slope = Slope(g.GroupBy(p => p.WorkDate).Select(d => ((decimal)d.Key.DayNumber, Rate(d))).ToList());
                decimal? percentile = averages.Count > 1 ? Math.Round((decimal)averages.Count(a => a < average) / (averages.Count - 1), 4) : null;
                var classification = slope switch { null => "Not enough data", > 0 => "Improving", < 0 => "Declining", _ => "Steady" };
                return new PickerRankingRow(g.Key, g.First().EmployeeName, g.Count(), Math.Round(average, 2),
                    recent.Count == 0 ? null : Math.Round(Rate(recent), 2), slope is null ? null : Math.Round(slope.Value, 4), percentile, classification);
            })
            .OrderByDescending(r => r.AverageKgsPerHour).ThenBy(r => r.EmployeeName)
        ];
        return Task.FromResult(rankings);
    }

    /// <summary>
    /// One point a picker and day. The session statistics are those of every picker in the
    /// sessions the picker worked that day (the average weighted by hours, as 011's session
    /// cruncher weighs it); the day's average and percentiles are those of every picker that day.
    /// </summary>
    public Task<IReadOnlyList<PickerTrendPoint>> GetPickerTrendsAsync(OrgSumm organisation, PickingHistoryReportFilter filter, CancellationToken cancellationToken = default)
    {
        var all = PickerSessions(organisation, filter).ToList();
        var bySession = all.ToLookup(p => p.SessionKey);
        var byDay = all.ToLookup(p => p.WorkDate);
        IReadOnlyList<PickerTrendPoint> points =
        [
            .. all.Where(p => Wanted(filter, p)).GroupBy(p => (p.EmployeeId, p.WorkDate)).Select(g =>
            {
                var session = g.Select(p => p.SessionKey).Distinct().SelectMany(k => bySession[k]).ToList();
                var sessionRates = session.Select(p => p.KgsPerHour).Order().ToList();
                var sessionAverage = Rate(session);
                var sd = (decimal)Math.Sqrt(sessionRates.Average(r => Math.Pow((double)(r - sessionAverage), 2)));
                var day = byDay[g.Key.WorkDate].ToList();
                var dayRates = day.Select(p => p.KgsPerHour).Order().ToList();
                var rolling = all.Where(p => p.EmployeeId == g.Key.EmployeeId && p.WorkDate <= g.Key.WorkDate && p.WorkDate > g.Key.WorkDate.AddDays(-RecentDays)).ToList();
                return new PickerTrendPoint(g.Key.WorkDate, g.Key.EmployeeId, g.First().EmployeeName, Round(Rate(g)),
                    Round(sessionAverage), sessionRates[0], sessionRates[^1], Round(Percentile(sessionRates, 0.25m)), Round(Percentile(sessionRates, 0.5m)),
                    Round(Percentile(sessionRates, 0.75m)), Round(sd), Round(Rate(rolling)),
                    Round(Rate(day)), Round(Percentile(dayRates, 0.1m)), Round(Percentile(dayRates, 0.25m)), Round(Percentile(dayRates, 0.75m)), Round(Percentile(dayRates, 0.9m)));
            })
            .OrderBy(p => p.EmployeeId).ThenBy(p => p.WorkDate)
        ];
        return Task.FromResult(points);
    }

    /// <summary>
    /// The pickers' pick events of the range, by day and unit detail, and in total.
    /// </summary>
    public Task<UnitDetailTrendSnapshot> GetUnitDetailTrendsAsync(OrgSumm organisation, PickingHistoryReportFilter filter, CancellationToken cancellationToken = default)
    {
        List<(DateOnly WorkDate, PickEventRecord Event)> events;
        lock (gate)
        {
            var history = Get(organisation);
            events = [.. from session in SessionsIn(history, filter.StartDate, filter.EndDate)
                         from picker in history.Pickers.GetValueOrDefault(Key(organisation, session)) ?? []
                         where Wanted(filter, picker.EmployeeId, picker.EmployerName)
                         from e in picker.Events
                         select (DateOnly.FromDateTime(session.WorkDate), e)];
        }
        var points = events.GroupBy(e => (e.WorkDate, e.Event.UnitName, e.Event.UnitDetail, e.Event.IsRubbish))
            .Select(g => new UnitDetailTrendPoint(g.Key.WorkDate, g.Key.UnitName, g.Key.UnitDetail, g.Key.IsRubbish,
                g.Sum(e => e.Event.KgsPicked), g.Sum(e => e.Event.OuterCount), g.Sum(e => e.Event.InnerCount), g.Count()))
            .OrderBy(p => p.WorkDate).ThenBy(p => p.UnitName).ThenBy(p => p.UnitDetail).ToList();
        var options = points.GroupBy(p => (p.UnitName, p.UnitDetail, p.IsRubbish))
            .Select(g => new UnitDetailOption(g.Key.UnitName, g.Key.UnitDetail, g.Key.IsRubbish, g.Sum(p => p.Kgs), g.Sum(p => p.OuterCount), g.Sum(p => p.InnerCount), g.Sum(p => p.RecordCount)))
            .ToList();
        return Task.FromResult(new UnitDetailTrendSnapshot(points, options));
    }

    public Task<PickerScoreSnapshot> GetPickerScoresAsync(OrgSumm organisation, PickingHistoryReportFilter filter, CancellationToken cancellationToken = default)
        => noSource.GetPickerScoresAsync(organisation, filter, cancellationToken);

    public Task<IReadOnlyList<PickerRegressionFactRow>> GetPickerRegressionFactsAsync(OrgSumm organisation, PickingHistoryReportFilter filter, CancellationToken cancellationToken = default)
        => noSource.GetPickerRegressionFactsAsync(organisation, filter, cancellationToken);

    public Task<PickerRegressionAnalysis> GetPickerRegressionAnalysisAsync(OrgSumm organisation, PickingHistoryReportFilter filter, CancellationToken cancellationToken = default)
        => noSource.GetPickerRegressionAnalysisAsync(organisation, filter, cancellationToken);

    public Task<FarmOperationalDashboard> GetFarmOperationalDashboardAsync(OrgSumm organisation, DateOnly startDate, DateOnly endDate, int? locationId = null, CancellationToken cancellationToken = default)
        => noSource.GetFarmOperationalDashboardAsync(organisation, startDate, endDate, locationId, cancellationToken);

    public Task<PickerRegressionModelRefreshResult> RefreshPickerRegressionModelAsync(OrgSumm organisation, DateOnly trainingStart, DateOnly trainingEnd, CancellationToken cancellationToken = default)
        => noSource.RefreshPickerRegressionModelAsync(organisation, trainingStart, trainingEnd, cancellationToken);

    private History Get(OrgSumm organisation)
    {
        if (!histories.TryGetValue(organisation.Code, out var history))
            histories[organisation.Code] = history = new History();
        return history;
    }

    private static IEnumerable<PickSession> SessionsIn(History history, DateOnly startDate, DateOnly endDate)
        => history.Days.Where(d => d.Key >= startDate && d.Key <= endDate).OrderBy(d => d.Key).SelectMany(d => d.Value);

    private static string Key(OrgSumm organisation, PickSession session) => PickSessionCrunchResult.GetKey(organisation.Code, session.GetVars());

    /// <summary>The held pickers of the range with hours worked, every picker whatever the filter names.</summary>
    private List<PickerSession> PickerSessions(OrgSumm organisation, PickingHistoryReportFilter filter)
    {
        lock (gate)
        {
            var history = Get(organisation);
            return [.. from session in SessionsIn(history, filter.StartDate, filter.EndDate)
                       let key = Key(organisation, session)
                       from picker in history.Pickers.GetValueOrDefault(key) ?? []
                       where picker.HoursWorked > 0
                       select new PickerSession(DateOnly.FromDateTime(session.WorkDate), key, picker.EmployeeId, picker.EmployeeName, picker.EmployerName, picker.Kgs, (decimal)picker.HoursWorked)];
        }
    }

    private static bool Wanted(PickingHistoryReportFilter filter, PickerSession picker) => Wanted(filter, picker.EmployeeId, picker.EmployerName);

    /// <summary>No employee ids or contractor name in the filter means every picker.</summary>
    private static bool Wanted(PickingHistoryReportFilter filter, int employeeId, string employerName)
        => (filter.EmployeeIds.Count == 0 || filter.EmployeeIds.Contains(employeeId))
           && (string.IsNullOrEmpty(filter.ContractorName) || string.Equals(filter.ContractorName, employerName, StringComparison.OrdinalIgnoreCase));

    /// <summary>Kilos over hours, so a long day weighs more than a short one; zero without hours.</summary>
    private static decimal Rate(IEnumerable<PickerSession> pickers)
    {
        var hours = pickers.Sum(p => p.Hours);
        return hours == 0 ? 0 : pickers.Sum(p => p.Kgs) / hours;
    }

    private static decimal Round(decimal value) => Math.Round(value, 2);

    /// <summary>Linear between the two nearest of the sorted values.</summary>
    private static decimal Percentile(IReadOnlyList<decimal> sorted, decimal fraction)
    {
        var position = fraction * (sorted.Count - 1);
        var lower = (int)Math.Floor(position);
        var upper = Math.Min(lower + 1, sorted.Count - 1);
        return sorted[lower] + (sorted[upper] - sorted[lower]) * (position - lower);
    }

    /// <summary>Least-squares slope of y on x; null with fewer than two distinct x.</summary>
    private static decimal? Slope(IReadOnlyList<(decimal X, decimal Y)> points)
    {
        if (points.Select(p => p.X).Distinct().Count() < 2) return null;
        var meanX = points.Average(p => p.X);
        var meanY = points.Average(p => p.Y);
        return points.Sum(p => (p.X - meanX) * (p.Y - meanY)) / points.Sum(p => (p.X - meanX) * (p.X - meanX));
    }
}
