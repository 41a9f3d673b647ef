/*
 * Immutable option records for bulk contractor actions and host allocation, compared by value.
 */
using System;
using System.Collections.Generic;

namespace Yummy.Employees.Employment;

public sealed record EmploymentBulkContractorOption(
    int ContractorId,
    string ContractorName,
    int? EmployerId,
    bool Archived,
    DateTime? LastActive,
    DateTime? LastEmployeeCreated);

public sealed record EmploymentBulkOptionsPayload(
    IReadOnlyList<EmploymentBulkContractorOption> Contractors,
    string? StatusMessage = null);

/// <summary>
/// Both counts default to zero when omitted, so callers can build an option from just its code,
/// name and employer IDs.
/// </summary>
public sealed record HostAllocationHostOption(
    string OrganisationCode,
    string DisplayName,
    IReadOnlyList<int> EmployerIds,
    int AllocatedWorkerCount = 0,
    int HomeGapCount = 0);
