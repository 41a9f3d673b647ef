/*
 * Immutable result record holding an employee id, an already-applied flag and a read-only list of
 * changes.
 */
using System.Collections.Generic;

namespace Talredex.Workplace.Employment;

public sealed record EmploymentTimelineMutationOutcome(
    int EmployeeId,
    bool AlreadyApplied,
    IReadOnlyList<EmploymentTimelineChange> Changes);
