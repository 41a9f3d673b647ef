/*
 * Reads employees, contractors and employment history by id, and searches for employees matching a
 * name with optional email, date of birth and passport number.
 */
using Talredex.Central;

namespace Talredex.Workplace;

public interface IEmployeeQuery
{
	Task<Result<Employee>> GetEmployee(int employeeId);
	Task<Result<Contractor>> GetContractor(int contractorId);
	Task<Result<EmploymentHistory>> GetEmploymentHistory(
		int employeeId);
	Task<Result<IEnumerable<Contractor>>>
		GetContractors(int? employerId = null);
	
	Task<Result<IEnumerable<EmployeeMatch>>> FindMatchingEmployeesAsync(
		string name,
		string? email,
		DateTime? dateOfBirth,
		string? passportNumber);
}
