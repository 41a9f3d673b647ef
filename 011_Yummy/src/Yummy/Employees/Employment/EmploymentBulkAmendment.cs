/*
 * Records for a bulk employment preview: a request naming a cohort, a date, an optional source
 * contractor, a target contractor and employee ids, and a payload of items, one per employee, each
 * with CanApply, AlreadyApplied and a list of blockers.
 */
namespace Yummy.Employees.Employment;

using System;
using System.Collections.Generic;

public sealed record EmploymentBulkPreviewRequest(
    EmploymentBulkCohort Cohort,
    DateTime From,
    int? SourceContractorId,
    int TargetContractorId,
    DateTime StartDate,
    int[] EmployeeIds);

public sealed record EmploymentBulkPreviewItem(
    int EmployeeId,
    string DisplayName,
    int? ExpectedSourceContractorId,
    string SourceContractorName,
    int TargetContractorId,
    string TargetContractorName,
    int? TargetEmployerId,
    DateTime StartDate,
    string TaxType,
    string EmploymentBasis,
    string ClassificationLevel,
    decimal? HourlyRateBase,
    bool CanApply,
    bool AlreadyApplied,
    string Summary,
    IReadOnlyList<string> Blockers);

/// <summary>
/// StatusMessage is null when the caller omits it.
/// </summary>
public sealed record EmploymentBulkPreviewPayload(
    IReadOnlyList<EmploymentBulkPreviewItem> Items,
    string? StatusMessage = null);
