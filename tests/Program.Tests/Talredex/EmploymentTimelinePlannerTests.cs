/*
 * Tests how EmploymentTimelinePlanner plans changes to employment periods and pay setup
 * transitions, and how it inspects and repairs a timeline. Each plan takes a state and returns a
 * success flag, issue codes, a proposed state and a list of changes. Plans find an employment by
 * employee, the third value and the start date, and each period needs a pay transition on its
 * start date. The helpers put every date in one year and default to contractor 10 with 100 as the
 * third value.
 */
using Talredex.Workplace.Employment;
using Xunit;

namespace Program.Tests;

public class EmploymentTimelinePlannerTests
{
    static readonly EmploymentTimelinePlanner Planner = new();
    static readonly EmploymentPaySetup Casual = new("res", "C", "Level 1");
    static readonly EmploymentPaySetup Level2 = new("res", "C", "Level 2");
    static DateTime D(int month, int day) => new(2025, month, day);
    static EmploymentTimelinePeriod Period(DateTime start, DateTime? end = null, int employee = 1, int contractor = 10)
        => new(employee, contractor, 100, start, end);
    /// <summary>
    /// Every pay transition goes to the first period's employee, so single-employee states need
    /// only dates and setups.
    /// </summary>
    static EmploymentTimelineState State(EmploymentTimelinePeriod[] periods, params (DateTime Date, EmploymentPaySetup Setup)[] pay)
        => new(periods, pay.Select(p => new EmploymentPayTransition(periods[0].EmployeeId, p.Date, p.Setup)).ToArray());
    /// <summary>
    /// Only the codes are compared, in the order the planner reported them.
    /// </summary>
    static EmploymentTimelineIssueCode[] Codes(IEnumerable<EmploymentTimelineIssue> issues) => issues.Select(i => i.Code).ToArray();

    [Fact]
    public void StartEmployment_ClosesTheOpenPredecessorAndAnchorsThePay()
    {
        var state = State([Period(D(1, 1))], (D(1, 1), Casual));
        // The open period and the new one share employee 1 but differ in contractor.
        var plan = Planner.PlanStartEmployment(state, Period(D(3, 1), contractor: 11), new(" RES ", "c", "level 2"));

        Assert.True(plan.Success);
        // The open predecessor is closed the day before the new start.
        Assert.Equal([Period(D(1, 1), D(2, 28)), Period(D(3, 1), contractor: 11)], plan.Proposed.Periods);
        // The setup is stored normalized.
        Assert.Equal(new EmploymentPayTransition(1, D(3, 1), Level2), plan.Proposed.PayTransitions[^1]);
        // The changes come in order: close the predecessor, add the new employment, add its pay
        // anchor.
        Assert.Equal([EmploymentTimelineChangeKind.UpdateEmployment, EmploymentTimelineChangeKind.AddEmployment, EmploymentTimelineChangeKind.AddPayTransition],
            plan.Changes.Select(c => c.Kind));
        // The same request again is a repeat, not a conflict.
        Assert.True(Planner.PlanStartEmployment(plan.Proposed, Period(D(3, 1), contractor: 11), Level2).Success);
    }

