namespace Yummy.Employees.Employment;

using System;
using System.Collections.Generic;

/// <summary>
/// Requests candidates from one or more home-organisation host groups.
/// </summary>
public sealed record HostAllocationCohortRequest(
    DateTime From,
    IReadOnlyList<string> SourceHostOrganisationCodes,
    bool RequireRecentActivity,
    bool IncludeRecentlyCreatedHome,
    bool IncludeRecentlyActiveHome,
    string? TargetHostOrganisationCode);
