/*
 * Turns daily per-worker timesheet facts into an absence dashboard. A cohort is a contractor plus
 * a source org and a region. The code finds the days each cohort clearly worked, decides which
 * workers are regular members of its team, and flags regulars with no timesheet row on the target
 * date. Analyze runs in one pass: it filters facts to the window, counts primary-activity workers
 * per cohort-day to find strong ON days, derives team-size baselines, classifies core and forming
 * workers, then builds scored rows, cohort summaries and two trend lists. Mutes remove cohorts
 * from rows, forming workers and trends but only flag them in summaries, while suppressions remove
 * single workers. ApplyEntitlementRisk is a separate later step that rescores rows using leave and
 * TOIL balances.
 */
namespace Yummy.Dashboard;

/// <summary>
/// Holds no state: every lookup is built inside Analyze and passed to the helpers as arguments.
/// </summary>
public static class AwolAnalyzer
{
    /// <summary>
    /// Builds the whole dashboard for workDate from facts dated windowStart to windowEnd. The
    /// lookups are built in a fixed order because each depends on earlier ones: strong ON days need
    /// primary counts, baselines and core status need strong days, and rows need core status.
    /// Throws ArgumentException when windowEnd precedes windowStart. Null collections act as empty,
    /// and null options fall back to built-in defaults. Facts outside the window are ignored, so if
    /// workDate lies outside it, workDate is never a strong day and no rows result.
    /// </summary>
    public static AwolDashboardSummaryPayload Analyze(
        DateOnly workDate,
        DateOnly windowStart,
        DateOnly windowEnd,
        IEnumerable<AwolDailyWorkerActivityFact> facts,
        IEnumerable<int>? mutedContractorIds = null,
        IEnumerable<AwolSuppressedWorker>? suppressedWorkers = null,
        AwolAnalysisOptions? options = null,
        IEnumerable<AwolMutedContractor>? mutedContractors = null)
    {
        if (windowEnd < windowStart)
            throw new ArgumentException("Window end must be on or after window start.", nameof(windowEnd));

        // Defaults used when the caller passes no options; the values are positional, in the order
        // of the AwolAnalysisOptions constructor.
        options ??= new AwolAnalysisOptions(3, 3, 0.60m, 5, 0.75m, 0.45m, 3, 5);

        // Explicit ids and rules scoped to neither source nor region go into one contractor-wide
        // id set; scoped rules are kept as a list and matched per cohort by IsCohortMuted.
        var muted = new HashSet<int>(mutedContractorIds ?? []);
        var mutedCohorts = new List<AwolMutedContractor>();
        foreach (var rule in mutedContractors ?? [])
        {
            if (!rule.IsSourceScoped && !rule.IsRegionScoped)
                muted.Add(rule.ContractorId);
            else
                mutedCohorts.Add(rule);
        }
        // Suppression keys on the (contractor, employee) pair only, so one entry hides that worker
        // in every source and region of the contractor.
        var suppressed = suppressedWorkers?.Select(item => (item.ContractorId, item.EmployeeId)).ToHashSet() ?? [];
        // Only facts inside the inclusive window that carry a timesheet are kept; a fact without a
        // timesheet neither makes a day strong nor marks the worker present.
        var normalizedFacts = facts
            .Where(item => item.WorkDate >= windowStart && item.WorkDate <= windowEnd)
            .Where(item => item.HasTimesheet)
            .ToArray();

        // One profile per worker-cohort. It is the latest fact in the window, with ties on the
        // same date broken by worker name, and it supplies the names, codes, location and
        // entitlement flags on output rows.
        var workerProfiles = normalizedFacts
            .GroupBy(ToWorkerCohortKey)
            .ToDictionary(group => group.Key, group => group.OrderByDescending(item => item.WorkDate).ThenBy(item => item.WorkerName).First());

        // Facts grouped per cohort and day feed only the primary-worker counts below.
        var factsByCohortDay = normalizedFacts
            .GroupBy(item => (Cohort: ToCohortKey(item), Day: item.WorkDate))
            .ToDictionary(group => group.Key, group => group.ToArray());

        // Counts distinct employees with primary activity per cohort-day. For example, two facts
        // for employee A (only one with primary activity) plus one fact for B without it give 1.
        var primaryWorkerCounts = factsByCohortDay
            .ToDictionary(pair => pair.Key, pair => CountPrimaryWorkers(pair.Value));

        // A cohort-day is a strong ON day when its primary count reaches the threshold; attendance
        // expectations are measured only against these days.
        var strongOnDays = primaryWorkerCounts
            .Where(pair => pair.Value >= options.StrongOnDayPrimaryWorkerThreshold)
            .Select(pair => pair.Key)
            .ToHashSet();

        // Per cohort, strong days sorted ascending. A cohort with no strong day has no entry,
        // which callers handle with GetValueOrDefault or TryGetValue.
        var strongOnDaysByCohort = strongOnDays
            .GroupBy(day => day.Cohort)
            .ToDictionary(group => group.Key, group => group.Select(day => day.Day).OrderBy(day => day).ToArray());

        // Baselines exist only for cohorts with at least one strong day; others fall back to
        // AwolContractorTeamSizeBaseline.Empty further down.
        var teamSizeBaselinesByCohort = strongOnDaysByCohort.ToDictionary(
            pair => pair.Key,
            pair => CalculateTeamSizeBaseline(
                pair.Key,
                pair.Value,
                primaryWorkerCounts,
                options));

        // Facts are narrowed to strong days of their own cohort before grouping, so a worker seen
        // only on weak days never becomes core; IsCoreTeamWorker then judges each group against
        // history before workDate.
        var coreTeamWorkers = normalizedFacts
            .Where(item => strongOnDays.Contains((ToCohortKey(item), item.WorkDate)))
            .GroupBy(ToWorkerCohortKey)
            .Where(group => IsCoreTeamWorker(group, strongOnDaysByCohort, workDate, options))
            .Select(group => group.Key)
            .ToHashSet();

        // Forming workers are the remaining strong-day workers who are neither core nor
        // suppressed; CreateFormingWorker returns null for those that do not qualify, and OfType
        // drops the nulls.
        var formingWorkers = normalizedFacts
            .Where(item => strongOnDays.Contains((ToCohortKey(item), item.WorkDate)))
            .GroupBy(ToWorkerCohortKey)
            .Where(group => !coreTeamWorkers.Contains(group.Key))
            .Where(group => !suppressed.Contains((group.Key.ContractorId, group.Key.EmployeeId)))
            .Select(group => CreateFormingWorker(
                group.Key,
                group,
                workerProfiles,
                strongOnDaysByCohort,
                muted,
                mutedCohorts,
                workDate,
                options))
            .OfType<AwolFormingWorkerRow>()
            .OrderBy(item => item.ContractorName)
            .ThenBy(item => item.SourceLabel)
            .ThenBy(item => item.WorkerName)
            .ToArray();

        // Presence is per worker-cohort, so a timesheet row in another cohort of the same
        // contractor does not count as present here.
        var workDatePresent = normalizedFacts
            .Where(item => item.WorkDate == workDate)
            .Select(ToWorkerCohortKey)
            .ToHashSet();

        // An AWOL row needs a core worker, a strong ON day for the cohort on workDate, no mute, no
        // suppression, and no timesheet fact for that worker-cohort on workDate.
        var rows = coreTeamWorkers
            .Where(worker => strongOnDays.Contains((worker.Cohort, workDate)))
            .Where(worker => !IsCohortMuted(worker.Cohort, muted, mutedCohorts))
            .Where(worker => !suppressed.Contains((worker.ContractorId, worker.EmployeeId)))
            .Where(worker => !workDatePresent.Contains(worker))
            .Select(worker =>
            {
                // The indexer cannot miss: every core worker key was grouped from the same
                // normalizedFacts that built workerProfiles.
                var profile = workerProfiles[worker];
                // Weeks run Monday to Sunday; see GetWeekStart.
                var currentWeekStart = GetWeekStart(workDate);
                var currentWeekEnd = currentWeekStart.AddDays(6);
                var cohortOnDays = strongOnDaysByCohort.GetValueOrDefault(worker.Cohort, []);
                // All window dates with a timesheet fact for this worker in this cohort, strong or
                // not; the counts below intersect it with the cohort's ON days.
                var workerSeenDays = normalizedFacts
                    .Where(item => SameWorkerCohort(item, worker))
                    .Select(item => item.WorkDate)
                    .ToHashSet();
                // The anchor is computed over every cohort strong day in the window, including
                // workDate and any later days. Today's miss can therefore extend a run of misses
                // to the stale gap and reset the anchor to null. The row then falls back to
                // workDate, giving workerOnDays of just workDate, with 0 seen and 1 missed.
                var firstSeenStrongOnDay = GetEffectiveFirstSeenStrongOnDay(workerSeenDays, cohortOnDays, options) ?? workDate;
                var workerOnDays = GetWorkerRowOnDays(firstSeenStrongOnDay, cohortOnDays, workDate);
                // Seen and missed counts split workerOnDays between them; missed includes workDate
                // whenever the anchor is on or before it, because the worker is absent on a strong
                // day.
                var seenOnDays = workerOnDays.Count(workerSeenDays.Contains);
                var missedOnDays = workerOnDays.Count(day => !workerSeenDays.Contains(day));
                // Latest day before workDate with any timesheet fact, strong day or not; null when
                // the worker has none earlier in the window.
                DateOnly? lastSeenDate = workerSeenDays
                    .Where(day => day < workDate)
                    .OrderByDescending(day => day)
                    .Cast<DateOnly?>()
                    .FirstOrDefault();
                // Misses on strong days in workDate's Monday-to-Sunday week, counting only days up
                // to workDate.
                var missedThisWeek = workerOnDays.Count(day =>
                    day >= currentWeekStart &&
                    day <= currentWeekEnd &&
                    day <= workDate &&
                    !workerSeenDays.Contains(day));
                // The row filter already requires workDate to be a strong day for this cohort, so
                // this count is at least the threshold.
                var primaryWorkerCount = primaryWorkerCounts.GetValueOrDefault((worker.Cohort, workDate));
                var teamSizeBaseline = teamSizeBaselinesByCohort.GetValueOrDefault(worker.Cohort)
                    ?? AwolContractorTeamSizeBaseline.Empty(worker.Cohort);
                var contractorOnDayStrength = CalculateOnDayStrength(primaryWorkerCount, teamSizeBaseline, options);
                // Scored with the empty entitlement context, which adds no points; leave and TOIL
                // risk are folded in later by ApplyEntitlementRisk.
                var actionability = CalculateActionability(
                    workDate,
                    seenOnDays,
                    missedOnDays,
                    workerOnDays.Length,
                    lastSeenDate,
                    missedThisWeek,
                    contractorOnDayStrength,
                    AwolEntitlementRiskContext.Empty);
                var reasonText = BuildReasonText(
                    workDate,
                    seenOnDays,
                    workerOnDays.Length,
                    missedOnDays,
                    lastSeenDate,
                    contractorOnDayStrength);

                // The attendance timeline starts at windowStart rather than at the anchor, so days
                // before the worker's effective first strong appearance show as not expected.
                return new AwolWorkerRow(
                    worker.ContractorId,
                    profile.ContractorName,
                    worker.EmployeeId,
                    profile.WorkerName,
                    profile.WorkerCode,
                    workDate,
                    seenOnDays,
                    missedOnDays,
                    lastSeenDate,
                    missedThisWeek)
                {
                    ActionabilityScore = actionability.Score,
                    ActionabilityBand = actionability.Band,
                    ContractorOnDayStrength = contractorOnDayStrength,
                    ReasonText = reasonText,
                    ActionabilitySignals = actionability.Signals,
                    EmploymentBasis = NormalizeEmploymentBasis(profile.EmploymentBasis),
                    ToilEnabled = profile.ToilEnabled,
                    FlexEnabled = profile.FlexEnabled,
                    SourceOrgCode = worker.SourceOrgCode,
                    CohortRegion = worker.CohortRegion,
                    SourceLabel = AwolSource.GetCohortLabel(worker.SourceOrgCode, worker.CohortRegion),
                    LocationId = profile.LocationId,
                    LocationName = profile.LocationName,
                    LocationRegion = profile.LocationRegion,
                    LocationOrgCode = profile.LocationOrgCode,
                    SessionOrgCode = profile.SessionOrgCode,
                    AttendanceTimeline = BuildAttendanceTimeline(
                        windowStart,
                        workDate,
                        firstSeenStrongOnDay,
                        workerSeenDays,
                        cohortOnDays.ToHashSet())
                };
            })
            .OrderByDescending(item => item.ActionabilityScore)
            .ThenBy(item => item.ContractorName)
            .ThenBy(item => item.SourceLabel)
            .ThenBy(item => item.WorkerName)
            .ToArray();

        // Summary cohorts are every cohort with a fact plus the cohorts of core workers, ordered
        // by name, label and id. ToArray fixes that order before the projection, which rescans
        // facts for each cohort.
        var contractorSummaries = normalizedFacts
            .Select(ToCohortKey)
            .Concat(coreTeamWorkers.Select(item => item.Cohort))
            .Distinct()
            .OrderBy(cohort => GetContractorName(cohort, normalizedFacts))
            .ThenBy(cohort => AwolSource.GetCohortLabel(cohort.SourceOrgCode, cohort.Region))
            .ThenBy(cohort => cohort.ContractorId)
            .ToArray()
            .Select(cohort =>
            {
                var contractorName = GetContractorName(cohort, normalizedFacts);
                var isOnDay = strongOnDays.Contains((cohort, workDate));
                // Counts all core team workers of the cohort, whether present today, suppressed or
                // not.
                var cohortOnDayCount = coreTeamWorkers.Count(item => item.Cohort == cohort);
                var onDayPrimaryWorkerCount = primaryWorkerCounts.GetValueOrDefault((cohort, workDate));
                var teamSizeBaseline = teamSizeBaselinesByCohort.GetValueOrDefault(cohort)
                    ?? AwolContractorTeamSizeBaseline.Empty(cohort);
                var onDayStrength = isOnDay ? CalculateOnDayStrength(onDayPrimaryWorkerCount, teamSizeBaseline, options) : "Off";
                // Distinct employees with any timesheet fact for the cohort on workDate, primary
                // activity or not, so this can exceed OnDayPrimaryWorkerCount.
                var coreWorkAreaCount = normalizedFacts
                    .Where(item => ToCohortKey(item) == cohort && item.WorkDate == workDate)
                    .Select(item => item.EmployeeId)
                    .Distinct()
                    .Count();
                // Rows are matched by contractor id plus AwolSource.SameSource and SameRegion
                // rather than by key equality, so AwolSource's comparison rules decide which rows
                // count toward each summary.
                var awolCount = rows.Count(item =>
                    item.ContractorId == cohort.ContractorId &&
                    AwolSource.SameSource(item.SourceOrgCode, cohort.SourceOrgCode) &&
                    AwolSource.SameRegion(item.CohortRegion, cohort.Region));

                // Muted cohorts are still summarised, only flagged as muted; the filter below
                // keeps cohorts that are on today or have AWOL rows.
                return new AwolContractorSummary(
                    cohort.ContractorId,
                    contractorName,
                    isOnDay,
                    IsCohortMuted(cohort, muted, mutedCohorts),
                    cohortOnDayCount,
                    coreWorkAreaCount,
                    awolCount)
                {
                    OnDayPrimaryWorkerCount = onDayPrimaryWorkerCount,
                    TypicalPrimaryWorkerCount = teamSizeBaseline.TypicalPrimaryWorkerCount,
                    MaxPrimaryWorkerCount = teamSizeBaseline.MaxPrimaryWorkerCount,
                    BaselineStrongOnDayCount = teamSizeBaseline.StrongOnDayCount,
                    HasReliableBaseline = teamSizeBaseline.HasReliableBaseline,
                    OnDayStrength = onDayStrength,
                    SourceOrgCode = cohort.SourceOrgCode,
                    CohortRegion = cohort.Region,
                    SourceLabel = AwolSource.GetCohortLabel(cohort.SourceOrgCode, cohort.Region)
                };
            })
            .Where(item => item.IsOnDay || item.AwolCount > 0)
            .ToArray();

        var contractorTrends = BuildContractorTrends(
            workDate,
            normalizedFacts,
            coreTeamWorkers,
            workerProfiles,
            strongOnDaysByCohort,
            primaryWorkerCounts,
            teamSizeBaselinesByCohort,
            muted,
            mutedCohorts,
            suppressed,
            options);

        var repeatWorkerTrends = BuildRepeatWorkerTrends(
            workDate,
            normalizedFacts,
            coreTeamWorkers,
            workerProfiles,
            strongOnDaysByCohort,
            muted,
            mutedCohorts,
            suppressed,
            options);

        // Header counts are rows shown, on-day cohorts that are not muted, and core workers across
        // all cohorts, including muted, suppressed and present ones.
        return new AwolDashboardSummaryPayload(
            workDate,
            windowStart,
            windowEnd,
            rows.Length,
            contractorSummaries.Count(item => item.IsOnDay && !item.IsMuted),
            coreTeamWorkers.Count,
            contractorSummaries,
            rows)
        {
            FormingWorkers = formingWorkers,
            ContractorTrends = contractorTrends,
            RepeatWorkerTrends = repeatWorkerTrends
        };
    }