    [Fact]
    public void StartEmployment_RejectsInvalidPeriodsSetupsAndCollisions()
    {
        // Every field is wrong at once: employee 0, a negative third value, an end before the
        // start, an unknown tax type, basis and level, and a zero rate.
        var invalid = Planner.PlanStartEmployment(EmploymentTimelineState.Empty,
            new EmploymentTimelinePeriod(0, 10, -1, D(3, 1), D(2, 1)), new("res tax", "X", "Level 9", 0m));
        Assert.False(invalid.Success);
        // Every issue is reported, in field order, rather than stopping at the first.
        Assert.Equal([EmploymentTimelineIssueCode.InvalidEmployee, EmploymentTimelineIssueCode.InvalidEmployer,
            EmploymentTimelineIssueCode.InvalidEmploymentDates, EmploymentTimelineIssueCode.InvalidTaxType,
            EmploymentTimelineIssueCode.InvalidEmploymentBasis, EmploymentTimelineIssueCode.InvalidClassificationLevel,
            EmploymentTimelineIssueCode.InvalidHourlyRateBase], Codes(invalid.Issues));
        // On failure the proposed state is the original instance, so nothing has changed.
        Assert.Same(invalid.Original, invalid.Proposed);
        // A rate with five decimal places is rejected on its own.
        Assert.Equal(EmploymentTimelineIssueCode.InvalidHourlyRateBase,
            Codes(Planner.PlanStartEmployment(EmploymentTimelineState.Empty, Period(D(3, 1)), Casual with { HourlyRateBase = 30.12345m }).Issues).Single());

        var state = State([Period(D(3, 1))], (D(3, 1), Casual));
        // A second employment starting the same day is ambiguous, and its Level2 anchor collides
        // with the Casual one already on that date.
        var collision = Planner.PlanStartEmployment(state, Period(D(3, 1), contractor: 11), Level2);
        Assert.Equal([EmploymentTimelineIssueCode.EmploymentAmbiguous, EmploymentTimelineIssueCode.PayTransitionCollision], Codes(collision.Issues));
    }

    [Fact]
    public void SchedulePaySetup_NeedsOneAnchoredEmploymentAndDropsRepeats()
    {
        var anchored = State([Period(D(1, 1))], (D(1, 1), Casual), (D(2, 1), Level2));
        // Scheduling Casual on the date Level2 starts turns that transition into a repeat of the
        // anchor, so it is removed and only the anchor is left.
        var plan = Planner.PlanSchedulePaySetup(anchored, 1, 100, D(2, 1), Casual);
        // The new setup on 1 Feb repeats the anchor's, so the row is dropped rather than kept.
        Assert.True(plan.Success);
        Assert.Equal([new EmploymentPayTransition(1, D(1, 1), Casual)], plan.Proposed.PayTransitions);

        Assert.Equal(EmploymentTimelineIssueCode.EmploymentNotFound,
            Codes(Planner.PlanSchedulePaySetup(anchored, 1, 200, D(2, 1), Level2).Issues).Single());
        Assert.Equal(EmploymentTimelineIssueCode.MissingPayAnchor,
            Codes(Planner.PlanSchedulePaySetup(State([Period(D(1, 1))]), 1, 100, D(2, 1), Level2).Issues).Single());
        Assert.Equal(EmploymentTimelineIssueCode.EmploymentAmbiguous,
            Codes(Planner.PlanSchedulePaySetup(State([Period(D(1, 1)), Period(D(1, 1), contractor: 11)], (D(1, 1), Casual)), 1, 100, D(2, 1), Level2).Issues).Single());
    }

    [Fact]
    public void ResolvePaySetupDate_MovesToTheFirstLaterStartOnlyOutsideEmployment()
    {
        // Two periods with a one-month gap between them, each anchored at its start.
        var state = State([Period(D(1, 1), D(1, 31)), Period(D(3, 1))], (D(1, 1), Casual), (D(3, 1), Casual));
        // A date inside employment is kept as requested.
        Assert.Equal(D(1, 15), Planner.ResolvePaySetupDate(state, 1, D(1, 15), D(1, 31)).ResolvedEffectiveDate);
        // A date in the gap moves to the next period's start, which comes before the fourth
        // argument, and the requested date is returned alongside it.
        var gap = Planner.ResolvePaySetupDate(state, 1, D(2, 10), D(3, 7));
        Assert.True(gap.Success);
        Assert.Equal((D(3, 1), D(2, 10)), (gap.ResolvedEffectiveDate, gap.RequestedEffectiveDate));
        // When the fourth argument comes before the next start, the move is refused with an error.
        var before = Planner.ResolvePaySetupDate(state, 1, D(2, 10), D(2, 20));
        Assert.False(before.Success);
        Assert.NotNull(before.Error);
    }

