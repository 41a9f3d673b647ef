/*
 * Immutable pair of an employee id and a contractor id, carried by the payroll processing
 * commands.
 */
namespace Yummy.Payroll
{
    public sealed record PayrollEmployeeContractorExpectation(int EmployeeId, int ContractorId);
}
