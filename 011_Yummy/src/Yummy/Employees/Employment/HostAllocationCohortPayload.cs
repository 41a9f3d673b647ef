namespace Yummy.Employees.Employment;

using System;
using System.Collections.Generic;

/// <summary>
/// The candidates matching a date range.
/// </summary>
public sealed record HostAllocationCohortPayload(
    IReadOnlyList<HostAllocationCandidate> Employees,
    DateTime From,
    DateTime Through,
    string? StatusMessage = null);