    /// <summary>
    /// Folds leave and TOIL balances into an already built summary. Balances match per (contractor,
    /// employee); the first wins on duplicates, and rows without a balance come back unchanged.
    /// Scoring starts from the row's stored score and signals, adding on top of Analyze's result,
    /// and rows are re-sorted because scores changed. Only Rows are replaced; summaries and trend
    /// lists keep their earlier values.
    /// </summary>
    public static AwolDashboardSummaryPayload ApplyEntitlementRisk(
        AwolDashboardSummaryPayload summary,
        IEnumerable<AwolEmployeeEntitlementBalance> balances)
    {
        var balanceByWorker = balances
            .GroupBy(item => (item.ContractorId, item.EmployeeId))
            .ToDictionary(group => group.Key, group => group.First());

        var rows = summary.Rows
            .Select(row =>
            {
                if (!balanceByWorker.TryGetValue((row.ContractorId, row.EmployeeId), out var balance))
                    return row;

                // The row's EmploymentBasis, ToilEnabled and FlexEnabled are overwritten with the
                // balance's values, and a blank basis normalizes to C.
                var risk = new AwolEntitlementRiskContext(
                    NormalizeEmploymentBasis(balance.EmploymentBasis),
                    balance.ToilEnabled,
                    balance.FlexEnabled,
                    balance.ToilBalance);
                var actionability = ApplyEntitlementRiskToActionability(
                    row.ActionabilityScore,
                    row.ActionabilitySignals,
                    risk);

                return row with
                {
                    ActionabilityScore = actionability.Score,
                    ActionabilityBand = actionability.Band,
                    ActionabilitySignals = actionability.Signals,
                    EmploymentBasis = risk.EmploymentBasis,
                    ToilEnabled = risk.ToilEnabled,
                    FlexEnabled = risk.FlexEnabled,
                    AnnualLeaveBalance = balance.AnnualLeaveBalance,
                    PersonalLeaveBalance = balance.PersonalLeaveBalance,
                    ToilBalance = balance.ToilBalance
                };
            })
            .OrderByDescending(item => item.ActionabilityScore)
            .ThenBy(item => item.ContractorName)
            .ThenBy(item => item.SourceLabel)
            .ThenBy(item => item.WorkerName)
            .ToArray();

        return summary with { Rows = rows };
    }

