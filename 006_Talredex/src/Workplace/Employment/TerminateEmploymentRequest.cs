/*
 * Immutable record asking to end the employment identified by employee, contractor and start date
 * on TerminationDate.
 */
using System;

namespace Talredex.Workplace.Employment;

public sealed record TerminateEmploymentRequest(
	int EmployeeId,
	int ContractorId,
	DateTime StartDate,
	DateTime TerminationDate,
	DateTimeOffset ModifiedAt,
	string Modifier );
