/*
 * Immutable records carry the outcome of a hosted-work import scan: identifying keys, a date
 * range, a readiness value, summary counts, and lists of sessions, employees and action points.
 */
using System;
using System.Collections.Generic;

namespace Talredex.Work;

/// <summary>
/// Record equality compares the three list properties by reference, not by content, so two scans
/// holding equal items can still differ.
/// </summary>
public sealed record HostedWorkImportScanResult(
    Guid ScanGuid,
    string HomeOrgCode,
    string HostOrgCode,
    int EmployerId,
    DateTime StartDate,
    DateTime EndDate,
    HostedWorkScanReadiness Readiness,
    HostedWorkScanSummary Summary,
    IReadOnlyList<HostedWorkScanSession> Sessions,
    IReadOnlyList<HostedWorkScanEmployee> Employees,
    IReadOnlyList<HostedWorkScanActionPoint> ActionPoints);

/// <summary>
/// The counts are plain ints with no checks, so their consistency with the scan's lists rests on
/// whatever code builds the summary.
/// </summary>
public sealed record HostedWorkScanSummary(
    int SourceSessionCount,
    int ImportableSessionCount,
    int ExistingSessionCount,
    int MappedWorkerCount,
    int MissingSourceWorkerIdCount,
    int MissingDestinationEmployeeCount,
    int DistinctSourceEmployeeCount,
    int DistinctMappedEmployeeCount,
    int DistinctMissingSourceWorkerIdCount,
    int DistinctMissingDestinationEmployeeCount,
    int MissingRateCount,
    int MissingMetadataCount,
    int BlockerCount,
    int WarningCount);
