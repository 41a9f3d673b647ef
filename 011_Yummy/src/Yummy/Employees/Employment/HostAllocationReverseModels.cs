/*
 * Immutable records describe a reverse allocation preview. A request carries one host organisation
 * code, a start date and per-employee selections. Each preview item adds worker and employer
 * details, a queue flag, a summary and readiness.
 */
using System;
using System.Collections.Generic;
using Talredex.Worker;

namespace Yummy.Employees.Employment;

/// <summary>
/// Optional members default to null, false and Automatic, so a caller need only give the host
/// employee, home contractor and resolution.
/// </summary>
public sealed record class HostAllocationReverseSelection(
    int HostEmployeeId,
    int? HomeContractorId,
    HostAllocationReverseResolution Resolution,
    long? SelectedWorkerId = null,
    int? SelectedHomeEmployeeId = null,
    bool ConfirmIdentityCreation = false,
    HostAllocationResolution HomePlacementResolution = HostAllocationResolution.Automatic);

/// <summary>
/// ScanFrom may be left out and then stays null.
/// </summary>
public sealed record class HostAllocationReversePreviewRequest(
    string HostOrganisationCode,
    DateTime EmploymentStartDate,
    IReadOnlyList<HostAllocationReverseSelection> Employees,
    DateTime? ScanFrom = null);

/// <summary>
/// As a record class, two items compare equal only when all thirteen members match.
/// </summary>
public sealed record class HostAllocationReversePreviewItem(
    int HostEmployeeId,
    string DisplayName,
    int EmployerId,
    long? WorkerId,
    int? HomeContractorId,
    DateTime EmploymentStartDate,
    HostAllocationReverseResolution Resolution,
    long? SelectedWorkerId,
    int? SelectedHomeEmployeeId,
    HostAllocationResolution HomePlacementResolution,
    bool CanQueue,
    string Summary,
    WorkerIntakeReadiness Readiness);