    [Fact]
    public void MigrateEmployment_LeavesOtherEmployeesTimelinesAsTheyAre()
    {
        var other = Period(D(3, 1), employee: 2);
        var state = new EmploymentTimelineState([Period(D(3, 1)), other], [new(1, D(3, 1), Casual), new(2, D(3, 1), Casual)]);
        // Both employees work for contractor 10, but only employee 1, whose period is passed in,
        // moves to contractor 11.
        var plan = Planner.PlanMigrateEmployment(state, 10, Period(D(3, 1), contractor: 11), Level2);

        Assert.True(plan.Success);
        Assert.Equal([Period(D(3, 1), contractor: 11), other], plan.Proposed.Periods.OrderBy(p => p.EmployeeId));
        // Employee 2's period and anchor stay, and employee 1 gets the new Level2 anchor at the
        // start.
        Assert.Contains(new EmploymentPayTransition(2, D(3, 1), Casual), plan.Proposed.PayTransitions);
        Assert.Contains(new EmploymentPayTransition(1, D(3, 1), Level2), plan.Proposed.PayTransitions);
    }

    [Fact]
    public void TerminateAndRemove_RefuseToStrandPayOrDeleteAnAnchor()
    {
        // An open employment with a Casual anchor and a later Level2 transition.
        var state = State([Period(D(1, 1))], (D(1, 1), Casual), (D(6, 1), Level2));
        // Ending the employment the day before that transition would leave the transition outside
        // the period.
        Assert.Equal(EmploymentTimelineIssueCode.PayTransitionsWouldFallOutsideEmployment,
            Codes(Planner.PlanTerminateEmployment(state, 1, 100, D(1, 1), D(5, 31)).Issues).Single());
        // The start date must match the period's, or the employment isn't found.
        Assert.Equal(EmploymentTimelineIssueCode.EmploymentNotFound,
            Codes(Planner.PlanTerminateEmployment(state, 1, 100, D(2, 1), D(5, 31)).Issues).Single());
        var terminated = Planner.PlanTerminateEmployment(state, 1, 100, D(1, 1), D(6, 30));
        Assert.Equal(D(6, 30), terminated.Proposed.Periods.Single().TerminationDate);

        Assert.Equal(EmploymentTimelineIssueCode.PayAnchorRequiresEmploymentCommand,
            Codes(Planner.PlanRemovePayTransition(state, 1, 100, D(1, 1)).Issues).Single());
        Assert.Equal(EmploymentTimelineIssueCode.PayTransitionNotFound,
            Codes(Planner.PlanRemovePayTransition(state, 1, 100, D(7, 1)).Issues).Single());
        // Removing the later transition is a single change.
        var removed = Planner.PlanRemovePayTransition(state, 1, 100, D(6, 1));
        Assert.Equal([EmploymentTimelineChangeKind.RemovePayTransition], removed.Changes.Select(c => c.Kind));
    }

    [Fact]
    public void Inspect_ReportsAnchorsOrphansRepeatsAndDuplicateStarts()
    {
        // A closed period, a gap, then two periods starting the same day with different
        // contractors. The transitions are the anchor, a repeat of it, and one inside the gap.
        var state = new EmploymentTimelineState(
            [Period(D(1, 1), D(3, 31)), Period(D(5, 1)), Period(D(5, 1), contractor: 11)],
            [new(1, D(1, 1), Casual), new(1, D(2, 1), Casual), new(1, D(4, 10), Level2)]);
        var issues = Planner.Inspect(state);

        // The shared start is reported as ambiguous on that date.
        Assert.Contains(issues, i => i.Code == EmploymentTimelineIssueCode.EmploymentAmbiguous && i.Date == D(5, 1));
        // Neither of the two later periods has a transition on its start.
        Assert.Equal(2, issues.Count(i => i.Code == EmploymentTimelineIssueCode.MissingPayAnchor));
        var orphan = issues.Single(i => i.Code == EmploymentTimelineIssueCode.PayTransitionOutsideEmployment);
        var repeat = issues.Single(i => i.Code == EmploymentTimelineIssueCode.RedundantPayTransition);
        // The transition in the gap is only a warning, and so is the repeat.
        Assert.Equal((D(4, 10), EmploymentTimelineIssueSeverity.Warning), (orphan.Date!.Value, orphan.Severity));
        Assert.Equal((D(2, 1), EmploymentTimelineIssueSeverity.Warning), (repeat.Date!.Value, repeat.Severity));
    }

