/*
 * Wraps one accrual record for display in an entitlement's history, exposing its fields next to a
 * running balance computed by the caller. A record with no payslip counts as a zero operation, and
 * Source labels it accordingly.
 */
using Yummy.Payroll;

namespace ZensaRix.People.Employees
{
    public class EmployeeEntitlementAccrualVM
    {
        public EmployeeEntitlementAccrualVM(PayeeAccrualRecordFull accrual, decimal runningBalance)
        {
            Accrual = accrual;
            RunningBalance = runningBalance;
        }

        public PayeeAccrualRecordFull Accrual { get; }

        public int Id => Accrual.Id;

        public int? PayslipId => Accrual.PayslipId;

        public DateTime WorkDate => Accrual.WorkDate;

        public DateTime AccrualDate => Accrual.AccrualDate;

        public decimal Quantity => Accrual.Quantity;

        public decimal RunningBalance { get; }

        public bool IsZeroOperation => PayslipId == null;

        public string Source => IsZeroOperation ? "ZERO" : $"Payslip {PayslipId}";
    }
}
