/*
 * Immutable record naming an employee, a contractor and a start date, plus modifier details.
 */
using System;

namespace Talredex.Workplace.Employment;

public sealed record RemoveErroneousEmploymentRequest(
    int EmployeeId,
    int ContractorId,
    DateTime StartDate,
    DateTimeOffset ModifiedAt,
    string Modifier);
