
/*
 * Repeats six IEmployeeWriter members with identical signatures, but neither interface inherits
 * from the other. An IEmployeeWriter can be used as an ISlurpWriter only if its class implements
 * both.
 */
namespace Talredex.Workplace;

public interface ISlurpWriter
{
	Task<CommandResult> PlaceOnHost(
		Employee employee,
		EmploymentRecord employment,
		EmploymentVars employmentVars,
		int hostContractorId,
		DateTimeOffset modifiedAt,
		string modifier);

	Task<Result> UpdateEmployee(
		Employee employee,
		DateTimeOffset modifiedAt,
		string modifier);

	Task<Result> SetWorkerId(
		int employeeId,
		long workerId);

	Task<Result> SetEmployeeLevelCommand(
		int[] EmployeeIds,
		string ClassificationLevel,
		DateTime EffectiveDate,
		bool Purge);

	Task<Result> SetEmployeeBasis(
		int[] EmployeeIds,
		string Basis,
		DateTime EffectiveDate,
		bool Purge);

	Task<Result> ClearCustomRates(
		int[] EmployeeIds,
		DateTime AsOfDate);
}
