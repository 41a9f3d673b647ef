/*
 * Immutable records carry the data of an employment timeline repair: dated work days with optional
 * contractor and employer, one employee's context with fallback and legacy values, an assessment
 * pairing issues with a proposal, and a start outcome.
 */
using System;
using System.Collections.Generic;

namespace Talredex.Workplace.Employment;

public sealed record EmploymentTimelineWorkDay(
    DateTime WorkDate,
    int? ContractorId,
    int? EmployerId);

public sealed record EmploymentTimelineRepairContext(
    int EmployeeId,
    int? FallbackContractorId,
    int? FallbackEmployerId,
    DateTime? LegacyStartDate,
    DateTime? LegacyTerminationDate,
    IReadOnlyList<EmploymentTimelineWorkDay> WorkDays);

/// <summary>
/// ReviewReason may be left out and then defaults to null.
/// </summary>
public sealed record EmploymentTimelineRepairAssessment(
    IReadOnlyList<EmploymentTimelineIssue> Issues,
    EmploymentTimelineRepairProposal Proposal,
    string? ReviewReason = null);

public sealed record SubsequentEmploymentStartedOutcome(
    int EmployeeId,
    DateTime StartDate,
    bool AlreadyApplied,
    bool BootstrappedLegacyEmployment,
    IReadOnlyList<EmploymentTimelineChange> Changes);
