/*
 * Declares immutable records for reconciliation: an employee's year-to-date payroll totals, the
 * accepted position for the same EmployeeStpPositionKey, and warnings.
 */
using System;

namespace Yummy.Payroll.Reconciliation;

/// <summary>
/// Amounts are decimals, and record equality compares every field, including SourceWatermark.
/// </summary>
public sealed record PayrollEmployeeYtdPosition(
    EmployeeStpPositionKey Key,
    int EmployeeId,
    DateTime FirstPaymentDate,
    DateTime LatestPaymentDate,
    decimal ReportableGrossYtd,
    decimal PaygwYtd,
    decimal StpResidualGrossYtd,
    decimal OvertimeYtd,
    decimal BonusesAndCommissionsYtd,
    decimal SuperLiabilityYtd,
    decimal QualifyingEarningsYtd,
    ReconciliationSourceWatermark SourceWatermark);

/// <summary>
/// An accepted position may have no history id, acceptance time, cessation date or cessation code,
/// since these are nullable.
/// </summary>
public sealed record AcceptedStpYtdPosition(
    EmployeeStpPositionKey Key,
    Guid LatestEffectiveTransmissionGuid,
    int? LatestEffectiveStpHistoryId,
    DateTimeOffset? AcceptedAt,
    DateTime PayUpdateDate,
    decimal ReportableGrossYtd,
    decimal PaygwYtd,
    bool FinalIndicator,
    DateTime? CessationDate,
    string? CessationTypeCode,
    string PayloadSha256);

/// <summary>
/// StpHistoryId is null when the caller omits it.
/// </summary>
public sealed record ReconciliationWarning(
    string Code,
    string Message,
    int? StpHistoryId = null);
