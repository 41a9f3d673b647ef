/*
 * Records pairing an employee with per-deduction balances, each reporting what remains owed.
 */
namespace Yummy.Employees;

public record EmployeeDeductionRecord(
    int EmployeeId,
    string FirstName,
    string LastName,
    string Employer,
    DeductionBalance[] Deductions);

public record DeductionBalance(
    int EmployeeId,
    string Deduction,
    decimal OpeningBalance,
    decimal PaidAmount)
{
    public decimal BalanceAmount()
    {
        // No clamping: opening 100, paid 120 gives -20.
        return OpeningBalance - PaidAmount;
    }
}