    /// <summary>
    /// For each unmuted cohort, measures how often its core workers missed strong ON days up to
    /// workDate. Suppressed workers are left out, but workers present on workDate are included, so
    /// totals cover the whole team. Expected days use the same anchor rule as rows, and workers
    /// whose anchor is stale are skipped. Cohorts with no strong day on or before workDate are
    /// dropped. The rest sort by missed worker-days, then by repeat offenders.
    /// </summary>
    private static IReadOnlyList<AwolContractorTrendSummary> BuildContractorTrends(
        DateOnly workDate,
        IReadOnlyList<AwolDailyWorkerActivityFact> facts,
        ISet<AwolWorkerCohortKey> coreTeamWorkers,
        IReadOnlyDictionary<AwolWorkerCohortKey, AwolDailyWorkerActivityFact> workerProfiles,
        IReadOnlyDictionary<AwolCohortKey, DateOnly[]> strongOnDaysByCohort,
        IReadOnlyDictionary<(AwolCohortKey Cohort, DateOnly Day), int> primaryWorkerCounts,
        IReadOnlyDictionary<AwolCohortKey, AwolContractorTeamSizeBaseline> teamSizeBaselinesByCohort,
        ISet<int> mutedContractorIds,
        IReadOnlyList<AwolMutedContractor> mutedCohorts,
        ISet<(int ContractorId, int EmployeeId)> suppressedWorkers,
        AwolAnalysisOptions options)
    {
        return strongOnDaysByCohort
            .Where(pair => !IsCohortMuted(pair.Key, mutedContractorIds, mutedCohorts))
            .Select(pair =>
            {
                var cohort = pair.Key;
                // Days after workDate are cut first, so the anchors and counts below ignore the
                // rest of the window.
                var onDays = pair.Value
                    .Where(day => day <= workDate)
                    .OrderBy(day => day)
                    .ToArray();
                var cohortWorkers = coreTeamWorkers
                    .Where(item => item.Cohort == cohort)
                    .Where(item => !suppressedWorkers.Contains((item.ContractorId, item.EmployeeId)))
                    .ToArray();
                var awolWorkerDaysInWindow = 0;
                var workerRowDayCount = 0;
                var repeatAwolWorkerCount = 0;
                var minimumOnDayCount = 0;
                var teamSizeBaseline = teamSizeBaselinesByCohort.GetValueOrDefault(cohort)
                    ?? AwolContractorTeamSizeBaseline.Empty(cohort);
                // Counts strong days that rate only Minimum against the cohort's baseline.
                foreach (var day in onDays)
                {
                    var primaryWorkerCount = primaryWorkerCounts.GetValueOrDefault((cohort, day));
                    if (CalculateOnDayStrength(primaryWorkerCount, teamSizeBaseline, options) == "Minimum")
                        minimumOnDayCount++;
                }

                foreach (var worker in cohortWorkers)
                {
                    var workerSeenDays = facts
                        .Where(item => SameWorkerCohort(item, worker))
                        .Select(item => item.WorkDate)
                        .ToHashSet();
                    var firstSeenStrongOnDay = GetEffectiveFirstSeenStrongOnDay(workerSeenDays, onDays, options);
                    if (firstSeenStrongOnDay is null)
                        continue;

                    var workerOnDays = GetWorkerRowOnDays(firstSeenStrongOnDay.Value, onDays, workDate);
                    var missedOnDays = workerOnDays.Count(day => !workerSeenDays.Contains(day));
                    awolWorkerDaysInWindow += missedOnDays;
                    workerRowDayCount += workerOnDays.Length;
                    // A worker is a repeat offender only with more than one missed expected day.
                    if (missedOnDays > 1) repeatAwolWorkerCount++;
                }

                // Missed share of all expected worker-days, rounded to four places. For expected
                // days of 5, 4 and 6 with 1, 0 and 2 misses, it is 3/15 = 0.2. Zero when no worker
                // had expected days, which avoids dividing by zero.
                var averageMissedOnDays = workerRowDayCount == 0
                    ? 0m
                    : decimal.Round((decimal)awolWorkerDaysInWindow / workerRowDayCount, 4);

                return new AwolContractorTrendSummary(
                    cohort.ContractorId,
                    GetContractorName(cohort, facts),
                    onDays.Length,
                    cohortWorkers.Length,
                    awolWorkerDaysInWindow,
                    repeatAwolWorkerCount,
                    minimumOnDayCount,
                    averageMissedOnDays)
                {
                    SourceOrgCode = cohort.SourceOrgCode,
                    CohortRegion = cohort.Region,
                    SourceLabel = AwolSource.GetCohortLabel(cohort.SourceOrgCode, cohort.Region)
                };
            })
            .Where(item => item.OnDaysInWindow > 0)
            .OrderByDescending(item => item.AwolWorkerDaysInWindow)
            .ThenByDescending(item => item.RepeatAwolWorkerCount)
            .ThenBy(item => item.ContractorName)
            .ThenBy(item => item.SourceLabel)
            .ToArray();
    }