    [Fact]
    public void ProposeRepairs_OneSafeRepairPerEmployee()
    {
        var missingAnchor = State([Period(D(1, 1))]);
        // With no transitions, the repair creates the first anchor.
        Assert.Equal(EmploymentTimelineRepairKind.CreateInitialPayAnchor, Planner.ProposeRepairs(missingAnchor).Single().Kind);

        // A setup dated before the start leaves the start without an anchor, so the repair targets
        // the start date.
        var preStart = State([Period(D(3, 1))], (D(1, 1), Level2));
        var repair = Planner.ProposeRepairs(preStart).Single();
        Assert.Equal((EmploymentTimelineRepairKind.RepairInitialPayAnchor, D(3, 1)), (repair.Kind, repair.EmploymentStartDate));
        // The repair moves the pre-start setup onto the start.
        Assert.Equal([new EmploymentPayTransition(1, D(3, 1), Level2)],
            Planner.PlanRepairInitialPayAnchor(preStart, 1, 100, D(3, 1)).Proposed.PayTransitions);

        var repeated = State([Period(D(1, 1))], (D(1, 1), Casual), (D(2, 1), Casual));
        // A repeat of the same setup is proposed for removal at its date.
        var removal = Planner.ProposeRepairs(repeated).Single();
        Assert.Equal((EmploymentTimelineRepairKind.RemoveRedundantPayTransition, D(2, 1)), (removal.Kind, removal.TargetDate!.Value));

        // Two periods on the same start get no proposal at all.
        Assert.Empty(Planner.ProposeRepairs(State([Period(D(1, 1)), Period(D(1, 1), contractor: 11)])));
    }

    [Fact]
    public void AssessRepairs_FitsEmploymentToRecordedWork()
    {
        // Employee 1 with 100 as the third value, plus an optional legacy start. Every work day is
        // recorded under the same contractor as the employment.
        static EmploymentTimelineRepairContext Context(int? contractor, DateTime? legacyStart, params DateTime[] work)
            => new(1, contractor, 100, legacyStart, null, work.Select(d => new EmploymentTimelineWorkDay(d, contractor, 100)).ToArray());

        // With no timeline, a legacy start and one work day lead to a proposal to build the first
        // employment, and the work is reported as outside employment.
        var none = Planner.AssessRepairs(EmploymentTimelineState.Empty, Context(10, D(1, 1), D(1, 5)));
        Assert.Equal(EmploymentTimelineRepairKind.ConstructInitialEmployment, none.Proposal.Kind);
        Assert.Equal(EmploymentTimelineIssueCode.RecordedWorkOutsideEmployment, Codes(none.Issues).Single());
        // Without a legacy start, the proposal comes with a reason for review.
        Assert.NotNull(Planner.AssessRepairs(EmploymentTimelineState.Empty, Context(10, null, D(1, 5))).ReviewReason);

        // One closed, anchored, month-long employment.
        var anchored = State([Period(D(3, 1), D(3, 31))], (D(3, 1), Casual));
        // Work before the start moves the start back to the earliest work day.
        var early = Planner.AssessRepairs(anchored, Context(10, null, D(2, 20), D(2, 25)));
        Assert.Equal((EmploymentTimelineRepairKind.ExpandEmploymentToRecordedWork, D(2, 20)), (early.Proposal.Kind, early.Proposal.TargetDate!.Value));
        // Work after the end extends the end to that day.
        var late = Planner.AssessRepairs(anchored, Context(10, null, D(4, 2)));
        Assert.Equal((EmploymentTimelineRepairKind.ExtendEmploymentToRecordedWork, D(4, 2)), (late.Proposal.Kind, late.Proposal.TargetDate!.Value));
        // Work on both sides gets no proposal, only a reason for review.
        var both = Planner.AssessRepairs(anchored, Context(10, null, D(2, 20), D(4, 2)));
        Assert.Null(both.Proposal);
        Assert.NotNull(both.ReviewReason);
        // Work for another contractor does not match this employment, so nothing is proposed.
        Assert.Null(Planner.AssessRepairs(anchored, Context(11, null, D(2, 20))).Proposal);
    }
}
