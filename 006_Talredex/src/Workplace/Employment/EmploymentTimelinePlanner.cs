/*
 * Works out, without applying anything, how an employee's employment periods and dated pay
 * transitions would change under each requested operation. Each planning method normalizes its
 * inputs, collects issues (some from the pay-setup policy), and on an error hands back the
 * caller's state with no changes. Otherwise it builds fresh period and transition arrays, usually
 * prunes repeated pay setups through NormalizeRedundantTransitions, and lets Success diff the
 * result against the caller's state. Compound operations chain the simpler ones and turn any inner
 * failure back into the caller's unchanged state. Inspect, ProposeRepairs and AssessRepairs only
 * report problems and possible repairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Talredex.Workplace.Employment;

/// <summary>
/// Plans the consequences of employment and pay-condition mutations without applying them.
/// The caller owns domain mapping, currency conversion, transactions and persistence.
/// </summary>
public sealed class EmploymentTimelinePlanner
{
    /// <summary>
    /// Checks one pay setup for one employee on one date. In the planning methods its issues are
    /// merged with the planner's own issues, and only those with Error severity stop a plan;
    /// warnings stay in the returned issue list.
    /// </summary>
    private readonly IEmploymentPaySetupPolicy paySetupPolicy;

    /// <summary>
    /// Callers that pass no policy, or null, get the standard policy. Every method below therefore
    /// has a policy to call.
    /// </summary>
    public EmploymentTimelinePlanner(IEmploymentPaySetupPolicy? paySetupPolicy = null)
    {
        this.paySetupPolicy = paySetupPolicy ?? new StandardEmploymentPaySetupPolicy();
    }

    /// <summary>
    /// Adds one employment and makes the given setup its pay anchor, meaning a transition dated on
    /// its start. An open-ended predecessor is closed, and the new period is bounded by the next
    /// later start. Errors are returned in two rounds: input validation first, then collisions with
    /// the existing timeline.
    /// </summary>
    public EmploymentTimelinePlan PlanStartEmployment(
        EmploymentTimelineState state,
        EmploymentTimelinePeriod employment,
        EmploymentPaySetup initialPaySetup)
    {
        // The checks and record-equality comparisons below all run against these normalized forms,
        // never the raw arguments.
        var current = state.Normalize();
        var period = employment.Normalize();
        var paySetup = initialPaySetup.Normalize();

        // Checks period fields plus the policy's verdict on the setup at the start date, before
        // the existing timeline is looked at at all.
        var issues = ValidatePeriod(period)
            .Concat(paySetupPolicy.Validate(paySetup, period.EmployeeId, period.StartDate))
            .ToList();
        if (issues.Any(IsError))
        {
            return new EmploymentTimelinePlan(current, current, issues, []);
        }

        // A record equal to the new period on the same start is tolerated, so a repeated identical
        // request does not fail. A different period on that date, or two periods already there, is
        // reported as ambiguous.
        var sameStart = current.Periods.Where(a => a.EmployeeId == period.EmployeeId && a.StartDate == period.StartDate).ToArray();
        if (sameStart.Length > 1 || (sameStart.Length == 1 && sameStart[0] != period))
        {
            issues.Add(Error(EmploymentTimelineIssueCode.EmploymentAmbiguous,
                "Another employment already begins on that date.", period.EmployeeId, period.StartDate));
        }

        // Expects at most one transition per employee and date; SingleOrDefault throws if there
        // are more. An existing transition with the same setup is accepted and simply rewritten
        // below.
        var transition = current.PayTransitions.SingleOrDefault(a =>
            a.EmployeeId == period.EmployeeId && a.EffectiveDate == period.StartDate);
        if (transition is not null && transition.Setup != paySetup)
        {
            issues.Add(Error(EmploymentTimelineIssueCode.PayTransitionCollision,
                "A different pay transition already exists on the employment start date.", period.EmployeeId, period.StartDate));
        }
        if (issues.Any(IsError))
        {
            return new EmploymentTimelinePlan(current, current, issues, []);
        }

        // Periods starting earlier, latest first. The first one is the predecessor that may need
        // closing. If two share that latest start, neither can be chosen, so the plan stops here.
        var previous = current.Periods
            .Where(a => a.EmployeeId == period.EmployeeId && a.StartDate < period.StartDate)
            .OrderByDescending(a => a.StartDate)
            .ToArray();
        var predecessor = previous.FirstOrDefault();
        if (predecessor is not null && previous.Count(a => a.StartDate == predecessor.StartDate) > 1)
        {
            issues.Add(Error(EmploymentTimelineIssueCode.EmploymentAmbiguous,
                "More than one employment begins at the latest preceding boundary.", period.EmployeeId, period.StartDate));
            return new EmploymentTimelinePlan(current, current, issues, []);
        }

        // The earliest start after the new one. An open-ended new period is closed the day before
        // it, e.g. new start day 10 with a later period on day 20 gives termination day 19. A
        // termination date the caller supplied is kept as given.
        var firstLater = current.Periods
            .Where(a => a.EmployeeId == period.EmployeeId && a.StartDate > period.StartDate)
            .OrderBy(a => a.StartDate)
            .Select(a => (DateTime?)a.StartDate)
            .FirstOrDefault();
        var closed = period with
        {
            TerminationDate = period.TerminationDate ?? firstLater?.AddDays(-1)
        };

        // Only an open predecessor is closed, on the day before the new start; a predecessor that
        // already has a termination date is left as is. Any period already on the new start,
        // including an equal one, is dropped and replaced, so the employee holds exactly one
        // there.
        var periods = current.Periods
            .Select(a => a == predecessor && !a.TerminationDate.HasValue
                ? a with { TerminationDate = period.StartDate.AddDays(-1) }
                : a)
            .Where(a => a.EmployeeId != period.EmployeeId || a.StartDate != period.StartDate)
            .Append(closed)
            .ToArray();
        // Whatever transition sat on the start date is replaced by the new anchor, so the timeline
        // keeps one transition per employee and date.
        var transitions = current.PayTransitions
            .Where(a => a.EmployeeId != period.EmployeeId || a.EffectiveDate != period.StartDate)
            .Append(new EmploymentPayTransition(period.EmployeeId, period.StartDate, paySetup))
            .ToArray();
        // Pruning keeps the new anchor but removes later transitions inside the period that merely
        // repeat the setup before them.
        var proposed = NormalizeRedundantTransitions(new EmploymentTimelineState(periods, transitions));
        return Success(current, proposed, issues);
    }

    /// <summary>
    /// Explicitly begins a later employment. It never infers a Contractor or wage; the caller supplies
    /// those as the initial pay condition on the new employment's start date.
    /// </summary>
    public EmploymentTimelinePlan PlanBeginSubsequentEmployment(
        EmploymentTimelineState state,
        EmploymentTimelinePeriod employment,
        EmploymentPaySetup initialPaySetup)
    {
        // Closes an open predecessor first, on the day before the new start, then delegates to
        // PlanStartEmployment. The latest-start ambiguity check is repeated here so it fails
        // before anything is prepared.
        var current = state.Normalize();
        var period = employment.Normalize();
        var previous = current.Periods
            .Where(a => a.EmployeeId == period.EmployeeId && a.StartDate < period.StartDate)
            .OrderByDescending(a => a.StartDate)
            .ToArray();
        var predecessor = previous.FirstOrDefault();
        if (predecessor is not null && previous.Count(a => a.StartDate == predecessor.StartDate) > 1)
        {
            return EmploymentTimelinePlan.Failed(current, [Error(EmploymentTimelineIssueCode.EmploymentAmbiguous,
                "More than one preceding employment begins at the latest earlier boundary.", period.EmployeeId, period.StartDate)]);
        }

        // When the predecessor already has a termination date, or there is none, the caller's
        // state is passed through untouched.
        var prepared = current;
        if (predecessor is not null && predecessor.TerminationDate is null)
        {
            prepared = new EmploymentTimelineState(current.Periods
                    .Select(a => a == predecessor ? a with { TerminationDate = period.StartDate.AddDays(-1) } : a)
                    .ToArray(),
                current.PayTransitions)
                .Normalize();
        }

        // The inner plan's original is the prepared state, not the caller's. Its change list would
        // therefore leave out the predecessor's closure.
        var plan = PlanStartEmployment(prepared, period, initialPaySetup);
        // Success recomputes changes against the caller's state, so the predecessor closure
        // appears as UpdateEmployment. A failure discards the prepared state and returns the
        // caller's state with the inner issues.
        return plan.Success
            ? Success(current, plan.Proposed, plan.Issues)
            : new EmploymentTimelinePlan(current, current, plan.Issues, []);
    }

    /// <summary>
    /// Converts a whole legacy Contractor employment to its replacement from a stated date. The caller
    /// supplies the pay setup from that date. Later legacy rows on the boundary are superseded atomically.
    /// </summary>
    public EmploymentTimelinePlan PlanMigrateEmployment(
        EmploymentTimelineState state,
        int expectedSourceContractorId,
        EmploymentTimelinePeriod targetEmployment,
        EmploymentPaySetup initialPaySetup,
        EmploymentTimelinePeriod? legacySourceEmployment = null)
    {
        // Removes the employee's source-contractor periods that start on or after the target date,
        // optionally materializes a single legacy source row, then starts the target. It goes
        // through the subsequent-employment path when other periods remain, so a predecessor is
        // closed.
        var current = state.Normalize();
        var target = targetEmployment.Normalize();
        var paySetup = initialPaySetup.Normalize();
        // Start dates of the employee's periods under the expected source contractor that begin on
        // or after the target start. Earlier source periods are kept.
        var supersededStarts = current.Periods
            .Where(period => period.EmployeeId == target.EmployeeId &&
                period.ContractorId == expectedSourceContractorId &&
                period.StartDate >= target.StartDate)
            .Select(period => period.StartDate)
            .ToHashSet();

        // Removes every period the employee has on a superseded start date, whatever its
        // contractor, and the employee's transition on the target start. Transitions on other
        // superseded start dates stay in place.
        var prepared = new EmploymentTimelineState(
            current.Periods.Where(period => period.EmployeeId != target.EmployeeId || !supersededStarts.Contains(period.StartDate)).ToArray(),
            current.PayTransitions
                .Where(transition => transition.EmployeeId != target.EmployeeId || transition.EffectiveDate != target.StartDate)
                .ToArray()).Normalize();

        // The legacy row is used only when the whole normalized state, across all employees, holds
        // no periods. Otherwise the supplied row is ignored.
        if (current.Periods.Count == 0 && legacySourceEmployment is not null)
        {
            var source = legacySourceEmployment.Normalize();
            // A legacy row under a different contractor is rejected before anything is planned.
            if (source.ContractorId != expectedSourceContractorId)
            {
                return EmploymentTimelinePlan.Failed(current, [
                    Error(EmploymentTimelineIssueCode.InvalidContractor,
                        "The legacy employment does not match the expected source Contractor.", target.EmployeeId, target.StartDate)]);
            }
            // A legacy row starting on or after the target start adds nothing and is skipped. An
            // earlier one is inserted closed the day before the target, e.g. legacy start day 1
            // and target day 15 give termination day 14.
            if (source.StartDate < target.StartDate)
            {
                var closed = source with { TerminationDate = target.StartDate.AddDays(-1) };
                // The legacy row is anchored with the same pay setup that is later given to the
                // target.
                var preparedPlan = PlanStartEmployment(prepared, closed, paySetup);
                if (!preparedPlan.Success)
                {
                    return new EmploymentTimelinePlan(current, current, preparedPlan.Issues, []);
                }
                prepared = preparedPlan.Proposed;
            }
        }

        // With no periods left, the target is started directly. Otherwise
        // PlanBeginSubsequentEmployment closes whatever open period precedes it.
        var plan = prepared.Periods.Count == 0
            ? PlanStartEmployment(prepared, target, paySetup)
            : PlanBeginSubsequentEmployment(prepared, target, paySetup);
        // Changes are diffed against the caller's state, so removed legacy periods and anchors are
        // listed too.
        return plan.Success
            ? Success(current, plan.Proposed, plan.Issues)
            : new EmploymentTimelinePlan(current, current, plan.Issues, []);
    }

    /// <summary>
    /// Adds or replaces one dated transition inside the single employment that holds the date for
    /// the given employer. The employer comparison is exact, so a null employer matches only
    /// periods with a null employer. If the date is the period's start, this replaces the anchor
    /// itself.
    /// </summary>
    public EmploymentTimelinePlan PlanSchedulePaySetup(
        EmploymentTimelineState state,
        int employeeId,
        int? employerId,
        DateTime effectiveDate,
        EmploymentPaySetup paySetup)
    {
        var current = state.Normalize();
        var day = effectiveDate.Date;
        var updated = paySetup.Normalize();
        var issues = paySetupPolicy.Validate(updated, employeeId, day).ToList();
        // ResolveEmployment appends a not-found or ambiguous issue to the list itself and returns
        // null. Those issues then stop the plan at the error check below.
        var period = ResolveEmployment(current, employeeId, employerId, day, issues);
        if (period is not null && !HasAnchor(current, period))
        {
            issues.Add(Error(EmploymentTimelineIssueCode.MissingPayAnchor,
                "The employment has no pay anchor on its start date.", employeeId, period.StartDate));
        }
        if (issues.Any(IsError))
        {
            return new EmploymentTimelinePlan(current, current, issues, []);
        }

        // Any transition the employee already has on that day is dropped first, so the new one is
        // the only transition there.
        var transitions = current.PayTransitions
            .Where(a => a.EmployeeId != employeeId || a.EffectiveDate != day)
            .Append(new EmploymentPayTransition(employeeId, day, updated))
            .ToArray();
        var proposed = NormalizeRedundantTransitions(new EmploymentTimelineState(current.Periods, transitions));
        return Success(current, proposed, issues);
    }

    /// <summary>
    /// Resolves the first explicit in-effect pay-setup start after an operator's trusted Effective date.
    /// It does not anticipate a misdated entry: a later setup is eligible only when a selected pay period
    /// reaches or passes its boundary, and period-to-period changes remain a separate ordinary transaction.
    /// </summary>
    public EmploymentPayDateResolution ResolvePaySetupDate(
        EmploymentTimelineState state,
        int employeeId,
        DateTime requestedEffectiveDate,
        DateTime periodThrough)
    {
        // Returns the requested date unchanged when the employment that is effective on it is
        // unique. Otherwise it moves forward to the first employment starting after the request
        // but no later than periodThrough. Among periods on or before the request, only those with
        // the latest start are tested, through the period's own Contains.
        var current = state.Normalize();
        var requested = requestedEffectiveDate.Date;
        var through = periodThrough.Date;

        var priorStarts = current.Periods
            .Where(period => period.EmployeeId == employeeId && period.StartDate <= requested)
            .ToArray();
        if (priorStarts.Length > 0)
        {
            var latestStart = priorStarts.Max(period => period.StartDate);
            var priorMatches = priorStarts
                .Where(period => period.StartDate == latestStart && period.Contains(requested))
                .ToArray();
            // A period from an earlier start that is still open is not considered. If every
            // latest-start period has already ended, the search moves on to later starts.
            if (priorMatches.Length == 1)
            {
                return new EmploymentPayDateResolution(true, requested, requested, priorMatches[0]);
            }
            if (priorMatches.Length > 1)
            {
                return new EmploymentPayDateResolution(false, requested, requested, null,
                    "More than one employment is effective on the requested date.");
            }
        }

        // Example: requested day 5, the latest prior period ended day 3, the next starts day 8.
        // With through day 14 the result is day 8; with through day 7 there is no candidate and
        // resolution fails.
        var candidates = current.Periods
            .Where(period => period.EmployeeId == employeeId &&
                period.StartDate > requested &&
                period.StartDate <= through)
            .OrderBy(period => period.StartDate)
            .ToArray();
        if (candidates.Length == 0)
        {
            return new EmploymentPayDateResolution(false, requested, requested, null,
                "The Effective date and selected pay period do not resolve to one explicit employment.");
        }

        // Only the earliest candidate start counts. Two periods on that start make the result
        // ambiguous, even if a later single start also falls in range.
        var firstStart = candidates[0].StartDate;
        var firstMatches = candidates.Where(period => period.StartDate == firstStart).ToArray();
        return firstMatches.Length == 1
            ? new EmploymentPayDateResolution(true, requested, firstStart, firstMatches[0])
            : new EmploymentPayDateResolution(false, requested, requested, null,
                "More than one employment begins on the first applicable date.");
    }

    /// <summary>
    /// Replaces, as a whole, the employee's transitions inside one Host employment with the desired
    /// list. The period is found by exact employer and start. Transitions outside that period and
    /// other employees' transitions are kept unchanged.
    /// </summary>
    public EmploymentTimelinePlan PlanReconcilePayTimeline(
        EmploymentTimelineState state,
        int employeeId,
        int expectedEmployerId,
        DateTime employmentStartDate,
        IReadOnlyCollection<EmploymentPayTransition> desiredTransitions)
    {
        var original = state.Normalize();
        var start = employmentStartDate.Date;
        var issues = new List<EmploymentTimelineIssue>();
        // Counting the matches gives distinct not-found and ambiguous errors; both end the plan at
        // once.
        var matches = original.Periods
            .Where(a => a.EmployeeId == employeeId && a.EmployerId == expectedEmployerId && a.StartDate == start)
            .ToArray();
        if (matches.Length != 1)
        {
            issues.Add(Error(matches.Length == 0
                    ? EmploymentTimelineIssueCode.EmploymentNotFound
                    : EmploymentTimelineIssueCode.EmploymentAmbiguous,
                matches.Length == 0
                    ? "The expected Host employment was not found."
                    : "More than one Host employment matches the requested boundary.", employeeId, start));
            return new EmploymentTimelinePlan(original, original, issues, []);
        }

        var period = matches[0];
        // A null list is treated as empty, which then fails the anchor check. The list is sorted
        // by date so the redundancy pass below can walk it in order.
        var desired = (desiredTransitions ?? Array.Empty<EmploymentPayTransition>())
            .Select(transition => transition.Normalize())
            .OrderBy(transition => transition.EffectiveDate)
            .ToArray();
        if (desired.Any(transition => transition.EmployeeId != employeeId))
        {
            issues.Add(Error(EmploymentTimelineIssueCode.InvalidEmployee,
                "Every desired pay transition must belong to the Host employee.", employeeId, start));
        }
        if (desired.GroupBy(transition => transition.EffectiveDate).Any(group => group.Count() > 1))
        {
            issues.Add(Error(EmploymentTimelineIssueCode.PayTransitionCollision,
                "The desired pay timeline contains duplicate effective dates.", employeeId, start));
        }
        // The desired list has to restate the anchor, because every existing transition inside the
        // period is replaced.
        if (!desired.Any(transition => transition.EffectiveDate == period.StartDate))
        {
            issues.Add(Error(EmploymentTimelineIssueCode.MissingPayAnchor,
                "The desired pay timeline must include the employment-start anchor.", employeeId, period.StartDate));
        }
        foreach (var transition in desired)
        {
            // Each desired date must fall inside the selected period under the latest-start rule.
            // A date covered by a later period, or past the termination date, is rejected.
            if (!ContainsEffective(original, period, transition.EffectiveDate))
            {
                issues.Add(Error(EmploymentTimelineIssueCode.PayTransitionOutsideEmployment,
                    "A desired pay transition falls outside the selected employment.",
                    employeeId, transition.EffectiveDate));
            }
            // Policy issues from every transition are collected, so one run reports all the
            // invalid setups together.
            issues.AddRange(paySetupPolicy.Validate(transition.Setup, employeeId, transition.EffectiveDate));
        }
        if (issues.Any(IsError))
        {
            return new EmploymentTimelinePlan(original, original, issues, []);
        }

        // Drops consecutive repeats but always keeps the anchor. Example: A at start, A on day 10,
        // B on day 20 keeps A at start and B on day 20.
        var desiredMinusRedundant = new List<EmploymentPayTransition>();
        EmploymentPaySetup? current = null;
        foreach (var transition in desired)
        {
            if (transition.EffectiveDate == period.StartDate || current is null || transition.Setup != current)
            {
                desiredMinusRedundant.Add(transition);
            }
            current = transition.Setup;
        }
        // The test runs against the original state, so everything the employee had inside the
        // period is removed, including transitions the desired list leaves out.
        var retained = original.PayTransitions.Where(transition =>
            transition.EmployeeId != employeeId || !ContainsEffective(original, period, transition.EffectiveDate));
        // This path only normalizes and does not run redundant-transition pruning; the loop above
        // does that pruning for the desired part.
        var proposed = new EmploymentTimelineState(original.Periods, retained.Concat(desiredMinusRedundant).ToArray()).Normalize();
        return Success(original, proposed, issues);
    }

    /// <summary>
    /// Makes sure one Host employment for the expected employer covers the required work date, then
    /// applies the desired pay timeline to it. When no such employment covers the date, a matching
    /// later Host period is pulled back to the start, or a new period is created. It then clears
    /// orphaned earlier pay, reconciles, and shortens to the termination date if one is given.
    /// </summary>
    public EmploymentTimelinePlan PlanRepairHostedEmploymentPayTimeline(
        EmploymentTimelineState state,
        int employeeId,
        int contractorId,
        int expectedEmployerId,
        DateTime employmentStartDate,
        DateTime requiredDate,
        DateTime? employmentTerminationDate,
        IReadOnlyCollection<EmploymentPayTransition> desiredTransitions)
    {
        var original = state.Normalize();
        var start = employmentStartDate.Date;
        var required = requiredDate.Date;
        var termination = employmentTerminationDate?.Date;
        // The date order start ≤ required ≤ termination must hold before any lookup is made.
        if (start > required)
        {
            return EmploymentTimelinePlan.Failed(original, [Error(
                EmploymentTimelineIssueCode.InvalidEmploymentDates,
                "The Host employment start cannot be after its required work date.", employeeId, start)]);
        }
        if (termination.HasValue && termination.Value < required)
        {
            return EmploymentTimelinePlan.Failed(original, [Error(
                EmploymentTimelineIssueCode.InvalidEmploymentDates,
                "The Host employment cannot terminate before its required work date.", employeeId, termination.Value)]);
        }

        // The extra employee filter repeats what EffectiveMatches already applies; the employer
        // filter keeps only Host periods.
        var effectiveMatches = EffectiveMatches(original, employeeId, required)
            .Where(period => period.EmployeeId == employeeId && period.EmployerId == expectedEmployerId)
            .ToArray();
        if (effectiveMatches.Length > 1)
        {
            return EmploymentTimelinePlan.Failed(original, [Error(
                EmploymentTimelineIssueCode.EmploymentAmbiguous,
                "More than one Host employment contains the required work date.", employeeId, required)]);
        }

        var working = original;
        EmploymentTimelinePeriod target;
        if (effectiveMatches.Length == 1)
        {
            target = effectiveMatches[0];
            // An existing Host employment must still begin on the stated start. Otherwise the
            // state the caller prepared against has moved, and nothing is repaired.
            if (target.StartDate != start)
            {
                return EmploymentTimelinePlan.Failed(original, [Error(
                    EmploymentTimelineIssueCode.InvalidEmploymentDates,
                    "The Host employment boundary changed while the repair was being prepared.",
                    employeeId, start)]);
            }
        }
        else
        {
            // The employee's first period after the start, under any employer. Depending on it, an
            // existing Host period is moved earlier or a new period is bounded.
            var firstLater = original.Periods
                .Where(period => period.EmployeeId == employeeId && period.StartDate > start)
                .OrderBy(period => period.StartDate)
                .FirstOrDefault();
            // The next period is the same Host and contractor, so it is stretched back to the
            // start instead of a second period being created.
            if (firstLater is not null && firstLater.EmployerId == expectedEmployerId &&
                firstLater.ContractorId == contractorId)
            {
                // The start anchor's setup is taken from the desired list; it must appear exactly
                // once, and a null list yields the missing-anchor error.
                var desiredAnchors = desiredTransitions?
                    .Select(transition => transition.Normalize())
                    .Where(transition => transition.EffectiveDate == start)
                    .ToArray() ?? Array.Empty<EmploymentPayTransition>();
                if (desiredAnchors.Length != 1)
                {
                    return EmploymentTimelinePlan.Failed(original, [Error(
                        desiredAnchors.Length == 0
                            ? EmploymentTimelineIssueCode.MissingPayAnchor
                            : EmploymentTimelineIssueCode.PayTransitionCollision,
                        desiredAnchors.Length == 0
                            ? "The desired Host pay timeline must include its employment-start anchor."
                            : "The desired Host pay timeline contains more than one employment-start anchor.",
                        employeeId, start)]);
                }

                // A move to an earlier start keeps the old anchor as an ordinary transition at the
                // old start. Reconcile later replaces all transitions inside the period anyway.
                var adjusted = PlanAdjustEmploymentStartAndPaySetup(
                    original, employeeId, expectedEmployerId, firstLater.StartDate,
                    start, desiredAnchors[0].Setup);
                if (!adjusted.Success)
                {
                    return new EmploymentTimelinePlan(original, original, adjusted.Issues, []);
                }
                working = adjusted.Proposed;
                // The moved period is read back from the working state, so its termination and
                // identity are exactly what the adjustment produced.
                target = working.Periods.Single(period =>
                    period.EmployeeId == employeeId && period.EmployerId == expectedEmployerId && period.StartDate == start);
            }
            else
            {
                // The new period ends the day before the next period or at the termination date,
                // whichever is earlier. Example: start day 1, required day 5, next period on day 4
                // gives end day 3, which is before day 5, so it fails.
                var projectedEnd = firstLater?.StartDate.AddDays(-1);
                if (termination.HasValue && (!projectedEnd.HasValue || termination < projectedEnd))
                {
                    projectedEnd = termination;
                }
                if (projectedEnd.HasValue && projectedEnd.Value < required)
                {
                    return EmploymentTimelinePlan.Failed(original, [Error(
                        EmploymentTimelineIssueCode.EmploymentNotFound,
                        "A later employment begins before the required Host work date.", employeeId, required)]);
                }
                target = new EmploymentTimelinePeriod(employeeId, contractorId, expectedEmployerId, start, projectedEnd);
                var desiredAnchors = desiredTransitions?
                    .Select(transition => transition.Normalize())
                    .Where(transition => transition.EffectiveDate == start)
                    .ToArray() ?? Array.Empty<EmploymentPayTransition>();
                if (desiredAnchors.Length != 1)
                {
                    return EmploymentTimelinePlan.Failed(original, [Error(
                        desiredAnchors.Length == 0
                            ? EmploymentTimelineIssueCode.MissingPayAnchor
                            : EmploymentTimelineIssueCode.PayTransitionCollision,
                        desiredAnchors.Length == 0
                            ? "The desired Host pay timeline must include its employment-start anchor."
                            : "The desired Host pay timeline contains more than one employment-start anchor.",
                        employeeId, start)]);
                }
                // The begin path closes an open predecessor and anchors the new period with the
                // chosen setup.
                var created = PlanBeginSubsequentEmployment(original, target, desiredAnchors[0].Setup);
                if (!created.Success)
                {
                    return new EmploymentTimelinePlan(original, original, created.Issues, []);
                }
                working = created.Proposed;
            }
        }

        var repairIssues = new List<EmploymentTimelineIssue>();
        // A transition before the target start that no employment covers is orphaned pay.
        // PlanRepairInitialPayAnchor removes such transitions, but it fails when any other period
        // of the employee starts on or before the target.
        if (working.PayTransitions.Any(transition =>
                transition.EmployeeId == employeeId &&
                transition.EffectiveDate < target.StartDate &&
                EffectiveMatches(working, employeeId, transition.EffectiveDate).Count == 0))
        {
            var repair = PlanRepairInitialPayAnchor(working, employeeId, expectedEmployerId, target.StartDate);
            if (!repair.Success)
            {
                return new EmploymentTimelinePlan(original, original, repair.Issues, []);
            }
            working = repair.Proposed;
            repairIssues.AddRange(repair.Issues);
        }

        // The null-forgiving operator only silences the compiler; reconcile itself treats a null
        // list as empty and then reports the missing anchor.
        var reconcile = PlanReconcilePayTimeline(
            working, employeeId, expectedEmployerId, target.StartDate, desiredTransitions!);
        if (!reconcile.Success)
        {
            return new EmploymentTimelinePlan(original, original, reconcile.Issues, []);
        }
        var proposed = reconcile.Proposed;
        // The period is terminated only when it is open or ends after the requested termination; a
        // period that already ends on or before that date is left as it is.
        if (termination.HasValue && (!target.TerminationDate.HasValue || target.TerminationDate > termination))
        {
            var ended = PlanTerminateEmployment(
                proposed, employeeId, expectedEmployerId, target.StartDate, termination.Value);
            if (!ended.Success)
            {
                return new EmploymentTimelinePlan(original, original, ended.Issues, []);
            }
            proposed = ended.Proposed;
        }
        // The change list is diffed against the caller's original state. Issues from the anchor
        // repair and the reconcile step are returned together.
        return Success(original, proposed, repairIssues.Concat(reconcile.Issues).ToArray());
    }

    /// <summary>
    /// Moves an employment's start and carries its existing anchor setup to the new date. Later
    /// transitions stay where they are.
    /// </summary>
    public EmploymentTimelinePlan PlanChangeEmploymentStart(
        EmploymentTimelineState state,
        int employeeId,
        int? employerId,
        DateTime oldStartDate,
        DateTime newStartDate)
    {
        var original = state.Normalize();
        var oldStart = oldStartDate.Date;
        var newStart = newStartDate.Date;
        var issues = new List<EmploymentTimelineIssue>();
        // The match needs the exact employer; a null employer matches only periods with a null
        // employer. More than one match makes SingleOrDefault throw.
        var period = original.Periods.SingleOrDefault(a =>
            a.EmployeeId == employeeId && a.EmployerId == employerId && a.StartDate == oldStart);
        if (period is null)
        {
            issues.Add(Error(EmploymentTimelineIssueCode.EmploymentNotFound,
                "Employment was not found at the stated start date.", employeeId, oldStart));
            return new EmploymentTimelinePlan(original, original, issues, []);
        }
        // Without an anchor there is no setup to carry, so the move is refused.
        if (!HasAnchor(original, period))
        {
            issues.Add(Error(EmploymentTimelineIssueCode.MissingPayAnchor,
                "The employment has no pay anchor on its start date.", employeeId, oldStart));
            return new EmploymentTimelinePlan(original, original, issues, []);
        }

        var moved = (period with { StartDate = newStart }).Normalize();
        issues.AddRange(ValidatePeriod(moved));
        // Any other period of the employee already on the new start blocks the move, whatever its
        // employer.
        if (original.Periods.Any(a => a.EmployeeId == employeeId && a.StartDate != oldStart &&
                                      a.StartDate == moved.StartDate))
        {
            issues.Add(Error(EmploymentTimelineIssueCode.EmploymentAmbiguous,
                "Another employment already begins on the new start date.", employeeId, newStart));
        }

        // Found because HasAnchor succeeded above; Single throws if the employee has several
        // transitions on that date.
        var oldAnchor = original.PayTransitions.Single(a => a.EmployeeId == employeeId && a.EffectiveDate == oldStart);
        // A transition already on the new start with the same setup is simply merged into the
        // moved anchor; a different setup is a collision.
        var occupied = original.PayTransitions.SingleOrDefault(a =>
            a.EmployeeId == employeeId && a.EffectiveDate == newStart && a.EffectiveDate != oldStart);
        if (occupied is not null && occupied.Setup != oldAnchor.Setup)
        {
            issues.Add(Error(EmploymentTimelineIssueCode.PayTransitionCollision,
                "A different pay transition already exists on the new start date.", employeeId, newStart));
        }
        // Moving the start later must not leave transitions before the new start. Example: anchor
        // day 10, transition day 12, new start day 15 is refused. Moving earlier passes this
        // check.
        if (newStart > oldStart && original.PayTransitions.Any(a =>
                a.EmployeeId == employeeId && a.EffectiveDate > oldStart && a.EffectiveDate < newStart))
        {
            issues.Add(Error(EmploymentTimelineIssueCode.PayTransitionsWouldFallOutsideEmployment,
                "Moving the start later would strand one or more pay transitions. Correct those transitions explicitly first.",
                employeeId, newStart));
        }
        if (issues.Any(IsError))
        {
            return new EmploymentTimelinePlan(original, original, issues, []);
        }

        // Because changes are keyed by employee and start, DescribeChanges reports the move as
        // removing one employment and adding another.
        var periods = original.Periods
            .Where(a => a.EmployeeId != employeeId || a.StartDate != oldStart)
            .Append(moved)
            .ToArray();
        // Both the old anchor and anything on the new start are dropped, and the carried setup is
        // added at the new start.
        var transitions = original.PayTransitions
            .Where(a => a.EmployeeId != employeeId || (a.EffectiveDate != oldStart && a.EffectiveDate != newStart))
            .Append(new EmploymentPayTransition(employeeId, newStart, oldAnchor.Setup))
            .ToArray();
        var proposed = NormalizeRedundantTransitions(new EmploymentTimelineState(periods, transitions));
        return Success(original, proposed, issues);
    }

    /// <summary>
    /// Plans an atomic Hire/Employment card after the explicit initial pay condition has been chosen.
    /// An existing identical pay transition makes the same request idempotent.
    /// </summary>
    public EmploymentTimelinePlan PlanAdjustEmploymentStartAndPaySetup(
        EmploymentTimelineState state,
        int employeeId,
        int? employerId,
        DateTime oldStartDate,
        DateTime newStartDate,
        EmploymentPaySetup paySetup)
    {
        // Moves the start and sets a new anchor setup in one plan. Unlike
        // PlanChangeEmploymentStart, it needs no existing anchor and overwrites any transition on
        // the new start without a collision check.
        var original = state.Normalize();
        var oldStart = oldStartDate.Date;
        var newStart = newStartDate.Date;
        var updated = paySetup.Normalize();
        // The policy judges the setup at the new start, where it will take effect.
        var issues = paySetupPolicy.Validate(updated, employeeId, newStart).ToList();
        var period = original.Periods.SingleOrDefault(a =>
            a.EmployeeId == employeeId && a.EmployerId == employerId && a.StartDate == oldStart);
        if (period is null)
        {
            issues.Add(Error(EmploymentTimelineIssueCode.EmploymentNotFound,
                "Employment was not found at the stated start date.", employeeId, oldStart));
            return new EmploymentTimelinePlan(original, original, issues, []);
        }

        // The normalized moved period goes through the same validation and sibling-start check as
        // a plain start change.
        var moved = (period with { StartDate = newStart }).Normalize();
        issues.AddRange(ValidatePeriod(moved));
        if (original.Periods.Any(a =>
            a.EmployeeId == employeeId && a.StartDate != oldStart && a.StartDate == moved.StartDate))
        {
            issues.Add(Error(EmploymentTimelineIssueCode.EmploymentAmbiguous,
                "Another employment already begins on the new start date.", employeeId, newStart));
        }
        // As with a plain start change, a later start must not strand transitions between the old
        // and new starts.
        if (newStart > oldStart && original.PayTransitions.Any(a =>
                a.EmployeeId == employeeId && a.EffectiveDate > oldStart && a.EffectiveDate < newStart))
        {
            issues.Add(Error(EmploymentTimelineIssueCode.PayTransitionsWouldFallOutsideEmployment,
                "Moving the start later would strand one or more pay transitions. Correct those transitions explicitly first.",
                employeeId, newStart));
        }
        if (issues.Any(IsError))
        {
            return new EmploymentTimelinePlan(original, original, issues, []);
        }

        var periods = original.Periods
            .Where(a => a.EmployeeId != employeeId || a.StartDate != oldStart)
            .Append(moved)
            .ToArray();
        var oldAnchor = original.PayTransitions.SingleOrDefault(a =>
            a.EmployeeId == employeeId && a.EffectiveDate == oldStart);
        // With equal starts this just rewrites the anchor, so an identical repeated request
        // produces no changes.
        var transitions = original.PayTransitions
            .Where(a => a.EmployeeId != employeeId || (a.EffectiveDate != oldStart && a.EffectiveDate != newStart))
            .Append(new EmploymentPayTransition(employeeId, newStart, updated));
        // When the start moves earlier, the old anchor is kept at the old start, so the former
        // setup resumes there. Example: old start day 10 with A, new start day 5 with B gives B on
        // day 5 and A on day 10. Pruning drops A on day 10 when A equals B.
        if (newStart < oldStart && oldAnchor is not null)
        {
            transitions = transitions.Append(oldAnchor);
        }
        var proposed = NormalizeRedundantTransitions(new EmploymentTimelineState(periods, transitions.ToArray()));
        return Success(original, proposed, issues);
    }

    /// <summary>
    /// Sets a termination date on one employment, either shortening or extending it. It refuses
    /// when a later transition would then lie outside every employment.
    /// </summary>
    public EmploymentTimelinePlan PlanTerminateEmployment(
        EmploymentTimelineState state,
        int employeeId,
        int? employerId,
        DateTime employmentStartDate,
        DateTime terminationDate)
    {
        var original = state.Normalize();
        var start = employmentStartDate.Date;
        var termination = terminationDate.Date;
        var issues = new List<EmploymentTimelineIssue>();
        var period = original.Periods.SingleOrDefault(a =>
            a.EmployeeId == employeeId && a.EmployerId == employerId && a.StartDate == start);
        if (period is null)
        {
            issues.Add(Error(EmploymentTimelineIssueCode.EmploymentNotFound,
                "Employment was not found at the stated start date.", employeeId, start));
            return new EmploymentTimelinePlan(original, original, issues, []);
        }

        // ValidatePeriod rejects a termination date before the start.
        var closed = (period with { TerminationDate = termination }).Normalize();
        issues.AddRange(ValidatePeriod(closed));
        if (issues.Any(IsError))
        {
            return new EmploymentTimelinePlan(original, original, issues, []);
        }

        var proposedPeriods = original.Periods
            .Where(a => a.EmployeeId != employeeId || a.StartDate != start)
            .Append(closed)
            .ToArray();
        // Only transitions after the termination count. One that a later period still covers under
        // the proposed periods is fine; the earliest one left uncovered is the one reported.
        var stranded = original.PayTransitions
            .Where(a => a.EmployeeId == employeeId && a.EffectiveDate > termination)
            .OrderBy(a => a.EffectiveDate)
            .FirstOrDefault(a => !EffectiveMatches(new EmploymentTimelineState(proposedPeriods, original.PayTransitions), employeeId, a.EffectiveDate).Any());
        if (stranded is not null)
        {
            issues.Add(Error(EmploymentTimelineIssueCode.PayTransitionsWouldFallOutsideEmployment,
                "Termination would leave a later pay transition outside employment. Correct or remove it explicitly first.",
                employeeId, stranded.EffectiveDate));
            return new EmploymentTimelinePlan(original, original, issues, []);
        }

        // Pruning runs with the proposed periods, so transitions that now fall outside the period
        // are kept as orphans rather than merged.
        var proposed = NormalizeRedundantTransitions(new EmploymentTimelineState(proposedPeriods, original.PayTransitions));
        return Success(original, proposed, issues);
    }

    public EmploymentTimelinePlan PlanExtendEmploymentAndPaySetup(
        EmploymentTimelineState state,
        int employeeId,
        int? employerId,
        DateTime employmentStartDate,
        DateTime newTerminationDate,
        DateTime payEffectiveDate,
        EmploymentPaySetup paySetup)
    {
        // Extends, or keeps, the termination and in the same plan adds or replaces a transition on
        // the pay effective date inside the extended range.
        var current = state.Normalize();
        var start = employmentStartDate.Date;
        var termination = newTerminationDate.Date;
        var effective = payEffectiveDate.Date;
        var updated = paySetup.Normalize();
        var issues = paySetupPolicy.Validate(updated, employeeId, effective).ToList();
        var period = current.Periods.SingleOrDefault(item => item.EmployeeId == employeeId && item.EmployerId == employerId && item.StartDate == start);
        // When the employment is missing, only the not-found issue is returned; policy issues
        // gathered so far are not included.
        if (period is null)
        {
            return EmploymentTimelinePlan.Failed(current, [Error(EmploymentTimelineIssueCode.EmploymentNotFound,
                "Employment was not found at the stated start date.", employeeId, start)]);
        }
        if (!HasAnchor(current, period))
        {
            issues.Add(Error(EmploymentTimelineIssueCode.MissingPayAnchor,
                "The employment has no pay anchor on its start date.", employeeId, start));
        }
        // The effective date must lie inside the extended period: start ≤ effective ≤ new
        // termination. Example: days 1 to 20 with effective day 15 passes; termination day 12 with
        // effective day 15 fails.
        if (termination < start || effective < start || effective > termination)
        {
            issues.Add(Error(EmploymentTimelineIssueCode.InvalidEmploymentDates,
                "The extended employment must contain the pay effective date.", employeeId, effective));
        }
        // An open period has no termination to compare against, so this check applies only to a
        // period that already has one.
        if (period.TerminationDate is not null && termination < period.TerminationDate.Value.Date)
        {
            issues.Add(Error(EmploymentTimelineIssueCode.InvalidEmploymentDates,
                "This operation cannot shorten employment.", employeeId, termination));
        }
        var extended = period with { TerminationDate = termination };
        if (issues.Any(IsError))
        {
            return new EmploymentTimelinePlan(current, current, issues, []);
        }

        // The period is replaced by record equality, so every record equal to the one found
        // becomes the extended version.
        var periods = current.Periods.Select(item => item == period ? extended : item).ToArray();
        // The transition on the effective date is replaced, or added when none exists there.
        var transitions = current.PayTransitions
            .Where(item => item.EmployeeId != employeeId || item.EffectiveDate != effective)
            .Append(new EmploymentPayTransition(employeeId, effective, updated))
            .ToArray();
        var proposed = NormalizeRedundantTransitions(new EmploymentTimelineState(periods, transitions));
        return Success(current, proposed, issues);
    }

    public EmploymentTimelinePlan PlanCorrectEmploymentContractor(
        EmploymentTimelineState state,
        int employeeId,
        int oldContractorId,
        int newContractorId,
        int? newEmployerId,
        DateTime employmentStartDate)
    {
        // Changes only the contractor of the employment that the old contractor and start
        // identify. Pay transitions are left alone.
        var current = state.Normalize();
        var start = employmentStartDate.Date;
        var period = current.Periods.SingleOrDefault(a =>
            a.EmployeeId == employeeId && a.ContractorId == oldContractorId && a.StartDate == start);
        if (period is null)
        {
            return EmploymentTimelinePlan.Failed(current, [Error(EmploymentTimelineIssueCode.EmploymentNotFound,
                "Employment was not found for the stated contractor and start date.", employeeId, start)]);
        }
        // The employer given must equal the current one, null included; an employer change is
        // refused here.
        if (period.EmployerId != newEmployerId)
        {
            return EmploymentTimelinePlan.Failed(current, [Error(EmploymentTimelineIssueCode.InvalidEmployer,
                "A contractor correction cannot change the employer; begin a new employment instead.", employeeId, start)]);
        }

        // The key of employee and start is unchanged, so the change list shows one
        // UpdateEmployment.
        var corrected = period with { ContractorId = newContractorId };
        var proposed = new EmploymentTimelineState(
            current.Periods.Select(a => a == period ? corrected : a).ToArray(), current.PayTransitions).Normalize();
        return Success(current, proposed, []);
    }

    /// <summary>
    /// Fully corrects endpoint Hire/Employment identity.
    /// </summary>
    public EmploymentTimelinePlan PlanCorrectEmploymentAssignment(
        EmploymentTimelineState state,
        int employeeId,
        int oldContractorId,
        int newContractorId,
        int? newEmployerId,
        DateTime employmentStartDate)
    {
        // Changes contractor and employer together on the single employment that the old
        // contractor and start identify. No pay transitions are touched.
        var current = state.Normalize();
        var start = employmentStartDate.Date;
        // Counting the matches separates not-found from ambiguous; both cause failure.
        var matches = current.Periods
            .Where(period => period.EmployeeId == employeeId &&
                period.ContractorId == oldContractorId && period.StartDate == start)
            .ToArray();
        if (matches.Length != 1)
        {
            return EmploymentTimelinePlan.Failed(current, [Error(
                matches.Length == 0
                    ? EmploymentTimelineIssueCode.EmploymentNotFound
                    : EmploymentTimelineIssueCode.EmploymentAmbiguous,
                matches.Length == 0
                    ? "Employment was not found for the stated Contractor and start date."
                    : "More than one employment matches the stated Contractor and start date.",
                employeeId, start)]);
        }
        // Zero is accepted as a contractor here; only negative values are rejected.
        if (newContractorId < 0)
        {
            return EmploymentTimelinePlan.Failed(current, [Error(
                EmploymentTimelineIssueCode.InvalidContractor,
                "The corrected Contractor is invalid.", employeeId, start)]);
        }

        var selected = matches[0];
        // Unlike PlanCorrectEmploymentContractor, the employer may change here, null included.
        var corrected = selected with { ContractorId = newContractorId, EmployerId = newEmployerId };
        var proposed = new EmploymentTimelineState(
            current.Periods.Select(period => period == selected ? corrected : period).ToArray(),
            current.PayTransitions).Normalize();
        return Success(current, proposed, Array.Empty<EmploymentTimelineIssue>());
    }

    public EmploymentTimelinePlan PlanRemoveErroneousEmployment(
        EmploymentTimelineState state,
        int employeeId,
        int contractorId,
        DateTime employmentStartDate)
    {
        // Removes one employment along with the pay transitions dated inside the span it covered.
        var current = state.Normalize();
        var start = employmentStartDate.Date;
        var period = current.Periods.SingleOrDefault(a =>
            a.EmployeeId == employeeId && a.ContractorId == contractorId && a.StartDate == start);
        if (period is null)
        {
            return EmploymentTimelinePlan.Failed(current, [Error(EmploymentTimelineIssueCode.EmploymentNotFound,
                "Employment was not found for the stated contractor and start date.", employeeId, start)]);
        }
        // The next later start bounds an open period's span.
        var nextStart = current.Periods
            .Where(a => a.EmployeeId == employeeId && a.StartDate > start)
            .OrderBy(a => a.StartDate)
            .Select(a => (DateTime?)a.StartDate)
            .FirstOrDefault();
        // The span ends at the termination date, else the day before the next start, else it has
        // no end. Example: open period on day 10 with the next on day 30 removes transitions on
        // days 10 to 29; an open last period removes all later ones.
        var end = period.TerminationDate ?? (nextStart?.AddDays(-1) ?? DateTime.MaxValue.Date);
        // Periods are removed by record inequality, so every record equal to the one found goes.
        // Transitions before the start or after the span remain.
        var proposed = new EmploymentTimelineState(
            current.Periods.Where(a => a != period).ToArray(),
            current.PayTransitions
                .Where(a => a.EmployeeId != employeeId || a.EffectiveDate < start || a.EffectiveDate > end)
                .ToArray()).Normalize();
        return Success(current, proposed, []);
    }

    /// <summary>
    /// Atomically replaces pay setup for a selected employment segment. When that segment has a successor,
    /// the following condition is explicitly restored by default; otherwise it would silently extend past
    /// the selected employment end.
    /// </summary>
    public EmploymentTimelinePlan PlanCorrectPaySetupPeriod(
        EmploymentTimelineState state,
        int employeeId,
        int? employerId,
        DateTime from,
        DateTime through,
        EmploymentPaySetup paySetup)
    {
        // Replaces the setup across a range inside one employment. The setup that was in effect
        // the day after the range is written back explicitly when that day is still in the same
        // employment.
        var current = state.Normalize();
        var start = from.Date;
        var end = through.Date;
        var updated = paySetup.Normalize();
        // The policy checks the new setup at the first day of the range.
        var issues = paySetupPolicy.Validate(updated, employeeId, start).ToList();
        if (end < start)
        {
            issues.Add(Error(EmploymentTimelineIssueCode.InvalidCorrectionPeriod,
                "The correction end date cannot be before its start date.", employeeId, start));
            return new EmploymentTimelinePlan(current, current, issues, []);
        }

        // Both ends are resolved for the given employer, and each may add its own not-found or
        // ambiguous issue.
        var startPeriod = ResolveEmployment(current, employeeId, employerId, start, issues);
        var endPeriod = ResolveEmployment(current, employeeId, employerId, end, issues);
        // The two ends must fall in the same employment, compared by start date.
        if (startPeriod is not null && endPeriod is not null && startPeriod.StartDate != endPeriod.StartDate)
        {
            issues.Add(Error(EmploymentTimelineIssueCode.InvalidCorrectionPeriod,
                "A pay correction cannot cross an employment boundary.", employeeId, start));
        }
        var period = startPeriod;
        if (period is not null && !HasAnchor(current, period))
        {
            issues.Add(Error(EmploymentTimelineIssueCode.MissingPayAnchor,
                "The employment has no pay anchor on its start date.", employeeId, period.StartDate));
        }
        if (issues.Any(IsError) || period is null)
        {
            return new EmploymentTimelinePlan(current, current, issues, []);
        }

        // The setup for the day after the range is read from the unchanged state, before any
        // transitions are removed. Example: A on day 1, B on day 10; correcting days 5 to 12 to C
        // gives A on day 1, C on day 5 and B on day 13.
        var restoreDate = end.AddDays(1);
        // When the range ends on the period's last day, the day after is outside it, so nothing is
        // restored.
        var successorSetup = ContainsEffective(current, period, restoreDate)
            ? GetEffectivePaySetup(current, period, restoreDate)
            : null;
        // Every transition of the employee inside the range is dropped, so only the corrected
        // setup remains there.
        var transitions = current.PayTransitions
            .Where(a => a.EmployeeId != employeeId || a.EffectiveDate < start || a.EffectiveDate > end)
            .ToList();
        transitions.RemoveAll(a => a.EmployeeId == employeeId && a.EffectiveDate == start);
        // When the range starts on the period start, this replaces the anchor itself.
        transitions.Add(new EmploymentPayTransition(employeeId, start, updated));
        // Any transition already on the restore date is removed first; it was the very one
        // supplying the successor setup, so restoring it does not change its value.
        if (successorSetup is not null)
        {
            transitions.RemoveAll(a => a.EmployeeId == employeeId && a.EffectiveDate == restoreDate);
            transitions.Add(new EmploymentPayTransition(employeeId, restoreDate, successorSetup));
        }
        var proposed = NormalizeRedundantTransitions(new EmploymentTimelineState(current.Periods, transitions));
        return Success(current, proposed, issues);
    }

    public EmploymentTimelinePlan PlanMovePayTransition(
        EmploymentTimelineState state,
        int employeeId,
        int? employerId,
        DateTime oldEffectiveDate,
        DateTime newEffectiveDate)
    {
        // Moves one transition to another date inside the same employment; the anchor cannot be
        // moved this way.
        var current = state.Normalize();
        var oldDay = oldEffectiveDate.Date;
        var newDay = newEffectiveDate.Date;
        // Found by employee and date alone; both dates are then resolved for the employer.
        var existing = current.PayTransitions.SingleOrDefault(a =>
            a.EmployeeId == employeeId && a.EffectiveDate == oldDay);
        if (existing is null)
        {
            return EmploymentTimelinePlan.Failed(current, [Error(EmploymentTimelineIssueCode.PayTransitionNotFound,
                "Employment pay setup was not found at the old effective date.", employeeId, oldDay)]);
        }

        var issues = new List<EmploymentTimelineIssue>();
        var oldPeriod = ResolveEmployment(current, employeeId, employerId, oldDay, issues);
        var newPeriod = ResolveEmployment(current, employeeId, employerId, newDay, issues);
        // A transition on the period start is the anchor; it moves only with an employment start
        // change.
        if (oldPeriod is not null && oldDay == oldPeriod.StartDate)
        {
            issues.Add(Error(EmploymentTimelineIssueCode.PayAnchorRequiresEmploymentCommand,
                "The employment pay anchor moves only with an employment start-date command.", employeeId, oldDay));
        }
        // The two dates must resolve to the same employment, compared by start.
        if (oldPeriod is not null && newPeriod is not null && oldPeriod.StartDate != newPeriod.StartDate)
        {
            issues.Add(Error(EmploymentTimelineIssueCode.PayTransitionOutsideEmployment,
                "A pay transition cannot be moved across an employment boundary.", employeeId, newDay));
        }
        // Moving onto an occupied date is refused, e.g. onto the period start, where the anchor
        // sits. Moving onto the same date passes and changes nothing.
        if (oldDay != newDay && current.PayTransitions.Any(a => a.EmployeeId == employeeId && a.EffectiveDate == newDay))
        {
            issues.Add(Error(EmploymentTimelineIssueCode.PayTransitionCollision,
                "Another pay transition already exists at the new effective date.", employeeId, newDay));
        }
        if (issues.Any(IsError))
        {
            return new EmploymentTimelinePlan(current, current, issues, []);
        }

        // The record is copied with the new date; pruning may then drop it if it now repeats the
        // setup before it.
        var proposed = NormalizeRedundantTransitions(new EmploymentTimelineState(current.Periods,
            current.PayTransitions
                .Where(a => a.EmployeeId != employeeId || a.EffectiveDate != oldDay)
                .Append(existing with { EffectiveDate = newDay })
                .ToArray()));
        return Success(current, proposed, issues);
    }

    public EmploymentTimelinePlan PlanRepairInitialPayAnchor(
        EmploymentTimelineState state,
        int employeeId,
        int? employerId,
        DateTime employmentStartDate)
    {
        // Drops the employee's transitions before the first employment and, when the start has no
        // anchor, creates one from the latest of them.
        var current = state.Normalize();
        var start = employmentStartDate.Date;
        var relatedPeriods = current.Periods.Where(a => a.EmployeeId == employeeId).ToArray();
        var target = relatedPeriods.SingleOrDefault(a => a.EmployerId == employerId && a.StartDate == start);
        if (target is null)
        {
            return EmploymentTimelinePlan.Failed(current, [Error(EmploymentTimelineIssueCode.EmploymentNotFound,
                "Employment was not found for the stated employer and start date.", employeeId, start)]);
        }
        // The repair is allowed only when this is the employee's sole period starting on or before
        // the stated date. An earlier or duplicate start makes the pre-start transitions
        // ambiguous.
        if (relatedPeriods.Any(a => a != target && a.StartDate <= start))
        {
            return EmploymentTimelinePlan.Failed(current, [Error(EmploymentTimelineIssueCode.EmploymentAmbiguous,
                "Pre-employment pay conditions cannot be repaired automatically because an earlier or duplicate-start employment exists.",
                employeeId, start)]);
        }
        var historicalTransitions = current.PayTransitions
            .Where(a => a.EmployeeId == employeeId && a.EffectiveDate < start)
            .OrderBy(a => a.EffectiveDate)
            .ToArray();
        // An existing anchor wins over the earlier transitions; SingleOrDefault throws if the date
        // holds several.
        var anchor = current.PayTransitions.SingleOrDefault(a => a.EmployeeId == employeeId && a.EffectiveDate == start);
        if (anchor is null && historicalTransitions.Length == 0)
        {
            return EmploymentTimelinePlan.Failed(current, [Error(EmploymentTimelineIssueCode.MissingPayAnchor,
                "The employment has no pay anchor and no earlier pay setup can be safely carried forward.", employeeId, start)]);
        }

        // Example: A on day 1, B on day 5, employment on day 8 without an anchor gives B on day 8.
        // With an anchor C on day 8, only C remains.
        var setup = anchor?.Setup ?? historicalTransitions[^1].Setup;
        var issues = paySetupPolicy.Validate(setup, employeeId, start).ToList();
        if (issues.Any(IsError))
        {
            return new EmploymentTimelinePlan(current, current, issues, []);
        }
        // All of the employee's transitions before the start are removed; those on or after it
        // stay.
        var transitions = current.PayTransitions
            .Where(a => a.EmployeeId != employeeId || a.EffectiveDate >= start)
            .ToList();
        // The existing anchor is already in the kept list, so a new one is added only when none
        // exists.
        if (anchor is null)
        {
            transitions.Add(new EmploymentPayTransition(employeeId, start, setup));
        }
        var proposed = new EmploymentTimelineState(current.Periods, transitions).Normalize();
        return Success(current, NormalizeRedundantTransitions(proposed), issues);
    }

    /// <summary>
    /// Adds an employment-start pay anchor only when the anchor is missing. The historical
    /// start date of an already-worked employment is not changed by this repair.
    /// </summary>
    public EmploymentTimelinePlan PlanInitializePayAnchor(
        EmploymentTimelineState state,
        int employeeId,
        int? employerId,
        DateTime employmentStartDate,
        EmploymentPaySetup paySetup)
    {
        // Adding the anchor is idempotent: an existing equal anchor succeeds with no changes,
        // while a different one is a collision.
        var current = state.Normalize();
        var start = employmentStartDate.Date;
        var updated = paySetup.Normalize();
        // Employment matching is exact on employer and start; counting separates not-found from
        // ambiguous.
        var matches = current.Periods.Where(period =>
            period.EmployeeId == employeeId && period.EmployerId == employerId && period.StartDate == start).ToArray();
        if (matches.Length != 1)
        {
            return EmploymentTimelinePlan.Failed(current, [Error(
                matches.Length == 0 ? EmploymentTimelineIssueCode.EmploymentNotFound : EmploymentTimelineIssueCode.EmploymentAmbiguous,
                matches.Length == 0 ? "Employment was not found for the stated employer and start date." :
                    "More than one employment matches the stated employer and start date.", employeeId, start)]);
        }
        var existing = current.PayTransitions.SingleOrDefault(transition =>
            transition.EmployeeId == employeeId && transition.EffectiveDate == start);
        if (existing is not null)
        {
            // The stored setup is normalized before comparing, so inputs that differ only in form
            // still count as equal.
            return existing.Setup.Normalize() == updated
                ? Success(current, current, [])
                : EmploymentTimelinePlan.Failed(current, [Error(
                    EmploymentTimelineIssueCode.PayTransitionCollision,
                    "Different initial conditions now exist on the employment start date.", employeeId, start)]);
        }
        var issues = paySetupPolicy.Validate(updated, employeeId, start).ToList();
        if (issues.Any(IsError))
        {
            return new EmploymentTimelinePlan(current, current, issues, []);
        }
        var proposed = NormalizeRedundantTransitions(new EmploymentTimelineState(current.Periods,
            current.PayTransitions.Append(new EmploymentPayTransition(employeeId, start, updated)).ToArray()));
        return Success(current, proposed, issues);
    }

    public EmploymentTimelinePlan PlanRemovePayTransition(
        EmploymentTimelineState state,
        int employeeId,
        int? employerId,
        DateTime effectiveDate)
    {
        // Deletes one non-anchor transition. A transition that no employment covers can be deleted
        // freely.
        var current = state.Normalize();
        var day = effectiveDate.Date;
        // The transition must exist before anything else is checked; SingleOrDefault throws if the
        // date holds several.
        if (current.PayTransitions.SingleOrDefault(a => a.EmployeeId == employeeId && a.EffectiveDate == day) is null)
        {
            return EmploymentTimelinePlan.Failed(current, [Error(EmploymentTimelineIssueCode.PayTransitionNotFound,
                "Employment pay setup was not found at that effective date.", employeeId, day)]);
        }
        var issues = new List<EmploymentTimelineIssue>();
        // With no covering employment, period stays null and the employer and anchor checks are
        // skipped.
        var matches = EffectiveMatches(current, employeeId, day).ToArray();
        if (matches.Length > 1)
        {
            issues.Add(Error(EmploymentTimelineIssueCode.EmploymentAmbiguous,
                "More than one employment contains the effective date.", employeeId, day));
        }
        var period = matches.Length == 1 ? matches[0] : null;
        // A null employer skips the employer check here, unlike ResolveEmployment, where null
        // matches only null.
        if (period is not null && employerId is not null && period.EmployerId != employerId)
        {
            issues.Add(Error(EmploymentTimelineIssueCode.EmploymentNotFound,
                "No employment for the expected employer contains the effective date.", employeeId, day));
        }
        // A transition on the covering period's start is its anchor and cannot be removed by
        // itself.
        if (period is not null && day == period.StartDate)
        {
            issues.Add(Error(EmploymentTimelineIssueCode.PayAnchorRequiresEmploymentCommand,
                "An employment pay anchor cannot be deleted; change or remove the employment instead.",
                employeeId, day));
        }
        if (issues.Any(IsError))
        {
            return new EmploymentTimelinePlan(current, current, issues, []);
        }
        // Pruning afterwards may also drop a following transition that now repeats the setup
        // before it.
        var proposed = NormalizeRedundantTransitions(new EmploymentTimelineState(current.Periods,
            current.PayTransitions.Where(a => a.EmployeeId != employeeId || a.EffectiveDate != day).ToArray()));
        return Success(current, proposed, issues);
    }

    /// <summary>
    /// Produces safe structural repairs only. Missing legacy employment start dates are not invented.
    /// </summary>
    public IReadOnlyList<EmploymentTimelineRepairProposal> ProposeRepairs(EmploymentTimelineState state)
    {
        // Looks at each employee in turn. It skips employees with duplicate starts, then tries the
        // first matching repair in order: pre-start pay cleanup, a single missing anchor, then the
        // first redundant transition.
        var current = state.Normalize();
        var proposals = new List<EmploymentTimelineRepairProposal>();
        foreach (var employeeGroup in current.Periods.GroupBy(period => period.EmployeeId))
        {
            var periods = employeeGroup.OrderBy(period => period.StartDate).ToArray();
            // Duplicate starts make every repair ambiguous, so such employees get no proposal.
            if (periods.GroupBy(period => period.StartDate).Any(group => group.Count() > 1))
            {
                continue;
            }

            var first = periods[0];
            var initialAnchorPresent = current.PayTransitions.Any(transition =>
                transition.EmployeeId == first.EmployeeId && transition.EffectiveDate == first.StartDate);
            // Transitions before the first employment are handled first. The repair plan is built
            // only to check that it would succeed and change something.
            var precedingTransitions = current.PayTransitions.Any(transition =>
                transition.EmployeeId == first.EmployeeId && transition.EffectiveDate < first.StartDate);
            if (precedingTransitions)
            {
                // The repair plan is discarded; only its success and change count decide whether a
                // proposal is made.
                var anchorRepair = PlanRepairInitialPayAnchor(current, first.EmployeeId, first.EmployerId, first.StartDate);
                if (anchorRepair.Success && anchorRepair.Changes.Count > 0)
                {
                    proposals.Add(new EmploymentTimelineRepairProposal(
                        EmploymentTimelineRepairKind.RepairInitialPayAnchor,
                        first.EmployeeId,
                        first.ContractorId,
                        first.EmployerId,
                        first.StartDate,
                        initialAnchorPresent
                            ? $"Remove unused conditions before employment begins {first.StartDate:d MMM yyyy}."
                            : $"Move the applicable earlier setup to the employment start on {first.StartDate:d MMM yyyy}."));
                    continue;
                }
            }

            // Only one missing anchor leads to a proposal. With two or more, the employee gets
            // nothing here.
            var missingAnchors = periods
                .Where(period => !current.PayTransitions.Any(transition =>
                    transition.EmployeeId == period.EmployeeId && transition.EffectiveDate == period.StartDate))
                .ToArray();
            // With no missing anchors at all, the redundant-transition warnings from Inspect are
            // used instead.
            if (missingAnchors.Length <= 1)
            {
                if (missingAnchors.Length == 1)
                {
                    var period = missingAnchors[0];
                    proposals.Add(new EmploymentTimelineRepairProposal(
                        EmploymentTimelineRepairKind.CreateInitialPayAnchor,
                        period.EmployeeId,
                        period.ContractorId,
                        period.EmployerId,
                        period.StartDate,
                        $"Create initial conditions on the employment start, {period.StartDate:d MMM yyyy}, from the canonical fallback setup."));
                }
                else
                {
                    // Inspect covers the whole state; only the first redundant warning for this
                    // employee is used.
                    var duplicateDate = Inspect(current)
                        .FirstOrDefault(issue => issue.EmployeeId == first.EmployeeId &&
                            issue.Code == EmploymentTimelineIssueCode.RedundantPayTransition &&
                            issue.Date.HasValue)?.Date;
                    if (duplicateDate.HasValue)
                    {
                        // The redundant date is linked to the latest-starting period that begins
                        // on or before it and has not ended before it.
                        var period = periods
                            .Where(period => period.StartDate <= duplicateDate.Value)
                            .OrderByDescending(period => period.StartDate)
                            .FirstOrDefault(period => period.TerminationDate is null || period.TerminationDate >= duplicateDate.Value);
                        if (period is not null)
                        {
                            proposals.Add(new EmploymentTimelineRepairProposal(
                                EmploymentTimelineRepairKind.RemoveRedundantPayTransition,
                                period.EmployeeId,
                                period.ContractorId,
                                period.EmployerId,
                                period.StartDate,
                                $"Remove the redundant conditions effective {duplicateDate.Value:d MMM yyyy}; the preceding setup remains in effect.",
                                duplicateDate.Value));
                        }
                    }
                }
            }
        }
        return proposals;
    }

    /// <summary>
    /// Converts proven legacy contract/pay-setup drift into an explicit, immediately applicable proposal.
    /// The caller supplies the legacy row and bounded working calendar; no date is inferred by this layer.
    /// </summary>
    public EmploymentTimelineRepairAssessment AssessRepairs(
        EmploymentTimelineState state,
        EmploymentTimelineRepairContext context)
    {
        var current = state.Normalize();
        var issues = Inspect(current).ToList();
        // Work days before the year 1900 are dropped and times truncated; records with equal dates
        // but other fields that differ stay separate.
        var days = (context.WorkDays ?? Array.Empty<EmploymentTimelineWorkDay>())
            .Where(day => day.WorkDate.Date >= new DateTime(1900, 1, 1))
            .Select(day => day with { WorkDate = day.WorkDate.Date })
            .Distinct()
            .OrderBy(day => day.WorkDate)
            .ToArray();
        // A day is covered when the employment effective on it is compatible with the day's
        // employer; all uncovered days are reported together as one error.
        var uncovered = days.Where(day => !IsWorkCovered(current, context.EmployeeId, day)).ToArray();
        if (uncovered.Length > 0)
        {
            issues.Add(new EmploymentTimelineIssue(
                EmploymentTimelineIssueCode.RecordedWorkOutsideEmployment,
                EmploymentTimelineIssueSeverity.Error,
                $"{uncovered.Length} recorded work day(s), beginning {uncovered[0].WorkDate:d MMM yyyy}, are outside explicit employment.",
                context.EmployeeId, uncovered[0].WorkDate));
        }
        // Only this employee's periods in start order drive the rest of the assessment.
        var periods = current.Periods.Where(period => period.EmployeeId == context.EmployeeId).OrderBy(period => period.StartDate).ToArray();
        if (periods.Length == 0)
        {
            // With no employment at all, a whole period can be proposed only from a known legacy
            // contractor and start date.
            if (context.FallbackContractorId is null || context.LegacyStartDate is null)
            {
                return new EmploymentTimelineRepairAssessment(issues, null,
                    "The legacy Contractor or employment start could not be resolved safely.");
            }
            // A work day that names another contractor blocks the proposal; a day without a
            // contractor is accepted.
            if (days.Any(day => day.ContractorId is not null && day.ContractorId != context.FallbackContractorId))
            {
                return new EmploymentTimelineRepairAssessment(issues, null,
                    "Recorded work does not match the employee's legacy Contractor.");
            }
            return new EmploymentTimelineRepairAssessment(issues,
                new EmploymentTimelineRepairProposal(EmploymentTimelineRepairKind.ConstructInitialEmployment,
                    context.EmployeeId,
                    context.FallbackContractorId.Value,
                    context.FallbackEmployerId,
                    context.LegacyStartDate.Value.Date,
                    "Create the bounded legacy employment and its same-date initial pay conditions.",
                    context.LegacyTerminationDate?.Date));
        }
        // Duplicate starts stop the assessment before any repair is picked.
        if (periods.GroupBy(period => period.StartDate).Any(group => group.Count() > 1))
        {
            return new EmploymentTimelineRepairAssessment(issues, null,
                "More than one employment begins on the same date. Review the employment history.");
        }
        if (uncovered.Length > 0)
        {
            // Uncovered work is assigned only when the employee has a single period.
            if (periods.Length != 1)
            {
                return new EmploymentTimelineRepairAssessment(issues, null,
                    "Recorded work cannot be assigned safely because more than one employment period may apply.");
            }
            // A null fallback contractor fails this check too. Employer conflicts count only when
            // both sides name an employer.
            if (context.FallbackContractorId != periods[0].ContractorId ||
                uncovered.Any(day => day.ContractorId is not null && day.ContractorId != periods[0].ContractorId) ||
                uncovered.Any(day => day.EmployerId is not null && periods[0].EmployerId is not null &&
                    day.EmployerId != periods[0].EmployerId))
            {
                return new EmploymentTimelineRepairAssessment(issues, null,
                    "Recorded work or the employee's current Contractor does not match the employment period.");
            }
            // Example: sole period days 10 to 20 with uncovered work on days 7 and 8 gives a
            // proposed new start of day 7.
            if (uncovered.All(day => day.WorkDate < periods[0].StartDate))
            {
                var newStart = uncovered.Min(day => day.WorkDate);
                return new EmploymentTimelineRepairAssessment(issues, new EmploymentTimelineRepairProposal(
                    EmploymentTimelineRepairKind.ExpandEmploymentToRecordedWork,
                    context.EmployeeId, periods[0].ContractorId, periods[0].EmployerId, periods[0].StartDate,
                    $"Move the sole employment start and its pay anchor from {periods[0].StartDate:d MMM yyyy} to the first recorded work date, {newStart:d MMM yyyy}.",
                    newStart), null);
            }
            // Example: period ends day 20 with uncovered work on day 25 gives an extension through
            // day 25. Work on both day 7 and day 25 matches neither branch.
            if (periods[0].TerminationDate is not null && uncovered.All(day => day.WorkDate > periods[0].TerminationDate!.Value))
            {
                var newEnd = uncovered.Max(day => day.WorkDate);
                return new EmploymentTimelineRepairAssessment(issues, new EmploymentTimelineRepairProposal(
                    EmploymentTimelineRepairKind.ExtendEmploymentToRecordedWork,
                    context.EmployeeId, periods[0].ContractorId, periods[0].EmployerId, periods[0].StartDate,
                    $"Extend the sole employment through the last recorded work date, {newEnd:d MMM yyyy}.", newEnd), null);
            }
            // Uncovered days on both sides of the sole employment cannot be fixed by one move.
            return new EmploymentTimelineRepairAssessment(issues, null,
                "The uncovered work crosses an employment boundary and requires review.");
        }
        // ProposeRepairs makes at most one structural proposal per employee, so SingleOrDefault
        // takes this employee's one, if any.
        var proposal = ProposeRepairs(current).SingleOrDefault(candidate => candidate.EmployeeId == context.EmployeeId);
        return proposal is null
            ? new EmploymentTimelineRepairAssessment(issues, null)
            : new EmploymentTimelineRepairAssessment(issues, proposal);
    }

    /// <summary>
    /// Applies the latest-start rule of EffectiveMatches, with an employer check added. A null
    /// employer on either the day or the period matches any employer.
    /// </summary>
    private static bool IsWorkCovered(EmploymentTimelineState state, int employeeId, EmploymentTimelineWorkDay workDay)
    {
        var periods = state.Periods.Where(period => period.EmployeeId == employeeId && period.StartDate <= workDay.WorkDate).ToArray();
        if (periods.Length == 0)
        {
            return false;
        }
        var latestStart = periods.Max(period => period.StartDate);
        return periods.Any(period => period.StartDate == latestStart &&
            (period.TerminationDate is null || period.TerminationDate.Value >= workDay.WorkDate) &&
            (workDay.EmployerId is null || period.EmployerId is null || period.EmployerId == workDay.EmployerId));
    }

    /// <summary>
    /// Collects every issue in a state: invalid periods, duplicate starts, missing anchors, policy
    /// findings, orphaned transitions, transitions on duplicate boundaries, and redundant
    /// transitions. It changes nothing.
    /// </summary>
    public IReadOnlyList<EmploymentTimelineIssue> Inspect(EmploymentTimelineState state)
    {
        var current = state.Normalize();
        var issues = new List<EmploymentTimelineIssue>();
        foreach (var period in current.Periods)
        {
            issues.AddRange(ValidatePeriod(period));
        }
        foreach (var employeeGroup in current.Periods.GroupBy(a => a.EmployeeId))
        {
            var periods = employeeGroup.OrderBy(a => a.StartDate).ToArray();
            // The periods are sorted by start, so duplicate starts sit next to each other; each
            // extra duplicate adds one error.
            for (var i = 1; i < periods.Length; i++)
            {
                if (periods[i - 1].StartDate == periods[i].StartDate)
                {
                    issues.Add(Error(EmploymentTimelineIssueCode.EmploymentAmbiguous,
                        "More than one employment begins on the same date.", periods[i].EmployeeId, periods[i].StartDate));
                }
            }
            foreach (var period in periods.Where(a => !HasAnchor(current, a)))
            {
                issues.Add(Error(EmploymentTimelineIssueCode.MissingPayAnchor,
                    "Employment has no pay anchor on its start date.", period.EmployeeId, period.StartDate));
            }
        }
        foreach (var transition in current.PayTransitions)
        {
            issues.AddRange(paySetupPolicy.Validate(transition.Setup, transition.EmployeeId, transition.EffectiveDate));
            // No covering employment is only a warning; more than one covering employment is an
            // error.
            var matches = EffectiveMatches(current, transition.EmployeeId, transition.EffectiveDate).Count;
            if (matches == 0)
            {
                issues.Add(new EmploymentTimelineIssue(EmploymentTimelineIssueCode.PayTransitionOutsideEmployment,
                    EmploymentTimelineIssueSeverity.Warning, "Pay transition is outside every employment period.",
                    transition.EmployeeId, transition.EffectiveDate));
            }
            else if (matches > 1)
            {
                issues.Add(Error(EmploymentTimelineIssueCode.EmploymentAmbiguous,
                    "Pay transition falls on a duplicate employment start boundary.", transition.EmployeeId, transition.EffectiveDate));
            }
        }
        // Any transition that pruning would drop is reported as redundant, found by set difference
        // on record equality.
        var normalized = NormalizeRedundantTransitions(current);
        foreach (var redundant in current.PayTransitions.Except(normalized.PayTransitions))
        {
            issues.Add(new EmploymentTimelineIssue(EmploymentTimelineIssueCode.RedundantPayTransition,
                EmploymentTimelineIssueSeverity.Warning, "Pay transition repeats the preceding setup and is redundant.",
                redundant.EmployeeId, redundant.EffectiveDate));
        }
        return issues;
    }

    /// <summary>
    /// Returns null when the date falls outside the given employment under the latest-start rule,
    /// or when no transition exists between its start and the date. Example: A on day 1, B on day
    /// 10; day 12 gives B and day 5 gives A.
    /// </summary>
    public EmploymentPaySetup? GetEffectivePaySetup(EmploymentTimelineState state, EmploymentTimelinePeriod employment, DateTime date)
    {
        var period = employment.Normalize();
        var day = date.Date;
        if (!ContainsEffective(state, period, day))
        {
            return null;
        }
        // Only transitions from the period start onward count, so setups from earlier employments
        // never carry into this one.
        return state.Normalize().PayTransitions
            .Where(a => a.EmployeeId == period.EmployeeId && a.EffectiveDate >= period.StartDate && a.EffectiveDate <= day)
            .OrderByDescending(a => a.EffectiveDate)
            .Select(a => a.Setup)
            .FirstOrDefault();
    }

    /// <summary>
    /// Rebuilds the transition list. In each period, a transition is kept only when it is the
    /// anchor, the first one, or a change of setup. Example: A on day 1 (anchor), A on day 5, B on
    /// day 9, B on day 12 keeps A on day 1 and B on day 9.
    /// </summary>
    private static EmploymentTimelineState NormalizeRedundantTransitions(EmploymentTimelineState state)
    {
        var normalized = state.Normalize();
        // An unmatched transition is evidence to preserve for correction, not disposable duplication.
        var transitions = new List<EmploymentPayTransition>();
        // Orphans are added first, so for a duplicated employee and date, DistinctBy keeps the
        // orphan.
        var orphanedTransitions = normalized.PayTransitions.Where(t => EffectiveMatches(normalized, t.EmployeeId, t.EffectiveDate).Count == 0);
        transitions.AddRange(orphanedTransitions);

        // The setup comparison restarts with each period, so an anchor is kept even when it equals
        // the previous employment's last setup.
        foreach (var period in normalized.Periods)
        {
            EmploymentPaySetup? current = null;
            var orderedTransitions = normalized.PayTransitions
                .Where(a => a.EmployeeId == period.EmployeeId &&
                    a.EffectiveDate >= period.StartDate && ContainsEffective(normalized, period, a.EffectiveDate))
                .OrderBy(a => a.EffectiveDate);
            foreach (var transition in orderedTransitions)
            {
                // The tracked setup advances on every transition, kept or not, so each one is
                // compared with the transition just before it.
                if (transition.EffectiveDate == period.StartDate || current is null || transition.Setup != current)
                {
                    transitions.Add(transition);
                }
                current = transition.Setup;
            }
        }
        // DistinctBy keeps the first record per employee and date, collapsing transitions added
        // once for each duplicate-start period. The result is sorted by employee, then date.
        return new EmploymentTimelineState(normalized.Periods, transitions
            .DistinctBy(a => (a.EmployeeId, a.EffectiveDate))
            .OrderBy(a => a.EmployeeId)
            .ThenBy(a => a.EffectiveDate)
            .ToArray());
    }

    /// <summary>
    /// Finds the one employment of the given employer that is effective on the date. A null
    /// employer matches only null. On zero or several matches it appends an issue and returns null.
    /// </summary>
    private static EmploymentTimelinePeriod? ResolveEmployment(
        EmploymentTimelineState state,
        int employeeId,
        int? employerId,
        DateTime date,
        ICollection<EmploymentTimelineIssue> issues)
    {
        var matches = EffectiveMatches(state, employeeId, date)
            .Where(a => a.EmployerId == employerId)
            .ToArray();
        if (matches.Length == 1)
        {
            return matches[0];
        }
        issues.Add(matches.Length == 0
            ? Error(EmploymentTimelineIssueCode.EmploymentNotFound, "No employment for that employer contains the effective date.", employeeId, date)
            : Error(EmploymentTimelineIssueCode.EmploymentAmbiguous, "More than one employment contains the effective date.", employeeId, date));
        return null;
    }

    /// <summary>
    /// An anchor is any transition for the employee on the period's start date, whatever its setup.
    /// </summary>
    private static bool HasAnchor(EmploymentTimelineState state, EmploymentTimelinePeriod period)
        => state.PayTransitions.Any(a => a.EmployeeId == period.EmployeeId && a.EffectiveDate == period.StartDate);

    /// <summary>
    /// Checks a single period on its own: a positive employee, a positive employer when one is
    /// given, and a termination date not before the start.
    /// </summary>
    private static IReadOnlyList<EmploymentTimelineIssue> ValidatePeriod(EmploymentTimelinePeriod period)
    {
        var issues = new List<EmploymentTimelineIssue>();
        if (period.EmployeeId <= 0)
        {
            issues.Add(Error(EmploymentTimelineIssueCode.InvalidEmployee, "Employee is required.", period.EmployeeId, period.StartDate));
        }
        // The pattern is false for null, so an absent employer passes.
        if (period.EmployerId is <= 0)
        {
            issues.Add(Error(EmploymentTimelineIssueCode.InvalidEmployer, "Employer must be positive when supplied.", period.EmployeeId, period.StartDate));
        }
        if (period.TerminationDate is not null && period.TerminationDate.Value < period.StartDate)
        {
            issues.Add(Error(EmploymentTimelineIssueCode.InvalidEmploymentDates,
                "Termination date cannot be before employment start.", period.EmployeeId, period.StartDate));
        }
        return issues;
    }

    /// <summary>
    /// Only periods sharing the latest start on or before the date count, and only when not
    /// terminated before it. Example: P1 open from day 1, P2 days 10 to 15: day 12 gives P2 and day
    /// 20 gives nothing, since P1 is shadowed.
    /// </summary>
    private static IReadOnlyList<EmploymentTimelinePeriod> EffectiveMatches(
        EmploymentTimelineState state, int employeeId, DateTime date)
    {
        var day = date.Date;
        var matches = state.Periods.Where(a => a.EmployeeId == employeeId && a.StartDate <= day).ToArray();
        if (matches.Length == 0)
        {
            return Array.Empty<EmploymentTimelinePeriod>();
        }
        // Several periods can share the latest start; all that are still open on the day are
        // returned, which callers report as ambiguity.
        var latestStart = matches.Max(a => a.StartDate);
        return matches.Where(period => period.StartDate == latestStart &&
            (period.TerminationDate is null || period.TerminationDate.Value >= day)).ToArray();
    }

    /// <summary>
    /// Compares normalized records, so it matches the period by value, not by reference.
    /// </summary>
    private static bool ContainsEffective(
        EmploymentTimelineState state, EmploymentTimelinePeriod period, DateTime date)
    {
        return EffectiveMatches(state, period.EmployeeId, date).Any(match => match.Normalize() == period.Normalize());
    }

    /// <summary>
    /// The change list is always diffed from the two states, so callers never assemble it
    /// themselves.
    /// </summary>
    private static EmploymentTimelinePlan Success(
        EmploymentTimelineState original,
        EmploymentTimelineState proposed,
        IReadOnlyList<EmploymentTimelineIssue> issues)
        => new(original, proposed, issues, DescribeChanges(original, proposed));

    /// <summary>
    /// Compares periods by employee and start, and transitions by employee and date, reporting
    /// adds, updates and removals. ToDictionary throws on a duplicate key, so both states must hold
    /// unique keys.
    /// </summary>
    private static IReadOnlyList<EmploymentTimelineChange> DescribeChanges(
        EmploymentTimelineState original, EmploymentTimelineState proposed)
    {
        var changes = new List<EmploymentTimelineChange>();
        // Keyed by start, so a moved start shows up as one removal plus one addition, never as an
        // update.
        var oldPeriods = original.Periods.ToDictionary(a => (a.EmployeeId, a.StartDate));
        var newPeriods = proposed.Periods.ToDictionary(a => (a.EmployeeId, a.StartDate));
        foreach (var item in newPeriods)
        {
            if (!oldPeriods.TryGetValue(item.Key, out var previous))
            {
                changes.Add(new(EmploymentTimelineChangeKind.AddEmployment, item.Key.EmployeeId, item.Key.StartDate, "Start employment"));
            }
            else if (previous != item.Value)
            {
                changes.Add(new(EmploymentTimelineChangeKind.UpdateEmployment, item.Key.EmployeeId, item.Key.StartDate, "Update employment"));
            }
        }
        foreach (var removed in oldPeriods.Where(a => !newPeriods.ContainsKey(a.Key)))
        {
            changes.Add(new(EmploymentTimelineChangeKind.RemoveEmployment, removed.Key.EmployeeId, removed.Key.StartDate, "Remove employment"));
        }
        var oldPay = original.PayTransitions.ToDictionary(a => (a.EmployeeId, a.EffectiveDate));
        var newPay = proposed.PayTransitions.ToDictionary(a => (a.EmployeeId, a.EffectiveDate));
        foreach (var item in newPay)
        {
            if (!oldPay.TryGetValue(item.Key, out var previous))
            {
                changes.Add(new(EmploymentTimelineChangeKind.AddPayTransition, item.Key.EmployeeId, item.Key.EffectiveDate, "Add pay transition"));
            }
            else if (previous != item.Value)
            {
                changes.Add(new(EmploymentTimelineChangeKind.UpdatePayTransition, item.Key.EmployeeId, item.Key.EffectiveDate, "Update pay transition"));
            }
        }
        foreach (var removed in oldPay.Where(a => !newPay.ContainsKey(a.Key)))
        {
            changes.Add(new(EmploymentTimelineChangeKind.RemovePayTransition, removed.Key.EmployeeId, removed.Key.EffectiveDate, "Remove pay transition"));
        }
        // Sorted by date, then by the numeric order of the kind enum.
        return changes.OrderBy(a => a.EffectiveDate).ThenBy(a => a.Kind).ToArray();
    }

    /// <summary>
    /// Only Error severity blocks a plan; warnings are passed through.
    /// </summary>
    private static bool IsError(EmploymentTimelineIssue issue)
        => issue.Severity == EmploymentTimelineIssueSeverity.Error;

    /// <summary>
    /// The issue date is truncated to the day, so callers may pass full date-times.
    /// </summary>
    private static EmploymentTimelineIssue Error(
        EmploymentTimelineIssueCode code, string message, int employeeId, DateTime date)
        => new(code, EmploymentTimelineIssueSeverity.Error, message, employeeId, date.Date);
}
