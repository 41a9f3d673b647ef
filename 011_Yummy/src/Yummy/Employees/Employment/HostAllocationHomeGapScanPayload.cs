/*
 * Holds one scan's home gaps for a host organisation code, with the scan time and an optional
 * status message.
 */
using System;
using System.Collections.Generic;

namespace Yummy.Employees.Employment;

public sealed record class HostAllocationHomeGapScanPayload(
    string HostOrganisationCode,
    IReadOnlyList<HostAllocationHomeGap> Employees,
    DateTime ScannedAt,
    string? StatusMessage = null);
