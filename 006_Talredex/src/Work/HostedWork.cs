/*
 * Immutable records hold reconciliation results at session level and per source employee, each
 * with source and destination row counts and a status. Scan findings carry a severity, a scope and
 * a recommended action.
 */
using System;
using System.Collections.Generic;

namespace Talredex.Work;

/// <summary>
/// Workers holds the per-employee detail beneath these session totals.
/// </summary>
public sealed record HostedWorkSessionReconciliation(
    Guid? DestinationSessionGuid,
    int DestinationWorkerCount,
    int DestinationTimeRowCount,
    int DestinationPieceRowCount,
    int MissingWorkerCount,
    int ExtraWorkerCount,
    int MissingTimeRowCount,
    int ExtraTimeRowCount,
    int MissingPieceRowCount,
    int ExtraPieceRowCount,
    HostedWorkReconciliationStatus Status,
    IReadOnlyList<HostedWorkWorkerReconciliation> Workers);

/// <summary>
/// WorkerId and DestinationEmployeeId are nullable, so a source employee can be listed without a
/// destination identity.
/// </summary>
public sealed record HostedWorkWorkerReconciliation(
    int SourceEmployeeId,
    string SourceEmployeeName,
    long? WorkerId,
    int? DestinationEmployeeId,
    int SourceTimeRowCount,
    int DestinationTimeRowCount,
    int SourcePieceRowCount,
    int DestinationPieceRowCount,
    HostedWorkReconciliationStatus Status);

/// <summary>
/// The trailing locators default to null, so a finding sets only the session, employee, worker or
/// organisation fields that apply to it.
/// </summary>
public sealed record HostedWorkScanActionPoint(
    string Code,
    HostedWorkScanSeverity Severity,
    HostedWorkScanScope Scope,
    string Message,
    string RecommendedAction,
    string? SessionKey = null,
    int? SourceSessionId = null,
    int? SourceEmployeeId = null,
    long? WorkerId = null,
    string? SourceOrgCode = null,
    string? DestinationOrgCode = null);