    /// <summary>
    /// Starts from the workers that produce AWOL rows (core, unmuted, unsuppressed, absent on a
    /// strong workDate) and keeps only those with more than one missed expected day. Each entry
    /// carries total missed days and the current streak of consecutive misses ending at the latest
    /// expected day. The list sorts longest streak first, then most missed days.
    /// </summary>
    private static IReadOnlyList<AwolWorkerTrendSummary> BuildRepeatWorkerTrends(
        DateOnly workDate,
        IReadOnlyList<AwolDailyWorkerActivityFact> facts,
        ISet<AwolWorkerCohortKey> coreTeamWorkers,
        IReadOnlyDictionary<AwolWorkerCohortKey, AwolDailyWorkerActivityFact> workerProfiles,
        IReadOnlyDictionary<AwolCohortKey, DateOnly[]> strongOnDaysByCohort,
        ISet<int> mutedContractorIds,
        IReadOnlyList<AwolMutedContractor> mutedCohorts,
        ISet<(int ContractorId, int EmployeeId)> suppressedWorkers,
        AwolAnalysisOptions options)
    {
        var workDatePresent = facts
            .Where(item => item.WorkDate == workDate)
            .Select(ToWorkerCohortKey)
            .ToHashSet();

        return coreTeamWorkers
            .Where(worker => !IsCohortMuted(worker.Cohort, mutedContractorIds, mutedCohorts))
            .Where(worker => !suppressedWorkers.Contains((worker.ContractorId, worker.EmployeeId)))
            .Where(worker => !workDatePresent.Contains(worker))
            .Where(worker => strongOnDaysByCohort.TryGetValue(worker.Cohort, out var cohortOnDays)
                && cohortOnDays.Contains(workDate))
            .Select(worker =>
            {
                // Both lookups succeed for any worker that passes the filters above; the null
                // return keeps the projection total, and OfType removes it.
                if (!workerProfiles.TryGetValue(worker, out var profile)
                    || !strongOnDaysByCohort.TryGetValue(worker.Cohort, out var cohortOnDays))
                    return null;

                var workerSeenDays = facts
                    .Where(item => SameWorkerCohort(item, worker))
                    .Select(item => item.WorkDate)
                    .ToHashSet();
                var firstSeenStrongOnDay = GetEffectiveFirstSeenStrongOnDay(workerSeenDays, cohortOnDays, options);
                if (firstSeenStrongOnDay is null)
                    return null;

                // The anchor uses all strong days in the window, while expected days stop at
                // workDate.
                var workerOnDays = GetWorkerRowOnDays(firstSeenStrongOnDay.Value, cohortOnDays, workDate);
                var missedDays = workerOnDays
                    .Where(day => !workerSeenDays.Contains(day))
                    .OrderBy(day => day)
                    .ToArray();
                // A single miss, normally today's, is not reported as a trend.
                if (missedDays.Length <= 1)
                    return null;

                var currentMissedStreak = CountCurrentMissedStreak(workerOnDays, workerSeenDays);
                DateOnly? lastSeenDate = workerSeenDays
                    .Where(day => day < workDate)
                    .OrderByDescending(day => day)
                    .Cast<DateOnly?>()
                    .FirstOrDefault();

                return new AwolWorkerTrendSummary(
                    worker.ContractorId,
                    profile.ContractorName,
                    worker.EmployeeId,
                    profile.WorkerName,
                    workDate,
                    missedDays.Length,
                    currentMissedStreak,
                    lastSeenDate)
                {
                    SourceOrgCode = worker.SourceOrgCode,
                    CohortRegion = worker.CohortRegion,
                    SourceLabel = AwolSource.GetCohortLabel(worker.SourceOrgCode, worker.CohortRegion)
                };
            })
            .OfType<AwolWorkerTrendSummary>()
            .OrderByDescending(item => item.CurrentMissedStreak)
            .ThenByDescending(item => item.MissedOnDaysInWindow)
            .ThenBy(item => item.ContractorName)
            .ThenBy(item => item.SourceLabel)
            .ThenBy(item => item.WorkerName)
            .ToArray();
    }

