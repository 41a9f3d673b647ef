/*
 * Immutable records for a deep employment scan: the local detail payload plus one entry per host,
 * each with its own detail and pay-alignment findings.
 */
using System;
using System.Collections.Generic;

namespace Yummy.Employees.Employment;

/// <summary>
/// HostEmployeeId is nullable, so a host entry can exist without one.
/// </summary>
public sealed record EmployeeEmploymentHostScan(
    string OrganisationCode,
    string DisplayName,
    int EmployerId,
    string EmployerName,
    int? HostEmployeeId,
    EmploymentWorkspaceDetailPayload Detail,
    IReadOnlyList<EmploymentWorkspaceFinding> PayAlignmentFindings,
    string? StatusMessage = null);

public sealed record EmployeeEmploymentDeepScanPayload(
    EmploymentWorkspaceDetailPayload Local,
    IReadOnlyList<EmployeeEmploymentHostScan> Hosts,
    DateTimeOffset ScannedAt,
    string? StatusMessage = null);
