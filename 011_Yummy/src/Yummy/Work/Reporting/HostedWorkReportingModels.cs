/*
 * Declares three immutable records with value equality that carry pay profiles per employee, base
 * rates per contractor, and session timestamps.
 */
using System;

namespace Yummy.Work.Reporting;

/// <summary>
/// CustomHourlyRateBase is optional and is null when the caller omits it.
/// </summary>
public sealed record HostedWorkEmployeePayProfile(
    int EmployeeId,
    long? WorkerId,
    string EmployeeName,
    string EmploymentBasis,
    string? ClassificationLevel,
    decimal HourlyRateBase,
    decimal HourlyRate,
    bool WorkedInPeriod,
    decimal? CustomHourlyRateBase = null);

public sealed record HostedWorkBaseRateProfile(
    int ContractorId,
    string ContractorName,
    string ClassificationLevel,
    decimal HourlyRateBase,
    decimal CasualLoading);

/// <summary>
/// HostSessionId defaults to null when omitted.
/// </summary>
public sealed record HostedWorkSessionChangeProfile(
    int SessionId,
    DateTime WorkDate,
    DateTimeOffset CreatedAt,
    DateTimeOffset LastEvidenceModifiedAt,
    int? HostSessionId = null);