    /// <summary>
    /// Walks expected days newest first and counts misses until the first seen day. For days D1 to
    /// D5 with D1 and D3 seen, it counts D5 and D4, stops at D3 and returns 2. With no day seen, it
    /// returns the full length.
    /// </summary>
    private static int CountCurrentMissedStreak(IReadOnlyList<DateOnly> workerOnDays, ISet<DateOnly> workerSeenDays)
    {
        var missedStreak = 0;
        foreach (var day in workerOnDays.OrderByDescending(day => day))
        {
            if (workerSeenDays.Contains(day))
                break;
            missedStreak++;
        }

        return missedStreak;
    }

    /// <summary>
    /// An employee with several facts on the day counts once; facts without primary activity count
    /// for nothing.
    /// </summary>
    private static int CountPrimaryWorkers(IEnumerable<AwolDailyWorkerActivityFact> facts)
    {
        return facts
            .Where(item => item.HasPrimaryActivity)
            .Select(item => item.EmployeeId)
            .Distinct()
            .Count();
    }

    /// <summary>
    /// Summarises a cohort's turnout over its strong days. Zero counts are dropped and the rest
    /// sorted. The typical value is the element at Length / 2, the upper middle for even lengths,
    /// so [4, 6, 9, 12] gives typical 9 and max 12. The baseline is reliable only when it rests on
    /// at least MinimumBaselineStrongOnDays days; with no counts it is Empty. The indexer relies on
    /// every strong day having a count, which holds because strong days were picked from that
    /// dictionary.
    /// </summary>
    private static AwolContractorTeamSizeBaseline CalculateTeamSizeBaseline(
        AwolCohortKey cohort,
        IEnumerable<DateOnly> strongOnDays,
        IReadOnlyDictionary<(AwolCohortKey Cohort, DateOnly Day), int> primaryWorkerCounts,
        AwolAnalysisOptions options)
    {
        var counts = strongOnDays
            .Select(day => primaryWorkerCounts[(cohort, day)])
            .Where(count => count > 0)
            .OrderBy(count => count)
            .ToArray();

        if (counts.Length == 0)
            return AwolContractorTeamSizeBaseline.Empty(cohort);

        return new AwolContractorTeamSizeBaseline(
            cohort,
            counts[counts.Length / 2],
            counts[^1],
            counts.Length,
            counts.Length >= options.MinimumBaselineStrongOnDays);
    }

    /// <summary>
    /// Rates a day's primary count as Off, Minimum, Moderate or Strong; callers compare these exact
    /// strings. Below the strong-day threshold the day is Off. Without a reliable baseline, or when
    /// the typical team is no bigger than the threshold, a fixed cut of 5 applies and Moderate
    /// never results. Otherwise both cut-offs scale from the typical count and never fall below the
    /// threshold: with threshold 4, typical 12 and ratios 0.8 and 0.5, Strong needs ceil(9.6) = 10
    /// and Moderate 6, so 8 rates Moderate and 5 Minimum.
    /// </summary>
    private static string CalculateOnDayStrength(
        int primaryWorkerCount,
        AwolContractorTeamSizeBaseline baseline,
        AwolAnalysisOptions options)
    {
        if (primaryWorkerCount < options.StrongOnDayPrimaryWorkerThreshold)
            return "Off";

        if (!baseline.HasReliableBaseline || baseline.TypicalPrimaryWorkerCount <= options.StrongOnDayPrimaryWorkerThreshold)
            return primaryWorkerCount >= 5 ? "Strong" : "Minimum";

        var strongThreshold = Math.Max(
            options.StrongOnDayPrimaryWorkerThreshold,
            (int)Math.Ceiling(baseline.TypicalPrimaryWorkerCount * options.StrongOnDayBaselineRatio));
        var moderateThreshold = Math.Max(
            options.StrongOnDayPrimaryWorkerThreshold,
            (int)Math.Ceiling(baseline.TypicalPrimaryWorkerCount * options.ModerateOnDayBaselineRatio));

        if (primaryWorkerCount >= strongThreshold)
            return "Strong";

        return primaryWorkerCount >= moderateThreshold ? "Moderate" : "Minimum";
    }

