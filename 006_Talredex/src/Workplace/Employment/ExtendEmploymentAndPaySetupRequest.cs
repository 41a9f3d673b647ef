/*
 * Immutable record asking to extend an employment to a new termination date, with a pay setup
 * effective from PayEffectiveDate.
 */
using System;

namespace Talredex.Workplace.Employment;

public sealed record ExtendEmploymentAndPaySetupRequest(
	int EmployeeId,
	int ContractorId,
	DateTime EmploymentStartDate,
	DateTime NewTerminationDate,
	DateTime PayEffectiveDate,
	EmploymentPaySetup PaySetup,
	DateTimeOffset ModifiedAt,
	string Modifier );
