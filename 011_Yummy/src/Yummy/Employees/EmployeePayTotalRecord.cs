/*
 * Flat record of an employee's pay totals with name and employer; no field is derived from
 * another.
 */
namespace Yummy.Employees;

public record EmployeePayTotalRecord(
	int EmployeeId,
	string FirstName,
	string LastName,
	string Employer,
	decimal Wage,
	decimal Tax,
	decimal NetPay,
	decimal SuperGuarantee,
	decimal SuperRESC,
	decimal SuperSalarySacrifice,
	decimal Deductions,
	decimal ChildSupport,
	decimal AllowancesNoTax,
	decimal LoanRepayment);
