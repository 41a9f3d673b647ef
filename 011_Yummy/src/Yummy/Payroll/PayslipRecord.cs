/*
 * Turns flat payslip rows and their child rows into PayslipYtd objects. The static ToReal matches
 * every child collection to a payslip by PayslipId and converts record types into their domain
 * forms. The instance ToReal then copies the row's fields, in constructor order, into a new
 * PayslipYtd along with the matched collections.
 */
using System.Linq;

namespace Yummy.Payroll;

using Yummy.Payroll.Sessions;
using Yummy.Employees;

public record PayslipRecord(int PayslipId, DateTime CreatedAt, int EmployeeId, int ContractorId, int? RecruiterId, bool Finalised, DateTime PayPeriodStart
    , DateTime PayPeriodEnd, DateTime PaymentDate, string? Notes, string? SuperFund, string? SuperMemberNumber, string? EmployeeName, string? TaxType
    , string? EmploymentBasisCode, int ClassificationLevel)
{
    /// <summary>
    /// The parameter order must match the PayslipYtd constructor exactly. The scalar fields are
    /// copied one for one, and the collections are passed through unchanged.
    /// </summary>
    public PayslipYtd ToReal(IEnumerable<PayslipItem> payslipItems, IEnumerable<PayeeItemTotal> itemsYtd, IEnumerable<PayeeAccrual> periodAccruals
        , IEnumerable<PayeeAccrual> entitlementTotals, IEnumerable<EmployeeAccountBalance> accounts, IEnumerable<SessionPieceworkRecord> pieceworkRecords
        , IEnumerable<PayeeIncomeStreamYtd> incomeStreams)
    {
        return new PayslipYtd(PayslipId, CreatedAt, EmployeeId, ContractorId, RecruiterId, Finalised, PayPeriodStart, PayPeriodEnd, PaymentDate, Notes, SuperFund, SuperMemberNumber, EmployeeName, TaxType, EmploymentBasisCode, ClassificationLevel, payslipItems, itemsYtd, periodAccruals, entitlementTotals, accounts, pieceworkRecords, incomeStreams);
    }

    /// <summary>
    /// Each child collection is filtered once per payslip, so a scan costs payslips times child
    /// rows. Child rows whose PayslipId matches no payslip are dropped.
    /// </summary>
    public static List<PayslipYtd> ToReal(IEnumerable<PayslipRecord> payslips, IEnumerable<PayslipItem> payslipItems, IEnumerable<PayeeItemTotalRecord> itemsYtd
        , IEnumerable<PayeeIncomeStreamItemRecord> incomeStreamItems, IEnumerable<PayeeAccrualRecord> periodAccruals, IEnumerable<PayeeAccrualRecord> entitlementTotals
        , IEnumerable<EmployeeAccountBalance> accounts, IEnumerable<PayslipPieceworkRecordsDto> pieceworks)
    {
        var result = new List<PayslipYtd>();
        foreach (var payslip in payslips)
        {
            // Only this payslip's income-stream item rows are handed on, so streams from different
            // payslips never merge.
            var incomeStreams = PayeeIncomeStreamYtd.FromItemRecords(incomeStreamItems.Where(a => a.PayslipId == payslip.PayslipId));
            // These Where and Select calls are deferred LINQ queries, so PayslipYtd receives lazy
            // sequences that re-filter the source collections each time they are enumerated.
            result.Add(payslip.ToReal(payslipItems.Where(a => a.PayslipId == payslip.PayslipId)
                , itemsYtd.Where(a => a.PayslipId == payslip.PayslipId).Select(a => new PayeeItemTotal(a.PayslipItemTypeId, a.Quantity, a.Amount, a.HoursWorked))
                , periodAccruals.Where(a => a.PayslipId == payslip.PayslipId).Select(a => new PayeeAccrual(a.EmployeeId, a.ContractorId, a.EntitlementTypeId, a.Quantity))
                , entitlementTotals.Where(a => a.PayslipId == payslip.PayslipId).Select(a => new PayeeAccrual(a.EmployeeId, a.ContractorId, a.EntitlementTypeId, a.Quantity))
                , accounts.Where(a => a.PayslipId == payslip.PayslipId)
                , pieceworks.FirstOrDefault(a => a.PayslipId == payslip.PayslipId)?.ToReal().Sessions ?? []
                , incomeStreams));
        }
        return result;
    }
}
