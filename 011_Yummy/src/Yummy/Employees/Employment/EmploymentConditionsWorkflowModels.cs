/*
 * Immutable positional records that hold data and no logic: a per-employee candidate row, a
 * payload that groups candidate rows with a period and an effective date, and an amendment that
 * carries new condition values.
 */
using System;
using System.Collections.Generic;

namespace Yummy.Employees.Employment;

/// <summary>
/// The requested and resolved effective dates are separate fields, so they can hold different
/// values. MissingEmploymentRecord is its own flag, apart from the nullable employment dates and
/// EmployerId.
/// </summary>
public sealed record EmploymentConditionsCandidate(
    int EmployeeId,
    string DisplayName,
    EmploymentConditionsCohortReason CohortReason,
    int ContractorId,
    string ContractorName,
    int? EmployerId,
    DateTime? EmploymentStartDate,
    DateTime? EmploymentTerminationDate,
    DateTime? AwardReviewStartDate,
    bool MissingEmploymentRecord,
    DateTime RequestedEffectiveDate,
    DateTime ResolvedEffectiveDate,
    DateTime? PaySetupEffectiveDate,
    string TaxType,
    string EmploymentBasis,
    string ClassificationLevel,
    decimal? CustomHourlyRateBase,
    decimal? ConfiguredHourlyRateBase,
    decimal? EffectiveHourlyRate,
    bool AwardLevelReview,
    string AwardReviewReason);

/// <summary>
/// StatusMessage is optional and is null when the caller omits it.
/// </summary>
public sealed record EmploymentConditionsCandidatesPayload(
    IReadOnlyList<EmploymentConditionsCandidate> Employees,
    DateTime PeriodFrom,
    DateTime PeriodThrough,
    DateTime EffectiveDate,
    string StatusMessage = null);

/// <summary>
/// CustomHourlyRateBase is nullable and is stored apart from RateAction.
/// </summary>
public sealed record EmploymentConditionsAmendment(
    string TaxType,
    string EmploymentBasis,
    string ClassificationLevel,
    EmploymentConditionRateAction RateAction,
    decimal? CustomHourlyRateBase);
