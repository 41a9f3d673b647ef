/*
 * Immutable record holding an employee id, an as-of date and modifier details.
 */
using System;

namespace Talredex.Workplace.Employment;

public sealed record MaterializeLegacyEmploymentRequest(
    int EmployeeId,
    DateTime AsOfDate,
    DateTimeOffset ModifiedAt,
    string Modifier);