    /// <summary>
    /// Decides whether a worker regularly turns up on the cohort's strong days before workDate.
    /// workerFacts holds one worker-cohort's strong-day facts and is never empty, so its first item
    /// identifies the cohort. The worker needs a live anchor, at least MinimumCoreTeamAppearances
    /// appearances, and a share of at least MinimumCoreTeamParticipationRatio of strong days from
    /// the anchor to the day before workDate. For example, 4 of 5 gives 0.8.
    /// </summary>
    private static bool IsCoreTeamWorker(
        IEnumerable<AwolDailyWorkerActivityFact> workerFacts,
        IReadOnlyDictionary<AwolCohortKey, DateOnly[]> strongOnDaysByCohort,
        DateOnly workDate,
        AwolAnalysisOptions options)
    {
        var facts = workerFacts.ToArray();
        var first = facts[0];
        if (!strongOnDaysByCohort.TryGetValue(ToCohortKey(first), out var cohortOnDays) ||
            cohortOnDays.Length == 0)
            return false;

        var seenDays = facts.Select(item => item.WorkDate).Distinct().ToHashSet();
        var firstSeenStrongOnDay = GetEffectiveFirstSeenStrongOnDay(seenDays, cohortOnDays, options);
        if (firstSeenStrongOnDay is null)
            return false;
        // Excluding workDate means today's absence does not lower the appearance count or ratio
        // used for core status.
        var eligibleOnDays = GetWorkerHistoricalOnDays(firstSeenStrongOnDay.Value, cohortOnDays, workDate);
        if (eligibleOnDays.Length == 0)
            return false;

        var appearances = eligibleOnDays.Count(seenDays.Contains);
        if (appearances < options.MinimumCoreTeamAppearances)
            return false;

        var participationRatio = (decimal)appearances / eligibleOnDays.Length;
        if (participationRatio < options.MinimumCoreTeamParticipationRatio)
            return false;

        // Recency uses the cohort's latest strong days before workDate regardless of the anchor,
        // so a worker who met the appearance rules long ago but missed every day in this lookback
        // is not core.
        var recentOnDays = cohortOnDays
            .Where(day => day < workDate)
            .OrderByDescending(day => day)
            .Take(options.RecentStrongOnDayLookback)
            .ToArray();

        return recentOnDays.Length == 0 || recentOnDays.Any(seenDays.Contains);
    }

    /// <summary>
    /// Reports a non-core worker who is building up attendance, or returns null. The worker must be
    /// unmuted and have a profile and cohort strong days. They also need a primary-activity fact on
    /// a strong day, a live anchor, and from 1 to MinimumCoreTeamAppearances - 1 appearances on
    /// strong days from the anchor through workDate. Unlike the core test, workDate is included, so
    /// an appearance today counts.
    /// </summary>
    private static AwolFormingWorkerRow? CreateFormingWorker(
        AwolWorkerCohortKey worker,
        IEnumerable<AwolDailyWorkerActivityFact> workerFacts,
        IReadOnlyDictionary<AwolWorkerCohortKey, AwolDailyWorkerActivityFact> workerProfiles,
        IReadOnlyDictionary<AwolCohortKey, DateOnly[]> strongOnDaysByCohort,
        ISet<int> mutedContractorIds,
        IReadOnlyList<AwolMutedContractor> mutedCohorts,
        DateOnly workDate,
        AwolAnalysisOptions options)
    {
        if (IsCohortMuted(worker.Cohort, mutedContractorIds, mutedCohorts))
            return null;

        if (!workerProfiles.TryGetValue(worker, out var profile) ||
            !strongOnDaysByCohort.TryGetValue(worker.Cohort, out var cohortOnDays))
            return null;

        var facts = workerFacts.ToArray();
        if (!facts.Any(item => item.HasPrimaryActivity))
            return null;

        var seenDays = facts
            .Select(item => item.WorkDate)
            .Distinct()
            .ToHashSet();
        var firstSeenStrongOnDay = GetEffectiveFirstSeenStrongOnDay(seenDays, cohortOnDays, options);
        if (firstSeenStrongOnDay is null)
            return null;

        var eligibleOnDays = GetWorkerRowOnDays(firstSeenStrongOnDay.Value, cohortOnDays, workDate);
        var appearances = eligibleOnDays.Count(seenDays.Contains);
        // The anchor is itself a seen strong day, so zero appearances happen only when the anchor
        // lies after workDate. A worker who reaches the core minimum yet failed the ratio or
        // recency test is excluded here as well.
        if (appearances == 0 || appearances >= options.MinimumCoreTeamAppearances)
            return null;

        // Unlike on AWOL rows, the last seen date here may be workDate itself.
        DateOnly? lastSeenDate = seenDays
            .Where(day => day <= workDate)
            .OrderByDescending(day => day)
            .Cast<DateOnly?>()
            .FirstOrDefault();

        return new AwolFormingWorkerRow(
            worker.ContractorId,
            profile.ContractorName,
            worker.EmployeeId,
            profile.WorkerName,
            profile.WorkerCode,
            workDate,
            firstSeenStrongOnDay.Value,
            lastSeenDate,
            appearances,
            eligibleOnDays.Length,
            eligibleOnDays.Count(day => !seenDays.Contains(day)))
        {
            SourceOrgCode = worker.SourceOrgCode,
            CohortRegion = worker.CohortRegion,
            SourceLabel = AwolSource.GetCohortLabel(worker.SourceOrgCode, worker.CohortRegion),
            LocationId = profile.LocationId,
            LocationName = profile.LocationName,
            LocationRegion = profile.LocationRegion,
            LocationOrgCode = profile.LocationOrgCode,
            SessionOrgCode = profile.SessionOrgCode
        };
    }

    /// <summary>
    /// Scores how worth chasing an absence is, adding a signal for each rule that fires.
    /// Participation adds 35, 25 or 10 at ratios 0.8 and 0.6. Recency adds 25, 15 or 5 at 3 and 7
    /// days, or nothing when never seen earlier. Misses add min(20, 8 × missed) when more than one,
    /// else 8, and two or more misses this week add 10. Day strength adds 20, 14 or 8, nothing for
    /// Off. Example: 4 of 5 seen, last seen 2 days ago, 1 miss, Strong day gives 35 + 25 + 8 + 20 =
    /// 88, band High.
    /// </summary>
    private static AwolActionability CalculateActionability(
        DateOnly workDate,
        int seenOnDays,
        int missedOnDays,
        int onDays,
        DateOnly? lastSeenDate,
        int missedThisWeek,
        string contractorOnDayStrength,
        AwolEntitlementRiskContext entitlementRisk)
    {
        var score = 0;
        var signals = new List<string> { "No timesheet row on target date" };

        if (onDays > 0)
        {
            var attendanceRatio = (decimal)seenOnDays / onDays;
            if (attendanceRatio >= 0.8m)
            {
                score += 35;
                signals.Add("High team participation");
            }
            else if (attendanceRatio >= 0.6m)
            {
                score += 25;
                signals.Add("Meets team participation rule");
            }
            else
            {
                score += 10;
                signals.Add("Lower team participation");
            }
        }

        if (lastSeenDate.HasValue)
        {
            var daysSinceLastSeen = workDate.DayNumber - lastSeenDate.Value.DayNumber;
            if (daysSinceLastSeen <= 3)
            {
                score += 25;
                signals.Add("Recently seen with team");
            }
            else if (daysSinceLastSeen <= 7)
            {
                score += 15;
                signals.Add("Seen within the last week");
            }
            else
            {
                score += 5;
                signals.Add("Not seen recently");
            }
        }

        // Two misses give 16; three or more reach the cap of 20.
        if (missedOnDays > 1)
        {
            score += Math.Min(20, missedOnDays * 8);
            signals.Add("Repeat missed ON days");
        }
        else
        {
            score += 8;
            signals.Add("First missed ON day in window");
        }

        if (missedThisWeek > 1)
        {
            score += 10;
            signals.Add("Multiple misses this week");
        }

        if (contractorOnDayStrength == "Strong")
        {
            score += 20;
            signals.Add("Strong contractor ON day");
        }
        else if (contractorOnDayStrength == "Moderate")
        {
            score += 14;
            signals.Add("Moderate contractor ON day");
        }
        else if (contractorOnDayStrength == "Minimum")
        {
            score += 8;
            signals.Add("Minimum contractor ON day");
        }

        // The entitlement step also clamps and bands the score, so both entry points share one
        // banding rule.
        return ApplyEntitlementRiskToActionability(score, signals, entitlementRisk);
    }

