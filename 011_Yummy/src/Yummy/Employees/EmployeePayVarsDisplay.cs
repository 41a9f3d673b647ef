/*
 * One employee's pay details as of an effective date. HourlyRate uses the customised rate when one
 * is set, otherwise the default.
 */
using System;

namespace Yummy.Employees;

public record EmployeePayVarsDisplay(
	int EmployeeId,
	string EmployeeName,
	string EmployerName,
	DateTime EffectiveDate,	
	string TaxType,
	string EmploymentBasis,
	string ClassificationLevel,
	decimal DefaultHourlyRate,
	decimal? CustomisedRate)
{
	public decimal HourlyRate => CustomisedRate ?? DefaultHourlyRate;
}
