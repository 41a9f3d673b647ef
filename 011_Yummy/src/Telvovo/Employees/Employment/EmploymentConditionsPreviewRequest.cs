using System;
using Yummy;

namespace Yummy.Employees.Employment;

/// <summary>Dry-run request for a bulk employment-conditions change.</summary>
public sealed record EmploymentConditionsPreviewRequest(
    EmploymentBulkCohort Cohort,
    DateTime From,
    int? SourceContractorId,
    DateTime EffectiveDate,
    string TaxType,
    string EmploymentBasis,
    string ClassificationLevel,
    decimal? HourlyRateBase,
    int[] EmployeeIds,
    DateTime? PeriodThrough = null,
    EmploymentConditionsAmendment Amendment = null);
