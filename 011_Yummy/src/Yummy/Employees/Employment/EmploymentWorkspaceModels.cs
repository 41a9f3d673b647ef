using System;

namespace Yummy.Employees.Employment;

/// <summary>
/// Employee identity projected into the employment workspace together with
/// legacy fallback values.
/// </summary>
public sealed record EmploymentWorkspaceEmployee(
    int EmployeeId,
    long? WorkerId,
    string? FirstName,
    string? LastName,
    string? KnownAs,
    int? FallbackContractorId,
    int? FallbackEmployerId,
    string? FallbackEmployerName,
    bool UsesLegacyFallback,
    string? FallbackTaxType,
    string? FallbackEmploymentBasis,
    string? FallbackClassificationLevel,
    decimal? FallbackCustomHourlyRateBase,
    DateTime? SuggestedEmploymentStartDate,
    DateTime? SuggestedEmploymentTerminationDate = null);

/// <summary>
/// Single contractor period in the employment timeline.
/// </summary>
public sealed record EmploymentWorkspacePeriod(
    int ContractorId,
    string ContractorName,
    int? EmployerId,
    DateTime StartDate,
    DateTime? TerminationDate);

/// <summary>
/// Timeline-scoped payroll profile in the employment workspace.
/// </summary>
public sealed record EmploymentWorkspacePayTransition(
    DateTime EffectiveDate,
    string TaxType,
    string EmploymentBasis,
    string? ClassificationLevel,
    decimal? HourlyRateBase);
