/*
 * Immutable record naming an employee, the old and new contractor ids, a start date and modifier
 * details.
 */
using System;

namespace Talredex.Workplace.Employment;

public sealed record CorrectEmploymentAssignmentRequest(
    int EmployeeId,
    int OldContractorId,
    int NewContractorId,
    DateTime StartDate,
    DateTimeOffset ModifiedAt,
    string Modifier);
