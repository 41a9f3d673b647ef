using System;
using Yummy;

namespace Yummy.Employees.Employment;

/// <summary>Dry-run request for a bulk employment-conditions change.</summary>
public sealed record EmploymentConditionsPreviewRequest(
    EmploymentBulkCohort Cohort,
    DateTime From,
    int? SourceContractorId,
    DateTime EffectiveDate,
    string TaxType = null,
    string EmploymentBasis = null,
    string ClassificationLevel = null,
    decimal? HourlyRateBase = null,
    int[] EmployeeIds = null,
    DateTime? PeriodThrough = null,
    EmploymentConditionsAmendment Amendment = null,
    string StaffRecordsPath = null,
    string AgreementRatesPath = null,
    string KeyPath = null,
    int? MaximumRecordAgeDays = null);
