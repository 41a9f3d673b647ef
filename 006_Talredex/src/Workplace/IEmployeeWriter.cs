
/*
 * Declares writes to employee records: host placement, creation, detail updates, worker-id
 * linking, contractor switches, level, basis, custom rates, payroll profile and super fund
 * settings. Most methods take a timestamp and a modifier or creator name. SetWorkerId,
 * SetEmployeeLevelCommand, SetEmployeeBasis and ClearCustomRates take neither.
 */
namespace Talredex.Workplace;

public interface IEmployeeWriter
{
	/// <summary>
	/// Returns a CommandResult rather than the Result type that the other members use.
	/// </summary>
	Task<CommandResult> PlaceOnHost(
		Employee employee,
		EmploymentRecord employment,
		EmploymentVars employmentVars,
		int hostContractorId,
		DateTimeOffset modifiedAt,
		string modifier);
		
	Task<Result<int>> CreateFastIdLocalEmployeeAsync(
		CreateFastIdLocalEmployeeCommand command,
		DateTimeOffset createdAt,
		string creator);

	Task<Result> UpdateEmployee(
		Employee employee,
		DateTimeOffset modifiedAt,
		string modifier);

	Task<Result> OverwriteEmployeeDetails(
		int employeeId,
		Employee sourceEmployee,
		DateTimeOffset modifiedAt,
		string modifier);

	Task<Result> SetWorkerId(
		int employeeId,
		long workerId);
	
	Task<Result> SwitchEmployeeContractor(
		int employeeId,
		int contractorId,
		DateTime startDate,
		DateTimeOffset modifiedAt,
		string modifier);

	/// <summary>
	/// Together with SetEmployeeBasis and ClearCustomRates, this applies to an array of employee
	/// ids rather than a single employee.
	/// </summary>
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

	Task<Result> SetPayrollProfileFields(
		int employeeId,
		string? tfn,
		string? email,
		DateTime? dateOfBirth,
		string? superMemberNumber,
		DateTimeOffset modifiedAt,
		string modifier);

	/// <summary>
	/// Returns Result&lt;int&gt;, unlike SetContractorDefaultSuperFund. It applies the same fund
	/// fields to several employees at once.
	/// </summary>
	Task<Result<int>> SetEmployeeSuperFund(
		int[] employeeIds,
		string? usi,
		string? fundName,
		string? abn,
		string? electronicServiceAddress,
		DateTimeOffset modifiedAt,
		string modifier);

	Task<Result> SetContractorDefaultSuperFund(
		int contractorId,
		string? usi,
		string? fundName,
		string? abn,
		string? electronicServiceAddress,
		DateTimeOffset modifiedAt,
		string modifier);

	Task<Result<ApplyDefaultSuperFundOutcome>> ApplyContractorDefaultSuperFund(
		int[] employeeIds,
		DateTimeOffset modifiedAt,
		string modifier);
}
