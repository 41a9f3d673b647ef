/*
 * Immutable records carry host allocation data: a preview request with a cohort, a start date and
 * selected employees; per-employee preview items; and per-host gap counts with the time of the
 * scan.
 */
using System;
using System.Collections.Generic;

namespace Yummy.Employees.Employment;

public sealed record HostAllocationPreviewRequest(
    HostAllocationCohortRequest Cohort,
    DateTime EmploymentStartDate,
    IReadOnlyList<HostAllocationPreviewSelection> Employees);

/// <summary>
/// WorkerId, ExpectedEmployerId and HostContractorId are nullable, so code reading an item must
/// handle their absence.
/// </summary>
public sealed record HostAllocationPreviewItem(
    int HomeEmployeeId,
    long? WorkerId,
    string DisplayName,
    int? ExpectedEmployerId,
    int? HostContractorId,
    DateTime EmploymentStartDate,
    bool AlreadyAllocated,
    bool CanQueue,
    HostAllocationResolution Resolution,
    string Summary,
    Talredex.Worker.WorkerIntakeReadiness Readiness);

/// <summary>
/// StatusMessage defaults to null, so a payload can be built without it.
/// </summary>
public sealed record HostAllocationPreviewPayload(
    string HomeOrganisationCode,
    string TargetHostOrganisationCode,
    IReadOnlyList<HostAllocationPreviewItem> Items,
    string? StatusMessage = null);

/// <summary>
/// Each count is a separate int, with no shown rule tying it to Total.
/// </summary>
public sealed record HostAllocationHomeGapCount(
    string HostOrganisationCode,
    int Total,
    int MissingCentralLinks,
    int MissingHomeEmployees,
    int MissingWorkerIds,
    int IdentityAttention);

public sealed record HostAllocationHomeGapCountsPayload(
    IReadOnlyList<HostAllocationHomeGapCount> Hosts,
    DateTime ScannedAt,
    string? StatusMessage = null);
