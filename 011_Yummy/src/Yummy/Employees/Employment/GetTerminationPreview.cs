/*
 * Immutable records holding a termination preview, one item per employee, grouped into a payload
 * with an optional status message.
 */
using System;
using System.Collections.Generic;
using Yummy;

namespace Yummy.Employees.Employment;

/// <summary>
/// One employee's previewed termination; EmployerId may be null.
/// </summary>
public sealed record EmploymentTerminationPreviewItem(
    int EmployeeId,
    string DisplayName,
    int ContractorId,
    string ContractorName,
    int? EmployerId,
    DateTime EmploymentStartDate,
    DateTime TerminationDate,
    bool CanApply,
    bool AlreadyApplied,
    string Summary,
    IReadOnlyList<string> Blockers);

/// <summary>
/// StatusMessage is null unless a caller supplies one.
/// </summary>
public sealed record EmploymentTerminationPreviewPayload(
    IReadOnlyList<EmploymentTerminationPreviewItem> Items,
    string StatusMessage = null);
