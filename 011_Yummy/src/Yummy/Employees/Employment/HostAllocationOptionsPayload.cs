namespace Yummy.Employees.Employment;

using System.Collections.Generic;

/// <summary>
/// Host groups from which the authenticated contractor may choose.
/// </summary>
public sealed record HostAllocationOptionsPayload(
    IReadOnlyList<HostAllocationHostOption> Hosts,
    string? StatusMessage = null,
    string? HomeOrganisationCode = null);
