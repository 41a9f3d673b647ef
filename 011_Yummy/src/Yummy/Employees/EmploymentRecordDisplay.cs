/*
 * Flat display row for one employee's employment record, with day counts and pay rate.
 */
using System;

namespace Yummy.Employees;


public record EmploymentRecordDisplay(
	int EmployeeId,
	string EmployeeName,
	string EmployerName,
	DateTime StartDate,
	int DaysWorked,
	int DaysPreviousExperience,
	string TaxType,
	string EmploymentBasis,
	DateTime? PayRateEffectiveDate,
	string ClassificationLevel,
	decimal DefaultHourlyRate,
	decimal? CustomisedRate)
{
	/// <summary>
	/// A customised rate of 0 still wins; DefaultHourlyRate is used only when CustomisedRate is
	/// null.
	/// </summary>
	public decimal HourlyRate => CustomisedRate ?? DefaultHourlyRate;

}
