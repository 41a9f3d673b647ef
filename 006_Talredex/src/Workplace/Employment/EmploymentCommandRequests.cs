using System;
using System.Collections.Generic;

namespace Talredex.Workplace.Employment;

/// <summary>
/// Typed result of a pay-setup timeline write, stating whether the change was already applied and which timeline
/// changes it produced.
/// </summary>
public sealed record EmploymentPaySetupScheduledOutcome(
    int EmployeeId,
    DateTime EffectiveDate,
    bool AlreadyApplied,
    IReadOnlyList<EmploymentTimelineChange> Changes);

/// <summary>
/// A single typed command for current/future pay setup amendments.
/// </summary>
public sealed record AmendEmploymentPaySetupRequest(
    int EmployeeId,
    DateTime EffectiveDate,
    string? TaxType = null,
    string? EmploymentBasis = null,
    string? ClassificationLevel = null,
    HourlyRateBaseAmendment HourlyRateBase = HourlyRateBaseAmendment.Unchanged,
    int? ExpectedEmployerId = null,
    DateTimeOffset? ModifiedAt = null,
    string? Modifier = null,
    PayTransitionWriteExpectation WriteExpectation = PayTransitionWriteExpectation.Any,
    bool RepairSafePrerequisites = false,
    bool CarryForward = false);

/// <summary>
/// Typed request for beginning one subsequent employment interval. The caller supplies the
/// complete proposed initial setup.
/// </summary>
public sealed record BeginSubsequentEmploymentRequest(
    int EmployeeId,
    long WorkerId,
    int ContractorId,
    int? ExpectedEmployerId,
    DateTime StartDate,
    EmploymentPaySetup InitialPaySetup,
    DateTimeOffset ModifiedAt,
    string Modifier);
