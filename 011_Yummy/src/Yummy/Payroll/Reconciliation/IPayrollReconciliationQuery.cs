/*
 * Declares per-contractor payroll reconciliation reads for a BAS period position and an employer
 * financial year diagnostic, plus enums for completeness and for cents versus truncated
 * whole-dollar BAS amounts.
 */
using Yummy.Types;

namespace Yummy.Payroll.Reconciliation;

public enum ReconciliationCompleteness
{
    Complete = 0,

    Incomplete = 1
}

public enum BasAmountPrecision
{
    Cents = 0,

    WholeDollarsTruncated = 1
}

public interface IPayrollReconciliationQuery
{
    Task<ResultMessage<PayrollBasPeriodPosition>> GetPayrollBasPeriodPositionAsync(
        int contractorId,
        BasPeriodWindow period);

    Task<ResultMessage<EmployerFinancialYearDiagnostic>> GetEmployerFinancialYearDiagnosticAsync(
        int contractorId,
        FinancialYearWindow financialYear);
}