    /// <summary>
    /// Adds risk points to a base score. A negative TOIL balance adds 15, or 20 at -10 or below, or
    /// 25 at -20 or below, so -12 adds 20. A permanent basis adds 8, plus 5 with TOIL and 7 with
    /// flex; those two count only when the basis is permanent. The total is clamped to 0–100 and
    /// banded High from 75, Medium from 50, else Low. Signals are copied into a new list, so the
    /// caller's list is not changed.
    /// </summary>
    private static AwolActionability ApplyEntitlementRiskToActionability(
        int baseScore,
        IEnumerable<string> baseSignals,
        AwolEntitlementRiskContext entitlementRisk)
    {
        var score = baseScore;
        var signals = baseSignals.ToList();
        if (entitlementRisk.ToilBalance < 0m)
        {
            score += entitlementRisk.ToilBalance <= -20m ? 25
                : entitlementRisk.ToilBalance <= -10m ? 20
                : 15;
            signals.Add("Negative TOIL balance");
        }

        if (entitlementRisk.IsPermanent)
        {
            score += 8;
            signals.Add("Permanent employment basis");
            if (entitlementRisk.ToilEnabled)
            {
                score += 5;
                signals.Add("TOIL enabled");
            }

            if (entitlementRisk.FlexEnabled)
            {
                score += 7;
                signals.Add("Flex enabled");
            }
        }

        score = Math.Clamp(score, 0, 100);
        var band = score >= 75 ? "High" : score >= 50 ? "Medium" : "Low";
        return new AwolActionability(
            score,
            band,
            signals);
    }

    /// <summary>
    /// Joins fixed phrases with semicolons and ends with a full stop. It gives the missing date,
    /// seen/expected strong days since the anchor and the day strength in lower case, then the last
    /// seen date and repeat-miss count when they apply. Dates use the dd MMM format with the
    /// current culture's month names.
    /// </summary>
    private static string BuildReasonText(
        DateOnly workDate,
        int seenOnDays,
        int onDays,
        int missedOnDays,
        DateOnly? lastSeenDate,
        string contractorOnDayStrength)
    {
        var parts = new List<string>
        {
            $"No timesheet row for {workDate:dd MMM}",
            $"seen {seenOnDays}/{onDays} contractor ON days since first seen",
            $"{contractorOnDayStrength.ToLowerInvariant()} contractor ON day"
        };

        if (lastSeenDate.HasValue)
            parts.Add($"last seen {lastSeenDate:dd MMM}");
        if (missedOnDays > 1)
            parts.Add($"{missedOnDays} missed ON days in window");

        return string.Join("; ", parts) + ".";
    }

    /// <summary>
    /// A blank or missing basis becomes C, which IsPermanent treats as not permanent; other values
    /// are trimmed and upper-cased, so " f " becomes F.
    /// </summary>
    private static string NormalizeEmploymentBasis(string? employmentBasis)
    {
        return string.IsNullOrWhiteSpace(employmentBasis)
            ? "C"
            : employmentBasis.Trim().ToUpperInvariant();
    }

