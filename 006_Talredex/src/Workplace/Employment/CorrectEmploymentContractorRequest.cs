/*
 * Immutable record asking to swap an employee's contractor ID from old to new for the employment
 * starting on StartDate.
 */
using System;

namespace Talredex.Workplace.Employment;

public sealed record CorrectEmploymentContractorRequest( int EmployeeId, int OldContractorId, int NewContractorId, DateTime StartDate, DateTimeOffset ModifiedAt, string Modifier );
