/*
 * Immutable record asking to move an employment's start date from old to new, with a pay setup,
 * modifier and modification time.
 */
using System;

namespace Talredex.Workplace.Employment;

public sealed record AdjustEmploymentStartAndPaySetupRequest(
	int EmployeeId,
	int ContractorId,
	DateTime OldStartDate,
	DateTime NewStartDate,
	EmploymentPaySetup PaySetup,
	DateTimeOffset ModifiedAt,
	string Modifier );