    /// <summary>
    /// Result of scoring: clamped score, its band, and the signals that fired.
    /// </summary>
    private sealed record AwolActionability(int Score, string Band, IReadOnlyList<string> Signals);
    /// <summary>
    /// Entitlement inputs for scoring. Empty (basis C, no TOIL or flex, zero balance) adds no
    /// points, which Analyze relies on when it first scores rows.
    /// </summary>
    private sealed record AwolEntitlementRiskContext(
        string EmploymentBasis,
        bool ToilEnabled,
        bool FlexEnabled,
        decimal ToilBalance)
    {
        public static readonly AwolEntitlementRiskContext Empty = new(
            "C",
            false,
            false,
            0m);

        /// <summary>
        /// Only bases F and P, in either case, earn the permanent-employment points.
        /// </summary>
        public bool IsPermanent =>
            string.Equals(EmploymentBasis, "F", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(EmploymentBasis, "P", StringComparison.OrdinalIgnoreCase);
    }
    /// <summary>
    /// Turnout summary of one cohort over its strong days. Empty has zero counts and is never
    /// reliable, which sends CalculateOnDayStrength to its fixed cut.
    /// </summary>
    private sealed record AwolContractorTeamSizeBaseline(
        AwolCohortKey Cohort,
        int TypicalPrimaryWorkerCount,
        int MaxPrimaryWorkerCount,
        int StrongOnDayCount,
        bool HasReliableBaseline)
    {
        public static AwolContractorTeamSizeBaseline Empty(AwolCohortKey cohort)
            => new(cohort, 0, 0, 0, false);
    }
    /// <summary>
    /// Identity of a contractor cohort. Create passes source and region through AwolSource
    /// normalization, and record equality compares the normalized values, so facts whose codes
    /// normalize alike share a cohort.
    /// </summary>
    private sealed record AwolCohortKey(int ContractorId, string SourceOrgCode, string Region)
    {
        public static AwolCohortKey Create(int contractorId, string? sourceOrgCode, string? region)
            => new(contractorId, AwolSource.NormalizeOrgCode(sourceOrgCode), AwolSource.NormalizeRegion(region));
    }

    /// <summary>
    /// One worker within one cohort; the same employee in two cohorts of a contractor is tracked as
    /// two workers with separate profiles and attendance.
    /// </summary>
    private sealed record AwolWorkerCohortKey(AwolCohortKey Cohort, int EmployeeId)
    {
        public int ContractorId => Cohort.ContractorId;
        public string SourceOrgCode => Cohort.SourceOrgCode;
        public string CohortRegion => Cohort.Region;
    }

    /// <summary>
    /// Earliest strong day on which the worker was seen, with no stale reset; null when never seen
    /// on one.
    /// </summary>
    private static DateOnly? GetFirstSeenStrongOnDay(ISet<DateOnly> seenDays, IEnumerable<DateOnly> contractorStrongOnDays)
    {
        return contractorStrongOnDays
            .Where(seenDays.Contains)
            .OrderBy(day => day)
            .Cast<DateOnly?>()
            .FirstOrDefault();
    }

    /// <summary>
    /// Finds the strong day from which a worker is expected to attend. Walking strong days in
    /// order, the first seen day sets the anchor and each seen day clears the miss count. Once
    /// consecutive misses reach StaleWorkerMissedOnDayGap, the anchor is dropped until the next
    /// seen day. With a gap of 3, seen D1, missed D2 to D4, seen D5 gives D5, while ending on three
    /// misses gives null. Core and forming checks then fail, trends skip the worker, and AWOL rows
    /// fall back to workDate.
    /// </summary>
    private static DateOnly? GetEffectiveFirstSeenStrongOnDay(
        ISet<DateOnly> seenDays,
        IEnumerable<DateOnly> contractorStrongOnDays,
        AwolAnalysisOptions options)
    {
        DateOnly? firstSeenStrongOnDay = null;
        var missedSinceLastSeen = 0;

        foreach (var day in contractorStrongOnDays.OrderBy(day => day))
        {
            if (seenDays.Contains(day))
            {
                firstSeenStrongOnDay ??= day;
                missedSinceLastSeen = 0;
                continue;
            }

            if (firstSeenStrongOnDay is null)
                continue;

            missedSinceLastSeen++;
            if (missedSinceLastSeen < options.StaleWorkerMissedOnDayGap)
                continue;

            firstSeenStrongOnDay = null;
            missedSinceLastSeen = 0;
        }

        return firstSeenStrongOnDay;
    }

    /// <summary>
    /// Strong days from the anchor up to but excluding workDate, ascending; used only for the core
    /// test.
    /// </summary>
    private static DateOnly[] GetWorkerHistoricalOnDays(
        DateOnly firstSeenStrongOnDay,
        IEnumerable<DateOnly> contractorStrongOnDays,
        DateOnly workDate)
    {
        return contractorStrongOnDays
            .Where(day => day >= firstSeenStrongOnDay && day < workDate)
            .OrderBy(day => day)
            .ToArray();
    }

    /// <summary>
    /// Same as GetWorkerHistoricalOnDays but including workDate; used for rows, forming workers and
    /// trends.
    /// </summary>
    private static DateOnly[] GetWorkerRowOnDays(
        DateOnly firstSeenStrongOnDay,
        IEnumerable<DateOnly> contractorStrongOnDays,
        DateOnly workDate)
    {
        return contractorStrongOnDays
            .Where(day => day >= firstSeenStrongOnDay && day <= workDate)
            .OrderBy(day => day)
            .ToArray();
    }

    /// <summary>
    /// One entry per calendar day from windowStart through workDate: Seen or Missed on cohort
    /// strong days on or after the anchor, NotExpected on all other days. Returns an empty list
    /// when workDate is before windowStart.
    /// </summary>
    private static IReadOnlyList<AwolWorkerAttendanceDay> BuildAttendanceTimeline(
        DateOnly windowStart,
        DateOnly workDate,
        DateOnly firstSeenStrongOnDay,
        ISet<DateOnly> workerSeenDays,
        ISet<DateOnly> contractorOnDays)
    {
        var days = new List<AwolWorkerAttendanceDay>();
        for (var day = windowStart; day <= workDate; day = day.AddDays(1))
        {
            var state = contractorOnDays.Contains(day) && day >= firstSeenStrongOnDay
                ? workerSeenDays.Contains(day)
                    ? AwolWorkerAttendanceDayState.Seen
                    : AwolWorkerAttendanceDayState.Missed
                : AwolWorkerAttendanceDayState.NotExpected;
            days.Add(new AwolWorkerAttendanceDay(day, state));
        }

        return days;
    }

    /// <summary>
    /// Every grouping and comparison builds cohort keys through this, so normalization applies the
    /// same way everywhere.
    /// </summary>
    private static AwolCohortKey ToCohortKey(AwolDailyWorkerActivityFact fact)
        => AwolCohortKey.Create(fact.ContractorId, fact.SourceOrgCode, fact.CohortRegion);

    private static AwolWorkerCohortKey ToWorkerCohortKey(AwolDailyWorkerActivityFact fact)
        => new(ToCohortKey(fact), fact.EmployeeId);

    /// <summary>
    /// Compares the employee first, then the rebuilt cohort key, so a fact from another cohort of
    /// the same employee does not match.
    /// </summary>
    private static bool SameWorkerCohort(AwolDailyWorkerActivityFact fact, AwolWorkerCohortKey worker)
    {
        return fact.EmployeeId == worker.EmployeeId &&
               ToCohortKey(fact) == worker.Cohort;
    }

    /// <summary>
    /// A cohort is muted by a contractor-wide id, or by a scoped rule for the same contractor whose
    /// source and region match through AwolSource comparisons, each checked only when scoped. A
    /// rule scoped to a source alone mutes every region of that source.
    /// </summary>
    private static bool IsCohortMuted(
        AwolCohortKey cohort,
        ISet<int> mutedContractorIds,
        IReadOnlyList<AwolMutedContractor> mutedCohorts)
        => mutedContractorIds.Contains(cohort.ContractorId) ||
           mutedCohorts.Any(rule => rule.ContractorId == cohort.ContractorId &&
                                    (!rule.IsSourceScoped || AwolSource.SameSource(rule.SourceOrgCode, cohort.SourceOrgCode)) &&
                                    (!rule.IsRegionScoped || AwolSource.SameRegion(rule.Region, cohort.Region)));

    /// <summary>
    /// Takes the name from the first fact of the cohort, or else builds a Contractor {id} label.
    /// </summary>
    private static string GetContractorName(AwolCohortKey cohort, IReadOnlyList<AwolDailyWorkerActivityFact> facts)
        => facts.FirstOrDefault(item => ToCohortKey(item) == cohort)?.ContractorName
           ?? $"Contractor {cohort.ContractorId}";

    /// <summary>
    /// DayOfWeek counts Sunday as 0, so (value + 6) % 7 gives days since Monday: Wednesday, 3,
    /// gives 2, and Sunday, 0, gives 6, moving Sunday back to the preceding Monday.
    /// </summary>
    private static DateOnly GetWeekStart(DateOnly date)
    {
        var daysFromMonday = ((int)date.DayOfWeek + 6) % 7;
        return date.AddDays(-daysFromMonday);
    }
}
