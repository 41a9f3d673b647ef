/*
 * Packs a payday super run for review into records with value equality: a summary of dates, counts
 * and totals, the contractor's provider status, per-line reviews and provider attempts.
 */
using System;
using System.Collections.Generic;

namespace Talredex.Super;

/// <summary>
/// Included and excluded counts and totals are stored separately, and nothing here requires the
/// liability dates to be in order.
/// </summary>
public record PaydaySuperRunSummary(
    Guid PaydaySuperRunGuid,
    int ContractorId,
    PaydaySuperRunType RunType,
    PaydaySuperRunStatus Status,
    DateOnly? AnchorPayPeriodStart,
    DateOnly? AnchorPayPeriodEnd,
    DateOnly LiabilityStartDate,
    DateOnly LiabilityEndDate,
    DateOnly PaymentDate,
    int IncludedEmployeeCount,
    int ExcludedEmployeeCount,
    decimal IncludedTotal,
    decimal ExcludedTotal);

/// <summary>
/// Equality on the list members calls each list's own Equals, which for ordinary lists compares
/// references, not contents.
/// </summary>
public record PaydaySuperRunReview(
    PaydaySuperRunSummary Summary,
    ContractorSuperProviderStatusView ContractorProviderStatus,
    IReadOnlyList<PaydaySuperRunLineReview> Lines,
    IReadOnlyList<ProviderAttemptSummary> ProviderAttempts);
