namespace Yummy.Employees.Employment;

using System;
using System.Collections.Generic;

/// <summary>
/// A home employee whose frozen organisation code appears in a selected host
/// group.
/// </summary>
public sealed record HostAllocationCandidate(
    int HomeEmployeeId,
    long? WorkerId,
    string DisplayName,
    int? EmployerId,
    DateTime EmployeeCreatedDate,
    DateTime? LastActivity,
    IReadOnlyList<string> AllocationSources,
    bool AlreadyOnTarget,
    int? TargetHostEmployeeId,
    string? TargetStatus);
